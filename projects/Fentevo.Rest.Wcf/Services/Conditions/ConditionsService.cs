/*
 * Lets administrators list, add, update and delete conditions, passing each call through to
 * ConditionsRepository. Each method first takes the shared LockManager lock and holds it for the
 * whole call: an upgradable read lock for the listing and a write lock for changes. Inside the
 * lock it checks the admin's right on the Conditions menu for the matching action. A missing right
 * fills the response through InsufficientConditionRights and returns before the repository is
 * touched. Successful calls record a trace message.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Conditions
{
    public class ConditionsService : ServiceBase, IConditionsService
    {
        /// <summary>
        /// Needs the READ right on the Conditions menu. An ACL exception thrown anywhere in the try
        /// block is turned into an empty list rather than an error.
        /// </summary>
        public ConditionsServiceResponse GetConditions()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = new ConditionsServiceResponse();
                try
                {
                    List<AdminRight> rights = new List<AdminRight>();
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.Conditions.ToString()));
                    // checkAdminAnyRights passes when any listed right is held; with a single
                    // entry this is just that one right.
                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientConditionRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.Conditions.ToString());
                        return response;
                    }

                    response.Conditions = ConditionsRepository.GetAll();
                    SaveTraceMessage(ServiceIds.GET_CONDITIONS, TraceAction.READ, typeof(Condition), 0, "Got all conditions");
                }
                catch (CodeksACLException)
                {
                    // The status is left as the response was constructed, so the caller gets an
                    // ordinary-looking response with no conditions.
                    response.Conditions = new List<Condition>();
                }
                return response;
            }
        }

        public ConditionsServiceResponse AddCondition(ConditionsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new ConditionsServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.INSERT, AdminRight.MenuActions.Conditions.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientConditionRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.INSERT, AdminRight.MenuActions.Conditions.ToString());
                    return response;
                }

                ConditionsRepository.Create(request.Condition);
                // Create is expected to fill in the new condition's Id, which is read back into
                // the response right after the call.
                response.Id = request.Condition.Id;
                SaveTraceMessage(ServiceIds.ADD_CONDITION, TraceAction.CREATE, typeof(Condition), response.Id);
                return response;
            }
        }

        /// <summary>
        /// Removes the condition by request.ConditionId alone; request.Condition is not read here.
        /// </summary>
        public ConditionsServiceResponse DeleteCondition(ConditionsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = new ConditionsServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Conditions.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientConditionRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Conditions.ToString());
                    return response;
                }
                ConditionsRepository.Delete(request.ConditionId);
                SaveTraceMessage(ServiceIds.DELETE_CONDITION, TraceAction.DELETE, typeof(Condition), request.ConditionId);
                return response;
            }
        }

        public ConditionsServiceResponse UpdateCondition(ConditionsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ConditionsServiceResponse response = new ConditionsServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Conditions.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientConditionRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Conditions.ToString());
                    return response;
                }

                // request.Condition must carry its Id, which serves both as the key for the
                // repository update and as the trace object id.
                ConditionsRepository.Update(request.Condition);
                SaveTraceMessage(ServiceIds.UPDATE_CONDITION, TraceAction.UPDATE, typeof(Condition), request.Condition.Id);
                return response;
            }
        }

        /// <summary>
        /// Fills a refused response: it sets InsufficientRights, marks the message Translated and
        /// names the action, the object type and the id. For example, DELETE on Menu with id
        /// Conditions gives "User does not have required right DELETE on object Menu [Conditions]".
        /// The response is passed by ref, but only its properties are set.
        /// </summary>
        public void InsufficientConditionRights(ref ConditionsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = ConditionsServiceResponse.InsufficientRights;
            string s = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = s;
            r.Translated = true;
        }
    }
}
