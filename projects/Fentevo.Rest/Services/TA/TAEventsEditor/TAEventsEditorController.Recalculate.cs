/*
 * Exposes HTTP endpoints that rework time-attendance data. One endpoint recomputes a single day's
 * events for one user, and another recomputes a period for many users in parallel. A third runs
 * the yearly leave transfer, and a fourth writes hand-entered drive and lunch counts together with
 * daily-sum balances. The write handlers share one sequence: take the global write lock from
 * LockManager, then the user's own object write lock, then make their changes. They also record a
 * change entry through TaTraceRerpository and a trace message through SaveTraceMessage. The
 * recompute and year-transfer handlers do this inside a database transaction that is committed
 * only after every step has returned normally.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    public partial class TAEventsEditorController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Recomputes one day (startDate) for ForUserId. The checks run in this order: mandatory
        /// reason, license and session, then rights. Any failed check returns before a lock is
        /// taken. The last rights argument is the negation of deleteManual, so a delete-manual
        /// request passes false there.
        /// </summary>
        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/recalculatedayevents")]
        public TAEventsEditorResponse RecalculateDayEvents(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();

            // When MandatoryReasonForChanges is on, Notes that are null, empty or only whitespace
            // are rejected with code -52 and the key ta_missing_mandatory_change_reason.
            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
                return response;
            }

            if (!checkLicenseAndSession(ref response))
            {
                return response;
            }

            if (!checkRights(ref response, ActionsEnum.Edit, request.startDate, request.ForUserId, !request.deleteManual))
            {
                return response;
            }

            // The global write lock is taken before the per-user lock. The other handlers use the
            // same order, so the two locks are always nested the same way.
            using (LockManager.Locker.WriteLock())
            {
                // An unknown user gets status Err and a message naming the requested id, and
                // nothing is written.
                var forUser = FentevoObjectCollection<User>.GetIfSet(request.ForUserId);
                if (forUser == null)
                {
                    response.Status = (int)ResponseStatusType.Err;
                    response.Message = "Unkonwn userId: " + request.ForUserId;
                    return response;
                }
                // The month-lock check runs only when the session enables CheckMonthLocking, and
                // it tests startDate alone.
                if (this.sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(request.ForUserId, request.startDate))
                {
                    response.Status = (int)ResponseStatusType.TA_EditingAlreadyLocked;
                    response.Message = "csm_editing_already_locked";
                    response.Translated = false;
                    return response;
                }

                Log("TAEventsEditorService.RecalculateDayEvents: UserId=" + request.ForUserId + ", StartDate=" + request.startDate);

                using (forUser.Locker.ObjectWriteLock())
                {
                    // The change entry, the recompute and the trace message all sit inside this
                    // transaction. Commit is reached only if none of them throws.
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // The change entry is added before the recompute, within the same
                        // transaction.
                        var changeInfo = FillBasicChangeInfo(request, forUser);
                        TaTraceRerpository.Add(changeInfo);

                        // StartDay and EndDay are both startDate, so the recompute covers exactly
                        // one day. The navigator is built over the same single-day range, and its
                        // last flag is true whenever any of skipManual, overwriteManual or
                        // deleteManual is set.
                        RecomputeInputInfo recomputeInfo = new RecomputeInputInfo
                        {
                            CallerSessionData = this.sessionData,
                            UserId = request.ForUserId,
                            StartDay = request.startDate,
                            EndDay = request.startDate,
                            SkipManual = request.skipManual,
                            OverwriteManual = request.overwriteManual,
                            DeleteManual = request.deleteManual,
                            CheckMonthLocking = this.sessionData.CheckMonthLocking,
                            WorktimesNavigator = new TAWorktimesNavigator(request.ForUserId, request.startDate, request.startDate, true, request.skipManual || request.overwriteManual || request.deleteManual)
                        };
                        TAUtils.Recompute(recomputeInfo);

                        // The trace text is translated into the default language and carries the
                        // date in the short date pattern plus both flags. For example, it ends
                        // with " skip manual: True delete manual: False".
                        string traceMessage = TranslationManager.Translate("am_stat_recalculate_events", CodeksConfigManager.codeksDefaultLanguage) + " for: " + request.startDate.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " skip manual: " + request.skipManual + " delete manual: " + request.deleteManual;
                        SaveTraceMessage(ServiceIds.TATauserstatsRecalculatedayevents, TraceAction.Done, typeof(User),
                            request.ForUserId, traceMessage, ServiceTraceTypes.Normal, request.startDate, request.startDate);

                        transaction.Commit();

                        // This is set after Commit and holds exactly one entry, built from the
                        // recomputeInfo that was passed to Recompute.
                        response.RecomputeResults = new()
                        {
                            recomputeInfo.ToRecomputeResult()
                        };
                    }

                    return response;
                }
            }
        }

        /// <summary>
        /// Recomputes DateFrom through DateTo for every id in UserIds. The order here is license
        /// and session first, then rights over the whole UserIds list, then the mandatory reason.
        /// Each user runs on a parallel worker with its own lock and transaction.
        /// </summary>
        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/recalculateperiodevents")]
        public TAEventsEditorResponse RecalculatePeriodEvents(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            if (!checkLicenseAndSession(ref response))
            {
                return response;
            }

            if (!checkRights(ref response, ActionsEnum.Edit, request.DateFrom, request.UserIds, !request.deleteManual))
            {
                return response;
            }

            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                // Besides the -52 message, UserAttendanceData is cleared so the client gets no
                // attendance payload.
                response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
                response.UserAttendanceData = null;
                return response;
            }

            // All requested ids are logged joined with ", ".
            Log("TAEventsEditorService.RecalculatePeriodEvents: UserIds=(" + string.Join(", ", request.UserIds) + "), DateFrom=" + request.DateFrom + ", DateTo=" + request.DateTo);

            // The global write lock is held for the whole parallel run. The workers take only
            // their per-user locks beneath it.
            using (LockManager.Locker.WriteLock())
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                // The trace text is built once and reused by every user's trace and by the final
                // summary trace.
                string traceMessage = TranslationManager.Translate("takit_recalculate_period", CodeksConfigManager.codeksDefaultLanguage) + " From: "
                    + request.DateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " to: " + request.DateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " skip manual: " + request.skipManual +
                    " delete manual: " + request.deleteManual;

                // Workers add results from several threads, so a concurrent bag is used. The final
                // order of results need not follow the order of UserIds.
                ConcurrentBag<RecomputeInputInfo> bagOfResults = new();
                // The options built from MaxParallelThreads are passed to Parallel.ForEach to
                // bound how many users are processed at once.
                OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                Parallel.ForEach<int>(request.UserIds, operationData.parallelOptions, userId =>
                {
                    // The per-user input is prepared before the lookup. Its WorktimesNavigator is
                    // attached only after the month-lock check passes.
                    RecomputeInputInfo info = new RecomputeInputInfo
                    {
                        CallerSessionData = this.sessionData,
                        UserId = userId,
                        StartDay = request.DateFrom,
                        EndDay = request.DateTo,
                        SkipManual = request.skipManual,
                        OverwriteManual = request.overwriteManual,
                        DeleteManual = request.deleteManual,
                        CheckMonthLocking = this.sessionData.CheckMonthLocking
                    };

                    // Returning here ends only this user's iteration, and the other users are
                    // still processed. The shared response keeps the Err status even if every
                    // other user succeeds.
                    var forUser = FentevoObjectCollection<User>.GetIfSet(userId);
                    if (forUser == null)
                    {
                        response.Status = (int)ResponseStatusType.Err;
                        response.Message = "Unkonwn userId: " + userId;
                        return;
                    }

                    using (forUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            // The month lock is checked per user against DateFrom, inside the
                            // transaction but before any write. A locked user returns without
                            // recompute or Commit.
                            if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(userId, request.DateFrom))
                            {
                                // Several workers can hit locked users at once, so updates to the
                                // shared response are serialized on it. The first locked user
                                // creates the message list with its header, and later ones only
                                // append their names. For example, if two users are locked, the
                                // message is the header followed by both names, in whichever order
                                // their threads arrived.
                                lock (response)
                                {
                                    if (response.ClientMessage == null)
                                    {
                                        response.Status = (int)ResponseStatusType.TA_EditingAlreadyLocked;
                                        response.ClientMessage = new List<MessageToTranslate>();
                                        response.AddMessagePart(new MessageToTranslate("Period locked for users:" + Environment.NewLine));
                                    }
                                    response.AddMessagePart(new MessageToTranslate(forUser.LastAndFirstName + Environment.NewLine));
                                }
                                return;
                            }

                            info.WorktimesNavigator = new TAWorktimesNavigator(userId, request.DateFrom, request.DateTo, true, request.skipManual || request.overwriteManual || request.deleteManual);

                            // The change entry carries the full requested range rather than a
                            // single day.
                            var changeInfo = FillBasicChangeInfo(request, forUser);
                            changeInfo.DateFrom = request.DateFrom;
                            changeInfo.DateTo = request.DateTo;

                            TAUtils.Recompute(info);

                            // The per-user trace uses the LongTerm type and the full date range.
                            SaveTraceMessage(ServiceIds.TATauserstatsRecalculateperiodevents, TraceAction.Done, typeof(User),
                                userId, traceMessage, ServiceTraceTypes.LongTerm, request.DateFrom, request.DateTo);

                            // Only users that reached the recompute are added, so locked or
                            // unknown users have no entry in RecomputeResults.
                            bagOfResults.Add(info);

                            // The change entry is added after the recompute here, whereas the day
                            // handler adds it first. In both handlers it is inside the same
                            // transaction.
                            TaTraceRerpository.Add(changeInfo);

                            transaction.Commit();
                        }
                    }
                });

                stopwatch.Stop();
                // The elapsed time covers the whole parallel loop for all users.
                Log("RecalculatePeriodEvents data took " + stopwatch.ElapsedMilliseconds + " ms");

                response.RecomputeResults = bagOfResults.Select(g => g.ToRecomputeResult()).ToList();

                // A summary trace for ForUserId with the Normal type is written after the loop, in
                // addition to the per-user LongTerm traces.
                this.SaveTraceMessage(ServiceIds.TATauserstatsRecalculateperiodevents, TraceAction.Done, typeof(User), request.ForUserId, traceMessage, ServiceTraceTypes.Normal, request.DateFrom, request.DateTo);
            }

            return response;
        }

        /// <summary>
        /// Converts the request with ToEventAddFENVIRORequest and awaits the AddHardwareEvent
        /// overload that takes the converted request.
        /// </summary>
        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/addhardwareevent")]
        public async Task<TAEventsEditorResponse> AddHardwareEvent(TAEventsEditorUpdateHardwareEventRequest request)
        {
            return await this.AddHardwareEvent(request.ToEventAddFENVIRORequest());
        }

        /// <summary>
        /// Runs the leave transfer for the year of DateFrom for each id in UserIds, in parallel.
        /// For each user it resets that year's leave periods, recalculates daily sums where a
        /// period's end moved, then sets the new year's leave and saldo. Each user is processed
        /// under its own lock and transaction.
        /// </summary>
        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/recalculateyeartransfer")]
        public TAEventsEditorResponse RecalculateYearTransfer(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            using (LockManager.Locker.WriteLock())
            {
                Log("TAEventsEditorService.RecalculateYearTransfer: UserIds=(" + string.Join(", ", request.UserIds) + "), Year=" + request.DateFrom.Year);

                // The time is captured once, so every user and period in this request is stamped
                // with the same moment.
                DateTime now = DateTime.Now;
                OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                Parallel.ForEach<int>(request.UserIds, operationData.parallelOptions, userId =>
                {
                    // The user is loaded through UsersRepository. An unknown id sets Err on the
                    // shared response and skips only that user.
                    var forUser = UsersRepository.GetUser(userId);
                    if (forUser == null)
                    {
                        response.Status = (int)ResponseStatusType.Err;
                        response.Message = "Unkonwn userId: " + userId;
                        return;
                    }

                    using (forUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            List<TADailySumPeriod> yearlyLeavePeriods = TADailySumRepository.GetYearlyLeavePeriods(forUser.Id, request.DateFrom.Year);
                            foreach (var period in yearlyLeavePeriods)
                            {
                                // A period whose setting cannot be found is skipped, and the
                                // remaining periods are still reset.
                                TADailySumSetting setting = TADailySumRepository.GetSetting(period.TADailySumSettingId);
                                if (setting == null)
                                {
                                    continue;
                                }

                                // The old end date is kept because ResetPeriod can change
                                // period.DateTo. The check below compares against it.
                                DateTime oldDateTo = period.DateTo;
                                TADailySumRepository.ResetPeriod(forUser, setting, period, now);

                                // Daily sums are recalculated only when the end date moved, and
                                // only between the earlier and the later of the two ends for this
                                // setting. For example, if the end moves back three months, just
                                // those three months are recalculated.
                                if (oldDateTo != period.DateTo)
                                {
                                    DateTime start = DateTimeUtils.MinOrDefault(oldDateTo, period.DateTo);
                                    DateTime end = DateTimeUtils.MaxOrDefault(oldDateTo, period.DateTo);
                                    TAUtils.RecalculateDailySums(forUser, start, end, now, setting.Id);
                                }
                            }

                            var changeInfo = FillBasicChangeInfo(request, forUser);
                            changeInfo.DateFrom = request.DateFrom;
                            changeInfo.DateTo = request.DateTo;
                            // The change entry covers the requested range and is tagged as a year
                            // transfer.
                            changeInfo.ChangeAction = TaChangeActions.YearTransfer;

                            // New-year leave and saldo are set only after every period has been
                            // reset and its sums recalculated.
                            TAUtils.SetNewYearLeaveAndSaldo(forUser, request.DateFrom.Year, false, false, now);
                            this.SaveTraceMessage(ServiceIds.TATauserstatsTayeartransfer, TraceAction.Done, typeof(User), forUser.Id, "Recalculate transfer for year: " + request.DateFrom.Year);
                            TaTraceRerpository.Add(changeInfo);

                            transaction.Commit();
                        }
                    }
                });
            }
            return response;
        }

        /// <summary>
        /// Writes hand-entered drive and lunch counts to each day from DateFrom to DateTo, and
        /// optionally sets or clears daily-sum balances. It checks license and session, then rights
        /// at startDate, then the month lock at DateFrom, then the mandatory reason. Only after
        /// that does it lock.
        /// </summary>
        [HttpPost]
        [Route("ta/taeventseditor/tauserstats/sethandlunchdrive")]
        public TAEventsEditorResponse SetHandLunchDrive(TAEventsEditorUpdateIntervalRequest request)
        {
            TAEventsEditorResponse response = new TAEventsEditorResponse();
            if (!checkLicenseAndSession(ref response))
            {
                return response;
            }

            if (!checkRights(ref response, ActionsEnum.Edit, request.startDate, request.ForUserId))
            {
                return response;
            }

            if (this.sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(request.ForUserId, request.DateFrom))
            {
                response.Message = "csm_editing_already_locked";
                response.Translated = false;
                response.Status = (int)ResponseStatusType.TA_EditingAlreadyLocked;
                return response;
            }

            if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
            {
                response.SetMessage(-52, "ta_missing_mandatory_change_reason", false);
                response.UserAttendanceData = null;
                return response;
            }

            Log("TAEventsEditorService.SetHandLunchDrive: UserId=" + request.ForUserId + ", StartDate=" + request.startDate);

            using (LockManager.Locker.WriteLock())
            {
                User forUser = UsersRepository.GetUser(request.ForUserId);
                if (forUser == null)
                {
                    response.Status = (int)ResponseStatusType.Err;
                    response.Message = "Unkonwn userId: " + request.ForUserId;
                    return response;
                }
                using (forUser.Locker.ObjectWriteLock())
                {
                    // One navigator serves the whole range: it reads day intervals, work
                    // obligations and daily sums, and it saves and deletes records.
                    TAWorktimesNavigator navigator = new TAWorktimesNavigator(request.ForUserId, request.DateFrom, request.DateTo);
                    // Changes are collected into these lists and written only after the loop. A
                    // validation failure inside the loop therefore returns before any Save call.
                    List<Worktime> update = new List<Worktime>();

                    List<TADailySum> saveSums = new List<TADailySum>();
                    List<TADailySum> deleteSums = new List<TADailySum>();

                    var changeInfo = FillBasicChangeInfo(request, forUser);
                    // Details are appended per changed day, so a range of five days with drive
                    // count set gives five drive details.
                    changeInfo.ChangeAction = TaChangeActions.HandDrive;

                    // The range is inclusive: a three-day range runs three times. If DateFrom is
                    // after DateTo, no day is processed, but the change entry and trace are still
                    // written.
                    for (DateTime date = request.DateFrom; date <= request.DateTo; date = date.AddDays(1))
                    {
                        Worktime worktime = navigator.GetDayInterval(date);

                        // A day is skipped when the matching flag is set and the day has zero work
                        // obligation, carries the weekend statistic, or carries the holiday
                        // statistic. A skipped day gets neither count changes nor daily-sum
                        // changes.
                        if ((request.onlyIfWorkObligation && navigator.GetWorkObligation(worktime.EventInPlaceId, date) == 0) || (request.onlyIfNotWeekend && worktime.StatId == TASettings.StatisticWeekend.Id) || (request.onlyIfNotHoliday && worktime.StatId == TASettings.StatisticHoliday.Id))
                        {
                            continue;
                        }

                        // Each of the three counters follows the same rule. The flag is copied to
                        // the worktime. If the flag is set, the count comes from the request and a
                        // detail is recorded with OldValue null. Otherwise the count is reset to
                        // 0, so clearing a flag also wipes any earlier hand value.
                        worktime.isHandDriveCount = request.isHandDriveCount;
                        if (request.isHandDriveCount)
                        {
                            worktime.HandDriveCount = request.HandDriveCount;
                            changeInfo.Details.Add(new TaChangeInfoDetail
                            {
                                ChangedProperty = TaChangeProperties.HandDriveCount,
                                OldValue = null,
                                NewValue = request.HandDriveCount.ToString()
                            });
                        }
                        else
                        {
                            worktime.HandDriveCount = 0;
                        }

                        worktime.isHandLunchCount = request.isHandLunchCount;
                        if (request.isHandLunchCount)
                        {
                            worktime.HandLunchCount = request.HandLunchCount;
                            changeInfo.Details.Add(new TaChangeInfoDetail
                            {
                                ChangedProperty = TaChangeProperties.HandLunchCount,
                                OldValue = null,
                                NewValue = request.HandLunchCount.ToString()
                            });
                        }
                        else
                        {
                            worktime.HandLunchCount = 0;
                        }

                        worktime.isHandLunch2Count = request.isHandLunch2Count;
                        if (request.isHandLunch2Count)
                        {
                            worktime.HandLunch2Count = request.HandLunch2Count;
                            changeInfo.Details.Add(new TaChangeInfoDetail
                            {
                                ChangedProperty = TaChangeProperties.HandLunch2Count,
                                OldValue = null,
                                NewValue = request.HandLunch2Count.ToString()
                            });
                        }
                        else
                        {
                            worktime.HandLunch2Count = 0;
                        }

                        update.Add(worktime);

                        // Every daily-sum item is applied to every day that was not skipped. An
                        // item fails validation, with code -6 and its position in TADailySums, in
                        // any of these cases: its setting is missing; its setting is not a
                        // property or count balance; its period is missing; or its period belongs
                        // to another setting.
                        foreach (var item in request.TADailySums)
                        {
                            var dailySumSetting = TADailySumRepository.GetSetting(item.TADailySumSettingId);
                            if (dailySumSetting == null)
                            {
                                response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                return response;
                            }

                            switch (dailySumSetting.SumType)
                            {
                                case TADailySumType.IsPropertyBalance:
                                case TADailySumType.IsCountBalance:
                                    break;
                                default:
                                    response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                    return response;
                            }

                            var dailySumPeriod = TADailySumRepository.GetPeriod(item.TADailySumPeriodId);
                            if (dailySumPeriod == null)
                            {
                                response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                return response;
                            }
                            if (dailySumPeriod.TADailySumSettingId != dailySumSetting.Id)
                            {
                                response.SetMessageArgumentOutOfRange(-6, "TADailySums", request.TADailySums.IndexOf(item));
                                return response;
                            }

                            // Returns the existing daily sum for this setting, period and date, or
                            // a new one with Id 0.
                            TADailySum ds = navigator.GetOrCreateDailySum(dailySumSetting.Id, dailySumPeriod.Id, date);
                            switch (item.RecordType)
                            {
                                case TADailySumRecordType.ChangeBalance:
                                    {
                                        // The detail records the previous and new count and
                                        // minutes, with minutes shown through
                                        // DateTimeUtils.FormatTime.
                                        changeInfo.Details.Add(new TaChangeInfoDetail
                                        {
                                            ChangedProperty = TaChangeProperties.DailySum,
                                            OldValue = TranslationManager.Translate("ta_count", CodeksConfigManager.codeksDefaultLanguage) + ": " + ds.ClosingCount + ",  " + TranslationManager.Translate("ta_sum", CodeksConfigManager.codeksDefaultLanguage) + ": " + DateTimeUtils.FormatTime(ds.ClosingMinutes),
                                            NewValue = TranslationManager.Translate("ta_count", CodeksConfigManager.codeksDefaultLanguage) + ": " + item.ClosingCount + ",  " + TranslationManager.Translate("ta_sum", CodeksConfigManager.codeksDefaultLanguage) + ": " + DateTimeUtils.FormatTime(item.ClosingMinutes)
                                        });

                                        // On the user's TA start date, or on the period's first
                                        // day, the value becomes an initial balance. On any other
                                        // day it becomes a change balance with closing values. For
                                        // example, if the range starts on the period's first day,
                                        // that day gets an initial balance and the following days
                                        // get change balances.
                                        if (ds.startDay == forUser.TAStartDate || ds.startDay == dailySumPeriod.DateFrom)
                                        {
                                            ds.RecordType = TADailySumRecordType.InitialBalance;
                                            ds.InitialCount = item.ClosingCount;
                                            ds.InitialMinutes = item.ClosingMinutes;
                                        }
                                        else
                                        {
                                            ds.RecordType = TADailySumRecordType.ChangeBalance;
                                            ds.ClosingCount = item.ClosingCount;
                                            ds.ClosingMinutes = item.ClosingMinutes;
                                        }
                                        saveSums.Add(ds);
                                        break;
                                    }
                                default:
                                    {
                                        // Any other record type removes only an already stored
                                        // change balance. A new record, or one of another type, is
                                        // left untouched.
                                        if (ds.Id != 0 && ds.RecordType == TADailySumRecordType.ChangeBalance)
                                        {
                                            deleteSums.Add(ds);
                                        }
                                        break;
                                    }
                            }
                        }
                    }

                    // Changes are persisted in this order: worktimes, then saved daily sums, then
                    // deleted daily sums.
                    foreach (Worktime worktime in update)
                    {
                        navigator.Save(worktime);
                    }

                    foreach (TADailySum sum in saveSums)
                    {
                        navigator.SaveDailySum(sum);
                    }

                    foreach (TADailySum sum in deleteSums)
                    {
                        navigator.DeleteDailySum(sum);
                    }

                    // Sums are recalculated over the whole range only when at least one daily sum
                    // was saved or deleted.
                    if ((saveSums.Count > 0) || (deleteSums.Count > 0))
                    {
                        TAUtils.RecalculateSum(request.ForUserId, request.DateFrom, request.DateTo, true, false, navigator);
                    }
                    // The change entry and an empty-text trace are written even when every day was
                    // skipped.
                    TaTraceRerpository.Add(changeInfo);

                    this.SaveTraceMessage(ServiceIds.TATauserstatsSethandlunchdrive, TraceAction.Done, typeof(User), request.ForUserId, "", ServiceTraceTypes.Normal, request.DateFrom, request.DateTo);
                }
            }
            return response;
        }
    }
}
