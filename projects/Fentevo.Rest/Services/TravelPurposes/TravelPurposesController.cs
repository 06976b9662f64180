/*
 * Serves travel-purpose listing, adding, deleting and renaming as POST JSON actions. Each action
 * builds a TravelPurposesServiceResponse and checks an admin right for its kind of action through
 * the private CheckRights helper. If the check fails, it returns that wrapped response at once.
 * Otherwise it calls TravelPurposeRepository and records a trace message while holding a
 * LockManager.Locker lock: an upgradable read lock for the listing and a write lock for the
 * changes.
 */
using Macross.Json.Extensions;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Rest.Shared.TravelOrders;
using Fentevo.Rest.Extensions;
using Fentevo.FentevoLib.Definitions;
using AdminRight = Fentevo.Domain.AdminRight;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.TravelPurposes
{
    /// <summary>
    /// The "[action]" token gives each method its own URL from its name, for example POST
    /// json/AddTravelPurpose.
    /// </summary>
    [ApiController]
    [Route("json/[action]")]
    public class TravelPurposesController : Rest.Controllers.FentevoWebApiControllerBase
    {
        public TravelPurposesController(IHttpContextAccessor httpContextAccessor) : base(typeof(TravelPurposesController), httpContextAccessor)
        {
        }

        [HttpPost]
        public JsonResult GetTravelPurposes()
        {
            var response = new TravelPurposesServiceResponse();
            // When the check fails, the response is returned with JsonResultWrapped(true), and
            // neither the repository nor the trace is reached.
            if (!CheckRights(response, AdminRight.ActionsEnum.FILTER))
                return response.JsonResultWrapped(true);
            using (Fentevo.Application.Managers.LockManager.Locker.UpgradableReadLock())
            {
                response.TravelPurposes = TravelPurposeRepository.GetAll();
                // The trace uses object id 0 because the listing is not tied to one purpose.
                SaveTraceMessage(ServiceIds.GET_TRAVELPURPOSES, TraceAction.GET, typeof(TravelPurpose), 0, "Got all travel purposes");
            }
            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult AddTravelPurpose(TravelPurposesServiceRequest request)
        {
            var response = new TravelPurposesServiceResponse();
            if (!CheckRights(response, AdminRight.ActionsEnum.MODIFY))
                return response.JsonResultWrapped(true);
            using (Fentevo.Application.Managers.LockManager.Locker.WriteLock())
            {
                // The id returned by Add is both sent back to the caller and used as the object id
                // in the trace.
                response.Id = TravelPurposeRepository.Add(request.Name);
                SaveTraceMessage(ServiceIds.ADD_TRAVELPURPOSE, TraceAction.POST, typeof(TravelPurpose), response.Id);
            }
            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult DeleteTravelPurpose(TravelPurposesServiceRequest request)
        {
            var response = new TravelPurposesServiceResponse();
            if (!CheckRights(response, AdminRight.ActionsEnum.DELETE))
                return response.JsonResultWrapped(true);
            using (Fentevo.Application.Managers.LockManager.Locker.WriteLock())
            {
                // Only request.Id is read here; any Name in the request is ignored.
                TravelPurposeRepository.Delete(request.Id);
                SaveTraceMessage(ServiceIds.DELETE_TRAVELPURPOSE, TraceAction.DELETE, typeof(TravelPurpose), request.Id);
            }
            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult UpdateTravelPurpose(TravelPurposesServiceRequest request)
        {
            var response = new TravelPurposesServiceResponse();
            if (!CheckRights(response, AdminRight.ActionsEnum.EDIT))
                return response.JsonResultWrapped(true);
            using (Fentevo.Application.Managers.LockManager.Locker.WriteLock())
            {
                TravelPurposeRepository.Update(request.Id, request.Name);
                SaveTraceMessage(ServiceIds.UPDATE_TRAVELPURPOSE, TraceAction.PUT, typeof(TravelPurpose), request.Id);
            }
            // Unlike the other successful actions, this one wraps its result with true, the same
            // flag used for the rights-failure returns.
            return response.JsonResultWrapped(true);
        }

        /// <summary>
        /// Forwards to the base generic CheckRights with fixed arguments 8, 8 and
        /// ObjectTypeEnum.Enum. No caller passes objectId, so the last argument is always the
        /// TravelPurposes menu action name.
        /// </summary>
        bool CheckRights(ServiceResponseBase response, AdminRight.ActionsEnum action, int? objectId = null)
        {
            return CheckRights<TravelPurpose>(response, 8, 8, AdminRight.ObjectTypeEnum.Enum, action, (objectId?.ToString() ?? AdminRight.MenuActions.TravelPurposes.ToString()));
        }
    }
}
