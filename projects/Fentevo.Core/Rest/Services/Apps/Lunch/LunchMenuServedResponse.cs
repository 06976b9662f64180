/*
 * Response listing long ids in SavedIds, which starts empty; this is the same type as the CacheId
 * sent with each served lunch.
 */
using System.Collections.Generic;

using Fentevo.Domain.Lunch;
using Fentevo.Rest.Services.Apps.Lunch;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchMenuServedResponse : ServiceResponseBase
    {
        public LunchMenuServedResponse()
        {
            SavedIds = new List<long>();
        }

        public List<long> SavedIds { get; set; }
    }
}
