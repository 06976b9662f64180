/*
 * Serves the time-attendance editor: it reads one user's attendance data, import commands, places
 * with their time-zone offsets and monitor events, and sends the four update endpoints to
 * UpdateWorktime. The read methods follow one pattern: build a response, take a global lock from
 * LockManager, open a connection and a transaction, fill the response from the repositories, and
 * save a trace message. Where licence, session and rights are checked, the helpers write any
 * failure into the response through ref, and the caller returns that response. GetTAEditorEvents
 * takes the global write lock first, then the user's own object write lock, then the connection
 * and transaction, so it excludes all other work on that user while it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Net.Sockets;
using System.Data;
using PelmeRia;

using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.DAL;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Rest.Services.Places;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;


namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    internal partial class TAEventsEditorService : ServiceBase, ITAEventsEditor
    {
        #region Helpers
        #region Logger
        /// <summary>
        /// Set once in the constructor; Log writes every message through it under the TALog id.
        /// </summary>
        IMessageLog log;
        public TAEventsEditorService() : base()
        {
            log = GetLogger(typeof(TAEventsEditorService));
        }
        /// <summary>
        /// The parameters and function arguments default to empty strings, so callers may pass only
        /// the message.
        /// </summary>
        private void Log(string message, string parameters = "", string function = "")
        {
            log.LogMessage(Message.TALog, message, parameters, function);
        }
        #endregion
        #endregion


        #region Monitor functions
        public TAEventsEditorResponse GetUserEvents(Monitor.MonitorServiceRequest request)
        {
            TAEventsEditorResponse response;
            // The upgradable read lock covers the checks, the query and the trace, and it is
            // released when the using block ends at the return.
            using (LockManager.Locker.UpgradableReadLock())
            {
                response = new TAEventsEditorResponse();
                // Rights are checked only if licence and session pass. On failure the response
                // holds what the helpers set, and the trace below is still saved.
                if (checkLicenseAndSession(ref response) && checkRights(ref response, AdminRight.ActionsEnum.TimeAttendanceUpdate, request.FromTime.Date, request.UserIds))
                {
                    List<int> allowedUsers = sessionData.GetAllowedUserIds();
                    // The request's own list is replaced by its intersection with the session's
                    // allowed users. For example, asked [1,2,3] with allowed [2,3,4], the list
                    // becomes [2,3].
                    request.UserIds = request.UserIds.Where(u => allowedUsers.Contains(u)).ToList();

                    // FindEvents fills count through ref, but the value is not put in the
                    // response.
                    int count = 0;
                    List<int> placeIds = PlacesRepository.GetTAPlaceIds();
                    // The window runs from midnight of FromTime's day up to FromTime itself. A
                    // FromTime of 14:30 returns that day's events from 00:00 to 14:30, limited to
                    // time-attendance places and event numbers.
                    response.Events = HardwareEventsRepository.FindEvents(request.FromTime.Date, request.FromTime, placeIds, EventNumbers.TAEvents, request.UserIds, null, null, ref count, 0, 0);
                }
                SaveTraceMessage(ServiceIds.TimeAttendanceGetMonitorEvents, TraceAction.Read, typeof(HardwareEvent));
                return response;
            }


        }
        #endregion

        public TAEventsEditorResponse GetTAEditorEvents(TAEventsEditorRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            // Rights are checked before any lock is taken, so a refused caller never waits on the
            // write lock.
            if (checkLicenseAndSession(ref response) && checkRights(ref response, AdminRight.ActionsEnum.TimeAttendanceUpdate, request.DateFrom, request.ForUserId))
            {
                using (LockManager.Locker.WriteLock())
                {
                    // A non-positive id is refused with status -2 before any lookup; returning
                    // here leaves the write lock through its using block.
                    if (request.ForUserId <= 0)
                    {
                        response.Status = -2;
                        response.Message = "Unknown user. Id=" + request.ForUserId.ToString();
                        return response;
                    }
                    User user = FentevoObjectCollection<User>.Get(request.ForUserId);
                    if (user == null)
                    {
                        response.Message = "Failed, unknown user. Id=" + request.ForUserId.ToString();
                        response.Status = -2;
                        return response;
                    }
                    using (user.Locker.ObjectWriteLock())
                    {
                        using (DBManager.dbHelper.GetConnection())
                        using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
                        {
                            response.UserAttendanceData = TAUtils.GetUserAttendanceData(user, request.DateFrom, request.DateTo);
                            // The clone carries the access groups as of DateFrom, so the cached
                            // user object is not changed by filling them in.
                            response.UserAttendanceData.User = user.Clone();
                            response.UserAttendanceData.User.AccessGroupsList =
                                AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, request.DateFrom);
                            // The timetable is taken for place id 0 on DateFrom.
                            response.AverageWorkObligation = TAUtils.GetLeaveDaysHours(response.UserAttendanceData.WorktimesNavigator.GetTimetable(0, request.DateFrom));
                            // Hour-fund sums cover only the month of DateFrom, even when the
                            // requested range spans more months.
                            List<MonthlyStatisticSum> fundSums = MonthlyStatisticSumRepository.FindAllHourFundsForUser(request.ForUserId, request.DateFrom.Year, request.DateFrom.Month);
                            response.UserAttendanceData.HourFundSums = fundSums.Select(mss => new UserHourFundSum
                            {
                                FundId = mss.Id,
                                Name = mss.Name,
                                Description = mss.Description,
                                Count = mss.Count,
                                Sum = mss.MonthSum,
                                IsHandPrevious = mss.IsHandFromPrevious,
                                HandPrevious = mss.HandFromPrevious
                            }).ToList();
                            response.WorktimeUserNotes = WorktimeUserNoteRepository.GetUserNotes(request.ForUserId, request.DateFrom, request.DateTo);
                            // Notes of the year-note type, counted from January 1 of DateFrom's
                            // year, are appended to the notes of the range.
                            response.WorktimeUserNotes.AddRange(WorktimeUserNoteRepository.GetUserNotesForType(request.ForUserId, new DateTime(request.DateFrom.Year, 1, 1), DateTime.MinValue, UserDocumentTitle.TimetableYearNote));
                            response.AutomaticStatistics = AutomaticStatisticsRepository.GetAutomaticStatisticsForUser(request.ForUserId, request.DateFrom, request.DateTo, false);
                            // This is true when any day interval in the range uses a timetable
                            // with a positive ComparativeTimetableId. Each timetable is looked up
                            // by the worktime's in-place and start day, and an empty range gives
                            // false.
                            response.IsComparativeSummary = response.UserAttendanceData.WorktimesNavigator.GetWorktimes(request.DateFrom, request.DateTo, WorktimesRecordType.DayInterval).
                                Select(w => response.UserAttendanceData.WorktimesNavigator.GetTimetable(w.EventInPlaceId, w.startDay)).Any(t => t.ComparativeTimetableId > 0);
                            // Each optional section is filled only when its own licence check
                            // passes; otherwise that field is left as the constructor set it.
                            if (CodeksConfigManager.haveLicense(7, 6))
                            {
                                response.ShiftSchedules = response.UserAttendanceData.WorktimesNavigator.GetIndividualShiftSchedules(request.DateFrom, request.DateTo);
                            }
                            if (CodeksConfigManager.haveLicense(7, 2))
                            {
                                response.LeaveAnnounceInfos = LeaveAnnouncesRepository.GetLeaveAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                                response.PresenceAnnounceInfos = PresenceAnnounceRepository.GetPresenceAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                            }
                            if (CodeksConfigManager.haveLicense(7, 3))
                            {
                                response.PermitInfos = PermitsRepository.GetPermitInfos(request.ForUserId, request.DateFrom, request.DateTo);
                                response.TaCorrectionInfos = TaCorrectionsRepository.GetTaCorrectionInfos(request.ForUserId, request.DateFrom, request.DateTo);
                            }
                            if (CodeksConfigManager.haveLicense(7, 13))
                            {
                                response.EBolInfos = UserDocumentsRepository.GetEBolInfoForUser(request.ForUserId, request.DateFrom, request.DateTo);
                            }

                            // Only commands whose result is Error or Success are returned.
                            if (CodeksConfigManager.isImportCommandsEnabled)
                            {
                                response.Commands = ImportCommandsRepository.GetUserImportCommands(request.ForUserId, request.DateFrom, request.DateTo,
                                    new List<ImportCommandResult> { ImportCommandResult.Error, ImportCommandResult.Success });
                            }
                            Log("GetTAEditorEvents for user: [" + response.UserAttendanceData.User.Id.ToString() + "]" + response.UserAttendanceData.User.LastAndFirstName);

                            SaveTraceMessage(ServiceIds.TimeAttendanceGetEditorEvents, TraceAction.Read, typeof(User), request.ForUserId);
                            // Commit is reached only on the full path; the early returns above
                            // leave before the transaction or connection is opened.
                            t.Commit();
                        }
                    }
                }
            }
            return response;
        }

        public TAEventsEditorResponse GetUserImportCommands(TAEventsEditorRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The upgradable read lock is held while the checks run, and the write lock is
                // taken inside it only once they pass.
                TAEventsEditorResponse response = new TAEventsEditorResponse(null, 0);
                if (checkLicenseAndSession(ref response) && checkRights(ref response, AdminRight.ActionsEnum.TimeAttendanceUpdate, request.DateFrom, request.ForUserId))
                {
                    using (LockManager.Locker.WriteLock())
                    {
                        if (request.ForUserId <= 0)
                        {
                            response.Status = -2;
                            response.Message = "Unknown user. Id=" + request.ForUserId.ToString();
                            return response;
                        }
                        User user = FentevoObjectCollection<User>.Get(request.ForUserId);
                        if (user == null)
                        {
                            response.Message = "Failed, unknown user. Id=" + request.ForUserId.ToString();
                            response.Status = -2;
                            return response;
                        }
                        using (DBManager.dbHelper.GetConnection())
                        using (DBManager.dbHelper.BeginTransaction())
                        {
                            response.Commands = ImportCommandsRepository.GetUserImportCommands(request.ForUserId, request.DateFrom, request.DateTo,
                                new List<ImportCommandResult> { ImportCommandResult.Error, ImportCommandResult.Success });
                        }
                        // The trace records the range as dd.MM.yyyy dates and is saved only when
                        // the user was found.
                        SaveTraceMessage(ServiceIds.TimeAttendanceGetImportCommands, TraceAction.Read, typeof(User), request.ForUserId, "Got commands from " + request.DateFrom.ToString("dd.MM.yyyy") + " to " + request.DateTo.ToString("dd.MM.yyyy"),
                            default(ServiceTraceTypes), request.DateFrom, request.DateTo);
                    }
                }
                return response;
            }
        }

        public PlacesServiceResponse GetTAUserPassages(TAEventsEditorRequest request)
        {
            var response = new PlacesServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (DBManager.dbHelper.GetConnection())
                using (FentevoTransaction t = DBManager.dbHelper.BeginTransaction())
                {
                    // A user id that resolves to no user gets status -2 and returns before Commit.
                    User user = UsersRepository.GetUserIfSet(request.ForUserId);
                    if (user == null)
                    {
                        response.Message = "Failed, unknown user. Id=" + request.ForUserId.ToString();
                        response.Status = -2;
                        return response;
                    }
                    response.Places = PlacesRepository.GetTAUserLocations(user.Id, request.DateFrom);
                    var now = DateTime.Now;
                    // The list starts with a place that has no Id set and stands for the user's
                    // current region at this moment. Its time-zone entry therefore carries that
                    // place's default Id, followed by the user's own time-attendance places.
                    var allPlaces = new List<Place> { new Place { isTimeAttendance = true, RegionId = RegionsRepository.GetCurrentByUserId(user.Id, now) } };
                    allPlaces.AddRange(response.Places);
                    response.PlaceTimeZones = new List<PlaceTimeZone>();
                    foreach (var p in allPlaces)
                    {
                        // FullName is filled on every place, including the region placeholder,
                        // before the offsets are computed.
                        p.FullName = p.GetFullName();

                        var ptz = new PlaceTimeZone();
                        ptz.PlaceId = p.Id;
                        // The offset is taken at the current moment, not at DateFrom, and is cast
                        // to whole minutes. UTC+5:30 gives 330 and UTC-3 gives -180.
                        ptz.TZOffset = (int)TimeZonesRepository.GetTimeZoneInfo(p).GetUtcOffset(now).TotalMinutes;
                        response.PlaceTimeZones.Add(ptz);
                    }
                    SaveTraceMessage(ServiceIds.TimeAttendanceGetUserPassages, TraceAction.Read, typeof(User), request.ForUserId);
                    t.Commit();
                }
            }
            return response;
        }

        #region Update functions
        /// <summary>
        /// The four update endpoints differ only in the record type and the trace service id they
        /// pass to UpdateWorktime.
        /// </summary>
        public TAEventsEditorResponse UpdateDay(TAEventsEditorUpdateIntervalRequest request)
        {
            return UpdateWorktime(request, WorktimesRecordType.DayInterval, ServiceIds.TimeAttendanceEditorUpdateDay);
        }

        public TAEventsEditorResponse UpdateSecondaryDay(TAEventsEditorUpdateIntervalRequest request)
        {
            return UpdateWorktime(request, WorktimesRecordType.Secondary, ServiceIds.TimeAttendanceEditorUpdateSecondaryDay);
        }

        public TAEventsEditorResponse UpdateSubinterval(TAEventsEditorUpdateIntervalRequest request)
        {
            return UpdateWorktime(request, WorktimesRecordType.Subinterval, ServiceIds.TimeAttendanceEditorUpdateSubinterval);
        }

        public TAEventsEditorResponse UpdateStandby(TAEventsEditorUpdateIntervalRequest request)
        {
            return UpdateWorktime(request, WorktimesRecordType.StandByInterval, ServiceIds.TimeAttendanceEditorUpdateStandby);
        }
        #endregion
    }

}
