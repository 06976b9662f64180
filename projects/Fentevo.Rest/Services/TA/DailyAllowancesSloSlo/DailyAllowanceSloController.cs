/*
 * Exposes POST endpoints to list, add, delete and update daily allowance records. Each follows the
 * same sequence: build an empty response, check the caller's right for the matching action, then
 * make the repository call and save a trace record inside a lock. Listing takes the upgradable
 * read lock, while the three changing actions take the write lock.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.TravelOrders;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.TA.DailyAllowancesSloSlo
{
    [ApiController]
    [Route("json/[action]")]
    public class DailyAllowanceSloController : FentevoWebApiControllerBase
    {
        public DailyAllowanceSloController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(DailyAllowanceSloController), httpContextAccessor)
        { }

        [HttpPost]
        public JsonResult GetDailyAllowancesSlo()
        {
            DailyAllowancesSloResponse response = new DailyAllowancesSloResponse();
            // The read check passes no object id, so the menu action name is used as the id
            // string.
            if (!CheckRights(response, ActionsEnum.Read))
                return response.JsonResultWrapped();
            using (LockManager.Locker.UpgradableReadLock())
            {
                // Here the list is read before the trace is saved, so a failing read leaves no
                // trace entry.
                response.DailyAllowancesSlo = DailyAllowanceSloRepository.GetAll();
                SaveTraceMessage(ServiceIds.GetDailyAllowancesSlo, TraceAction.GetAll, typeof(DailyAllowanceSlo));
            }
            // Rejected checks return the wrapped response with no arguments, whereas every result
            // after repository work passes (false, true).
            return response.JsonResultWrapped(false, true);
        }


        [HttpPost]
        public JsonResult AddDailyAllowanceSlo(DailyAllowancesSloRequest request)
        {
            DailyAllowancesSloResponse response = new DailyAllowancesSloResponse();
            if (!CheckRights(response, ActionsEnum.Insert))
                return response.JsonResultWrapped();
            using (LockManager.Locker.WriteLock())
            {
                // The new record's id from the repository goes on the response and into the trace
                // entry, so tracing must follow Add.
                response.Id = DailyAllowanceSloRepository.Add(request);
                SaveTraceMessage(ServiceIds.AddDailyAllowanceSlo, TraceAction.Add, typeof(DailyAllowanceSlo), response.Id);
            }
            return response.JsonResultWrapped(false, true);
        }

        [HttpPost]
        public JsonResult DeleteDailyAllowanceSlo(DailyAllowancesSloRequest request)
        {
            DailyAllowancesSloResponse response = new DailyAllowancesSloResponse();
            // Delete and update check rights against the specific record, so the id string is that
            // number; for example, 42 becomes "42".
            if (!CheckRights(response, ActionsEnum.Delete, request.Id))
                return response.JsonResultWrapped();
            using (LockManager.Locker.WriteLock())
            {
                // On delete the response carries no id or data, so the caller gets only the
                // wrapped result.
                DailyAllowanceSloRepository.Delete(request.Id);
                SaveTraceMessage(ServiceIds.DeleteDailyAllowanceSlo, TraceAction.Delete, typeof(DailyAllowanceSlo), request.Id);
            }
            return response.JsonResultWrapped(false, true);
        }

        [HttpPost]
        public JsonResult UpdateDailyAllowanceSlo(DailyAllowancesSloRequest request)
        {
            DailyAllowancesSloResponse response = new DailyAllowancesSloResponse();
            if (!CheckRights(response, ActionsEnum.Update, request.Id))
                return response.JsonResultWrapped();
            using (LockManager.Locker.WriteLock())
            {
                // The whole request is handed to the repository, and the trace takes its id from
                // request.Id.
                DailyAllowanceSloRepository.Update(request);
                SaveTraceMessage(ServiceIds.UpdateDailyAllowanceSlo, TraceAction.Update, typeof(DailyAllowanceSlo), request.Id);
            }
            return response.JsonResultWrapped(false, true);
        }

        private bool CheckRights(ServiceResponseBase response, ActionsEnum action, int? objectId = null)
        {
            // A supplied objectId becomes its decimal text, and null becomes the name of
            // MenuActions.DailyAllowancesSlo. The type argument, menu values and TA object type
            // are the same for every action.
            string idStr = objectId?.ToString() ?? MenuActions.DailyAllowancesSlo.ToString();
            return CheckRights<DailyAllowanceSlo>(response, (int)MenuEnum.TaStart, (int)MenuEnum.TaStart, ObjectTypeEnum.TA, action, idStr);
        }
    }
}
