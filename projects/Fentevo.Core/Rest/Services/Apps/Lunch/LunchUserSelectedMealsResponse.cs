/*
 * Data contract response returning users, places, intervals, schedules, selected meals and menus
 * in six lists, plus two negative result codes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [DataContract]
    public class LunchUserSelectedMealsResponse : ServiceResponseBase
    {
        public const int ResultNoUsersSelected = -1;
        public const int ResultNoRightForUsers = -2;

        /// <summary>
        /// The lists start empty only for objects built with new. DataContractSerializer does not
        /// run constructors when deserializing, so a list missing from the incoming data stays
        /// null.
        /// </summary>
        public LunchUserSelectedMealsResponse()
        {
            Users = new List<MinimalUser>();
            Places = new List<Place>();
            Intervals = new List<Interval>();
            Schedules = new List<LunchSchedule>();
            Meals = new List<LunchUserSelectedMeal>();
            Menus = new List<LunchMenu>();
        }

        [DataMember]
        public List<MinimalUser> Users { get; set; }
        [DataMember]
        public List<Place> Places { get; set; }
        [DataMember]
        public List<Interval> Intervals { get; set; }
        [DataMember]
        public List<LunchSchedule> Schedules { get; set; }
        [DataMember]
        public List<LunchUserSelectedMeal> Meals { get; set; }
        [DataMember]
        public List<LunchMenu> Menus { get; set; }
    }
}
