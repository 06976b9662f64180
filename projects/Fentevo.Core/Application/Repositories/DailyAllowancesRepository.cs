/*
 * Manages daily allowance records in FentevoObjectCollection. Requests from the travel orders REST
 * layer are copied field by field into DailyAllowance objects for creating and updating, and
 * records can also be listed, fetched by id, saved directly or deleted. Add and Update copy the
 * same twenty-four fields, so a field added to the request must be mapped in both places. Update
 * and Delete look the record up by id first and do nothing when GetIfSet finds none.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Rest.Shared.TravelOrders;

namespace Fentevo.Application.Repositories
{
    public static class DailyAllowancesRepository
    {
        public static List<DailyAllowance> GetAll()
        {
            return FentevoObjectCollection<DailyAllowance>.GetAll();
        }

        /// <summary>
        /// Uses GetIfSet, the same lookup that Update and Delete rely on before they act on a
        /// record.
        /// </summary>
        public static DailyAllowance Get(int id)
        {
            return FentevoObjectCollection<DailyAllowance>.GetIfSet(id);
        }

        /// <summary>
        /// Maps the request onto a fresh DailyAllowance. request.Id is not copied, so the caller
        /// gets its id only from the value this method returns.
        /// </summary>
        public static int Add(DailyAllowancesRequest request)
        {
            var dailyAllowance = new DailyAllowance
            {
                CountryId = request.CountryId,
                Amount = request.Amount,
                CurrencyCode = request.CurrencyCode,
                ValidFrom = request.ValidFrom,
                HourStartReduced = request.HourStartReduced,
                HourStartHalf = request.HourStartHalf,
                HourStartFull = request.HourStartFull,
                AmountReduced = request.AmountReduced,
                AmountHalf = request.AmountHalf,
                AmountFull = request.AmountFull,
                PercentReduced = request.PercentReduced,
                PercentHalf = request.PercentHalf,
                PercentFull = request.PercentFull,
                BreakfastPercentReduced = request.BreakfastPercentReduced,
                BreakfastPercentHalf = request.BreakfastPercentHalf,
                BreakfastPercentFull = request.BreakfastPercentFull,
                LunchPercentReduced = request.LunchPercentReduced,
                LunchPercentHalf = request.LunchPercentHalf,
                LunchPercentFull = request.LunchPercentFull,
                DinnerPercentReduced = request.DinnerPercentReduced,
                DinnerPercentHalf = request.DinnerPercentHalf,
                DinnerPercentFull = request.DinnerPercentFull,
                AllMealsPercent = request.AllMealsPercent,
                CostPerKmForPrivateVehicle = request.CostPerKmForPrivateVehicle
            };
            
            var id = 0;
            // The initial 0 is always replaced by the value Save returns, and that value goes back
            // to the caller unchanged.
            id = FentevoObjectCollection<DailyAllowance>.Save(dailyAllowance);

            return id;
        }
        
        /// <summary>
        /// Saves a DailyAllowance exactly as given, with no mapping from a request, so the caller
        /// must have set every field it wants stored.
        /// </summary>
        public static int UpdateSave(DailyAllowance w)
        {
            var result = 0;
            result = FentevoObjectCollection<DailyAllowance>.Save(w);
            return result;
        }

        public static void Delete(int id)
        {
            var dailyAllowance = FentevoObjectCollection<DailyAllowance>.GetIfSet(id);
            // An id with no record is ignored instead of raising an error.
            if (dailyAllowance != null)
                FentevoObjectCollection<DailyAllowance>.Delete(dailyAllowance);
        }

        public static void Update(DailyAllowancesRequest request)
        {
            // Changes the stored object in place. When request.Id matches no record, nothing is
            // saved, and the void return gives the caller no signal of this.
            var dailyAllowance = FentevoObjectCollection<DailyAllowance>.GetIfSet(request.Id);
            if (dailyAllowance != null)
            {
                dailyAllowance.CountryId = request.CountryId;
                dailyAllowance.Amount = request.Amount;
                dailyAllowance.CurrencyCode = request.CurrencyCode;
                dailyAllowance.ValidFrom = request.ValidFrom;
                dailyAllowance.HourStartReduced = request.HourStartReduced;
                dailyAllowance.HourStartHalf = request.HourStartHalf;
                dailyAllowance.HourStartFull = request.HourStartFull;
                dailyAllowance.AmountReduced = request.AmountReduced;
                dailyAllowance.AmountHalf = request.AmountHalf;
                dailyAllowance.AmountFull = request.AmountFull;
                dailyAllowance.PercentReduced = request.PercentReduced;
                dailyAllowance.PercentHalf = request.PercentHalf;
                dailyAllowance.PercentFull = request.PercentFull;
                dailyAllowance.BreakfastPercentReduced = request.BreakfastPercentReduced;
                dailyAllowance.BreakfastPercentHalf = request.BreakfastPercentHalf;
                dailyAllowance.BreakfastPercentFull = request.BreakfastPercentFull;
                dailyAllowance.LunchPercentReduced = request.LunchPercentReduced;
                dailyAllowance.LunchPercentHalf = request.LunchPercentHalf;
                dailyAllowance.LunchPercentFull = request.LunchPercentFull;
                dailyAllowance.DinnerPercentReduced = request.DinnerPercentReduced;
                dailyAllowance.DinnerPercentHalf = request.DinnerPercentHalf;
                dailyAllowance.DinnerPercentFull = request.DinnerPercentFull;
                dailyAllowance.AllMealsPercent = request.AllMealsPercent;
                dailyAllowance.CostPerKmForPrivateVehicle = request.CostPerKmForPrivateVehicle;
                // Save is called only after all twenty-four fields are copied, so this method
                // never saves a record with only some of its fields updated.
                FentevoObjectCollection<DailyAllowance>.Save(dailyAllowance);
            }
        }
    }
}
