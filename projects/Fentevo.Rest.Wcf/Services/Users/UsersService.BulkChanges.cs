/*
 * Provides the user-edit operations of the users service: removing users from access groups,
 * switching time attendance, setting the alternative action state, reassigning cards, listing
 * available mobile cards and changing the caller's own password. Each method takes the global lock
 * first, a write lock for changes and a read lock for the listing, and then checks the admin's
 * right on the Users menu. The outcome travels back in a UsersServiceResponse whose Status and
 * Message carry result codes and translation keys. Group removal checks every user before changing
 * any of them. It then updates each user under that user's own lock and transaction, and marks the
 * affected controllers once all users are done.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Services;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace Fentevo.Rest.Services.Users
{
    public partial class UsersService : ServiceBase, IUsersService
    {
        /// <summary>
        /// Removes the groups in GroupIds from one user (UserId) or from many (UserIds), optionally
        /// under a given access revision or a newly created one. The first pass only validates, so
        /// any failed check returns before a single user is changed. When Confirm is set, the call
        /// stops at status -1 with a prompt and changes nothing.
        /// </summary>
        public UsersServiceResponse RemoveUsersGroup(UsersServiceRequest request)
        {
            // The global write lock and the open connection cover the whole call, including every
            // per-user transaction opened further down.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                List<AdminRight> rightsToCheck = new List<AdminRight>() {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString()) };

                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                // Group id 0 is filtered out, so a request holding only zeros gives an empty list
                // and the prompt shows "mm_none". An unknown id comes back as null and fails the
                // check below.
                List<AccessesCollection> collections = request.GroupIds.Where(g => g != 0).Select(g => AccessGroupsRepository.GetAccessCollection(g)).ToList();
                // A request without SetGroup gets the same status 8 as a request with an unknown
                // group id.
                if (!request.SetGroup || collections.Any(g => g == null))
                {
                    response.Status = 8;
                    response.Message = "UnknownGroup";
                    return response;
                }
                // This date selects which revision of each user is edited. It stays today unless
                // AccessRevisionId picks a revision, in which case that revision's date is used.
                DateTime newRevisionForDate = DateTime.Today;
                // An explicit revision belongs to one user. A UserIds list is therefore refused
                // with status 26, and a UserId that differs from the revision's owner is refused
                // with status 19. When UserId is 0, the owner check is skipped.
                if (request.AccessRevisionId > 0)
                {
                    if (request.UserIds != null && request.UserIds.Count > 0)
                    {
                        response.Status = 26;
                        response.Message = "MultipleUsersSelected";
                        return response;
                    }
                    AccessRevision ar = AccessRevisionsRepository.Get(request.AccessRevisionId);
                    if (ar == null)
                    {
                        response.Status = 18; //UnknownAccessRevision
                        response.Message = "UnknownAccessRevision";
                        return response;
                    }
                    newRevisionForDate = ar.RevisionDate;
                    if (request.UserId > 0 && request.UserId != ar.UserId)
                    {
                        response.Status = 19; //InvalidAccessRevision
                        response.Message = "InvalidAccessRevision";
                        return response;
                    }
                }

                // Builds the group names shown in the prompt, for example groups "Office" and
                // "Lab" give "Office, Lab".
                string groupsMsg = "mm_none";
                if (collections.Count > 0)
                {
                    groupsMsg = string.Join(", ", collections.Select(g => g.Name));
                }


                // UserId is used only when UserIds is null or empty, and it is wrapped into
                // UserIds so that both paths share the loops below. If both are supplied, UserIds
                // wins.
                if ((request.UserIds == null || request.UserIds.Count == 0) && request.UserId > 0)
                {

                    var user = UsersRepository.GetUser(request.UserId);
                    // The prompt is built from translation keys plus the user's name, which is
                    // passed with true so it is shown as given.
                    if (request.Confirm)
                    {
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = -1;
                        response.Message = "confirm";
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_remove_user"));
                        response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));
                        response.AddMessagePart(new MessageToTranslate("csm_from_group"));
                        response.AddMessagePart(new MessageToTranslate(groupsMsg));
                        return response;
                    }
                    request.UserIds = new List<int>();
                    request.UserIds.Add(request.UserId);
                }
                else if (request.Confirm)
                {
                    // The multi-user prompt shows a fixed placeholder in place of user names.
                    response.ClientMessage = new List<MessageToTranslate>();
                    response.Status = -1;
                    response.Message = "confirm";
                    response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_remove_user"));
                    response.AddMessagePart(new MessageToTranslate("< All selected users >", true));
                    response.AddMessagePart(new MessageToTranslate("csm_from_group"));
                    response.AddMessagePart(new MessageToTranslate(groupsMsg));
                    return response;
                }

                // Records one trace entry with id 0 for the whole request. Each user that is
                // actually changed gets its own entry further down.
                this.SaveTraceMessage(ServiceIds.UsersService_RemoveUsersGroup, TraceAction.Update, typeof(User), 0, "Multi user");

                // Validation pass: the first user that fails any check ends the request, and at
                // that point no user has been updated yet.
                List<User> usersList = new List<User>();
                foreach (var id in request.UserIds)
                {
                    User u = UsersRepository.GetUser(id);
                    if (u == null)
                    {
                        response.Status = 7; //UnknownUser
                        response.Message = "UnknownUser";
                        return response;
                    }
                    // Users with Admin, Guard or UserOnly cards are refused outright with status
                    // 14.
                    if (u.CardType == UserCardType.Admin || u.CardType == UserCardType.Guard || u.CardType == UserCardType.UserOnly)
                    {
                        response.Status = 14; //GroupAndCardTypeMismatch
                        response.Message = "csm_group_and_card_type_do_not_match";
                        response.Translated = false;
                        return response;
                    }
                    // Front cards and FrontDesk groups must go together: a Front user may only be
                    // removed from FrontDesk groups, and any other user only from non-FrontDesk
                    // groups. For example, a Front user with groups [FrontDesk, Standard] is
                    // refused. An empty group list passes both tests.
                    if ((u.CardType == UserCardType.Front && collections.Any(g => g.Type != AccessCollectionType.FrontDesk)) ||
                       (u.CardType != UserCardType.Front && collections.Any(g => g.Type == AccessCollectionType.FrontDesk)))
                    {
                        response.Status = 14; //GroupAndCardTypeMismatch
                        response.Message = "csm_group_and_card_type_do_not_match";
                        response.Translated = false;
                        return response;
                    }

                    // The helper fills in the response itself when it fails, so the response is
                    // returned as is.
                    if (!checkFrontDeskVisitorGroups(u, newRevisionForDate, ref response))
                        return response;

                    // When a new revision is requested, a user who already has a revision on the
                    // same day as ForDate stops the whole request with status -9. Its English
                    // message is flagged as already translated.
                    if (request.CreateNewRevision)
                    {
                        var userRevisions = AccessRevisionsRepository.GetByUserId(u.Id);
                        if (userRevisions.Any(rev => rev.RevisionDate.Date == request.ForDate.Date))
                        {
                            response.Status = -9;
                            response.Message = "Access revision for user: " + u.LastAndFirstName + " on selected date already exists!";
                            response.Translated = true;
                            return response;
                        }
                    }
                    usersList.Add(u);
                }

                // Collects group ids across all users so that each group's controllers are marked
                // only once, after the loop.
                HashSet<int> groupsToMarkAffectedControllers = new HashSet<int>();
                foreach (var u in usersList)
                {
                    // Update pass: each user is handled under their own object lock and in their
                    // own transaction. A user committed here stays committed even if a later user
                    // throws.
                    using (u.Locker.ObjectWriteLock())
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
                        // Takes the revision in force at newRevisionForDate. Its date selects the
                        // group membership that is read next.
                        AccessRevision currentRevision = AccessRevisionsRepository.GetCurrentByUserId(u.Id, newRevisionForDate);
                        List<AccessesCollection> oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(u.Id, u.Card, currentRevision.RevisionDate);
                        // Works on a copy, so oldGroups keeps the state from before the change for
                        // the count comparison and the trace message.
                        List<AccessesCollection> newGroups = oldGroups.ToList();

                        // Removes each requested group by id. Groups the user does not belong to
                        // are simply not found.
                        foreach (var group in collections)
                        {
                            var foundGroup = newGroups.Find(g => g.Id == group.Id);
                            if (foundGroup != null)
                            {
                                newGroups.Remove(foundGroup);
                            }
                        }
                        // Equal counts mean none of the requested groups was present. In that case
                        // the user gets no update, no new revision and no trace entry, the
                        // transaction ends without a commit, and the user is left out of
                        // response.Users.
                        if (oldGroups.Count == newGroups.Count)
                            continue; //if no changes in groups, we skip updating user and timetable

                        //group list was changed, we either create a new revision, or adjust the current one

                        if (request.CreateNewRevision)
                        {
                            // The new revision copies the owner, group, timetable, calendar,
                            // region and shift of the current one, but is dated ForDate and named
                            // RevisionName.
                            var newRev = new AccessRevision
                            {
                                GroupId = currentRevision.GroupId,
                                UserId = currentRevision.UserId,
                                TimetableId = currentRevision.TimetableId,
                                CalendarId = currentRevision.CalendarId,
                                RegionId = currentRevision.RegionId,
                                ShiftId = currentRevision.ShiftId,
                                RevisionDate = request.ForDate.Date,
                                RevisionMessage = request.RevisionName
                            };
                            AccessRevisionsRepository.Save(newRev);

                            // Only places the admin can read pass the ACL filter, so only their
                            // data is copied from the current revision to the new one. The new
                            // revision then becomes the one being edited.
                            var placeIds = ACL.FilterList(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Read, PlacesRepository.All()).Select(p => p.Id).Distinct().ToList();
                            AccessRevisionsRepository.Copy(currentRevision.Id, newRev.Id, placeIds);

                            currentRevision = newRev;
                        }

                        // Saves the reduced group list under the date of the revision being
                        // edited.
                        UsersRepository.Update(u, newGroups.Select(g => g.Id).ToList(), null, null, null, currentRevision.RevisionDate, false);

                        // Controllers are queued only when the edited revision is the current one.
                        // Both the old groups and the removed groups are queued, so groups the
                        // user keeps are marked as well.
                        bool rev = AccessRevisionsRepository.IsCurrent(currentRevision);
                        if (rev)
                        {
                            foreach (var item in oldGroups) groupsToMarkAffectedControllers.Add(item.Id);
                            foreach (var item in collections) groupsToMarkAffectedControllers.Add(item.Id);
                        }

                        // The list is recreated for every changed user, so after the loop it holds
                        // only the last user that was changed.
                        response.Users = new List<User>();
                        response.Users.Add(u);
                        // Writes a per-user trace entry describing the old and new group lists
                        // before the commit.
                        string msg = GetGroupsChangeMessage(oldGroups, newGroups);
                        SaveTraceMessage(ServiceIds.UsersService_RemoveUsersGroup, TraceAction.Update, typeof(User), u.Id, msg, ServiceTraceTypes.LogUserId);

                        tr.Commit();
                    }
                }

                // Marks controllers with ForDate when a new revision was created, otherwise with
                // the edited revision's date. This runs after all transactions and outside the
                // per-user locks.
                var targetRevisionDate = request.CreateNewRevision ? request.ForDate.Date : newRevisionForDate;
                //mark controller's revision that must be saved to controller
                foreach (var id in groupsToMarkAffectedControllers)
                {
                    new GroupsControllerMarker(id, targetRevisionDate).MarkAffectedControllers();
                }

                return response;
            }
        }

        /// <summary>
        /// Sets the time-attendance flag and start date on every listed user. An unknown id sets
        /// status 7 but the loop goes on, so the remaining users are still updated.
        /// </summary>
        public UsersServiceResponse SetUsersTimeAttendance(UsersServiceRequest request)
        {
            log.LogMessage(LogActions.method, "IN", "", MethodBase.GetCurrentMethod().Name);

            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                List<AdminRight> rightsToCheck = new List<AdminRight>() {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString()) };

                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                // Turning attendance on needs a start date, and the default DateTime counts as
                // missing. Turning it off accepts any date, and that date is still stored.
                if (request.IsTimeAttendance && request.TAStartDate == default(DateTime))
                {
                    response.Message = "mm_tastartdate_missing";
                    response.Translated = false;
                    response.Status = 5;
                    return response;
                }

                // One timestamp is shared by every user as the end of the recompute range.
                DateTime currentTime = DateTime.Now;
                foreach (var id in request.UserIds)
                {
                    User u = UsersRepository.GetUser(id);
                    if (u != null)
                    {
                        using (u.Locker.ObjectWriteLock())
                        {
                            List<int> matchingGroupIds = AccessGroupsRepository.GetAccessCollectionsByUserId(u.Id, u.Card, currentTime).Select(g => g.Id).ToList();
                            // The previous values are captured before they are overwritten,
                            // because they decide whether a recompute is needed.
                            bool oldIsTimeAttendance = u.IsTimeAttendance;
                            DateTime oldTAStartDate = u.TAStartDate;

                            u.IsTimeAttendance = request.IsTimeAttendance;
                            u.TAStartDate = request.TAStartDate;
                            UsersRepository.Update(u);

                            // A recompute runs only when attendance is switched on or the start
                            // date changes while it is on. If it was already on with the same
                            // date, or it is being switched off, nothing is recomputed. The range
                            // runs from TAStartDate to currentTime, and manual entries are neither
                            // skipped, overwritten nor deleted.
                            if (request.IsTimeAttendance && (!oldIsTimeAttendance || oldTAStartDate != request.TAStartDate))
                            {
                                var recomputeInfo = new RecomputeInputInfo
                                {
                                    CallerSessionData = sessionData,
                                    UserId = u.Id,
                                    StartDay = request.TAStartDate,
                                    EndDay = currentTime,
                                    SkipManual = false,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = false
                                };
                                // The navigator spans the same range as StartDay and EndDay.
                                recomputeInfo.WorktimesNavigator = new TAWorktimesNavigator(u.Id, request.TAStartDate, currentTime);
                                TAUtils.Recompute(recomputeInfo);
                            }

                            // The trace records the requested values even for users whose values
                            // did not change.
                            SaveTraceMessage(TraceAction.Update, typeof(User), u.Id, "Set time attendance: " + request.IsTimeAttendance.ToString() + ", " + request.TAStartDate.ToString());
                        }
                    }
                    else
                    {
                        response.Status = 7; //UnknownUser
                        response.Message = "UnknownUser";
                    }
                }

                log.LogMessage(LogActions.method, "OUT", "", MethodBase.GetCurrentMethod().Name);
                return response;
            }
        }

        /// <summary>
        /// Needs the Users menu right and also ReadWrite on the target user's department. The
        /// hardware is told first, so if that call throws, the stored flag stays unchanged.
        /// </summary>
        public UsersServiceResponse SetAlternativeActionState(UsersServiceRequest request)
        {
            log.LogMessage(LogActions.method, "IN", "", MethodBase.GetCurrentMethod().Name);

            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                List<AdminRight> rightsToCheck = new List<AdminRight>() {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString()) };

                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                // The user is loaded before the second check because that check needs the user's
                // department id.
                User user = UsersRepository.GetUser(request.UserId);
                if (user == null)
                {
                    response.Status = 7; //UnknownUser
                    response.Message = "UnknownUser";
                    return response;
                }
                rightsToCheck = new List<AdminRight>() {
                    new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.ReadWrite, user.DepartmentId.ToString()) };

                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.ReadWrite, user.DepartmentId.ToString());
                    return response;
                }

                HardwareManager.Instance.SetAlternativeActionState(request.UserId, request.IsAlternativeActionActive, sessionData.Owner);
                user.IsAlternativeActionActive = request.IsAlternativeActionActive;
                UsersRepository.Update(user);

                SaveTraceMessage(ServiceIds.UsersService_NewFingerprintEnroll, TraceAction.Update, typeof(User), request.UserId);

                log.LogMessage(LogActions.method, "OUT", "", MethodBase.GetCurrentMethod().Name);
                return response;
            }
        }

        /// <summary>
        /// Assigns new card numbers entry by entry, each entry in its own transaction, and a failed
        /// entry does not stop the loop. Status keeps the code of the last failure, and
        /// ClientMessage collects parts for every failed entry.
        /// </summary>
        public UsersServiceResponse SetUsersCards(UsersCardServiceRequest request)
        {
            log.LogMessage(LogActions.method, "IN", "", MethodBase.GetCurrentMethod().Name);

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                List<AdminRight> rightsToCheck = new List<AdminRight>() {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString()) };

                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.ReadWrite, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                List<int> changedUsers = new List<int>();
                foreach (var userCard in request.UserCardList)
                {
                    using (var tr = DBManager.dbHelper.BeginTransaction())
                    {
                        // A null result is reported as an unknown user in the else branch.
                        User user = UsersRepository.GetUserIfSet(userCard.UserId);

                        if (user != null)
                        {
                            // A card can be assigned only when no user holds it or when the holder
                            // is this same user, so assigning a user their own card again is
                            // accepted.
                            User cardUser = UsersRepository.FindByCardNumber(userCard.NewCard);
                            if (cardUser == null || (cardUser == user))
                            {
                                user.Card = userCard.NewCard;
                                UsersRepository.Update(user);
                            }
                            else
                            {
                                // The card is left unchanged, and the message names the user who
                                // already holds it.
                                response.Status = 1;
                                if (response.ClientMessage == null) response.ClientMessage = new List<MessageToTranslate>();
                                response.AddMessagePart(new MessageToTranslate("mm_card", false));
                                response.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                                response.AddMessagePart(new MessageToTranslate("mm_user", false));
                                response.AddMessagePart(new MessageToTranslate(cardUser.LastAndFirstName, true));
                            }
                        }
                        else
                        {
                            response.Status = 7; //UnknownUser
                            if (response.ClientMessage == null) response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("mm_user", false));
                            // The unknown id is shown as given, and the trailing newline part
                            // keeps consecutive error messages on separate lines.
                            response.AddMessagePart(new MessageToTranslate("id = " + userCard.UserId.ToString(), true));
                            response.AddMessagePart(new MessageToTranslate("csm_does_not_exist", false));
                            response.AddMessagePart(new MessageToTranslate("\n", true));
                        }

                        tr.Commit();
                    }
                }

                log.LogMessage(LogActions.method, "OUT", "", MethodBase.GetCurrentMethod().Name);
                return response;
            }
        }

        /// <summary>
        /// Reads only, so the read lock and the Read right on the Users menu are enough.
        /// </summary>
        public UsersServiceResponse GetAvailableMobileCards()
        {
            log.LogMessage(LogActions.method, "IN", "", MethodBase.GetCurrentMethod().Name);

            using (LockManager.Locker.ReadLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                List<AdminRight> rightsToCheck = new List<AdminRight>() {
                    new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Users.ToString()) };

                if (!checkAdminAnyRights(rightsToCheck))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Read, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                response.AvailableMobileCards = UsersRepository.GetAvailableMobileCards();

                log.LogMessage(LogActions.method, "OUT", "", MethodBase.GetCurrentMethod().Name);
                return response;
            }
        }

        /// <summary>
        /// Changes the password of the user in the current session, and only for FentevoHOST
        /// sessions. For any other session type the response comes back with nothing set. Any
        /// exception inside turns into status 20.
        /// </summary>
        public UsersServiceResponse SetUserPassword(UsersServiceRequest request)
        {
            log.LogMessage(LogActions.method, "IN", "", MethodBase.GetCurrentMethod().Name);

            using (LockManager.Locker.WriteLock())
            {
                UsersServiceResponse response = new UsersServiceResponse();

                try
                {
                if(sessionData.SessionType == SessionTypes.FentevoHOST)
                {
                    // The user comes from the session, not from the request, so callers can only
                    // change their own password.
                    User user = UsersRepository.GetUser(sessionData.User.Id);

                    if (user == null)
                    {
                        log.LogMessage(LogActions.exception, "Can't find user from session.", "", MethodBase.GetCurrentMethod().Name, null, 3);

                        response.Status = 7; //UnknownUser
                        response.Translated = false;
                        if (response.ClientMessage == null) response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("mm_user", false));
                        response.AddMessagePart(new MessageToTranslate("id = " + sessionData.User.Id.ToString(), true));
                        response.AddMessagePart(new MessageToTranslate("csm_does_not_exist", false));
                        response.AddMessagePart(new MessageToTranslate("\n", true));

                        return response;
                    }

                    // A password change is allowed when AD authentication is off, or when AD
                    // fallback is on and the user already has a local password. Otherwise the
                    // result is status 25.
                    if(! CodeksConfigManager.isADAuthentication || 
                        (CodeksConfigManager.isADFallbackEnabled && ! String.IsNullOrWhiteSpace(user.Password)))
                    {//if AD is not enabled or AD Fallback is enabled and user password is set, allow change of password
                        // Stored passwords are the SHA-256 hash of SystemGUID, Username and the
                        // password joined together; for username "ana" and password "x" the hashed
                        // text is SystemGUID followed by "anax". The old password is hashed the
                        // same way and compared with the stored hash.
                        string oldpasswordHashed = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + user.Username + request.oldpassword);

                        // An empty old password and a wrong old password both give status 24.
                        if (!String.IsNullOrEmpty(request.oldpassword) && user.Password.Equals(oldpasswordHashed))
                        {
                            // An empty new password gives status 23 and saves nothing, even though
                            // the old password matched.
                            if (!String.IsNullOrEmpty(request.newpassword))
                            {
                                string passwordHashed = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + user.Username + request.newpassword);

                                user.Password = passwordHashed;
                                UsersRepository.Update(user);
                            }
                            else
                            {
                                response.Status = 23;
                                response.Translated = false;
                                response.Message = "ackit_password_was_empty";
                            }
                        }
                        else
                        {
                            response.Status = 24;
                            response.Translated = false;
                            response.Message = "ackit_current_pass_empty_or_different";
                        }
                    }
                    else
                    {
                        response.Status = 25;
                        response.Message = "Active directory password cannot be changed in Codeks";
                    }
                }
                }
                catch(Exception ex)
                {
                    response.Status = 20;
                    response.Translated = false;
                    response.Message = "ackit_error_setting_password";

                    log.LogMessage(LogActions.method, "OUT", "", MethodBase.GetCurrentMethod().Name, ex);
                }

                log.LogMessage(LogActions.method, "OUT", "", MethodBase.GetCurrentMethod().Name);

                return response;
            }
        }
    }
}
