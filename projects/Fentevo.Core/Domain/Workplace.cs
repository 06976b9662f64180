/*
 * Stores a workplace definition with codes, title, tariff class, a salary grade range and a
 * validity period, all exposed as data members. TariffClassName is a data member without a
 * Property attribute, so it is not declared as a column.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable, DataContract]
	public class Workplace : FentevoObject
	{
		[Property, DataMember]
		public String WorkplaceCode { get; set; }
		[Property, DataMember]
		public String EscoCode { get; set; }
		[Property, DataMember]
		public String Title { get; set; }
		[Property, DataMember]
		public TariffClasses TariffClass { get; set; }
		[DataMember]
		public String TariffClassName { get; set; }
		[Property, DataMember]
		public Int32 SalaryGradeMin { get; set; }
		[Property, DataMember]
		public Int32 SalaryGradeMax { get; set; }
		[Property, DataMember]
		public DateTime ValidityFrom { get; set; }
		[Property, DataMember]
		public DateTime ValidityTo { get; set; }
	}
}
