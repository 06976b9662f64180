/*
 * Serves HTTP POST endpoints that read, create, copy, update and delete access revisions, which
 * are dated records belonging to either an access group or a user; there is also a place-based
 * read of the access groups and accesses in effect at a given time. Each endpoint takes the shared
 * LockManager lock first: an upgradable read lock for reads and a write lock for changes. It then
 * validates ids and admin rights through CheckAdminRights and calls the static repositories. Each
 * endpoint saves a trace message when it succeeds. The write endpoints end by rebuilding the
 * response through GetAccessRevisions, so callers get the owner's revision list and its current
 * groups and accesses back. When a change alters which revision is in effect,
 * GroupsControllerMarker or UsersControllerMarker objects mark the affected controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Access.Revisions
{
    /// <summary>
    /// Every action is a POST under /Access/Revisions that takes an AccessRevisionsRequest; the
    /// status in the returned response carries any failure, not an HTTP error code.
    /// </summary>
    [ApiController]
    [Route("/Access/Revisions")]
    public class AccessRevisionController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Hands the controller type and the HTTP context accessor to the base class, which the
        /// code below relies on for sessionData, userACL, log and the rights helpers.
        /// </summary>
        public AccessRevisionController(IHttpContextAccessor httpContextAccessor) : base(typeof(AccessRevisionController), httpContextAccessor) { }

        /// <summary>
        /// Returns the group's revisions along with the selected revision's user access groups and
        /// accesses; the caller needs Read rights on access groups and on the group itself.
        /// </summary>
        [HttpPost]
        [Route("GetForGroup")]
        public AccessRevisionsResponse GetAccessRevisionsForGroup(AccessRevisionsRequest request)
        {
            // An upgradable read lock lets several reads run in parallel while excluding the write
            // lock held by Create, Copy, Update and Delete.
            using (LockManager.Locker.UpgradableReadLock())
            {
                AccessRevisionsResponse response = this.CheckAdminRights(request, AdminRight.ActionsEnum.Read);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                response = this.GetForGroup(request);
                // The trace is saved whenever the rights check passed, even if GetForGroup
                // returned a missing-revision status.
                this.SaveTraceMessage(ServiceIds.GetAccessRevisionsForGroup, TraceAction.Read, typeof(AccessesCollection), request.GroupId, "Got access revisions for group");
                return response;
            }
        }

        /// <summary>
        /// Reads a user's revisions; the caller is checked differently depending on the session
        /// type.
        /// </summary>
        [HttpPost]
        [Route("GetForUser")]
        public AccessRevisionsResponse GetAccessRevisionsForUser(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AccessRevisionsResponse response;
                // An admin login goes through the full rights check on the requested user, place
                // and other ids.
                if (sessionData.SessionType == SessionTypes.Login)
                {
                    response = this.CheckAdminRights(request, AdminRight.ActionsEnum.Read);
                    if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                }
                else if (sessionData.SessionType == SessionTypes.Card)
                {
                    // A card session is pinned to its own user: whatever UserId the request
                    // carried is overwritten before the lookup and the trace.
                    request.UserId = sessionData.User.Id;
                }
                response = this.GetForUser(request);
                this.SaveTraceMessage(ServiceIds.GetAccessRevisionsForUser, TraceAction.Read, typeof(User), request.UserId, "Got access revisions for user");
                return response;
            }
        }

        /// <summary>
        /// Reads the user access groups and accesses for a place at request.RevisionDate, or at the
        /// current time; it does not return a revision list.
        /// </summary>
        [HttpPost]
        [Route("GetForPlace")]
        public AccessRevisionsResponse GetAccessRevisionsForPlace(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AccessRevisionsResponse response = this.CheckAdminRights(request, AdminRight.ActionsEnum.Read);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                response = this.GetForPlace(request);
                this.SaveTraceMessage(ServiceIds.GetAccessRevisionsForPlace, TraceAction.Read, typeof(Place), request.PlaceId, "Got access revisions for place");
                return response;
            }
        }

        /// <summary>
        /// Returns every revision stored for the user, with no current groups or accesses attached;
        /// the revision list comes from AccessRevisionsRepository.GetAllForUser rather than
        /// GetByUserId.
        /// </summary>
        [HttpPost]
        [Route("GetAllForUser")]
        public AccessRevisionsResponse GetAllAccessRevisionsForUser(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The user must exist before any rights check, because both branches below read
                // its DepartmentId.
                User user = UsersRepository.GetUserIfSet(request.UserId);
                if (user == null) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingUser, Message = $"User id {request.UserId} does not exist!", Translated = true };
                // Admin logins need Read rights on Users for the user's department; a failure is
                // reported against UserDetails.
                if (sessionData.SessionType == SessionTypes.Login)
                {
                    List<AdminRight> neededRights = new List<AdminRight>();
                    neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Users, AdminRight.ActionsEnum.Read, user.DepartmentId.ToString()));
                    if (!this.checkAdminAnyRights(neededRights)) return this.InsufficientAccessRights(AdminRight.ObjectTypeEnum.UserDetails, AdminRight.ActionsEnum.Read, request.UserId.ToString());
                }
                else
                {
                    // Other sessions may read their own revisions only when
                    // ViewOwnTimeAndAttendance is set; for anyone else they need Edit rights on
                    // Users in that user's department.
                    bool haveRights = false;
                    if (user.Id == sessionData.User.Id) haveRights = sessionData.User.ViewOwnTimeAndAttendance;
                    else haveRights = this.userACL.HasRight(AdminRight.ObjectTypeEnum.Users, AdminRight.ActionsEnum.Edit, user.DepartmentId.ToString());
                    if (!haveRights) return this.InsufficientAccessRights(AdminRight.ObjectTypeEnum.UserDetails, AdminRight.ActionsEnum.Read, request.UserId.ToString());
                }
                List<AccessRevision> accessRevisions = AccessRevisionsRepository.GetAllForUser(request.UserId);
                this.SaveTraceMessage(ServiceIds.GetAllAccessRevisionsForUser, TraceAction.Read, typeof(User), request.UserId, "Got all access revisions for user");
                return new AccessRevisionsResponse { AccessRevisions = accessRevisions };
            }
        }

        /// <summary>
        /// Creates a revision for exactly one owner, either a group or a user, and returns the
        /// owner's refreshed view centred on the new revision.
        /// </summary>
        [HttpPost]
        [Route("Create")]
        public AccessRevisionsResponse CreateAccessRevision(AccessRevisionsRequest request)
        {
            // The write lock keeps the duplicate-date check, the save and the current-revision
            // test in one step, with no other change in between.
            using (LockManager.Locker.WriteLock())
            {
                AccessRevisionsResponse response = this.CheckAdminRights(request, AdminRight.ActionsEnum.Create);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                // The feature switch is checked only after rights, so a caller without rights gets
                // the insufficient-rights status even when revisions are disabled.
                if (!CodeksConfigManager.EnableAccessRevisions) return this.DisabledRevisions();
                this.log.LogMessage(Fentevo.FentevoLib.Logger.Message.ReceiveRequestInfo, $"IN, for userid {request.UserId}, RevisionDate {request.RevisionDate}, Name {request.RevisionMessage}", "", "CreateAccessRevision");
                // Exactly one owner id must be positive: GroupId 5 with UserId 0 passes, while 0
                // and 0, or 5 and 7, are rejected.
                if (request.GroupId == 0 && request.UserId == 0 || request.GroupId > 0 && request.UserId > 0) { return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusInvalidParameters, Message = $"Invalid group id {request.GroupId} and user id {request.UserId} parameters!", Translated = true }; }
                List<AccessRevision> accessRevisions = new List<AccessRevision>();
                if (request.GroupId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByGroupId(request.GroupId));
                if (request.UserId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByUserId(request.UserId));
                // Only one revision per owner per calendar day is allowed, because the comparison
                // uses .Date and ignores the time. The conflict's id is returned so the client can
                // open the existing revision.
                if (accessRevisions.Any(r => r.RevisionDate.Date == request.RevisionDate.Date)) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusExistingRevision, Message = $"Access revision for {request.RevisionDate.Date} already exists!", CurrentAccessRevisionId = accessRevisions.FirstOrDefault(r => r.RevisionDate.Date == request.RevisionDate.Date)?.Id ?? 0, Translated = true };
                AccessRevision newAccessRevision = new AccessRevision { GroupId = request.GroupId, UserId = request.UserId, TimetableId = request.TimetableId, CalendarId = request.CalendarId, RegionId = request.RegionId, ShiftId = request.ShiftId, RevisionDate = request.RevisionDate, RevisionMessage = request.RevisionMessage };
                // Only the marker for the owner that is actually set is created; the other stays
                // null, and the ?. calls below skip it.
                GroupsControllerMarker groupsControllerMarker = newAccessRevision.GroupId > 0 ? new GroupsControllerMarker(newAccessRevision.GroupId, newAccessRevision.RevisionDate) : null;
                UsersControllerMarker usersControllerMarker = newAccessRevision.UserId > 0 ? new UsersControllerMarker(newAccessRevision.UserId, newAccessRevision.RevisionDate) : null;
                // Save assigns newAccessRevision.Id, which the trace messages and request.Id use
                // afterwards.
                AccessRevisionsRepository.Save(newAccessRevision);
                // Controllers are marked only when the new revision is the one in effect; a
                // revision dated further in the future changes nothing yet.
                bool isCurrent = AccessRevisionsRepository.IsCurrent(newAccessRevision);
                if (isCurrent)
                {
                    groupsControllerMarker?.MarkAffectedControllers();
                    usersControllerMarker?.MarkAffectedControllers();
                }
                if (newAccessRevision.GroupId > 0) this.SaveTraceMessage(ServiceIds.Create, TraceAction.Create, typeof(AccessesCollection), newAccessRevision.GroupId, $"Added access revision id {newAccessRevision.Id} for date {newAccessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                if (newAccessRevision.UserId > 0) this.SaveTraceMessage(ServiceIds.Create, TraceAction.Create, typeof(User), newAccessRevision.UserId, $"Added access revision id {newAccessRevision.Id} for date {newAccessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                // Setting request.Id makes GetForGroup or GetForUser select the new revision
                // rather than the one in effect now.
                request.Id = newAccessRevision.Id;
                return this.GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Creates a revision for a new date from the request fields, then has the repository copy
        /// the source revision's contents into it.
        /// </summary>
        [HttpPost]
        [Route("Copy")]
        public AccessRevisionsResponse CopyAccessRevision(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AccessRevisionsResponse response = this.CheckAdminRights(request, AdminRight.ActionsEnum.Create);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                if (!CodeksConfigManager.EnableAccessRevisions) return this.DisabledRevisions();
                // The same one-owner rule and per-day duplicate check as in Create apply, but this
                // conflict response does not carry the existing revision's id.
                if (request.GroupId == 0 && request.UserId == 0 || request.GroupId > 0 && request.UserId > 0) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusInvalidParameters, Message = $"Invalid group id {request.GroupId} and user id {request.UserId} parameters!", Translated = true };
                List<AccessRevision> accessRevisions = new List<AccessRevision>();
                if (request.GroupId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByGroupId(request.GroupId));
                if (request.UserId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByUserId(request.UserId));
                if (accessRevisions.Any(r => r.RevisionDate.Date == request.RevisionDate.Date)) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusExistingRevision, Message = $"Access revision for selected date already exists!", Translated = true };
                AccessRevision oldAccessRevision = AccessRevisionsRepository.Get(request.Id);
                if (oldAccessRevision == null) return this.MissingRevision(request.Id);
                // A revision can be copied only within its own owner; a source from another group
                // or user is rejected as invalid parameters.
                if (oldAccessRevision.GroupId != request.GroupId || oldAccessRevision.UserId != request.UserId) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusInvalidParameters, Message = $"Invalid group id {request.GroupId} and user id {request.UserId} parameters!", Translated = true };
                // The new revision's timetable, calendar, region, shift and message come from the
                // request, not from the source revision.
                AccessRevision accessRevision = new AccessRevision { GroupId = request.GroupId, UserId = request.UserId, TimetableId = request.TimetableId, CalendarId = request.CalendarId, RegionId = request.RegionId, ShiftId = request.ShiftId, RevisionDate = request.RevisionDate, RevisionMessage = request.RevisionMessage };
                GroupsControllerMarker groupsControllerMarker = accessRevision.GroupId > 0 ? new GroupsControllerMarker(accessRevision.GroupId, accessRevision.RevisionDate) : null;
                UsersControllerMarker usersControllerMarker = accessRevision.UserId > 0 ? new UsersControllerMarker(accessRevision.UserId, accessRevision.RevisionDate) : null;
                AccessRevisionsRepository.Save(accessRevision);
                // Copy needs the id of the target revision, so it must run after Save has assigned
                // that id.
                AccessRevisionsRepository.Copy(oldAccessRevision.Id, accessRevision.Id);
                bool isCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                if (isCurrent)
                {
                    groupsControllerMarker?.MarkAffectedControllers();
                    usersControllerMarker?.MarkAffectedControllers();
                }
                if (accessRevision.GroupId > 0) this.SaveTraceMessage(ServiceIds.Copy, TraceAction.Create, typeof(AccessesCollection), accessRevision.GroupId, $"Copied access revision id {oldAccessRevision.Id} for date {oldAccessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)} to access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                if (accessRevision.UserId > 0) this.SaveTraceMessage(ServiceIds.Copy, TraceAction.Create, typeof(User), accessRevision.UserId, $"Copied access revision id {oldAccessRevision.Id} for date {oldAccessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)} to access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                // The request is refilled from the saved revision so that GetAccessRevisions
                // dispatches on the right owner and selects the copy.
                request.Id = accessRevision.Id;
                request.GroupId = accessRevision.GroupId;
                request.UserId = accessRevision.UserId;
                request.RevisionDate = accessRevision.RevisionDate;
                request.RevisionMessage = accessRevision.RevisionMessage;
                return this.GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Changes a revision's date, owner and settings, and marks controllers when the change
        /// alters whether it is the revision in effect.
        /// </summary>
        [HttpPost]
        [Route("Update")]
        public AccessRevisionsResponse UpdateAccessRevision(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AccessRevisionsResponse response = this.CheckAdminRights(request, AdminRight.ActionsEnum.Edit);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                if (!CodeksConfigManager.EnableAccessRevisions) return this.DisabledRevisions();
                if (request.GroupId == 0 && request.UserId == 0 || request.GroupId > 0 && request.UserId > 0) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusInvalidParameters, Message = $"Invalid group id {request.GroupId} and user id {request.UserId} parameters!", Translated = true };
                List<AccessRevision> accessRevisions = new List<AccessRevision>();
                if (request.GroupId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByGroupId(request.GroupId));
                if (request.UserId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByUserId(request.UserId));
                // The duplicate-day check skips the revision being edited, so saving it again with
                // its own date is allowed.
                if (accessRevisions.Any(r => r.RevisionDate.Date == request.RevisionDate.Date && r.Id != request.Id)) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusExistingRevision, Message = $"Access revision for selected date already exists!", Translated = true };
                AccessRevision accessRevision = AccessRevisionsRepository.Get(request.Id);
                if (accessRevision == null) return this.MissingRevision(request.Id);
                // The caller was already checked against the requested owner; this second check
                // covers the stored owner, so moving a revision needs Edit rights on both owners.
                response = this.CheckAdminRights(new AccessRevisionsRequest { GroupId = accessRevision.GroupId, UserId = accessRevision.UserId }, AdminRight.ActionsEnum.Edit);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                bool isCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                // If the revision was in effect, marking starts from its old date; otherwise it
                // starts from the new date.
                DateTime changeDate = isCurrent ? accessRevision.RevisionDate : request.RevisionDate;
                GroupsControllerMarker groupsControllerMarker = accessRevision.GroupId > 0 ? new GroupsControllerMarker(accessRevision.GroupId, changeDate) : null;
                UsersControllerMarker usersControllerMarker = accessRevision.UserId > 0 ? new UsersControllerMarker(accessRevision.UserId, changeDate) : null;
                // The markers above were built from the stored owner ids and changeDate before
                // these fields are overwritten.
                accessRevision.GroupId = request.GroupId;
                accessRevision.UserId = request.UserId;
                accessRevision.RevisionDate = request.RevisionDate;
                accessRevision.RevisionMessage = request.RevisionMessage;
                accessRevision.TimetableId = request.TimetableId;
                accessRevision.CalendarId = request.CalendarId;
                accessRevision.RegionId = request.RegionId;
                accessRevision.ShiftId = request.ShiftId;
                AccessRevisionsRepository.Save(accessRevision);
                // The XOR marks controllers only when the in-effect status flips. For example, a
                // revision in effect that is moved to a future date goes from true to false and
                // triggers marking, while one that stays in effect does not.
                if (isCurrent ^ AccessRevisionsRepository.IsCurrent(accessRevision))
                {
                    groupsControllerMarker?.MarkAffectedControllers();
                    usersControllerMarker?.MarkAffectedControllers();
                }
                if (accessRevision.GroupId > 0) this.SaveTraceMessage(ServiceIds.Update, TraceAction.Update, typeof(AccessesCollection), accessRevision.GroupId, $"Updated access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                if (accessRevision.UserId > 0) this.SaveTraceMessage(ServiceIds.Update, TraceAction.Update, typeof(User), accessRevision.UserId, $"Updated access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                // request.Id still holds the edited revision's id, so the response is centred on
                // it, under the owner given in the request.
                return this.GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Deletes a revision unless it is the owner's only one, and returns the owner's view as it
        /// stands now.
        /// </summary>
        [HttpPost]
        [Route("Delete")]
        public AccessRevisionsResponse DeleteAccessRevision(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AccessRevisionsResponse response = this.CheckAdminRights(request, AdminRight.ActionsEnum.Delete);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                if (!CodeksConfigManager.EnableAccessRevisions) return this.DisabledRevisions();
                AccessRevision accessRevision = AccessRevisionsRepository.Get(request.Id);
                if (accessRevision == null) return this.MissingRevision(request.Id);
                // Rights are checked again against the stored revision's owner, whatever ids the
                // request carried.
                response = this.CheckAdminRights(new AccessRevisionsRequest { GroupId = accessRevision.GroupId, UserId = accessRevision.UserId }, AdminRight.ActionsEnum.Delete);
                if (response.Status != ServiceResponseBase.StatusSuccess) return response;
                List<AccessRevision> accessRevisions = new List<AccessRevision>();
                if (accessRevision.GroupId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByGroupId(accessRevision.GroupId));
                if (accessRevision.UserId > 0) accessRevisions.AddRange(AccessRevisionsRepository.GetByUserId(accessRevision.UserId));
                // The list still includes the revision being deleted, so a count below 2 means it
                // is the last one, and the delete is refused.
                if (accessRevisions.Count < 2) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusLastRevision, Message = $"Cannot delete last access revision id {request.Id}!", Translated = true };
                bool isCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                GroupsControllerMarker groupsControllerMarker = null;
                UsersControllerMarker usersControllerMarker = null;
                // Deleting a revision that is not in effect changes no controller, so the markers
                // stay null in that case.
                if (isCurrent)
                {
                    if (accessRevision.GroupId > 0) groupsControllerMarker = new GroupsControllerMarker(accessRevision.GroupId, accessRevision.RevisionDate);
                    if (accessRevision.UserId > 0) usersControllerMarker = new UsersControllerMarker(accessRevision.UserId, accessRevision.RevisionDate);
                }
                // The markers were created before the delete and are applied after it.
                AccessRevisionsRepository.Delete(accessRevision);
                groupsControllerMarker?.MarkAffectedControllers();
                usersControllerMarker?.MarkAffectedControllers();
                if (accessRevision.GroupId > 0) this.SaveTraceMessage(ServiceIds.Delete, TraceAction.Delete, typeof(AccessesCollection), accessRevision.GroupId, $"Deleted access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                if (accessRevision.UserId > 0) this.SaveTraceMessage(ServiceIds.Delete, TraceAction.Delete, typeof(User), accessRevision.UserId, $"Deleted access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                // Resetting Id to 0 makes the refreshed view choose the revision in effect now,
                // because the deleted id no longer exists.
                request.Id = 0;
                request.GroupId = accessRevision.GroupId;
                request.UserId = accessRevision.UserId;
                request.RevisionDate = accessRevision.RevisionDate;
                request.RevisionMessage = accessRevision.RevisionMessage;
                return this.GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Dispatches by owner in a fixed order, group first, then user, then place; a request with
        /// none of them set gets a missing-revision status.
        /// </summary>
        private AccessRevisionsResponse GetAccessRevisions(AccessRevisionsRequest request)
        {
            if (request.GroupId > 0) return this.GetForGroup(request);
            if (request.UserId > 0) return this.GetForUser(request);
            if (request.PlaceId > 0) return this.GetForPlace(request);
            return this.MissingRevision(request.Id);
        }

        /// <summary>
        /// Selects a revision, either the one given by request.Id or the one in effect now. It
        /// returns all of the group's revisions, plus the user access groups for the selected
        /// revision's period and the accesses stored under that revision.
        /// </summary>
        private AccessRevisionsResponse GetForGroup(AccessRevisionsRequest request)
        {
            List<AccessRevision> revisions = AccessRevisionsRepository.GetByGroupId(request.GroupId);
            DateTime currentAccessDate = DateTime.Now;
            AccessRevision currentRevision;
            // With Id 0 the in-effect revision is wanted. If every revision lies in the future,
            // the earliest one is taken instead, and the reference date moves to its RevisionDate.
            if (request.Id == 0)
            {
                // Find returns the first match in the order the repository listed the revisions.
                currentRevision = revisions.Find(r => r.RevisionDate <= currentAccessDate);
                if (currentRevision == null)
                {
                    currentRevision = revisions.OrderBy(r => r.RevisionDate).FirstOrDefault();
                    if (currentRevision != null) currentAccessDate = currentRevision.RevisionDate;
                }
            }
            else
            {
                currentRevision = revisions.Find(r => r.Id == request.Id);
            }
            if (currentRevision == null) return this.MissingRevision(request.Id);
            // The next revision is the earliest one dated after the selected one, with ties broken
            // by Id; the selected revision's period ends where the next one starts.
            AccessRevision nextRevision = revisions.OrderBy(r => r.RevisionDate).ThenBy(r => r.Id).FirstOrDefault(r => r.RevisionDate > currentRevision.RevisionDate);
            List<UserAccessGroup> userAccessGroups;
            // If the selected period contains the reference date, the groups are read at that
            // moment; otherwise they are read for the whole period. For a revision with no
            // successor that period is open-ended, up to DateTime.MaxValue.
            if (nextRevision == null)
            {
                if (currentRevision.RevisionDate <= currentAccessDate)
                {
                    userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentAccessDate);
                }
                else
                {
                    userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentRevision.RevisionDate, DateTime.MaxValue);
                }
            }
            else
            {
                if (currentRevision.RevisionDate <= currentAccessDate && nextRevision.RevisionDate > currentAccessDate)
                {
                    userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentAccessDate);
                }
                else
                {
                    userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentRevision.RevisionDate, nextRevision.RevisionDate);
                }
            }
            // For each Uid, the entry with the lowest Id supplies the card number. The Uid is
            // dropped when a UserCard exists for that number; otherwise all of its entries with
            // that card number are kept.
            List<UserAccessGroup> groupsToAdd = new List<UserAccessGroup>();
            foreach (IGrouping<int, UserAccessGroup> groupOfGroups in userAccessGroups.GroupBy(ug => ug.Uid))
            {
                UserAccessGroup firstUserGroup = groupOfGroups.OrderBy(g => g.Id).FirstOrDefault();
                if (firstUserGroup == null) continue;
                UserCard card = UserCardsRepository.GetFirstByCard(firstUserGroup.CardNumber);
                if (card != null) continue;
                groupsToAdd.AddRange(groupOfGroups.Where(ug => ug.CardNumber == firstUserGroup.CardNumber));
            }
            // получение прав доступа к контроллерам группы для выбранной ревизии
            List<Fentevo.Domain.Access> accesses = AccessGroupsRepository.GetAccessesByRevisionId(currentRevision.Id);
            return new AccessRevisionsResponse { CurrentAccessRevisionId = currentRevision.Id, AccessRevisions = revisions, CurrentUserAccessGroups = groupsToAdd, CurrentAccesses = accesses };
            
        }

        /// <summary>
        /// Works like GetForGroup, but takes the user access groups from the selected revision's id
        /// and works out the accesses for the user at a reference date.
        /// </summary>
        private AccessRevisionsResponse GetForUser(AccessRevisionsRequest request)
        {
            List<AccessRevision> revisions = AccessRevisionsRepository.GetByUserId(request.UserId);
            DateTime currentAccessDate = DateTime.Now;
            AccessRevision currentRevision;
            if (request.Id == 0)
            {
                currentRevision = revisions.Find(r => r.RevisionDate <= currentAccessDate);
                if (currentRevision == null)
                {
                    currentRevision = revisions.OrderBy(r => r.RevisionDate).FirstOrDefault();
                    if (currentRevision != null) currentAccessDate = currentRevision.RevisionDate;
                }
            }
            else
            {
                currentRevision = revisions.Find(r => r.Id == request.Id);
            }
            if (currentRevision == null) return this.MissingRevision(request.Id);
            // For an explicitly requested revision, accesses are evaluated now when it is the
            // revision in effect, and at its own RevisionDate otherwise.
            if (request.Id > 0)
            {
                // если запрос не по явному id ревизии, который есть сейчас в текущей надо установить дату получения прав доступа
                AccessRevision occurredRevision = revisions.Find(r => r.RevisionDate <= currentAccessDate);
                if (occurredRevision == null)
                {
                    occurredRevision = revisions.OrderBy(r => r.RevisionDate).FirstOrDefault();
                    if (occurredRevision != null) currentAccessDate = occurredRevision.RevisionDate;
                }
                // occurredRevision cannot be null here: currentRevision was found in revisions, so
                // the list is not empty and FirstOrDefault returns an element.
                if (occurredRevision.Id != currentRevision.Id) currentAccessDate = currentRevision.RevisionDate;
            }
            // Unlike GetForGroup, the first entry of each Uid is taken in list order rather than
            // by lowest Id.
            List<UserAccessGroup> userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByRevisionId(currentRevision.Id);
            List<UserAccessGroup> groupsToAdd = new List<UserAccessGroup>();
            // This holds the card number of the last Uid kept by the loop, and stays null when
            // every card number matched a UserCard; it is passed to GetAccessesForUser below.
            string cardNumber = null;
            foreach (IGrouping<int, UserAccessGroup> groupOfGroups in userAccessGroups.GroupBy(ug => ug.Uid))
            {
                UserAccessGroup firstUserGroup = groupOfGroups.FirstOrDefault();
                if (firstUserGroup == null) continue;
                UserCard card = UserCardsRepository.GetFirstByCard(firstUserGroup.CardNumber);
                if (card != null) continue;
                cardNumber = firstUserGroup.CardNumber;
                groupsToAdd.AddRange(groupOfGroups.Where(ug => ug.CardNumber == firstUserGroup.CardNumber));
            }
            // получение прав доступа к контроллерам пользователя для выбранной ревизии
            List<Fentevo.Domain.Access> accesses = AccessGroupsRepository.GetAccessesForUser(currentRevision.UserId, cardNumber, currentAccessDate, null, disabledAccesses: true);
            // Both the group and user views return the full revision list together with the
            // selected revision's id, so a client can switch between revisions.
            return new AccessRevisionsResponse { CurrentAccessRevisionId = currentRevision.Id, AccessRevisions = revisions, CurrentUserAccessGroups = groupsToAdd, CurrentAccesses = accesses };
        }

        /// <summary>
        /// Unlike the owner views, this uses no revision at all; it reads groups and accesses for
        /// the place at a single point in time.
        /// </summary>
        private AccessRevisionsResponse GetForPlace(AccessRevisionsRequest request)
        {
            DateTime currentAccessDate = DateTime.Now;
            // An unset RevisionDate equals DateTime.MinValue, so the current time is used; any
            // later value is taken as the date to query.
            if (request.RevisionDate > DateTime.MinValue) currentAccessDate = request.RevisionDate;
            List<UserAccessGroup> userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByPlaceId(request.PlaceId, currentAccessDate);
            List<Fentevo.Domain.Access> accesses = AccessGroupsRepository.GetAccesses(currentAccessDate, request.PlaceId, disabledAccesses: true);
            return new AccessRevisionsResponse { CurrentUserAccessGroups = userAccessGroups, CurrentAccesses = accesses };
        }
        
        /// <summary>
        /// Validates every non-zero id in the request in a fixed order: group, user, place,
        /// timetable, calendar, region. It returns the first failure as a response. On success it
        /// returns a new AccessRevisionsResponse, whose Status the callers compare with
        /// StatusSuccess.
        /// </summary>
        private AccessRevisionsResponse CheckAdminRights(AccessRevisionsRequest request, AdminRight.ActionsEnum action)
        {
            if (request.GroupId != 0)
            {
                AccessesCollection accessGroup = AccessGroupsRepository.Get(request.GroupId);
                if (accessGroup == null) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingGroup, Message = $"Group id {request.GroupId} does not exist!", Translated = true };
                List<AdminRight> neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Groups, action, AdminRight.MenuActions.AccessGroup.ToString()));
                if (!this.checkAdminAnyRights(neededRights)) return this.InsufficientAccessRights(AdminRight.ObjectTypeEnum.Groups, action, AdminRight.MenuActions.AccessGroup.ToString());
                // Beyond the menu right, the caller must pass CheckAccessGroupRights for the group
                // at the current time; on failure the place from the returned access is reported
                // as a missing Read right.
                if (!this.CheckAccessGroupRights(accessGroup.Id, DateTime.Now, out Fentevo.Domain.Access access)) return this.InsufficientAccessRights(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Read, access.Place.ToString());
            }
            if (request.UserId != 0)
            {
                User user = UsersRepository.GetUserIfSet(request.UserId);
                if (user == null) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingUser, Message = $"User id {request.UserId} does not exist!", Translated = true };
                List<AdminRight> neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Users, action, user.DepartmentId.ToString()));
                if (!this.checkAdminAnyRights(neededRights)) return this.InsufficientAccessRights(AdminRight.ObjectTypeEnum.UserDetails, action, request.UserId.ToString());
            }
            if (request.PlaceId != 0)
            {
                Place place = PlacesRepository.GetPlace(request.PlaceId);
                if (place == null) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingPlace, Message = $"Place id {request.PlaceId} does not exist!", Translated = true };
                List<AdminRight> neededRights = new List<AdminRight> { new AdminRight(AdminRight.ObjectTypeEnum.Place, action, request.PlaceId.ToString()) };
                if (!this.checkAdminAnyRights(neededRights)) return this.InsufficientAccessRights(AdminRight.ObjectTypeEnum.Place, action, request.PlaceId.ToString());
            }
            // Timetable, calendar and region ids are only checked for existence; ShiftId is not
            // checked here.
            if (request.TimetableId != 0)
            {
                Timetable timetable = TimetablesRepository.Get(request.TimetableId);
                if (timetable == null) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingTimetable, Message = $"Timetable id {request.TimetableId} does not exist!", Translated = true };
            }
            if (request.CalendarId != 0)
            {
                WorkObligationCalendar workObligationCalendar = WOCalendarRepository.Get(request.CalendarId);
                if (workObligationCalendar == null) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingCalendar, Message = $"Calendar id {request.CalendarId} does not exist!", Translated = true };
            }
            if (request.RegionId != 0)
            {
                Region region = RegionsRepository.Get(request.RegionId);
                if (region == null) return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingRegion, Message = $"Region id {request.RegionId} does not exist!", Translated = true };
            }
            return new AccessRevisionsResponse();
        }

        /// <summary>
        /// The error helpers below set Translated to true, as do the other error responses built in
        /// this controller.
        /// </summary>
        private AccessRevisionsResponse DisabledRevisions()
        {
            return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusDisabledRevisions, Message = $"Access revisions are disabled!", Translated = true };
        }

        /// <summary>
        /// Used both for an unknown revision id and, in GetAccessRevisions, for a request that
        /// names no owner; in the latter case the message shows request.Id.
        /// </summary>
        private AccessRevisionsResponse MissingRevision(int revisionId)
        {
            return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusMissingRevision, Message = $"Access revision id {revisionId} does not exist!", Translated = true };
        }

        /// <summary>
        /// The message names the required action, the object type and the id, which the callers
        /// pass as a department, place, menu-action or user string depending on the check.
        /// </summary>
        private AccessRevisionsResponse InsufficientAccessRights(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            return new AccessRevisionsResponse { Status = AccessRevisionsResponse.StatusInsufficientRights, Message = $"User does not have required right {action} on object {type} [{id}]", Translated = true };
        }
    }
}
