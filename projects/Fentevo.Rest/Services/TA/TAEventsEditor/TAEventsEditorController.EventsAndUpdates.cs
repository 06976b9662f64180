/*
 * Serves the HTTP POST endpoints of the time attendance events editor. They read a user's hardware
 * events, assemble one user's attendance data for a date range, list import commands, list a
 * user's TA places with time zone offsets, and route worktime updates of four record types to
 * UpdateWorktime. Before reading data, the endpoints take a lock from the global lock manager, and
 * most run their repository reads inside a database transaction. Most endpoints pass the response
 * object by ref to checkLicenseAndSession and checkRights; a failed check leaves its status on the
 * response, which is then returned. Read endpoints record a trace message through
 * SaveTraceMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Services.Places;
using Fentevo.Application.Repositories;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Models;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories.TA;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    using HttpPostAttribute = Microsoft.AspNetCore.Mvc.HttpPostAttribute;
    using ApiControllerAttribute = Microsoft.AspNetCore.Mvc.ApiControllerAttribute;
    using RouteAttribute = Microsoft.AspNetCore.Mvc.RouteAttribute;
    using IHttpContextAccessor = Microsoft.AspNetCore.Http.IHttpContextAccessor;

    public partial class TAEventsEditorController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Adds no state of its own; the controller type and the context accessor go straight to
        /// the base constructor.
        /// </summary>
        public TAEventsEditorController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(TAEventsEditorController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Always logs at Info level; parameters and function default to empty strings when
        /// omitted.
        /// </summary>
        private void Log(string message, string parameters = "", string function = "")
        {
            log.LogMessage(FentevoLib.Logger.Message.Info, message, parameters, function);
        }

        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/getuserevents")]
        public TAEventsEditorResponse GetUserEvents(MonitorServiceRequest request)
        {
            // The upgradable read lock is held for the whole request, including the checks and
            // building the response.
            using (Application.Managers.LockManager.Locker.UpgradableReadLock())
            {
                TAEventsEditorResponse result = new TAEventsEditorResponse();

                // The && short-circuits, so rights are checked only when license and session pass;
                // each check writes its failure into result by ref.
                if (checkLicenseAndSession(ref result) &&
                    checkRights(ref result, AdminRight.ActionsEnum.TimeAttendanceEdit, request.FromTime.Date, request.UserIds))
                {
                    List<int> allowedUsers = sessionData.GetAllowedUserIds();

                    // The rights check above saw the unfiltered ids; from here on only ids the
                    // session may see remain, in their original order. If none are allowed, an
                    // empty list goes to FindEvents.
                    request.UserIds = request.UserIds.Where(u => allowedUsers.Contains(u)).ToList();

                    List<int> taPlaces = PlacesRepository.GetTAPlaceIds();
                    int totalCount = 0;

                    // The window runs from midnight of FromTime's day up to FromTime itself. For
                    // example, a FromTime of 14:30 yields events from 00:00 to 14:30 of that day,
                    // limited to TA places and TA event numbers. totalCount is filled by ref but
                    // not read afterwards.
                    result.Events = HardwareEventsRepository.FindEvents(request.FromTime.Date, request.FromTime, taPlaces, EventNumbers.TAEvents, request.UserIds, null, null, ref totalCount, 0, 0, false, null, false, 0, 500000, null, "", "", false);
                }

                // Sits outside the if, so the trace is saved whether or not the checks passed.
                SaveTraceMessage(ServiceIds.TimeAttendanceEditorGetEventsServices,
                    TraceAction.ListView, typeof(HardwareEvent));
                return result;
            }
        }

        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/gettauserstats")]
        public TAEventsEditorResponse GetTAEditorEvents(TAEventsEditorRequest request)
        {
            TAEventsEditorResponse result = new TAEventsEditorResponse();

            // Unlike GetUserEvents, the checks run before any lock is taken.
            if (checkLicenseAndSession(ref result) &&
                checkRights(ref result, AdminRight.ActionsEnum.TimeAttendanceEdit, request.DateFrom, request.ForUserId))
            {
                using (Application.Managers.LockManager.Locker.WriteLock())
                {
                    // Non-positive ids are rejected before any lookup, with status Failed.
                    if (request.ForUserId <= 0)
                    {
                        result.Status = AnswerStatusses.Failed;
                        result.Message = "Unknown user. Id=" + request.ForUserId.ToString();
                        return result;
                    }

                    User user = FentevoObjectCollection<User>.Get(request.ForUserId);
                    if (user == null)
                    {
                        result.Message = "Failed, unknown user. Id=" + request.ForUserId.ToString();
                        result.Status = AnswerStatusses.Failed;
                        return result;
                    }

                    // Uses the separate status UserWithoutTA rather than Failed, so callers can
                    // tell this case apart from an unknown user.
                    if (!user.IsTimeAttendance)
                    {
                        result.Message = "Failed, user " + user + " without time attendance.";
                        result.Status = AnswerStatusses.UserWithoutTA;
                        return result;
                    }

                    // Locks are nested in a fixed order, the global write lock first and then this
                    // user's object lock.
                    using (user.Locker.ObjectWriteLock())
                    {
                        // The transaction is committed only at the end; an early exit by exception
                        // disposes it uncommitted.
                        using (FentevoTransaction taTransaction = DBManager.dbHelper.BeginTransaction())
                        {
                            // One navigator for the requested range is shared by the attendance
                            // data, the average obligation, the comparative check and the shift
                            // schedules.
                            TAWorktimesNavigator worktimeIntervals = new TAWorktimesNavigator(user.Id, request.DateFrom, request.DateTo);

                            result.UserAttendanceData = TAUtils.GetUserAttendanceData(user, request.DateFrom, request.DateTo, false, worktimeIntervals);
                            // The response gets a clone, so the access group list assigned next
                            // changes the copy and not the user held in the object collection.
                            result.UserAttendanceData.User = user.Clone();
                            // Keeps only access collections of type User, taken as of DateFrom.
                            result.UserAttendanceData.User.AccessGroupsList = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, request.DateFrom)
                                .FindAll(g => g.Type == AccessCollectionType.User);

                            result.AverageWorkObligation = worktimeIntervals.GetLeaveDayHours(0, request.DateFrom, null);
                            // Hour funds are looked up by DateFrom's year and month only, even
                            // when the range crosses into another month.
                            List<MonthlyStatisticSum> monthlyStatisticSums = MonthlyStatisticSumRepository.FindAllHourFundsForUser(request.ForUserId, request.DateFrom.Year, request.DateFrom.Month);
                            result.UserAttendanceData.HourFundSums = monthlyStatisticSums.Select(mss => new Application.TA.DataTypes.UserHourFundSum
                            {
                                FundId = mss.Id,
                                Name = mss.Name,
                                Description = mss.Description,
                                Count = mss.Count,
                                Sum = mss.MonthSum,
                                IsHandPrevious = mss.IsHandFromPrevious,
                                HandPrevious = mss.HandFromPrevious,
                            }).ToList();

                            result.WorktimeUserNotes = WorktimeUserNoteRepository.GetUserNotes(request.ForUserId, request.DateFrom, request.DateTo);
                            // Employee absence notes from January 1 of DateFrom's year are
                            // appended to the notes for the range; no duplicates are removed
                            // between the two lists.
                            result.WorktimeUserNotes.AddRange(WorktimeUserNoteRepository.GetUserNotesForType(request.ForUserId, new DateTime(request.DateFrom.Year, 1, 1), DateTime.MinValue, UserDocumentTitle.EmployeeAbsence));

                            result.AutomaticStatistics = AutomaticStatisticsRepository.GetAutomaticStatisticsForUser(request.ForUserId, request.DateFrom, request.DateTo, true);

                            // True when any day record in the range has a timetable with
                            // ComparativeTimetableId above zero; false when there are no day
                            // records.
                            result.IsComparativeSummary = worktimeIntervals.GetWorktimes(request.DateFrom, request.DateTo, WorktimesRecordType.Day).Select(w =>
                                worktimeIntervals.GetTimetable(w.EventInPlaceId, w.startDay)).Any(t => t.ComparativeTimetableId > 0);

                            // Each optional section below is filled only when its license module
                            // is present; otherwise that property keeps the value the response was
                            // constructed with.
                            if (CodeksConfigManager.haveLicense((int)LicenseSection.TimeAttendance, (int)LicenseTypesTA.TimeAttendanceIntervalsModule))
                            {
                                result.ShiftSchedules = worktimeIntervals.GetIndividualShiftSchedules(request.DateFrom, request.DateTo);
                            }

                            if (CodeksConfigManager.haveLicense((int)LicenseSection.TimeAttendance, (int)LicenseTypesTA.LeaveAnnouncementsModule))
                            {
                                result.LeaveAnnounceInfos = LeaveAnnouncesRepository.GetLeaveAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                                result.PresenceAnnounceInfos = PresenceAnnounceRepository.GetPresenceAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                            }

                            if (CodeksConfigManager.haveLicense((int)LicenseSection.TimeAttendance, (int)LicenseTypesTA.TaUserPermitsExceptionsModule))
                            {
                                result.PermitInfos = PermitsRepository.GetPermitInfos(request.ForUserId, request.DateFrom, request.DateTo);
                                result.TaCorrectionInfos = TaCorrectionsRepository.GetTaCorrectionInfos(request.ForUserId, request.DateFrom, request.DateTo);
                            }

                            if (CodeksConfigManager.haveLicense((int)LicenseSection.TimeAttendance, (int)LicenseTypesTA.OvertimeAnnouncementModule))
                            {
                                result.OvertimeAnnounceInfos = OvertimeAnnouncesRepository.GetOvertimeAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                            }

                            if (CodeksConfigManager.haveLicense((int)LicenseSection.TimeAttendance, (int)LicenseTypesTA.ElectronicSickLeave))
                            {
                                result.EBolInfos = UserDocumentsRepository.GetEBolInfoForUser(request.ForUserId, request.DateFrom, request.DateTo);
                            }

                            if (CodeksConfigManager.isImportCommandsEnabled)
                            {
                                // Only commands whose result is Success or Failure are returned.
                                result.Commands = ImportCommandsRepository.GetUserImportCommands(request.ForUserId, request.DateFrom, request.DateTo, new List<ImportCommandResult> { ImportCommandResult.Success, ImportCommandResult.Failure });
                            }
                            
                            // Reads from the cloned user set on the response.
                            Log("GetTAEditorEvents for user: [" + result.UserAttendanceData.User.Id.ToString() + "]"
                                + result.UserAttendanceData.User.LastAndFirstName, "", "");
                            
                            SaveTraceMessage(ServiceIds.TimeAttendanceEditorGetTAUserServices,
                                TraceAction.ListView, typeof(User), request.ForUserId);

                            // Committed after the trace message is saved, so both happen inside
                            // the same transaction scope.
                            taTransaction.Commit();
                        }
                    }
                }
            }
            return result;
        }

        [HttpPost]
        [Route("TA/TAEventsEditor/GetUserImportCommands")]
        public TAEventsEditorResponse GetUserImportCommands(TAEventsEditorRequest request)
        {
            // The outer upgradable read lock is upgraded to the write lock below only after both
            // checks pass.
            using (Application.Managers.LockManager.Locker.UpgradableReadLock())
            {
                TAEventsEditorResponse result = new TAEventsEditorResponse(null, 0);

                if (checkLicenseAndSession(ref result) &&
                    checkRights(ref result, AdminRight.ActionsEnum.TimeAttendanceEdit, request.DateFrom, request.ForUserId))
                {
                    using (Application.Managers.LockManager.Locker.WriteLock())
                    {
                        // Same validation order as GetTAEditorEvents: the id sign is checked
                        // first, then the user must exist in the object collection.
                        if (request.ForUserId <= 0)
                        {
                            result.Status = AnswerStatusses.Failed;
                            result.Message = "Unknown user. Id=" + request.ForUserId.ToString();
                            return result;
                        }

                        User user = FentevoObjectCollection<User>.Get(request.ForUserId);
                        if (user == null)
                        {
                            result.Message = "Failed, unknown user. Id=" + request.ForUserId.ToString();
                            result.Status = AnswerStatusses.Failed;
                            return result;
                        }

                        // Unlike GetTAEditorEvents, the user is not object-locked here and there
                        // is no TA-enabled check; only the command list is read.
                        using (FentevoTransaction taTransaction = DBManager.dbHelper.BeginTransaction())
                        {
                            result.Commands = ImportCommandsRepository.GetUserImportCommands(request.ForUserId, request.DateFrom, request.DateTo, new List<ImportCommandResult> { ImportCommandResult.Success, ImportCommandResult.Failure });
                        }

                        // The trace text carries both dates as dd.MM.yyyy, and the range is also
                        // passed as separate arguments.
                        SaveTraceMessage(ServiceIds.TimeAttendanceEditorGetUserCommands,
                            TraceAction.ListView, typeof(User), request.ForUserId, "Got commands from " + request.DateFrom.ToString("dd.MM.yyyy") + " to " + request.DateTo.ToString("dd.MM.yyyy"),
                            default(ServiceTraceTypes), request.DateFrom, request.DateTo);
                    }
                }
                return result;
            }
        }

        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/gettauserpassages")]
        public PlacesServiceResponse GetTAUserPassages(TAEventsEditorRequest request)
        {
            var result = new PlacesServiceResponse();

            using (Application.Managers.LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction tr = DBManager.dbHelper.BeginTransaction())
                {
                    // The user is looked up through UsersRepository rather than the in-memory
                    // object collection.
                    User forUser = UsersRepository.GetUserIfSet(request.ForUserId);

                    if (forUser == null)
                    {
                        result.Message = "Failed, unknown user. Id=" + request.ForUserId.ToString();
                        result.Status = AnswerStatusses.Failed;
                        return result;
                    }

                    // TA locations are taken as of DateFrom, while regions and offsets below use
                    // the current time.
                    result.Places = PlacesRepository.GetTAUserLocations(forUser.Id, request.DateFrom);

                    // The server's current local time, not a request date, drives the region
                    // lookup and every offset below.
                    DateTime localTime = DateTime.Now;

                    // A place object for the user's current region is put first; no Id is set on
                    // it, so its time zone entry carries the default Id.
                    var eventInPlaces = new List<Place>{
                        new Place {
                            isTimeAttendance = true,
                            RegionId = RegionsRepository.GetCurrentByUserId(forUser.Id, localTime)
                        }
                    };

                    // Holds the same Place references as result.Places, so setting FullName in the
                    // loop also changes the returned places.
                    eventInPlaces.AddRange(result.Places);

                    result.PlaceTimeZones = new List<PlaceTimeZone>();

                    foreach (Place place in eventInPlaces)
                    {
                        place.FullName = place.GetFullName();


                        PlaceTimeZone pz = new PlaceTimeZone();
                        pz.PlaceId = place.Id;

                        TimeZoneInfo tzi = TimeZonesRepository.GetTimeZoneInfo(place);

                        // The offset is stored in minutes and truncated toward zero; for example,
                        // UTC+05:30 yields 330.
                        pz.TZOffset = (int)tzi.GetUtcOffset(localTime).TotalMinutes;

                        result.PlaceTimeZones.Add(pz);
                    }

                    SaveTraceMessage(ServiceIds.PlacesServiceGetTAUserLocations,
                        TraceAction.ListView, typeof(User), request.ForUserId);

                    // Committed only on success; the unknown-user return leaves the transaction
                    // uncommitted when it is disposed.
                    tr.Commit();
                }
            }

            return result;
        }

        /// <summary>
        /// Обновляет данные ТА за день в соответствии с переданными параметрами
        /// </summary>
        /// <param name="request">Тело запроса одного интервала</param>
        /// <returns>Возвращает статус операции</returns>
        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/updateday")]
        public TAEventsEditorResponse UpdateDay(TAEventsEditorUpdateIntervalRequest request)
        {
            // Each update endpoint differs only in the record type it edits and the service id it
            // passes to UpdateWorktime for tracing.
            return UpdateWorktime(request, WorktimesRecordType.Day, ServiceIds.TimeAttendanceEditorSetPairedIntervalServices);
        }

        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/updatesecondaryday")]
        public TAEventsEditorResponse UpdateSecondaryDay(TAEventsEditorUpdateIntervalRequest request)
        {
            // Edits the SecondaryDay record type.
            return UpdateWorktime(request, WorktimesRecordType.SecondaryDay, ServiceIds.TimeAttendanceEditorSetSecondaryIntervalServices);
        }

        /// <summary>
        /// Обновляет данные ТА за промежуток в соответствии с переданными параметрами
        /// </summary>
        /// <param name="request">Тело запроса одного интервала</param>
        /// <returns>Возвращает статус операции</returns>
        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/updatesubinterval")]
        public TAEventsEditorResponse UpdateSubinterval(TAEventsEditorUpdateIntervalRequest request)
        {
            // Edits the Subinterval record type.
            return UpdateWorktime(request, WorktimesRecordType.Subinterval, ServiceIds.TimeAttendanceEditorSetSubintervalServices);
        }

        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/updatestandby")]
        public TAEventsEditorResponse UpdateStandby(TAEventsEditorUpdateIntervalRequest request)
        {
            // Edits the Standby record type.
            return UpdateWorktime(request, WorktimesRecordType.Standby, ServiceIds.TimeAttendanceEditorSetStandbyIntervalServices);
        }
    }
}
