/*
 * Serves user-administration calls: reading and saving a user's extended details, listing a user's
 * cards, and listing users with full CRM access. It also holds private helpers that check license,
 * session and administrator rights and fill failure responses. Each public operation logs entry,
 * holds the LockManager lock for the whole call, and runs guards that return early with a Status
 * and Message. It then works through repositories, records a trace message and logs exit. Guards
 * run in a fixed order: session or license, then the menu right, then the target user lookup, then
 * the right on that user's department, which needs the loaded user.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Users
{
    public partial class UsersService : ServiceBase, IUsersService
    {
        /// <summary>
        /// Returns the detail record of request.UserId once every guard passes; a failing guard
        /// returns with UserDetails unset and Status 17, or 7 for an unknown user, and skips the
        /// OUT log line.
        /// </summary>
        public UsersServiceResponse GetUserDetails(UsersServiceRequest request)
        {
            log.LogMessage(Message.WEBSERVICE_INFO, "IN", "", "GetUserDetails");
            // The lock is held in upgradable-read mode for the whole call, and the using block
            // releases it on every early return as well.
            using (LockManager.Locker.UpgradableReadLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();
                // A missing session is rejected the same way as a non-web session, with the same
                // status 17 used for missing rights.
                if ((sessionData == null) || (sessionData.SessionType != SessionTypes.WEB))
                {
                    response.Status = 17;
                    response.Message = "Only admin with rights is allowed to update details";
                    return response;
                }
                // Either of the two licenses is enough; the call fails only when both checks are
                // false.
                if (!CodeksConfigManager.haveLicense(5, 0) && !CodeksConfigManager.haveLicense(4, 0))
                {
                    response.Status = 17;
                    response.Message = "Call only allowed with TA or AC license";
                    return response;
                }
                List<AdminRight> neededRights = new List<AdminRight>();
                // The first right is on the menu object for the advanced details tab and does not
                // depend on which user is asked for.
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TA, AdminRight.ActionsEnum.MODIFY, AdminRight.MenuActions.USERS_AdvancedDetailsTab.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = 17;
                    response.Message = "Administrator does not have required right " + AdminRight.ActionsEnum.MODIFY.ToString() + " on object " + AdminRight.MenuActions.USERS_AdvancedDetailsTab.ToString();
                    return response;
                }

                // The user is loaded before the second rights check because that right is scoped
                // to the user's DepartmentId.
                User user = UsersRepository.GetUser(request.UserId);
                if (user == null)
                {
                    response.Status = 7;
                    response.Message = "Unknown user";
                    return response;
                }
                neededRights = new List<AdminRight>();
                // The department right uses the id as a string, so DepartmentId 12 is checked as
                // ObjectId "12".
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.MODIFY, user.DepartmentId.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    // The department name is looked up only to build the error text.
                    string departmentName = DepartmentsRepository.GetName(user.DepartmentId);
                    response.Status = 17;
                    response.Message = "Administrator does not have required right " + AdminRight.ActionsEnum.MODIFY.ToString() + " on object " + departmentName;
                    return response;
                }

                using (DBManager.dbHelper.GetConnection())
                {
                    response.UserDetails = UserDetailsRepository.GetForUser(request.UserId);
                    // The ?. and ?? fall back to id 0 when GetForUser gives no record, so the
                    // trace is still written instead of throwing.
                    SaveTraceMessage(ServiceIds.TRACE_GET_USER_DETAILS, TraceAction.GET, typeof(UserDetail), response.UserDetails?.Id ?? 0, "No details");
                }

                log.LogMessage(Message.WEBSERVICE_INFO, "OUT", "","GetUserDetails");
                return response;
            }
        }

        /// <summary>
        /// Stores request.UserDetails for the user named inside that object, not request.UserId,
        /// under the global write lock; on success the response keeps its default Status and
        /// carries no data.
        /// </summary>
        public UsersServiceResponse SaveUserDetails(UsersServiceRequest request)
        {
            log.LogMessage(Message.WEBSERVICE_INFO, "IN", "", "SaveUserDetails");
            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();
                if ((sessionData == null) || (sessionData.SessionType != SessionTypes.WEB))
                {
                    response.Status = 17;
                    response.Message = "Only admin with rights is allowed to update details";
                    return response;
                }
                if (!CodeksConfigManager.haveLicense(5, 0) && !CodeksConfigManager.haveLicense(4, 0))
                {
                    response.Status = 17;
                    response.Message = "Call only allowed with TA or AC license";
                    return response;
                }
                List<AdminRight> neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TA, AdminRight.ActionsEnum.MODIFY, AdminRight.MenuActions.USERS_AdvancedDetailsTab.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    response.Status = 17;
                    response.Message = "Administrator does not have required right " + AdminRight.ActionsEnum.MODIFY.ToString() + " on object " + AdminRight.MenuActions.USERS_AdvancedDetailsTab.ToString();
                    return response;
                }

                // Null details are rejected with status 22 before any lookup, since the user id is
                // read from the details object.
                if (request.UserDetails == null)
                {
                    response.Status = 22;
                    response.Message = "No user details present";
                    return response;
                }
                User user = UsersRepository.GetUser(request.UserDetails.UserId);
                if (user == null)
                {
                    response.Status = 7;
                    response.Message = "Unknown user";
                    return response;
                }
                neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.MODIFY, user.DepartmentId.ToString()));
                if (!checkAdminAllRights(neededRights))
                {
                    string departmentName = DepartmentsRepository.GetName(user.DepartmentId);
                    response.Status = 17;
                    response.Message = "Administrator does not have required right " + AdminRight.ActionsEnum.MODIFY.ToString() + " on object " + departmentName;
                    return response;
                }

                // The user's own write lock is taken inside the global lock, then the connection
                // and the transaction; the nested using blocks release them in reverse order.
                using (user.Locker.ObjectWriteLock())
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // Save returns the stored record, and its Id is what the DETAIL
                                // trace entry refers to.
                                UserDetail savedTimeShift = UserDetailsRepository.Save(request.UserDetails);
                                // Both trace entries, a MASTER one on the User and a DETAIL one on
                                // the UserDetail, are written before Commit, so an exception from
                                // either of them also rolls the save back.
                                SaveTraceMessage(ServiceIds.TRACE_UPDATE_USER_DETAILS, TraceAction.UPDATE, typeof(User), user.Id, "User details updated", ServiceTraceTypes.MASTER);
                                SaveTraceMessage(ServiceIds.TRACE_UPDATE_USER_DETAILS, TraceAction.UPDATE, typeof(UserDetail), savedTimeShift.Id, "", ServiceTraceTypes.DETAIL);
                                transaction.Commit();
                            }
                            catch (Exception ex)
                            {
                                // After Rollback the bare throw rethrows with the original stack
                                // trace; the caller gets the exception instead of a response and
                                // the OUT log line is skipped.
                                transaction.Rollback();
                                log.LogMessage(Message.EXCEPTION, "Saving user details failed", ex);
                                throw;
                            }
                        }
                    }
                }

                log.LogMessage(Message.WEBSERVICE_INFO, "OUT", "","SaveUserDetails");
                return response;
            }
        }

        /// <summary>
        /// Uses the other guard pair, which sets negative statuses (-7, -1, -2, -8) instead of 17;
        /// when a guard fails, UserCards stays null and the guard's status is returned.
        /// </summary>
        public UsersServiceResponse GetAllCardsForUser(UsersServiceRequest request)
        {            
            log.LogMessage(Message.WEBSERVICE_INFO, "IN", "", "GetAllCardsForUser");
            using (LockManager.Locker.UpgradableReadLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();
                // The && short-circuits, so rights are not checked when the license or session
                // check has already failed.
                if (checkLicenseAndSession(ref response) && checkRights(ref response, new List<int>() { request.UserId }))
                {
                    User user = UsersRepository.GetUser(request.UserId);
                    if (user != null)
                    {
                        response.UserCards = new List<UserCard>();
                        // The repository narrows the cards by request.ForDate and
                        // request.IsTimeAttendance.
                        foreach (UserCard card in UsersRepository.GetCardsForUser(user, request.ForDate, request.IsTimeAttendance))
                        {
                            // The Card value is replaced by CardProtected on the clone rather than
                            // on the object the repository returned, so the response carries the
                            // protected form.
                            UserCard nCard = card.Clone();
                            nCard.Card = nCard.CardProtected;
                            response.UserCards.Add(nCard);
                        }
                        // The trace is written only when the user exists and the cards were
                        // listed.
                        SaveTraceMessage(ServiceIds.TRACE_GET_USER_CARDS, TraceAction.GET, typeof(User), user.Id);
                    }
                }

                log.LogMessage(Message.WEBSERVICE_INFO, "OUT", "","GetAllCardsForUser");
                return response;
            }
        }

        /// <summary>
        /// Returns basic info for every user whose CRMFullAccess is true, after CheckCRMRights has
        /// accepted the license and session.
        /// </summary>
        public UsersServiceMinimalGetResponse GetAllCRMUsers(UsersServiceRequest request)
        {
            log.LogMessage(Message.WEBSERVICE_INFO, "IN", "", "GetAllCRMUsers");
            using (LockManager.Locker.UpgradableReadLock())
            {
                UsersServiceMinimalGetResponse response = new UsersServiceMinimalGetResponse();
                if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.MODIFY)) 
                    return response;

                // The list is created before the null test, so a null result from GetAllUsers
                // still yields an empty list in the response.
                response.BasicUsers = new List<BasicUserInfo>();
                List<User> users = UsersRepository.GetAllUsers();
                if (users != null) { 
                    users = users.Where(tu => tu.CRMFullAccess == true).ToList(); 
                    foreach (User user in users)
                    {
                        response.BasicUsers.Add(UsersRepository.GetBasicUserInfoFromUser(user));
                    }
                }
                // The trace uses object id 0 because the read covers many users rather than one.
                SaveTraceMessage(ServiceIds.TRACE_GET_CRM_USERS, TraceAction.GET, typeof(User), 0, "");

                log.LogMessage(Message.WEBSERVICE_INFO, "OUT", "", "GetAllCRMUsers");
                return response;
            }
        }

        #region private methods

        /// <summary>
        /// Prefers request.UserIds when it has entries and otherwise wraps the single UserId, e.g.
        /// an empty UserIds with UserId 5 gives [5]; UserIds must not be null since Count is read
        /// directly, and a non-empty list is returned as the same instance.
        /// </summary>
        private List<int> GetUserIds(UsersServiceRequest request)
        {
            List<int> userIds = new List<int>();
            if (request.UserIds.Count > 0)
            {
                userIds = request.UserIds;
            }
            else
            {
                userIds = new List<int>();
                userIds.Add(request.UserId);
            }
            return userIds;
        }

        //SCR #4382: Message for changing user group's
        private string GetGroupsChangeMessage(List<AccessesCollection> oldGroups, List<AccessesCollection> newGroups)
        {
            // Builds a change summary by comparing groups by Id only, names not compared; e.g. old
            // {A(1), B(2)} and new {B(2), C(3)} give "Added: {C} Removed: {A}", and equal sets
            // give an empty string.
            string msg = string.Empty;
            List<AccessesCollection> added = new List<AccessesCollection>();
            List<AccessesCollection> removed = new List<AccessesCollection>();
            foreach (AccessesCollection newGroup in newGroups)
            {
                if (!oldGroups.Any(g => g.Id == newGroup.Id))                
                    added.Add(newGroup);                
            }
            foreach (AccessesCollection oldGroup in oldGroups)
            {
                if (!newGroups.Any(g => g.Id == oldGroup.Id))
                    removed.Add(oldGroup);
            }
            // The separating space is added only when both parts are present, so a single part has
            // no trailing space.
            if (added.Count > 0)
            {
                msg += "Added: " + GroupsToString(added);
                if (removed.Count > 0)
                    msg += " ";
            }
            if (removed.Count > 0)
                msg += "Removed: " + GroupsToString(removed);
            return msg;
        }

        /// <summary>
        /// Joins the group names in braces, e.g. names X and Y give "{X, Y}" and an empty list
        /// gives "{}".
        /// </summary>
        private string GroupsToString(List<AccessesCollection> groups)
        {
            string str = string.Empty;
            if (groups.Count > 0)
            {
                str += "{" + string.Join(", ", groups.Select(ag => ag.Name)) + "}";
            }
            else
                str += "{}";
            return str;
        }

        /// <summary>
        /// Three overloads differ only in the response type: each sets status 17, logs the text at
        /// TRACE level, stores it in Message and sets Translated.
        /// </summary>
        public void InsufficientUserRights(ref UsersServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = 17;
            string userMsg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            log.LogMessage(Message.INSUFFICIENT_RIGHTS, userMsg, "", "", null, (int)LogLevels.TRACE);
            r.Message = userMsg;
            r.Translated = true;
        }

        public void InsufficientUserRights(ref UsersServiceMinimalGetResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = 17;
            string userMsg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            log.LogMessage(Message.INSUFFICIENT_RIGHTS, userMsg, "", "", null, (int)LogLevels.TRACE);
            r.Message = userMsg;
            r.Translated = true;
        }

        public void InsufficientUserRights(ref UsersServiceJsonPagedResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = 17;
            string userMsg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            log.LogMessage(Message.INSUFFICIENT_RIGHTS, userMsg, "", "", null, (int)LogLevels.TRACE);
            r.Message = userMsg;
            r.Translated = true;
        }

        /// <summary>
        /// Checks rights in list order through ACL.HasRight and stops at the first missing one, so
        /// the response names only that right even when several are missing; an empty list returns
        /// true.
        /// </summary>
        public bool hasAllRights(List<AdminRight> requestedRights, UsersServiceResponse response)
        {
            foreach (AdminRight right in requestedRights)
            {
                if (!ACL.HasRight(right.ObjectType, right.Action, right.ObjectId))
                {
                    InsufficientUserRights(ref response, right.ObjectType, right.Action, right.ObjectId);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The license is checked before the session, so with neither license the status is -7 even
        /// if the session is also invalid; any non-zero session status gives -1.
        /// </summary>
        private bool checkLicenseAndSession(ref UsersServiceResponse response)
        {
            if (!CodeksConfigManager.haveLicense(5, 0) && !CodeksConfigManager.haveLicense(6, 0))
            {
                response.Status = -7;
                response.Message = "Invalid license";
                return false;
            }
            if (SessionManager.CheckAnySessionStatus(GetSessionId()) != 0)
            {
                response.Status = -1;
                response.Message = "Invalid session";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops at the first id that is unknown (-2) or that the session may not modify (-8); an
        /// empty id list passes.
        /// </summary>
        private bool checkRights(ref UsersServiceResponse response, List<int> userIds)
        {
            foreach (int userId in userIds)
            {
                User user = UsersRepository.GetUser(userId);
                if (user == null)
                {
                    response.Status = -2;
                    response.Message = "Unknown user. Id=" + userId;
                    return false;
                }

                if (!sessionData.HasTimeAttendanceRight(user, AdminRight.ActionsEnum.MODIFY, false, false))
                {
                    response.Status = -8;
                    // The -8 message is built from four parts: two message keys and, between and
                    // after them, the administrator's name and the target user's name.
                    response.AddMessagePart(new MessageToTranslate("mm_user", false));
                    response.AddMessagePart(new MessageToTranslate(sessionData.LastAndFirstName, true));
                    response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events", false));
                    response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A right is identified by ObjectType, Action and the exact ObjectId string, so "05" and
        /// "5" count as different rights although both parse to 5.
        /// </summary>
        private bool CheckNewRights(ref UsersServiceResponse response, UsersServiceRequest request)
        {
            //Check right objectId value: must be greater or equal to 0, and must be present in Department table
            //Check if current user has ALL department rights and check if new right is not same as existing right
            //Check if current user has required right for deleted rights
            List<UserRight> currentRights = UsersRepository.GetRightsByUserId(request.User.Id);
            // Example: current {(TA, READ, "3")} and new {(TA, READ, "3"), (TC_DOOR, MODIFY,
            // "5")}: the first is kept without a permission check, the second needs department 5
            // to exist and MODIFY on department "5".
            foreach (UserRight newRight in request.NewRights)
            {
                // UserId 0 is accepted as unset; any other value must equal the target user's Id
                // or the check fails with -11.
                if (newRight.UserId != 0 && newRight.UserId != request.User.Id)
                    return response.SetMessageArgumentOutOfRange(-11, "UserId", newRight.UserId);
                switch (newRight.ObjectType)
                {
                    case AdminRight.ObjectTypeEnum.DASHBOARD_MODULE: 
                    case AdminRight.ObjectTypeEnum.MODULE_DEFINITION:
                    case AdminRight.ObjectTypeEnum.DEPARTMENT:
                    case AdminRight.ObjectTypeEnum.SCHEDULE:
                    case AdminRight.ObjectTypeEnum.LEAVE:
                    case AdminRight.ObjectTypeEnum.TEAM_SWAP:
                    case AdminRight.ObjectTypeEnum.TIME_SHIFT:
                    case AdminRight.ObjectTypeEnum.NONWORK_REASON:
                    case AdminRight.ObjectTypeEnum.OVERTIME_TYPE_RULE:                    
                    case AdminRight.ObjectTypeEnum.OTHER_PAYED_TYPE_RULE:
                    case AdminRight.ObjectTypeEnum.PHASE_CODE:
                    case AdminRight.ObjectTypeEnum.PHASE_CODE_GROUP:
                    case AdminRight.ObjectTypeEnum.SCHEDULE_TEAM:
                    case AdminRight.ObjectTypeEnum.USER_DEPARTMENT:
                    case AdminRight.ObjectTypeEnum.EMAIL_GROUP:
                    case AdminRight.ObjectTypeEnum.ALERT_GROUP:
                    case AdminRight.ObjectTypeEnum.TA_SUPPLEMENT:
                    case AdminRight.ObjectTypeEnum.TA: 
                    case AdminRight.ObjectTypeEnum.TMS:
                    case AdminRight.ObjectTypeEnum.TC:
                    case AdminRight.ObjectTypeEnum.AS: 
                    case AdminRight.ObjectTypeEnum.MED: 
                    case AdminRight.ObjectTypeEnum.TT: 
                    case AdminRight.ObjectTypeEnum.CONFIGURATION_UTILS:
                    case AdminRight.ObjectTypeEnum.MED_SUPPLEMENT:
                    case AdminRight.ObjectTypeEnum.MED_GROUP:
                    case AdminRight.ObjectTypeEnum.MED_EVALUATION_GROUP:
                    case AdminRight.ObjectTypeEnum.MED_VIDEO_PROVIDER:
                    case AdminRight.ObjectTypeEnum.MED_SECTION:
                    case AdminRight.ObjectTypeEnum.TT_RECEPTIONIST:
                    case AdminRight.ObjectTypeEnum.TT_CATEGORY:
                    case AdminRight.ObjectTypeEnum.TT_STATUS:
                    case AdminRight.ObjectTypeEnum.TT_SHEET:
                    case AdminRight.ObjectTypeEnum.TT_SERVICE:
                    case AdminRight.ObjectTypeEnum.TT_SERVICE_GROUP:
                    case AdminRight.ObjectTypeEnum.TT_QUEUE:
                    case AdminRight.ObjectTypeEnum.TT_SPECIFICATION:
                        // Object types in this group may only be granted with READ.
                        if (newRight.Action != AdminRight.ActionsEnum.READ)
                            return response.SetMessageArgumentOutOfRange(-12, "Action", newRight.Action);
                        break;                    
                    case AdminRight.ObjectTypeEnum.DASHBOARD_ITEM:
                    case AdminRight.ObjectTypeEnum.TC_ACCESS_GROUP:
                    case AdminRight.ObjectTypeEnum.TC_DOOR:
                    case AdminRight.ObjectTypeEnum.TC_TIMEZONE:                    
                    case AdminRight.ObjectTypeEnum.TC_CARD_FORM:
                    case AdminRight.ObjectTypeEnum.TC_HOLIDAY:
                    case AdminRight.ObjectTypeEnum.AS_AREA:
                    case AdminRight.ObjectTypeEnum.AS_AREA_GROUP:
                    case AdminRight.ObjectTypeEnum.AS_PARKING_GROUP:
                    case AdminRight.ObjectTypeEnum.AS_REPORT_GROUP:
                        // Object types in this group may only be granted with MODIFY.
                        if (newRight.Action != AdminRight.ActionsEnum.MODIFY)
                            return response.SetMessageArgumentOutOfRange(-12, "Action", newRight.Action);
                        break;
                    default:
                        // Any object type not listed above is rejected with -12.
                        return response.SetMessageArgumentOutOfRange(-12, "ObjectType", newRight.ObjectType);
                }
                int ObjectId;
                // Non-numeric or negative ObjectId values fail with -14.
                if (!Int32.TryParse(newRight.ObjectId, out ObjectId) || ObjectId < 0)
                    return response.SetMessageArgumentOutOfRange(-14, "ObjectId", newRight.ObjectId);
                // ObjectId 0 skips the department existence check but still goes through the
                // HasRight check below with "0".
                if (ObjectId > 0)
                {
                    Department dep = DepartmentsRepository.Get(ObjectId);
                    if (dep == null)
                        return response.SetMessageArgumentOutOfRange(-14, "ObjectId", newRight.ObjectId);
                }
                // A right already held is left alone, so no permission is needed to keep it.
                if (currentRights.Any(r => r.ObjectType == newRight.ObjectType && r.Action == newRight.Action && r.ObjectId == newRight.ObjectId))
                {
                    continue;
                }
                else
                {
                    if (!HasRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.MODIFY, newRight.ObjectId))
                        return response.SetMessageInsufficientRights(-8, AdminRight.ObjectTypeEnum.DEPARTMENT.ToString(), AdminRight.ActionsEnum.MODIFY.ToString(), newRight.ObjectId);
                }
            }
            // Every current right missing from the new set is a removal and also requires MODIFY
            // on its department; the first one lacking it fails with -8.
            foreach (UserRight currentRight in currentRights)
            {
                if (request.NewRights.Any(r => r.ObjectType == currentRight.ObjectType && r.Action == currentRight.Action && r.ObjectId == currentRight.ObjectId))                
                    continue;                
                else
                {
                    if (!HasRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.MODIFY, currentRight.ObjectId))
                        return response.SetMessageInsufficientRights(-8, AdminRight.ObjectTypeEnum.DEPARTMENT.ToString(), AdminRight.ActionsEnum.MODIFY.ToString(), currentRight.ObjectId);
                }
            }
            
            return true;
        }

        /// <summary>
        /// The action argument is not read here; only the license, the session type and the session
        /// user's CRMFullAccess flag decide the result.
        /// </summary>
        private bool CheckCRMRights(ref UsersServiceMinimalGetResponse response, AdminRight.ActionsEnum action)
        {
            // The license is checked first and fails with -1.
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -1;
                response.Message = "Invalid license";
                return false;
            }
            // Web sessions must belong to a super admin; other session types pass this step.
            if ((CurrentSessionType == SessionTypes.WEB) && (!sessionData.IsSuperAdmin))
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }
            // A session without a user, super admin or not, falls through to the -2 failure.
            if ((sessionData.User != null) && (sessionData.User.CRMFullAccess))
            {
                return true;
            }
            response.Status = -2;
            response.Message = "User does not have right for CRM users";
            return false;
        }
        #endregion
    }
}
