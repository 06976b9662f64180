/*
 * Web API endpoints that read, save and delete work schedules, which are per-user time intervals
 * at a schedulable place, plus the related worktimes. Each endpoint first takes a lock from
 * LockManager and runs a CheckLicenseAndRights overload, which creates the response. Save and
 * delete also hold a DB transaction, validate every item before changing anything, and call Commit
 * only at the very end, so an early return leaves without committing. After writing, they queue
 * one recalculation range per affected user and write trace entries, one for the place and one per
 * schedule. The check methods return whatever the response's message setter returns, and callers
 * stop on false.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using static Fentevo.Domain.AdminRight;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Fentevo.Rest.Services
{
    /// <summary>
    /// Routes each public method as WorkSchedule/{method name}, so the HTTP path is the method
    /// name.
    /// </summary>
    [ApiController]
    [Route("WorkSchedule/[action]")]
    public class WorkScheduleController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Passes its own type and the HTTP context accessor to the shared base controller.
        /// </summary>
        public WorkScheduleController(IHttpContextAccessor httpContextAccessor) : base(typeof(WorkScheduleController), httpContextAccessor) { }

        /// <summary>
        /// httpPost
        /// </summary>
#pragma warning disable IDE1006
        [HttpPost]
        public WorkScheduleResponse GetWorkSchedules(WorkScheduleRequest request)
#pragma warning restore IDE1006
        {
            // Reads hold only an upgradable read lock, while SaveWorkSchedules and
            // DeleteWorkSchedules take the write lock.
            using (LockManager.Locker.UpgradableReadLock())
            {
                // On failure the response already carries the error code and message set inside
                // the check.
                if (!CheckLicenseAndRights(request, ActionsEnum.View, out WorkScheduleResponse response))
                    return response;

                // Users are selected by the passages of the requested place and by the departments
                // this session may see, within the date range.
                var placeIds = PlacesRepository.GetAllPassageIds(request.PlaceId);
                var departmentIds = sessionData.GetAllowedDepartmentIds();
                response.Users = UsersRepository.GetWorkScheduleUserInfos(placeIds: placeIds, departmentIds: departmentIds, dateFrom: request.DateFrom, dateTo: request.DateTo);
                // Schedules and worktimes are fetched only for these users, so the department
                // filter also limits them.
                var userIds = response.Users.Select(w => w.Id).ToList();

                // DateTo is moved one day later to cover the whole last day; for example 1–31
                // March queries up to 1 April 00:00. Worktimes below get the range without that
                // shift.
                response.WorkSchedules = WorkScheduleRepository.GetAll(userIds, request.DateFrom, request.DateTo.AddDays(1));
                response.Worktimes = WorktimesRepository.GetForWorkSchedules(userIds, request.DateFrom, request.DateTo);

                // The read is traced against the place, not against each user.
                SaveTraceMessage(ServiceIds.GetWorkSchedules, TraceAction.Read, typeof(Place), request.PlaceId);
                return response;
            }
        }

        /// <summary>
        /// httpPost
        /// </summary>
#pragma warning disable IDE1006
        [HttpPost]
        public UserScheduleResponse GetUserSchedules(UserScheduleRequest request)
#pragma warning restore IDE1006
        {
            // Same lock pattern as GetWorkSchedules.
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The user overload only lets the session's own user read their schedules.
                if (!CheckLicenseAndRights(request, ActionsEnum.View, out UserScheduleResponse response))
                    return response;

                // Uses the same one-day extension of DateTo as GetWorkSchedules.
                var workSchedules = WorkScheduleRepository.GetAll(request.UserId, request.DateFrom, request.DateTo.AddDays(1));
                foreach (var workSchedule in workSchedules)
                {
                    // PlaceName is filled in for display. If the place no longer exists, the
                    // schedule keeps whatever PlaceName it had.
                    var place = PlacesRepository.GetPlace(workSchedule.PlaceId);
                    if (place is not null)
                        workSchedule.PlaceName = place.Name;
                }
                response.UserSchedules = workSchedules;
                // Worktimes again use the unshifted DateTo.
                response.Worktimes = WorktimesRepository.GetForUserSchedules(request.UserId, request.DateFrom, request.DateTo);

                SaveTraceMessage(ServiceIds.GetUserSchedules, TraceAction.Read, typeof(User), request.UserId);
                return response;
            }
        }

        /// <summary>
        /// httpPost
        /// </summary>
#pragma warning disable IDE1006
        [HttpPost]
        public WorkScheduleResponse SaveWorkSchedules(WorkScheduleRequest request)
#pragma warning restore IDE1006
        {
            // The write lock is taken before the transaction starts, so no reader sees half-saved
            // schedules.
            using (LockManager.Locker.WriteLock())
            using (var dbTransaction = DBManager.dbHelper.BeginTransaction())
            {
                // Uses the Change right. Rights failures return before any item is looked at.
                if (!CheckLicenseAndRights(request, ActionsEnum.Change, out WorkScheduleResponse response))
                    return response;

                // Validates every item before any Save; the check also sets each item's PlaceName
                // for the trace text.
                if (!CheckSaveWorkSchedules(request, response))
                    return response;

                // Stored versions of edited schedules are loaded before Save overwrites them and
                // are joined with the new versions. Recalculation then covers old and new times; a
                // shift moved from 08:00–16:00 to 10:00–18:00 gives 08:00–18:00.
                var recalcSchedules = request.WorkSchedules
                    .Where(ws => ws.Id != 0)
                    .Select(ws => WorkScheduleRepository.Select(ws.Id))
                    .Concat(request.WorkSchedules)
                    .ToList();

                // Items are saved in request order, after all of them passed validation.
                foreach (var workSchedule in request.WorkSchedules)
                    WorkScheduleRepository.Save(workSchedule);

                // Must run after the Select calls above have captured the old times, which the
                // ToList already forced.
                AddRecalcSchedule(recalcSchedules);

                SaveTraceMessage(ServiceIds.SaveWorkSchedules, TraceAction.Update, typeof(Place), request.PlaceId);

                // One per-user trace per schedule, with the place name and times from
                // GetTraceMessage.
                foreach (var workSchedule in request.WorkSchedules)
                {
                    var traceMessage = GetTraceMessage(workSchedule);
                    SaveTraceMessage(ServiceIds.SaveWorkSchedules, TraceAction.Update, typeof(User), workSchedule.UserId, traceMessage, ServiceTraceTypes.AccessTime, workSchedule.StartTime, workSchedule.EndTime);
                }

                // Commit comes only after saves, recalculation entries and traces, so all of them
                // are committed together.
                dbTransaction.Commit();
                // The response echoes the request's schedule list.
                response.WorkSchedules = request.WorkSchedules;
                return response;
            }
        }

        /// <summary>
        /// httpPost
        /// </summary>
#pragma warning disable IDE1006
        [HttpPost]
        public WorkScheduleResponse DeleteWorkSchedules(WorkScheduleRequest request)
#pragma warning restore IDE1006
        {
            // Same lock and transaction order as SaveWorkSchedules.
            using (LockManager.Locker.WriteLock())
            using (var dbTransaction = DBManager.dbHelper.BeginTransaction())
            {
                // Deleting needs the Delete right, checked against the place named in the request.
                if (!CheckLicenseAndRights(request, ActionsEnum.Delete, out WorkScheduleResponse response))
                    return response;

                // Checks that each stored schedule exists and belongs to the request's place.
                if (!CheckDeleteWorkSchedules(request, response))
                    return response;

                // Deletes run only after every item passed the check.
                foreach (var workSchedule in request.WorkSchedules)
                    WorkScheduleRepository.Delete(workSchedule);

                // Recalculation ranges come from the stored times, which the check copied into the
                // request's schedule objects.
                AddRecalcSchedule(request.WorkSchedules);

                // Place-level trace, followed by one trace per deleted schedule.
                SaveTraceMessage(ServiceIds.DeleteWorkSchedules, TraceAction.Delete, typeof(Place), request.PlaceId);

                foreach (var workSchedule in request.WorkSchedules)
                {
                    var traceMessage = GetTraceMessage(workSchedule);
                    SaveTraceMessage(ServiceIds.DeleteWorkSchedules, TraceAction.Delete, typeof(User), workSchedule.UserId, traceMessage, ServiceTraceTypes.AccessTime, workSchedule.StartTime, workSchedule.EndTime);
                }

                // Nothing is committed unless every delete and trace step before it ran.
                dbTransaction.Commit();
                return response;
            }
        }

        /// <summary>
        /// Groups schedules by user and queues one recalculation per user, from the earliest start
        /// to the latest end. For example, 08:00–12:00 and 14:00–18:00 for one user give a single
        /// 08:00–18:00 entry. Users that are not found are skipped. Every entry gets the same
        /// current time and that time plus five minutes.
        /// </summary>
        private void AddRecalcSchedule(List<WorkSchedule> workSchedules)
        {
            var now = DateTime.Now;
            var usersDict = workSchedules.GroupBy(ws => ws.UserId);
            foreach (var userSchedules in usersDict)
            {
                var user = UsersRepository.GetUser(userSchedules.Key);
                if (user is not null)
                    RecalcScheduleRepository.Add(user, userSchedules.Min(ws => ws.StartTime), userSchedules.Max(ws => ws.EndTime), now, now.AddMinutes(5));
            }
        }

        /// <summary>
        /// Builds "PlaceName (start - end)" with the configured long time pattern, so only the time
        /// of day appears and the date does not.
        /// </summary>
        private string GetTraceMessage(WorkSchedule workSchedule)
        {
            var formatCulture = CodeksConfigManager.defaultDateTimeFormats;
            var startTime = workSchedule.StartTime.ToString(formatCulture.LongTimePattern);
            var endTime = workSchedule.EndTime.ToString(formatCulture.LongTimePattern);
            return $"{workSchedule.PlaceName} ({startTime} - {endTime})";
        }

        /// <summary>
        /// Checks, in order: license, that the place exists and is schedulable, that it or at least
        /// one sub-place is time-attendance, and that the dates are in order. It then checks rights
        /// by session type. The first failure sets the response message and ends the check.
        /// </summary>
        private bool CheckLicenseAndRights(WorkScheduleRequest request, ActionsEnum action, out WorkScheduleResponse response)
        {
            response = new WorkScheduleResponse();
            if (!CodeksConfigManager.haveLicense(8, 11))
                return response.SetMessageInvalidLicense(-3);

            var place = PlacesRepository.GetPlace(request.PlaceId);
            if (place is null)
                return response.SetMessageObjectNotFound(-5, "Place", request.PlaceId);
            if (!place.IsWorkSchedulable)
                return response.SetMessageArgumentOutOfRange(-6, "IsWorkSchedulable", place.IsWorkSchedulable);

            // The place plus all its sub-places, kept only where time attendance is on. A place
            // without it still passes if one of its sub-places has it.
            var placeIds = PlacesRepository.FindSubPlaces(place.Id, PlaceTypes.All)
                .Prepend(place)
                .Where(p => p.isTimeAttendance)
                .Select(p => p.Id)
                .ToHashSet();
            if (placeIds.Count == 0)
                return response.SetMessageArgumentOutOfRange(-6, "isTimeAttendance", place.isTimeAttendance);
            // Equal dates are allowed; only DateFrom after DateTo is rejected.
            if (request.DateFrom > request.DateTo)
                return response.SetMessageArgumentOutOfRange(-6, "DateTo", request.DateTo);

            switch (sessionData.SessionType)
            {
                case SessionTypes.AdminSession:
                    // Admins always need View on the WorkSchedule menu.
                    if (!ACL.HasRight(ObjectTypeEnum.Menu, ActionsEnum.View, MenuActions.WorkSchedule.ToString()))
                        return response.SetMessageInsufficientRights(-4, ObjectTypeEnum.Menu.ToString(), ActionsEnum.View.ToString(), MenuActions.WorkSchedule.ToString());
                    // For Change or Delete, the matching menu right is needed too. This is skipped
                    // for View because the check above already covered it.
                    if (action != ActionsEnum.View && !ACL.HasRight(ObjectTypeEnum.Menu, action, MenuActions.WorkSchedule.ToString()))
                        return response.SetMessageInsufficientRights(-4, ObjectTypeEnum.Menu.ToString(), action.ToString(), MenuActions.WorkSchedule.ToString());
                    // Admins also need View on the place itself.
                    if (!ACL.HasRight(ObjectTypeEnum.Place, ActionsEnum.View, place.Id.ToString()))
                        return response.SetMessageInsufficientRights(-4, ObjectTypeEnum.Place.ToString(), ActionsEnum.View.ToString(), place.Id.ToString());
                    break;
                case SessionTypes.UserSession:
                    // User sessions need Change on the place as a WorkSchedulePlace for every
                    // action, reads included.
                    if (!userACL.HasRight(ObjectTypeEnum.WorkSchedulePlace, ActionsEnum.Change, place.Id.ToString()))
                        return response.SetMessageInsufficientRights(-4, ObjectTypeEnum.WorkSchedulePlace.ToString(), ActionsEnum.Change.ToString(), place.Id.ToString());
                    break;
                default:
                    // Any other session type is rejected.
                    return response.SetMessageInvalidSession(-1);
            }
            return response.SetMessageSuccess();
        }

        /// <summary>
        /// Overload for one user's own schedules. It has no place or session-type checks: only the
        /// license, the session's own user, that user's schedulable and time-attendance flags, and
        /// the date order.
        /// </summary>
        private bool CheckLicenseAndRights(UserScheduleRequest request, ActionsEnum action, out UserScheduleResponse response)
        {
            response = new UserScheduleResponse();
            if (!CodeksConfigManager.haveLicense(8, 11))
                return response.SetMessageInvalidLicense(-3);

            if (!IsSessionUser(request.UserId))
                return response.SetMessageInsufficientRights(-4, "User", action.ToString(), request.UserId.ToString());

            var user = UsersRepository.GetUser(request.UserId);
            if (user is null)
                return response.SetMessageObjectNotFound(-5, "User", request.UserId);
            if (!user.IsWorkSchedulable)
                return response.SetMessageArgumentOutOfRange(-6, "IsWorkSchedulable", user.IsWorkSchedulable);
            if (!user.IsTimeAttendance)
                return response.SetMessageArgumentOutOfRange(-6, "IsTimeAttendance", user.IsTimeAttendance);
            if (request.DateFrom > request.DateTo)
                return response.SetMessageArgumentOutOfRange(-6, "DateTo", request.DateTo);

            return response.SetMessageSuccess();
        }

        /// <summary>
        /// Stops at the first failing item, so none of the batch is saved. An empty list passes and
        /// saves nothing.
        /// </summary>
        private bool CheckSaveWorkSchedules(WorkScheduleRequest request, WorkScheduleResponse response)
        {
            if (request.WorkSchedules is null)
                return response.SetMessageObjectNotFound(-5, "WorkSchedules", null);

            foreach (var workSchedule in request.WorkSchedules)
            {
                // Id 0 marks a new schedule; an edited one may not move to another user or place.
                if (workSchedule.Id != 0)
                {
                    var storedSchedule = WorkScheduleRepository.Select(workSchedule.Id);
                    if (storedSchedule is null)
                        return response.SetMessageObjectNotFound(-5, "WorkSchedule", workSchedule.Id);
                    if (storedSchedule.UserId != workSchedule.UserId)
                        return response.SetMessageArgumentOutOfRange(-6, "UserId", workSchedule.UserId);
                    if (storedSchedule.PlaceId != workSchedule.PlaceId)
                        return response.SetMessageArgumentOutOfRange(-6, "PlaceId", workSchedule.PlaceId);
                }

                var user = UsersRepository.GetUser(workSchedule.UserId);
                if (user is null)
                    return response.SetMessageObjectNotFound(-5, "User", workSchedule.UserId);
                if (!user.IsWorkSchedulable)
                    return response.SetMessageArgumentOutOfRange(-6, "IsWorkSchedulable", user.IsWorkSchedulable);
                if (!user.IsTimeAttendance)
                    return response.SetMessageArgumentOutOfRange(-6, "IsTimeAttendance", user.IsTimeAttendance);
                // The session must have department rights over the schedule's user.
                if (!HasDepartmentRight(user))
                    return response.SetMessageInsufficientRights(-4, "User", ActionsEnum.Change.ToString(), user.Id.ToString());

                // Every item must belong to the place named in the request, which is where the
                // rights were checked.
                if (workSchedule.PlaceId != request.PlaceId)
                    return response.SetMessageArgumentOutOfRange(-6, "PlaceId", workSchedule.PlaceId);

                var place = PlacesRepository.GetPlace(workSchedule.PlaceId);
                if (place is null)
                    return response.SetMessageObjectNotFound(-5, "Place", workSchedule.PlaceId);
                if (!place.IsWorkSchedulable)
                    return response.SetMessageArgumentOutOfRange(-6, "IsWorkSchedulable", place.IsWorkSchedulable);

                var placeIds = PlacesRepository.FindSubPlaces(place.Id, PlaceTypes.All)
                    .Prepend(place)
                    .Where(p => p.isTimeAttendance)
                    .Select(p => p.Id)
                    .ToHashSet();
                if (placeIds.Count == 0)
                    return response.SetMessageArgumentOutOfRange(-6, "isTimeAttendance", place.isTimeAttendance);

                // The start must fall between the user's time-attendance start date and one year
                // from today.
                if (workSchedule.StartTime < user.TAStartDate || workSchedule.StartTime > DateTime.Today.AddYears(1))
                    return response.SetMessageArgumentOutOfRange(-6, "StartTime", workSchedule.StartTime.ToString("s"));
                // The end must be after the start and at most 24 hours later. For example, 22:00
                // to 06:00 the next day passes, and an end equal to the start fails.
                if (workSchedule.EndTime <= workSchedule.StartTime || workSchedule.EndTime > workSchedule.StartTime.AddDays(1))
                    return response.SetMessageArgumentOutOfRange(-6, "EndTime", workSchedule.EndTime.ToString("s"));

                // Month locking is checked only at the start instant, given as both bounds.
                if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, workSchedule.StartTime, workSchedule.StartTime))
                    return response.SetMessage(-6, "csm_editing_already_locked", false);

                // Any stored schedule of this user returned for the new interval counts as an
                // overlap. The schedule being edited is excluded by its Id. A new schedule has Id
                // 0, so nothing is excluded for it. An earlier schedule of the same user in the
                // batch counts as well.
                var overlappingSchedules = WorkScheduleRepository.GetAll(workSchedule.UserId, workSchedule.StartTime, workSchedule.EndTime);
                // The batch test uses strict comparisons, so back-to-back items such as
                // 08:00–12:00 and 12:00–16:00 don't collide there.
                if (overlappingSchedules.Any(ws => ws.Id != workSchedule.Id)
                    || request.WorkSchedules.TakeWhile(ws => !ReferenceEquals(ws, workSchedule)).Any(ws => ws.UserId == workSchedule.UserId && ws.StartTime < workSchedule.EndTime && ws.EndTime > workSchedule.StartTime))
                    return response.SetMessageArgumentOutOfRange(-6, "StartTime..EndTime", workSchedule.StartTime.ToString("s") + ".." + workSchedule.EndTime.ToString("s"));

                // Gets the user's time-attendance accesses in the interval and groups them by
                // place. It keeps only places in the subtree where no access in the group disables
                // access. One disabling access rules out its whole place.
                var accesses = AccessGroupsRepository.GetAccessesForUserTA(user.Id, workSchedule.StartTime, workSchedule.EndTime)
                    .GroupBy(a => a.Place)
                    .Where(g => placeIds.Contains(g.Key) && g.All(a => !a.DisableAccess))
                    .SelectMany(g => g)
                    .ToList();
                // Without a usable access in the place's subtree, the user can't be scheduled
                // there.
                if (accesses.Count == 0)
                    return response.SetMessageInsufficientRights(-4, "Place", ActionsEnum.Change.ToString(), place.Id.ToString());

                // Sets the full place name used later by GetTraceMessage.
                workSchedule.PlaceName = place.GetFullName();
            }
            return response.SetMessageSuccess();
        }

        /// <summary>
        /// Only each item's Id is trusted. User and times are replaced from storage before any
        /// check, so the delete, recalculation and traces use stored data. Items are changed even
        /// when a later check fails.
        /// </summary>
        private bool CheckDeleteWorkSchedules(WorkScheduleRequest request, WorkScheduleResponse response)
        {
            if (request.WorkSchedules is null)
                return response.SetMessageObjectNotFound(-5, "WorkSchedules", null);

            foreach (var workSchedule in request.WorkSchedules)
            {
                var storedSchedule = WorkScheduleRepository.Select(workSchedule.Id);
                if (storedSchedule is null)
                    return response.SetMessageObjectNotFound(-5, "WorkSchedule", workSchedule.Id);
                workSchedule.UserId = storedSchedule.UserId;
                workSchedule.StartTime = storedSchedule.StartTime;
                workSchedule.EndTime = storedSchedule.EndTime;

                var user = UsersRepository.GetUser(storedSchedule.UserId);
                if (user is null)
                    return response.SetMessageObjectNotFound(-5, "User", storedSchedule.UserId);
                // Unlike saving, deleting doesn't check the user's schedulable or time-attendance
                // flags.
                if (!HasDepartmentRight(user))
                    return response.SetMessageInsufficientRights(-4, "User", ActionsEnum.Change.ToString(), user.Id.ToString());

                if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, storedSchedule.StartTime, storedSchedule.StartTime))
                    return response.SetMessage(-6, "csm_editing_already_locked", false);

                // Place membership is checked last, after the request item was already
                // overwritten.
                if (storedSchedule.PlaceId != request.PlaceId)
                    return response.SetMessageArgumentOutOfRange(-6, "PlaceId", storedSchedule.PlaceId);
            }
            return response.SetMessageSuccess();
        }
    }
}
