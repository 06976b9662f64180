/*
 * Serves dated access revisions, each owned by either an access group or a user, and also a
 * place-based view of effective accesses. Every public method takes a lock from LockManager: an
 * upgradable read lock for queries and a write lock for changes. It then checks rights (through
 * CheckAdminRights or session checks), works with the repositories, writes a trace message on
 * success and builds its reply through the private GetFor* helpers. Mutations follow one order:
 * rights, feature switch, owner ids, same-day duplicate test, save, then marking affected
 * controllers when the revision is or was current. Validation failures come back as an
 * AccessRevisionsResponse with a negative Status and a message.
 */
#region using...

using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Services.Timetables;

#endregion


namespace Fentevo.Rest.Services.Access.Revisions
{
    /// <summary>
    /// Declares no fields, so each call works only from its request, the session data and the
    /// repositories it reaches.
    /// </summary>
    internal class AccessRevisionsService: ServiceBase, IAccessRevisionsService
    {
        /// <summary>
        /// CheckAdminRights validates every non-zero id in the request with View, so extra ids such
        /// as TimetableId are also checked for existence.
        /// </summary>
        public AccessRevisionsResponse GetAccessRevisionsForGroup(AccessRevisionsRequest request)
        {
            // The using block releases the lock on every return path, including the early rights
            // failure.
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = CheckAdminRights(request, AdminRight.ActionsEnum.View);

                if (response.Status != ResponseStatusCodes.SUCCESS)
                {
                    return response;
                }

                response = GetForGroup(request);

                // The trace is written after GetForGroup whatever status that call returned,
                // including its MissingRevision response.
                SaveTraceMessage(ServiceIds.AccessRevisionsService_GetForGroup,
                    TraceAction.TRACE_ACCESS_READ, typeof(AccessesCollection), request.GroupId, "Got access revisions for group");

                return response;
            }
        }

        /// <summary>
        /// Administrators go through CheckAdminRights. A User session has request.UserId replaced
        /// with its own id, so it reads only its own revisions whatever id it sent. Other session
        /// types skip both steps.
        /// </summary>
        public AccessRevisionsResponse GetAccessRevisionsForUser(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AccessRevisionsResponse response;

                if (sessionData.SessionType == SessionTypes.Administrator)
                {
                    response = CheckAdminRights(request, AdminRight.ActionsEnum.View);

                    if (response.Status != ResponseStatusCodes.SUCCESS)
                    {
                        return response;
                    }
                }
                else if (sessionData.SessionType == SessionTypes.User)
                {
                    request.UserId = sessionData.User.Id;
                }

                response = GetForUser(request);

                SaveTraceMessage(ServiceIds.AccessRevisionsService_GetForUser,
                    TraceAction.TRACE_ACCESS_READ, typeof(User), request.UserId, "Got access revisions for user");

                return response;
            }
        }

        /// <summary>
        /// The place view needs the View right on the place through CheckAdminRights; GetForPlace
        /// ignores revision ids and reads accesses at request.RevisionDate or now.
        /// </summary>
        public AccessRevisionsResponse GetAccessRevisionsForPlace(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var response = CheckAdminRights(request, AdminRight.ActionsEnum.View);

                if (response.Status != ResponseStatusCodes.SUCCESS)
                {
                    return response;
                }

                response = GetForPlace(request);

                SaveTraceMessage(ServiceIds.AccessRevisionsService_GetForPlace,
                    TraceAction.TRACE_ACCESS_READ, typeof(Place), request.PlaceId, "Got access revisions for place");

                return response;
            }
        }

        /// <summary>
        /// Returns the user's full revision list from GetAllForUser, without choosing a current
        /// revision or loading groups and accesses. It checks rights itself rather than through
        /// CheckAdminRights: user existence first (-5), then rights that depend on the session
        /// type.
        /// </summary>
        public AccessRevisionsResponse GetAllAccessRevisionsForUser(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var user = UsersRepository.GetUserIfSet(request.UserId);

                if (user == null)
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -5,
                        Message = $"User id {request.UserId} does not exist!",
                        Translated = true
                    };
                }

                if (sessionData.SessionType == SessionTypes.Administrator)
                {
                    // Administrators need View on the user's department; a denial is reported
                    // against the user id, not the department.
                    if (!checkAdminAnyRights(
                        new List<AdminRight>() { new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.View, user.DepartmentId.ToString())}))
                    {
                        return InsufficientAccessRights(AdminRight.ObjectTypeEnum.User, AdminRight.ActionsEnum.View, request.UserId.ToString());
                    }
                }
                else
                {
                    // Outside administrator sessions, reading one's own data depends on the
                    // ViewOwnTimeAndAttendance flag. Reading another user's data requires the edit
                    // right, not View, on that user's department in userACL.
                    var hasAccess = false;

                    if (user.Id == sessionData.User.Id)
                    {
                        hasAccess = sessionData.User.ViewOwnTimeAndAttendance;
                    }
                    else
                    {
                        hasAccess = userACL.HasRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.edit, user.DepartmentId.ToString());
                    }

                    if (!hasAccess)
                    {
                        return InsufficientAccessRights(AdminRight.ObjectTypeEnum.User, AdminRight.ActionsEnum.View, request.UserId.ToString());
                    }
                }

                var revisions = AccessRevisionsRepository.GetAllForUser(request.UserId);

                SaveTraceMessage(ServiceIds.AccessRevisionsService_GetAllForUser,
                    TraceAction.TRACE_ACCESS_READ, typeof(User), request.UserId, "Got all access revisions for user");

                return new AccessRevisionsResponse { AccessRevisions = revisions };
            }
        }

        /// <summary>
        /// Creates a revision for exactly one owner and returns that owner's refreshed view with
        /// the new revision selected.
        /// </summary>
        public AccessRevisionsResponse CreateAccessRevision(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = CheckAdminRights(request, AdminRight.ActionsEnum.Add);

                if (response.Status != ResponseStatusCodes.SUCCESS)
                {
                    return response;
                }

                // The feature switch is tested after the rights check, so a caller without rights
                // gets the rights or not-found status rather than -10.
                if (!CodeksConfigManager.EnableAccessRevisions)
                {
                    return DisabledRevisions();
                }

                // Exactly one owner is allowed: both ids zero or both positive gives -8. Example:
                // GroupId 3 with UserId 0 passes; GroupId 3 with UserId 7 fails.
                if ((request.GroupId == 0) && (request.UserId == 0) ||
                    (request.GroupId > 0 && request.UserId > 0))
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -8,
                        Message = $"Invalid group id {request.GroupId} and user id {request.UserId} parameters!",
                        Translated = true
                    };
                }

                // After the owner check only one of the two branches below runs, so the list holds
                // just that owner's existing revisions for the duplicate-day test.
                var revisions = new List<AccessRevision>();

                if (request.GroupId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByGroupId(request.GroupId));
                }

                if (request.UserId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByUserId(request.UserId));
                }

                // Revisions are compared by calendar day only, so one at 08:00 and a new one at
                // 17:00 on the same day collide. The clashing revision's id is returned in
                // CurrentAccessRevisionId.
                if (revisions.Any(r => r.RevisionDate.Date == request.RevisionDate.Date))
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -7,
                        Message = "Access revision for selected date already exists!",
                        Translated = true,
                        CurrentAccessRevisionId = revisions.FirstOrDefault(r => r.RevisionDate.Date == request.RevisionDate.Date)?.Id ?? 0
                    };
                }

                var accessRevision = new AccessRevision
                {
                    GroupId = request.GroupId,
                    UserId = request.UserId,
                    TimetableId = request.TimetableId,
                    CalendarId = request.CalendarId,
                    RegionId = request.RegionId,
                    ShiftId = request.ShiftId,
                    RevisionDate = request.RevisionDate,
                    RevisionMessage = request.RevisionMessage
                };

                // The markers are built before Save from the owner and revision date. They fire
                // only when IsCurrent reports the saved revision as current; otherwise no
                // controller is marked.
                var groupChangedController = accessRevision.GroupId > 0 ? new GroupsControllerMarker(accessRevision.GroupId, accessRevision.RevisionDate) : null;
                var usersControllerMarker = accessRevision.UserId > 0 ? new UsersControllerMarker(accessRevision.UserId, accessRevision.RevisionDate) : null;

                AccessRevisionsRepository.Save(accessRevision);

                // IsCurrent is asked after Save, so the new revision is already stored when it is
                // judged.
                var isCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                if (isCurrent)
                {
                    groupChangedController?.MarkAffectedControllers();
                    usersControllerMarker?.MarkAffectedControllers();
                }

                if (accessRevision.GroupId > 0)
                {
                    // Only one of the two trace blocks runs, matching the single owner. The
                    // message uses accessRevision.Id as it stands after Save and formats the date
                    // with the configured short date pattern.
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_CreateAccessRevision,
                        TraceAction.TRACE_ACCESS_CREATE, typeof(AccessesCollection), accessRevision.GroupId,
                        $"Added access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                if (accessRevision.UserId > 0)
                {
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_CreateAccessRevision,
                        TraceAction.TRACE_ACCESS_CREATE, typeof(User), accessRevision.UserId,
                        $"Added access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                // Setting request.Id makes GetAccessRevisions select the new revision; the
                // unchanged GroupId or UserId makes it dispatch to GetForGroup or GetForUser.
                request.Id = accessRevision.Id;
                return GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Creates a revision for one owner on a new day and copies area data from an existing
        /// revision named by request.Id. The new revision's fields come from the request, not from
        /// the source revision.
        /// </summary>
        public AccessRevisionsResponse CopyAccessRevision(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var response = CheckAdminRights(request, AdminRight.ActionsEnum.Add);

                if (response.Status != ResponseStatusCodes.SUCCESS)
                {
                    return response;
                }

                if (!CodeksConfigManager.EnableAccessRevisions)
                {
                    return DisabledRevisions();
                }

                if ((request.GroupId == 0) && (request.UserId == 0) ||
                    (request.GroupId > 0 && request.UserId > 0))
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -8,
                        Message = $"Invalid group id {request.GroupId} and user id {request.UserId} parameters!",
                        Translated = true
                    };
                }

                var revisions = new List<AccessRevision>();

                if (request.GroupId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByGroupId(request.GroupId));
                }

                if (request.UserId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByUserId(request.UserId));
                }

                // Uses the same day-level duplicate test as creation, but here no clashing id is
                // returned.
                if (revisions.Any(r => r.RevisionDate.Date == request.RevisionDate.Date))
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -7,
                        Message = "Access revision for selected date already exists!",
                        Translated = true
                    };
                }

                // Here request.Id names the source revision, not the new one, and the source must
                // exist.
                var sourceRevision = AccessRevisionsRepository.Get(request.Id);
                if (sourceRevision == null)
                {
                    return MissingRevision(request.Id);
                }

                // The caller needs View on the source's stored owner, which may be a different
                // group or user than the target in the request.
                var sourceResponse = CheckRevisionOwnerRights(sourceRevision, AdminRight.ActionsEnum.View);
                if (sourceResponse.Status != ResponseStatusCodes.SUCCESS)
                {
                    return sourceResponse;
                }

                var accessRevision = new AccessRevision
                {
                    GroupId = request.GroupId,
                    UserId = request.UserId,
                    TimetableId = request.TimetableId,
                    CalendarId = request.CalendarId,
                    RegionId = request.RegionId,
                    ShiftId = request.ShiftId,
                    RevisionDate = request.RevisionDate,
                    RevisionMessage = request.RevisionMessage
                };

                var groupChangedController = accessRevision.GroupId > 0 ? new GroupsControllerMarker(accessRevision.GroupId, accessRevision.RevisionDate) : null;
                var usersControllerMarker = accessRevision.UserId > 0 ? new UsersControllerMarker(accessRevision.UserId, accessRevision.RevisionDate) : null;

                // The new revision is saved before Copy so its Id exists to receive the copied
                // data.
                AccessRevisionsRepository.Save(accessRevision);

                //******* COPY AREAS ********
                var placeIds =
                    ACL.FilterList(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View,
                            PlacesRepository.All())
                        .Select(p => p.Id).Distinct().ToList();
                // Copy receives the source id, the new id and placeIds. placeIds holds the
                // distinct ids of every place the ACL filter keeps for View, and it is an empty
                // list when the caller may view no place.
                AccessRevisionsRepository.Copy(sourceRevision.Id, accessRevision.Id, placeIds);
                //**************************

                var isCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                // Marking comes after the copy, so controllers are marked only once the copied
                // data has been written.
                if (isCurrent)
                {
                    groupChangedController?.MarkAffectedControllers();
                    usersControllerMarker?.MarkAffectedControllers();
                }

                if (accessRevision.GroupId > 0)
                {
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_CopyAccessRevision,
                        TraceAction.TRACE_ACCESS_CREATE, typeof(AccessesCollection), accessRevision.GroupId,
                        $"Copied access revision id {sourceRevision.Id} for date {sourceRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)} to access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                if (accessRevision.UserId > 0)
                {
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_CopyAccessRevision,
                        TraceAction.TRACE_ACCESS_CREATE, typeof(User), accessRevision.UserId,
                        $"Copied access revision id {sourceRevision.Id} for date {sourceRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)} to access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                // The request is refreshed from the saved revision so GetAccessRevisions selects
                // the copy and dispatches by its owner.
                request.Id = accessRevision.Id;
                request.GroupId = accessRevision.GroupId;
                request.UserId = accessRevision.UserId;
                request.RevisionDate = accessRevision.RevisionDate;
                request.RevisionMessage = accessRevision.RevisionMessage;
                return GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Edits an existing revision, possibly moving it to another owner or day. Controllers are
        /// marked only when the edit changes whether the revision is current.
        /// </summary>
        public AccessRevisionsResponse UpdateAccessRevision(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                // Rights are checked here for the target owner in the request and further down for
                // the revision's stored owner, so both need edit.
                var response = CheckAdminRights(request, AdminRight.ActionsEnum.edit);

                if (response.Status != ResponseStatusCodes.SUCCESS)
                {
                    return response;
                }

                if (!CodeksConfigManager.EnableAccessRevisions)
                {
                    return DisabledRevisions();
                }

                if ((request.GroupId == 0) && (request.UserId == 0) ||
                    (request.GroupId > 0 && request.UserId > 0))
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -8,
                        Message = $"Invalid group id {request.GroupId} and user id {request.UserId} parameters!",
                        Translated = true
                    };
                }

                var revisions = new List<AccessRevision>();

                if (request.GroupId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByGroupId(request.GroupId));
                }

                if (request.UserId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByUserId(request.UserId));
                }

                // The revision being edited is excluded from the duplicate test, so keeping its
                // own day or changing only its message passes.
                if (revisions.Any(r => (r.RevisionDate.Date == request.RevisionDate.Date) && (r.Id != request.Id)))
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -7,
                        Message = "Access revision for selected date already exists!",
                        Translated = true
                    };
                }

                var accessRevision = AccessRevisionsRepository.Get(request.Id);
                if (accessRevision == null)
                {
                    return MissingRevision(request.Id);
                }

                // The stored owner is checked separately because the request may move the revision
                // away from it.
                var ownerResponse = CheckRevisionOwnerRights(accessRevision, AdminRight.ActionsEnum.edit);
                if (ownerResponse.Status != ResponseStatusCodes.SUCCESS)
                {
                    return ownerResponse;
                }

                // isCurrent and the markers come from the stored revision before any field
                // changes, so the markers point at the old owner. changedTime is the old date if
                // the revision was current, otherwise the new date. Example: a current revision
                // moved from day 10 to day 40 marks from day 10; a non-current one moved from day
                // 60 to day 5 marks from day 5.
                var isCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                var changedTime = isCurrent ? accessRevision.RevisionDate : request.RevisionDate;
                var groupChangedController = accessRevision.GroupId > 0 ? new GroupsControllerMarker(accessRevision.GroupId, changedTime) : null;
                var usersControllerMarker = accessRevision.UserId > 0 ? new UsersControllerMarker(accessRevision.UserId, changedTime) : null;

                // Every editable field, owner ids included, is overwritten from the request only
                // after all the checks above have passed.
                accessRevision.GroupId = request.GroupId;
                accessRevision.UserId = request.UserId;
                accessRevision.RevisionDate = request.RevisionDate;
                accessRevision.RevisionMessage = request.RevisionMessage;
                accessRevision.TimetableId = request.TimetableId;
                accessRevision.CalendarId = request.CalendarId;
                accessRevision.RegionId = request.RegionId;
                accessRevision.ShiftId = request.ShiftId;

                AccessRevisionsRepository.Save(accessRevision);

                var notCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                // The second IsCurrent result reflects the saved state. XOR fires the markers only
                // when current status flipped in either direction; a revision that stays current,
                // or stays non-current, marks nothing.
                if (isCurrent ^ notCurrent)
                {
                    groupChangedController?.MarkAffectedControllers();
                    usersControllerMarker?.MarkAffectedControllers();
                }

                if (accessRevision.GroupId > 0)
                {
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_UpdateAccessRevision,
                        TraceAction.TRACE_ACCESS_STATE, typeof(AccessesCollection), accessRevision.GroupId,
                        $"Updated access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                if (accessRevision.UserId > 0)
                {
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_UpdateAccessRevision,
                        TraceAction.TRACE_ACCESS_STATE, typeof(User), accessRevision.UserId,
                        $"Updated access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                return GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Removes one revision unless it is its owner's last, then returns the owner's view with
        /// the current revision chosen again.
        /// </summary>
        public AccessRevisionsResponse DeleteAccessRevision(AccessRevisionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                // This first check sees whatever ids the request carries; the check below uses the
                // stored revision's owner with the delete right.
                var response = CheckAdminRights(request, AdminRight.ActionsEnum.delete);

                if (response.Status != ResponseStatusCodes.SUCCESS)
                {
                    return response;
                }

                if (!CodeksConfigManager.EnableAccessRevisions)
                {
                    return DisabledRevisions();
                }

                var accessRevision = AccessRevisionsRepository.Get(request.Id);
                if (accessRevision == null)
                {
                    return MissingRevision(request.Id);
                }

                var ownerResponse = CheckRevisionOwnerRights(accessRevision, AdminRight.ActionsEnum.delete);
                if (ownerResponse.Status != ResponseStatusCodes.SUCCESS)
                {
                    return ownerResponse;
                }

                // The stored owner's revisions are counted here. Fewer than two means this is the
                // last one, so it is kept and -6 is returned.
                var revisions = new List<AccessRevision>();
                if (accessRevision.GroupId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByGroupId(accessRevision.GroupId));
                }
                if (accessRevision.UserId > 0)
                {
                    revisions.AddRange(AccessRevisionsRepository.GetByUserId(accessRevision.UserId));
                }

                if (revisions.Count < 2) //there must be at least 2 revisions to delete one
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -6,
                        Message = $"Cannot delete last access revision id {request.Id}!",
                        Translated = true
                    };
                }

                // Markers are created only for a current revision, and before Delete, while its
                // owner and date are still at hand. Deleting a non-current revision marks nothing.
                var isCurrent = AccessRevisionsRepository.IsCurrent(accessRevision);
                GroupsControllerMarker groupChangedController = null;
                UsersControllerMarker usersControllerMarker = null;
                if (isCurrent)
                {
                    if (accessRevision.GroupId > 0) groupChangedController = new GroupsControllerMarker(accessRevision.GroupId, accessRevision.RevisionDate);
                    if (accessRevision.UserId > 0) usersControllerMarker = new UsersControllerMarker(accessRevision.UserId, accessRevision.RevisionDate);
                }

                AccessRevisionsRepository.Delete(accessRevision);

                groupChangedController?.MarkAffectedControllers();
                usersControllerMarker?.MarkAffectedControllers();

                if (accessRevision.GroupId > 0)
                {
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_DeleteAccessRevision,
                        TraceAction.TRACE_ACCESS_DELETE, typeof(AccessesCollection), accessRevision.GroupId,
                        $"Deleted access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                if (accessRevision.UserId > 0)
                {
                    SaveTraceMessage(ServiceIds.AccessRevisionsService_DeleteAccessRevision,
                        TraceAction.TRACE_ACCESS_DELETE, typeof(User), accessRevision.UserId,
                        $"Deleted access revision id {accessRevision.Id} for date {accessRevision.RevisionDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}");
                }

                // Id 0 makes GetForGroup or GetForUser pick the revision current now instead of
                // looking for the deleted id.
                request.Id = 0;
                request.GroupId = accessRevision.GroupId;
                request.UserId = accessRevision.UserId;
                request.RevisionDate = accessRevision.RevisionDate;
                request.RevisionMessage = accessRevision.RevisionMessage;
                return GetAccessRevisions(request);
            }
        }

        /// <summary>
        /// Dispatches on the first positive id in the order group, user, place; with none set it
        /// returns MissingRevision for request.Id. Example: GroupId 0, UserId 7 and PlaceId 2 go to
        /// GetForUser.
        /// </summary>
        private AccessRevisionsResponse GetAccessRevisions(AccessRevisionsRequest request)
        {
            if (request.GroupId > 0)
            {
                return GetForGroup(request);
            }
            else if (request.UserId > 0)
            {
                return GetForUser(request);
            }
            else if (request.PlaceId > 0)
            {
                return GetForPlace(request);
            }
            else return MissingRevision(request.Id);
        }

        /// <summary>
        /// Builds the group view. It picks the revision to show, fetches user access groups for the
        /// period that revision covers, keeps those whose card has no user card and loads that
        /// revision's accesses.
        /// </summary>
        private AccessRevisionsResponse GetForGroup(AccessRevisionsRequest request)
        {
            var accessRevisions = AccessRevisionsRepository.GetByGroupId(request.GroupId);

            // currentTime starts at now and is the instant used by the group queries below.
            var currentTime = System.DateTime.Now;
            AccessRevision currentRevision;
            // With no id, Find takes the first revision, in the order the repository returned,
            // whose date is not after now. If every revision is in the future, the earliest is
            // used and currentTime moves to its date.
            if (request.Id == 0)
            {
                currentRevision = accessRevisions.Find(r => r.RevisionDate <= currentTime);
                if (currentRevision == null)
                {
                    currentRevision = accessRevisions.OrderBy(r => r.RevisionDate).FirstOrDefault();
                    if (currentRevision != null)
                    {
                        currentTime = currentRevision.RevisionDate;
                    }
                }
            }
            else
            {
                // An explicit id must be in this group's list, else MissingRevision (-3) is
                // returned.
                currentRevision = accessRevisions.Find(r => r.Id == request.Id);
            }

            if (currentRevision == null)
            {
                return MissingRevision(request.Id);
            }

            // The next revision is the earliest one dated after the selected one, with ties broken
            // by Id; it bounds the selected revision's period.
            var nextRevision = accessRevisions.OrderBy(r => r.RevisionDate).ThenBy(r => r.Id).FirstOrDefault(r => r.RevisionDate > currentRevision.RevisionDate);

            // If the selected revision covers currentTime, groups are read at that instant;
            // otherwise they are read over the revision's own range. Example: revisions on days 10
            // and 40 with now at day 20. Selecting day 10 reads at day 20; selecting day 40 reads
            // from day 40 to MaxValue.
            List<UserAccessGroup> currentUserAccessGroups;
            if (nextRevision == null)
            {
                if (currentRevision.RevisionDate <= currentTime)
                {
                    currentUserAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentTime);
                }
                else
                {
                    currentUserAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentRevision.RevisionDate, System.DateTime.MaxValue);
                }
            }
            else 
            {
                if (currentRevision.RevisionDate <= currentTime && nextRevision.RevisionDate > currentTime)
                {
                    currentUserAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentTime);
                }
                else
                {
                    currentUserAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByGroupId(currentRevision.GroupId, currentRevision.RevisionDate, nextRevision.RevisionDate);
                }
            }

            var descendantsUserAccessGroups = new List<UserAccessGroup>();
            // Entries are grouped by Uid, and the card number of the lowest-Id entry decides each
            // group. If a user card exists for that number, the whole Uid group is skipped;
            // otherwise every entry of that Uid with the same card number is kept.
            foreach (var allGroupsOnCard in currentUserAccessGroups.GroupBy(ug => ug.Uid))
            {
                var firstUserGroup = allGroupsOnCard.OrderBy(g => g.Id).FirstOrDefault();
                if (firstUserGroup == null)
                {
                    continue;
                }
                var userCard = UserCardsRepository.GetFirstByCard(firstUserGroup.CardNumber);
                if (userCard != null)
                {
                    continue;
                }
                descendantsUserAccessGroups.AddRange(allGroupsOnCard.Where(ug => ug.CardNumber == firstUserGroup.CardNumber));
            }

            // Accesses are read by revision id, independent of the time window used for the
            // groups.
            var currentAccesses = AccessGroupsRepository.GetAccessesByRevisionId(currentRevision.Id);

            return new AccessRevisionsResponse
            {
                CurrentAccessRevisionId = currentRevision.Id,
                AccessRevisions = accessRevisions,
                CurrentUserAccessGroups = descendantsUserAccessGroups,
                CurrentAccesses = currentAccesses
            };
        }

        /// <summary>
        /// Builds the user view like GetForGroup. Here, groups come from the selected revision's
        /// id, and accesses are computed for the user at currentTime, which is adjusted to the
        /// selected revision.
        /// </summary>
        private AccessRevisionsResponse GetForUser(AccessRevisionsRequest request)
        {
            var accessRevisions = AccessRevisionsRepository.GetByUserId(request.UserId);

            var currentTime = System.DateTime.Now;
            AccessRevision currentRevision;
            if (request.Id == 0)
            {
                // The same rule as GetForGroup picks the revision when no id is given: first past
                // one in repository order, else the earliest, with currentTime moved to it.
                currentRevision = accessRevisions.Find(r => r.RevisionDate <= currentTime);
                if (currentRevision == null)
                {
                    currentRevision = accessRevisions.OrderBy(r => r.RevisionDate).FirstOrDefault();
                    if (currentRevision != null)
                    {
                        currentTime = currentRevision.RevisionDate;
                    }
                }
            }
            else
            {
                currentRevision = accessRevisions.Find(r => r.Id == request.Id);
            }

            if (currentRevision == null)
            {
                return MissingRevision(request.Id);
            }

            // For an explicit id, the revision that would be picked for now is found again. If it
            // differs from the selected one, currentTime moves to the selected revision's date.
            // Example: now day 20, revisions on days 10 and 40. Asking for day 40 sets currentTime
            // to day 40; asking for day 10 keeps day 20 when Find returns the day 10 revision.
            if (request.Id > 0)
            {
                var actualRevision = accessRevisions.Find(r => r.RevisionDate <= currentTime);
                if (actualRevision == null)
                {
                    actualRevision = accessRevisions.OrderBy(r => r.RevisionDate).FirstOrDefault();
                    if (actualRevision != null)
                    {
                        currentTime = actualRevision.RevisionDate;
                    }
                }

                if (actualRevision.Id != currentRevision.Id)
                {
                    currentTime = currentRevision.RevisionDate;
                }
            }

            // Groups are read by revision id, with no time window.
            var currentUserAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByRevisionId(currentRevision.Id);

            var notConnectableUserAccessGroups = new List<UserAccessGroup>();
            var cardNumber = (string)null;
            // This is the same card filter as GetForGroup, except that the first entry is taken in
            // list order rather than by lowest Id.
            foreach (var allGroupsOnCard in currentUserAccessGroups.GroupBy(ug => ug.Uid))
            {
                var firstUserGroup = allGroupsOnCard.FirstOrDefault();
                if (firstUserGroup == null)
                {
                    continue;
                }
                var userCard = UserCardsRepository.GetFirstByCard(firstUserGroup.CardNumber);
                if (userCard != null)
                {
                    continue;
                }
                // cardNumber ends as the card of the last Uid group kept and stays null when every
                // card has a user card. That value is what GetAccessesForUser receives.
                cardNumber = firstUserGroup.CardNumber;
                notConnectableUserAccessGroups.AddRange(allGroupsOnCard.Where(ug => ug.CardNumber == firstUserGroup.CardNumber));
            }

            var currentAccesses = AccessGroupsRepository.GetAccessesForUser(currentRevision.UserId, cardNumber, currentTime, null, true);

            return new AccessRevisionsResponse
            {
                CurrentAccessRevisionId = currentRevision.Id,
                AccessRevisions = accessRevisions,
                CurrentUserAccessGroups = notConnectableUserAccessGroups,
                CurrentAccesses = currentAccesses
            };
        }

        /// <summary>
        /// Gives the place view with no revision selection: user access groups and accesses for the
        /// place at one instant. RevisionDate is used only when above MinValue, which an unset
        /// DateTime equals; otherwise the instant is now. Revision list and current id stay unset.
        /// </summary>
        private AccessRevisionsResponse GetForPlace(AccessRevisionsRequest request)
        {
            var accessDate = System.DateTime.Now;
            if (request.RevisionDate > System.DateTime.MinValue)
            {
                accessDate = request.RevisionDate;
            }

            var currentUserAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByPlaceId(request.PlaceId, accessDate);

            var currentAccesses = AccessGroupsRepository.GetAccesses(accessDate, request.PlaceId, true);

            return new AccessRevisionsResponse
            {
                CurrentUserAccessGroups = currentUserAccessGroups,
                CurrentAccesses = currentAccesses
            };
        }

        /// <summary>
        /// Validates each non-zero id in the fixed order group, user, place, timetable, calendar,
        /// region, returning on the first failure. A request with a bad group and a bad user
        /// therefore reports only the group (-4). Group, user and place need existence plus a right
        /// for action; timetable, calendar and region are checked only for existence.
        /// </summary>
        private AccessRevisionsResponse CheckAdminRights(AccessRevisionsRequest request, AdminRight.ActionsEnum action)
        {
            if (request.GroupId != 0)
            {
                var group = AccessGroupsRepository.Get(request.GroupId);
                if (group == null)
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -4,
                        Message = $"Group id {request.GroupId} does not exist!",
                        Translated = true
                    };
                }

                // Group permission is the menu right for access groups with this action, not a
                // right on the particular group id.
                if (!checkAdminAnyRights(
                    new List<AdminRight> {new AdminRight(AdminRight.ObjectTypeEnum.Menu, action, AdminRight.MenuActions.allowedAccessGroupsMenu.ToString())}))
                {
                    return InsufficientAccessRights(AdminRight.ObjectTypeEnum.Menu, action, AdminRight.MenuActions.allowedAccessGroupsMenu.ToString());
                }
            }

            if (request.UserId != 0)
            {
                var user = UsersRepository.GetUserIfSet(request.UserId);
                if (user == null)
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -5,
                        Message = $"User id {request.UserId} does not exist!",
                        Translated = true
                    };
                }
                // A user is checked through its department's right, but a denial is reported
                // against the user id.
                if (!checkAdminAnyRights(
                    new List<AdminRight>() { new AdminRight(AdminRight.ObjectTypeEnum.Department, action, user.DepartmentId.ToString()) }))
                {
                    return InsufficientAccessRights(AdminRight.ObjectTypeEnum.User, action, request.UserId.ToString());
                }
            }

            if (request.PlaceId != 0)
            {
                var place = PlacesRepository.GetPlace(request.PlaceId);
                if (place == null)
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -9,
                        Message = $"Place id {request.PlaceId} does not exist!",
                        Translated = true
                    };
                }

                if (!checkAdminAnyRights(
                    new List<AdminRight>() {new AdminRight(AdminRight.ObjectTypeEnum.Place, action, request.PlaceId.ToString())}))
                {
                    return InsufficientAccessRights(AdminRight.ObjectTypeEnum.Place, action, request.PlaceId.ToString());
                }
            }

            if (request.TimetableId != 0)
            {
                var timetable = TimetablesRepository.Get(request.TimetableId);
                if (timetable == null)
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -11,
                        Message = $"Timetable id {request.TimetableId} does not exist!",
                        Translated = true
                    };
                }
            }

            if (request.CalendarId != 0)
            {
                var calendar = WOCalendarRepository.Get(request.CalendarId);
                if (calendar == null)
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -12,
                        Message = $"Calendar id {request.CalendarId} does not exist!",
                        Translated = true
                    };
                }
            }

            if (request.RegionId != 0)
            {
                var region = RegionsRepository.Get(request.RegionId);
                if (region == null)
                {
                    return new AccessRevisionsResponse
                    {
                        Status = -13,
                        Message = $"Region id {request.RegionId} does not exist!",
                        Translated = true
                    };
                }
            }

            // In the pass case a new response keeps its default fields; callers go on only when
            // its Status equals ResponseStatusCodes.SUCCESS.
            return new AccessRevisionsResponse();
        }

        /// <summary>
        /// Checks rights against the owner stored on an existing revision rather than the ids in
        /// the caller's request. Only GroupId and UserId are copied, so the place, timetable,
        /// calendar and region checks never run here.
        /// </summary>
        private AccessRevisionsResponse CheckRevisionOwnerRights(AccessRevision revision, AdminRight.ActionsEnum action)
        {
            return CheckAdminRights(new AccessRevisionsRequest { GroupId = revision.GroupId, UserId = revision.UserId }, action);
        }

        /// <summary>
        /// Failure statuses in this class are -2 for rights, -3 for a missing revision, -4, -5, -9
        /// and -11 to -13 for missing referenced objects, -6 for the last revision, -7 for a
        /// same-day duplicate, -8 for bad owner ids and -10 for disabled revisions.
        /// </summary>
        private AccessRevisionsResponse DisabledRevisions()
        {
            return new AccessRevisionsResponse
            {
                Status = -10,
                Message = "Access revisions are disabled!",
                Translated = true
            };
        }

        private AccessRevisionsResponse MissingRevision(int revisionId)
        {
            return new AccessRevisionsResponse
            {
                Status = -3,
                Message = $"Access revision id {revisionId} does not exist!",
                Translated = true
            };
        }

        /// <summary>
        /// The message embeds the action, object type and id. Example: action View, type User and
        /// id "7" give "User does not have required right View on object User [7]".
        /// </summary>
        private AccessRevisionsResponse InsufficientAccessRights(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            return new AccessRevisionsResponse
            {
                Status = -2,
                Message = $"User does not have required right {action} on object {type} [{id}]",
                Translated = true
            };
        }
    }
}
