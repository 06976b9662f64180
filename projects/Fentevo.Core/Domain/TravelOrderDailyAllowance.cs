/*
 * One daily allowance line for a travel order destination, tied to a DailyAllowance rate by
 * DailyAllowanceId. It does not derive from FentevoObject and declares its own [PrimaryKey] Id.
 */
using System;
using Fentevo.DomainMapper;
using VeloceRezije.DynamicEnumerations.Types;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class TravelOrderDailyAllowance 
	{
		[PrimaryKey]
		[DataMember]
        public int Id { get; set; }

		[Property]
		[DataMember]
		public int TravelOrderDestinationId { get; set; }
		[Property]
		[DataMember]
		public int DailyAllowanceId { get; set; }
		[Property]
		[DataMember]
		public int DurationInHours { get; set; }
		[Property]
		[DataMember]
		public DailyAllowanceType DailyAllowanceType { get; set; }
		
		/// <summary>
		/// Date is marked with Column "Date" and ReservedKeyword set to true.
		/// </summary>
		[Property(Column = "Date", ReservedKeyword = true)]
		[DataMember]
		public DateTime Date { get; set; }
		[Property]
		[DataMember]
		public bool Breakfast { get; set; }
		[Property]
		[DataMember]
		public bool Lunch { get; set; }
		[Property]
		[DataMember]
		public bool Dinner { get; set; }
		/// <summary>
		/// AmountInCurrency goes with CurrencyCode, and Amount is held separately.
		/// </summary>
		[Property]
		[DataMember]
		public decimal AmountInCurrency { get; set; }

		[Property]
		[DataMember]
		public string CurrencyCode { get; set; }
		[Property]
		[DataMember]
		public decimal Amount { get; set; }
	}
}
