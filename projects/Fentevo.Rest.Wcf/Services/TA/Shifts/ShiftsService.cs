/*
 * Handles shift management for an admin session: reading and saving shifts, their per-day
 * schedules, and the users assigned to each schedule, plus queuing notifications about planned
 * shift work. Every public method first runs CheckLicenseAndSession with the action it performs,
 * then works inside a lock from LockManager.Locker. Reads take an upgradable read lock with no
 * transaction. Changes take a write lock, open a connection and a transaction, validate the
 * referenced records, write through the repositories, log a trace with SaveTraceMessage and commit
 * last, so an early validation return skips the commit. Schedule saves share
 * InternalSaveShiftSchedule, and SendNotifications hands its work to a background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.Shifts
{
    /// <summary>
    /// Status codes set in this class: -1 no license, -2 not an admin session, -11 missing right,
    /// -3 bad date range, -4 unknown shift, -5 unknown schedule, -6 unknown schedule user, -7
    /// unknown timetable, -8 unknown interval, -9 unknown user, -10 unknown user list, -12 wrong
    /// shift type for a per-user shift, -13 schedule already exists for that day. Keep new codes
    /// distinct from these.
    /// </summary>
    public class ShiftsService : ServiceBase
    {
        #region Shifts

        public ShiftsResponse GetShifts()
        {
            ShiftsResponse response = new ShiftsResponse();

            // Only the View right is needed, and the whole shift list from the repository is
            // returned with no filtering here.
            if (!CheckLicenseAndSession(ref response, ActionsEnum.View))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            {
                response.Shifts = ShiftsRepository.GetShifts();

                SaveTraceMessage(ServiceIds.TaShiftsViewShifts, TraceAction.View, typeof(Shift));
            }

            return response;
        }

        public ShiftsResponse SaveShift(Shift shift)
        {
            ShiftsResponse response = new ShiftsResponse();

            // Id decides both the right checked and the trace action: 0 means a new shift (Add),
            // any other value an edit of an existing one (Edit).
            ActionsEnum action = ActionsEnum.Add;
            TraceAction traceAction = TraceAction.Add;
            if (shift.Id != 0)
            {
                action = ActionsEnum.Edit;
                traceAction = TraceAction.Edit;
            }

            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                //  edit shift
                if (shift.Id != 0)
                {
                    // Edits must target an existing row; new shifts skip this check.
                    if (!ShiftsRepository.ShiftExistsById(shift.Id))
                    {
                        response.Status = -4;
                        response.Message = "Unknown shift";
                        return response;
                    }
                }

                //  set def schedule for user
                if (shift.ForUserId > 0)
                {
                    // A shift with ForUserId above 0 must have ShiftType 0. The existence check
                    // runs first, so an unknown Id on such a shift reports -4, not -12.
                    if (shift.ShiftType != 0)
                    {
                        response.Status = -12;
                        response.Message = "Only shifts of type Shift can be set for individual users";
                        return response;
                    }
                }

                // Runs only after both checks pass. The trace below reads shift.Id after this
                // call, so for a new shift it logs whatever Id the repository leaves on the
                // object.
                ShiftsRepository.SaveShift(shift);

                SaveTraceMessage(ServiceIds.TaShiftsAddEditShift, traceAction, typeof(Shift), shift.Id);

                transaction.Commit();

                // The saved object itself is echoed back in the response.
                response.Shifts.Add(shift);
            }

            return response;
        }

        public ShiftsResponse DeleteShift(int shiftId)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Delete;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                // The full shift is loaded rather than only checked for existence, because
                // DeleteShift takes the object and the response returns it.
                Shift shift = ShiftsRepository.GetShift(shiftId);

                if (shift == null)
                {
                    response.Status = -4;
                    response.Message = "Unknown shift";
                    return response;
                }

                ShiftsRepository.DeleteShift(shift);

                SaveTraceMessage(ServiceIds.TaShiftsDeleteShift, TraceAction.Delete, typeof(Shift), shift.Id);

                transaction.Commit();

                // The deleted shift is returned so the client can tell which row went away.
                response.Shifts.Add(shift);

                return response;
            }
        }

        #endregion Shifts

        #region Schedules

        public ShiftsResponse GetShiftSchedules(int shiftId, DateTime dateFrom, DateTime dateTo)
        {
            ShiftsResponse response = new ShiftsResponse();

            if (!CheckLicenseAndSession(ref response, ActionsEnum.View))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            {
                Shift shift = ShiftsRepository.GetShift(shiftId);
                if (shift == null)
                {
                    response.Status = -4;
                    response.Message = "Unknown shift";
                    return response;
                }

                // TimeSpan.Days counts whole days only. From the 1st of a 31-day month to the 1st
                // of the next gives 31 and passes; one day later gives 32 and fails with -3. A
                // span under one day, in either direction, counts as 0. The shift check above runs
                // first, so an unknown shift reports -4 even with a bad range.
                int dateRange = (dateTo - dateFrom).Days;
                if (dateRange < 0 || dateRange > 31)
                {
                    response.Status = -3;
                    response.Message = "Invalid date range";
                    return response;
                }


                // Schedules and per-day user counts are read for the same range so the client gets
                // both in one response.
                response.ShiftSchedules = ShiftsRepository.GetShiftSchedules(shiftId, dateFrom, dateTo, true);
                response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftId, dateFrom, dateTo);

                SaveTraceMessage(ServiceIds.TaShiftsViewSchedules, TraceAction.View, typeof(Shift), shiftId);
            }

            return response;
        }

        public ShiftsResponse SaveShiftSchedule(ShiftSchedule shiftSchedule)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Edit;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                Timetable timetable;
                // On failure the helper has already set Status and ClientMessage; returning here
                // skips the commit.
                if (!InternalSaveShiftSchedule(response, shiftSchedule, out timetable))
                    return response;

                // Replaces the list the helper appended to with a fresh read of that single day,
                // so the response carries the stored row as the repository returns it rather than
                // the submitted object.
                response.ShiftSchedules = ShiftsRepository.GetShiftSchedules(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay, true);

                // Trace text is the translated "takit_day" label and the day in the short date
                // pattern, plus the timetable's string form when one was set.
                string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");
                if (timetable != null)
                    traceMsg += ", " + timetable;

                SaveTraceMessage(ServiceIds.TaShiftsSaveSchedule, TraceAction.Edit, typeof(Shift), shiftSchedule.ShiftId, traceMsg, ServiceTraceTypes.None, shiftSchedule.ScheduleDay);

                transaction.Commit();

                return response;
            }

        }

        public ShiftsResponse SaveShiftSchedules(List<ShiftSchedule> shiftSchedules)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Edit;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                // Each item is validated and saved in turn inside one transaction. An empty list
                // writes nothing and still returns the success status set by
                // CheckLicenseAndSession.
                foreach (ShiftSchedule ss in shiftSchedules)
                {
                    // When a schedule already exists for the same shift and day, its Id is copied
                    // onto the incoming item. The helper then treats the item as an update instead
                    // of rejecting it with -13, so this bulk save overwrites existing days.
                    ShiftSchedule ssOld = ShiftsRepository.GetShiftSchedules(ss.ShiftId, ss.ScheduleDay, ss.ScheduleDay).FirstOrDefault();
                    if (ssOld != null)
                        ss.Id = ssOld.Id;

                    Timetable timetable;
                    if (!InternalSaveShiftSchedule(response, ss, out timetable))
                    {
                        // One bad item rolls back the whole batch, including items saved earlier
                        // in this loop. Those earlier items still remain in
                        // response.ShiftSchedules, because the helper appended them before the
                        // failure.
                        transaction.Rollback();
                        return response;
                    }

                    string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + ss.ScheduleDay.ToString("d");
                    if (timetable != null)
                        traceMsg += ", " + timetable;

                    // One trace entry is written per saved day, under the bulk-save service id.
                    SaveTraceMessage(ServiceIds.TaShiftsMassSaveSchedules, TraceAction.Edit, typeof(Shift), ss.ShiftId, traceMsg, ServiceTraceTypes.None, ss.ScheduleDay);
                }

                transaction.Commit();
            }

            return response;
        }

        /// <summary>
        /// Validates and stores one schedule for the callers above. It reports failures through
        /// ClientMessage and Status and returns false without writing. On success it appends the
        /// schedule to response.ShiftSchedules and hands back the timetable, or null when none is
        /// set, for the caller's trace text. It neither commits nor opens a transaction; the caller
        /// owns both.
        /// </summary>
        private bool InternalSaveShiftSchedule(ShiftsResponse response, ShiftSchedule shiftSchedule, out Timetable timetable)
        {
            timetable = null;

            // ClientMessage is created only when absent, so repeated calls from the bulk loop add
            // to one list.
            if (response.ClientMessage == null)
                response.ClientMessage = new List<MessageToTranslate>();

            // Id 0 is an insert, and at most one schedule may exist per shift and day. A second
            // insert for the same day fails with -13.
            if (shiftSchedule.Id == 0)
            {
                List<ShiftSchedule> shiftSchedules = ShiftsRepository.GetShiftSchedules(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);
                if (shiftSchedules.Count > 0)
                {
                    response.ClientMessage.Add(new MessageToTranslate("Shift schedule for selected date already exists!", true));

                    response.Status = -13;
                    return false;
                }
            }
            else
            {
                // A nonzero Id must point to a stored schedule, otherwise -5.
                if (!ShiftsRepository.ShiftScheduleExistsById(shiftSchedule.Id))
                {
                    response.ClientMessage.Add(new MessageToTranslate("Unknown shift schedule", true));
                    response.Status = -5;
                    return false;
                }
            }

            // The owning shift is checked after the schedule Id, so a request with both a bad Id
            // and a bad ShiftId reports the schedule error.
            Shift shift = ShiftsRepository.GetShift(shiftSchedule.ShiftId);
            if (shift == null)
            {
                response.ClientMessage.Add(new MessageToTranslate("Unknown shift", true));
                response.Status = -4;
                return false;
            }

            // TimetableId 0 means no timetable. The lookup is skipped, timetable stays null, and
            // the trace text leaves it out.
            if (shiftSchedule.TimetableId != 0)
            {
                timetable = TimetablesRepository.Get(shiftSchedule.TimetableId);
                if (timetable == null)
                {
                    response.ClientMessage.Add(new MessageToTranslate("Unknown timetable", true));
                    response.Status = -7;
                    return false;
                }
            }

            // Reached only after every check has passed, so a rejected schedule is never written.
            ShiftsRepository.SaveShiftSchedule(shiftSchedule);

            response.ShiftSchedules.Add(shiftSchedule);

            return true;
        }

        public ShiftsResponse CopyShiftSchedule(int shiftScheduleId, DateTime dateFrom, DateTime dateTo)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Edit;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                // The source schedule must exist. Its ShiftId decides which shift's target range
                // is reloaded below.
                ShiftSchedule shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
                if (shiftSchedule == null)
                {
                    response.Status = -5;
                    response.Message = "Unknown shift schedule";
                    return response;
                }

                // Copying is left entirely to the repository, with the source Id and the target
                // range passed as given. Unlike GetShiftSchedules, this method applies no 31-day
                // limit.
                ShiftsRepository.CopyShiftSchedule(shiftSchedule.Id, dateFrom, dateTo);

                // The response reflects the target range after the copy, not the source day.
                response.ShiftSchedules = ShiftsRepository.GetShiftSchedules(shiftSchedule.ShiftId, dateFrom, dateTo, true);
                response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, dateFrom, dateTo);

                // The trace text names the source day, while the dates passed to SaveTraceMessage
                // are the target range.
                string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");

                SaveTraceMessage(ServiceIds.TaShiftsCopySchedule, TraceAction.Edit, typeof(Shift), shiftSchedule.ShiftId, traceMsg, ServiceTraceTypes.None, dateFrom, dateTo);

                transaction.Commit();

                return response;
            }
        }

        public ShiftsResponse ClearShiftSchedule(int shiftScheduleId)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Edit;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                ShiftSchedule shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
                if (shiftSchedule == null)
                {
                    response.Status = -5;
                    response.Message = "Unknown shift schedule";
                    return response;
                }

                // Clearing keeps the schedule row but resets its timetable and work obligation to
                // 0.
                shiftSchedule.TimetableId = 0;
                shiftSchedule.WorkObligation = 0;

                ShiftsRepository.SaveShiftSchedule(shiftSchedule);

                // Users are removed after the row is saved, both inside the same transaction.
                ShiftsRepository.RemoveAllUsersFromShiftSchedule(shiftScheduleId);

                response.ShiftSchedules.Add(shiftSchedule);
                // Built locally instead of re-read, because every user was just removed. The entry
                // is a count of 0 and the day in the sortable "s" format, yyyy-MM-ddTHH:mm:ss.
                response.ShiftScheduleUserCounts.Add(new object[] { 0, shiftSchedule.ScheduleDay.ToString("s") });

                string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");

                SaveTraceMessage(ServiceIds.TaShiftsClearSchedule, TraceAction.Edit, typeof(Shift), shiftSchedule.ShiftId, traceMsg, ServiceTraceTypes.None, shiftSchedule.ScheduleDay);

                transaction.Commit();

                return response;
            }
        }

        #endregion Schedules

        #region Schedle users

        public ShiftsResponse GetShiftScheduleUsers(int shiftScheduleId)
        {
            ShiftsResponse response = new ShiftsResponse();

            if (!CheckLicenseAndSession(ref response, ActionsEnum.View))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            {
                // The schedule is loaded to validate the Id and to supply the ShiftId and day for
                // the trace.
                ShiftSchedule shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
                if (shiftSchedule == null)
                {
                    response.Status = -5;
                    response.Message = "Unknown shift schedule";
                    return response;
                }

                response.ShiftScheduleUsers = ShiftsRepository.GetShiftScheduleUsers(shiftScheduleId);

                string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d");

                SaveTraceMessage(ServiceIds.TaShiftsViewScheduleUsers, TraceAction.View, typeof(Shift), shiftSchedule.ShiftId, traceMsg, ServiceTraceTypes.None, shiftSchedule.ScheduleDay);
            }

            return response;
        }

        public ShiftsResponse AddUserToShiftSchedule(ShiftScheduleUser shiftScheduleUser)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Edit;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                //  schedule user exists?
                if (shiftScheduleUser.Id != 0)
                {
                    // A nonzero Id must match a stored entry, while 0 goes straight on. Checks run
                    // in this order: schedule user, schedule, user, interval. The first failure
                    // decides the status code.
                    ShiftScheduleUser ssu = ShiftsRepository.GetShiftScheduleUser(shiftScheduleUser.Id);
                    if (ssu == null)
                    {
                        response.Status = -6;
                        response.Message = "Unknown shift schedule user";
                        return response;
                    }
                }

                //  schedule exists?
                ShiftSchedule shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleUser.ShiftScheduleId);
                if (shiftSchedule == null)
                {
                    response.Status = -5;
                    response.Message = "Unknown shift schedule";
                    return response;
                }

                //  user exists?
                User user = UsersRepository.GetUser(shiftScheduleUser.UserId);
                if (user == null)
                {
                    response.Status = -9;
                    response.Message = "Unknown user";
                    return response;
                }

                //  interval exists?
                if (shiftScheduleUser.IntervalId != 0)
                {
                    // IntervalId 0 skips the interval lookup entirely.
                    Interval interval = TimetablesRepository.GetInterval(shiftScheduleUser.IntervalId);
                    if (interval == null)
                    {
                        response.Status = -8;
                        response.Message = "Unknown interval";
                        return response;
                    }
                }

                // Written only after every reference check has passed.
                ShiftsRepository.AddUserToShiftSchedule(shiftScheduleUser);

                response.ShiftScheduleUsers.Add(shiftScheduleUser);

                // Counts are re-read for this schedule's single day, so the client can update that
                // day's total.
                response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);

                // The trace text adds the translated "mm_user" label and the user Id in square
                // brackets.
                string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d") + ", " + TranslationManager.Translate("mm_user", null, sessionData.Language) + " [" + shiftScheduleUser.UserId.ToString() + "]";

                SaveTraceMessage(ServiceIds.TaShiftsAddUserToSchedule, TraceAction.Edit, typeof(Shift), shiftSchedule.ShiftId, traceMsg, ServiceTraceTypes.None, shiftSchedule.ScheduleDay);

                transaction.Commit();

                return response;
            }
        }

        public ShiftsResponse AddUserListToShiftSchedule(int shiftScheduleId, int userListId)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Edit;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                //  schedule exists?
                ShiftSchedule shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleId);
                if (shiftSchedule == null)
                {
                    response.Status = -5;
                    response.Message = "Unknown shift schedule";
                    return response;
                }

                //  user list exists?
                Domain.UserList userList = UserListsRepository.Get(userListId);
                if (userList == null)
                {
                    response.Status = -10;
                    response.Message = "Unknown user list";
                    return response;
                }

                // A list may add many users at once. The full user set of the schedule is
                // therefore re-read below instead of echoing one entry.
                ShiftsRepository.AddUserListToShiftSchedule(shiftScheduleId, userListId);

                response.ShiftScheduleUsers = ShiftsRepository.GetShiftScheduleUsers(shiftScheduleId);
                response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);

                // The user list's string form is appended to the day in the trace text.
                string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d") + ", " + userList;

                SaveTraceMessage(ServiceIds.TaShiftsAddUserListToSchedule, TraceAction.Edit, typeof(Shift), shiftSchedule.ShiftId, traceMsg, ServiceTraceTypes.None, shiftSchedule.ScheduleDay);

                transaction.Commit();

                return response;
            }
        }

        public ShiftsResponse RemoveUserFromShiftSchedule(int shiftScheduleUserId)
        {
            ShiftsResponse response = new ShiftsResponse();

            const ActionsEnum action = ActionsEnum.Edit;
            if (!CheckLicenseAndSession(ref response, action))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                //  schedule user exists?
                ShiftScheduleUser shiftScheduleUser = ShiftsRepository.GetShiftScheduleUser(shiftScheduleUserId);
                // The entry is loaded first, because its ShiftScheduleId leads to the schedule.
                if (shiftScheduleUser == null)
                {
                    response.Status = -6;
                    response.Message = "Unknown shift schedule user";
                    return response;
                }

                // The schedule supplies the ShiftId and day used by the count refresh and the
                // trace, so a missing schedule stops the removal with -5.
                ShiftSchedule shiftSchedule = ShiftsRepository.GetShiftSchedule(shiftScheduleUser.ShiftScheduleId);
                if (shiftSchedule == null)
                {
                    response.Status = -5;
                    response.Message = "Unknown shift schedule";
                    return response;
                }

                ShiftsRepository.RemoveUserFromShiftSchedule(shiftScheduleUser);

                // The removed entry is echoed back so the client knows which row went away.
                response.ShiftScheduleUsers.Add(shiftScheduleUser);

                response.ShiftScheduleUserCounts = ShiftsRepository.GetShiftSchedulesUserCounts(shiftSchedule.ShiftId, shiftSchedule.ScheduleDay, shiftSchedule.ScheduleDay);

                string traceMsg = TranslationManager.Translate("takit_day", null, sessionData.Language) + " " + shiftSchedule.ScheduleDay.ToString("d") + ", " + TranslationManager.Translate("mm_user", null, sessionData.Language) + " [" + shiftScheduleUser.UserId.ToString() + "]";

                SaveTraceMessage(ServiceIds.TaShiftsRemoveUserFromSchedule, TraceAction.Delete, typeof(Shift), shiftSchedule.ShiftId, traceMsg, ServiceTraceTypes.None, shiftSchedule.ScheduleDay);

                transaction.Commit();

                return response;
            }
        }

        #endregion Schedule users

        #region Notifications

        public ShiftsResponse SendNotifications(DateTime dateFrom, DateTime dateTo)
        {
            ShiftsResponse response = new ShiftsResponse();

            // Unlike the other methods, this one needs the ActExecuteCommands right.
            if (!CheckLicenseAndSession(ref response, ActionsEnum.ActExecuteCommands))
                return response;

            // Only the order is checked: equal dates pass, and no 31-day limit applies here.
            if (dateFrom > dateTo)
            {
                response.Status = -3;
                response.Message = "Invalid date range";
                return response;
            }

            // The period text is built outside the lock from the translated "ta_period", "mm_from"
            // and "mm_to" labels (the last two lower-cased) and both dates in the short date
            // pattern.
            string extraInfo = String.Join(" ", new string[]{
                TranslationManager.Translate("ta_period", null, sessionData.Language),
                TranslationManager.Translate("mm_from", null, sessionData.Language).ToLower(), dateFrom.ToString("d"),
                TranslationManager.Translate("mm_to", null, sessionData.Language).ToLower(), dateTo.ToString("d")
            });

            List<User> users;
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The allowed users are captured at request time under the read lock. The
                // background task works on this snapshot.
                users = sessionData.GetAllowedUsers();

                SaveTraceMessage(ServiceIds.TaShiftsSendNotifications, TraceAction.Execute, typeof(Shift), 0, extraInfo, ServiceTraceTypes.None, dateFrom, dateTo);
            }

            // The work is queued rather than run inline, so the method returns success before any
            // notification is sent, and later failures in the task never reach this response.
            ShiftServices.SendNotificationsState state = new ShiftServices.SendNotificationsState(users, dateFrom, dateTo);
            BackgroundTask task = new BackgroundTask(ShiftServices.SendNotifications, state, "Sending planned shift work notifications", sessionData.Owner);
            BackgroundTaskManager.AddTask(task);

            return response;
        }

        #endregion Notifications

        #region Utility methods

        /// <summary>
        /// Runs three checks in order: license, admin session, then the right for
        /// ObjectTypeEnum.Codpac with the given action on the AtTablicaKierownika menu entry. The
        /// returned bool comes from the response's Set helpers, and callers stop when it is false.
        /// </summary>
        private bool CheckLicenseAndSession(ref ShiftsResponse response, ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(7, 6) /* shifts */)
                return response.SetMessageInvalidLicense(-1);

            if (!IsAdminSession())
                return response.SetMessageInvalidLicense(-2);

            // The failure message names the object type, action and menu entry that were checked.
            if (!HasRight(ObjectTypeEnum.Codpac, action, MenuActions.AtTablicaKierownika.ToString()))
                return response.SetMessageInsufficientRights(-11, ObjectTypeEnum.Codpac.ToString(), action.ToString(), MenuActions.AtTablicaKierownika.ToString());

            // On success the response is put into its success state before the caller does any
            // work.
            return response.SetMessageSuccess();
        }

        #endregion Utility methods
    }
}
