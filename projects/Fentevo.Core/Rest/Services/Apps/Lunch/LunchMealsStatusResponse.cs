/*
 * Response holding per-meal counts, where each LunchMealStatus pairs a MealId with used and
 * ordered totals written as XML attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchMealsStatusResponse : ServiceResponseBase
    {
        public LunchMealsStatusResponse()
        {
            MealStatuses = new List<LunchMealStatus>();
        }

        public List<LunchMealStatus> MealStatuses { get; set; }
    }

    [XmlRoot]
    public class LunchMealStatus
    {
        /// <summary>
        /// Both counts start at zero, so a status created for a meal with nothing recorded reports
        /// 0 used and 0 ordered.
        /// </summary>
        public LunchMealStatus()
        {
            UsedMeals = 0;
            OrderedMeals = 0;
        }

        [XmlAttribute]
        public int MealId { get; set; }
        [XmlAttribute]
        public int UsedMeals { get; set; }
        [XmlAttribute]
        public int OrderedMeals { get; set; }
    }
}
