/*
 * Implements the write side of the users service: adding one user, bulk-creating placeholder
 * users, deleting users and updating a user, plus a helper that stores a user's drive route. Each
 * public operation logs entry, checks admin rights built as AdminRight lists, and does its work
 * under the global LockManager write lock, an open database connection and a FentevoTransaction.
 * Early returns leave the transaction block without reaching Commit. Add and update share the same
 * rules: passwords are hashed from SystemGUID, username and password, and card type must match
 * group type. Controllers are flagged through UsersControllerMarker, and the response is rebuilt
 * with Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.TA;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.Users
{
    public partial class UsersService : ServiceBase, IUsersService
    {
        #region IUsersService Members

        /// <summary>
        /// Creates a user. Rights are checked first, then the request, the groups and the password,
        /// then the user is added. Time attendance is recomputed when licensed. Controllers are
        /// then marked, the drive route is saved, and the response is replaced by a fresh Get of
        /// the new user before committing.
        /// </summary>
        public UsersServiceResponse AddUser(UsersServiceRequest request)
        {
            this.log.LogMessage(LogId.SI_ENTER, "IN", "", "AddUser");
            UsersServiceResponse response = new UsersServiceResponse();

            // The global write lock is held for the whole call, including the final log line and
            // return, so no other locked operation runs concurrently.
            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        #region Security check

                        // The Users menu read right is always required. The department create
                        // right is added only when a department is set (id > 0).
                        // checkAdminAllRights demands every entry.
                        List<AdminRight> ar = new List<AdminRight>();
                        ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Users.ToString()));
                        if (request.User.DepartmentId > 0)
                            ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Create, request.User.DepartmentId.ToString()));
                        if (!checkAdminAllRights(ar))
                        {
                            // The denial always reports the menu read right, even when it was the
                            // department right that failed.
                            InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Users.ToString());
                            return response;
                        }

                        #endregion

                        // checkUser fills the response itself when it rejects the request, so the
                        // method just returns it.
                        if (!checkUser(request, ref response))
                            return response;

                        // Card, Code and NoAccess users get no access groups, so any group ids
                        // sent with them are discarded before validation.
                        if (request.User.CardType == UserCardType.Card || request.User.CardType == UserCardType.Code || request.User.CardType == UserCardType.NoAccess)
                        {
                            request.GroupIds = new List<int>();
                        }

                        // Each group id is resolved to its access collection; an id that resolves
                        // to null makes the whole request fail with status 8. Unlike UpdateUser,
                        // ids of 0 are not filtered out first.
                        List<AccessesCollection> accColList = request.GroupIds.Select(g => AccessGroupsRepository.GetAccessCollection(g)).ToList();
                        if (accColList.Any(g => g == null))
                        {
                            response.Status = 8;
                            response.Message = "UnknownGroup";
                            return response;
                        }

                        // && binds tighter than ||, giving two rejections. An AccessPlan user must
                        // have at least one non-Combined group; [Combined] alone or an empty list
                        // fails. Any other card type must have no Combined group. Example: Card
                        // type with no groups passes; AccessPlan with [Combined] returns status
                        // 14.
                        if (request.User.CardType == UserCardType.AccessPlan && !accColList.Any(g => g.Type != AccessCollectionType.Combined) || request.User.CardType != UserCardType.AccessPlan && accColList.Any(g => g.Type == AccessCollectionType.Combined))
                        {
                            response.Status = 14;
                            response.Message = "csm_group_and_card_type_do_not_match";
                            response.Translated = false;
                            return response;
                        }

                        // The username is trimmed before it is checked and hashed; null stays
                        // null.
                        request.User.Username = request.User.Username != null ? request.User.Username.Trim() : null;
                        request.User.Password = request.User.Password;
                        // Without a usable username or password no login is stored, and the
                        // password becomes an empty string rather than a hash of empty input.
                        if (String.IsNullOrWhiteSpace(request.User.Username) || String.IsNullOrEmpty(request.User.Password))
                        {
                            request.User.Password = "";
                        }
                        else
                        {
                            // The hash input is SystemGUID followed by the trimmed username and
                            // the plain password. A stored hash therefore only matches the same
                            // username on the same system.
                            request.User.Password = FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + request.User.Username + request.User.Password);
                        }

                        // CheckNewRights runs after the password is hashed and may reject the
                        // request, writing its own response.
                        if (!CheckNewRights(ref response, request))
                            return response;

                        // A single timestamp is used as the recompute end day and as the marker
                        // date, so both refer to the same moment.
                        DateTime dtmNow = DateTime.Now;
                        // Recompute happens only when the user is flagged for time attendance and
                        // either the TA or the TA kit license is present. Otherwise the user is
                        // just added.
                        if (request.User.IsTimeAttendance && (CodeksConfigManager.haveLicense(FentevoLib.Utils.FentevoApplicationNumber.CodeksTA, 0) || CodeksConfigManager.haveLicense(FentevoLib.Utils.FentevoApplicationNumber.CodeksTAKit, 0)))
                        {
                            #region Time attendance is licensed

                            // Everything after this call reads request.User.Id as the new user's
                            // id.
                            UsersRepository.Add(request.User, request.GroupIds, request.DeletedUserCardId, request.UserCard, request.NewRights);

                            // The per-object lock on the new user is held while its time
                            // attendance data is recomputed.
                            using (request.User.Locker.ObjectWriteLock())
                            {
                                UserSaldo currentUserSaldo = UserSaldoRepository.GetUserSaldoForMonth(request.User.Id, dtmNow.Year, 0, false, false);

                                // The recompute runs from the user's TA start date to now. Month
                                // locking is not checked here, unlike UpdateUser, where it is.
                                RecomputeInputInfo recomputeInputInfo = new RecomputeInputInfo
                                {
                                    CallerSessionData = this.sessionData,
                                    UserId = request.User.Id,
                                    StartDay = request.User.TAStartDate,
                                    EndDay = dtmNow,
                                    SkipManual = false,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = false,
                                    WorktimesNavigator = new TAWorktimesNavigator(request.User.Id, request.User.TAStartDate, dtmNow),
                                };
                                TAUtils.Recompute(recomputeInputInfo);
                            }

                            #endregion
                        }
                        else
                        {
                            #region Time attendance is not licensed

                            UsersRepository.Add(request.User, request.GroupIds, request.DeletedUserCardId, request.UserCard, request.NewRights);

                            #endregion
                        }

                        // The drive route is stamped with the new id so that SaveDriveRoute's
                        // UserId match succeeds.
                        if(request.DriveRoute != null)
                            request.DriveRoute.UserId = request.User.Id;
                        // Controllers affected by this user are marked as of today's date.
                        UsersControllerMarker marker = new UsersControllerMarker(request.User.Id, dtmNow.Date);
                        marker.MarkAffectedControllers();

                        // A drive route validation failure returns before Commit, with the
                        // response as SaveDriveRoute set it.
                        if (!SaveDriveRoute(response, request))
                            return response;

                        CodeksConfigManager.UpdateFrontDeskSettings();
                        // The group text for the trace entry is built before the response is
                        // replaced.
                        string cl = GroupsToString(accColList);
                        request.UserId = request.User.Id;
                        // Get rebuilds the response from stored data, which replaces any status
                        // set earlier. The user list is then narrowed to the new user alone.
                        response = Get(request);
                        response.Id = request.User.Id;
                        response.Users = response.Users.FindAll(us => us.Id == request.User.Id);

                        CheckForShortDriveRoutes(response, request);

                        // The trace entry is written inside the transaction, so it is committed
                        // together with the user.
                        SaveTraceMessage(ServiceIds.Users, TraceAction.Add, typeof(User), request.User.Id, cl);

                        transaction.Commit();
                    }
                }
                this.log.LogMessage(LogId.SI_EXIT, "OUT", "", "AddUser");
                return response;
            }
        }


        /// <summary>
        /// Creates NumberOfUsers placeholder users with a translated last name and a numbered first
        /// name. It needs only the Users menu read right and no department right.
        /// </summary>
        public UsersServiceResponse AddMultipleUsers(UsersServiceRequest request)
        {
            this.log.LogMessage(LogId.SI_ENTER, "IN", "", "AddMultipleUsers");
            UsersServiceResponse response = new UsersServiceResponse();

            #region Security check

            List<AdminRight> ar = new List<AdminRight>();
            ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Users.ToString()));
            // This rights check runs before the write lock is taken, so denied callers never wait
            // on it.
            if (!checkAdminAnyRights(ar))
            {
                InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Users.ToString());
                return response;
            }

            #endregion

            try
            {
                using (LockManager.Locker.WriteLock())
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        // One parent trace entry is written for the batch; each created user later
                        // gets its own sub-trace.
                        this.SaveTraceMessage(ServiceIds.MultiUsers, TraceAction.Add, typeof(User));

                        // Each user is committed in its own transaction. An exception on a later
                        // iteration leaves the users already committed in place. A count of 0 or
                        // less creates nothing and returns the empty response.
                        for (int nCount = 1; nCount <= request.NumberOfUsers; nCount++)
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {
                                User user = new User();
                                user.Lastname = TranslationManager.Translate("mm_user", sessionData.Language);
                                // Three-digit zero padding: nCount 7 gives "007", 42 gives "042",
                                // and 1234 stays "1234".
                                user.Firstname = string.Format("{0:000}", nCount);
                                // Null is passed for the groups, so placeholder users start with
                                // no access groups.
                                UsersRepository.Add(user, null);
                                this.SaveTraceMessage(ServiceIds.MultiUsers, TraceAction.Add, typeof(User), user.Id, "", ServiceTraceTypes.SubTrace);

                                transaction.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop with status 20. The exit line is then logged twice,
                // once with the exception and once after the catch.
                response.Status = 20;
                response.Message = "There was an error while creating new users !";
                this.log.LogMessage(LogId.SI_EXIT, "OUT", "", "AddMultipleUsers", e);
            }
            this.log.LogMessage(LogId.SI_EXIT, "OUT", "", "AddMultipleUsers");

            return response;
        }

        /// <summary>
        /// Deletes every user selected by the request, one transaction per user. Each user is
        /// checked for department rights, the NoAccess card type and front desk visitor groups
        /// before removal. A failing check returns at once; users deleted earlier in the loop stay
        /// deleted.
        /// </summary>
        public UsersServiceResponse DeleteUser(UsersServiceRequest request)
        {
            this.log.LogMessage(LogId.SI_ENTER, "IN", "", "DeleteUser");
            // Unlike AddMultipleUsers, the write lock is taken before the rights check.
            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();
                #region Security check

                List<AdminRight> ar = new List<AdminRight>();
                ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Users.ToString()));
                if (!checkAdminAnyRights(ar))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                #endregion

                // GetUserIds expands the request into the ids to delete, and each id goes through
                // its own checks and transaction.
                foreach (int userId in GetUserIds(request))
                {
                    User user = UsersRepository.GetUser(userId);

                    #region Security check

                    // The per-user check asks for the department update right, not delete, on the
                    // user's current department.
                    ar = new List<AdminRight>();
                    ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Update, user.DepartmentId.ToString()));
                    if (!checkAdminAnyRights(ar))
                    {
                        InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Update, user.DepartmentId.ToString());
                        return response;
                    }

                    #endregion

                    // A NoAccess user cannot be deleted. Status 15 stops the whole loop, including
                    // users not yet processed.
                    if (user.CardType == UserCardType.NoAccess)
                    {
                        response.Status = 15;
                        response.Message = "csm_last_no_access_card";
                        response.Translated = false;
                        return response;
                    }

                    DateTime now = DateTime.Now;

                    if (!checkFrontDeskVisitorGroups(user, now, ref response))
                    {
                        return response;
                    }

                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // The trace parameter text stays empty unless the user is
                                // anonymized first.
                                string strParameters = string.Empty;

                                if (request.Anonymize)
                                {
                                    this.log.LogMessage(LogId.SI_TRACE, "Anonymize user", "userId=" + userId.ToString(), "DeleteUser");
                                    // Anonymization is applied before the delete, within the same
                                    // transaction.
                                    UsersRepository.Anonymize(user);
                                    strParameters = "Anonymize = true";
                                }

                                // The marker is constructed before the user is deleted and is
                                // asked to mark controllers only at the end of the transaction.
                                UsersControllerMarker marker = new UsersControllerMarker(userId, now.Date);
                                UsersRepository.Delete(userId);
                                this.SaveTraceMessage(ServiceIds.UsersDelete, TraceAction.Delete, typeof(User), userId, strParameters);

                                UserDetailsRepository.DeleteForUser(userId);
                                // Cards are removed only when the TA or AC license is present.
                                if (CodeksConfigManager.haveLicense(FentevoLib.Utils.FentevoApplicationNumber.CodeksTA, 0) || CodeksConfigManager.haveLicense(FentevoLib.Utils.FentevoApplicationNumber.CodeksAC, 0))
                                    UserCardsRepository.DeleteByUserId(userId);

                                // Drive routes are removed only with the addons license for the
                                // DriveRoute function.
                                if (CodeksConfigManager.haveLicense(FentevoLib.Utils.FentevoApplicationNumber.CodeksAddons, (int)TAFunctions.DriveRoute))
                                    DriveRoutesRepository.DeleteAllUsersDriveRoutes(userId);

                                CodeksConfigManager.UpdateFrontDeskSettings();
                                marker.MarkAffectedControllers();

                                transaction.Commit();
                            }
                            catch (Exception exc)
                            {
                                // The catch rolls back only this user's transaction and does not
                                // return, so the loop goes on with the next id. The error message
                                // stays in the response even when later users succeed.
                                transaction.Rollback();
                                this.log.LogMessage(LogId.SI_ERROR, "Deleting user failed", "UserId = " + userId.ToString(), "DeleteUser", exc, -1);
                                response.SetMessage(-2, "mm_error");
                                response.AddMessagePart(new MessageToTranslate("mm_error", false));
                                response.AddMessagePart(new MessageToTranslate("\n", true));
                                response.AddMessagePart(new MessageToTranslate("Unexpected exception while deleting user, check service log file.", true));
                            } // end of catch
                        } // end of using
                    } // end of using
                } // end of foreach
                this.log.LogMessage(LogId.SI_EXIT, "OUT", "", "DeleteUser");

                return response;
            } // end of using
        } // end of method DeleteUser


        /// <summary>
        /// Updates a stored user from request.User. The stored copy is loaded first and compared
        /// with the request: old and new departments, card type, time attendance and password. The
        /// work can apply to the current access revision or to an earlier one named by
        /// AccessRevisionId. A missing request.User gives status 22.
        /// </summary>
        public UsersServiceResponse UpdateUser(UsersServiceRequest request)
        {
            this.log.LogMessage(LogId.SI_ENTER, "IN", "", "UpdateUser");

            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();
                #region Security check

                List<AdminRight> ar = new List<AdminRight>();
                ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Users.ToString()));
                if (!checkAdminAnyRights(ar))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.SiMenu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                #endregion

                if (request.User != null)
                {
                    DateTime now = DateTime.Now;

                    List<string> nonExpungedRoutes = null;
                    AccessRevision accessRevision = null;

                    // user is the stored state before the update; request.User carries the new
                    // values. The stored user's object lock covers the whole transaction.
                    User user = UsersRepository.GetUser(request.User.Id);
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (DBManager.dbHelper.GetConnection())
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {
                                // An explicit revision must exist (status 18) and, for an existing
                                // user, belong to that user (status 19). Without one, the current
                                // revision is used further on.
                                if (request.AccessRevisionId > 0)
                                {
                                    accessRevision = AccessRevisionsRepository.Get(request.AccessRevisionId);
                                    if (accessRevision == null)
                                    {
                                        response.Status = 18;
                                        response.Message = "UnknownAccessRevision";
                                        return response;
                                    }
                                    if (user.Id > 0 && user.Id != accessRevision.UserId)
                                    {
                                        response.Status = 19;
                                        response.Message = "InvalidAccessRevision";
                                        return response;
                                    }
                                }

                                #region Security check

                                // Moving a user needs the update right on both the old and the new
                                // department; checkAdminAllRights requires both.
                                ar = new List<AdminRight>();
                                ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Update, user.DepartmentId.ToString()));
                                ar.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Update, request.User.DepartmentId.ToString()));

                                if (!checkAdminAllRights(ar))
                                {
                                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Update, user.DepartmentId.ToString());
                                    return response;
                                }

                                #endregion

                                request.User.Username = request.User.Username != null ? request.User.Username.Trim() : null;
                                request.User.Password = request.User.Password;

                                if (!CheckNewRights(ref response, request))
                                    return response;

                                // A false result means rights the user still needs as department
                                // head or deputy would be removed. The offending entries come back
                                // in nonExpungedRoutes and are reported in the else branch.
                                if (UsersRepository.CheckUsersNewDepartmentRights(request.User, request.NewRights, out nonExpungedRoutes))
                                {

                                    // Password cases: a blank username or empty password clears
                                    // the login. A password made only of asterisks, such as
                                    // "******", keeps the stored hash. Anything else is hashed
                                    // with the new username.
                                    if (String.IsNullOrEmpty(request.User.Password) || String.IsNullOrWhiteSpace(request.User.Username))
                                    {
                                        request.User.Password = "";
                                    }
                                    else
                                    {
                                        if (String.IsNullOrEmpty(request.User.Password.Replace("*", "")))
                                        {
                                            request.User.Password = user.Password;
                                        }
                                        else
                                        {
                                            if (!String.IsNullOrWhiteSpace(request.User.Username) && !String.IsNullOrEmpty(request.User.Password))
                                            {
                                                request.User.Password = FentevoLib.Utils.Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + request.User.Username + request.User.Password);
                                            }
                                        }
                                    }

                                    // When checkUser rejects the request, nothing is updated and
                                    // execution goes on to Commit, returning the response
                                    // checkUser filled.
                                    if (checkUser(request, ref response))
                                    {
                                        if (request.User.CardType == UserCardType.Card || request.User.CardType == UserCardType.Code || request.User.CardType == UserCardType.NoAccess)
                                        {
                                            request.GroupIds = new List<int>();
                                        }

                                        // Group id 0 is dropped before lookup, so it never counts
                                        // as an unknown group.
                                        List<AccessesCollection> accColList = request.GroupIds.Where(g => g != 0).Select(g => AccessGroupsRepository.GetAccessCollection(g)).ToList();
                                        if (accColList.Any(g => g == null))
                                        {
                                            response.Status = 8;
                                            response.Message = "UnknownGroup";
                                            return response;
                                        }

                                        // Same card type and group type rule as AddUser:
                                        // AccessPlan needs a non-Combined group, and other card
                                        // types may not carry Combined groups.
                                        if (request.User.CardType == UserCardType.AccessPlan && !accColList.Any(col => col.Type != AccessCollectionType.Combined)
                                            || request.User.CardType != UserCardType.AccessPlan && accColList.Any(col => col.Type == AccessCollectionType.Combined))
                                        {
                                            response.Status = 14;
                                            response.Message = "csm_group_and_card_type_do_not_match";
                                            response.Translated = false;
                                            return response;
                                        }
                                        // A stored NoAccess user cannot be switched to another
                                        // card type; status 15 is returned.
                                        if (request.User.CardType != UserCardType.NoAccess && user.CardType == UserCardType.NoAccess)
                                        {
                                            response.Status = 15;
                                            response.Message = "csm_last_no_access_card";
                                            response.Translated = false;
                                            return response;
                                        }

                                        if (!checkFrontDeskVisitorGroups(user, now, ref response))
                                        {
                                            return response;
                                        }

                                        AccessRevision actualAccessRevision = AccessRevisionsRepository.GetCurrentByUserId(user.Id, now);

                                        if (accessRevision == null)
                                            accessRevision = actualAccessRevision;

                                        // Editing the current revision applies the change as of
                                        // now and marks controllers. Editing an earlier revision
                                        // uses that revision's own date and marks no controllers.
                                        bool changingActualAccessRevision = accessRevision.Id == actualAccessRevision.Id;

                                        DateTime accessRevisionDate = accessRevision.RevisionDate;
                                        UsersControllerMarker marker = null;

                                        if (changingActualAccessRevision)
                                        {
                                            accessRevisionDate = now;
                                            marker = new UsersControllerMarker(request.UserId, accessRevisionDate);
                                        }

                                        // Must stay before Update so it captures the groups as
                                        // they were at the revision date; GetGroupsChangeMessage
                                        // later diffs them against the new list for the trace.
                                        List<AccessesCollection> oldColList = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, accessRevisionDate);

                                        UsersRepository.Update(request.User, request.GroupIds, request.DeletedUserCardId, request.UserCard, request.NewRights, accessRevisionDate);
                                        if (marker != null)
                                            marker.MarkAffectedControllers();

                                        // A drive route failure returns before Commit, after
                                        // UsersRepository.Update has already run in this
                                        // transaction.
                                        if (!SaveDriveRoute(response, request))
                                            return response;

                                        if (request.User.IsTimeAttendance)
                                        {
                                            #region Time attendance

                                            // Recompute runs only when time attendance is newly
                                            // switched on or its start date changed. It covers the
                                            // new start date through now and respects month
                                            // locking.
                                            if (!user.IsTimeAttendance || user.TAStartDate != request.User.TAStartDate)
                                            {
                                                RecomputeInputInfo recomputeInputInfo = new RecomputeInputInfo
                                                {
                                                    CallerSessionData = this.sessionData,
                                                    UserId = user.Id,
                                                    StartDay = request.User.TAStartDate,
                                                    EndDay = now,
                                                    SkipManual = false,
                                                    OverwriteManual = false,
                                                    DeleteManual = false,
                                                    CheckMonthLocking = true,
                                                    WorktimesNavigator = new TAWorktimesNavigator(user.Id, request.User.TAStartDate, now),
                                                };

                                                TAUtils.Recompute(recomputeInputInfo);
                                            }



                                            #endregion
                                        }

                                        CodeksConfigManager.UpdateFrontDeskSettings();

                                        String cl = GetGroupsChangeMessage(oldColList, accColList);
                                        // As in AddUser, Get replaces the response, and the list
                                        // is narrowed to the updated user.
                                        response = Get(request);
                                        response.Id = request.UserId;
                                        response.Users = response.Users.FindAll(us => us.Id == request.UserId);

                                        CheckForShortDriveRoutes(response, request);
                                        SaveTraceMessage(ServiceIds.UsersUpdate, TraceAction.Update, typeof(User), user.Id, cl);
                                    }
                                }
                                else
                                {
                                    // Each entry of the form "DepartmentId=<n>" becomes a
                                    // translated explanation. For example "DepartmentId=42" parses
                                    // to 42 and names that department. Entries without that
                                    // prefix, with an unparsable id, or for an unknown department
                                    // are ignored.
                                    response.ClientMessage = new List<MessageToTranslate>();
                                    foreach (string nonExpungedRoute in nonExpungedRoutes)
                                    {
                                        if (nonExpungedRoute.Length > 13 && nonExpungedRoute.Substring(0, 13) == "DepartmentId=")
                                        {
                                            int departmentId;
                                            if (Int32.TryParse(nonExpungedRoute.Substring(13), out departmentId))
                                            {
                                                Department department = DepartmentsRepository.GetIfSet(departmentId);
                                                if (department != null)
                                                {
                                                    response.AddMessagePart(new MessageToTranslate("mm_user", false));
                                                    response.AddMessagePart(new MessageToTranslate(request.User.LastAndFirstName, true));
                                                    response.AddMessagePart(new MessageToTranslate("csm_is_department_head_or_deputy_for_department", false));
                                                    response.AddMessagePart(new MessageToTranslate(department.Name, true));
                                                    response.AddMessagePart(new MessageToTranslate("csm_so_you_can_not_remove_this_user_s_rights_for_this_department", false));
                                                    response.AddMessagePart(new MessageToTranslate("\n", true));
                                                }
                                            }
                                        }
                                    }
                                    // With no usable entries the client message is cleared and the
                                    // status left untouched; otherwise status 21 is set. Either
                                    // way the user is not updated.
                                    if (response.ClientMessage.Count == 0)
                                        response.ClientMessage = null;
                                    else
                                        response.Status = 21;
                                }

                                // Commit is reached on every path that did not return early,
                                // including the rejected department rights branch and a failed
                                // checkUser.
                                transaction.Commit();
                            }
                        }
                    }
                }
                else
                {
                    response.Status = 22;
                    response.Message = "Missing update request data";
                    response.ClientMessage = new List<MessageToTranslate>();
                    response.ClientMessage.Add(new MessageToTranslate("mm_error", false));
                    response.ClientMessage.Add(new MessageToTranslate("mm_user", false));
                    response.ClientMessage.Add(new MessageToTranslate("csm_is_null", false));
                }
                this.log.LogMessage(LogId.SI_EXIT, "OUT", "", "UpdateUser");
                return response;
            }
        }

        /// <summary>
        /// Validates and stores the request's drive route for request.User. Failed checks set an
        /// error on the response with codes -10, -11, -12 or -15, and callers stop on a false
        /// result. Without the addons license for DriveRoute, or without a route in the request,
        /// nothing is stored and the response is set to success.
        /// </summary>
        private bool SaveDriveRoute(UsersServiceResponse response, UsersServiceRequest request)
        {
            if (!CodeksConfigManager.haveLicense(FentevoLib.Utils.FentevoApplicationNumber.CodeksAddons, (int)TAFunctions.DriveRoute))
                return response.SetMessageSuccess();

            if (request.DriveRoute == null)
                return response.SetMessageSuccess();

            // The route must belong to the user being saved; AddUser stamps the new id before
            // calling this.
            if (request.DriveRoute.UserId != request.User.Id)
                return response.SetMessageArgumentOutOfRange(-11, "UserId", request.DriveRoute.UserId);

            if (request.DriveRoute.RouteType != DriveRouteTypes.UserRoute)
                return response.SetMessageArgumentOutOfRange(-12, "RouteType", request.DriveRoute.RouteType);

            // Each (FromPassageId, DestinationPassageId) pair may appear only once. Two entries
            // 3→5 fail with -15, while 3→5 plus 5→3 pass.
            if (request.DriveRouteData.GroupBy(d => new { d.FromPassageId, d.DestinationPassageId }).Any(g => g.Count() > 1))
                return response.SetMessage(-15, "mm_the_data_entered_is_not_valid", false);

            // A non-zero id must name an existing route set, otherwise -10 is returned.
            if (request.DriveRoute.Id != 0)
            {
                DriveRouteSet driveRoute = DriveRoutesRepository.GetDriveRoute(request.DriveRoute.Id);
                if (driveRoute == null)
                    return response.SetMessageObjectNotFound(-10, "DriveRouteSet", request.DriveRoute.Id);

                // When an enabled route is being disabled, another disabled user route valid on
                // that day is removed if its ValidFrom matches exactly. When no such route exists,
                // drOnSameDay is null: the id test is true but the date test compares null with a
                // value and is false, so nothing is removed.
                if (driveRoute.RouteStatus == DriveRouteStatuses.Enabled && request.DriveRoute.RouteStatus == DriveRouteStatuses.Disabled)
                {
                    DriveRouteSet drOnSameDay = DriveRoutesRepository.GetDriveRouteValidOnDay(request.User.Id, request.DriveRoute.ValidFrom, DriveRouteTypes.UserRoute, DriveRouteStatuses.Disabled);
                    if (drOnSameDay?.Id != request.DriveRoute.Id && drOnSameDay?.ValidFrom == request.DriveRoute.ValidFrom)
                        DriveRoutesRepository.RemoveDriveRouteAndData(drOnSameDay);
                }
            }

            // Route and data are written together; validation above has already passed.
            DriveRoutesRepository.UpdateUserDriveRoute(request.DriveRoute, request.DriveRouteData);

            return true;
        }

        #endregion

    }
}
