/*
 * One destination leg of a travel order with begin and end dates, purpose, company and address. It
 * declares its own [PrimaryKey] Id instead of deriving from FentevoObject.
 */
using System;
using Fentevo.DomainMapper;
using System.Collections.Generic;
using VeloceRezije.DynamicEnumerations.Types;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class TravelOrderDestination 
	{
		[PrimaryKey]
		[DataMember]
        public int Id { get; set; }

		/// <summary>
		/// TravelOrderId is nullable, so a destination can exist without an order id.
		/// </summary>
		[Property]
		[DataMember]
		public int? TravelOrderId { get; set; }
		[Property]
		[DataMember]
		public string DestinationTitle { get; set; }
		[Property]
		[DataMember]
		public DateTime DateBegin { get; set; }
		[Property]
		[DataMember]
        public DateTime DateEnd { get; set; }
		[Property]
		[DataMember]
		public int? TravelPurposeId { get; set; }
		[Property]
		[DataMember]
		public int CompanyId { get; set; }
		[Property]
		[DataMember]
        public string Purpose { get; set; }
		[Property]
		[DataMember]
        public string Address { get; set; }
		[Property]
		[DataMember]
		public string Note { get; set; }

		/// <summary>
		/// The daily allowance list has no [Property] mark and travels only in the data contract.
		/// </summary>
		[DataMember]
		public List<TravelOrderDailyAllowance> TravelOrderDailyAllowances { get; set; }
	}
}
