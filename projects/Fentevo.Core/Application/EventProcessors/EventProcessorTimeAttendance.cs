/*
 * Handles a time-and-attendance event. It first shows any imported per-user messages on the
 * controller's LCD, then runs a chain of checks that stop processing for non-TA users, places,
 * timetables or events, duplicate or out-of-order events, and locked editing. For an accepted
 * event, TAEventCalculator updates the user status, the day's sums are recomputed, month and day
 * saldo are worked out, and LCD lines are built through EnsureData, added to the event notes and
 * written to the controller. It may then send illegal or premature entry mails, check an
 * unscheduled shift arrival and refresh presence counters.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using PelmeRia;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DomainMapper;
using TAUtils = Fentevo.Application.TA.TAUtils;

namespace Fentevo.Application.EventProcessors
{
    class EventProcessorTimeAttendance : EventProcessorBase<EventProcessorTimeAttendance>
    {
        public override void Process(EventContext ec)
        {
            // The grid and flags are read once and reused by every display built here, so imported
            // messages, the TA summary and the quittance text share one layout.
            FentevoDisplayGrid displayGrid = ScreenKeypadsRepository.GetDisplayGrid(ec.Controller);
            int displayFlags = ec.Controller.GetLCDTime();
            // Cleared once imported messages have been written to the LCD, so the TA summary at
            // the end does not overwrite them on the controller.
            bool sendToLCD = true;
            if (SettingsRepository.ImportMessages && ec.User != null)
            {
                var messageData1 = Tuple.Create<int, string, int>(ec.Place.Id, ec.User.ExternalId, 1);
                var messageData2 = Tuple.Create<int, string, int>(ec.Place.Id, ec.User.ExternalId, 2);
                var messageData3 = Tuple.Create<int, string, int>(ec.Place.Id, ec.User.ExternalId, 3);
                // The non-short-circuit | runs all three lookups, so all three message slots are
                // filled; a hit on any one of them is enough to enter the block.
                if (MessagesImport.ImportedMessages.TryGetValue(messageData1, out var importedMsg1) |
                    MessagesImport.ImportedMessages.TryGetValue(messageData2, out var importedMsg2) |
                    MessagesImport.ImportedMessages.TryGetValue(messageData3, out var importedMsg3))
                {
                    // Lookups that missed leave null, which becomes an empty line on the display.
                    importedMsg1 ??= string.Empty;
                    importedMsg2 ??= string.Empty;
                    importedMsg3 ??= string.Empty;

                    FentevoDisplayText displayCached = new FentevoDisplayText(displayGrid, false, displayFlags);
                    displayCached.SetLine(0, ec.User.LastAndFirstName);
                    displayCached.SetLine(1, importedMsg1);
                    displayCached.SetLine(2, importedMsg2);
                    displayCached.SetLine(3, importedMsg3);

                    // These notes are kept, and the TA summary is appended after them with " | ".
                    ec.Event.Notes = displayCached.ToNotes(0);
                    // Only live events from a controller with a nonzero id reach the hardware;
                    // other events only get notes.
                    if (ec.Event.IsLiveEvent && ec.Controller.Id != 0)
                    {
                        HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, displayCached);
                        sendToLCD = false;
                    }
                }
            }

            // The message block above checks for a user itself; every step from here on needs one.
            if (ec.User == null)
            {
                Log(MessagesConstants.TA_LOG_NOT_ENOUGH_INFO, "Not enough info.");
                return;
            }

            // Each flag check below writes to the console and the log and returns, so an event is
            // processed only when user, place, timetable and event are all marked for time
            // attendance.
            if (!ec.User.IsTimeAttendance)
            {
                Console.WriteLine("Not TA user: " + ec.User.ToString());
                Log(MessagesConstants.TA_LOG_NOT_TA_USER, "Not TA user: " + ec.User.ToString());
                return;
            }
            if (!ec.Place.isTimeAttendance)
            {
                Console.WriteLine("Not TA place: " + ec.Reader.Name);
                Log(MessagesConstants.TA_LOG_NOT_TA_USER, "Not TA place: " + ec.Reader.Name);
                return;
            }
            if (!ec.Timetable.IsTimeAttendance)
            {
                Console.WriteLine("Not TA timetable: " + ec.Timetable.ToString());
                Log(MessagesConstants.TA_LOG_NOT_TA_USER, "Not TA timetable: " + ec.Timetable.ToString());
                return;
            }
            if (!ec.Event.IsTimeAttendance)
            {
                Console.WriteLine("Not TA event: " + ec.Event.EventId.ToString());
                Log(MessagesConstants.TA_LOG_NOT_TA_USER, "Not TA event: " + ec.Event.EventId.ToString());
                return;
            }

            // Both this check and the next compare the event with the last state in UserStatus; an
            // event that is duplicated or earlier than the last recorded one is rejected rather
            // than folded into the status.
            if (TAUtils.IsEventDuplicated(ec.Event, ec.UserStatus))
            {
                Console.WriteLine("Duplicated event: " + ec.Event.EventId.ToString());
                Log(MessagesConstants.TA_LOG_NOT_TA_USER, "Duplicated event: " + ec.Event.EventId.ToString());
                return;
            }

            if (TAUtils.IsEventOld(ec.Event, ec.UserStatus))
            {
                Console.WriteLine($"ERROR: The event is older than the last event in UserStatus for user: {ec.User.ToString()}. (Event timestamp: {ec.Event.EventTime.ToString()} < UserStatus.LastUserEvent timestamp: {ec.UserStatus.LastUserEvent.ToString()})");
                Log(MessagesConstants.TA_LOG_EVENT_OR_USERSTATUS_ERROR, $"ERROR: The event is older than the last event in UserStatus for user: {ec.User.ToString()}. (Event timestamp: {ec.Event.EventTime.ToString()} < UserStatus.LastUserEvent timestamp: {ec.UserStatus.LastUserEvent.ToString()})");
                return;
            }

            // Unlike the checks above, a non-live event is only logged and processing continues,
            // so attendance data is still updated, while LCD output further down stays limited to
            // live events.
            if (!ec.Event.IsLiveEvent)
            {
                Console.WriteLine($"Old event for user: {ec.User.ToString()} {ec.Event.EventTime.ToString()} (10+ second delay between event creation and event registration in Codeks)");
                Log(MessagesConstants.TA_LOG_EVENT_OR_USERSTATUS_ERROR, $"Old event for user: {ec.User.ToString()} {ec.Event.EventTime.ToString()} (10+ second delay between event creation and event registration in Codeks)");
            }

            // Locking is checked by user id and event time; a locked period stops processing
            // before any status change.
            if (TAUtils.IsEditingLocked(ec.Event.UserId, ec.Event.EventTime))
            {
                Console.WriteLine("Editing locked for user: " + ec.User.ToString() + " " + ec.Event.EventTime.ToString());
                Log(MessagesConstants.TA_LOG_EVENT_OR_USERSTATUS_ERROR, "Editing locked for user: " + ec.User.ToString() + " " + ec.Event.EventTime.ToString());
                return;
            }

            Console.WriteLine("TA Processor: User: " + ec.User.ToString() + " on reader:" + ec.Reader.Name);
            Log(MessagesConstants.TA_LOG_NOT_TA_USER, TranslationManager.Translate("mm_time_attendance", "Time & attendance", ec.User.Language).ToUpper() + ":  User " + ec.User.ToString() + " on reader:" + ec.Reader.Name);
            // Captured before ProcessEvent changes UserStatus, then compared with the new value at
            // the shift check to detect a change from absent to present.
            bool wasPresent = ec.UserStatus.IsPresent;
            //Modify userStatus according to the event
            var calculator = new TAEventCalculator();
            FentevoDisplayText display = new FentevoDisplayText(displayGrid, false, displayFlags);
            display.SetData(LcdLineContent.UserName, ec.User.LastAndFirstName);
            // ProcessEvent updates ec.UserStatus and fills display data; every later branch reads
            // the updated status.
            calculator.ProcessEvent(ec, display);
            // When the user is now absent and the status asks for a day sum, the start day is
            // fully recomputed with manual records deleted and month locking checked; otherwise
            // only the sums for that one day are recalculated.
            if (!ec.UserStatus.IsPresent && ec.UserStatus.IsDaySumCondition)
            {
                RecomputeInputInfo info = new RecomputeInputInfo
                {
                    CallerSessionData = null,
                    UserId = ec.Event.UserId,
                    StartDay = ec.StartDay,
                    EndDay = ec.StartDay,
                    SkipManual = false,
                    OverwriteManual = false,
                    DeleteManual = true,
                    CheckMonthLocking = true,
                    WorktimesNavigator = ec.TANavigator
                };

                TAUtils.Recompute(info);
            }
            else
            {
                TAUtils.RecalculateSum(ec.User.Id, ec.StartDay, ec.StartDay, true, false, ec.TANavigator);
            }

            // Work hours are computed over the navigator's loaded range when the user has left or
            // is in house, limited to the statistic ids of the status and of its pair interval.
            if (!ec.UserStatus.IsPresent || ec.UserStatus.IsInHouse)
            {
                int[] resumeHourStats = new int[] { ec.UserStatus.StatisticId, ec.UserStatus.PairInterval.StatisticId };
                TAUtils.ComputeWorkHours(ec.TANavigator, ec.TANavigator.LoadedStart, ec.TANavigator.LoadedEnd, false, null, true, resumeHourStats, false);
            }

            // The month's saldo values are read here and then adjusted below by the current day's
            // difference.
            UserSaldo saldoForMonth = UserSaldoRepository.GetUserSaldoForMonth(ec.User.Id, ec.StartDay.Year, ec.StartDay.Month, false, false);

            int saldo = saldoForMonth.Saldo;
            int comparativeSaldo = saldoForMonth.ComparativeSaldo;
            // Day saldo starts from the previous day's interval, the balance carried into the
            // start day.
            int saldoOnDay = ec.TANavigator.GetDayInterval(ec.StartDay.AddDays(-1)).SaldoOnDay;

            int presentSumTime = ec.TANavigator.GetDayInterval(ec.StartDay).PresentSumTime;
            // After an exit that is not the day's first event, today's present time minus the
            // obligation is added. Example: present 480 with obligation 450 gives diff 30, so
            // saldo and day saldo each rise by 30, while comparative saldo uses its own
            // obligation.
            if (!ec.UserStatus.IsPresent && !ec.UserStatus.IsFirstEvent)
            {
                int diff = presentSumTime - ec.TANavigator.GetWorkObligation(ec.UserStatus.DayEntryPlaceId, ec.StartDay, ec.UserStatus.DayEntryCardNumber);
                int comparativeDiff = presentSumTime - ec.TANavigator.GetComparativeWorkObligation(ec.UserStatus.DayEntryPlaceId, ec.StartDay, ec.UserStatus.DayEntryCardNumber);

                saldo += diff;
                comparativeSaldo += comparativeDiff;
                saldoOnDay += diff;

                display.SetData(LcdLineContent.DaySum, TranslationManager.Translate(TranslatedStrings.Sum, ec.User.Language), DateTimeUtils.FormatTime(presentSumTime));
            }

            // Month saldo, comparative saldo and day saldo are stored under separate line kinds
            // with the same Saldo label; which of them appear depends on the line layout chosen
            // below.
            display.SetData(LcdLineContent.Saldo1, TranslatedStrings.Saldo.Translate(ec.User.Language), DateTimeUtils.FormatTime(saldo));
            display.SetData(LcdLineContent.ComparativeSaldo1, TranslatedStrings.Saldo.Translate(ec.User.Language), DateTimeUtils.FormatTime(comparativeSaldo));
            display.SetData(LcdLineContent.Saldo2, TranslatedStrings.Saldo.Translate(ec.User.Language), DateTimeUtils.FormatTime(saldoOnDay));

            LcdLineContent[] lineContents;
            // A timetable with a positive LCD line content id uses its own layout for the
            // display's TA interval; otherwise the global setting for that interval is used.
            if (ec.Timetable.LcdLinesContentId > 0)
            {
                lineContents = TimetablesRepository.GetLcdLineContentForDisplay(ec.Timetable.LcdLinesContentId, display.TAInterval);
            }
            else
            {
                lineContents = TASettings.LcdLineContentSettings[display.TAInterval];
            }

            // Index of the user-name line, passed to ToNotes; it stays -1 if the layout has no
            // such line.
            int currentPosition = -1;
            for (int i = 0; i < lineContents.Length; i++)
            {
                LcdLineContent item = lineContents[i];
                // EnsureData fills in a line kind that is not yet set before the line is prepared.
                EnsureData(item, display, ec, presentSumTime);
                if (item == LcdLineContent.UserName)
                    currentPosition = i;
                try
                {
                    display.PrepareLine(i, item);
                }
                catch (KeyNotFoundException)
                {
                    // Missing data for one line is only logged, so the remaining lines are still
                    // prepared; any other exception propagates.
                    Log(MessagesConstants.TA_LOG_MISSING_DATA, $"Missing data for LCDMessage");
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // Keeps the notes from imported messages and adds the TA summary after " | ".
            ec.Event.Notes = (String.IsNullOrEmpty(ec.Event.Notes) ? "" : ec.Event.Notes + " | ") + display.ToNotes(currentPosition);
            Log(MessagesConstants.TA_LOG_NOT_TA_USER, TranslationManager.Translate("mm_time_attendance", "Time & attendance", ec.User.Language).ToUpper() + ": " + display.ToLog());
            // sendToLCD is false when imported messages were already written above.
            if (sendToLCD && ec.Event.IsLiveEvent && ec.Controller.Id != 0)
            {
                int currentPresent = ec.TANavigator.GetDayInterval(ec.StartDay).PresentSumTime;
                // Looks for a quittance interval that fits the present time; getting the
                // system-error interval means none fits, so only the summary is shown.
                Interval fitInterval = TAEventCalculator.GetFitTimeInterval(ec, currentPresent, false, IntervalTypes.IntervalQuittance);
                if (fitInterval == TASettings.IntervalSysError)
                {
                    HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, display);
                }
                else
                {
                    // The second display holds the quittance memo. The two are ordered by where
                    // the event's interval and the fit interval sit in the timetable, with the
                    // earlier interval's text passed first.
                    FentevoDisplayText quitanceDisplay = new FentevoDisplayText(displayGrid, true, displayFlags);
                    quitanceDisplay.AddLine(fitInterval.Memo);
                    // if LCD can display 2 messages, see which type of button is the interval in
                    if (ec.Timetable.Intervals.IndexOf(ec.Interval) < ec.Timetable.Intervals.IndexOf(fitInterval))
                        HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, display, quitanceDisplay);
                    else
                        HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, quitanceDisplay, display);
                }
            }

            // check only first entry with event time and places
            if (ec.UserStatus.isDayEntryError && ec.UserStatus.DayEntryEvent == ec.Event.EventTime
                && ec.UserStatus.DayEntryPlaceId == ec.Event.PlaceId && ec.UserStatus.DayEntryCardNumber == ec.Event.UserToken)
            {
                // Applies only to the flagged day-entry event, matched by time, place and card. A
                // true rest-check result sends the illegal-entry mail and false sends the
                // premature-entry mail, each only when its notify setting is on.
                if (ec.TANavigator.CheckRestBetweenConsecutiveWorkDays(ec.Timetable, ec.StartDay, ec.UserStatus.DayEntry))
                {
                    if (TASettings.NotifyOnIllegalEntry)
                    {
                        TAUtils.SendMailForUser(ec.User, AdminRight.ObjectTypeEnum.TaIllegalEntryMessage,
                            "ta_illegalentry",
                            "ta_has_entered_illegaly");
                    }
                }
                else
                {
                    if (TASettings.NotifyOnPrematureEntry)
                    {
                        TAUtils.SendMailForUser(ec.User, AdminRight.ObjectTypeEnum.TaPrematureEntryMessage,
                            "ta_premature_entry",
                            "ta_has_arrived_prematurely");
                    }
                }
            }

            // Runs only on the change from absent to present and needs both the config flag and
            // the shifts add-on license; the mail goes out when the day-entry interval is not in
            // the shift's timetable for that day.
            if (CodeksConfigManager.isTaCheckShiftOnEntry && ec.TANavigator.HasCodeksAddonShiftsLicense &&
                !wasPresent && ec.UserStatus.IsPresent)
            {
                Shift shift = ec.TANavigator.GetShift(ec.Event.PlaceId, ec.StartDay, ec.Event.UserToken);
                if (shift != null && shift.SendMail)
                {
                    int shiftTimetableId = ec.TANavigator.GetShiftTimetableId(shift.Id, ec.StartDay);
                    if (!TimetablesRepository.IsIntervalInTimetable(shiftTimetableId, ec.UserStatus.DayEntryInterval))
                        ShiftsRepository.NotifyUnscheduledArrival(ec.User);
                }
            }

            // Presence counters on TA controllers are refreshed for each event that reaches this
            // point, when the setting is on.
            if (CodeksConfigManager.ShowPresenceOnController)
            {
                TAUserStatusRepository.SetCounterOnTAControllers();
            }
        }

        /// <summary>
        /// Computes data for one LCD line kind only when the display lacks it; kinds outside the
        /// four cases below are left untouched.
        /// </summary>
        private void EnsureData(LcdLineContent neededData, FentevoDisplayText display, EventContext ec, int presentSumTime)
        {
            if (display.HasData(neededData))
                return;

            switch (neededData)
            {
                case LcdLineContent.DaySum:
                    // This day sum comes from UserStatus up to the current time, not from the
                    // navigator's present sum used in Process.
                    int daySum = TAUtils.ComputeSumDuration(ec.UserStatus, DateTime.Now);
                    display.SetData(LcdLineContent.DaySum, TranslationManager.Translate(TranslatedStrings.Sum, ec.User.Language), DateTimeUtils.FormatTime(daySum));
                    break;
                case LcdLineContent.Leave:
                    UserYearData yearData = UserSaldoRepository.GetUserYearData(ec.User.Id, ec.StartDay, ec.TANavigator.Now, ec.Timetable);
                    var leaveDaysSum = yearData.LeaveDays - yearData.UsedLeaveDays; // Dovolenka
                    var leaveDaysOldSum = yearData.OldLeaveDays - yearData.UsedOldLeaveDays; // Dovolenka nevycerpana nad limit
                    var leaveDaysPrevSum = yearData.PreviousLeaveDays - yearData.UsedPreviousLeaveDays; // Dovolenka z predchadzjuceho roka
                    // The custom format sections print a positive value as +NN, a negative one as
                    // -NN and zero as nothing; for example 12, 3 and 0 remaining days give
                    // "12+03".
                    display.SetData(LcdLineContent.Leave, TranslationManager.Translate(TranslatedStrings.Leave, ec.User.Language), $"{leaveDaysSum:00}{leaveDaysOldSum:+00;-00;''}{leaveDaysPrevSum:+00;-00;''}");
                    break;
                case LcdLineContent.WeekSum:
                    DateTime sunday = DateTime.Today;
                    // Days back to Monday are (DayOfWeek + 6) % 7: Wednesday (3) gives 2, Sunday
                    // (0) gives 6 and Monday gives 0. The end date is six days later, the Sunday
                    // of that week.
                    DateTime monday = sunday.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
                    DateTime mondayNextWeek = monday.AddDays(6);

                    var weekSum = TAUtils.GetUserAttendanceData(ec.User, monday, mondayNextWeek, false, ec.TANavigator);

                    // Today's present time is added to the period sum returned for the week.
                    int currentWeekSum = weekSum.periodSum + presentSumTime;
                    display.SetData(LcdLineContent.WeekSum, TranslatedStrings.WeekSum.Translate(ec.User.Language), DateTimeUtils.FormatTime(currentWeekSum));
                    break;
                case LcdLineContent.Fund:
                    if (CodeksConfigManager.haveLicense((int)CodeksAvailableServices.CodeksAddonHours))
                    {
                        var statsForCalculations = StatisticsRepository.GetStatistics(StatHoursType.Worktime);
                        // The worktime statistic with the highest print position is used; with no
                        // statistic the id falls to 0 and the fund line is not set.
                        var fundToPrint = statsForCalculations.OrderByDescending(s => s.PrintPosition).FirstOrDefault();
                        int fundToPrintId = fundToPrint?.Id ?? default;
                        if (fundToPrintId > 0)
                        {
                            int currentFundValue = 0;

                            // Today's fund value adds the chosen statistic's worktime records and
                            // subtracts records of fund statistics that draw from it; for example
                            // 300 worked and 60 drawn gives 240.
                            var todayRecords = ec.TANavigator.GetWorktimes(DateTime.Today);
                            var fundToPrintRecords = todayRecords.Where(wt => wt.StatId == fundToPrintId).ToList();

                            foreach (var record in fundToPrintRecords)
                            {
                                currentFundValue += record.sumtime;
                            }

                            var idsOffundUsingFundToPrint = StatisticsRepository.GetStatistics(StatHoursType.Fund)
                                .Where(s => s.UseHoursFundId == fundToPrintId)
                                .Select(s => s.Id).ToList();

                            var fundsUsedRecords = todayRecords.Where(wt => idsOffundUsingFundToPrint.Contains(wt.StatId)).ToList();
                            foreach (var record in fundsUsedRecords)
                            {
                                currentFundValue -= record.sumtime;
                            }

                            // The title and stored value come from the month's first fund value,
                            // and today's computed value is added to that stored total.
                            var dbResults = MonthlyStatisticSumRepository.GetFirstFundValue(ec.User.Id, ec.StartDay.Year, ec.StartDay.Month);

                            string fundTitle = dbResults.Item1;
                            string totalValue = DateTimeUtils.FormatTime(dbResults.Item2 + currentFundValue);

                            display.SetData(LcdLineContent.Fund, fundTitle, totalValue);
                        }
                    }
                    else
                    {
                        // Without the hours add-on license the fund line is set to empty strings.
                        display.SetData(LcdLineContent.Fund, "", "");
                    }
                    break;
            }
        }
    }
}
