/*
 * Handles two REST operations that change the access groups of one user or of a batch of users:
 * SetUsersGroup replaces a user's groups with the requested set, and AddUsersGroup merges the
 * requested groups into the ones the user already holds. Both follow the same order: rights check,
 * group lookup, resolving the revision date, an optional confirmation reply that changes nothing,
 * validation of every user, and then a per-user write inside its own lock and transaction. Group
 * ids touched on a current revision are gathered across all users and handed to
 * GroupsControllerMarker only after every user has been processed.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Requests;
using System.Collections.Generic;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Linq;
using Fentevo.Application.Managers;
using User = Fentevo.Domain.User;

namespace Fentevo.Rest.Services.Users
{
    public partial class UsersService : ServiceBase, IUsersService
    {
        /// <summary>
        /// Replaces the user's groups on the access revision that is current at the resolved date.
        /// The whole request runs under the global write lock and one open connection, so the
        /// validation and write phases below see no concurrent changes made through these locks.
        /// </summary>
        public UsersServiceResponse SetUsersGroup(UsersServiceRequest request)
        {
            log.LogMessage(Message.ReceivedRequestFromClient, "IN", string.Empty, "SetUsersGroup");
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                var response = new UsersServiceResponse();

                // Only administrators with the Change right on the Users menu may continue; any
                // other caller gets the insufficient-rights status and nothing is read or written.
                var adminRights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OT_MENU, AdminRight.ActionsEnum.Change, AdminRight.MenuActions.Users.ToString())
                };

                if (!checkAdminAnyRights(adminRights))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.OT_MENU, AdminRight.ActionsEnum.Change, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                // Id 0 is dropped before lookup, so a request of [0] yields an empty list, meaning
                // "no groups". A lookup that returns null marks an unknown id, which the next
                // check turns into UnknownGroup. The same status is returned when SetGroup is
                // false, even if every id is valid.
                var newGroups = request.GroupIds.Where(g => g != 0).Select(g => AccessGroupsRepository.GetAccessCollection(g)).ToList();
                if (!request.SetGroup || newGroups.Any(g => g == null))
                {
                    response.Status = CGMessage.UnknownGroup.Status;
                    response.Message = CGMessage.UnknownGroup.Message;
                    return response;
                }

                // The target date is today unless a specific revision is named, in which case that
                // revision's date is used. A named revision is allowed only with a single UserId,
                // never with a UserIds list, and that UserId must be the revision's owner.
                var forDate = DateTime.Today;
                if (request.AccessRevisionId > 0)
                {
                    if (request.UserIds != null && request.UserIds.Count > 0)
                    {
                        response.Status = CGMessage.MultipleUsersSelected.Status;
                        response.Message = CGMessage.MultipleUsersSelected.Message;
                        return response;
                    }

                    var revision = AccessRevisionsRepository.Get(request.AccessRevisionId);
                    if (revision == null)
                    {
                        response.Status = CGMessage.UnknownAccessRevision.Status;
                        response.Message = CGMessage.UnknownAccessRevision.Message;
                        return response;
                    }
                    forDate = revision.RevisionDate;

                    if (request.UserId > 0)
                    {
                        if (request.UserId != revision.UserId)
                        {
                            response.Status = CGMessage.InvalidAccessRevision.Status;
                            response.Message = CGMessage.InvalidAccessRevision.Message;
                            return response;
                        }
                    }
                }

                // Used only as display text in the confirmation reply; it stays at this key when
                // every requested id was 0.
                var groupNames = "mm_none";
                if (newGroups.Count > 0)
                {
                    groupNames = string.Join(", ", newGroups.Select(g => g.Name));
                }

                // Single-user branch: a non-empty UserIds list always takes the batch branch, even
                // if UserId is also set.
                if ((request.UserIds == null || request.UserIds.Count == 0) && request.UserId > 0)
                {
                    // With Confirm set, the method only builds a translatable question and returns
                    // before any trace or write. The wording depends on whether the user currently
                    // has groups: none gives an "add to" question, otherwise a "transfer from old
                    // to new" question listing both sets.
                    if (request.Confirm)
                    {
                        var selectedUser = UsersRepository.GetUser(request.UserId);
                        if (selectedUser == null)
                        {
                            response.Status = (int)CGMessage.UnknownUser.Name;
                            response.Message = CGMessage.UnknownUser.Message;
                            return response;
                        }
                        // Groups are read at the date of the revision current for forDate, which
                        // is the same lookup the write phase repeats under the user lock.
                        var currentRevision = AccessRevisionsRepository.GetCurrentByUserId(selectedUser.Id, forDate);
                        var oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(selectedUser.Id, selectedUser.Card, currentRevision.RevisionDate);
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = (int)CGMessage.Confirm.Name;
                        response.Message = "confirm";
                        if (oldGroups.Count == 0)
                        {
                            response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_user"));
                            response.AddMessagePart(new MessageToTranslate(selectedUser.LastAndFirstName, true));
                            response.AddMessagePart(new MessageToTranslate("csm_in_group"));
                            response.AddMessagePart(new MessageToTranslate(groupNames));
                        }
                        else
                        {
                            response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_transfer_user"));
                            response.AddMessagePart(new MessageToTranslate(selectedUser.LastAndFirstName, true));
                            response.AddMessagePart(new MessageToTranslate("csm_from_group"));
                            response.AddMessagePart(new MessageToTranslate(string.Join(", ", oldGroups.Select(g => g.Name))));
                            response.AddMessagePart(new MessageToTranslate("csm_to_group"));
                            response.AddMessagePart(new MessageToTranslate(groupNames));
                        }
                        return response;
                    }
                    // Turns the single id into a one-element list so the validation and write
                    // loops below handle single and batch requests the same way.
                    request.UserIds = new List<int>();
                    request.UserIds.Add(request.UserId);
                }
                else
                {
                    // Batch confirmation names no users and shows no current groups; it always
                    // uses the "add" wording with a placeholder for the selection.
                    if (request.Confirm)
                    {
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = (int)CGMessage.Confirm.Name;
                        response.Message = "confirm";
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_user"));
                        response.AddMessagePart(new MessageToTranslate("< All selected users >", true));
                        response.AddMessagePart(new MessageToTranslate("csm_in_group"));
                        response.AddMessagePart(new MessageToTranslate(groupNames));
                        return response;
                    }
                }

                // Recorded once per request with id 0, before any user is validated, so it appears
                // even when validation later rejects the request.
                SaveTraceMessage(ServiceIds.SetUsersGroup, TraceAction.Change, typeof(User), 0, "Multi user");

                // Validation phase: every user is checked before anything is written, so one
                // unknown or unsuitable user rejects the whole batch with no partial changes.
                var users = new List<Fentevo.Domain.User>();
                foreach (var userId in request.UserIds)
                {
                    var user = UsersRepository.GetUser(userId);
                    if (user == null)
                    {
                        response.Status = (int)CGMessage.UnknownUser.Name;
                        response.Message = CGMessage.UnknownUser.Message;
                        return response;
                    }

                    // Visitor cards and Intercom cards cannot be placed in access groups through
                    // this call at all.
                    if ((user.CardType == UserCardType.VISIT_FINALLY || user.CardType == UserCardType.VISIT_TEMPORARY)
                    || user.CardType == UserCardType.Intercom)
                    {
                        response.Status = (int)CGMessage.GroupAndCardTypeDoNotMatch.Name;
                        response.Message = CGMessage.GroupAndCardTypeDoNotMatch.Message;
                        response.Translated = false;
                        return response;
                    }

                    // Front-desk visitor cards and front-desk visitor groups must match. A
                    // FrontDeskVisitor card with groups of types [FrontDeskVisitor, other] fails
                    // the first test, and an ordinary card with any FrontDeskVisitor group fails
                    // the second. An empty newGroups passes both tests.
                    if ((user.CardType == UserCardType.FrontDeskVisitor && newGroups.Any(g => g.Type != AccessCollectionType.FrontDeskVisitor))
                    || (user.CardType != UserCardType.FrontDeskVisitor && newGroups.Any(g => g.Type == AccessCollectionType.FrontDeskVisitor)))
                    {
                        response.Status = (int)CGMessage.GroupAndCardTypeDoNotMatch.Name;
                        response.Message = CGMessage.GroupAndCardTypeDoNotMatch.Message;
                        response.Translated = false;
                        return response;
                    }

                    // A false result ends the request; the helper is expected to have filled the
                    // response with the reason.
                    if (!checkFrontDeskVisitorGroups(user, forDate, ref response))
                    {
                        return response;
                    }

                    // When a new revision is requested, the user must not already have one on the
                    // same calendar day as ForDate; only the date parts are compared.
                    if (request.CreateNewRevision)
                    {
                        var revisions = AccessRevisionsRepository.GetByUserId(user.Id);
                        if (revisions.Any(rev => rev.RevisionDate.Date == request.ForDate.Date))
                        {
                            response.Status = ResultCode.NotSaved;
                            response.Message = $"Access revision for user: { user.LastAndFirstName } on selected date already exists!";
                            response.Translated = true;
                            return response;
                        }
                    }

                    users.Add(user);
                }

                // A set, so a group shared by many users is marked only once after the loop.
                var needsRecalcControllers = new HashSet<int>();
                foreach (var user in users)
                {
                    // Write phase: each user is changed under its own object lock and its own
                    // transaction, so a failure on a later user leaves earlier users' committed
                    // changes in place.
                    using (user.Locker.ObjectWriteLock())
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        var currentRevision = AccessRevisionsRepository.GetCurrentByUserId(user.Id, forDate);
                        var oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, currentRevision.RevisionDate);

                        // SequenceEqual is order-sensitive: old [1,2] against new [1,2] skips the
                        // user, but old [2,1] against new [1,2] goes on to rewrite it. The skip
                        // leaves the using blocks without calling Commit.
                        if (oldGroups.Select(g => g.Id).SequenceEqual(newGroups.Select(g => g.Id)))
                        {
                            continue;
                        }

                        // The new revision copies the current one's group, user, timetable,
                        // calendar, region and shift, and takes ForDate's date and RevisionName.
                        // It must be saved first so it has an Id for Copy, which then copies data
                        // from the current revision only for places the administrator has the
                        // Assign right on.
                        if (request.CreateNewRevision)
                        {
                            var newRevision = new AccessRevision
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
                            AccessRevisionsRepository.Save(newRevision);
                            var placeIds = ACL.FilterList(AdminRight.ObjectTypeEnum.OBJ_TYPE_PLACE, AdminRight.ActionsEnum.Assign, PlacesRepository.All()).Select(p => p.Id).Distinct().ToList();
                            AccessRevisionsRepository.Copy(currentRevision.Id, newRevision.Id, placeIds);
                            // From here on the update, the IsCurrent test and the trace refer to
                            // the new revision instead of the old one.
                            currentRevision = newRevision;
                        }

                        // The null arguments and false flag are passed unchanged for every user;
                        // only the group list and revision date vary.
                        UsersRepository.Update(user, newGroups.Select(g => g.Id).ToList(), null, null, null, currentRevision.RevisionDate, false);

                        // Controllers need recalculation only when the edited revision is the one
                        // in force. Both the old and the new groups are added because users may
                        // have left the old groups and joined the new ones.
                        var isCurrent = AccessRevisionsRepository.IsCurrent(currentRevision);
                        if (isCurrent)
                        {
                            foreach (var group in oldGroups) needsRecalcControllers.Add(group.Id);
                            foreach (var group in newGroups) needsRecalcControllers.Add(group.Id);
                        }

                        // The list is recreated for each updated user, so the response carries
                        // only the last user that actually changed; skipped users never reach this
                        // line.
                        response.Users = new List<Domain.User>();
                        response.Users.Add(user);

                        // The per-user trace holds a description of the old and new groups and is
                        // written inside the transaction before Commit.
                        var msg = GetGroupsChangeMessage(oldGroups, newGroups);
                        SaveTraceMessage(ServiceIds.SetUsersGroup, TraceAction.Change, typeof(User), user.Id, msg, ServiceTraceTypes.Rest);
                        transaction.Commit();
                    }
                }

                // Marking runs after all transactions have committed. It uses ForDate when a new
                // revision was created and the resolved forDate otherwise.
                var dt = request.CreateNewRevision ? request.ForDate.Date : forDate;
                foreach (var groupId in needsRecalcControllers) (new GroupsControllerMarker(groupId, dt)).MarkAffectedControllers();

                // Logged only on this successful path; the early returns above skip the OUT entry.
                log.LogMessage(Message.ReceivedRequestFromClient, "OUT", string.Empty, "SetUsersGroup");
                return response;
            }
        }

        /// <summary>
        /// Adds the requested groups to the groups the user already has, without removing any.
        /// Validation, confirmation and revision handling follow the same rules as SetUsersGroup,
        /// but no log entries are written, and trace entries use the SetUsersAccessGroup service
        /// id.
        /// </summary>
        public UsersServiceResponse AddUsersGroup(UsersServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                var response = new UsersServiceResponse();

                var adminRights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.OT_MENU, AdminRight.ActionsEnum.Change, AdminRight.MenuActions.Users.ToString())
                };

                if (!checkAdminAnyRights(adminRights))
                {
                    InsufficientUserRights(ref response, AdminRight.ObjectTypeEnum.OT_MENU, AdminRight.ActionsEnum.Change, AdminRight.MenuActions.Users.ToString());
                    return response;
                }

                // Same filtering as in SetUsersGroup: zero ids are dropped, and an unknown id or a
                // false SetGroup gives UnknownGroup.
                var newGroups = request.GroupIds.Where(g => g != 0).Select(g => AccessGroupsRepository.GetAccessCollection(g)).ToList();
                if (!request.SetGroup || newGroups.Any(g => g == null))
                {
                    response.Status = CGMessage.UnknownGroup.Status;
                    response.Message = CGMessage.UnknownGroup.Message;
                    return response;
                }

                // Resolves the target date and checks the named revision exactly as SetUsersGroup
                // does, including the single-user and owner checks.
                var forDate = DateTime.Today;
                if (request.AccessRevisionId > 0)
                {
                    if (request.UserIds != null && request.UserIds.Count > 0)
                    {
                        response.Status = CGMessage.MultipleUsersSelected.Status;
                        response.Message = CGMessage.MultipleUsersSelected.Message;
                        return response;
                    }

                    var revision = AccessRevisionsRepository.Get(request.AccessRevisionId);
                    if (revision == null)
                    {
                        response.Status = CGMessage.UnknownAccessRevision.Status;
                        response.Message = CGMessage.UnknownAccessRevision.Message;
                        return response;
                    }
                    forDate = revision.RevisionDate;

                    if (request.UserId > 0)
                    {
                        if (request.UserId != revision.UserId)
                        {
                            response.Status = CGMessage.InvalidAccessRevision.Status;
                            response.Message = CGMessage.InvalidAccessRevision.Message;
                            return response;
                        }
                    }
                }

                var groupNames = "mm_none";
                if (newGroups.Count > 0)
                {
                    groupNames = string.Join(", ", newGroups.Select(g => g.Name));
                }

                // The user is looked up here before the Confirm test, but it is used only in the
                // confirmation reply. Without Confirm it is fetched again in the validation loop.
                if ((request.UserIds == null || request.UserIds.Count == 0) && request.UserId > 0)
                {
                    var selectedUser = UsersRepository.GetUser(request.UserId);
                    // The confirmation reply always uses the "add" wording and lists only the
                    // requested groups; the user's current groups are not read here.
                    if (request.Confirm)
                    {
                        if (selectedUser == null)
                        {
                            response.Status = (int)CGMessage.UnknownUser.Name;
                            response.Message = CGMessage.UnknownUser.Message;
                            return response;
                        }
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = (int)CGMessage.Confirm.Name;
                        response.Message = "confirm";
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_user"));
                        response.AddMessagePart(new MessageToTranslate(selectedUser.LastAndFirstName, true));
                        response.AddMessagePart(new MessageToTranslate("csm_in_group"));
                        response.AddMessagePart(new MessageToTranslate(groupNames));
                        return response;
                    }
                    request.UserIds = new List<int>();
                    request.UserIds.Add(request.UserId);
                }
                else
                {
                    if (request.Confirm)
                    {
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.Status = (int)CGMessage.Confirm.Name;
                        response.Message = "confirm";
                        response.AddMessagePart(new MessageToTranslate("csm_do_you_really_want_to_add_user"));
                        response.AddMessagePart(new MessageToTranslate("< All selected users >", true));
                        response.AddMessagePart(new MessageToTranslate("csm_in_group"));
                        response.AddMessagePart(new MessageToTranslate(groupNames));
                        return response;
                    }
                }

                // One batch-level trace entry with id 0, written before validation, as in
                // SetUsersGroup.
                SaveTraceMessage(ServiceIds.SetUsersAccessGroup, TraceAction.Change, typeof(User), 0, "Multi user");

                var users = new List<Fentevo.Domain.User>();
                // The same per-user checks as in SetUsersGroup. The front-desk test compares the
                // card only with the requested groups, not with the groups the user already holds.
                foreach (var userId in request.UserIds)
                {
                    var user = UsersRepository.GetUser(userId);
                    if (user == null)
                    {
                        response.Status = (int)CGMessage.UnknownUser.Name;
                        response.Message = CGMessage.UnknownUser.Message;
                        return response;
                    }

                    if ((user.CardType == UserCardType.VISIT_FINALLY || user.CardType == UserCardType.VISIT_TEMPORARY)
                    || user.CardType == UserCardType.Intercom)
                    {
                        response.Status = (int)CGMessage.GroupAndCardTypeDoNotMatch.Name;
                        response.Message = CGMessage.GroupAndCardTypeDoNotMatch.Message;
                        response.Translated = false;
                        return response;
                    }

                    if ((user.CardType == UserCardType.FrontDeskVisitor && newGroups.Any(g => g.Type != AccessCollectionType.FrontDeskVisitor))
                    || (user.CardType != UserCardType.FrontDeskVisitor && newGroups.Any(g => g.Type == AccessCollectionType.FrontDeskVisitor)))
                    {
                        response.Status = (int)CGMessage.GroupAndCardTypeDoNotMatch.Name;
                        response.Message = CGMessage.GroupAndCardTypeDoNotMatch.Message;
                        response.Translated = false;
                        return response;
                    }

                    if (!checkFrontDeskVisitorGroups(user, forDate, ref response))
                    {
                        return response;
                    }

                    if (request.CreateNewRevision)
                    {
                        var revisions = AccessRevisionsRepository.GetByUserId(user.Id);
                        if (revisions.Any(rev => rev.RevisionDate.Date == request.ForDate.Date))
                        {
                            response.Status = ResultCode.NotSaved;
                            response.Message = $"Access revision for user: { user.LastAndFirstName } on selected date already exists!";
                            response.Translated = true;
                            return response;
                        }
                    }

                    users.Add(user);
                }

                var needsRecalcControllers = new HashSet<int>();
                foreach (var user in users)
                {
                    using (user.Locker.ObjectWriteLock())
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        var currentRevision = AccessRevisionsRepository.GetCurrentByUserId(user.Id, forDate);
                        var oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, user.Card, currentRevision.RevisionDate);

                        // The merge keeps the old groups in their order and appends each requested
                        // group whose id is missing. For example, old [3,5] and new [5,7] give
                        // [3,5,7].
                        var resultGroups = oldGroups.ToList();
                        foreach (var group in newGroups)
                        {
                            var inGroup = resultGroups.Find(g => g.Id == group.Id);
                            if (inGroup == null)
                            {
                                resultGroups.Add(group);
                            }
                        }

                        // Since groups are only ever appended, equal counts mean every requested
                        // group was already held; such a user is skipped without a new revision or
                        // a trace entry.
                        if (oldGroups.Count == resultGroups.Count)
                        {
                            continue;
                        }

                        // The optional new revision is built, saved and filled from the current
                        // one exactly as in SetUsersGroup, limited to places the administrator may
                        // assign.
                        if (request.CreateNewRevision)
                        {
                            var newRevision = new AccessRevision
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
                            AccessRevisionsRepository.Save(newRevision);
                            var placeIds = ACL.FilterList(AdminRight.ObjectTypeEnum.OBJ_TYPE_PLACE, AdminRight.ActionsEnum.Assign, PlacesRepository.All()).Select(p => p.Id).Distinct().ToList();
                            AccessRevisionsRepository.Copy(currentRevision.Id, newRevision.Id, placeIds);
                            currentRevision = newRevision;
                        }

                        // The full merged list is written, not only the additions, so the stored
                        // set equals old plus new.
                        UsersRepository.Update(user, resultGroups.Select(g => g.Id).ToList(), null, null, null, currentRevision.RevisionDate, false);
                        // Marking collects every requested group, including ones the user already
                        // held, together with the user's old groups.
                        var isCurrent = AccessRevisionsRepository.IsCurrent(currentRevision);
                        if (isCurrent)
                        {
                            foreach (var group in oldGroups) needsRecalcControllers.Add(group.Id);
                            foreach (var group in newGroups) needsRecalcControllers.Add(group.Id);
                        }

                        // As above, only the last changed user is returned.
                        response.Users = new List<Domain.User>();
                        response.Users.Add(user);

                        // The trace compares the old groups with the merged result, so it reflects
                        // additions only.
                        var msg = GetGroupsChangeMessage(oldGroups, resultGroups);
                        SaveTraceMessage(ServiceIds.SetUsersAccessGroup, TraceAction.Change, typeof(User), user.Id, msg, ServiceTraceTypes.Rest);
                        transaction.Commit();
                    }
                }

                // Controllers are marked after all users are processed, at ForDate when a new
                // revision was created and at the resolved date otherwise.
                var dt = request.CreateNewRevision ? request.ForDate.Date : forDate;
                foreach (var groupId in needsRecalcControllers) (new GroupsControllerMarker(groupId, dt)).MarkAffectedControllers();

                return response;
            }
        }
    }
}
