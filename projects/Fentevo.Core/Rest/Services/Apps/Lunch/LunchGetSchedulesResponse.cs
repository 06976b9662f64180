/*
 * Response holding LunchSchedule items in a list created empty, so a reply without schedules still
 * has a non-null list.
 */
using System.Collections.Generic;

using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchGetSchedulesResponse : ServiceResponseBase
    {
        public LunchGetSchedulesResponse()
        {
            Schedules = new List<LunchSchedule>();
        }

        public List<LunchSchedule> Schedules { get; set; }
    }
}
