/*
 * Works out a travel order's daily allowances per calendar day. Destinations are cut into day
 * segments, and each segment's hours are rounded and summed per day. Days under 6 hours are
 * dropped. Each remaining day gets a tier and an amount: SI days use the latest DailyAllowanceSlo
 * settings, other countries use fractions of the destination allowance's foreign rate. Both are
 * reduced by provided meals and converted to EUR through exchange rates fetched over HTTP. Rates
 * are cached per call by date and currency, and every line is rounded to cents.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services
{
    public static class TravelOrderCalculation
    {
        /// <summary>
        /// Amounts in this currency, or with a blank currency code, are returned unconverted by
        /// ConvertToEurAsync.
        /// </summary>
        private const string HomeCurrency = "EUR";

        public static async Task<List<TravelOrderDailyAllowanceLine>> CalculateDailyAllowancesPerDayAsync(
            TravelOrder travelOrder)
        {
            // A null or empty destination list gives an empty result before any settings are
            // loaded.
            List<TravelOrderDestination> destinations = travelOrder.TravelOrderDestinations ?? new List<TravelOrderDestination>();
            if (destinations.Count == 0)
                return new List<TravelOrderDailyAllowanceLine>();

            List<DailyAllowance> allAllowances = FentevoObjectCollection<DailyAllowance>.GetAll() ?? new List<DailyAllowance>();
            // Allowance rates indexed by Id; duplicate Ids would make ToDictionary throw.
            Dictionary<int, DailyAllowance> allowanceById = allAllowances.ToDictionary(a => a.Id, a => a);

            // Takes the settings with the latest ValidFrom, whatever the trip's dates. The result
            // is null when none exist, which later gives SI days an amount of 0.
            DailyAllowanceSlo sloConfig = DailyAllowanceSloRepository.GetAll().OrderBy(x => x.ValidFrom).LastOrDefault();
            // One meal record per calendar day; when several share a day, the first one wins.
            Dictionary<DateTime, ProvidedMeal> mealsByDay = (travelOrder.ProvidedMeals ?? new List<ProvidedMeal>())
                .GroupBy(m => m.Date.Date)
                .ToDictionary(g => g.Key, g => g.First());

            Dictionary<DateTime, DayHours> dailyHoursMap = new Dictionary<DateTime, DayHours>();
            // Destinations are taken by start time. On a day shared by two destinations, the later
            // one's country, currency and rate are the values kept.
            foreach (TravelOrderDestination dest in destinations.OrderBy(d => d.DateBegin))
            {
                // Zero-length or reversed ranges, and destinations whose allowance Id is unknown,
                // add no hours.
                if (dest.DateEnd <= dest.DateBegin)
                    continue;
                if (!allowanceById.TryGetValue(dest.DailyAllowanceId, out DailyAllowance? allowance) || allowance is null)
                    continue;

                string countryCode = allowance.CountryCode ?? string.Empty;
                string currencyCode = allowance.CurrencyCode ?? string.Empty;
                decimal foreignAmount = allowance.Amount;

                DateTime current = dest.DateBegin;
                DateTime end = dest.DateEnd;
                // Splits the range at midnights. Example: 20:00 on day 1 to 10:00 on day 2 gives
                // about 4 hours for day 1 and 10 for day 2, so day 1 is later dropped unless
                // another destination adds to it.
                while (current < end)
                {
                    DateTime day = current.Date;
                    // The last millisecond of the day, so a whole day measures just under 24 hours
                    // and rounds to 24.
                    DateTime dayEnd = new DateTime(day.Year, day.Month, day.Day, 23, 59, 59, 999, DateTimeKind.Unspecified);
                    if (dayEnd > end)
                        dayEnd = end;

                    double hours = (dayEnd - current).TotalHours;
                    // Hours are rounded per segment before summing, with halves rounded away from
                    // zero: 10.5 becomes 11.
                    int roundedHours = (int)Math.Round(hours, MidpointRounding.AwayFromZero);

                    if (!dailyHoursMap.TryGetValue(day, out DayHours? existing))
                    {
                        existing = new DayHours();
                        dailyHoursMap[day] = existing;
                    }
                    // Hours from several destinations on the same day add up, but the country data
                    // is overwritten.
                    existing.Hours += roundedHours;
                    existing.CountryCode = countryCode;
                    existing.CurrencyCode = currencyCode;
                    existing.ForeignDailyAllowanceAmount = foreignAmount;

                    // Later segments start at midnight of the following day.
                    current = day.AddDays(1);
                }
            }

            // Keys are copied to a list first, so the dictionary is not changed while it is being
            // enumerated.
            foreach (DateTime key in dailyHoursMap.Where(kvp => kvp.Value.Hours < 6).Select(kvp => kvp.Key).ToList())
                dailyHoursMap.Remove(key);

            if (dailyHoursMap.Count == 0)
                return new List<TravelOrderDailyAllowanceLine>();

            // Rates fetched during this call, shared by all days so each date and currency pair is
            // fetched at most once.
            Dictionary<string, decimal> exchangeCache = new Dictionary<string, decimal>();
            List<TravelOrderDailyAllowanceLine> result = new List<TravelOrderDailyAllowanceLine>(dailyHoursMap.Count);

            // Lines come out in ascending date order.
            foreach ((DateTime day, DayHours info) in dailyHoursMap.OrderBy(x => x.Key))
            {
                mealsByDay.TryGetValue(day, out ProvidedMeal? meal);
                bool breakfast = meal?.Breakfast ?? false;
                bool lunch = meal?.Lunch ?? false;
                bool dinner = meal?.Dinner ?? false;

                (decimal amountEur, DailyAllowanceType type) = await CalculateDailyAmountEurAsync(
                    info.CountryCode,
                    info.Hours,
                    breakfast,
                    lunch,
                    dinner,
                    day,
                    info.CurrencyCode,
                    info.ForeignDailyAllowanceAmount,
                    sloConfig,
                    exchangeCache).ConfigureAwait(false);

                // Each line keeps the meal flags used and the amount rounded to cents, with halves
                // rounded away from zero.
                result.Add(new TravelOrderDailyAllowanceLine
                {
                    Day = day,
                    Breakfast = breakfast,
                    Lunch = lunch,
                    Dinner = dinner,
                    Amount = Math.Round(amountEur, 2, MidpointRounding.AwayFromZero),
                    DailyAllowanceType = type
                });
            }

            return result;
        }

        /// <summary>
        /// Chooses tier and amount for one day. SI uses the fixed configured amounts with hour
        /// bands 6–8, 8–12 and 12+. Other countries take fractions of the foreign rate with bands
        /// 6–8, 8–14 and 14+.
        /// </summary>
        private static async Task<(decimal AmountEur, DailyAllowanceType Type)> CalculateDailyAmountEurAsync(
            string countryCode,
            int hours,
            bool breakfast,
            bool lunch,
            bool dinner,
            DateTime day,
            string currencyCode,
            decimal foreignDailyAllowanceAmount,
            DailyAllowanceSlo sloConfig,
            Dictionary<string, decimal> exchangeCache)
        {
            DailyAllowanceType type = DailyAllowanceType.Without;
            decimal factor = 0;
            decimal amount;
            if (countryCode == "SI")
            {
                if (sloConfig == null)
                    return (0, type);
                // Reduced SI days get no breakfast cut. Example: 10 hours with breakfast,
                // HalfAllowanceAmount 20 and 15 percent gives 20 × 0.85 = 17.
                if (hours >= 6 && hours < 8)
                {
                    amount = sloConfig.ReducedAllowanceAmount;
                    type = DailyAllowanceType.Reduced;
                }
                else if (hours >= 8 && hours < 12)
                {
                    amount = sloConfig.HalfAllowanceAmount;
                    type = DailyAllowanceType.Half;
                    if (breakfast)
                        factor = sloConfig.HalfAllowanceReducedPercentageForIncludedBreakfast / 100;
                }
                else if (hours >= 12)
                {
                    amount = sloConfig.FullAllowanceAmount;
                    type = DailyAllowanceType.Full;
                    if (breakfast)
                        factor = sloConfig.FullAllowanceReducedPercentageForIncludedBreakfast / 100;
                }
                else
                {
                    // Fewer than 6 hours; the caller has already dropped such days.
                    return (0, type);
                }

                amount *= 1 - factor;
                // The SI amount still goes through conversion, using the destination allowance's
                // currency code.
                decimal eur = await ConvertToEurAsync(day, currencyCode, amount, exchangeCache).ConfigureAwait(false);
                return (eur, type);
            }
            else
            {
                amount = foreignDailyAllowanceAmount;
                // A zero or negative foreign rate gives 0 with tier Without.
                if (amount <= 0)
                    return (0, type);

                if (hours >= 6 && hours < 8)
                {
                    // 25 percent of the rate; with all three meals it falls to a fifth of that,
                    // e.g. 40 → 10 → 2.
                    amount = amount * 0.25m;
                    type = DailyAllowanceType.Reduced;
                    if (breakfast && lunch && dinner)
                    {
                        amount = amount * 0.2m
                            ;
                    }
                    decimal eur = await ConvertToEurAsync(day, currencyCode, amount, exchangeCache).ConfigureAwait(false);
                    return (eur, type);
                }
                else if (hours >= 8 && hours < 14)
                {
                    // Example: rate 80 for 10 hours with breakfast and lunch gives 80 × 0.75 = 60,
                    // factor 0.19, so 48.6 before conversion.
                    amount = amount * 0.75m;
                    type = DailyAllowanceType.Half;
                    // All three meals replaces the per-meal cuts and leaves 20 percent.
                    if (breakfast && lunch && dinner)
                    {
                        amount = amount * 0.2m
                        ;
                        decimal eurAllMeals = await ConvertToEurAsync(day, currencyCode, amount, exchangeCache).ConfigureAwait(false);
                        return (eurAllMeals, type);
                    }
                    if (breakfast) factor = 0.15m;
                    if (lunch) factor += 0.04m;
                    if (dinner) factor += 0.04m;
                    amount *= 1 - factor;
                    decimal eur = await ConvertToEurAsync(day, currencyCode, amount, exchangeCache).ConfigureAwait(false);
                    return (eur, type);
                }
                else if (hours >= 14)
                {
                    type = DailyAllowanceType.Full;
                    if (breakfast && lunch && dinner)
                    {
                        amount = amount * 0.2m
                        ;
                        decimal eurAllMeals = await ConvertToEurAsync(day, currencyCode, amount, exchangeCache).ConfigureAwait(false);
                        return (eurAllMeals, type);
                    }
                    // Example: rate 80 with breakfast and dinner gives factor 0.45, so 44 before
                    // conversion.
                    if (breakfast) factor = 0.1m;
                    if (lunch) factor += 0.35m;
                    if (dinner) factor += 0.35m;
                    amount *= 1 - factor;
                    decimal eur = await ConvertToEurAsync(day, currencyCode, amount, exchangeCache).ConfigureAwait(false);
                    return (eur, type);
                }
                else
                {
                    // Under 6 hours; as with SI, the caller has already removed such days.
                    amount = 0;
                    type = DailyAllowanceType.Without;
                    return (0, type);
                }
            }
        }

        /// <summary>
        /// Divides the amount by the rate, so the rate is read as foreign units per euro: 100 at
        /// rate 1.25 gives 80.
        /// </summary>
        private static async Task<decimal> ConvertToEurAsync(
            DateTime date,
            string currencyCode,
            decimal amount,
            Dictionary<string, decimal> exchangeCache)
        {
            if (string.IsNullOrWhiteSpace(currencyCode) || currencyCode == HomeCurrency)
                return amount;

            DateTime d = date.Date;
            // Today and future dates use yesterday's rate.
            if (d >= DateTime.Today)
                d = DateTime.Today.AddDays(-1);
            string key = $"{d:yyyy-MM-dd}_{currencyCode}";
            if (!exchangeCache.TryGetValue(key, out decimal rate))
            {
                rate = await FetchExchangeRateAsync(d, currencyCode).ConfigureAwait(false);
                // A failed fetch caches 0, so the same date and currency pair is not retried
                // during this calculation and converts to 0.
                exchangeCache[key] = rate;
            }
            if (rate <= 0)
                return 0;
            return amount / rate;
        }

        /// <summary>
        /// Fetches one rate by date and currency code using a new client with a 3-second timeout.
        /// Any exception, an unsuccessful response or an empty data list returns 0; otherwise the
        /// first data item's value is used.
        /// </summary>
        private static async Task<decimal> FetchExchangeRateAsync(DateTime date, string currencyCode)
        {
            using HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

            string url = $"https://api.bsi.si/exchange/daily?date={date:yyyy-MM-dd}&code={currencyCode}";
            try
            {
                string json = await http.GetStringAsync(url).ConfigureAwait(false);
                ApiExchangeResponse? apiResponse = JsonSerializer.Deserialize<ApiExchangeResponse>(json);
                if (apiResponse != null && apiResponse.success && apiResponse.data != null && apiResponse.data.Count > 0)
                    return apiResponse.data[0].value;
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Per-day accumulator: summed hours plus the country, currency and rate of the last
        /// destination touching that day.
        /// </summary>
        private sealed class DayHours
        {
            public int Hours { get; set; }
            public string CountryCode { get; set; } = string.Empty;
            public string CurrencyCode { get; set; } = string.Empty;
            public decimal ForeignDailyAllowanceAmount { get; set; }
        }

        /// <summary>
        /// The lower-case property names bind only to JSON keys spelled the same way, since
        /// System.Text.Json matches names case-sensitively by default.
        /// </summary>
        private sealed class ApiExchangeResponse
        {
            public bool success { get; set; }
            public List<ApiDataItem>? data { get; set; }
        }

        private sealed class ApiDataItem
        {
            public decimal value { get; set; }
        }

    }

    /// <summary>
    /// One output row for each day with at least 6 hours, holding the converted amount rounded to
    /// cents.
    /// </summary>
    public sealed class TravelOrderDailyAllowanceLine
    {
        public DateTime Day { get; set; }
        public DailyAllowanceType DailyAllowanceType { get; set; }
        public bool Breakfast { get; set; }
        public bool Lunch { get; set; }
        public bool Dinner { get; set; }
        public decimal Amount { get; set; }
    }
}
