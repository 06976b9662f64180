/*
 * Serves work obligation history records over WCF as four POST operations: read by user, add,
 * update and delete. The read takes an upgradable read lock from LockManager.Locker, and the three
 * changing operations take its write lock. Each changing operation first passes
 * checkLicenseAndSession and then checkRights, which gets the earliest start day involved so edits
 * in a locked month can be refused. Only after both checks pass does it change the repository and
 * save a trace message. Check failures come back as Status and Message on the response, not as
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Fentevo.Application.Managers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Services;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Application.Repositories.TA;
using Fentevo.FentevoLib.Definitions;
using static Fentevo.Domain.AdminRight;
using System.Transactions;

namespace Fentevo.Rest.Services.TA.WOHistory
{
    /// <summary>
    /// Each operation uses XmlSerializer for its body and is mapped to its own POST URI under
    /// /ta/wohistory.
    /// </summary>
    [ServiceContract]
    interface IWOHistoryService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wohistory/getwohistory")]
        WOHistoryResponse GetWOHistoryForUser(WOHistoryRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wohistory/addwohistory")]
        WOHistoryResponse AddWOHistory(WOHistoryRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wohistory/updatewohistory")]
        WOHistoryResponse UpdateWOHistory(WOHistoryRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/wohistory/deletewohistory")]
        WOHistoryResponse DeleteWOHistory(WOHistoryRequest request);
    }


    public class WOHistoryService : ServiceBase, IWOHistoryService
    {
        public WOHistoryResponse GetWOHistoryForUser(WOHistoryRequest request)
        { 
            // Returns the repository's histories for request.UserId and traces the access against
            // the User type, with no license, session or rights check.
            using (LockManager.Locker.UpgradableReadLock())
            {
                WOHistoryResponse response = new WOHistoryResponse();
                response.WorkObligationHistories = WOHistoryRepository.GetWoHistoryForUser(request.UserId);

                SaveTraceMessage(ServiceIds.WorkObligationGetBasedOnUserId, TraceAction.accessed, typeof(User), request.UserId);
              
                return response;
            }
        }

        public WOHistoryResponse AddWOHistory(WOHistoryRequest request)
        {
            WOHistoryResponse response = new WOHistoryResponse();

            using (LockManager.Locker.WriteLock())
            {
                // Earliest startDay in the request, used as the date for the rights check; for
                // entries starting on the 10th and the 5th of one month it is the 5th. A null or
                // empty list gives DateTime.MinValue.
                DateTime minDate = request.WorkObligationHistories != null && request.WorkObligationHistories.Count > 0
                    ? request.WorkObligationHistories.Min(w => w.startDay)
                    : DateTime.MinValue;

                // The && short-circuits, so rights are checked only after license and session
                // pass, and the response keeps the status set by whichever check failed.
                if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Add, minDate))
                {
                    // Tested again because the checks also pass for a null or empty list, and then
                    // nothing is created and the response keeps its defaults.
                    if (request.WorkObligationHistories != null && request.WorkObligationHistories.Count > 0)
                    {
                        foreach (WorkObligationHistory woh in request.WorkObligationHistories)
                        {
                            WOHistoryRepository.CreateWoHistory(woh);

                            // One trace is written per entry, with that entry's Id, right after it
                            // is created.
                            SaveTraceMessage(
                                    ServiceIds.WorkObligationHistoryCreate,
                                    TraceAction.posted,
                                    typeof(WorkObligationHistory),
                                    woh.Id);
                        }
                    }
                }
                return response;
            }
        }

        public WOHistoryResponse UpdateWOHistory(WOHistoryRequest request)
        {
            WOHistoryResponse response = new WOHistoryResponse();

            using (LockManager.Locker.WriteLock())
            {
                // The list goes straight into Min here, so a null or empty list throws before
                // either check runs.
                if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Edit, request.WorkObligationHistories.Min(w => w.startDay)))
                {
                    response.WorkObligationHistories = WOHistoryRepository.UpdateWoHistory(request.WorkObligationHistories);

                    // An empty result counts as failure with status -1, but the update trace below
                    // is still saved.
                    if (response.WorkObligationHistories.Count == 0)
                    {
                        response.Status = -1;
                        response.Message = "Error, no WorkObligationHistory saved";
                    }

                    SaveTraceMessage(
                            ServiceIds.WorkObligationHistoryUpdate,
                            TraceAction.changed,
                            typeof(WorkObligationHistory));
                }
                return response;
            }
        }

        public WOHistoryResponse DeleteWOHistory(WOHistoryRequest request)
        {
            WOHistoryResponse response = new WOHistoryResponse();

            using (LockManager.Locker.WriteLock())
            {
                // Ids are gathered for a partial delete, and minDate tracks the earliest startDay
                // of the stored records, not the request's values. DateTime.MinValue marks "not
                // set yet", so the first record always sets it; for stored starts on the 20th and
                // the 3rd it ends as the 3rd.
                List<int> woHistoryIds = new List<int>();
                DateTime minDate = DateTime.MinValue;
                foreach(WorkObligationHistory woh in request.WorkObligationHistories)
                {
                    woHistoryIds.Add(woh.Id);
                    // find a minimum deletable date
                    WorkObligationHistory woHistory = WOHistoryRepository.Get(woh.Id);
                    if (minDate == DateTime.MinValue || minDate > woHistory.startDay)
                        minDate = woHistory.startDay;
                }
                
                if (checkLicenseAndSession(ref response) && checkRights(ref response, ActionsEnum.Delete, minDate))
                {
                    // With the flag set, null is passed in place of the id list, but the ids above
                    // still decide the date used for the rights check.
                    if (request.DeleteAllWOHistoryForUser)
                    {
                        WOHistoryRepository.DeleteWoHistoryForUser(request.UserId, null);
                    }
                    else
                    {
                        WOHistoryRepository.DeleteWoHistoryForUser(request.UserId, woHistoryIds);
                    }

                    SaveTraceMessage(
                            ServiceIds.WorkObligationHistoryDelete,
                            TraceAction.deleted,
                            typeof(WorkObligationHistory));
                }
                return response;
            }
        }

        /// <summary>
        /// The license number and session type are checked in that order, and only the first
        /// failure is reported. A missing session object fails through the null-conditional,
        /// because null is never equal to SessionTypes.User.
        /// </summary>
        private bool checkLicenseAndSession(ref WOHistoryResponse response)
        {
            if (CodeksConfigManager.haveLicense(5) == false)
            {
                response.Status = WOHistoryResponse.InvalidLicense;
                response.Message = "Invalid license";
                return false;
            }

            if (SessionManager.GetSessionObject(GetSessionId())?.SessionType != SessionTypes.User)
            {
                response.Status = WOHistoryResponse.StatusInvalidSession;
                response.Message = "Invalid session";
                return false;
            }

            return true;
        }

        private bool checkRights(ref WOHistoryResponse response, ActionsEnum needRight, DateTime requestDate)
        {
            Session session = sessionData;

            if (session == null)
            {
                response.Message = "Invalid session";
                response.Status = -1;
                return false;
            }

            if (needRight == ActionsEnum.Edit)
            {
                // The lock month applies only to Edit. A request dated on or before
                // EditingLockMonth is refused unless the setting allows it and the caller is a
                // user session whose Admin is SuperHero.
                if (TASettings.EditingLockMonth >= requestDate)
                    if ((TASettings.AllowSuperAdminLockedTAEdit && session.SessionType == SessionTypes.User && session.Admin.SuperHero) == false)
                    {
                        response.Message = "csm_editing_already_locked";
                        response.Translated = false;
                        response.Status = WOHistoryResponse.MonthAlreadyLocked;
                        return false;
                    }
            }

            // Every action, Add and Delete included, needs the WORK_OBLIGATION_EDIT right for
            // editing BasicSchedule, and only user sessions can have it.
            if (session.SessionType == SessionTypes.User)
            {
                if (ACL.HasRight(ObjectTypeEnum.BasicSchedule, ActionsEnum.Edit, MenuActions.WORK_OBLIGATION_EDIT.ToString()))
                {
                    return true;
                }
            }

            // Messages here are keys marked untranslated so the client can localise them.
            response.Message = "csm_do_not_have_right_to_edit_events";
            response.Translated = false;
            response.Status = WOHistoryResponse.UserDoNotHaveRight;
            return false;
        }
    }
}
