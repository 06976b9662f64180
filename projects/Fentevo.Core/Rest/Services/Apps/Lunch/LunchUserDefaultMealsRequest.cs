/*
 * Request pairing a user id with default meals; with no XML attributes, XmlSerializer writes both
 * as child elements, and DefaultMeals stays null unless assigned.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Fentevo.Domain.Lunch;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchUserDefaultMealsRequest
    {
        public LunchUserDefaultMealsRequest()
        { }

        public int UserId { get; set; }
        public List<LunchUserDefaultMeal> DefaultMeals { get; set; }
    }
}
