/*
 * One lunch report row: a selected meal, its price, notes and an ignore flag.
 */
using Fentevo.Domain.Lunch;

namespace Fentevo.Application.Reports.Lunch
{
    public class LunchUserReportEntry
    {
        public string notes { get; set; }
        public decimal mealPrice { get; set; }
        public bool ignoreMeal { get; set; }
        public LunchUserSelectedMeal meal { get; set; }

        /// <summary>
        /// Sets nothing, so notes starts null and mealPrice zero.
        /// </summary>
        public LunchUserReportEntry()
        {
        }
    }
}
