/*
 * Lists, adds, deletes and renames travel expense types for the admin client through JSON POST
 * actions routed as "json/<action name>". Each action calls CheckRights with the right it needs,
 * returns the wrapped response at once on failure, and otherwise calls TravelExpenseTypeRepository
 * and saves a trace message under a LockManager lock: an upgradable read lock for reading and the
 * write lock for changes. The rights check reuses the transport types object type and menu item,
 * so the same admin right governs both lists. Successful Get, Add and Delete replies are wrapped
 * with the arguments false and true, while Update and every rejected reply use the default
 * wrapping.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Services.TravelOrders;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.TravelOrders;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.TravelExpenseTypes
{
    /// <summary>
    /// Handle requests regarding travel expense types
    /// </summary>
    [ApiController]
    [Route("json/[action]")]
    public class TravelExpenseTypesController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Init controller
        /// </summary>
        public TravelExpenseTypesController(IHttpContextAccessor httpContextAccessor) : base(typeof(TravelExpenseTypesController), httpContextAccessor)
        {
        }


        /// <summary>
        /// Return all records. Requires Get right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult GetTravelExpenseTypes()
        {
            // Output and checks
            TravelExpenseTypesResponse response = new TravelExpenseTypesResponse();

            // The rights check runs before any lock is taken, so a rejected request never waits
            // for the lock.
            if (!CheckRights(response, AdminRight.ActionsEnum.Get))
            {
                return response.JsonResultWrapped();
            }

            // Return all records
            using (LockManager.Locker.UpgradableReadLock())
            {
                // All records are returned in one list, with no paging or filtering.
                response.TravelExpenseTypes = TravelExpenseTypeRepository.GetAll();
                // The trace uses object id 0 because the read covers every record rather than one.
                SaveTraceMessage(ServiceIds.TravelExpenseTypes_GetTravelExpenseTypes, TraceAction.Get, typeof(TravelExpenseType), 0, $"Got all travel expense types");
            }

            // This success reply is wrapped with the arguments false and true, unlike the rejected
            // reply above, which uses the defaults.
            return response.JsonResultWrapped(false, true);
        }


        /// <summary>
        /// Add new record. Requires Add right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult AddTravelExpenseType(TravelExpenseTypesRequest request)
        {
            // Output and checks
            TravelExpenseTypesResponse response = new TravelExpenseTypesResponse();

            if (!CheckRights(response, AdminRight.ActionsEnum.Add))
            {
                return response.JsonResultWrapped();
            }

            // Add record
            using (LockManager.Locker.WriteLock())
            {
                // The id returned by the repository is sent back to the client and also used as
                // the traced object id.
                response.Id = TravelExpenseTypeRepository.Add(request.Name);
                SaveTraceMessage(ServiceIds.TravelExpenseTypes_AddTravelExpenseType, TraceAction.Add, typeof(TravelExpenseType), response.Id);
            }

            return response.JsonResultWrapped(false, true);
        }


        /// <summary>
        /// Delete selected record. Requires Delete right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult DeleteTravelExpenseType(TravelExpenseTypesRequest request)
        {
            // Output and checks
            TravelExpenseTypesResponse response = new TravelExpenseTypesResponse();

            if (!CheckRights(response, AdminRight.ActionsEnum.Delete))
            {
                return response.JsonResultWrapped();
            }

            // Delete record
            using (LockManager.Locker.WriteLock())
            {
                // The record is chosen only by request.Id; the request name is ignored for
                // deletion.
                TravelExpenseTypeRepository.Delete(request.Id);
                SaveTraceMessage(ServiceIds.TravelExpenseTypes_DeleteTravelExpenseType, TraceAction.Delete, typeof(TravelExpenseType), request.Id);
            }

            return response.JsonResultWrapped(false, true);
        }


        /// <summary>
        /// Update selected record. Requires Update right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult UpdateTravelExpenseType(TravelExpenseTypesRequest request)
        {
            // Output and checks
            TravelExpenseTypesResponse response = new TravelExpenseTypesResponse();

            if (!CheckRights(response, AdminRight.ActionsEnum.Update))
            {
                return response.JsonResultWrapped();
            }

            // Update record
            using (LockManager.Locker.WriteLock())
            {
                // Id selects the record and Name is the new value passed to the repository.
                TravelExpenseTypeRepository.Update(request.Id, request.Name);
                SaveTraceMessage(ServiceIds.TravelExpenseTypes_UpdateTravelExpenseType, TraceAction.Update, typeof(TravelExpenseType), request.Id);
            }

            // Unlike the other successful replies in this controller, the update reply uses the
            // default wrapping with no arguments.
            return response.JsonResultWrapped();
        }


        #region Checks

        /// <summary>
        /// Falls back to the menu item name when no object id is given, and every caller here omits
        /// it; the name used is the transport types menu item, the same as in the transport types
        /// controller.
        /// </summary>
        private bool CheckRights(ServiceResponseBase response, AdminRight.ActionsEnum action, int? objectId = null)
        {
            string innerObjectId = objectId?.ToString() ?? AdminRight.MenuActions.ttsMenuTransportTypes.ToString();

            // Checks the requested action against the RiTransportTypes object type for
            // TravelExpenseType, passing the literal 8 both positionally and as fentevoAppsNumber.
            return CheckRights<TravelExpenseType>(response, 8, fentevoAppsNumber: 8, objectType: AdminRight.ObjectTypeEnum.RiTransportTypes, action: action, objectId: innerObjectId);
        }

        #endregion
    }
}
