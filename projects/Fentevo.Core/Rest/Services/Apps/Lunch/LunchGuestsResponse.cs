/*
 * Response returning selected meals and guests, with each list started empty, plus named result
 * codes 1 to 5.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchGuestsResponse : ServiceResponseBase
    {
        public const int VisitorNotSelected = 1;
        public const int NotEnoughVisitorInformation = 2;
        public const int MealNotSelected = 3;
        public const int VisitorNotFound = 4;
        public const int NotCurrentUsersVisitor = 5;

        public LunchGuestsResponse()
        {
            meals = new List<LunchUserSelectedMeal>();
            guests = new List<Visitor>();
        }

        /// <summary>
        /// The lowercase property names carry through as the element names meals and guests under
        /// XmlSerializer.
        /// </summary>
        public List<LunchUserSelectedMeal> meals { get; set; }
        public List<Visitor> guests { get; set; }
    }
}
