/*
 * Rebuilds one user's time-attendance worktimes for a day range by deleting the existing intervals
 * and replaying the user's hardware TA events through a TAEventCalculator. Events already
 * referenced by surviving worktimes are left out of the replay, and the permits and overtime
 * announces tied to them are marked used. The replay runs against a separate recompute user
 * status, which is copied into the live status at the end when needed. Whenever a day's
 * recalculated present sum rises, the loop rewinds to that day's first event. Sums, automatic
 * intervals and saldo are always recalculated; RecomputeInputInfo carries Messages, Details and
 * DeletedDays back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain.TA;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Utils;
using PelmeRia;

namespace Fentevo.Application.TA
{
    //Class for all static methods regarding TA worktimes calculating and other timeAttendance related
    public partial class TAUtils
    {
        #region Public Methods
        /// <summary>
        /// Returns false only for a missing user or a locked editing period, and adds a Details
        /// entry in the locked case. With none of the three manual flags set, no events are
        /// replayed and only the sum, saldo and message steps run.
        /// </summary>
        public static bool Recompute(RecomputeInputInfo info)
        {
            // The caller can pin the clock through info.Now. Otherwise local time is used, both
            // for closing the status after the last event and as the upper bound for automatic
            // intervals.
            DateTime now = info.Now ?? DateTime.Now;
            // Both bounds are cut to midnight, so every later step works on whole days.
            var startDay = info.StartDay.Date;
            var endDay = info.EndDay.Date;
            var skipManual = info.SkipManual;
            var overwriteManual = info.OverwriteManual;
            var deleteManual = info.DeleteManual;
            var checkmonthlocking = info.CheckMonthLocking;
            var worktimeIntervals = info.WorktimesNavigator;
            var traceMasterId = info.TraceMasterId;
            var user = worktimeIntervals.User;

            log.LogMessage(Message.TAProcessingWorktime, $"{user} Period: {startDay.Date} - {endDay.Date}, skip manual: {skipManual}, overwrite manual: {overwriteManual}, delete manual: {deleteManual}");

            // This is added before the null check, so a missing user still gets a message with
            // only the prefix.
            info.Messages.Add("Preračun za "+user?.LastAndFirstName);

            if (user == null)
            {
                log.LogMessage(Message.TAProcessingWorktimeError, "Specified user does not exist (userId=" + user?.Id + ")!", "",
                    "Recompute");
                return false;
            }

            if (skipManual || overwriteManual || deleteManual)
            {
                // When the lock check runs and returns false, startDay still takes its out value,
                // and every later step uses that adjusted start. If checkmonthlocking is false the
                // call is skipped and startDay is unchanged.
                if (checkmonthlocking && IsEditingLocked(user.Id, startDay, endDay, out startDay)){

                    info.Details.Add(new RecomputeInputInfo { StartDay = startDay, EndDay = endDay, Messages = new List<string> { Fentevo.FentevoLib.Translations.TranslationManager.Translate("csm_editing_already_locked", CodeksConfigManager.codeksDefaultLanguage) } });
                    return false;
                }

                // Worktimes imported from EBOL whose start day no valid EBol document covers are
                // only reported as a trace and a Details message. The recompute still continues.
                if (worktimeIntervals.HasCodeksAddonEBOLImport && worktimeIntervals.GetWorktimes(startDay, endDay).Any(w=>w.datasource==WorktimesDataSource.EBOL_CODEKS && !worktimeIntervals.EBolDocuments.Any(d=>d.IsValid(w.startDay,w.startDay))))
                {
                    var str = "Dokument je bil obdelan ročno ali ignoriran";
                    SaveRecomputeEBolTrace(str, 0, startDay, endDay, traceMasterId, info.CallerSessionData);
                    info.Details.Add(new RecomputeInputInfo { StartDay = startDay, EndDay = endDay, Messages = new List<string> { str} });
                }

                //Delete all workhour recalc schedules
                RecalcScheduleRepository.DeleteForUser(user.Id, startDay, endDay);

                // DeletedDays decides which days get events replayed below. Days whose worktimes
                // were kept, for example manual ones when deleteManual is false, keep their
                // intervals.
                info.DeletedDays = worktimeIntervals.Delete(startDay, endDay, deleteManual);

                //Od: do za pridobivanje dogodkov (-3 in +3 dni)
                DateTime monthBackwardDay = startDay.Date.AddDays(-3);
                // Event ids used by worktimes in a ±3 day margin are collected, together with
                // info.UsedEventId, so those events are not replayed. For a range of the 10th to
                // the 12th, worktimes from the 7th to the 15th are scanned.
                DateTime monthFurtherDay = endDay.Date.AddDays(3);
                var usedEventIds = new HashSet<int> { info.UsedEventId };
                foreach (var worktimePart in worktimeIntervals.GetWorktimes(monthBackwardDay, monthFurtherDay))
                {
                    if (worktimePart.EventInHweId > 0) usedEventIds.Add(worktimePart.EventInHweId);
                    if (worktimePart.EventOutHweId > 0) usedEventIds.Add(worktimePart.EventOutHweId);
                }


                //Od: do za pridobivanje dogodkov (-2 in +2 dni) za izvrzbo
                var permitandovertimeBackwardDay = startDay.Date.AddDays(-2);
                // The permit and announce window starts at ±2 days. It is widened to the earliest
                // start and latest end of any non-ignored permit or announce, so events across
                // their whole span are fetched. A permit running from the 5th to the 9th moves an
                // 8th start back to the 5th.
                var permitandovertimeFurtherDay = endDay.Date.AddDays(2);

                //Get permits and announces but saldo
                var permits = PermitsRepository.GetPermits(new List<int> { user.Id }, permitandovertimeBackwardDay, permitandovertimeFurtherDay, false);
                var overtimeAnnounces = OvertimeAnnouncesRepository.GetOvertimeAnnounces(new List<int> { user.Id }, permitandovertimeBackwardDay, permitandovertimeFurtherDay, false);
                var permitsForUse = permits.FindAll(p => p.IgnoreInTA==false);
                var overtimeAnnouncesForUse = overtimeAnnounces.FindAll(oa => oa.IgnoreInTA==false);
                if(permitsForUse.Count>0 || overtimeAnnouncesForUse.Count>0)
                {
                    permitandovertimeBackwardDay = DateTimeUtils.MinOrDefault(new DateTime?[] { permitandovertimeBackwardDay, permitsForUse.Min(p => p?.fromTime), overtimeAnnouncesForUse.Min(oa => oa?.FromTime) });
                    permitandovertimeFurtherDay = DateTimeUtils.MaxOrDefault(new DateTime?[] { permitandovertimeFurtherDay, permitsForUse.Max(p => p?.toTime), overtimeAnnouncesForUse.Max(oa => oa?.ToTime) });
                }

                //Get attendance places and use events
                var places = PlacesRepository.GetTAPlaceIds();
                var userIds = new List<int> { user.Id };
                var totalCount = 0;
                // Events come in ascending order because the loop replays them chronologically.
                // The ref totalCount is only an out value of the query.
                var taEvents = HardwareEventsRepository.FindEvents(permitandovertimeBackwardDay, permitandovertimeFurtherDay, places, EventNumbers.TAEvents, userIds, null, null,
                                                                    ref totalCount, 0, 0, sortDescending: false, Limit: 500000);

                var filteredTAEvents = new List<HardwareEvent>();
                var usedPermitIds = new HashSet<int>();
                var usedOvertimeAnnounceIds = new HashSet<int>();
                // Events not yet used go to the replay list. Already-used ones contribute their
                // permit and overtime ids, which marks those records as consumed.
                foreach (var evnt in taEvents)
                {
                    if (!usedEventIds.Contains(evnt.Id))
                    {
                        filteredTAEvents.Add(evnt);
                        continue;
                    }
                    if (evnt.PermitId > 0)
                    {
                        usedPermitIds.Add(evnt.PermitId);
                    }
                    if (evnt.OvertimeAnnounceId>0)
                    {
                        usedOvertimeAnnounceIds.Add(evnt.OvertimeAnnounceId.Value);
                    }
                }

                var modifiedPermits = new List<Permit>();
                // Every fetched permit, ignored ones included, gets Used synced to whether a kept
                // event references it, and is saved only on change. Only unclaimed, non-ignored
                // permits remain candidates for the replay.
                foreach (var permit in permits)
                {
                    var hasEvent = usedPermitIds.Contains(permit.Id);
                    if (!hasEvent && !permit.IgnoreInTA) modifiedPermits.Add(permit);
                    if (permit.Used != hasEvent)
                    {
                        permit.Used = hasEvent;
                        PermitsRepository.Update(permit);
                    }
                }

                var modifiedOvertimeAnnounces = new List<OvertimeAnnounce>();
                foreach (var overtimeAnnounce in overtimeAnnounces)
                {
                    var hasEvent = usedOvertimeAnnounceIds.Contains(overtimeAnnounce.Id);
                    if (!hasEvent && !overtimeAnnounce.IgnoreInTA) modifiedOvertimeAnnounces.Add(overtimeAnnounce);
                    if (overtimeAnnounce.Used != hasEvent)
                    {
                        overtimeAnnounce.Used = hasEvent;
                        OvertimeAnnouncesRepository.Update(overtimeAnnounce);
                    }
                }


                //Pomembne pri odvzemu dopusta z odobreno izvrzbo
                TAUserStatus userDayStatusToday = TAUserStatusRepository.GetForUser(user.Id, false);
                // The second record is a separate recompute status. If the live status began
                // before the range, its state is carried in; otherwise the recompute status starts
                // fresh.
                TAUserStatus userDayStatusRecompute = TAUserStatusRepository.GetForUser(user.Id, true);
                if (userDayStatusToday.StartDay < startDay) userDayStatusRecompute.CopyFrom(userDayStatusToday);
                else TAUserStatusRepository.InitUserDayStatus(userDayStatusRecompute);

                // This display exists only to satisfy ProcessEvent's signature; this method never
                // reads its content.
                FentevoDisplayText dummyDisplay = new FentevoDisplayText(new FentevoDisplayGrid(20, 4), false, 0, 0);

                TAEventCalculator taCalc = new TAEventCalculator();

                // Snapshots of the candidate lists at the start of the current day, used to
                // restore modifiedPermits and modifiedOvertimeAnnounces when the loop rewinds.
                List<Permit> workingPermits = modifiedPermits.ToList();
                List<OvertimeAnnounce> workingOvertimeAnnounces = modifiedOvertimeAnnounces.ToList();

                // Tracks the current day block: its day, the index of its first event, and the
                // present-sum value passed to EventContext.
                DateTime lastTASum_startDay = startDay;
                int restartForSumLoopIndex = 0;
                int lastTASumValue = 0;
                // i can be moved backwards inside the body, so this is not a single forward pass.
                for (int i = 0; i < filteredTAEvents.Count; i++)
                {
                    var currentRecordToProcess = filteredTAEvents[i];

                    //Fixes issues when multiple events happen on the same second, specifically when adding two workorders
                    if (IsEventDuplicated(currentRecordToProcess, userDayStatusRecompute))
                    {
                        // Even when the last event is skipped, the status is still closed with
                        // now.
                        if (i == (filteredTAEvents.Count - 1)) SetUserStatusNEWDAY(userDayStatusRecompute, worktimeIntervals, now, now, 0);
                        continue;
                    }

                    // Read before the event is processed. The second read further down is taken
                    // after processing and is used only for the last-event check.
                    bool isDaySumCondition = userDayStatusRecompute.IsDaySumCondition;
                    var eventContext = new EventContext(currentRecordToProcess, user, worktimeIntervals, userDayStatusRecompute, modifiedPermits, modifiedOvertimeAnnounces, lastTASumValue, true);

                    if (!eventContext.Timetable.IsTimeAttendance)
                    {
                        if (i == (filteredTAEvents.Count - 1)) SetUserStatusNEWDAY(userDayStatusRecompute, worktimeIntervals, now, now, 0);
                        continue;
                    }

                    // Only events on deleted days are fed to the calculator. Events on kept days
                    // still go through the day-sum and permit bookkeeping below.
                    if (info.DeletedDays.Contains(eventContext.StartDay))
                        taCalc.ProcessEvent(eventContext, dummyDisplay);
                    bool wasNewDay = lastTASum_startDay < eventContext.StartDay;
                    bool isFirstEventThatDay = userDayStatusRecompute.IsFirstEvent;
                    bool isDaySumCondition2 = userDayStatusRecompute.IsDaySumCondition;

                    if (i == (filteredTAEvents.Count - 1)) SetUserStatusNEWDAY(userDayStatusRecompute, worktimeIntervals, now, now, 0);

                    //prevent calc of intiNew day if eventday <> gayank checkup day and ref value is lock to current gayank time
                    bool doCheckDaySum = (wasNewDay && isDaySumCondition) || (i == (filteredTAEvents.Count - 1) && isDaySumCondition2);
                    if (doCheckDaySum)
                    {
                        // The finished previous day is summed. If its present time grew beyond the
                        // stored value, that day's replayed worktimes are redone with the higher
                        // value.
                        RecalculateSum(user.Id, lastTASum_startDay, lastTASum_startDay, checkmonthlocking, false, worktimeIntervals);
                        var dayInterval = worktimeIntervals.GetDayInterval(lastTASum_startDay);
                        if (dayInterval.PresentSumTime > lastTASumValue)
                        {
                            //!!!!!!!!!!!!!!!!izračunano imamo vse od startSumDay do dan pred event dayem! (tudi izklopi beleženi na dan startSumDay!!!!)
                            if (info.DeletedDays.Contains(lastTASum_startDay))
                            {
                                worktimeIntervals.Delete(lastTASum_startDay, lastTASum_startDay, deleteManual);
                            }

                            //online only
                            if (wasNewDay && !isFirstEventThatDay)
                            {
                                if (info.DeletedDays.Contains(eventContext.StartDay))
                                {
                                    worktimeIntervals.Delete(eventContext.StartDay, eventContext.StartDay, deleteManual);
                                }
                            }
                            //online end
                            TAUserStatusRepository.InitUserDayStatus(userDayStatusRecompute);

                            lastTASumValue = dayInterval.PresentSumTime;
                            modifiedPermits = workingPermits.ToList();
                            modifiedOvertimeAnnounces = workingOvertimeAnnounces.ToList();
                            // Minus one because the for loop increments. With
                            // restartForSumLoopIndex 5 and i 9, i becomes 4 and the next pass
                            // handles event 5 again.
                            i = restartForSumLoopIndex - 1;
                            continue;
                        }
                    }

                    // This starts a new day block: the sum value is reset, the lists are
                    // snapshotted for a possible rewind, and the day and restart index move to
                    // this event.
                    if (wasNewDay && !isFirstEventThatDay)
                    {
                        lastTASumValue = 0;
                        workingPermits = modifiedPermits.ToList();
                        workingOvertimeAnnounces = modifiedOvertimeAnnounces.ToList();
                        lastTASum_startDay = eventContext.StartDay;
                        restartForSumLoopIndex = i;
                    }

                    // --- Prevent the same permit from being  applied on multiple intervals 

                    int usedPermitId = 0;
                    // A permit taken by this event is removed from the candidates so it cannot
                    // attach to another interval. Its Used flag follows whether the resulting
                    // interval carries it.
                    if (eventContext.Permit != null)
                    {
                        usedPermitId = eventContext.Permit.Id;
                        modifiedPermits.Remove(eventContext.Permit);
                        if (eventContext.Permit.Used != eventContext.Interval.Permit)
                        {
                            eventContext.Permit.Used = eventContext.Interval.Permit;
                            PermitsRepository.Update(eventContext.Permit);
                        }
                    }
                    int? usedOvertimeAnnounceId = null;
                    if (eventContext.OvertimeAnnounce != null)
                    {
                        usedOvertimeAnnounceId = eventContext.OvertimeAnnounce.Id;
                        modifiedOvertimeAnnounces.Remove(eventContext.OvertimeAnnounce);
                        if (eventContext.OvertimeAnnounce.Used != eventContext.Interval.OvertimeAnnounce)
                        {
                            eventContext.OvertimeAnnounce.Used = eventContext.Interval.OvertimeAnnounce;
                            OvertimeAnnouncesRepository.Update(eventContext.OvertimeAnnounce);
                        }
                    }
                    // The event is written back only when its permit or announce link changed.
                    if (currentRecordToProcess.PermitId != usedPermitId || currentRecordToProcess.OvertimeAnnounceId != usedOvertimeAnnounceId)
                    {
                        currentRecordToProcess.PermitId = usedPermitId;
                        currentRecordToProcess.OvertimeAnnounceId = usedOvertimeAnnounceId;
                        HardwareEventsRepository.Update(currentRecordToProcess);
                    }
                }

                //save user status
                TAUserStatusRepository.Save(userDayStatusRecompute);
                // The live status takes the recompute result if that result reached a day no later
                // than today shifted by DayOffset, or if the live status's own day was rebuilt.
                if ((!userDayStatusRecompute.IsFirstEvent && userDayStatusRecompute.StartDay <= now.Date.AddDays(userDayStatusRecompute.DayEntryInterval.DayOffset))
                    || (!userDayStatusToday.IsFirstEvent && info.DeletedDays.Contains(userDayStatusToday.StartDay)))
                {
                    userDayStatusToday.CopyFrom(userDayStatusRecompute);
                    TAUserStatusRepository.Save(userDayStatusToday);
                }


                //eben
                RecomputeEBol(info, startDay,endDay);

                //Commands
                RecomputeCommands(info, startDay, endDay, info.DeletedDays);

                //Statistics
                RecomputeStatistics(info, startDay, endDay, info.DeletedDays, overwriteManual);

                info.WorktimesNavigator.RecomputeUserStatus(now.Date,now);
            }

            // This runs even when no flag is set. It is then the main work of the call.
            RecalculateSum(user.Id, startDay.Date, endDay.Date, checkmonthlocking, deleteManual, worktimeIntervals);


            //rekalkulira tudi avtomatske intervale od same vsebine - ima pa overglaperje iz pogodbe...
            if (skipManual || overwriteManual || deleteManual)
            {
                // Automatic intervals are never computed past today: for an endDay on the 20th and
                // now on the 15th, they stop at the 15th.
                var autoCalcEnd = DateTimeUtils.MinOrDefault(new DateTime?[] { endDay.Date, now.Date });
                CheckAutomaticIntervals(user.Id, startDay.Date, autoCalcEnd, checkmonthlocking, worktimeIntervals);
            }

            // Saldo is set from the year and month of startDay only, even when the range spans
            // several months.
            SetNewSaldoToToday(user.Id, startDay.Year, startDay.Month, checkmonthlocking, now, worktimeIntervals);

            info.Messages.Add("Preračun končan");
            return true;
        }
        #endregion
    }
}
