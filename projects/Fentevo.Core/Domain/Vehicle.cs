/*
 * Vehicle with name, registration plate, last mileage and nullable registration and service dates.
 */
using System;
using Fentevo.DomainMapper;
using VeloceRezije.DynamicEnumerations.Types;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class Vehicle : FentevoObject
	{
		[Property]
		[DataMember]
		public string Name  { get; set; }
		[Property]
		[DataMember]
		public string RegistrationPlate  { get; set; }
		[Property]
		[DataMember]
		public int LastMileage  { get; set; }
		/// <summary>
		/// LastUserName has no [Property] mark and travels only in the data contract.
		/// </summary>
		[DataMember]
		public string LastUserName  { get; set; }
		[Property]
		[DataMember]
		public DateTime? RegistrationDate  { get; set; }
		[Property]
		[DataMember]
		public DateTime? ServiceDate  { get; set; }
	}
}
