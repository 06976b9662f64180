/*
 * Exposes lunch operations on Access for reading menus, intervals, schedules and location
 * settings, and for placing orders. Each method creates its own LunchService and returns its
 * response unchanged, so this class keeps no state between calls. Several methods share request
 * and response types, so a change to one of those types affects more than one operation.
 */
using Fentevo.Rest.Services.Apps.Lunch;
using Fentevo.Rest.Services.Timetables;

namespace Fentevo.Rest
{
    public partial class Access
    {
        /// <summary>
        /// Save served lunch
        /// </summary>
        /// <returns></returns>
        public LunchMenuServedResponse SaveServedLunch(LunchMenuServedRequest request)
        {
            var lunchService = new LunchService();
            return  lunchService.SaveServedLunch(request);
        }

        /// <summary>
        /// GetMenues
        /// </summary>
        public LunchGetMenuesResponse GetMenues(LunchGetMenuesRequest request)
        {
            var lunchService = new LunchService();
            return lunchService.GetMenues(request);
        }


        /// <summary>
        /// Get the id of menus that user ordered
        /// </summary>
        /// <returns></returns>

        public  LunchGetOrderedMenuIdsResponse GetOrderedMenuIds(LunchGetMenuesRequest request)
        {
            // Takes the same request type as GetMenues, so a client can reuse one request to fetch
            // the menus and then the ids it has ordered.
            var lunchService = new LunchService();
            return lunchService.GetOrderedMenuIds(request);
         }

        /// <summary>
        /// GetPlaceIntervals
        /// </summary>
        public IntervalsListLunchServiceResponse GetPlaceIntervals(LunchGetLocationIntervalsRequest request)
        {
            var lunchService = new LunchService();
            return lunchService.GetPlaceIntervals(request);
        }


        /// <summary>
        /// OrderMenu
        /// </summary>
        /// <returns></returns>
        public LunchGetOrderedMenuIdsResponse OrderMenu(LunchMenuOrderRequest request)
        {
            // Returns the same response type as GetOrderedMenuIds, so the reply to an order has
            // the same shape as the list of ordered menu ids.
            var lunchService = new LunchService();
            return lunchService.OrderMenu(request);
        }

        /// <summary>
        /// Get Schedules for location
        /// </summary>
        /// <returns></returns>
        public LunchGetSchedulesResponse GetSchedulesForLocation(LunchGetSchedulesRequest request)
        {
            var lunchService = new LunchService();
            return lunchService.GetSchedulesForLocation(request);
           
        }


        /// <summary>
        /// GetLunchLocationSettings
        /// </summary>
        /// <returns></returns>
        public LunchLocationSettingsResponse GetLunchLocationSettings(LunchLocationSettingsRequest request)
        {
            var lunchService = new LunchService();
            return lunchService.GetLunchLocationSettings(request);
        }


        /// <summary>
        /// GetLunchLocationMenuTypes
        /// </summary>
        /// <returns></returns>
        public LunchLocationSettingsResponse GetLunchLocationMenuTypes(LunchLocationSettingsRequest request)
        {
            // Uses the same request and response types as GetLunchLocationSettings. Only the
            // service method that is called differs.
            var lunchService = new LunchService();
            return lunchService.GetLunchLocationMenuTypes(request);
        }
    }
}
