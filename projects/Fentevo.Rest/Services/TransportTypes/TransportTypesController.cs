/*
 * Lists, adds, deletes and renames transport types for the admin client through JSON POST actions
 * routed as "json/<action name>". Each action first calls CheckRights with the right it needs
 * (Get, Add, Delete or Update), returns the wrapped response at once when that fails, and
 * otherwise calls TransportTypesRepository and saves a trace message while holding a LockManager
 * lock. Reading uses an upgradable read lock and the changes use the write lock. AddTransportType
 * differs from the others in checking rights after it has taken the write lock.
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

namespace Fentevo.Rest.Services.TransportTypes
{
    /// <summary>
    /// Handle requests regarding transport types
    /// </summary>
    [ApiController]
    [Route("json/[action]")]
    public class TransportTypesController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Init controller
        /// </summary>
        public TransportTypesController(IHttpContextAccessor httpContextAccessor) : base(typeof(TransportTypesController), httpContextAccessor)
        {
        }


        /// <summary>
        /// Return all records. Requires Get right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult GetTransportTypes()
        {
            // Output and checks
            TransportTypesResponse response = new TransportTypesResponse();

            // When the check fails, the response already holds the status set by the base rights
            // check.
            if (!CheckRights(response, AdminRight.ActionsEnum.Get))
            {
                return response.JsonResultWrapped();
            }

            // Return all records
            using (LockManager.Locker.UpgradableReadLock())
            {
                // All records are returned; there is no paging or filtering here.
                response.TransportTypes = TransportTypesRepository.GetAll();
                // The trace uses object id 0 because the read covers all records, not a single
                // one.
                SaveTraceMessage(ServiceIds.TransportTypes_GetTransportTypes, TraceAction.Get, typeof(TransportType), 0, $"Got all transport types");
            }

            return response.JsonResultWrapped();
        }


        /// <summary>
        /// Add new record. Requires Add right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult AddTransportType(TransportTypesRequest request)
        {
            // Output and checks
            TransportTypesResponse response = new TransportTypesResponse();

            using (LockManager.Locker.WriteLock())
            {
                // Here the rights check runs while the write lock is held, so a rejected request
                // also waits for the lock.
                if (!CheckRights(response, AdminRight.ActionsEnum.Add))
                {
                    return response.JsonResultWrapped();
                }

                // Add record
                response.Id = TransportTypesRepository.Add(request.Name);
                SaveTraceMessage(ServiceIds.TransportTypes_AddTransportType, TraceAction.Add, typeof(TransportType), response.Id);
            }

            return response.JsonResultWrapped();
        }


        /// <summary>
        /// Delete selected record. Requires Delete right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult DeleteTransportType(TransportTypesRequest request)
        {
            // Output and checks
            TransportTypesResponse response = new TransportTypesResponse();

            if (!CheckRights(response, AdminRight.ActionsEnum.Delete))
            {
                return response.JsonResultWrapped();
            }

            // Delete record
            using (LockManager.Locker.WriteLock())
            {
                // The record is chosen only by request.Id; the request name is not used.
                TransportTypesRepository.Delete(request.Id);
                SaveTraceMessage(ServiceIds.TransportTypes_DeleteTransportType, TraceAction.Delete, typeof(TransportType), request.Id);
            }

            return response.JsonResultWrapped();
        }


        /// <summary>
        /// Update selected record. Requires Update right to access this method.
        /// </summary>
        [HttpPost]
        public JsonResult UpdateTransportType(TransportTypesRequest request)
        {
            // Output and checks
            TransportTypesResponse response = new TransportTypesResponse();

            if (!CheckRights(response, AdminRight.ActionsEnum.Update))
            {
                return response.JsonResultWrapped();
            }

            // Update record
            using (LockManager.Locker.WriteLock())
            {
                // Id selects the record and Name is the new value passed to the repository.
                TransportTypesRepository.Update(request.Id, request.Name);
                SaveTraceMessage(ServiceIds.TransportTypes_UpdateTransportType, TraceAction.Update, typeof(TransportType), request.Id);
            }

            return response.JsonResultWrapped();
        }


        #region Checks

        /// <summary>
        /// Maps the optional object id to the string the base check expects; every caller here
        /// omits it, so the menu item name ttsMenuTransportTypes is always checked.
        /// </summary>
        private bool CheckRights(ServiceResponseBase response, AdminRight.ActionsEnum action, int? objectId = null)
        {
            string innerObjectId = objectId?.ToString() ?? AdminRight.MenuActions.ttsMenuTransportTypes.ToString();

            // Delegates to the generic base CheckRights for TransportType with the
            // RiTransportTypes object type and the requested action, passing the same literal 8
            // both positionally and as fentevoAppsNumber.
            return CheckRights<TransportType>(response, 8, fentevoAppsNumber: 8, objectType: AdminRight.ObjectTypeEnum.RiTransportTypes, action: action, objectId: innerObjectId);
        }

        #endregion
    }
}
