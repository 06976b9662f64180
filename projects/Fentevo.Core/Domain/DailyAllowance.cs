/*
 * Per-country allowance rate starting at ValidFrom, with a base Amount in CurrencyCode. There are
 * three tiers, Reduced, Half and Full, each with an hour threshold, an amount and a percent, plus
 * breakfast, lunch and dinner percentages per tier. It also holds an all-meals percent and a
 * private vehicle cost per km.
 */
using System;
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class DailyAllowance : FentevoObject
	{
		[Property]
		[DataMember]
		public int CountryId  { get; set; }

		/// <summary>
		/// CountryCode and CountryName carry no [Property] mark, unlike CountryId, so they travel
		/// only in the data contract.
		/// </summary>
		[DataMember]
		public string CountryCode  { get; set; }
		[DataMember]
		public string CountryName  { get; set; }
		[Property]
		[DataMember]
		public decimal Amount { get; set; }
		[Property]
		[DataMember]
		public string CurrencyCode { get; set; }
		[Property]
		[DataMember]
		public DateTime ValidFrom { get; set; }


		/// <summary>
		/// The tier values are nullable, so an unset threshold, amount or percent stays distinct
		/// from zero.
		/// </summary>
		[Property]
		[DataMember]
		public int? HourStartReduced { get; set; }
		[Property]
		[DataMember]
		public int? HourStartHalf { get; set; }
		[Property]
		[DataMember]
		public int? HourStartFull { get; set; }
		[Property]
		[DataMember]
		public decimal? AmountReduced { get; set; }
		[Property]
		[DataMember]
		public decimal? AmountHalf { get; set; }
		[Property]
		[DataMember]
		public decimal? AmountFull { get; set; }

		[Property]
		[DataMember]
		public int? PercentReduced { get; set; }
		[Property]
		[DataMember]
		public int? PercentHalf { get; set; }
		[Property]
		[DataMember]
		public int? PercentFull { get; set; }

		/// <summary>
		/// The meal percentages follow the same Reduced, Half and Full split as the tiers above.
		/// </summary>
		[Property]
		[DataMember]
		public int? BreakfastPercentReduced { get; set; }
		[Property]
		[DataMember]
		public int? BreakfastPercentHalf { get; set; }
		[Property]
		[DataMember]
		public int? BreakfastPercentFull { get; set; }

		[Property]
		[DataMember]
		public int? LunchPercentReduced { get; set; }
		[Property]
		[DataMember]
		public int? LunchPercentHalf { get; set; }
		[Property]
		[DataMember]
		public int? LunchPercentFull { get; set; }

		[Property]
		[DataMember]
		public int? DinnerPercentReduced { get; set; }
		[Property]
		[DataMember]
		public int? DinnerPercentHalf { get; set; }
		[Property]
		[DataMember]
		public int? DinnerPercentFull { get; set; }

		[Property]
		[DataMember]
		public int? AllMealsPercent { get; set; }

		[Property]
		[DataMember]
		public decimal? CostPerKmForPrivateVehicle { get; set; }
	}
}
