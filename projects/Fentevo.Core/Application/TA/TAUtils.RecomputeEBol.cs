/*
 * Rebuilds the worktime records that come from eBol documents, and holds related helpers for
 * time-attendance recomputation. RecomputeEBol first deletes the eBol-sourced records on days with
 * no changed intervals. It then walks the valid eBol documents in DateFirst order and resolves
 * each to a user document and a statistic. For each working day it either rewrites the day master
 * or adds a WorkTime2 record, logging every outcome through SaveRecomputeEBolTrace and setting the
 * user document to Processed or Cancelled/Error. The remaining methods replay SetEntryExit
 * commands, recompute statistics up to the last leave date, test whether leave balances can cover
 * an absence, and fire the daily new-day events with automatic monthly edit locking.
 */
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Logger;
using Fentevo.DomainMapper;
using Fentevo.eVem;
using Fentevo.eVem.DTO;
using Fentevo.Application.Managers;
using Fentevo.Application.Services.ImportCommands;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Application.TA
{
    public partial class TAUtils
    {
        /// <summary>
        /// Returns true only when at least one day record was saved. Returns false at once when the
        /// navigator does not have the eBol import addon.
        /// </summary>
        private static bool RecomputeEBol(RecomputeInputInfo info, DateTime startDay, DateTime endDay)
        {
            bool recomputed = false;
            TAWorktimesNavigator worktimesNavigator = info.WorktimesNavigator;
            int traceMasterId = info.TraceMasterId;

            if (!worktimesNavigator.HasCodeksAddonEBOLImport) return recomputed;

            // These statistic ids mark records as eBol records: they select what gets deleted and
            // which hand time counts as eBol time on a day.
            var eBolStatisticIds = EBolReasonStatisticsRepository.GetEBolStatisticIds();

            HashSet<DateTime> changedDates = new HashSet<DateTime>();
            List<Worktime> worktimes = new List<Worktime>();
            // Only days where no worktime has IntervalsChanged are kept. Despite the set's name,
            // these are the days this run may rewrite. If one record on a day has
            // IntervalsChanged, that whole day keeps its old eBol records and later gets the
            // manual-correction trace.
            var dates = worktimesNavigator.GetWorktimes(startDay, endDay).GroupBy(w => w.startDay.Date).Where(g => !g.Any(w => w.IntervalsChanged));
            foreach (var day in dates)
            {
                changedDates.Add(day.Key);
                // Only records that are both sourced from EBolDoc and carry an eBol statistic are
                // removed, so other entries on the same day stay.
                worktimes.AddRange(day.Where(w => w.datasource == WorktimesDataSource.EBolDoc && eBolStatisticIds.Contains(w.StatId)));
            }

            // Deleting first makes every run rebuild eBol records from scratch rather than adding
            // to those of a previous run.
            worktimesNavigator.Delete(worktimes);

            foreach (var eBolDoc in from d in worktimesNavigator.EBolDocuments where d.IsValid(startDay, endDay) orderby d.DateFirst select d)
            {
                // The document is looked up by its number as a string. When it is missing there is
                // no user document to mark, so the trace is stored with id 0.
                var eVemDoc = UserDocumentsRepository.GetByDocumentId(eBolDoc.StevilkaPotrdilaOZadrzanostiOdDela.ToString());
                if (eVemDoc == null)
                {
                    SaveRecomputeEBolTrace("Napaka, dokument ne obstaja.", 0, startDay, endDay, traceMasterId, info.CallerSessionData);
                    continue;
                }

                // Collects this document's per-day failures. Any entry here cancels the document
                // after its days are processed.
                var nestedInfo = new RecomputeInputInfo()
                {
                    StartDay = eVemDoc.DocumentValidFrom,
                    EndDay = eVemDoc.DocumentValidTo
                };

                // The reason code must be a defined RazlogiZadrzanosti value before it is cast.
                // Otherwise the user document is set to Cancelled/Error and no day is written for
                // it.
                if (!Enum.IsDefined(typeof(RazlogiZadrzanosti), eBolDoc.RazlogZadrzanosti.SifraRazlogaZadrzanosti.sifra))
                {
                    eVemDoc.DateChanged = DateTime.Now;
                    eVemDoc.Status = UserDocumentStatus.Cancelled;
                    eVemDoc.ProcessingStatus = UserDocumentProcessingStatus.Error;
                    UserDocumentsRepository.UpdateUserDocument(eVemDoc);

                    string message = "Napaka, razlog zadržanosti ni opredeljen.";
                    SaveRecomputeEBolTrace(message, eVemDoc.Id, startDay, endDay, traceMasterId, info.CallerSessionData);
                    nestedInfo.Messages.Add(message);
                    continue;
                }

                // A reason with no mapped statistic is handled the same way as an undefined
                // reason.
                var eVemStatistic = EBolReasonStatisticsRepository.GetEBolReasonStatisticMapByReason((RazlogiZadrzanosti)eBolDoc.RazlogZadrzanosti.SifraRazlogaZadrzanosti.sifra);
                if (eVemStatistic == null)
                {
                    eVemDoc.DateChanged = DateTime.Now;
                    eVemDoc.Status = UserDocumentStatus.Cancelled;
                    eVemDoc.ProcessingStatus = UserDocumentProcessingStatus.Error;
                    UserDocumentsRepository.UpdateUserDocument(eVemDoc);

                    string message = "Napaka, ni izbrane statistike za razlog zadržanosti.";
                    SaveRecomputeEBolTrace(message, eVemDoc.Id, startDay, endDay, traceMasterId, info.CallerSessionData);
                    nestedInfo.Messages.Add(message);
                    continue;
                }

                // When a previous absence is referenced, the gap runs from the day after its
                // DatumDo to the day before the new first day. Example: the previous absence ended
                // on the 10th and the new one starts on the 15th, so the gap is the 11th to the
                // 14th. If that gap holds 2 work-obligation days and GetExtendedDays1Break returns
                // 3, nextRecidiv is true.
                bool nextRecidiv = false;
                if (eBolDoc.PrviDanZadrzanosti.PrejsnjaZadrzanostRecidiv != null)
                {
                    DateTime break1Start = eBolDoc.PrviDanZadrzanosti.PrejsnjaZadrzanostRecidiv.DatumDo.AddDays(1);
                    DateTime break1End = eBolDoc.PrviDanZadrzanosti.DatumPrvegaDneZadrzanosti.AddDays(-1);
                    int workObligationCount = worktimesNavigator.GetWorkObligationCount(break1Start, break1End);
                    int extendedDays = EBolConstants.GetExtendedDays1Break(eBolDoc.PrviDanZadrzanosti.DatumPrvegaDneZadrzanosti);
                    nextRecidiv = workObligationCount < extendedDays;
                }

                List<DateTime> workDays = new List<DateTime>();
                // The walk starts no earlier than the loaded data and stops no later than endDay,
                // but it may begin before startDay so that earlier work days are counted.
                DateTime first = DateTimeUtils.MaxOrDefault(eBolDoc.DateFirst, worktimesNavigator.LoadedStart);
                DateTime last = DateTimeUtils.MinOrDefault(eBolDoc.DateEnd, endDay);
                for (DateTime day = first; day <= last; day = day.AddDays(1))
                {
                    Worktime dayMaster = worktimesNavigator.GetDayInterval(day);
                    // Rest days are neither counted in workDays nor written.
                    if (worktimesNavigator.IsRestday(dayMaster.EventInPlaceId, day))
                        continue;

                    // The day is added before the range and validity checks. The list handed to
                    // GetStatisticId therefore counts every non-rest day since first, including
                    // days not rewritten in this run.
                    workDays.Add(day);

                    if (day < startDay || day > endDay || !eBolDoc.IsValid(day))
                        continue;

                    // A day left out of changedDates records a detail, which later cancels the
                    // whole document.
                    if (!changedDates.Contains(day))
                    {
                        string message = "Nastavitev statistike ni uspela zaradi ročnih popravkov na dnevu";
                        nestedInfo.Details.Add(new RecomputeInputInfo(day, day, message));
                        SaveRecomputeEBolTrace($"{message}.", eVemDoc.Id, day, day, traceMasterId, info.CallerSessionData);
                        continue;
                    }

                    // Partial only when a shorter-hours period exists and covers the day. If that
                    // object is null, both lifted comparisons are false.
                    bool partial = eBolDoc.CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas?.DatumOd <= day && eBolDoc.CasZadrzanostiOdDela.ZadrzanostZaKrajsiDelovniCas?.DatumDo >= day;

                    // The statistic may depend on the day's position among work days, on the
                    // recidiv flag and on partial. An unknown id skips the day without recording a
                    // detail.
                    int eVemStatisticId = eVemStatistic.GetStatisticId(day, first, workDays, nextRecidiv, partial);
                    Statistic statistic = StatisticsRepository.GetById(eVemStatisticId);
                    if (statistic == null) continue;

                    int dayTotal = 0;
                    int changedDayHandTime = 0;
                    bool modified = false;
                    var dayIntervals = worktimesNavigator.GetAllDayIntervals(day);
                    // Sums the day's DayTotal and the hand time on eBol statistics. If a changed
                    // record already carries the target statistic, the day is left untouched, and
                    // the partial sums from the break do not matter.
                    foreach (var worktime in dayIntervals)
                    {
                        dayTotal += worktime.DayTotal;
                        if (eBolStatisticIds.Contains(worktime.StatId))
                        {
                            changedDayHandTime += worktime.HandTime;

                            if (worktime.StatId == eVemStatisticId && worktimesNavigator.IsChanged(worktime))
                            {
                                modified = true;
                                break;
                            }

                        }
                    }
                    if (modified) continue;

                    // time is the day's required time from the timetable and serves as the
                    // full-day amount. It is compared below with hours times 60, so it is in
                    // minutes.
                    var timetable = worktimesNavigator.GetTimetable(dayMaster.EventInPlaceId, day, null, out int time, out int requiredBreak);
                    int newTime = time;
                    int minutes = time;
                    // Example: with time 480, 4 obligation hours and 3 absence hours, newTime is
                    // 240 and minutes is 180. newTime is replaced by time when it is zero or
                    // larger than time, and minutes is capped to newTime.
                    if (partial)
                    {
                        newTime = (int)Math.Abs(eBolDoc.CasZadrzanostiOdDela.SteviloUrDelovneObveznostiNaDan * 60);
                        minutes = (int)Math.Abs(eBolDoc.CasZadrzanostiOdDela.SteviloUrZadrzanostiNaDan * 60);
                        if (newTime == 0 || newTime > time)
                            newTime = time;
                        if (minutes > newTime)
                            minutes = newTime;
                    }

                    // Falls back to the navigator's statistic for the place and date. The holiday
                    // statistic is swapped for its hours variant.
                    Statistic workStatistic = StatisticsRepository.GetById(dayMaster.StatId);
                    if (workStatistic == null)
                        workStatistic = worktimesNavigator.GetStatistic(dayMaster.EventInPlaceId, dayMaster.startDay);
                    if (workStatistic.Id == TASettings.StatisticHoliday.Id)
                        workStatistic = TASettings.StatisticHolidayHours;

                    // The master may be overwritten only if it was not changed by hand and does
                    // not already hold an eBol statistic.
                    var updatableStatistic = !worktimesNavigator.IsChanged(dayMaster) && !eBolStatisticIds.Contains(dayMaster.StatId);
                    // Full day: eBolTime equals time and workTime is minus the hand time. In the
                    // partial example, eBolTime is 480 - 240 + 180 = 420 and, with no hand time,
                    // workTime is 60.
                    int eBolTime = time - newTime + minutes;
                    int workTime = time - changedDayHandTime - eBolTime;
                    // Limits eBol time to what the existing work obligation leaves free. Example:
                    // time 480, dayTotal 300 and eBolTime 480 give eBolTime 180 and workTime 0.
                    // The master's DayTotal minus sumtime is left out when its statistic would be
                    // replaced.
                    if (TASettings.EBolLimitToWorkObligation)
                    {
                        int workObligationTime = dayTotal;
                        if (updatableStatistic && workStatistic.isAskHoursDefaultWO && !workStatistic.NotCountInWorkObligation)
                            workObligationTime -= dayMaster.DayTotal - dayMaster.sumtime;

                        if (workObligationTime + eBolTime > time)
                            eBolTime = time - workObligationTime;

                        workTime = time - workObligationTime - eBolTime;
                    }

                    // Nothing left to book as eBol, or work already exceeds the day, so the day is
                    // recorded as failed.
                    if (eBolTime <= 0 || workTime < 0)
                    {
                        string message = "Nastavitev statistike ni uspela zaradi presežene delovne obveznosti na dnevu";
                        nestedInfo.Details.Add(new RecomputeInputInfo(day, day, message));
                        SaveRecomputeEBolTrace($"{message}.", eVemDoc.Id, day, day, traceMasterId, info.CallerSessionData);
                        continue;
                    }

                    // The eBol time plus existing eBol hand time covers the whole day, so the
                    // master itself becomes the eBol record. That needs an updatable master with
                    // no sumtime from events.
                    if (changedDayHandTime + eBolTime >= time)
                    {
                        if (!updatableStatistic)
                        {
                            string message = "Nastavitev statistike ni uspela zaradi ročnih popravkov na dnevu";
                            nestedInfo.Details.Add(new RecomputeInputInfo(day, day, message));
                            SaveRecomputeEBolTrace($"{message}.", eVemDoc.Id, day, day, traceMasterId, info.CallerSessionData);
                            continue;
                        }

                        if (dayMaster.sumtime > 0)
                        {
                            string message = "Nastavitev statistike ni uspela zaradi dogodkov na dnevu";
                            nestedInfo.Details.Add(new RecomputeInputInfo(day, day, message));
                            SaveRecomputeEBolTrace($"{message}.", eVemDoc.Id, day, day, traceMasterId, info.CallerSessionData);
                            continue;
                        }

                        dayMaster.UserDocumentId = eVemDoc.Id;
                        dayMaster.datasource = WorktimesDataSource.EBolDoc;
                        worktimesNavigator.SetDayStatistic(dayMaster, statistic, timetable, time, eBolTime);
                        worktimesNavigator.Save(dayMaster);
                    }
                    else
                    {
                        // Split day: the master keeps its work statistic, reduced to workTime when
                        // it can be updated. If the master cannot be updated, it is left as is and
                        // only the extra record is added.
                        if (updatableStatistic && workStatistic.isAskHoursDefaultWO)
                        {
                            if (!(workTime > 0))
                            {
                                string message = "Nastavitev statistike ni uspela zaradi presežene delovne obveznosti na dnevu";
                                nestedInfo.Details.Add(new RecomputeInputInfo(day, day, message));
                                SaveRecomputeEBolTrace($"{message}.", eVemDoc.Id, day, day, traceMasterId, info.CallerSessionData);
                                continue;
                            }

                            dayMaster.datasource = WorktimesDataSource.EBolDoc;
                            worktimesNavigator.SetDayStatistic(dayMaster, workStatistic, timetable, time, workTime);
                            worktimesNavigator.Save(dayMaster);
                        }

                        // The eBol part goes into a separate WorkTime2 record linked to the user
                        // document.
                        var ebolDay = worktimesNavigator.AddDayRecord(day, WorktimesRecordType.WorkTime2);
                        ebolDay.UserDocumentId = eVemDoc.Id;
                        ebolDay.datasource = WorktimesDataSource.EBolDoc;
                        worktimesNavigator.SetDayStatistic(ebolDay, statistic, timetable, time, eBolTime);
                        worktimesNavigator.Save(ebolDay);
                    }

                    // Reached only after a save, so failed and skipped days never set the result.
                    recomputed = true;
                }

                // info.Details is replaced, not merged, so each failing document replaces the
                // details of an earlier one. Days already saved for this document stay saved while
                // the document is set to Cancelled/Error.
                if (nestedInfo.Details.Count > 0)
                {
                    info.Details = nestedInfo.Details;
                    eVemDoc.DateChanged = DateTime.Now;
                    eVemDoc.Status = UserDocumentStatus.Cancelled;
                    eVemDoc.ProcessingStatus = UserDocumentProcessingStatus.Error;
                    UserDocumentsRepository.UpdateUserDocument(eVemDoc);
                }
                else
                {
                    // Marked Processed only when the whole document lies inside the recompute
                    // range. Otherwise its status is left unchanged.
                    if (eBolDoc.DateStart >= startDay && eBolDoc.DateEnd <= endDay)
                    {
                        eVemDoc.DateChanged = DateTime.Now;
                        eVemDoc.Status = UserDocumentStatus.Active;
                        eVemDoc.ProcessingStatus = UserDocumentProcessingStatus.Processed;
                        UserDocumentsRepository.UpdateUserDocument(eVemDoc);
                        SaveRecomputeEBolTrace("Obdelava je končana.", eVemDoc.Id, eBolDoc.DateStart, eBolDoc.DateEnd, traceMasterId, info.CallerSessionData);
                    }
                }
            }

            return recomputed;
        }

        /// <summary>
        /// Logs the message with the document id and date range, then stores an EBOLProcessing
        /// trace. The trace is a TAChild under traceMasterId when that id is positive and a TA
        /// trace otherwise. Returns the id from SaveTraceMessage.
        /// </summary>
        private static int SaveRecomputeEBolTrace(string message, int userDocumentId, DateTime startDay, DateTime endDay, int traceMasterId, Session callerSessionData)
        {
            string detailMessage = "UserDocument.Id=" + userDocumentId + ", StartDay=" + startDay.ToString("d") + ", EndDay=" + endDay.ToString("d");
            log.LogMessage(Message.TACorrectionProcessingOK, message, detailMessage, nameof(RecomputeEBol));

            ServiceTraceTypes TAType = ServiceTraceTypes.TA;
            if (traceMasterId > 0)
            {
                TAType = ServiceTraceTypes.TAChild;
            }
            return eVemTraceRepository.SaveTraceMessage(EVemTraceAction.EBOLProcessing, message, userDocumentId, startDay, endDay, TAType, traceMasterId, callerSessionData);
        }

        /// <summary>
        /// Replays, in Rec order, every SetEntryExit command not ignored in TA whose date range
        /// overlaps startDay to endDay, passing along the deleted days.
        /// </summary>
        private static void RecomputeCommands(RecomputeInputInfo info, DateTime startDay, DateTime endDay, HashSet<DateTime> deletedDays)
        {
            if (info.WorktimesNavigator.Commands == null)
                return;

            foreach (Command command in info.WorktimesNavigator.Commands.Where(c => !c.IgnoreInTA && c.Operation == ImportCommandOperation.SetEntryExit.ToString() && c.ParsedDateFrom <= endDay && c.ParsedDateTo >= startDay).OrderBy(c => c.Rec))
            {
                var commandProcessorSetEntryExit = new CommandProcessorSetEntryExit(command);
                commandProcessorSetEntryExit.Recalculate(info, deletedDays);
            }
        }

        private static void RecomputeStatistics(RecomputeInputInfo info, DateTime startDay, DateTime endDay, HashSet<DateTime> deletedDays, bool overwriteManual)
        {
            // Without a recorded last leave date, endDay is used. lastDay is bounded by endDay and
            // the loaded end through Clamp.
            var statisticDate = TADailySumRepository.GetLastLeaveDate(info.WorktimesNavigator.User.Id)??endDay;
            var firstDay = startDay;
            var lastDay = DateTimeUtils.Clamp(statisticDate, endDay, info.WorktimesNavigator.LoadedEnd);

            bool recomputed = RecomputeStatisticsInternal(info.WorktimesNavigator, firstDay, lastDay, startDay, endDay, deletedDays, overwriteManual);
            // If something changed and the last leave date lies past the loaded data, the days
            // after the loaded end are handled too. Leave daily sums without a statistic are
            // recalculated over the loaded range first.
            if (recomputed && statisticDate > info.WorktimesNavigator.LoadedEnd)
            {
                var dsIds = TADailySumRepository.GetSettings().Where(dss => dss.SumType == TADailySumType.Leave && !dss.StatisticId.HasValue).Select(dss => dss.Id).ToArray();
                RecalculateDailySums(info.WorktimesNavigator, firstDay, lastDay, startDay, endDay, dsIds);
                firstDay = info.WorktimesNavigator.LoadedEnd.AddDays(1);
                lastDay = statisticDate;

                // Loads a second navigator for the days from LoadedEnd plus one to the last leave
                // date and recomputes it without overwriting manual entries. Its results reach the
                // original navigator only through LoadDailySums.
                var worktimesNavigator = new TAWorktimesNavigator(info.WorktimesNavigator.User.Id, firstDay, lastDay, true, true, info.WorktimesNavigator.Now);
                recomputed = RecomputeStatisticsInternal(worktimesNavigator, firstDay, lastDay, startDay, endDay, deletedDays, false);
                if (recomputed)
                {
                    info.WorktimesNavigator.LoadDailySums();
                }
                
            }
        }

        /// <summary>
        /// Preverja pravice za izbrani dopust.
        /// </summary>
        public static bool CheckAbsence(int userId, int statisticId, DateTime startDay, DateTime endDay, DateTime now)
        {
            // A statisticId of 0 means the default leave statistic. An unknown id fails the check.
            Statistic statistic = TASettings.StatisticLeave;
            if (statisticId != 0)
            {
                statistic = StatisticsRepository.GetById(statisticId);
                if (statistic == null)
                    return false;
            }

            var worktimesNavigator = new TAWorktimesNavigator(userId, startDay, endDay, true, true, now);

            var totalDailySums = new Dictionary<int, TADailySum>();
            // Masters are visited in date order and share totalDailySums, so each day is charged
            // against the balance left by the previous days. The first day that cannot be covered
            // returns false.
            foreach (var worktimeMaster in worktimesNavigator.GetWorktimes(startDay, endDay, new[] { WorktimesRecordType.Master }).OrderBy(w => w.startDay))
            {
                if (!CheckAbsenceInternal(worktimesNavigator, statistic, worktimeMaster, totalDailySums))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Non-workdays always pass. Returns true once one matching leave period can absorb the
        /// day. At the end it returns true only if no period was ever seeded, and false if every
        /// seeded period would go negative.
        /// </summary>
        private static bool CheckAbsenceInternal(TAWorktimesNavigator worktimesNavigator, Statistic statistic, Worktime dayMaster, Dictionary<int, TADailySum> totalDailySums)
        {
            if (!worktimesNavigator.IsWorkday(dayMaster.EventInPlaceId, dayMaster.startDay))
                return true;

            var timetable = worktimesNavigator.GetTimetable(dayMaster.EventInPlaceId, dayMaster.startDay, null, out int required_only, out int required_break);

            // Periods that cover the day are tried earliest-ending first.
            foreach (var period in worktimesNavigator.DailySumPeriods.Where(p => p.DateFrom <= dayMaster.startDay && p.DateTo >= dayMaster.startDay).OrderBy(p => p.DateTo))
            {
                var setting = TADailySumRepository.GetSetting(period.TADailySumSettingId);
                if (setting == null)
                    continue;

                if (setting.SumType != TADailySumType.Leave)
                    continue;

                // A setting matches when its statistic is this one, or when it has no statistic
                // and this statistic counts some kind of leave.
                if (setting.StatisticId != statistic.Id && (setting.StatisticId != null || !statistic.CountLeave && !statistic.CountOldLeave && !statistic.CountPreviousLeave))
                    continue;

                if (!totalDailySums.TryGetValue(period.Id, out TADailySum sum))
                {
                    // The first use of a period seeds the running sum from the closing values of
                    // its latest daily sum. A period with no daily sums is skipped.
                    var dsLast = worktimesNavigator.DailySums.Where(ds => ds.TADailySumPeriodId == period.Id).MaxBy(ds => ds.startDay);
                    if (dsLast is null) continue;
                    sum = new TADailySum(period.UserId, period.TADailySumSettingId, period.Id, setting.GetStartDay(period))
                    {
                        InitialCount = dsLast.ClosingCount,
                        InitialMinutes = dsLast.ClosingMinutes
                    };
                    totalDailySums.Add(period.Id, sum);
                }

                int origDayCount = sum.DayCount;
                int origDayMinutes = sum.DayMinutes;

                sum.DecrementStandardLeave(dayMaster, timetable, required_only);

                sum.ClosingCount = sum.InitialCount + sum.DayCount;
                sum.ClosingMinutes = sum.InitialMinutes + sum.DayMinutes;

                // A negative closing count or negative closing minutes rolls the day back so the
                // next period can try. Example: closing count 0 after the previous day, and this
                // decrement would make it -1, so the day is reverted.
                if (sum.ClosingCount < 0 || sum.ClosingMinutes < 0)
                {
                    sum.DayCount = origDayCount;
                    sum.DayMinutes = origDayMinutes;
                    sum.ClosingCount = sum.InitialCount + sum.DayCount;
                    sum.ClosingMinutes = sum.InitialMinutes + sum.DayMinutes;
                }
                else
                    return true;
            }

            return totalDailySums.Count == 0;
        }

        public static void CheckNewDayEvent(DateTime now)
        {
            log.LogMessage(Message.CheckNewDayEventStart, "IN", "", nameof(CheckNewDayEvent), null, 10);


            DateTime thisDay = now.Date;
            // A stored marker later than now is moved back to the day before today at the same
            // time of day, so today's event can fire again. Example: a marker two days ahead gives
            // a shift of -2 - 1 = -3 days.
            if (TASettings.LastNewDay > now)
            {
                TASettings.LastNewDay = TASettings.LastNewDay.AddDays((thisDay - TASettings.LastNewDay.Date).Days - 1);
            }

            if (TASettings.LastNightWorkNewDay > now)
            {
                TASettings.LastNightWorkNewDay = TASettings.LastNightWorkNewDay.AddDays((thisDay - TASettings.LastNightWorkNewDay.Date).Days - 1);
            }

            DateTime newDayTime = thisDay.Add(TASettings.NewDay);
            DateTime newDayTimeNWD = thisDay.Add(TASettings.NightWorkNewDay);

            // Both events are handled only when NewDay comes before NightWorkNewDay. The
            // night-work event is checked first and returns, so each call fires at most one event.
            if (TASettings.NewDay < TASettings.NightWorkNewDay)
            {
                if (TASettings.LastNightWorkNewDay.Date < thisDay && newDayTimeNWD < now)
                {

                    SystemTraceRepository.SaveTraceMessage(SystemTraceAction.NewDayNWDWork);
                    // The second argument is true when the last event fell in an earlier year.
                    SetUsersStatusNEWDAY(now, TASettings.LastNightWorkNewDay.Year < now.Year);
                    TASettings.LastNightWorkNewDay = now;
                    log.LogMessage(Message.CheckNewDayEventOK, "Update LastNightWorkNewDay", "", nameof(CheckNewDayEvent));
                    SettingsRepository.SetValue("LastNightWorkNewDay", now);
                    AutomaticErrorReport();
                    return;
                }

                if (TASettings.LastNewDay.Date < thisDay && newDayTime < now)
                {
                    SystemTraceRepository.SaveTraceMessage(SystemTraceAction.NewDayNWDNoWork);

                    SetUsersStatusNEWDAY(now, TASettings.LastNewDay.Year < now.Year);
                    TASettings.LastNewDay = now;
                    SettingsRepository.SetValue("LastNewDay", now);
                    // The lock day defaults to "15" and must be between 1 and 31, or an exception
                    // is thrown after logging. It is then cut to the current month's length, so 31
                    // becomes 30 in a 30-day month.
                    bool autoLockEditing = SettingsRepository.GetValue("taAutoLockEditing", false);
                    if (autoLockEditing)
                    {
                        DateTime lockEditingDateTime = AccessRevision.InitialRevisionDate;
                        bool isLockEditingMonthTAautoLockExist = false;
                        Fentevo.Domain.Setting taAutoLockEditingDaySetting = SettingsRepository.GetSetting("taAutoLockEditingDay", "15");
                        int taAutoLockEditingDay;
                        if (int.TryParse(taAutoLockEditingDaySetting.Value, out taAutoLockEditingDay))
                        { 
                            if (taAutoLockEditingDay < 1 || taAutoLockEditingDay > 31)
                            {
                                string err = $"Auto TA locking day setting \"taAutoLockEditingDay\" is set to unexpected value: {taAutoLockEditingDay}, valid range: 1 - 31";
                                log.LogMessage(Message.TACheckNewDayTALockEditingValue, err, "", nameof(CheckNewDayEvent));
                                throw new Exception(err);
                            }
                            int autoLockDay = taAutoLockEditingDay;
                            int thisMonthDaysCount = DateTime.DaysInMonth(thisDay.Year, thisDay.Month);
                            if (autoLockDay > thisMonthDaysCount)
                            {
                                autoLockDay = thisMonthDaysCount;
                            }
                            lockEditingDateTime = new DateTime(thisDay.Year, thisDay.Month, autoLockDay);
                        }
                        else
                        {
                            string err = "Auto TA locking day setting \"taAutoLockEditingDay\" is not set correctly: non-numeric, empty or null value";
                            log.LogMessage(Message.TACheckNewDayTALockEditingValue, err, "", nameof(CheckNewDayEvent));
                            throw new Exception(err);
                        }
                        // taLockEditingMonth holds "year-month". Its lock date uses the same day,
                        // cut to that month's length. If that date has passed and is at most one
                        // calendar month back from now, a lock is treated as already set.
                        Fentevo.Domain.Setting taLockEditingMonthSetting = SettingsRepository.GetSetting("taLockEditingMonth");
                        if (taLockEditingMonthSetting is not null && !string.IsNullOrEmpty(taLockEditingMonthSetting.Value))
                        {
                            string[] values = taLockEditingMonthSetting.Value.Split('-');
                            int lockEditingMonthTALockNo = Convert.ToInt32(values[0]);
                            int lockEditingMonthMonth = Convert.ToInt32(values[1]);
                            int taLockEditingMonthTAlockDay = taAutoLockEditingDay;
                            int lockEditingMonthDaysCount = DateTime.DaysInMonth(lockEditingMonthTALockNo, lockEditingMonthMonth);
                            if (taLockEditingMonthTAlockDay > lockEditingMonthDaysCount)
                            {
                                taLockEditingMonthTAlockDay = lockEditingMonthDaysCount;
                            }
                            DateTime lockEditingMonthTAlockDate = new DateTime(lockEditingMonthTALockNo, lockEditingMonthMonth, taLockEditingMonthTAlockDay);
                            if (lockEditingMonthTAlockDate < now && (now.Month - lockEditingMonthTAlockDate.Month + 12 * (now.Year - lockEditingMonthTAlockDate.Year)) <= 1)
                            {
                                isLockEditingMonthTAautoLockExist = true;
                            }
                        }
                        // Once this month's lock day is reached and no recent lock exists, the
                        // previous month is stored as "yyyy-MM". Example: with lock day 15 and
                        // today the 20th, the month before is locked, and TASettings is reloaded
                        // to pick it up.
                        if (lockEditingDateTime <= thisDay && !isLockEditingMonthTAautoLockExist)
                        {
                            lockEditingDateTime = lockEditingDateTime.AddMonths(-1);
                            SettingsRepository.SetValue("taLockEditingMonth", lockEditingDateTime.Year.ToString() + "-" + lockEditingDateTime.Month.ToString("D2"));
                            TASettings.Load();
                        }
                    }
                }
            }
        }
    }
}
