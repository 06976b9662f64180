/*
 * Response bundling default meals with Place, Interval, LunchMenuGroup, LunchMenuType and
 * LunchSchedule lists; the constructor creates all six lists empty.
 */
using System.Collections.Generic;

using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchUserDefaultMealsResponse : ServiceResponseBase
    {

        public LunchUserDefaultMealsResponse()
        {
            LunchUserDefaultMeal = new List<LunchUserDefaultMeal>();
            Place = new List<Place>();
            Interval = new List<Interval>();
            MenuGroup = new List<LunchMenuGroup>();
            MenuType = new List<LunchMenuType>();
            Schedule = new List<LunchSchedule>();
        }
        /// <summary>
        /// Each list property is named after its element type in the singular, even though it holds
        /// many items; XmlSerializer uses that name for the wrapper element.
        /// </summary>
        public List<LunchUserDefaultMeal> LunchUserDefaultMeal { get; set; }
        public List<Place> Place { get; set; }
        public List<Interval> Interval { get; set; }
        public List<LunchMenuGroup> MenuGroup { get; set; }
        public List<LunchMenuType> MenuType { get; set; }
        public List<LunchSchedule> Schedule { get; set; }
    }
}
