/*
 * Bulk user edits served over HTTP POST: removing users from access groups, switching time
 * attendance on or off, toggling a user's alternative action state and reassigning card numbers.
 * Each endpoint takes the global write lock from LockManager for its whole run and then checks the
 * caller's admin rights before it reads or changes anything. Group removal first validates every
 * target user and only then writes, one transaction per user. After the writes it marks the
 * affected controllers for each touched group. The private helpers at the end build the
 * rights-failure response and the trace text that records group changes.
 */
using Fentevo.Rest.Services.Users;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using System.Security.Cryptography;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using Google.Apis.Auth;
using Fentevo.Rest.Services;
using System.Net.Http;

namespace Fentevo.Rest.Controllers
{
    public partial class UserController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Removes the requested groups from one user (UserId) or many (UserIds); with Confirm set
        /// it only returns a confirmation prompt and changes nothing.
        /// </summary>
        [HttpPost]
        [Route("access/users/removeusersgroup")]
        public UsersServiceResponse RemoveUsersGroup(UsersServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse ret = new UsersServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();

                // Either of these two menu rights is enough, because checkAdminAnyRights passes
                // when any one listed right is held.
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUsersGroups.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientUserRights(ref ret, AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString());
                    return ret;
                }

                // A group id of 0 is dropped, so a request whose ids are all 0 yields an empty
                // list; an id with no collection yields null and is rejected below.
                List<AccessesCollection> groups = request.GroupIds.Where(g => g != 0).Select(g => AccessGroupsRepository.GetAccessCollection(g)).ToList();

                // SetGroup must be true for this endpoint; otherwise the request is answered as
                // UnknownGroup, the same as a missing group.
                if (!request.SetGroup || groups.Any(g => g == null))
                {
                    ret.Status = ResponseStatus.UnknownGroup;
                    ret.Message = "UnknownGroup";
                    return ret;
                }

                // The groups are read as of revDate, which defaults to today and is replaced by
                // the date of a named access revision.
                DateTime revDate = DateTime.Today;

                // A named revision belongs to one user, so it cannot be combined with a UserIds
                // list, and a given UserId must match the revision's owner.
                if(request.AccessRevisionId > 0)
                {
                    if(request.UserIds != null && request.UserIds.Count > 0)
                    {
                        ret.Status = ResponseStatus.MultipleUsersSelected;
                        ret.Message = "MultipleUsersSelected";
                        return ret;
                    }

                    AccessRevision rev = AccessRevisionsRepository.Get(request.AccessRevisionId);
                    if (rev == null)
                    {
                        ret.Status = ResponseStatus.UnknownAccessRevision;
                        ret.Message = "UnknownAccessRevision";
                        return ret;
                    }

                    revDate = rev.RevisionDate;

                    if (request.UserId > 0 && request.UserId != rev.UserId)
                    {
                        ret.Status = ResponseStatus.InvalidAccessRevision;
                        ret.Message = "InvalidAccessRevision";
                        return ret;
                    }
                }

                // This text is only used in the confirmation prompt; with no groups the prompt
                // shows the translation key mm_none.
                string groupsMessage = "mm_none";

                if (groups.Count > 0)
                {
                    groupsMessage = string.Join(", ", groups.Select(g => g.Name));
                }

                // Single-user path: the prompt can show the user's name, and without Confirm the
                // id is wrapped into UserIds so the loops below handle both paths the same way.
                if ((request.UserIds == null || request.UserIds.Count == 0) && request.UserId > 0)
                {
                    User user = UsersRepository.GetUser(request.UserId);

                    if (request.Confirm)
                    {
                        if (user == null)
                        {
                            ret.Status = ResponseStatus.UnknownUser;
                            ret.Message = "UnknownUser";
                            return ret;
                        }
                        ret.ClientMessage = new List<MessageToTranslate>();
                        ret.Status = ResponseStatus.WaitingConfirm;
                        ret.Message = "confirm";
                        ret.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_remove_user"));
                        ret.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
                        ret.AddMessagePart(new MessageToTranslate("csm_from_group"));
                        ret.AddMessagePart(new MessageToTranslate(groupsMessage));
                        return ret;
                    }

                    request.UserIds = new List<int>();
                    request.UserIds.Add(request.UserId);
                }
                else if (request.Confirm)
                {
                    ret.ClientMessage = new List<MessageToTranslate>();
                    ret.Status = ResponseStatus.WaitingConfirm;
                    ret.Message = "confirm";
                    ret.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_remove_user"));
                    ret.AddMessagePart(new MessageToTranslate("< All selected users >", true));
                    ret.AddMessagePart(new MessageToTranslate("csm_from_group"));
                    ret.AddMessagePart(new MessageToTranslate(groupsMessage));
                    return ret;
                }

                // This trace entry is saved with object id 0 before any user is validated, so it
                // is written even when validation then fails.
                SaveTraceMessage(ServiceIds.User, TraceAction.Modified, typeof(User), 0, "Multi user");

                List<User> users = new List<User>();

                // First pass: every user is checked before any write, so an unknown user, a
                // card/group mismatch or a date clash leaves all users unchanged.
                foreach (int id in request.UserIds)
                {
                    User user = UsersRepository.GetUser(id);
                    if (user == null)
                    {
                        ret.Status = ResponseStatus.UnknownUser;
                        ret.Message = "UnknownUser";
                        return ret;
                    }

                    // Users with these card types cannot be members of these groups at all,
                    // whichever groups are named.
                    if (user.CardType == UserCardType.Timereg || user.CardType == UserCardType.Canteen || user.CardType == UserCardType.Parking)
                    {
                        ret.Status = ResponseStatus.UserCardAndGroupTypeDoNotMatch;
                        ret.Message = "csm_group_and_card_type_do_not_match";
                        ret.Translated = false;
                        return ret;
                    }
                    // FrontDesk users may only be given Visitor groups, and other users may not be
                    // given any; an empty group list passes both tests because Any is false on it.
                    if ((user.CardType == UserCardType.FrontDesk && groups.Any(g => g.Type != AccessCollectionType.Visitor)) || (user.CardType != UserCardType.FrontDesk && groups.Any(g => g.Type == AccessCollectionType.Visitor)))
                    {
                        ret.Status = ResponseStatus.UserCardAndGroupTypeDoNotMatch;
                        ret.Message = "csm_group_and_card_type_do_not_match";
                        ret.Translated = false;
                        return ret;
                    }

                    // On failure this check has already filled ret, so the response is returned as
                    // it is.
                    if (!checkFrontDeskVisitorGroups(user, revDate, ref ret))
                    {
                        return ret;
                    }

                    if (request.CreateNewRevision)
                    {
                        List<AccessRevision> revisions = AccessRevisionsRepository.GetByUserId(user.Id);
                        // Only one revision per user per calendar day is allowed; for example, a
                        // ForDate of 5 March is refused if the user already has a 5 March
                        // revision.
                        if (revisions.Any(rev => rev.RevisionDate.Date == request.ForDate.Date))
                        {
                            ret.Status = ResponseStatus.ObjectDateInterferesWithObjectsDate;
                            ret.Message = "Access revision for user: " + user.LastAndFirstName + " on selected date already exists!";
                            ret.Translated = true;
                            return ret;
                        }
                    }

                    users.Add(user);
                }


                // Collected across all users so that each group's controllers are marked only
                // once, after every write.
                HashSet<int> controllerIds = new HashSet<int>();

                // Second pass: each user gets its own object lock and its own transaction. A
                // rights failure here returns before Commit, but users handled earlier keep their
                // committed changes.
                foreach (User user in users)
                {
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (var transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            // The revision in force at revDate gives the date at which the user's
                            // current groups are read and written.
                            AccessRevision userRevision = AccessRevisionsRepository.GetCurrentByUserId(user.Id, revDate);
                            List<AccessesCollection> originalGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, userRevision.RevisionDate);
                            // A copy of the user's groups that shrinks as requested groups are
                            // removed. Example: groups {1,2,3} and request {2,5} leave {1,3};
                            // group 5 is ignored because the user is not in it.
                            List<AccessesCollection> removeTargetGroups = originalGroups.ToList();

                            foreach (AccessesCollection group in groups)
                            {
                                Access failedRight;
                                if (!CheckAccessGroupRights(group.Id, userRevision.RevisionDate, out failedRight))
                                {
                                    InsufficientUserRights(ref ret, AdminRight.ObjectTypeEnum.User, AdminRight.ActionsEnum.Delete, failedRight.Place.ToString());

                                    return ret;
                                }
                                AccessesCollection removeTargetGroup = removeTargetGroups.Find(g => g.Id == group.Id);
                                if (removeTargetGroup != null)
                                {
                                    removeTargetGroups.Remove(removeTargetGroup);
                                }
                            }

                            // If the count did not drop, the user was in none of the requested
                            // groups, so the user gets no update, no trace and no commit.
                            if (originalGroups.Count == removeTargetGroups.Count)
                            {
                                continue;
                            }

                            // The new revision copies the current revision's settings under
                            // ForDate. It is saved first so that its Id can be passed to Copy,
                            // which copies the content of the old revision into it.
                            if (request.CreateNewRevision)
                            {
                                AccessRevision newRevision = new AccessRevision
                                {
                                    GroupId = userRevision.GroupId,
                                    UserId = userRevision.UserId,
                                    TimetableId = userRevision.TimetableId,
                                    CalendarId = userRevision.CalendarId,
                                    RegionId = userRevision.RegionId,
                                    ShiftId = userRevision.ShiftId,
                                    RevisionDate = request.ForDate.Date,
                                    RevisionMessage = request.RevisionName
                                };
                                AccessRevisionsRepository.Save(newRevision);
                                AccessRevisionsRepository.Copy(userRevision.Id, newRevision.Id);

                                userRevision = newRevision;
                            }

                            // The user's full group list is written as the remaining ids, so the
                            // removal takes effect by leaving those groups out.
                            UsersRepository.Update(user, removeTargetGroups.Select(g => g.Id).ToList(), null, null, null, userRevision.RevisionDate, false);
                            bool isCurrentUserRevision = AccessRevisionsRepository.IsCurrent(userRevision);

                            // Controllers are only marked when the edited revision is the current
                            // one. Both the old groups and the removed groups are added, though
                            // the removed groups are already among the old ones.
                            if (isCurrentUserRevision)
                            {
                                foreach (AccessesCollection group in originalGroups)
                                {
                                    controllerIds.Add(group.Id);
                                }
                                foreach (AccessesCollection group in groups)
                                {
                                    controllerIds.Add(group.Id);
                                }
                            }

                            // The list is replaced for each updated user, so the response carries
                            // only the last user that was changed.
                            ret.Users = new List<User>();
                            ret.Users.Add(user);

                            string logMessage = GetGroupsChangeMessage(originalGroups, removeTargetGroups);
                            SaveTraceMessage(ServiceIds.User, TraceAction.Modified, typeof(User), user.Id, logMessage, ServiceTraceTypes.HistoryLog);

                            transaction.Commit();
                        }
                    }
                }

                // With a new revision, markers use ForDate, which matches the date the changes
                // were written under; otherwise they use revDate.
                DateTime changeControllerDate = request.CreateNewRevision ? request.ForDate.Date : revDate;

                foreach (int id in controllerIds)
                {
                    new GroupsControllerMarker(id, changeControllerDate).MarkAffectedControllers();
                }

                return ret;
            }
        }

        /// <summary>
        /// Sets the time attendance flag and start date on each listed user, and recomputes that
        /// user's time attendance data when it is switched on or its start date moves.
        /// </summary>
        [HttpPost]
        [Route("access/users/setuserstimeattendance")]
        public UsersServiceResponse SetUsersTimeAttendance(UsersServiceRequest request)
        {
            log.LogMessage(FentevoLib.Logger.Message.InOut, "IN", "", "SetUsersTimeAttendance");
            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse ret = new UsersServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientUserRights(ref ret, AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString());
                    return ret;
                }

                // An unset start date compares equal to new DateTime(), so enabling time
                // attendance without a start date is refused before any user is touched.
                if (request.IsTimeAttendance && request.TAStartDate == new DateTime())
                {
                    ret.Message = "mm_tastartdate_missing";
                    ret.Translated = false;
                    ret.Status = ResponseStatus.TAStartDateMissing;
                    return ret;
                }

                DateTime changeDate = DateTime.Now;

                // An unknown id does not stop the loop: the other users are still updated, and the
                // response keeps the UnknownUser status.
                foreach (int userItemId in request.UserIds)
                {
                    User user = UsersRepository.GetUser(userItemId);
                    if (user != null)
                    {
                        using (user.Locker.ObjectWriteLock())
                        {
                            List<int> revIds = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, changeDate).Select(g => g.Id).ToList();

                            // The old values are kept so the code can tell whether time attendance
                            // was just switched on or its start date changed.
                            bool previousIsTimeAttendance = user.IsTimeAttendance;
                            DateTime previousTaStartDate = user.TAStartDate;

                            user.IsTimeAttendance = request.IsTimeAttendance;
                            user.TAStartDate = request.TAStartDate;

                            UsersRepository.Update(user);

                            // Example: a user switched from off to on with a start date of 1 March
                            // is recomputed from 1 March up to now. Switching time attendance off
                            // triggers no recompute.
                            if (request.IsTimeAttendance && (!previousIsTimeAttendance || previousTaStartDate != request.TAStartDate))
                            {
                                // Initial leave is moved from the old start date to the new one
                                // before the recompute runs from the new date.
                                TADailySumRepository.MoveInitialLeave(user.Id, previousTaStartDate, request.TAStartDate);

                                RecomputeInputInfo recomputeInputData = new RecomputeInputInfo()
                                {
                                    CallerSessionData = sessionData,
                                    UserId = user.Id,
                                    StartDay = request.TAStartDate,
                                    EndDay = changeDate,  // processed up to the change date, not beyond
                                    SkipManual = false,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = false,
                                    WorktimesNavigator = new TAWorktimesNavigator(user.Id, request.TAStartDate, changeDate)
                                };

                                recomputeInputData.WorktimesNavigator.ClearDailySumPeriods();  // forces full recalculation in all sum tables

                                TAUtils.Recompute(recomputeInputData);
                            }

                            SaveTraceMessage(ServiceIds.UserTA, TraceAction.Modified, typeof(User), user.Id, "Set time attendance: " + request.IsTimeAttendance.ToString() + ", " + request.TAStartDate.ToString());
                        }
                    }
                    else
                    {
                        ret.Status = ResponseStatus.UnknownUser;
                        ret.Message = "UnknownUser";
                    }
                }

                log.LogMessage(FentevoLib.Logger.Message.InOut, "OUT", "", "SetUsersTimeAttendance");

                return ret;
            }
        }

        /// <summary>
        /// Sets a user's alternative action state, both in the hardware layer and on the stored
        /// user, behind two rights checks.
        /// </summary>
        [HttpPost]
        [Route("access/users/setalternativeactionstate")]
        public UsersServiceResponse SetAlternativeActionState(UsersServiceRequest request)
        {
            log.LogMessage(FentevoLib.Logger.Message.InOut, "IN", "", "SetAlternativeActionState");
            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse ret = new UsersServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientUserRights(ref ret, AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString());
                    return ret;
                }

                User user = UsersRepository.GetUser(request.UserId);

                // The second check needs edit rights on the user's own department, so the user is
                // loaded before the check can be built.
                rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit, user.DepartmentId.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientUserRights(ref ret, AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit, user.DepartmentId.ToString());
                    return ret;
                }

                // The hardware state is set with the session owner before the user record is
                // updated.
                HardwareManager.Instance.SetAlternativeActionState(request.UserId, request.IsAlternativeActionActive, sessionData.Owner);

                user.IsAlternativeActionActive = request.IsAlternativeActionActive;

                UsersRepository.Update(user);

                SaveTraceMessage(ServiceIds.UserAlternativeAction, TraceAction.Modified, typeof(User), request.UserId);

                log.LogMessage(FentevoLib.Logger.Message.InOut, "OUT", "", "SetAlternativeActionState");

                return ret;
            }
        }

        /// <summary>
        /// Assigns new card numbers to users, each pair in its own transaction. Failures are
        /// collected as message parts and do not stop the remaining cards.
        /// </summary>
        [HttpPost]
        [Route("access/users/setuserscard")]
        public UsersServiceResponse SetUsersCards(UsersCardServiceRequest request)
        {
            log.LogMessage(FentevoLib.Logger.Message.InOut, "IN", "", "SetUsersCards");
            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse ret = new UsersServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientUserRights(ref ret, AdminRight.ObjectTypeEnum.AdminGroups, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.EditUser.ToString());
                    return ret;
                }

                foreach (UserMainCard card in request.UserCardList)
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // A user with an id that is not found gets an UnknownUser message part,
                        // and the loop goes on to the next card.
                        User user = UsersRepository.GetUserIfSet(card.UserId);
                        if (user != null)
                        {
                            User userUsingNewCard = UsersRepository.FindByCardNumber(card.NewCard);

                            // The card may be assigned if no user holds it or the holder is this
                            // same user (compared with ==); otherwise the current holder is named
                            // in the response.
                            if (userUsingNewCard == null || userUsingNewCard == user)
                            {
                                user.Card = card.NewCard;

                                UsersRepository.Update(user);
                            }
                            else
                            {
                                ret.Status = ResponseStatus.HasMessageToTranslate;
                                // ClientMessage is created on the first failure only, so the
                                // messages from all failed cards build up in one list.
                                if (ret.ClientMessage == null)
                                    ret.ClientMessage = new List<MessageToTranslate>();
                                ret.AddMessagePart(new MessageToTranslate("mm_card"));
                                ret.AddMessagePart(new MessageToTranslate("csm_is_already_used_by"));
                                ret.AddMessagePart(new MessageToTranslate("mm_user"));
                                ret.AddMessagePart(new MessageToTranslate(userUsingNewCard.LastAndFirstName, true));
                            }
                        }
                        else
                        {
                            ret.Status = ResponseStatus.UnknownUser;
                            if (ret.ClientMessage == null)
                                ret.ClientMessage = new List<MessageToTranslate>();
                            ret.AddMessagePart(new MessageToTranslate("mm_user"));
                            ret.AddMessagePart(new MessageToTranslate("id = " + card.UserId, true));
                            ret.AddMessagePart(new MessageToTranslate("csm_does_not_exist"));
                            ret.AddMessagePart(new MessageToTranslate("\n", true));
                        }
                        // The transaction is committed on every path, including the two paths that
                        // write nothing.
                        transaction.Commit();
                    }
                }

                log.LogMessage(FentevoLib.Logger.Message.InOut, "OUT", "", "SetUsersCards");

                return ret;
            }
        }

        /// <summary>
        /// Sets status 17 (InsufficientRights) and a message naming the missing right, and logs it.
        /// </summary>
        private void InsufficientUserRights<T>(ref T r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id) where T : ServiceResponseBase
        {
            r.Status = (int)UsersServiceResponseStatus.InsufficientRights;
            // Example: Edit on AdminGroups with id EditUser gives "User does not have required
            // right Edit on object AdminGroups [EditUser]". The text is plain English, hence
            // Translated is set to true.
            string userMsg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            log.LogMessage(FentevoLib.Logger.Message.InsufficientUserRights3004_RestService, userMsg, "", "");
            r.Message = userMsg;
            r.Translated = true;
        }

        /// <summary>
        /// The trace text of a change of a user's access groups, e.g. "Added: {A} Removed: {B}";
        /// groups are matched by id, and the text is empty when nothing changed.
        /// </summary>
        private string GetGroupsChangeMessage(List<AccessesCollection> oldGroups, List<AccessesCollection> newGroups)
        {
            string msg = string.Empty;
            // Groups are matched by Id, not by reference. For example, old {A,B} and new {B,C}
            // give "Added: {C} Removed: {A}".
            List<AccessesCollection> added = newGroups.Where(n => !oldGroups.Any(g => g.Id == n.Id)).ToList();
            List<AccessesCollection> removed = oldGroups.Where(o => !newGroups.Any(g => g.Id == o.Id)).ToList();
            if (added.Count > 0)
            {
                msg += "Added: " + GroupsToString(added);
                // The separating space is added only when both parts are present, so a single part
                // has no trailing space.
                if (removed.Count > 0)
                    msg += " ";
            }
            if (removed.Count > 0)
                msg += "Removed: " + GroupsToString(removed);
            return msg;
        }

        private string GroupsToString(List<AccessesCollection> groups)
        {
            // Names are joined in list order inside braces. Callers only pass non-empty lists, so
            // "{}" does not occur.
            return "{" + string.Join(", ", groups.Select(ag => ag.Name)) + "}";
        }
    }
}
