/*
 * Serves HTTP POST endpoints for a time-and-attendance add-on: attendance statistics for one user,
 * the lists a client needs to build leave forms, and the leave-announcement workflow of filing,
 * cancelling, approving and handling replacements. Every endpoint first takes the global lock from
 * LockManager, an upgradable read lock for queries and a write lock for changes. Most then check
 * license flags and that the session belongs to a person, and report failure through a negative
 * Status with a message. Changing endpoints update the LeaveAnnounce record and recompute
 * attendance through TAUtils where days are affected. They then mail the recipients through
 * SendEmail, which may attach a calendar entry and raise the announce's IcsSequence, and write a
 * trace entry. An announce's status moves through ReplacementRequired, MiddleAddresseeRequired and
 * Requested to final or cancellation states, and each processing method accepts only the
 * transitions listed in its switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MimeKit;
using System.Linq;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{
    /// <summary>
    /// Controller whose actions are routed under addons/tauserstats, plus one under addons/tausers.
    /// Its checks and audit entries use the session members sessionData and CurrentSessionType, the
    /// access list userACL, the logger log and SaveTraceMessage.
    /// </summary>
    [ApiController]
    public class AddonTAUserStatsService : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Passes its own type and the HTTP context accessor to FentevoWebApiControllerBase; no
        /// other state is set up here.
        /// </summary>
        public AddonTAUserStatsService(IHttpContextAccessor httpContextAccessor) : base(typeof(AddonTAUserStatsService), httpContextAccessor)
        {
        }

        /// <summary>
        /// Returns the users the session may see. Without either of the two checked licenses, the
        /// response comes back with no users and no status set. A non-person session gets Status
        /// -1. If GetAllowedUsers throws, the exception is swallowed and Users becomes null, so the
        /// client sees null rather than a list. The trace is written only after a successful
        /// lookup.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/gettauserlist")]
        public UsersServiceResponse GetTAUserList()
        {
            // The upgradable read lock is held until the using block ends, so it covers the
            // license check, the session check and the user lookup.
            using (LockManager.Locker.UpgradableReadLock())
            {
                UsersServiceResponse usersServiceResponse = new UsersServiceResponse();
                // Either of the two license checks is enough to continue.
                if (CodeksConfigManager.haveLicense(5, 0) || CodeksConfigManager.haveLicense(6, 0))
                {
                    // Only person sessions may use these endpoints; other session types get -1
                    // with a plain-text message.
                    if (CurrentSessionType != SessionTypes.Person)
                    {
                        usersServiceResponse.Status = -1;
                        usersServiceResponse.Message = "Invalid session";
                        return usersServiceResponse;
                    }
                    usersServiceResponse.Users = new List<Fentevo.Domain.User>();
                    try
                    {
                        usersServiceResponse.Users = sessionData.GetAllowedUsers();
                        // Reached only when GetAllowedUsers returned without throwing, so a failed
                        // lookup leaves no trace entry.
                        SaveTraceMessage(ServiceIds.TAUserStatsTATAUserListRequest, TraceAction.Read, typeof(Fentevo.Domain.User));
                    }
                    catch
                    {
                        usersServiceResponse.Users = null;
                    }
                }
                return usersServiceResponse;
            }
        }

        /// <summary>
        /// Gathers attendance statistics for one user from request.DateFrom to request.DateTo. The
        /// checks run in a fixed order: license, person session, existing user, viewing right, then
        /// history limit. Only after all of them pass is data loaded, and optional blocks are added
        /// according to license and right. The resolved user id is written back into
        /// request.ForUserId, and every later repository call, comparison and the trace use it.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/gettauserstats")]
        public AddonTAUserStatsResponse GetTAUserStats(AddonTAUserStatsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonTAUserStatsResponse addonTAUserStatsResponse = new AddonTAUserStatsResponse();
                if (!CodeksConfigManager.haveLicense(5, 0) && !CodeksConfigManager.haveLicense(6, 0))
                {
                    // Status -4 carries a message key rather than text; Translated false marks it
                    // as such, unlike the messages built with TranslationManager further down.
                    addonTAUserStatsResponse.Status = -4;
                    addonTAUserStatsResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonTAUserStatsResponse.Translated = false;
                    return addonTAUserStatsResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonTAUserStatsResponse.Status = -1;
                    addonTAUserStatsResponse.Message = "Invalid session";
                    return addonTAUserStatsResponse;
                }
                Session session = sessionData;
                User user = session.User;
                // A zero or negative ForUserId means the caller's own data; a positive one selects
                // another user.
                if (request.ForUserId > 0)
                {
                    user = UsersRepository.GetUser(request.ForUserId);
                }
                // A missing target user returns the response with Status and Message left at their
                // defaults, so the client gets an empty result rather than an error code.
                if (user == null)
                {
                    return addonTAUserStatsResponse;
                }
                // Normalizes the id. For a self request the 0 sent by the client becomes the real
                // id, which the comparisons with sessionData.User.Id in the optional blocks below
                // depend on.
                request.ForUserId = user.Id;
                bool canView = true;
                // Viewing oneself depends on the user's ViewOwnTimeAndAttendance flag. Viewing
                // someone else needs AE_Show on OTE_UserAttendance_ViewOthers for the target's
                // department, passed as the department id in string form.
                if (sessionData.User.Id == user.Id)
                {
                    canView = sessionData.User.ViewOwnTimeAndAttendance;
                }
                else
                {
                    canView = userACL.HasRight(ObjectTypeEnum.OTE_UserAttendance_ViewOthers, ActionsEnum.AE_Show, user.DepartmentId.ToString());
                }
                if (!canView)
                {
                    addonTAUserStatsResponse.Status = -2;
                    addonTAUserStatsResponse.Message = "User does not have right to read TA for user " + request.ForUserId;
                    return addonTAUserStatsResponse;
                }
                // The oldest allowed start is the first day of the current month moved back
                // TaLimitUserTAHistory months. With a limit of 3 and today in month 7, the limit
                // is day 1 of month 4, so a DateFrom on the last day of month 3 gets -10. Only
                // DateFrom is checked; DateTo is not limited here.
                DateTime today = DateTime.Today;
                DateTime monthStart = new DateTime(today.Year, today.Month, 1);
                DateTime oldestAllowedDate = monthStart.AddMonths(-TASettings.TaLimitUserTAHistory);
                if (request.DateFrom < oldestAllowedDate)
                {
                    addonTAUserStatsResponse.Status = -10;
                    addonTAUserStatsResponse.Message = "ta_invalid_period";
                    addonTAUserStatsResponse.Translated = false;
                    return addonTAUserStatsResponse;
                }
                TAWorktimesNavigator tAWorktimesNavigator;
                // The target user's object lock is held while the navigator is built and the
                // attendance data, the user copy and the average obligation are read. The
                // repository queries after the block run without this lock but still use the
                // navigator for IsComparativeSummary and shift schedules.
                using (user.Locker.ObjectWriteLock())
                {
                    tAWorktimesNavigator = new TAWorktimesNavigator(user.Id, request.DateFrom, request.DateTo);
                    // Attendance data comes from the navigator built on the line above, for the
                    // same user and range.
                    addonTAUserStatsResponse.UserAttendanceData = TAUtils.GetUserAttendanceData(user, request.DateFrom, request.DateTo, false, tAWorktimesNavigator);
                    // AccessGroupsList on the next line is set on the object returned by Clone,
                    // which is the one sent to the client.
                    addonTAUserStatsResponse.UserAttendanceData.User = user.Clone();
                    // Only collections of type AccessList that apply at DateFrom are kept; other
                    // collection types are filtered out.
                    addonTAUserStatsResponse.UserAttendanceData.User.AccessGroupsList = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, request.DateFrom).FindAll((AccessesCollection g) => g.Type == AccessCollectionType.AccessList);
                    addonTAUserStatsResponse.AverageWorkObligation = tAWorktimesNavigator.GetLeaveDayHours(0, request.DateFrom, null);
                }
                // Hour funds are loaded for the year and month of DateFrom only, so a range
                // spanning several months gets the sums of its first month. Each
                // MonthlyStatisticSum maps field by field to a UserHourFundSum: MonthSum becomes
                // Sum, HandFromPrevious becomes HandPrevious and IsHandFromPrevious becomes
                // IsHandPrevious.
                List<MonthlyStatisticSum> hourFunds = MonthlyStatisticSumRepository.FindAllHourFundsForUser(user.Id, request.DateFrom.Year, request.DateFrom.Month);
                addonTAUserStatsResponse.UserAttendanceData.HourFundSums = hourFunds.Select((MonthlyStatisticSum mss) => new UserHourFundSum
                {
                    FundId = mss.Id,
                    Name = mss.Name,
                    Description = mss.Description,
                    Count = mss.Count,
                    Sum = mss.MonthSum,
                    HandPrevious = mss.HandFromPrevious,
                    IsHandPrevious = mss.IsHandFromPrevious
                }).ToList();
                // Notes inside the range come first.
                addonTAUserStatsResponse.WorktimeUserNotes = WorktimeUserNoteRepository.GetUserNotes(request.ForUserId, request.DateFrom, request.DateTo);
                // Compensation-type notes from January 1 of DateFrom's year are appended to the
                // same list. No overlap with the first query is removed here.
                addonTAUserStatsResponse.WorktimeUserNotes.AddRange(WorktimeUserNoteRepository.GetUserNotesForType(request.ForUserId, new DateTime(request.DateFrom.Year, 1, 1), DateTime.MinValue, UserDocumentTitle.UserDocumentTitleCompensation));
                addonTAUserStatsResponse.AutomaticStatistics = AutomaticStatisticsRepository.GetAutomaticStatisticsForUser(request.ForUserId, request.DateFrom, request.DateTo, false);
                // True when at least one WorktimeNULL-type worktime in the range uses a timetable
                // whose ComparativeTimetableId is above 0. The timetable is looked up per worktime
                // by its place id and start day. Any stops at the first match, and an empty range
                // yields false.
                addonTAUserStatsResponse.IsComparativeSummary = tAWorktimesNavigator.GetWorktimes(request.DateFrom, request.DateTo, WorktimesRecordType.WorktimeNULL).Select((Worktime w) => tAWorktimesNavigator.GetTimetable(w.EventInPlaceId, w.startDay, null)).Any((Timetable t) => t.ComparativeTimetableId > 0);
                // Each optional block below needs its own license. Most also need the caller to be
                // the target, or to hold the named right on the target's department.
                if (CodeksConfigManager.haveLicense(7, 6))
                {
                    // Shift schedules need only the license and come from the navigator built
                    // under the user lock.
                    addonTAUserStatsResponse.ShiftSchedules = tAWorktimesNavigator.GetIndividualShiftSchedules(request.DateFrom, request.DateTo);
                }
                // Leave announce infos need the license, plus either self access or the delegated
                // approver right on the target's department.
                if (CodeksConfigManager.haveLicense(7, 2) && (sessionData.User.Id == request.ForUserId || userACL.HasRight(ObjectTypeEnum.OTE_LeaveAnnouncesApproverApproveRejectDelegated, ActionsEnum.AE_Show, user.DepartmentId.ToString())))
                {
                    addonTAUserStatsResponse.LeaveAnnounceInfos = LeaveAnnouncesRepository.GetLeaveAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                }
                // Presence announce infos are returned in two cases: when the license is present
                // and the caller views their own data, or whenever the caller holds the
                // extended-with-suite right on the target's department, whatever the license.
                if ((CodeksConfigManager.haveLicense(7, 2) && sessionData.User.Id == request.ForUserId) || userACL.HasRight(ObjectTypeEnum.OTE_PresenceAnnounceExtendedWithSuite, ActionsEnum.AE_Show, user.DepartmentId.ToString()))
                {
                    addonTAUserStatsResponse.PresenceAnnounceInfos = PresenceAnnounceRepository.GetPresenceAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                }
                // Permits and, further down, TA corrections are gated by the same license pair;
                // each uses its own self-generating right.
                if (CodeksConfigManager.haveLicense(7, 3) && (sessionData.User.Id == request.ForUserId || userACL.HasRight(ObjectTypeEnum.OTE_PermitsSelfGenerating, ActionsEnum.AE_Show, user.DepartmentId.ToString())))
                {
                    addonTAUserStatsResponse.PermitInfos = PermitsRepository.GetPermitInfos(request.ForUserId, request.DateFrom, request.DateTo);
                }
                if (CodeksConfigManager.haveLicense(7, 16) && (sessionData.User.Id == request.ForUserId || userACL.HasRight(ObjectTypeEnum.OTE_OvertimeAnnouncesSelfGenerating, ActionsEnum.AE_Show, user.DepartmentId.ToString())))
                {
                    addonTAUserStatsResponse.OvertimeAnnounceInfos = OvertimeAnnouncesRepository.GetOvertimeAnnounceInfos(request.ForUserId, request.DateFrom, request.DateTo);
                }
                if (CodeksConfigManager.haveLicense(7, 3) && (sessionData.User.Id == request.ForUserId || userACL.HasRight(ObjectTypeEnum.OTE_TACorrectionSelfGenerating, ActionsEnum.AE_Show, user.DepartmentId.ToString())))
                {
                    addonTAUserStatsResponse.TaCorrectionInfos = TaCorrectionsRepository.GetTaCorrectionInfos(request.ForUserId, request.DateFrom, request.DateTo);
                }
                // eBol infos come from the user documents repository rather than a dedicated one.
                if (CodeksConfigManager.haveLicense(7, 13) && (sessionData.User.Id == request.ForUserId || userACL.HasRight(ObjectTypeEnum.OTE_EBolSelfGenerating, ActionsEnum.AE_Show, user.DepartmentId.ToString())))
                {
                    addonTAUserStatsResponse.EBolInfos = UserDocumentsRepository.GetEBolInfoForUser(request.ForUserId, request.DateFrom, request.DateTo);
                }
                // Import commands are included only when the import feature flag is set, and only
                // commands whose result is Ok or UnknownError.
                if (CodeksConfigManager.isImportCommandsEnabled)
                {
                    addonTAUserStatsResponse.Commands = ImportCommandsRepository.GetUserImportCommands(request.ForUserId, request.DateFrom, request.DateTo, new List<ImportCommandResult> { ImportCommandResult.ImportCommandResultOk, ImportCommandResult.ImportCommandResultUnknownError });
                }
                // The trace records the resolved user id and the requested range.
                SaveTraceMessage(ServiceIds.TAUserStatsTAUserStatsRequest, TraceAction.Read, typeof(Fentevo.Domain.User), request.ForUserId, "", ServiceTraceTypes.ServiceTraceTypeObjectId, request.DateFrom, request.DateTo);
                return addonTAUserStatsResponse;
            }
        }

        /// <summary>
        /// Files a new leave announcement for request.ForUserId on behalf of the session user. The
        /// first failing check decides the Status: license -4, person session -1, target exists -9,
        /// caller manages the target -2, addressee choice -12 or -11, required replacement or
        /// middle addressee -15, period -6, statistic -8 or -6, existing absences or presences -13,
        /// day usage -14. On success the announce is inserted, mailed and traced. Status may stay
        /// at 2 from the lunch warning.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/leaveannounce")]
        public AddonLeaveAnnounceResponse LeaveAnnounce(AddonTAUserStatsRequest request)
        {
            // The response is created outside the lock because the success path returns it after
            // the using block has released the lock.
            AddonLeaveAnnounceResponse result = new AddonLeaveAnnounceResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    result.Status = -4;
                    result.Message = "csm_you_do_not_have_license_for_this_product";
                    result.Translated = false;
                    return result;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    result.Status = -1;
                    result.Message = "Invalid session";
                    return result;
                }
                // Unlike GetTAUserStats, there is no fallback to the session user here: ForUserId
                // must name an existing user.
                User user = UsersRepository.GetUser(request.ForUserId);
                if (user == null)
                {
                    result.Status = -9;
                    result.Message = "User does not exist.";
                    return result;
                }
                Session session = sessionData;
                // The target must be among the time-attendance users the caller manages with the
                // announce-for-others right. There is no separate branch for self-filing, so a
                // self request also has to be found in this list.
                if (!UsersRepository.GetUsersForDepartmentManager(session.User.Id, true, ObjectTypeEnum.OTE_LeaveAnnouncesAnnounceForOthers).Any((User u) => u.IsTimeAttendance && u.Id == request.ForUserId))
                {
                    result.Status = -2;
                    result.Message = "User is not department manager.";
                    return result;
                }
                // Without a third addressee, the approver-or-parent lookup must yield at least one
                // recipient; otherwise the request fails with -12.
                if (request.ThirdAddresseeId == 0 && !UsersRepository.GetRecipients(ObjectTypeEnum.OTE_LeaveAnnouncesApproverOrParent, user.DepartmentId, session.User.Id, user.Id, request.ThirdAddresseeId, request.ReplacementUserId).Any())
                {
                    result.Status = -12;
                    result.Message = "csm_no_addressee_selected";
                    result.Translated = false;
                    return result;
                }
                // A chosen third addressee must be among the users holding the third-addressee
                // right on the target's department.
                if (request.ThirdAddresseeId != 0 && !UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.OTE_LeaveAnnouncesThirdAddressee, user.DepartmentId).Any((User u) => u.Id == request.ThirdAddresseeId))
                {
                    result.Status = -11;
                    result.Message = "User is not third addressee.";
                    return result;
                }
                // Both department checks run only when their feature setting is on and the user
                // has a department. Both use Status -15; only the message tells a missing
                // replacement from a missing middle addressee.
                if (TASettings.LeaveAnnouncesReplacementFunctionality && user.DepartmentId > 0)
                {
                    Department department = DepartmentsRepository.Get(user.DepartmentId);
                    if (department.LAReplacementRequired && request.ReplacementUserId == 0)
                    {
                        result.Status = -15;
                        result.Message = "Replacement user is required.";
                        return result;
                    }
                }
                if (TASettings.LeaveAnnouncesMiddleAddresseeFunctionality && user.DepartmentId > 0)
                {
                    Department department = DepartmentsRepository.Get(user.DepartmentId);
                    if (department.LAMiddleAddresseeRequired && request.MiddleAddresseeId == 0)
                    {
                        result.Status = -15;
                        result.Message = "Middle addressee is required.";
                        return result;
                    }
                }
                // now is rounded to whole seconds and reused as DateRequested and for
                // CheckAbsence, so the stored request time and the checked time are the same
                // value.
                DateTime now = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
                DateTime date = now.Date;
                // The period is rejected in four cases: it starts earlier than
                // LeaveAnnouncesDaysInAdvance days from today, its start day is locked for
                // editing, it is reversed, or it ends one year or more after today. With 2 days in
                // advance, a request starting tomorrow fails and one starting in two days passes
                // the first test.
                if (request.DateFrom < date.AddDays(TASettings.LeaveAnnouncesDaysInAdvance) || TAUtils.IsEditingLocked(user.Id, request.DateFrom) || request.DateFrom > request.DateTo || request.DateTo >= date.AddYears(1))
                {
                    result.Status = -6;
                    result.Message = "Period announced is invalid.";
                    return result;
                }
                // The statistic is checked whenever uniform leave is off or a statistic was given.
                // With uniform leave on and StatisticId 0, the check is skipped and the announce
                // is stored with 0, which SendEmail and GetTraceMessage show as the translated
                // leave label.
                if (!TASettings.LeaveAnnouncesUniformLeave || request.StatisticId != 0)
                {
                    // An unknown statistic, or one not marked isAbsent, gives -8.
                    Statistic byId = StatisticsRepository.GetById(request.StatisticId);
                    if (byId == null || !byId.isAbsent)
                    {
                        result.Status = -8;
                        result.Message = "Statistic is invalid.";
                        return result;
                    }
                    DateTime t = new DateTime(2001, 1, 1);
                    // The month and day window below is applied only when both statistic dates are
                    // later than t and CheckLeavePeriods returns false for this statistic, user
                    // and range.
                    if (byId.StatisticStartDate > t && byId.StatisticEndDate > t && !TADailySumRepository.CheckLeavePeriods(byId.Id, user.Id, request.DateFrom, request.DateTo))
                    {
                        // The three flags compare months and days only, never years. Take a
                        // statistic running from day 10 of month 3 to day 20 of month 9. A request
                        // for days 5 to 8 of month 3 has insideMonths false and outsideDays true,
                        // since 10 > 5 in the same month, so it is rejected. A request from month
                        // 4 to month 8 has insideMonths true and passes whatever its days.
                        bool insideMonths = byId.StatisticStartDate.Month < request.DateFrom.Month && request.DateFrom.Month < byId.StatisticEndDate.Month && byId.StatisticStartDate.Month < request.DateTo.Month && request.DateTo.Month < byId.StatisticEndDate.Month;
                        bool outsideDays = (byId.StatisticStartDate.Day > request.DateFrom.Day && byId.StatisticStartDate.Month == request.DateFrom.Month) || (byId.StatisticEndDate.Day < request.DateTo.Day && byId.StatisticEndDate.Month == request.DateTo.Month);
                        bool outsideMonths = !(byId.StatisticStartDate.Month <= request.DateFrom.Month && request.DateFrom.Month <= byId.StatisticEndDate.Month && byId.StatisticStartDate.Month <= request.DateTo.Month && request.DateTo.Month <= byId.StatisticEndDate.Month);
                        if (!insideMonths && (outsideDays || outsideMonths))
                        {
                            result.Status = -6;
                            result.Message = "csm_statistic_now_allowed_in_this_period";
                            result.Translated = false;
                            return result;
                        }
                    }
                }
                TAWorktimesNavigator worktimesNavigator;
                using (user.Locker.ObjectWriteLock())
                {
                    // The navigator is built under the user's lock, with the two extra flags true
                    // and false; only its worktimes are read below.
                    worktimesNavigator = new TAWorktimesNavigator(user.Id, request.DateFrom, request.DateTo, true, false);
                }
                // When lunch orders are removed on absence, any ordered meal in the period sets
                // Status 2 with a warning key, but it does not stop the request and no meal is
                // changed here. A later failure overwrites this status; success leaves it at 2.
                if (CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence)
                {
                    List<Fentevo.Domain.Lunch.LunchUserSelectedMeal> selectedMeals = LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, request.DateFrom, request.DateTo);
                    if (selectedMeals != null && selectedMeals.Count > 0)
                    {
                        List<string> orderedDates = new List<string>();
                        foreach (Fentevo.Domain.Lunch.LunchUserSelectedMeal selectedMeal in selectedMeals)
                        {
                            if (selectedMeal.Status == Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchStatus.LUNCH_STATUS_ORDERED)
                            {
                                // Only meals with the ordered status count toward the warning;
                                // other selected meals are ignored here.
                                orderedDates.Add(selectedMeal.Date.ToShortDateString());
                            }
                        }
                        if (orderedDates.Count > 0)
                        {
                            result.Status = 2;
                            result.Message = "lunch_selected_period_contains_orders_that_will_be_canceled";
                            result.Translated = false;
                        }
                    }
                }
                // Statistic ids are split once into absence and presence sets, so the loop over
                // existing worktimes needs only Contains.
                List<Statistic> all = StatisticsRepository.GetAll();
                List<int> absenceStatIds = all.Where((Statistic stat) => stat.isAbsent).Select((Statistic st) => st.Id).ToList();
                List<int> presenceStatIds = all.Where((Statistic stat) => stat.IsPresenceAnnounce).Select((Statistic st) => st.Id).ToList();
                bool hasAbsences = false;
                bool hasPresences = false;
                List<string> absenceDays = new List<string>();
                List<string> presenceDays = new List<string>();
                // An existing worktime whose statistic is an absence is listed in absenceDays.
                // Otherwise, if its statistic is a presence announce, it is listed in
                // presenceDays. Each entry is the short date plus the statistic description.
                foreach (Worktime worktime in worktimesNavigator.GetWorktimes(request.DateFrom, request.DateTo))
                {
                    if (absenceStatIds.Contains(worktime.StatId))
                    {
                        hasAbsences = true;
                        absenceDays.Add(worktime.startDay.ToShortDateString() + " - " + StatisticsRepository.GetById(worktime.StatId).Description);
                    }
                    else if (presenceStatIds.Contains(worktime.StatId))
                    {
                        hasPresences = true;
                        presenceDays.Add(worktime.startDay.ToShortDateString() + " - " + StatisticsRepository.GetById(worktime.StatId).Description);
                    }
                }
                // Absences are reported first; presences are reported only when the period holds
                // no absences.
                if (hasAbsences)
                {
                    result.Status = -13;
                    // The prefix is translated here into the target user's language and the day
                    // list is appended, so Translated is true, unlike the key-only messages above.
                    result.Message = TranslationManager.Translate("csm_period_contains_absences", "The selected period already contains an absence statistics:", user.Language) + " " + Environment.NewLine + string.Join(Environment.NewLine, absenceDays);
                    result.Translated = true;
                    return result;
                }
                if (hasPresences)
                {
                    result.Status = -13;
                    result.Message = TranslationManager.Translate("csm_period_contains_presences", "The selected period already contains presence statistics:", user.Language) + " " + Environment.NewLine + string.Join(Environment.NewLine, presenceDays);
                    result.Translated = true;
                    return result;
                }
                // The last check before writing is TAUtils.CheckAbsence for the statistic, the
                // range and the rounded time; a false result gives -14 with a message key.
                if (!TAUtils.CheckAbsence(request.ForUserId, request.StatisticId, request.DateFrom, request.DateTo, now))
                {
                    result.SetMessage(-14, "am_invalid_usage_of_days", translated: false);
                    return result;
                }
                // The initial status is ReplacementRequired when the department demands a
                // replacement. Otherwise it is MiddleAddresseeRequired when the department demands
                // a middle addressee, and Requested when it demands neither. The replacement stage
                // therefore comes first, and ProcessLeaveReplacementAnnounce later forwards to the
                // middle-addressee stage.
                AnnounceStatus status = AnnounceStatus.Requested;
                if (TASettings.LeaveAnnouncesReplacementFunctionality && user.DepartmentId > 0)
                {
                    Department department = DepartmentsRepository.Get(user.DepartmentId);
                    if (department.LAReplacementRequired)
                    {
                        status = AnnounceStatus.ReplacementRequired;
                    }
                }
                if (TASettings.LeaveAnnouncesMiddleAddresseeFunctionality && user.DepartmentId > 0)
                {
                    Department department = DepartmentsRepository.Get(user.DepartmentId);
                    if (department.LAMiddleAddresseeRequired && status != AnnounceStatus.ReplacementRequired)
                    {
                        status = AnnounceStatus.MiddleAddresseeRequired;
                    }
                }
                // The owner stays among the mail recipients only when filing for themselves with
                // calendar attachments on and pending-announcement notifications on. In that case
                // 0 is passed in place of the session user's id.
                bool includeOwnerInEmails = request.ForUserId == session.User.Id && SettingsRepository.GetValue("mail_include_ics_calendar_attachement", defaultValue: true) && SettingsRepository.GetValue("mail_ics_notify_pending_announcements", defaultValue: false);
                List<User> recipients = UsersRepository.GetRecipients(ObjectTypeEnum.OTE_LeaveAnnouncesApproverOrParent, user.DepartmentId, includeOwnerInEmails ? 0 : session.User.Id, request.ForUserId, request.ThirdAddresseeId, request.ReplacementUserId, request.MiddleAddresseeId);
                // A new IcsGuid and IcsSequence 0 give the announce its own calendar identity.
                // SendEmail sends sequence 0 with the first calendar attachment and raises it
                // afterwards.
                LeaveAnnounce leaveAnnounce = new LeaveAnnounce
                {
                    UserId = request.ForUserId,
                    ThirdAddresseeId = request.ThirdAddresseeId,
                    ReplacementId = request.ReplacementUserId,
                    MiddleAddresseeId = request.MiddleAddresseeId,
                    DateFrom = request.DateFrom,
                    DateTo = request.DateTo,
                    StatisticId = request.StatisticId,
                    PermitComment = request.Comment,
                    Status = status,
                    RequestedBy = session.User.Id,
                    DateRequested = now,
                    Recipients = string.Join(", ", recipients.Where((User u) => u.Id != session.User.Id).Select((User u) => u.Email).Distinct().OrderBy((string m) => m))
                        .Truncate(254),
                    IcsGuid = Guid.NewGuid().ToString(),
                    IcsSequence = 0
                };
                // SendEmail reads leaveAnnounce.Id for its links and may Update the same record
                // when it raises IcsSequence; both follow this insert.
                LeaveAnnouncesRepository.Insert(leaveAnnounce);
                // isOriginalAnnounceEmail true leaves the "Processed by" line out of the mail.
                result.SentEmail = SendEmail(leaveAnnounce, user, recipients, isOriginalAnnounceEmail: true);
                result.Recipient = leaveAnnounce.Recipients;
                // Passing Ask with null deleted days makes GetTraceMessage write only the status,
                // statistic and dates, with no day list.
                string traceMessage = GetTraceMessage(leaveAnnounce, AbsenceConfirmationAction.AbsenceConfirmationActionAsk, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, null);
                SaveTraceMessage(ServiceIds.TAUserStatsLeaveAnnounce, TraceAction.Write, typeof(Fentevo.Domain.User), leaveAnnounce.UserId, traceMessage, ServiceTraceTypes.ServiceTraceTypeObjectId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo);
            }
            return result;
        }

        /// <summary>
        /// Cancels, or asks to cancel, an announce that the session user owns or filed. A pending
        /// announce becomes Canceled. An approved one is either cancelled with a recompute, or
        /// moved to a cancellation-approval state when that setting is on. An announce waiting for
        /// cancellation approval returns to Approved, which withdraws the request. Any other status
        /// gives -5. The work runs under the user's lock inside a database transaction committed at
        /// the end.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/cancelleaveannounce")]
        public AddonLeaveAnnounceResponse CancelLeaveAnnounce(AddonsProcessLeaveAnnounceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AddonLeaveAnnounceResponse addonLeaveAnnounceResponse = new AddonLeaveAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    addonLeaveAnnounceResponse.Status = -4;
                    addonLeaveAnnounceResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonLeaveAnnounceResponse.Status = -1;
                    addonLeaveAnnounceResponse.Message = "Invalid session";
                    return addonLeaveAnnounceResponse;
                }
                Session session = sessionData;
                LeaveAnnounce leaveAnnounce = LeaveAnnouncesRepository.Select(request.LeaveAnnounceId);
                // Callers who are neither the owner nor the original requester get -5, the same
                // code and message as a missing announce.
                if (leaveAnnounce == null || (leaveAnnounce.UserId != session.User.Id && leaveAnnounce.RequestedBy != session.User.Id))
                {
                    addonLeaveAnnounceResponse.Status = -5;
                    addonLeaveAnnounceResponse.Message = "Invalid leave announce ID";
                    return addonLeaveAnnounceResponse;
                }
                // The owner is loaded so that the user lock, the department flags and the mail all
                // refer to the announce's user rather than the caller.
                User user = UsersRepository.GetUser(leaveAnnounce.UserId);
                if (user == null)
                {
                    addonLeaveAnnounceResponse.Status = -9;
                    addonLeaveAnnounceResponse.Message = "User does not exist.";
                    return addonLeaveAnnounceResponse;
                }
                using (user.Locker.ObjectWriteLock())
                {
                    // Early returns inside the switch leave the using block before Commit is
                    // reached.
                    using (FentevoTransaction fentevoTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        HashSet<DateTime> deletedDays = null;
                        bool sendIcsRequestNotification = false;
                        switch (leaveAnnounce.Status)
                        {
                            case AnnounceStatus.Requested:
                            case AnnounceStatus.ReplacementRequired:
                            case AnnounceStatus.MiddleAddresseeRequired:
                                // Cancelling needs the start to be at least
                                // LeaveAnnouncesDaysInAdvanceToCancel days from today. With 3, an
                                // announce starting in two days cannot be cancelled, but one
                                // starting in three days can.
                                if (leaveAnnounce.DateFrom < DateTime.Today.AddDays(TASettings.LeaveAnnouncesDaysInAdvanceToCancel))
                                {
                                    addonLeaveAnnounceResponse.Status = -6;
                                    addonLeaveAnnounceResponse.Message = "Period announced is invalid.";
                                    return addonLeaveAnnounceResponse;
                                }
                                // A pending announce never changed worktimes, so setting Canceled
                                // and the processor is enough; no recompute runs.
                                leaveAnnounce.Status = AnnounceStatus.Canceled;
                                leaveAnnounce.ProcessedBy = session.User.Id;
                                LeaveAnnouncesRepository.Update(leaveAnnounce);
                                break;
                            case AnnounceStatus.Approved:
                                // Approved announces can be cancelled only when this setting
                                // allows it. The message names the processor by concatenating the
                                // user returned by GetUser.
                                if (!TASettings.LeaveAnnouncesCancelApprovedRequests)
                                {
                                    addonLeaveAnnounceResponse.Status = -7;
                                    addonLeaveAnnounceResponse.Message = "This announce has already been processed by " + UsersRepository.GetUser(leaveAnnounce.ProcessedBy);
                                    return addonLeaveAnnounceResponse;
                                }
                                if (leaveAnnounce.DateFrom < DateTime.Today.AddDays(TASettings.LeaveAnnouncesDaysInAdvanceToCancel))
                                {
                                    addonLeaveAnnounceResponse.Status = -6;
                                    addonLeaveAnnounceResponse.Message = "Period announced is invalid.";
                                    return addonLeaveAnnounceResponse;
                                }
                                // Cancelling an approval rewrites worktimes, so a start day
                                // already locked for editing blocks it.
                                if (TAUtils.IsEditingLocked(leaveAnnounce.UserId, leaveAnnounce.DateFrom))
                                {
                                    addonLeaveAnnounceResponse.Status = -6;
                                    addonLeaveAnnounceResponse.Message = "csm_editing_already_locked";
                                    addonLeaveAnnounceResponse.Translated = false;
                                    return addonLeaveAnnounceResponse;
                                }
                                // With approval required, the status becomes
                                // CanceledApprovalRequired, or CanceledReplacementApprovalRequired
                                // when the department needs a replacement. ProcessedBy is left
                                // unchanged and no recompute runs yet; the days stay approved
                                // until ProcessLeaveAnnounces or ProcessLeaveReplacementAnnounce
                                // acts on the request.
                                if (TASettings.LeaveAnnouncesApproveCancellationOfApprovedRequests)
                                {
                                    leaveAnnounce.Status = AnnounceStatus.CanceledApprovalRequired;
                                    if (TASettings.LeaveAnnouncesReplacementFunctionality && user.DepartmentId > 0)
                                    {
                                        Department department = DepartmentsRepository.Get(user.DepartmentId);
                                        if (department.LAReplacementRequired) leaveAnnounce.Status = AnnounceStatus.CanceledReplacementApprovalRequired;
                                    }
                                    LeaveAnnouncesRepository.Update(leaveAnnounce);
                                }
                                else
                                {
                                    // Direct cancellation writes the status first and then
                                    // recomputes the period. sendIcsRequestNotification makes the
                                    // owner receive the calendar cancellation even when
                                    // pending-announcement notifications are off.
                                    leaveAnnounce.Status = AnnounceStatus.Canceled;
                                    leaveAnnounce.ProcessedBy = session.User.Id;
                                    sendIcsRequestNotification = true;
                                    LeaveAnnouncesRepository.Update(leaveAnnounce);
                                    // The recompute skips manual changes, checks month locking and
                                    // uses a new navigator for the announce's own range.
                                    RecomputeInputInfo recomputeInputInfo = new RecomputeInputInfo
                                    {
                                        CallerSessionData = sessionData,
                                        UserId = leaveAnnounce.UserId,
                                        TraceMasterId = 0,
                                        SkipManual = true,
                                        OverwriteManual = false,
                                        DeleteManual = false,
                                        CheckMonthLocking = true,
                                        StartDay = leaveAnnounce.DateFrom,
                                        EndDay = leaveAnnounce.DateTo,
                                        WorktimesNavigator = new TAWorktimesNavigator(leaveAnnounce.UserId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo)
                                    };
                                    TAUtils.Recompute(recomputeInputInfo);
                                    // The deleted days are kept for GetTraceMessage, which lists
                                    // the days of the range that are missing from this set.
                                    deletedDays = recomputeInputInfo.DeletedDays;
                                }
                                break;
                            case AnnounceStatus.CanceledApprovalRequired:
                            case AnnounceStatus.CanceledReplacementApprovalRequired:
                                // Withdrawing a pending cancellation restores Approved. The
                                // worktimes were not recomputed when the cancellation was
                                // requested, so none are recomputed now.
                                leaveAnnounce.Status = AnnounceStatus.Approved;
                                LeaveAnnouncesRepository.Update(leaveAnnounce);
                                break;
                            default:
                                addonLeaveAnnounceResponse.Status = -5;
                                addonLeaveAnnounceResponse.Message = "Invalid leave announce ID";
                                return addonLeaveAnnounceResponse;
                        }
                        // The owner is included in the mail when cancelling their own announce
                        // with calendar attachments on, and either a direct cancellation happened
                        // or pending notifications are on.
                        bool includeOwnersInUserIcsEmail = leaveAnnounce.UserId == sessionData.User.Id && SettingsRepository.GetValue("mail_include_ics_calendar_attachement", defaultValue: true) && (sendIcsRequestNotification || SettingsRepository.GetValue("mail_ics_notify_pending_announcements", defaultValue: false));
                        List<User> recipients = UsersRepository.GetRecipients(ObjectTypeEnum.OTE_LeaveAnnounceApproversOrParent, user.DepartmentId, includeOwnersInUserIcsEmail ? 0 : sessionData.User.Id, user.Id, leaveAnnounce.ThirdAddresseeId, leaveAnnounce.ReplacementId, leaveAnnounce.MiddleAddresseeId);
                        addonLeaveAnnounceResponse.SentEmail = SendEmail(leaveAnnounce, user, recipients);
                        string traceMessage = GetTraceMessage(leaveAnnounce, AbsenceConfirmationAction.AbsenceConfirmationActionAsk, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, deletedDays);
                        SaveTraceMessage(ServiceIds.TAUserStatsCancelLeaveAnnounce, TraceAction.Write, typeof(Fentevo.Domain.User), leaveAnnounce.UserId, traceMessage, ServiceTraceTypes.ServiceTraceTypeObjectId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo);
                        // The commit follows the mail and the trace, so a failure in either leaves
                        // the transaction uncommitted.
                        fentevoTransaction.Commit();
                    }
                }
                return addonLeaveAnnounceResponse;
            }
        }

        /// <summary>
        /// Returns what the announce form needs for the session user: their own announces, the
        /// users they may file for today, the absence-related statistics, the department flags and
        /// how many days ahead a leave must start.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/leaveannouncestatus")]
        public AddonLeaveAnnounceResponse GetLeaveAnnounceStatus(AddonTAUserStatsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonLeaveAnnounceResponse addonLeaveAnnounceResponse = new AddonLeaveAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    addonLeaveAnnounceResponse.Status = -4;
                    addonLeaveAnnounceResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonLeaveAnnounceResponse.Status = -1;
                    addonLeaveAnnounceResponse.Message = "Invalid session";
                    return addonLeaveAnnounceResponse;
                }
                Session session = sessionData;
                DateTime today = DateTime.Today;
                addonLeaveAnnounceResponse.LeaveAnnounces = LeaveAnnouncesRepository.GetUsersLeaveAnnounces(session.User);
                // The users offered for filing are those the caller may act for under the
                // announce-for-others right as of today.
                addonLeaveAnnounceResponse.LeaveUsers = TADailySumRepository.GetLeaveUsers(session.User.Id, ObjectTypeEnum.OTE_LeaveAnnouncesAnnounceForOthers, today);
                // The statistics offered are those marked absent or whose alias is one of the
                // absence, presence or sick-absence interval codes.
                addonLeaveAnnounceResponse.Statistics = StatisticsRepository.GetAll().FindAll((Statistic s) => s.isAbsent || s.Alias == StatAliasType.IntervalCodeTypeAbsence || s.Alias == StatAliasType.IntervalCodeTypePresence || s.Alias == StatAliasType.IntervalCodeTypeSickAbsence);
                addonLeaveAnnounceResponse.UserId = session.User.Id;
                User localizationUser = session.User;
                // For users without a department, ReplacementRequired and MiddleAddresseeRequired
                // stay at their defaults.
                if (localizationUser != null && localizationUser.DepartmentId > 0)
                {
                    Department department = DepartmentsRepository.Get(localizationUser.DepartmentId);
                    addonLeaveAnnounceResponse.ReplacementRequired = department.LAReplacementRequired;
                    addonLeaveAnnounceResponse.MiddleAddresseeRequired = department.LAMiddleAddresseeRequired;
                }
                // DaysInAdvance is the configured lead plus any days still needed to get past the
                // editing lock. With a lead of 2 and EditingLockMonth 10 days after today, the
                // difference is 11 - 2 = 9, giving 11. If the lock plus one day falls before today
                // plus 2, the difference is negative, Math.Max gives 0 and the result stays 2. The
                // cast drops any fractional day.
                addonLeaveAnnounceResponse.DaysInAdvance = TASettings.LeaveAnnouncesDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1.0) - today.AddDays(TASettings.LeaveAnnouncesDaysInAdvance)).TotalDays, 0.0);
                SaveTraceMessage(ServiceIds.TAUserStatsGetLeaveAnnounceStatus, TraceAction.Read, typeof(Fentevo.Domain.User), session.User.Id);
                return addonLeaveAnnounceResponse;
            }
        }

        /// <summary>
        /// Lists pending announces for the session user, filtered by the client's filter fields,
        /// with the same statistic set as the form. It calls the same repository method as
        /// GetPendingLeaveAnnounces but returns no LeaveUsers.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/getleavereplacementrequests")]
        public AddonLeaveAnnounceResponse GetLeaveReplacementRequests(AddonTAUserStatsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonLeaveAnnounceResponse addonLeaveAnnounceResponse = new AddonLeaveAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    addonLeaveAnnounceResponse.Status = -4;
                    addonLeaveAnnounceResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonLeaveAnnounceResponse.Status = -1;
                    addonLeaveAnnounceResponse.Message = "Invalid session";
                    return addonLeaveAnnounceResponse;
                }
                Session session = sessionData;
                addonLeaveAnnounceResponse.LeaveAnnounces = LeaveAnnouncesRepository.GetPendingLeaveAnnounces(session.User.Id, request.FilterId, request.FilterUser, request.FilterLeaveDays, request.FilterDateRequested, request.FilterDateRequested, request.FilterDateFrom, request.FilterDateTo, request.FilterType, request.FilterComment, request.FilterNotes, request.FilterPUser, request.FilterRecipients, request.FilterRplUser, request.FilterActions);
                addonLeaveAnnounceResponse.Statistics = StatisticsRepository.GetAll().FindAll((Statistic s) => s.isAbsent || s.Alias == StatAliasType.IntervalCodeTypeAbsence || s.Alias == StatAliasType.IntervalCodeTypePresence || s.Alias == StatAliasType.IntervalCodeTypeSickAbsence);
                SaveTraceMessage(ServiceIds.TAUserStatsGetLeaveReplacementRequests, TraceAction.Read, typeof(Fentevo.Domain.User), session.User.Id);
                return addonLeaveAnnounceResponse;
            }
        }

        /// <summary>
        /// Lists possible third addressees for ForUserId or the session user. When the department
        /// requires them, it also lists replacements and middle addressees. Each list holds the
        /// users with the matching right on the department, minus the target, as id and name pairs.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/getthirdaddressees")]
        public AddonLeaveAnnounceResponse GetThirdAddressees(AddonTAUserStatsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonLeaveAnnounceResponse addonLeaveAnnounceResponse = new AddonLeaveAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    addonLeaveAnnounceResponse.Status = -4;
                    addonLeaveAnnounceResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonLeaveAnnounceResponse.Status = -1;
                    addonLeaveAnnounceResponse.Message = "Invalid session";
                    return addonLeaveAnnounceResponse;
                }
                Session session = sessionData;
                // A positive ForUserId selects that user; otherwise the session user's own lists
                // are built.
                int userId = (request.ForUserId > 0) ? request.ForUserId : session.User.Id;
                User user = UsersRepository.GetUser(userId);
                addonLeaveAnnounceResponse.LeaveAddressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.OTE_LeaveAnnouncesThirdAddressee, user.DepartmentId).Where((User u) => u.Id != user.Id).Select((User u) => new LeaveAddressee(u.Id, u.Firstname, u.Lastname))
                    .ToList();
                // Replacement and middle-addressee lists stay unset for users without a
                // department, and when the department does not require them.
                if (user.DepartmentId > 0)
                {
                    Department department = DepartmentsRepository.Get(user.DepartmentId);
                    addonLeaveAnnounceResponse.ReplacementRequired = department.LAReplacementRequired;
                    addonLeaveAnnounceResponse.MiddleAddresseeRequired = department.LAMiddleAddresseeRequired;
                    if (addonLeaveAnnounceResponse.ReplacementRequired)
                    {
                        addonLeaveAnnounceResponse.LeaveReplacement = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.OTE_LeaveAnnouncesReplacement, user.DepartmentId).Where((User u) => u.Id != user.Id).Select((User u) => new LeaveAddressee(u.Id, u.Firstname, u.Lastname))
                            .ToList();
                    }
                    if (addonLeaveAnnounceResponse.MiddleAddresseeRequired)
                    {
                        addonLeaveAnnounceResponse.LeaveMiddleAddressee = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.OTE_LeaveAnnouncesMiddleAddressee, user.DepartmentId).Where((User u) => u.Id != user.Id).Select((User u) => new LeaveAddressee(u.Id, u.Firstname, u.Lastname))
                            .ToList();
                    }
                }
                SaveTraceMessage(ServiceIds.TAUserStatsGetThirdAddresseeList, TraceAction.Read, typeof(Fentevo.Domain.User), userId);
                return addonLeaveAnnounceResponse;
            }
        }

        /// <summary>
        /// Returns the pending announces the caller can act on, with the client's filters.
        /// LeaveUsers holds the users the caller may approve for today under the delegated approver
        /// right.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/getpendingleaveannounces")]
        public AddonLeaveAnnounceResponse GetPendingLeaveAnnounces(AddonTAUserStatsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonLeaveAnnounceResponse addonLeaveAnnounceResponse = new AddonLeaveAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    addonLeaveAnnounceResponse.Status = -4;
                    addonLeaveAnnounceResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonLeaveAnnounceResponse.Status = -1;
                    addonLeaveAnnounceResponse.Message = "Invalid session";
                    return addonLeaveAnnounceResponse;
                }
                Session session = sessionData;
                DateTime today = DateTime.Today;
                addonLeaveAnnounceResponse.LeaveUsers = TADailySumRepository.GetLeaveUsers(session.User.Id, ObjectTypeEnum.OTE_LeaveAnnouncesApproverApproveRejectDelegated, today);
                addonLeaveAnnounceResponse.LeaveAnnounces = LeaveAnnouncesRepository.GetPendingLeaveAnnounces(session.User.Id, request.FilterId, request.FilterUser, request.FilterLeaveDays, request.FilterDateRequested, request.FilterDateRequested, request.FilterDateFrom, request.FilterDateTo, request.FilterType, request.FilterComment, request.FilterNotes, request.FilterPUser, request.FilterRecipients, request.FilterRplUser, request.FilterActions);
                addonLeaveAnnounceResponse.Statistics = StatisticsRepository.GetAll().FindAll((Statistic s) => s.isAbsent || s.Alias == StatAliasType.IntervalCodeTypeAbsence || s.Alias == StatAliasType.IntervalCodeTypePresence || s.Alias == StatAliasType.IntervalCodeTypeSickAbsence);
                SaveTraceMessage(ServiceIds.TAUserStatsGetAuthorizableUsersWithLeaveAnnounce, TraceAction.Read, typeof(Fentevo.Domain.User), session.User.Id);
                return addonLeaveAnnounceResponse;
            }
        }

        /// <summary>
        /// Builds an overview of approved announces and absences for the time-attendance users the
        /// caller may edit in the attendance list. Either of two licenses is enough. DateFrom is
        /// limited as in GetTAUserStats, but by TaLimitAnnounceHistory.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/getabsenceandpremitannounces")]
        public AddonTAUserStatsResponse GetAbsenceAndPremitAnnounces(AddonTAUserStatsRequest request)
        {
            AddonTAUserStatsResponse addonTAUserStatsResponse = new AddonTAUserStatsResponse();

            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 2) && !CodeksConfigManager.haveLicense(7, 3))
                {
                    addonTAUserStatsResponse.Status = -4;
                    addonTAUserStatsResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonTAUserStatsResponse.Translated = false;
                    return addonTAUserStatsResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonTAUserStatsResponse.Status = -1;
                    addonTAUserStatsResponse.Message = "Invalid session";
                    return addonTAUserStatsResponse;
                }
                DateTime today = DateTime.Today;
                DateTime monthStart = new DateTime(today.Year, today.Month, 1);
                // The limit is the first day of the current month moved back
                // TaLimitAnnounceHistory months; an earlier DateFrom gives -10.
                DateTime oldestAllowedDate = monthStart.AddMonths(-TASettings.TaLimitAnnounceHistory);
                if (request.DateFrom < oldestAllowedDate)
                {
                    addonTAUserStatsResponse.Status = -10;
                    addonTAUserStatsResponse.Message = "ta_invalid_period";
                    addonTAUserStatsResponse.Translated = false;
                    return addonTAUserStatsResponse;
                }
                // Only users with IsTimeAttendance are kept. DepartmentName is null when the
                // department lookup returns null.
                addonTAUserStatsResponse.MinimalUsers = (from u in sessionData.GetAllowedUsers(ObjectTypeEnum.OTE_UserAttendanceList, ActionsEnum.AE_Edit)
                                                         where u.IsTimeAttendance
                                                         select new MinimalUser(u.Id, u.Firstname, u.Lastname)
                                                         {
                                                             DepartmentName = DepartmentsRepository.Get(u.DepartmentId)?.FullName
                                                         }).ToList();
                // The ids of exactly these users scope every announce and absence query below.
                List<int> userIds = addonTAUserStatsResponse.MinimalUsers.Select((MinimalUser u) => u.Id).ToList();
                addonTAUserStatsResponse.LeaveUsers = TADailySumRepository.GetLeaveUsers(sessionData.User.Id, ObjectTypeEnum.OTE_UserAttendanceList, today);
                // Permits, overtime, leave and presence announces are requested with pending and
                // ignored entries excluded.
                addonTAUserStatsResponse.Permits = PermitsRepository.GetPermitInfos(userIds, request.DateFrom, request.DateTo, includePending: false, includeIgnored: false);
                addonTAUserStatsResponse.OvertimeAnnounces = OvertimeAnnouncesRepository.GetOvertimeAnnounceInfos(userIds, request.DateFrom, request.DateTo, includePending: false, includeIgnored: false);
                addonTAUserStatsResponse.LeaveAnnounces = LeaveAnnouncesRepository.GetLeaveAnnounceInfos(userIds, request.DateFrom, request.DateTo, includePending: false, includeIgnored: false);
                addonTAUserStatsResponse.PresenceAnnounces = PresenceAnnounceRepository.GetPresenceAnnounceInfos(userIds, request.DateFrom, request.DateTo, includePending: false, includeIgnored: false);
                addonTAUserStatsResponse.WorkIntervals = WorktimesRepository.GetAbsenceDays(userIds, request.DateFrom, request.DateTo);
                // Holidays come from the caller's calendar, not from each listed user's, and only
                // those valid within the requested range are kept.
                addonTAUserStatsResponse.Holidays = HolidayRepository.GetForUser(sessionData.User.Id, today).FindAll((Holiday h) => h.IsValid(request.DateFrom, request.DateTo));
                // Unlike the form lists, this statistic set also includes presence-announce
                // statistics, to match the presence announces returned above.
                addonTAUserStatsResponse.Statistics = StatisticsRepository.GetAll().FindAll((Statistic s) => s.isAbsent || s.IsPresenceAnnounce || s.Alias == StatAliasType.IntervalCodeTypeAbsence || s.Alias == StatAliasType.IntervalCodeTypePresence || s.Alias == StatAliasType.IntervalCodeTypeSickAbsence);
                addonTAUserStatsResponse.Buttons = TimetablesRepository.GetKeypadButtons();
                SaveTraceMessage(ServiceIds.TAUserStatsGetUserList, TraceAction.Read, typeof(Fentevo.Domain.User), sessionData.User.Id, "", ServiceTraceTypes.ServiceTraceTypeObjectId, request.DateFrom, request.DateTo);
                return addonTAUserStatsResponse;
            }
        }

        /// <summary>
        /// Approves or rejects an announce, or settles a cancellation request. request.action must
        /// fit the current status, and actions that change worktimes are blocked by editing locks.
        /// Next the manual-change policy is resolved, the caller's authority is checked, and lunch
        /// orders may be cleared. Then the status is written, and for Approved or CanceledApproved
        /// the period is recomputed. Everything from the navigator onward runs in one transaction
        /// committed at the end.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/processleaveannounce")]
        public AddonLeaveAnnounceResponse ProcessLeaveAnnounces(AddonsProcessLeaveAnnounceRequest request)
        {
            AddonLeaveAnnounceResponse addonLeaveAnnounceResponse = new AddonLeaveAnnounceResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    addonLeaveAnnounceResponse.Status = -4;
                    addonLeaveAnnounceResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonLeaveAnnounceResponse.Status = -1;
                    addonLeaveAnnounceResponse.Message = "Invalid session";
                    return addonLeaveAnnounceResponse;
                }
                Session session = sessionData;
                LeaveAnnounce leaveAnnounce = LeaveAnnouncesRepository.Select(request.LeaveAnnounceId);
                if (leaveAnnounce == null)
                {
                    addonLeaveAnnounceResponse.Status = -5;
                    addonLeaveAnnounceResponse.Message = "Invalid leave announce ID";
                    return addonLeaveAnnounceResponse;
                }
                User user = UsersRepository.GetUser(leaveAnnounce.UserId);
                if (user == null)
                {
                    addonLeaveAnnounceResponse.Status = -9;
                    addonLeaveAnnounceResponse.Message = "User does not exist.";
                    return addonLeaveAnnounceResponse;
                }
                // Allowed transitions: Approved from Requested, or from MiddleAddresseeRequired,
                // where the action is turned into Requested so the middle addressee's approval
                // passes the announce on to the approvers. Rejected is allowed from Requested.
                // CanceledApproved and CanceledRejected are allowed from CanceledApprovalRequired.
                // MiddleAddresseeRejected is allowed from MiddleAddresseeRequired. Anything else
                // gives -3.
                bool validAction;
                switch (request.action)
                {
                    case AnnounceStatus.Approved:
                        // Approving rewrites worktimes from DateFrom, so a locked start day stops
                        // it with -6 before any status check.
                        if (TAUtils.IsEditingLocked(leaveAnnounce.UserId, leaveAnnounce.DateFrom))
                        {
                            addonLeaveAnnounceResponse.Status = -6;
                            addonLeaveAnnounceResponse.Message = "csm_editing_already_locked";
                            addonLeaveAnnounceResponse.Translated = false;
                            return addonLeaveAnnounceResponse;
                        }
                        if (leaveAnnounce.Status == AnnounceStatus.MiddleAddresseeRequired)
                        {
                            // Rewriting request.action also changes what is stored, mailed and
                            // traced below. The announce becomes Requested, and no recompute runs,
                            // because only Approved and CanceledApproved trigger one.
                            request.action = AnnounceStatus.Requested;
                            validAction = true;
                        }
                        else
                        {
                            validAction = leaveAnnounce.Status == AnnounceStatus.Requested;
                        }
                        break;
                    case AnnounceStatus.Rejected:
                        validAction = leaveAnnounce.Status == AnnounceStatus.Requested;
                        break;
                    // Confirming a cancellation also rewrites worktimes, so it gets the same lock
                    // check as approval.
                    case AnnounceStatus.CanceledApproved:
                        if (TAUtils.IsEditingLocked(leaveAnnounce.UserId, leaveAnnounce.DateFrom))
                        {
                            addonLeaveAnnounceResponse.Status = -6;
                            addonLeaveAnnounceResponse.Message = "csm_editing_already_locked";
                            addonLeaveAnnounceResponse.Translated = false;
                            return addonLeaveAnnounceResponse;
                        }
                        validAction = leaveAnnounce.Status == AnnounceStatus.CanceledApprovalRequired;
                        break;
                    case AnnounceStatus.CanceledRejected:
                        validAction = leaveAnnounce.Status == AnnounceStatus.CanceledApprovalRequired;
                        break;
                    case AnnounceStatus.MiddleAddresseeRejected:
                        validAction = leaveAnnounce.Status == AnnounceStatus.MiddleAddresseeRequired;
                        break;
                    default:
                        validAction = false;
                        break;
                }
                if (!validAction)
                {
                    addonLeaveAnnounceResponse.Status = -3;
                    addonLeaveAnnounceResponse.Message = "Invalid processing action";
                    return addonLeaveAnnounceResponse;
                }
                using (user.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction fentevoTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // The navigator is created inside the transaction with both flags true and
                        // is later reused for the recompute.
                        TAWorktimesNavigator tAWorktimesNavigator = new TAWorktimesNavigator(leaveAnnounce.UserId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, true, true);
                        // The configured action wins unless it is Ask; in that case the client's
                        // choice in request.Confirm is used.
                        AbsenceConfirmationAction action = TASettings.LeaveAnnouncesConfirmationAction;
                        if (action == AbsenceConfirmationAction.AbsenceConfirmationActionAsk) action = request.Confirm.Action;
                        bool skipManual = false;
                        bool overwriteManual = false;
                        bool deleteManual = false;
                        switch (action)
                        {
                            // Ask can still be set here only if the client also sent Ask. If the
                            // period has manual changes, Status 1 is returned before anything is
                            // written, so the client can resend with a concrete choice. With no
                            // manual changes it behaves like skip.
                            case AbsenceConfirmationAction.AbsenceConfirmationActionAsk:
                                if (tAWorktimesNavigator.CheckManualChanges(leaveAnnounce.DateFrom, leaveAnnounce.DateTo))
                                {
                                    addonLeaveAnnounceResponse.Status = 1;
                                    return addonLeaveAnnounceResponse;
                                }
                                skipManual = true;
                                break;
                            case AbsenceConfirmationAction.AbsenceConfirmationActionSkipManualChanges:
                                skipManual = true;
                                break;
                            case AbsenceConfirmationAction.AbsenceConfirmationActionOverwriteManualChanges:
                                overwriteManual = true;
                                break;
                            case AbsenceConfirmationAction.AbsenceConfirmationActionResetManualChanges:
                                deleteManual = true;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException("Action", request.Confirm.Action, "Absence confirmation action not supported!");
                        }
                        // Day usage is checked only for approvals, at the navigator's Now.
                        if (request.action == AnnounceStatus.Approved && !TAUtils.CheckAbsence(leaveAnnounce.UserId, leaveAnnounce.StatisticId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, tAWorktimesNavigator.Now))
                        {
                            addonLeaveAnnounceResponse.SetMessage(-14, "am_invalid_usage_of_days", translated: false);
                            return addonLeaveAnnounceResponse;
                        }
                        // Processing one's own announce needs ProcessOwnAbsences. For someone
                        // else's announce, the caller must be the middle addressee, the third
                        // addressee, or a manager of the owner holding the approver right. This
                        // check runs after the manual-change prompt above.
                        if ((sessionData.User.Id == leaveAnnounce.UserId && !session.User.ProcessOwnAbsences) || (sessionData.User.Id != leaveAnnounce.UserId && sessionData.User.Id != leaveAnnounce.MiddleAddresseeId && sessionData.User.Id != leaveAnnounce.ThirdAddresseeId && !UsersRepository.GetUsersForDepartmentManager(session.User.Id, addManager: false, ObjectTypeEnum.OTE_LeaveAnnouncesApprover).Any((User u) => u.Id == leaveAnnounce.UserId)))
                        {
                            addonLeaveAnnounceResponse.Status = -2;
                            addonLeaveAnnounceResponse.Message = "User is not department manager.";
                            return addonLeaveAnnounceResponse;
                        }
                        // Rejections of any kind leave lunch orders alone. Every other accepted
                        // action, including CanceledApproved and the forwarded Requested, changes
                        // the user's meals in the period.
                        if (CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence && request.action != AnnounceStatus.Rejected && request.action != AnnounceStatus.CanceledRejected && request.action != AnnounceStatus.MiddleAddresseeRejected)
                        {
                            List<Fentevo.Domain.Lunch.LunchUserSelectedMeal> selectedMeals = LunchUserSelectedMealsRepository.GetOrderedMenues(user.Id, leaveAnnounce.DateFrom, leaveAnnounce.DateTo);
                            if (selectedMeals != null && selectedMeals.Count > 0)
                            {
                                List<Place> places = new List<Place>();
                                List<Interval> intervals = new List<Interval>();
                                List<string> orderedDates = new List<string>();
                                // Places and intervals are fetched once per distinct id and then
                                // matched to each meal in memory.
                                foreach (int placeId in selectedMeals.Select((Fentevo.Domain.Lunch.LunchUserSelectedMeal lp) => lp.PlaceId).Distinct())
                                {
                                    places.Add(PlacesRepository.GetPlace(placeId));
                                }
                                foreach (int intervalId in selectedMeals.Select((Fentevo.Domain.Lunch.LunchUserSelectedMeal mfp) => mfp.IntervalId).Distinct())
                                {
                                    intervals.Add(TimetablesRepository.GetInterval(intervalId));
                                }
                                foreach (Fentevo.Domain.Lunch.LunchUserSelectedMeal meal in selectedMeals)
                                {
                                    if (meal.Status == Fentevo.Domain.Lunch.LunchUserSelectedMeal.LunchStatus.LUNCH_STATUS_ORDERED)
                                    {
                                        orderedDates.Add(meal.Date.ToShortDateString());
                                    }
                                    // A place or interval that is not found becomes null and is
                                    // passed on as null.
                                    Place place = places.FirstOrDefault((Place lp) => lp.Id == meal.PlaceId);
                                    Interval interval = intervals.FirstOrDefault((Interval li) => li.Id == meal.IntervalId);
                                    // ChangeUserLunch is called for every selected meal, ordered
                                    // or not, with 0 and a list holding only this user. Only
                                    // ordered meals count toward the Status 2 result.
                                    LunchChangesRepository.ChangeUserLunch(meal.Date, place, interval, 0, new List<int> { user.Id });
                                }
                                if (orderedDates.Count > 0)
                                {
                                    addonLeaveAnnounceResponse.Status = 2;
                                }
                            }
                        }
                        // DateProcesed, ProcessedBy, Status and Notes are written before the
                        // recompute and before the mail, which reads Status and Notes.
                        DateTime now = DateTime.Now;
                        leaveAnnounce.DateProcesed = now;
                        leaveAnnounce.ProcessedBy = session.User.Id;
                        leaveAnnounce.Status = request.action;
                        leaveAnnounce.Notes = request.Notes;
                        LeaveAnnouncesRepository.Update(leaveAnnounce);
                        HashSet<DateTime> deletedDays = null;
                        // Only Approved and CanceledApproved touch worktimes. LoadLeaveAnnounces
                        // is called after the Update above, and the recompute uses the
                        // manual-change flags chosen earlier.
                        switch (request.action)
                        {
                            case AnnounceStatus.Approved:
                            case AnnounceStatus.CanceledApproved:
                                tAWorktimesNavigator.LoadLeaveAnnounces();
                                RecomputeInputInfo recomputeInputInfo = new RecomputeInputInfo
                                {
                                    CallerSessionData = sessionData,
                                    UserId = leaveAnnounce.UserId,
                                    TraceMasterId = 0,
                                    SkipManual = skipManual,
                                    OverwriteManual = overwriteManual,
                                    DeleteManual = deleteManual,
                                    CheckMonthLocking = true,
                                    StartDay = leaveAnnounce.DateFrom,
                                    EndDay = leaveAnnounce.DateTo,
                                    WorktimesNavigator = tAWorktimesNavigator
                                };
                                TAUtils.Recompute(recomputeInputInfo);
                                // The deleted days feed GetTraceMessage; they stay null for
                                // actions without a recompute.
                                deletedDays = recomputeInputInfo.DeletedDays;
                                break;
                        }
                        // The owner receives the mail when processing their own announce with
                        // calendar attachments on, if the new status is Approved or
                        // CanceledApproved or pending notifications are on.
                        bool includeCurrentUserInIcsEmail = leaveAnnounce.UserId == sessionData.User.Id && SettingsRepository.GetValue("mail_include_ics_calendar_attachement", defaultValue: true) && (leaveAnnounce.Status is AnnounceStatus.Approved or AnnounceStatus.CanceledApproved || SettingsRepository.GetValue("mail_ics_notify_pending_announcements", defaultValue: false));
                        List<User> recipients = UsersRepository.GetRecipients(ObjectTypeEnum.OTE_LeaveAnnounceApproversOrParent, user.DepartmentId, includeCurrentUserInIcsEmail ? 0 : sessionData.User.Id, user.Id, leaveAnnounce.ThirdAddresseeId, leaveAnnounce.ReplacementId, leaveAnnounce.MiddleAddresseeId);
                        addonLeaveAnnounceResponse.SentEmail = SendEmail(leaveAnnounce, user, recipients);
                        // The resolved action, not the client's, is passed, so the trace names the
                        // manual-change policy actually used.
                        string traceMessage = GetTraceMessage(leaveAnnounce, action, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, deletedDays);
                        SaveTraceMessage(ServiceIds.TAUserStatsProcessLeaveAnnounce, TraceAction.Write, typeof(Fentevo.Domain.User), leaveAnnounce.UserId, traceMessage, ServiceTraceTypes.ServiceTraceTypeObjectId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo);
                        fentevoTransaction.Commit();
                    }
                }
                return addonLeaveAnnounceResponse;
            }
        }

        /// <summary>
        /// Lets the named replacement accept or decline an announce, or answer a cancellation
        /// request. Only leaveAnnounce.ReplacementId may act (-16 otherwise), and an editing lock
        /// on the start day blocks every action. No transaction or recompute is involved; only the
        /// status, notes, mail and trace change.
        /// </summary>
        [HttpPost]
        [Route("addons/tauserstats/processleavereplacementannounce")]
        public AddonLeaveAnnounceResponse ProcessLeaveReplacementAnnounce(AddonsProcessLeaveAnnounceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                AddonLeaveAnnounceResponse addonLeaveAnnounceResponse = new AddonLeaveAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    addonLeaveAnnounceResponse.Status = -4;
                    addonLeaveAnnounceResponse.Message = "csm_you_do_not_have_license_for_this_product";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                if (CurrentSessionType != SessionTypes.Person)
                {
                    addonLeaveAnnounceResponse.Status = -1;
                    addonLeaveAnnounceResponse.Message = "Invalid session";
                    return addonLeaveAnnounceResponse;
                }
                Session session = sessionData;
                LeaveAnnounce leaveAnnounce = LeaveAnnouncesRepository.Select(request.LeaveAnnounceId);
                if (leaveAnnounce == null)
                {
                    addonLeaveAnnounceResponse.Status = -5;
                    addonLeaveAnnounceResponse.Message = "Invalid leave announce ID";
                    return addonLeaveAnnounceResponse;
                }
                User user = UsersRepository.GetUser(leaveAnnounce.UserId);
                if (user == null)
                {
                    addonLeaveAnnounceResponse.Status = -9;
                    addonLeaveAnnounceResponse.Message = "User does not exist.";
                    return addonLeaveAnnounceResponse;
                }
                if (leaveAnnounce.ReplacementId != session.User.Id)
                {
                    addonLeaveAnnounceResponse.Status = -16;
                    addonLeaveAnnounceResponse.Message = "User is not replacement.";
                    return addonLeaveAnnounceResponse;
                }
                if (TAUtils.IsEditingLocked(leaveAnnounce.UserId, leaveAnnounce.DateFrom))
                {
                    addonLeaveAnnounceResponse.Status = -6;
                    addonLeaveAnnounceResponse.Message = "csm_editing_already_locked";
                    addonLeaveAnnounceResponse.Translated = false;
                    return addonLeaveAnnounceResponse;
                }
                // Accepting turns ReplacementRequired into MiddleAddresseeRequired when a middle
                // addressee is set, and into Requested otherwise; declining gives
                // ReplacementRejected. For CanceledReplacementApprovalRequired, the replacement
                // answers with CanceledApprovalRequired, which passes the request to the
                // approvers, or with CanceledReplacementRejected.
                bool validAction;
                switch (request.action)
                {
                    case AnnounceStatus.Requested:
                        if (leaveAnnounce.MiddleAddresseeId != 0)
                        {
                            request.action = AnnounceStatus.MiddleAddresseeRequired;
                            validAction = leaveAnnounce.Status == AnnounceStatus.ReplacementRequired;
                        }
                        else
                        {
                            validAction = leaveAnnounce.Status == AnnounceStatus.ReplacementRequired;
                        }
                        break;
                    case AnnounceStatus.ReplacementRejected:
                        validAction = leaveAnnounce.Status == AnnounceStatus.ReplacementRequired;
                        break;
                    case AnnounceStatus.CanceledApprovalRequired:
                    case AnnounceStatus.CanceledReplacementRejected:
                        validAction = leaveAnnounce.Status == AnnounceStatus.CanceledReplacementApprovalRequired;
                        break;
                    default:
                        validAction = false;
                        break;
                }
                if (!validAction)
                {
                    addonLeaveAnnounceResponse.Status = -3;
                    addonLeaveAnnounceResponse.Message = "Invalid processing action";
                    return addonLeaveAnnounceResponse;
                }
                // The status stored is the possibly rewritten request.action; ProcessedBy and
                // DateProcesed are not changed by the replacement.
                leaveAnnounce.Status = request.action;
                leaveAnnounce.Notes = request.Notes;
                LeaveAnnouncesRepository.Update(leaveAnnounce);
                // The session user's id is passed to keep the replacement out of the recipients.
                List<User> recipients = UsersRepository.GetRecipients(ObjectTypeEnum.OTE_LeaveAnnounceApproversOrParent, user.DepartmentId, session.User.Id, user.Id, leaveAnnounce.ThirdAddresseeId, leaveAnnounce.ReplacementId, leaveAnnounce.MiddleAddresseeId);
                addonLeaveAnnounceResponse.SentEmail = SendEmail(leaveAnnounce, user, recipients);
                string traceMessage = GetTraceMessage(leaveAnnounce, AbsenceConfirmationAction.AbsenceConfirmationActionAsk, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, null);
                SaveTraceMessage(ServiceIds.TAUserStatsProcessLeaveReplacementAnnounce, TraceAction.Write, typeof(Fentevo.Domain.User), leaveAnnounce.UserId, traceMessage, ServiceTraceTypes.ServiceTraceTypeObjectId, leaveAnnounce.DateFrom, leaveAnnounce.DateTo);
                return addonLeaveAnnounceResponse;
            }
        }

        /// <summary>
        /// Mails the announce's current state to the recipients; each return statement returns
        /// true. Recipients are grouped by whether they are the announced user and by language.
        /// Each group gets one mail: a translated HTML body, a link chosen by role and status, and,
        /// when calendar attachments apply, an iCalendar attachment. After all groups are sent,
        /// IcsSequence is raised once and saved, so the next mail for this announce carries a
        /// higher sequence.
        /// </summary>
        private bool SendEmail(LeaveAnnounce leaveAnnounce, User user, List<User> recipients, bool isOriginalAnnounceEmail = false, List<string> canceledMeals = null)
        {
            // With the setting off, nothing is sent and IcsSequence is left unchanged.
            if (!SettingsRepository.GetValue("mail_send_on_approval_or_rejection", defaultValue: true)) return true;

            // An empty recipient list is logged and treated as done, again without touching
            // IcsSequence.
            if (recipients.Count == 0)
            {
                log.LogMessage(Message.MESSAGE_CSENGINE_LOGIC_EMAIL_NO_RECIPIENTS, "No email recipients for " + user + ".", "Id = " + leaveAnnounce.Id, "SendEmail");
                return true;
            }
            string statisticName;
            // StatisticId 0 shows the translated leave label in the default language. Otherwise
            // the statistic's ToString is used, or the raw id when the statistic no longer exists.
            if (leaveAnnounce.StatisticId == 0)
            {
                statisticName = TranslationManager.Translate("mm_leave", null, CodeksConfigManager.codeksDefaultLanguage);
            }
            else
            {
                Statistic byId = StatisticsRepository.GetById(leaveAnnounce.StatisticId);
                statisticName = (byId?.ToString() ?? leaveAnnounce.StatisticId.ToString());
            }
            bool doNotSendLinks = SettingsRepository.GetValue("mail_do_not_send_links", defaultValue: false);
            // A calendar attachment needs the setting, a non-empty IcsGuid and a non-null
            // IcsSequence.
            bool includeIcs = SettingsRepository.GetValue("mail_include_ics_calendar_attachement", defaultValue: true) && !string.IsNullOrEmpty(leaveAnnounce.IcsGuid) && leaveAnnounce.IcsSequence is not null;
            // When pending announcements are not sent as calendar entries, only these states get
            // one: a cancellation or rejection once a calendar mail was already sent (sequence
            // above 0), an approval while the sequence is 0 or 1, and CanceledApproved in all
            // cases. Example: an announce filed with the setting off keeps sequence 0; approval
            // then sends sequence 0 and raises it to 1; a later confirmed cancellation sends
            // sequence 1.
            if (includeIcs && !SettingsRepository.GetValue("mail_ics_notify_pending_announcements", defaultValue: false))
            {
                switch (leaveAnnounce.Status)
                {
                    case AnnounceStatus.Canceled:
                    case AnnounceStatus.Rejected:
                    case AnnounceStatus.ReplacementRejected:
                    case AnnounceStatus.MiddleAddresseeRejected:
                        if (leaveAnnounce.IcsSequence == 0)
                        {
                            includeIcs = false;
                        }
                        break;
                    case AnnounceStatus.Approved:
                        if (leaveAnnounce.IcsSequence > 1)
                        {
                            includeIcs = false;
                        }
                        break;
                    case AnnounceStatus.CanceledApproved:
                        break;
                    default:
                        includeIcs = false;
                        break;
                }
            }
            // Grouping by the pair lets the announced user get a link to their own announces page
            // while others get a processing link, and each language gets its own translation.
            foreach (IGrouping<Tuple<bool, string>, User> grouping in from u in recipients
                                                                      group u by Tuple.Create(u.Id == user.Id, u.Language))
            {
                // A group with an empty language falls back to the configured default language.
                string defaultLanguage = CodeksConfigManager.codeksDefaultLanguage;
                if (!string.IsNullOrEmpty(grouping.Key.Item2))
                {
                    defaultLanguage = grouping.Key.Item2;
                }
                string subject = TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage) + " (" + user.LastAndFirstName + ")";
                // The calendar summary puts the name first, while the mail subject puts the
                // translated title first.
                string icsSummary = (includeIcs ? (user.LastAndFirstName + " - " + TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage)) : string.Empty);
                string url = string.Empty;
                string line = TranslationManager.Translate("mm_user", "user", defaultLanguage) + " " + user.LastAndFirstName + " " + TranslationManager.Translate("csm_has_announced_absence", "has announced absence", defaultLanguage);
                // Two bodies are written side by side. The HTML mail goes through stringWriter,
                // whose NewLine is <br>. For calendars, a plain text goes through stringWriter2,
                // whose NewLine is the two characters backslash and n used for line breaks in
                // iCalendar text. The ?. calls skip the second writer when no attachment is built.
                StringBuilder stringBuilder = new StringBuilder(line, 768);
                StringBuilder stringBuilder2 = (includeIcs ? new StringBuilder(line, 512) : null);
                StringWriter stringWriter = new StringWriter(stringBuilder)
                {
                    NewLine = "<br>"
                };
                StringWriter stringWriter2 = ((!includeIcs) ? null : new StringWriter(stringBuilder2)
                {
                    NewLine = "\\n"
                });
                // ".<br>" followed by the writer's own NewLine leaves an empty line after the
                // opening sentence; the plain text gets the same through its escaped newline.
                stringWriter.WriteLine(".<br>");
                stringWriter2?.WriteLine(".\\n");
                // The "g" format prints the short date and short time of the request in the
                // current culture.
                line = TranslationManager.Translate("am_permit_date_requested", "Date requestes", defaultLanguage) + ": " + leaveAnnounce.DateRequested.ToString("g");
                stringWriter.WriteLine(line);
                stringWriter2?.WriteLine(line);
                line = TranslationManager.Translate("am_stat_absence_date_period", "Absence period", defaultLanguage) + ": " + leaveAnnounce.DateFrom.ToLongDateString() + " - " + leaveAnnounce.DateTo.ToLongDateString();
                stringWriter.WriteLine(line);
                stringWriter2?.WriteLine(line);
                line = TranslationManager.Translate("am_permit_exit_reason", "Type of absence", defaultLanguage) + ": " + statisticName;
                stringWriter.WriteLine(line);
                stringWriter2?.WriteLine(line);
                if (!string.IsNullOrEmpty(leaveAnnounce.PermitComment))
                {
                    line = TranslationManager.Translate("am_permit_comment", "Comment", defaultLanguage) + ": " + leaveAnnounce.PermitComment;
                    // Comments and notes are user text, so they are HTML-encoded for the mail body
                    // only; the calendar text gets them unencoded.
                    stringWriter.WriteLine(System.Net.WebUtility.HtmlEncode(line));
                    stringWriter2?.WriteLine(line);
                }

                // The requester is looked up even when it is the announced user; in that case only
                // one "Announced by" line with the user's own name is written.
                User user2 = UsersRepository.GetUser(leaveAnnounce.RequestedBy);
                if (leaveAnnounce.RequestedBy == user.Id)
                {
                    line = TranslationManager.Translate("am_announced_by", "Announced by", defaultLanguage) + ": " + user.LastAndFirstName;
                    stringWriter.WriteLine(line);
                    stringWriter2?.WriteLine(line);
                }
                else
                {
                    // When someone filed on the user's behalf, both the requester and the
                    // announced user are named; a missing requester leaves the name empty.
                    line = TranslationManager.Translate("am_announced_by", "Announced by", defaultLanguage) + ": " + user2?.LastAndFirstName;
                    stringWriter.WriteLine(line);
                    stringWriter2?.WriteLine(line);
                    line = TranslationManager.Translate("am_announced_for", "Announced for", defaultLanguage) + ": " + user.LastAndFirstName;
                    stringWriter.WriteLine(line);
                    stringWriter2?.WriteLine(line);
                }

                stringWriter.WriteLine();
                stringWriter2?.WriteLine();
                // The status is translated through the key "am_stat_" plus the lower-case status
                // name; an unknown key shows "?".
                line = TranslationManager.Translate("am_stat_status", "Status", defaultLanguage) + ": " + TranslationManager.Translate("am_stat_" + leaveAnnounce.Status.DeclaredName().ToLower(), "?", defaultLanguage);
                stringWriter.WriteLine(line);
                stringWriter2?.WriteLine(line);
                // The first mail for a new announce omits "Processed by"; later mails name the
                // session user who triggered them.
                if (!isOriginalAnnounceEmail)
                {
                    line = TranslationManager.Translate("am_processed_by", "Processed by", defaultLanguage) + ": " + sessionData.LastAndFirstName;
                    stringWriter.WriteLine(line);
                    stringWriter2?.WriteLine(line);
                }

                if (!string.IsNullOrEmpty(leaveAnnounce.Notes))
                {
                    line = TranslationManager.Translate("am_permit_notes", "Notes", defaultLanguage) + ": " + leaveAnnounce.Notes;
                    stringWriter.WriteLine(System.Net.WebUtility.HtmlEncode(line));
                    stringWriter2?.WriteLine(line);
                }

                stringWriter.WriteLine();
                stringWriter2?.WriteLine();
                // canceledMeals adds one warning line when it holds any entry; a null list adds
                // nothing.
                if (canceledMeals?.Count > 0)
                {
                    line = TranslationManager.Translate("lunch_selected_period_contains_orders_that_will_be_canceled", "Selected period contains lunch orders that will be canceled", defaultLanguage);
                    stringWriter.WriteLine(line);
                    stringWriter2?.WriteLine(line);
                }
                // With links disabled, only a hint text is written and url stays empty, so the
                // calendar entry gets no URL either. Otherwise the announced user gets the page
                // listing their own announces.
                if (doNotSendLinks)
                {
                    line = TranslationManager.Translate("csm_edit_absence_permission", "Edit absence permission in Codeks application.", defaultLanguage);
                    stringWriter.WriteLine(line);
                    stringWriter2?.WriteLine(line);
                }
                else if (grouping.Key.Item1)
                {
                    url = TASettings.ServerURL + "/addons/announces/showannounces.html";
                    stringWriter.WriteLine("<a href=\"" + url + "\">" + TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage) + "</a>");
                    stringWriter2?.WriteLine(TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage) + ": " + url);
                }
                else
                {
                    // Other recipients get the replacement page for replacement-related statuses
                    // and the pending-announces page for all others, both with the announce id.
                    switch (leaveAnnounce.Status)
                    {
                        case AnnounceStatus.ReplacementRequired:
                        case AnnounceStatus.ReplacementRejected:
                        case AnnounceStatus.CanceledReplacementApprovalRequired:
                        case AnnounceStatus.CanceledReplacementRejected:
                            url = TASettings.ServerURL + "/addons/announces/leavereplacement.html?id=" + leaveAnnounce.Id;
                            stringWriter.WriteLine("<a href=\"" + url + "\">" + TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage) + "</a>");
                            stringWriter2?.WriteLine(TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage) + ": " + url);
                            break;
                        default:
                            url = TASettings.ServerURL + "/addons/announces/showpendingannounces.html?id=" + leaveAnnounce.Id;
                            stringWriter.WriteLine("<a href=\"" + url + "\">" + TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage) + "</a>");
                            stringWriter2?.WriteLine(TranslationManager.Translate("am_menu_announce_absence", "Announce absence", defaultLanguage) + ": " + url);
                            break;
                    }
                }
                // The HTML description for the calendar is taken before the automated-message
                // footer is added, so only the mail body carries that footer.
                string icsDescription = includeIcs ? stringBuilder.ToString() : string.Empty;
                stringWriter.WriteLine();
                stringWriter.Write(TranslationManager.Translate("csm_this_is_an_automated_message", "This is an automated message, please do not reply to it.", defaultLanguage));
                // Logged once per recipient group, just before that group's mail goes out.
                log.LogMessage(Message.MESSAGE_CSENGINE_LOGIC_EMAIL_SENDING, "Sending email for " + user + ".", "Id = " + leaveAnnounce.Id, "SendEmail");
                if (includeIcs)
                {
                    // The attachment is built per group because summary, text and link depend on
                    // the group's language and role; every group carries the same sequence number.
                    MailResource calendarMailResource = CreateIcsAttachment(leaveAnnounce, icsSummary, url, stringBuilder2.ToString(), icsDescription);
                    List<MailResource> a = new List<MailResource> { calendarMailResource };
                    MailManager.Send(null, from u in grouping
                                           select u.Email, subject, stringBuilder.ToString(), isHtml: true, a);
                }
                else
                {
                    MailManager.Send(null, from u in grouping
                                           select u.Email, subject, stringBuilder.ToString(), true, Array.Empty<string>());
                }
            }
            // The sequence is raised once per call, after all groups, and stored with a separate
            // Update.
            if (includeIcs)
            {
                leaveAnnounce.IcsSequence++;
                LeaveAnnouncesRepository.Update(leaveAnnounce);
            }
            return true;
        }

        /// <summary>
        /// Routed under addons/tausers and, unlike the other endpoints here, it checks neither
        /// license nor session type. With a positive ForUserId it returns the workday count of the
        /// range, the TA start date and the navigator's daily-sum settings, periods and sums for
        /// that user. Otherwise it returns an empty response. A missing user gives -9, and the
        /// trace is written for both other outcomes with ForUserId as given.
        /// </summary>
        [HttpPost]
        [Route("addons/tausers/getabsencedays")]
        public AddonAbsenceDaysResponse GetAbsenceDays(AddonTAUserStatsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonAbsenceDaysResponse addonAbsenceDaysResponse = new AddonAbsenceDaysResponse();
                if (request.ForUserId > 0)
                {
                    User user = UsersRepository.GetUser(request.ForUserId);
                    if (user == null)
                    {
                        addonAbsenceDaysResponse.Status = -9;
                        addonAbsenceDaysResponse.Message = "User does not exist.";
                        return addonAbsenceDaysResponse;
                    }
                    // The user's object lock is held while the navigator is built and all its
                    // values are copied into the response.
                    using (user.Locker.ObjectWriteLock())
                    {
                        TAWorktimesNavigator tAWorktimesNavigator = new TAWorktimesNavigator(user.Id, request.DateFrom, request.DateTo);
                        addonAbsenceDaysResponse.AbsenceDays = tAWorktimesNavigator.GetWorkdayCount(request.DateFrom, request.DateTo);
                        addonAbsenceDaysResponse.TAStartDate = tAWorktimesNavigator.User.TAStartDate;
                        addonAbsenceDaysResponse.TADailySumSettings = tAWorktimesNavigator.DailySumSettings;
                        addonAbsenceDaysResponse.TADailySumPeriods = tAWorktimesNavigator.DailySumPeriods;
                        addonAbsenceDaysResponse.TADailySums = tAWorktimesNavigator.DailySums;
                    }
                }
                SaveTraceMessage(ServiceIds.TAUserStatsGetAbsenceDays, TraceAction.Read, typeof(Fentevo.Domain.User), request.ForUserId);
                return addonAbsenceDaysResponse;
            }
        }

        /// <summary>
        /// Builds the audit text "status statistic from date to date" in the default language with
        /// the default short date pattern. dateFrom and dateTo only drive the day list. When
        /// deletedDays is non-null and smaller than the number of days in the range, the
        /// confirmation action and every day of the range not in deletedDays are appended. Example:
        /// a three-day range with one deleted day gives 1 &lt; 3, so the other two days are listed.
        /// </summary>
        private static string GetTraceMessage(LeaveAnnounce leaveAnnounce, AbsenceConfirmationAction confirmationAction, DateTime dateFrom, DateTime dateTo, HashSet<DateTime> deletedDays)
        {
            string statisticName;
            if (leaveAnnounce.StatisticId == 0)
            {
                statisticName = TranslationManager.Translate("mm_leave", null, CodeksConfigManager.codeksDefaultLanguage);
            }
            else
            {
                Statistic byId = StatisticsRepository.GetById(leaveAnnounce.StatisticId);
                statisticName = (byId?.ToString() ?? leaveAnnounce.StatisticId.ToString());
            }
            string message = string.Join(" ", TranslationManager.Translate("am_stat_" + leaveAnnounce.Status.DeclaredName().ToLower(), CodeksConfigManager.codeksDefaultLanguage), statisticName, TranslationManager.Translate("mm_from", CodeksConfigManager.codeksDefaultLanguage).ToLower(), leaveAnnounce.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern), TranslationManager.Translate("mm_to", CodeksConfigManager.codeksDefaultLanguage).ToLower(), leaveAnnounce.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern));
            // For a null set the lifted comparison is false, so callers passing null get no day
            // list; a set covering the whole range also adds nothing.
            if (deletedDays?.Count < (dateTo.Date - dateFrom.Date).Days + 1)
            {
                List<DateTime> days = new List<DateTime>();
                // The loop runs over calendar days from dateFrom to dateTo inclusive, with times
                // dropped.
                for (DateTime date = dateFrom.Date; date <= dateTo.Date; date = date.AddDays(1.0))
                    if (!deletedDays.Contains(date)) days.Add(date);
                message = message + ", " + GetAbsenceConfirmationActionTranslation(confirmationAction);
                message = message + ": " + string.Join(", ",days.Select((DateTime d) => d.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
            }
            return message;
        }

        /// <summary>
        /// Maps the confirmation action to its translated label in the default language. Ask and
        /// any value not listed fall back to the skip-manual-changes label, matching the skip
        /// behaviour that Ask takes when there are no manual changes.
        /// </summary>
        private static string GetAbsenceConfirmationActionTranslation(AbsenceConfirmationAction confirmationAction)
        {
            return confirmationAction switch
            {
                AbsenceConfirmationAction.AbsenceConfirmationActionSkipManualChanges => TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage),
                AbsenceConfirmationAction.AbsenceConfirmationActionOverwriteManualChanges => TranslationManager.Translate("am_stat_overwrite_manual_changes", CodeksConfigManager.codeksDefaultLanguage),
                AbsenceConfirmationAction.AbsenceConfirmationActionResetManualChanges => TranslationManager.Translate("am_stat_reset_manual_changes", CodeksConfigManager.codeksDefaultLanguage),
                _ => TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage),
            };
        }

        /// <summary>
        /// Builds the calendar attachment from the announce's state. Canceled, Rejected,
        /// ReplacementRejected, CanceledApproved and MiddleAddresseeRejected produce CANCEL with
        /// status CANCELLED. Pending states give TENTATIVE, and Approved and the rejected
        /// cancellations give CONFIRMED; both use PUBLISH, or REQUEST when the setting asks for it.
        /// A status outside these groups leaves method and status empty. The sender name and
        /// address come from settings.
        /// </summary>
        private static MailResource CreateIcsAttachment(LeaveAnnounce leaveAnnounce, string summary, string url, string description, string htmlDescription)
        {
            string senderName = SettingsRepository.GetValue("mail_name", string.Empty);
            string senderEmail = SettingsRepository.GetValue("mail_sender", string.Empty);
            string method = string.Empty;
            string status = string.Empty;
            // REQUEST is possible only for updates: with sequence 0, the first calendar mail for
            // an announce always uses PUBLISH or CANCEL.
            bool useRequestMethod = (leaveAnnounce.IcsSequence > 0 ? SettingsRepository.GetValue("mail_ics_use_method_request_for_changes", defaultValue: false) : false);
            switch (leaveAnnounce.Status)
            {
                case AnnounceStatus.Canceled:
                case AnnounceStatus.Rejected:
                case AnnounceStatus.ReplacementRejected:
                case AnnounceStatus.CanceledApproved:
                case AnnounceStatus.MiddleAddresseeRejected:
                    method = "CANCEL";
                    status = "CANCELLED";
                    break;
                case AnnounceStatus.Requested:
                case AnnounceStatus.ReplacementRequired:
                case AnnounceStatus.CanceledApprovalRequired:
                case AnnounceStatus.CanceledReplacementApprovalRequired:
                case AnnounceStatus.MiddleAddresseeRequired:
                    method = ((!useRequestMethod) ? "PUBLISH" : "REQUEST");
                    status = "TENTATIVE";
                    break;
                case AnnounceStatus.Approved:
                case AnnounceStatus.CanceledRejected:
                case AnnounceStatus.CanceledReplacementRejected:
                    method = ((!useRequestMethod) ? "PUBLISH" : "REQUEST");
                    status = "CONFIRMED";
                    break;
            }
            // The same IcsGuid across mails, together with the growing sequence, lets a calendar
            // client treat later mails as updates of one entry.
            byte[] content = IcsUtils.CreateIcsContent(method, leaveAnnounce.IcsGuid, leaveAnnounce.IcsSequence, status, leaveAnnounce.DateFrom, leaveAnnounce.DateTo, senderName, senderEmail, summary, url, description, htmlDescription);
            ContentType contentType = new ContentType("text", "calendar")
            {
                Charset = Encoding.UTF8.WebName
            };
            // The method is repeated as a Content-Type parameter of the text/calendar part, as the
            // iCalendar mail transport convention expects.
            contentType.Parameters.Add("method", method);
            return new MailResource("calendar.ics", null, contentType, content, false, false);
        }
    }
}
