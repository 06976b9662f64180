/*
 * Serves POST endpoints under access/conditions that list, add, delete and update conditions
 * through ConditionsRepository. Listing runs under the upgradable read lock of LockManager.Locker
 * and changes run under its write lock. Each endpoint first checks the matching Access right on
 * the Infinity menu entry and, on refusal, returns Status -1 through InsufficientConditionRights.
 * Successful calls are traced with SaveTraceMessage.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.Conditions
{
    [ApiController]
    [Route("access/conditions")]
    public class ConditionController : FentevoWebApiControllerBase
    {
        public ConditionController(IHttpContextAccessor httpContextAccessor) : base(typeof(ConditionController), httpContextAccessor)
        { }

        [HttpPost]
        [Route("all")]
        public ConditionsServiceResponse GetConditions()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                ConditionsServiceResponse response = new ConditionsServiceResponse();
                try
                {
                    List<AdminRight> rights = new List<AdminRight>();
                    // Every condition endpoint checks against MenuActions.Infinity, varying only
                    // the action: Read, Add, Remove or Modify.
                    rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Read, MenuActions.Infinity.ToString()));
                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientConditionRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Read, MenuActions.Infinity.ToString());
                        return response;
                    }

                    response.Conditions = ConditionsRepository.GetAll();

                    // The trace sits inside the try, so an ACL exception skips it, unlike the
                    // administrator listing.
                    SaveTraceMessage(ServiceIds.Api_Conditions_GetConditions, TraceAction.Get, typeof(Domain.Condition), 0, "Got all conditions");
                }
                catch (CodeksACLException)
                {
                    // An ACL exception yields an empty list, with Status and Message left unset.
                    response.Conditions = new List<Domain.Condition>();
                }
                return response;
            }
        }

        [HttpPost]
        [Route("add")]
        public ConditionsServiceResponse AddCondition(ConditionsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ConditionsServiceResponse response = new ConditionsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Add, MenuActions.Infinity.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientConditionRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Add, MenuActions.Infinity.ToString());
                    return response;
                }

                ConditionsRepository.Create(request.Condition);
                // The id is read back from request.Condition after Create, so Create must assign
                // it on that same object.
                response.Id = request.Condition.Id;

                // Unlike the administrator traces, no message text is passed here, only the id.
                SaveTraceMessage(ServiceIds.Api_Conditions_AddCondition, TraceAction.Create, typeof(Domain.Condition), response.Id);

                return response;
            }
        }

        [HttpPost]
        [Route("delete")]
        public ConditionsServiceResponse DeleteCondition(ConditionsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ConditionsServiceResponse response = new ConditionsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Remove, MenuActions.Infinity.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientConditionRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Remove, MenuActions.Infinity.ToString());
                    return response;
                }

                // The id comes from ConditionId rather than from request.Condition, so a delete
                // request needs no condition body.
                ConditionsRepository.Delete(request.ConditionId);

                SaveTraceMessage(ServiceIds.Api_Conditions_DeleteCondition, TraceAction.Delete, typeof(Domain.Condition), request.ConditionId);

                return response;
            }
        }

        [HttpPost]
        [Route("update")]
        public ConditionsServiceResponse UpdateCondition(ConditionsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ConditionsServiceResponse response = new ConditionsServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(ObjectTypeEnum.Access, ActionsEnum.Modify, MenuActions.Infinity.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientConditionRights(ref response, ObjectTypeEnum.Access, ActionsEnum.Modify, MenuActions.Infinity.ToString());
                    return response;
                }

                // Update takes the whole condition sent by the client, and its Id also keys the
                // trace.
                ConditionsRepository.Update(request.Condition);

                SaveTraceMessage(ServiceIds.Api_Conditions_UpdateCondition, TraceAction.Change, typeof(Domain.Condition), request.Condition.Id);

                return response;
            }
        }

        /// <summary>
        /// Gives the same result as the administrator version using string interpolation: Status
        /// -1, Translated true, and a message such as "User does not have required right Remove on
        /// object Access [Infinity]".
        /// </summary>
        void InsufficientConditionRights(ref ConditionsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string msg = $"User does not have required right {action.ToString()} on object {type.ToString()} [{id}]";
            r.Message = msg;
            r.Translated = true;
        }
    }
}
