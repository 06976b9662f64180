/*
 * Carries one daily-allowance entry: the country, base amount and currency, the date it is valid
 * from, a cost per kilometre for private vehicles, and reduced, half and full tiers.
 */
using System;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.TravelOrders
{
    public class DailyAllowancesRequest
    {
        public int Id { get; set; }
        public int CountryId { get; set; }
        public decimal Amount { get; set; }
        public string CurrencyCode { get; set; }
        public DateTime ValidFrom { get; set; }
        /// <summary>
        /// All three tiers have the same shape: a start hour, an amount, a percent, and breakfast,
        /// lunch and dinner percents. Every one of these fields is nullable, so a request may leave
        /// any tier unset.
        /// </summary>
        public int? HourStartReduced { get; set; }
        public int? HourStartHalf { get; set; }
        public int? HourStartFull { get; set; }
        public decimal? AmountReduced { get; set; }
        public decimal? AmountHalf { get; set; }
        public decimal? AmountFull { get; set; }
        public int? PercentReduced { get; set; }
        public int? PercentHalf { get; set; }
        public int? PercentFull { get; set; }
        public int? BreakfastPercentReduced { get; set; }
        public int? BreakfastPercentHalf { get; set; }
        public int? BreakfastPercentFull { get; set; }
        public int? LunchPercentReduced { get; set; }
        public int? LunchPercentHalf { get; set; }
        public int? LunchPercentFull { get; set; }
        public int? DinnerPercentReduced { get; set; }
        public int? DinnerPercentHalf { get; set; }
        public int? DinnerPercentFull { get; set; }
        public int? AllMealsPercent { get; set; }
        public decimal? CostPerKmForPrivateVehicle { get; set; }
    }
}
