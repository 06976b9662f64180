/*
 * Response carrying a list of LunchGetOrderedMenuIdData entries, which starts empty, plus named
 * int codes for the outcome.
 */
using System.Collections.Generic;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchGetOrderedMenuIdsResponse : ServiceResponseBase
    {
        public LunchGetOrderedMenuIdsResponse()
        {
            OrderedMenuIds = new List<LunchGetOrderedMenuIdData>();
        }
        /// <summary>
        /// Codes 1 to 4 are positive and codes -5 to -7 are negative; none of the codes here uses
        /// 0.
        /// </summary>
        public const int InvalidRequest = 1;
        public const int LunchForIntervalAlreadyServed = 2;
        public const int CodeksOffline = 3;
        public const int CannotOrderLunchDueToDayLimit = 4;
        public const int UserDoesntHaveEditRight = -5;
        public const int StatusCannotOrderOnSelectedDay = -6;
        public const int StatusCannotOrderInLockedPeriod = -7;

        public List<LunchGetOrderedMenuIdData> OrderedMenuIds { get; set; }
    }
}
