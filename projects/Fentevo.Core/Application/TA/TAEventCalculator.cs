/*
 * Handles one time-attendance event from a terminal and works out the reply to show on its
 * display. ProcessEvent branches on the type of the matched interval and on the user's presence.
 * It changes the TAUserStatus held in the EventContext, copies that status into day (Allday) and
 * pair records through the context's worktimes navigator, fills the display message and saves the
 * status. GetFitTimeInterval chooses which timetable interval an event matches. The other helpers
 * compute entry and exit times, split a time span into lateness pairs, cap an exit at a configured
 * worktime limit and choose the day statistic. WriteToWorktimes reads whatever the status holds,
 * so each status setter must run before the write that records it.
 */
using IntervalDuration = Fentevo.Application.TA.DataTypes.IntervalDuration;
using IntervalAggregate = Fentevo.Application.TA.DataTypes.IntervalAggregate;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static Fentevo.FentevoLib.Translations.TranslatedStrings;

namespace Fentevo.Application.TA
{
    /// <summary>
    /// Holds no state except the shared logger. ProcessEvent is the only instance method; the
    /// helpers are static so GetFitTimeInterval and the exit and limit calculations can be called
    /// without an instance.
    /// </summary>
    public class TAEventCalculator
    {
        /// <summary>
        /// Shared by every instance and every static helper; Log creates it again if it has been
        /// cleared to null.
        /// </summary>
        protected static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(TAEventCalculator));
        /// <summary>
        /// Writes a message of the given level. If the static logger is null at call time it is
        /// fetched again first, so logging does not depend on the static initializer having
        /// succeeded.
        /// </summary>
        protected static void Log(Message t, string msg)

        {
            if (log == null) log = MessageLogFactory.GetMessageLogger(typeof(TAEventCalculator));
            log.LogMessage(t, msg);
        }
        /// <summary>
        /// Pripravi odgovor krmilniku, ki je prijavil dogodek. Po potrebi zapise podatke v delezno evidenco.
        /// </summary>
        /// <param name="ec">kontekst, ki je identificiran z interval in uporabnikom, ki je prijavil dogodek</param>
        /// <param name="LCDMessage">posreduje podatke za 16-mestni prikazovalnik, ki pripada krmilniku, ki se posreduje nazaj</param>
        public void ProcessEvent(EventContext ec, PelmeRia.FentevoDisplayText LCDMessage)
        {
            // Logs the status exactly as it was when the event arrived, before any branch below
            // changes it, so a trace shows what each decision was based on.
            Log(Message.debug, $"User={ec.User} Event time={ec.Event.EventTime} Status: Present={ec.UserStatus.IsPresent} Temp={ec.UserStatus.isTemp} last Interval={ec.UserStatus.Interval.Id} {ec.UserStatus.Interval.Name} DaySum={ec.DaySum}");

            // With global strict mode, a Napaka interval that arrives while the user is absent or
            // in-house is recorded as an error pair and processing stops. The display message is
            // left as the caller passed it.
            if (TASettings.IntervalsStrictMode && ec.Interval.Type == IntervalTypes.Napaka && (!ec.UserStatus.IsPresent || ec.UserStatus.IsInHouse))
            {
                // The in and out times are both the event time, so the error pair has zero length.
                // It marks the event without adding worked time.
                ec.UserStatus.SetPairError(ec.Event, ec.Interval, ec.StartDay, ec.Event.EventTime, ec.Event.EventTime);
                // The pair is written before the status is saved. Both read the pair fields that
                // SetPairError has just set.
                WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, ec.Interval, ec.StartDay);
                TAUserStatusRepository.Save(ec.UserStatus);
                return;
            }

            //Calculate Intervals/Interval
            if (ec.Interval.StrictMode)
            {
                // A strict-mode interval does not follow the normal presence alternation. An Entry
                // while already present starts the day entry again, and an Exit while absent
                // records an exit. Both write only the Allday record and return early.
                if (ec.UserStatus.IsPresent && ec.Interval.Type == IntervalTypes.Entry)
                {
                    LCDMessage.TAInterval = LcdLineContentInterval.Entry;

                    var isNewDay = false;
                    // The stored day entry is dated before this event's start day, so the status
                    // belongs to an earlier day. It is reset to a new day that starts at StartDay
                    // plus the NightWorkNewDay offset.
                    if (ec.UserStatus.DayEntry.Date < ec.StartDay)
                    {
                        TAUtils.SetUserStatusNEWDAY(ec.UserStatus, ec.TANavigator, ec.StartDay.Add(TASettings.NightWorkNewDay), ec.Event.EventTime, 0, ec.IsRealTime);
                        isNewDay = true;
                    }
                    // GetTimeEntry returns either a resolved automatic entry time or the event
                    // time adjusted by the interval's start modifier.
                    var time = GetTimeEntry(ec, ec.Interval);
                    // After a new-day reset, DayEntry and DayEntryEvent take this entry's values
                    // before SetDayEntry runs, so the first entry of the new day is this event.
                    if (isNewDay)
                    {
                        ec.UserStatus.DayEntry = time;
                        ec.UserStatus.DayEntryEvent = ec.Event.EventTime;
                    }
                    SetDayEntry(ec, ec.Interval, time, ec.Interval.Text, false);
                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                    TAUserStatusRepository.Save(ec.UserStatus);
                    return;
                }

                if (!ec.UserStatus.IsPresent && ec.Interval.Type == IntervalTypes.Exit)
                {
                    LCDMessage.TAInterval = LcdLineContentInterval.Exit;
                    // InitUserDayStatus clears the day fields of the status. DayEntry is kept
                    // across the reset because WriteToWorktimes compares it with DayLastEntry to
                    // choose which day record to update.
                    var dayEntry = ec.UserStatus.DayEntry;
                    TAUserStatusRepository.InitUserDayStatus(ec.UserStatus);
                    ec.UserStatus.DayEntry = dayEntry;
                    // The exit time comes from the interval's StopAt modifier applied to the event
                    // time.
                    var time = GetTimeExit(ec, ec.Interval);
                    // SetDayExit may cap the exit at a worktime limit and then record an error
                    // pair for the excess before the Allday record is written.
                    SetDayExit(ec, ec.Interval, time, ec.Interval.Text, false);
                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                    // The day fields are cleared again after the record is written. The saved
                    // status then holds no open day for the next event.
                    TAUserStatusRepository.InitUserDayStatus(ec.UserStatus);
                    TAUserStatusRepository.Save(ec.UserStatus);
                    return;
                }
            }

            // Tid, Okno, DodajStatistiko, DnevnaStatistika and Statistika only report, cancel or
            // set statistics. All entries, exits and automatic intervals go through the default
            // branch, the only branch that ends by saving the status.
            switch (ec.Interval.Type)
            {
                case IntervalTypes.Tid:
                    {
                        // The translated "from" word is lowercased so it can follow the status
                        // label, such as a present label followed by the last entry time.
                        var returnFrom = TranslationManager.Translate(TranslatedStrings.From, ec.User.Language).ToLower();
                        // Tid only reports the current status on the display. No record is written
                        // and the status is not saved on this path.
                        if (ec.UserStatus.IsPresent)
                        {
                            if (ec.UserStatus.IsInHouse)
                            {
                                LCDMessage.TAInterval = LcdLineContentInterval.InHome;
                                // The time is shown as hours and minutes, so an entry at 07:05:42
                                // is shown as 07:05.
                                LCDMessage.SetData(LcdLineContent.Line2, $"{Present.Translate(ec.User.Language)} {returnFrom}", ec.UserStatus.DayLastEntry.TimeOfDay.ToString(@"hh\:mm"));
                            }
                            else
                            {
                                LCDMessage.TAInterval = LcdLineContentInterval.InInterval;
                                LCDMessage.SetData(LcdLineContent.Line3, $"{ec.UserStatus.Interval.Text} {returnFrom}", ec.UserStatus.PairInTime.TimeOfDay.ToString(@"hh\:mm"));
                            }
                        }
                        else
                        {
                            LCDMessage.TAInterval = LcdLineContentInterval.InInterval;
                            var notPresent = NotPresent.Translate(ec.User.Language);
                            // Before the first event of the day there is no exit time to show, so
                            // only the not-present label is displayed.
                            if (ec.UserStatus.IsFirstEvent)
                            {
                                // INIT pa ni bil se izveden
                                LCDMessage.SetData(LcdLineContent.Line2, notPresent, "");
                            }
                            else
                            {
                                // Shows the time of the last day exit after the not-present label.
                                LCDMessage.SetData(LcdLineContent.Line2, $"{notPresent} {returnFrom}", ec.UserStatus.DayExit.TimeOfDay.ToString(@"hh\:mm"));
                            }
                        }

                        break;
                    }

                // Okno cancels the user's previous event with this interval's button. The cancel
                // succeeds only at the same place and within 30 seconds. A previous event at
                // 08:00:10 can be cancelled by an event at 08:00:35 but not by one at 08:00:45.
                case IntervalTypes.Okno:
                    {
                        // Skipped when the status is temporary. Nothing is written to the display
                        // in that case.
                        if (!ec.UserStatus.isTemp)
                        {
                            // Searches for the user's last TA event before this event's time that
                            // used the same button.
                            var he = Repositories.HardwareEventsRepository.GetLastTAEvent(ec.User.Id,
                                ec.Event.EventTime, new[] { ec.Interval.Button });
                            if (he != null)
                            {
                                if (ec.Event.PlaceId == he.PlaceId)
                                {
                                    if (ec.Event.EventTime < he.EventTime.AddSeconds(30))
                                    {
                                        // The previous event is flagged as ignored and saved
                                        // before the day is recomputed, so the recompute runs
                                        // after the flag has been stored.
                                        he.IgnoreInTA = true;
                                        Repositories.HardwareEventsRepository.Update(he);
                                        LCDMessage.SetLine(1,
                                            Cancel.Translate(ec.User.Language));
                                        LCDMessage.SetLine(2,
                                            (he.Notes ?? "").Split('|').First().Trim());

                                        // The recompute covers only the event's start day, checks
                                        // month locking and deletes manual entries for that day.
                                        RecomputeInputInfo info = new RecomputeInputInfo
                                        {
                                            CallerSessionData = null,
                                            UserId = ec.User.Id,
                                            StartDay = ec.StartDay,
                                            EndDay = ec.StartDay,
                                            SkipManual = false,
                                            OverwriteManual = false,
                                            DeleteManual = true,
                                            CheckMonthLocking = true,
                                            WorktimesNavigator = ec.TANavigator,
                                        };
                                        TAUtils.Recompute(info);
                                    }
                                    else
                                    {
                                        // A cancel more than 30 seconds after the previous event
                                        // only reports that it is too late. The previous event is
                                        // not changed.
                                        LCDMessage.SetLine(1,
                                            TooLateToCancel.Translate(ec.User.Language));
                                        LCDMessage.SetLine(2, string.Empty);
                                    }
                                }
                                else
                                {
                                    // A cancel from a different place than the previous event is
                                    // refused.
                                    LCDMessage.SetLine(1,
                                        TranslatedStrings.WrongLocation.Translate(ec.User.Language));
                                    LCDMessage.SetLine(2, string.Empty);
                                }
                            }
                            else
                            {
                                // No earlier event with this button was found, so an error is
                                // shown.
                                LCDMessage.SetLine(1, TranslatedStrings.Error.Translate(ec.User.Language));
                                LCDMessage.SetLine(2, string.Empty);
                            }
                        }

                        break;
                    }
                case IntervalTypes.DodajStatistiko:
                    {
                        // Shows the translated "mm_add" text followed by the interval text.
                        LCDMessage.SetLine(1, TranslationManager.Translate("mm_add", null, ec.User.Language));
                        LCDMessage.SetLine(2, ec.Interval.Text);
                        // Adds a statistic record for the day whose sumtime is the interval's
                        // MaxDuration. The user status itself is not changed or saved by this
                        // branch.
                        var worktime = new Worktime
                        {
                            master = WorktimesRecordType.Statistic,
                            datasource = WorktimesDataSource.rawdata,
                            UserId = ec.User.Id,
                            TimetableId = ec.Timetable.Id,
                            IntervalId = ec.Interval.Id,
                            StatId = ec.Interval.StatisticId,
                            startDay = ec.StartDay,
                            sumtime = ec.Interval.MaxDuration,
                        };
                        ec.TANavigator.Save(worktime);
                        break;
                    }
                // Does nothing for a temporary status. Otherwise it shows the statistic type on
                // the display and recomputes the event's start day.
                case IntervalTypes.DnevnaStatistika:
                    {
                        if (!ec.UserStatus.isTemp)
                        {
                            // The first display line is the translation keyword of this interval's
                            // type.
                            var intervalType = Repositories.IntervalTypesCollection.Instance.GetType(ec.Interval.Type);
                            var line1 = TranslationManager.Translate(intervalType.translateKeyword, null, ec.User.Language);
                            LCDMessage.SetLine(1, line1);
                            LCDMessage.SetLine(2, ec.Interval.Text);

                            // Shifts are reloaded and the context is initialized again before the
                            // recompute. The recompute then runs with current shift data rather
                            // than the data loaded when the context was built.
                            ec.TANavigator.LoadShifts();
                            ec.Initialize();
                            var info = new RecomputeInputInfo
                            {
                                CallerSessionData = null,
                                UserId = ec.User.Id,
                                StartDay = ec.StartDay,
                                EndDay = ec.StartDay,
                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,
                                CheckMonthLocking = true,
                                WorktimesNavigator = ec.TANavigator,
                            };
                            TAUtils.Recompute(info);
                        }

                        break;
                    }
                // Opens an automatic statistic for the interval's statistic. Once the user already
                // has events this day it starts on the next day. For the first event it starts on
                // the start day itself. With a start day of the 10th and earlier events, it starts
                // on the 11th.
                case IntervalTypes.Statistika:
                    {
                        if (!ec.UserStatus.isTemp)
                        {
                            DateTime dateAutoStatIsUsed;
                            if (!ec.UserStatus.IsFirstEvent)
                            {
                                dateAutoStatIsUsed = ec.StartDay.AddDays(1);
                            }
                            else
                                dateAutoStatIsUsed = ec.StartDay;
                            ec.TANavigator.OpenAutomaticStatistic(dateAutoStatIsUsed, ec.Interval.StatisticId);

                            var intervalType = Repositories.IntervalTypesCollection.Instance.GetType(ec.Interval.Type);
                            var line1 = TranslationManager.Translate(intervalType.translateKeyword, null, ec.User.Language);
                            LCDMessage.SetLine(1, line1);
                            LCDMessage.SetLine(2, ec.Interval.Text);
                        }
                        break;
                    }
                default: //intervali, ki so razlicni od intervalov zacetka, konca, napake ali statistike
                    {
                        if (!ec.UserStatus.isTemp)
                        {
                            // Any other interval closes an automatic statistic as of the day
                            // before the start day, which is the counterpart of the Statistika
                            // branch above. This is skipped for temporary statuses.
                            ec.TANavigator.CloseAutomaticStatistic(ec.StartDay.AddDays(-1));
                        }

                        // Takes the day record. When it has neither an in time nor an out time,
                        // the day carries only a statistic.
                        var myInterval = ec.TANavigator.GetDayInterval(ec.StartDay);
                        if (myInterval.InTime == DateTime.MinValue && myInterval.OutTime == DateTime.MinValue)
                        {
                            // A statistic that does not overwrite existing data is kept on a copy
                            // record. This happens when the event comes through a system interval
                            // or one set to add an entry instead of overwriting.
                            var activeStat = Repositories.StatisticsRepository.GetById(myInterval.StatId);
                            // Ce je trenutno Nedovoljeni prihodi/odhodi in ce statistika ne prepisuje obstojecih podatkov
                            if (activeStat != null && !activeStat.Overwrite && (ec.Interval.system || ec.Interval.AddEntryInsteadOfOverwrite))
                            {
                                // The copy is a LegacyWorktime record that takes over the
                                // statistic, source, hand time and confirmation flag. It is saved
                                // before the original is changed, so the old statistic stays
                                // recorded.
                                var worktimeCopy = ec.TANavigator.AddDayRecord(ec.StartDay, WorktimesRecordType.LegacyWorktime);
                                worktimeCopy.StatId = myInterval.StatId;
                                worktimeCopy.StatChanged = myInterval.StatChanged;
                                worktimeCopy.datasource = myInterval.datasource;
                                worktimeCopy.HandTime = myInterval.HandTime;
                                worktimeCopy.hasConfirmedStatistic = myInterval.hasConfirmedStatistic;
                                ec.TANavigator.Save(worktimeCopy);

                                // Nastavi Nedovoljeno prisotnost
                                myInterval.StatId = Repositories.TA.TASettings.StatisticNotPresent.Id;
                                myInterval.StatChanged = false;
                                myInterval.datasource = WorktimesDataSource.rawdata;
                                myInterval.HandTime = Repositories.TA.TASettings.StatisticNotPresent.isAskHoursDefaultWO ? myInterval.WorkObligation : 0;
                                myInterval.hasConfirmedStatistic = false;
                                ec.TANavigator.Save(myInterval);

                                // For a confirmable statistic, the existing confirmation data is
                                // moved to the copy record so it stays with the statistic it
                                // confirms.
                                if (activeStat.isConfirmable)
                                {
                                    var oldConfirmationData = StatisticConfirmationDataRepository.GetByWorktimeId(myInterval.Id);
                                    oldConfirmationData.WorktimeId = worktimeCopy.Id;
                                    StatisticConfirmationDataRepository.Save(oldConfirmationData);
                                }
                            }
                        }

                        // The user is absent, so this event starts an interval. The else branch
                        // further down handles closing the open interval.
                        if (!ec.UserStatus.IsPresent) //Je prost, sam lahko zacne interval
                        {
                            var time = GetTimeEntry(ec, ec.Interval);

                            // The entry is refused when the interval is Napaka or when the rest
                            // since the previous workday is too short. The message names the
                            // cause: illegal entry for Napaka, premature entry otherwise.
                            if (ec.Interval.Type == IntervalTypes.Napaka || !ec.TANavigator.CheckRestBetweenConsecutiveWorkDays(ec.Timetable, ec.StartDay, time))
                            {
                                var entryErrorMsg = ec.Interval.Type == IntervalTypes.Napaka ? IllegalEntry.Translate(ec.User.Language) : PrematureEntry.Translate(ec.User.Language);
                                LCDMessage.SetData(LcdLineContent.Line3, entryErrorMsg);
                                // On the first event of the day the refused entry becomes an error
                                // day entry on the system error interval. Later in the day it
                                // becomes a zero-length error pair instead, so the existing day
                                // entry is kept.
                                if (ec.UserStatus.IsFirstEvent)
                                {
                                    SetDayEntry(ec, TASettings.IntervalSysError, time, entryErrorMsg, true);
                                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                                }
                                else
                                {
                                    LCDMessage.SetLine(1, TranslationManager.Translate(TranslatedStrings.ErrorEntryExit, ec.User.Language));
                                    LCDMessage.SetLine(3, TranslationManager.Translate(TranslatedStrings.NoInterval, ec.User.Language));
                                    ec.UserStatus.SetPairError(ec.Event, TASettings.IntervalSysError, ec.StartDay, time, time);
                                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, TASettings.IntervalSysError, ec.StartDay);
                                }
                            }
                            else
                            {
                                LCDMessage.SetData(LcdLineContent.Line3, ec.Interval.Text);

                                //Interval Automatic entry/exit
                                if (ec.Interval.Type == IntervalTypes.Automatic && ec.Interval.IsAutoEntry)
                                {
                                    // For an automatic interval with auto entry, an event before
                                    // AutoFrom minutes past midnight of the entry date starts a
                                    // normal entry and opens a pair, if AddEntry is set. With
                                    // AutoFrom 480, an event at 07:50 takes this path and one at
                                    // 08:10 takes the auto-entry path below.
                                    if (ec.Interval.AddEntry && ec.Event.EventTime < time.Date.AddMinutes(ec.Interval.AutoFrom))
                                    {
                                        var text = Entry.Translate(ec.User.Language) + " " + ec.Interval.Text;
                                        SetDayEntry(ec, TASettings.IntervalSysEntryExit, time, text, false);
                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);

                                        // Opens a pair on this interval starting at the entry
                                        // time. It stays open until a later event closes it.
                                        ec.UserStatus.SetPairEntry(ec.Event, ec.Interval, ec.StartDay, time);
                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, ec.Interval, ec.StartDay);

                                        if (ec.Interval.MaxDurationModifier == MaxDurationModifierType.ByPlaceDayQuota)
                                        {
                                            var place = Repositories.PlacesRepository.GetPlaceParentWithUseLimitation(ec.UserStatus.DayQuotaPlaceId);
                                            if (place != null)
                                            {
                                                var aggregate = TAUtils.GetStatisticAggregate(ec.Interval.StatisticId, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                                                LCDMessage.SetData(LcdLineContent.Line4, TranslationManager.Translate(TranslatedStrings.Time, ec.User.Language),
                                            $"{DateTimeUtils.FormatTime(aggregate.Duration)} / {DateTimeUtils.FormatTime(place.AllowedIntervalDuration)}");
                                            }
                                        }
                                        LCDMessage.TAInterval = LcdLineContentInterval.InFast;
                                    }
                                    else
                                    {
                                        // Auto entry records the day entry and at once records
                                        // pairs from the entry time to the interval's exit time
                                        // through AddLatenessIntervals. No pair is left open.
                                        var text = AutoEntry.Translate(ec.User.Language) + " " + ec.Interval.Text;
                                        SetDayEntry(ec, TASettings.IntervalSysEntryExit, time, text, false);
                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                                        var endTime = GetTimeExit(ec, ec.Interval);

                                        var latenessIntervals = AddLatenessIntervals(ec, ec.Interval, true, true, time, endTime, false, false);

                                        if (ec.Interval.MaxDurationModifier == MaxDurationModifierType.ByPlaceDayQuota)
                                        {
                                            var place = Repositories.PlacesRepository.GetPlaceParentWithUseLimitation(ec.UserStatus.DayQuotaPlaceId);
                                            if (place != null)
                                            {
                                                var aggregate = TAUtils.GetStatisticAggregate(ec.Interval.StatisticId, ec.StartDay, endTime, ec.TANavigator);
                                                LCDMessage.SetData(LcdLineContent.Line4, TranslationManager.Translate(TranslatedStrings.Time, ec.User.Language),
                                            $"{DateTimeUtils.FormatTime(aggregate.Duration)} / {DateTimeUtils.FormatTime(place.AllowedIntervalDuration)}");
                                            }
                                        }
                                        else
                                        {
                                            if (latenessIntervals.Any(d => d.Lateness > 0 || d.Excess > 0))
                                            {
                                                LCDMessage.SetData(LcdLineContent.Line4, TranslatedStrings.Late.Translate(ec.User.Language),
                                                DateTimeUtils.FormatTime(latenessIntervals.First().Lateness));
                                            }
                                            else // ni zamud ali prekoracitev
                                            {
                                                LCDMessage.SetData(LcdLineContent.Line4, TranslatedStrings.Time.Translate(ec.User.Language),
                                                DateTimeUtils.FormatTime(DateTimeUtils.TimeDuration(ec.Event.EventTime, time)));
                                            }
                                        }
                                        LCDMessage.TAInterval = LcdLineContentInterval.Out;

                                    }
                                }
                                else
                                {
                                    // An automatic interval without auto entry always sets the day
                                    // entry but opens a pair only when AddEntry is set. Only then
                                    // does the display switch to InFast.
                                    if (ec.Interval.Type == IntervalTypes.Automatic)
                                    {
                                        var text = Entry.Translate(ec.User.Language) + " " + ec.Interval.Text;
                                        SetDayEntry(ec, TASettings.IntervalSysEntryExit, time, text, false);
                                        if (ec.Interval.AddEntry)
                                        {
                                            ec.UserStatus.SetPairEntry(ec.Event, ec.Interval, ec.StartDay, time);
                                            WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, ec.Interval, ec.StartDay);
                                            if (ec.Interval.MaxDurationModifier == MaxDurationModifierType.ByPlaceDayQuota)
                                            {
                                                var myPlace = Repositories.PlacesRepository.GetPlaceParentWithUseLimitation(ec.UserStatus.DayQuotaPlaceId);
                                                if (myPlace != null)
                                                {
                                                    var aggregate = TAUtils.GetStatisticAggregate(ec.Interval.StatisticId, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                                                    LCDMessage.SetData(LcdLineContent.Line4, TranslationManager.Translate(TranslatedStrings.Time, ec.User.Language),
                                                        $"{DateTimeUtils.FormatTime(aggregate.Duration)} / {DateTimeUtils.FormatTime(myPlace.AllowedIntervalDuration)}");
                                                }
                                            }
                                            LCDMessage.TAInterval = LcdLineContentInterval.InFast;
                                        }
                                    }
                                    else // ostali intervali
                                    {
                                        // Entries before lateTime, AddEntryTime minutes after
                                        // midnight, get a lateness pair. If NightWork were 22:00
                                        // and NightWorkNewDay 06:00, then AddEntryTime 60 with an
                                        // entry at 22:30 moves lateTime to 01:00 on the next day,
                                        // giving a 22:30 to 01:00 pair.
                                        var lateTime = time.Date.AddMinutes(ec.Interval.AddEntryTime);
                                        if (lateTime < time && lateTime.TimeOfDay < TASettings.NightWorkNewDay && time.TimeOfDay >= TASettings.NightWork) //primer, ko gre oseba na delo zjutraj pred 12.00, ampak se ne prijavi na dolocenem prehodu ki je vezan ob 8.00, ampak je njegov ostali cas dela enak intervalu
                                        {
                                            lateTime = lateTime.AddDays(1); // sistemski cas iz krmilnika se zamakne za en dan nazaj, tako da se da to upostevati pri vdom kar je glede pozitivnega in negativnega intervala
                                        }

                                        // **** OVERTIME ANNOUNCE ****
                                        if (ec.OvertimeAnnounce != null)
                                        {
                                            // When no interval in the AddEntryInterval lateness
                                            // chain is flagged for overtime announce, lateTime
                                            // becomes the later of the announce start and the
                                            // entry, via MaxOrDefault.
                                            var latenessIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddEntryInterval);
                                            if (!latenessIntervals.Any(i => i.OvertimeAnnounce))
                                            {
                                                lateTime = DateTimeUtils.MaxOrDefault(ec.OvertimeAnnounce.FromTime, time);
                                            }

                                            // When the first chained interval is flagged, or the
                                            // chain is empty and AddEntry is off, the entry time
                                            // itself moves to the announce start.
                                            if (latenessIntervals.FirstOrDefault()?.OvertimeAnnounce ?? !ec.Interval.AddEntry)
                                            {
                                                time = DateTimeUtils.MaxOrDefault(ec.OvertimeAnnounce.FromTime, time);
                                            }
                                        }

                                        // **** WORK SCHEDULE ****
                                        if (ec.WorkSchedule != null)
                                        {
                                            // This runs after the announce block and works on the
                                            // time it may have moved. Here the work-schedule start
                                            // moves lateTime and, under the same conditions, the
                                            // entry time.
                                            var latenessIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddEntryInterval);
                                            if (!latenessIntervals.Any(i => i.WorkSchedule))
                                            {
                                                lateTime = DateTimeUtils.MaxOrDefault(ec.WorkSchedule.StartTime, time);
                                            }

                                            if (latenessIntervals.FirstOrDefault()?.WorkSchedule ?? !ec.Interval.AddEntry)
                                            {
                                                time = DateTimeUtils.MaxOrDefault(ec.WorkSchedule.StartTime, time);
                                            }
                                        }

                                        // The day entry is set before the lateness pairs are
                                        // added. AddLatenessIntervals reads DayLastEntry and
                                        // DayExit from the status.
                                        SetDayEntry(ec, ec.Interval, time, ec.Interval.Text, false);
                                        if (ec.Interval.AddEntry && time < lateTime)
                                        {
                                            // If the AddEntryInterval cannot be loaded, the system
                                            // private interval covers the time from entry to
                                            // lateTime.
                                            var intPrivatnost = Repositories.TimetablesRepository.GetInterval(ec.Interval.AddEntryInterval) ?? TASettings.IntervalSysPrivate;

                                            AddLatenessIntervals(ec, intPrivatnost, true, true, time, lateTime, false, false);
                                        }
                                    }
                                    // The Allday record is written once, after either kind of
                                    // entry, so it reflects the day entry and any pairs set above.
                                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                                }
                            }
                        }
                        else
                        // - oseba je ze v stanju prisoten -> zakljuci pretekli interval in napolni datoteko
                        {
                            // The user is present, so this event closes the open interval. The
                            // block ends at the status save below.
                            LCDMessage.TAInterval = LcdLineContentInterval.Exit;

                            //Obracunaj lateness/excess intervale
                            var endTime = GetTimeExit(ec, ec.Interval);
                            if (ec.Interval.Type == IntervalTypes.Automatic && !ec.Interval.AddExit && !ec.UserStatus.Interval.AddExit)
                            {
                                endTime = ec.Event.EventTime;
                            }

                            var durationSum = DateTimeUtils.TimeDuration(endTime, ec.UserStatus.InTime);

                            // KONEC
                            if (ec.UserStatus.Interval.Type == IntervalTypes.Automatic)
                            {
                                // The open interval is automatic, so it is closed first. The day
                                // is closed as well if the previous interval adds an exit or the
                                // new interval closes open intervals.
                                LCDMessage.TAInterval = LcdLineContentInterval.Out;
                                // The open interval, its exit time and its quota place are kept
                                // here. The steps below change the status but still need the
                                // values from when the event arrived.
                                var prevInterval = ec.UserStatus.Interval;
                                var prevExitTime = GetTimeExit(ec, prevInterval);
                                var prevQuotaPlaceId = ec.UserStatus.DayQuotaPlaceId;

                                // With CloseOpenInterval the day exit is set before the lateness
                                // pairs are computed, since GetLatenessIntervals receives DayExit.
                                if (ec.Interval.CloseOpenInterval) // Sledi avtomatici zakljuci se aktivno trenutni interval z nastavljenim dnevnim opravilom
                                {
                                    ec.UserStatus.DayExit = endTime;
                                }
                                // Splits the open pair from PairInTime to the previous interval's
                                // exit time into lateness pairs. Only the out time may be
                                // adjusted, because modifyInTime is false.
                                var latenessIntervals = AddLatenessIntervals(ec, prevInterval, false, true, ec.UserStatus.PairInTime, prevExitTime, false, false);
                                var dayExitText = ec.Interval.Text;
                                // Otherwise the exit becomes the out time of the last lateness
                                // pair, which needs a non-empty list, and the exit text becomes
                                // "Exit" plus the previous interval's text.
                                if (!ec.Interval.CloseOpenInterval)
                                {
                                    endTime = latenessIntervals.Last().OutTime;
                                    dayExitText = $"{Exit.Translate(ec.User.Language)} {prevInterval.Text}";
                                }
                                if (prevInterval.AddExit || ec.Interval.CloseOpenInterval)
                                {
                                    SetDayExit(ec, ec.Interval, endTime, dayExitText, false);
                                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);

                                    // The day sum is recalculated before GetDayDuration reads the
                                    // day record's PresentSumTime, so the duration includes the
                                    // pair just closed.
                                    TAUtils.RecalculateSum(ec.User.Id, ec.StartDay, ec.StartDay, false, false, ec.TANavigator);

                                    // latenessDate starts at the computed out time. Without
                                    // overtime announce or work schedule, the exit becomes the out
                                    // time plus lateness minutes: 16:00 plus 15 gives 16:15.
                                    var duration = TAUtils.GetDayDuration(ec.UserStatus.Interval, ec.UserStatus.DayEntryPlaceId, ec.StartDay, ec.UserStatus.DayLastEntry, ec.UserStatus.DayExit, ec.TANavigator.GetDayInterval(ec.StartDay).PresentSumTime, ec.TANavigator);
                                    var latenessDate = duration.OutTime;

                                    // **** OVERTIME ANNOUNCE ****
                                    var announceUsed = false;
                                    if (ec.OvertimeAnnounce != null)
                                    {
                                        var announceIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddExitInterval);
                                        var oForRatio = announceIntervals.LastOrDefault(i => i.OvertimeAnnounce) ?? ec.UserStatus.Interval;
                                        // The announced window runs from the later of the announce
                                        // start and the last entry. It ends at the earliest of the
                                        // announce end, the day exit and the start plus the
                                        // announced duration. For example, an announce from 16:00
                                        // to 18:00 lasting 60 minutes, an entry at 07:00 and an
                                        // exit at 19:00 give 16:00 to 17:00.
                                        var from = DateTimeUtils.MaxOrDefault(ec.OvertimeAnnounce.FromTime, ec.UserStatus.DayLastEntry);
                                        var to = DateTimeUtils.MinOrDefault(ec.OvertimeAnnounce.ToTime, ec.UserStatus.DayExit, from.AddMinutes(ec.OvertimeAnnounce.Duration));
                                        var hours = TAUtils.GetIntervalDuration(oForRatio, ec.UserStatus.DayQuotaPlaceId, ec.UserStatus.DayLastEntryPlaceId, ec.StartDay, from, to, ec.TANavigator);

                                        // When no chained exit interval is flagged for overtime
                                        // announce, excess time starts where the announced hours
                                        // end. announceUsed passes this on to the lateness split.
                                        if (!announceIntervals.Any(i => i.OvertimeAnnounce))
                                        {
                                            latenessDate = hours.OutTime;
                                            announceUsed = true;
                                        }

                                        // The exit becomes the earlier of the announced out time
                                        // and the duration out time plus lateness.
                                        if (announceIntervals.LastOrDefault()?.OvertimeAnnounce ?? !ec.Interval.AddExit)
                                        {
                                            endTime = DateTimeUtils.MinOrDefault(hours.OutTime, duration.OutTime.AddMinutes(duration.Lateness));
                                        }
                                    }
                                    else
                                    {
                                        endTime = duration.OutTime.AddMinutes(duration.Lateness);
                                    }

                                    // **** WORK SCHEDULE ****
                                    var scheduleUsed = false;
                                    if (ec.WorkSchedule != null)
                                    {
                                        // This applies the same rule to the work schedule. The
                                        // window runs from the schedule start or last entry,
                                        // whichever is later, to the schedule end or day exit,
                                        // whichever is earlier, with no duration cap.
                                        var scheduleIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddExitInterval);
                                        var sForRatio = scheduleIntervals.LastOrDefault(i => i.WorkSchedule) ?? ec.UserStatus.Interval;
                                        var from = DateTimeUtils.MaxOrDefault(ec.WorkSchedule.StartTime, ec.UserStatus.DayLastEntry);
                                        var to = DateTimeUtils.MinOrDefault(ec.WorkSchedule.EndTime, ec.UserStatus.DayExit);
                                        var hours = TAUtils.GetIntervalDuration(sForRatio, ec.UserStatus.DayQuotaPlaceId, ec.UserStatus.DayLastEntryPlaceId, ec.StartDay, from, to, ec.TANavigator);

                                        if (!scheduleIntervals.Any(i => i.WorkSchedule))
                                        {
                                            latenessDate = hours.OutTime;
                                            scheduleUsed = true;
                                        }

                                        if (scheduleIntervals.LastOrDefault()?.WorkSchedule ?? !ec.Interval.AddExit)
                                        {
                                            endTime = DateTimeUtils.MinOrDefault(hours.OutTime, duration.OutTime.AddMinutes(duration.Lateness));
                                        }
                                    }
                                    else
                                    {
                                        endTime = duration.OutTime.AddMinutes(duration.Lateness);
                                    }

                                    // The Allday record is written again only if the exit time
                                    // actually changed.
                                    if (ec.UserStatus.DayExit != endTime)
                                    {
                                        ec.UserStatus.DayExit = endTime;
                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                                    }
                                    // An excess pair is added only when latenessDate lies between
                                    // the day entry and the exit. It uses AddExitInterval when
                                    // that is positive, otherwise the system private interval. A
                                    // lookup that returns null adds nothing.
                                    if (ec.Interval.AddExit && ec.UserStatus.DayEntry <= latenessDate && latenessDate < endTime)
                                    {
                                        var intPrivatnost = TASettings.IntervalSysPrivate;
                                        if (ec.Interval.AddExitInterval > 0)
                                        {
                                            intPrivatnost = Repositories.TimetablesRepository.GetInterval(ec.Interval.AddExitInterval);
                                        }

                                        if (intPrivatnost != null)
                                        {
                                            var os = Exit.Translate(ec.User.Language) + " " + intPrivatnost.Text;
                                            AddLatenessIntervals(ec, intPrivatnost, true, true, latenessDate, endTime, announceUsed, scheduleUsed);

                                            // The day exit is set again after the pairs, with
                                            // "Exit" plus the excess interval's text. SetDayExit
                                            // may still cap it at a worktime limit.
                                            SetDayExit(ec, ec.Interval, endTime, os, false);
                                        }
                                    }

                                    // An Entry interval that closes open intervals starts the next
                                    // day entry right after closing. It uses the same lateTime,
                                    // overtime-announce and work-schedule rules as an entry by an
                                    // absent user.
                                    if (ec.Interval.CloseOpenInterval && ec.Interval.Type == IntervalTypes.Entry)
                                    {
                                        var nextTime = GetTimeEntry(ec, ec.Interval);
                                        var lateTime = nextTime.Date.AddMinutes(ec.Interval.AddEntryTime);
                                        if (lateTime < nextTime && lateTime.TimeOfDay < TASettings.NightWorkNewDay && nextTime.TimeOfDay >= TASettings.NightWork) //primer, ko gre oseba na delo zjutraj pred 12.00, ampak se ne prijavi na dolocenem prehodu ki je vezan ob 8.00, ampak je njegov ostali cas dela enak intervalu
                                        {
                                            lateTime = lateTime.AddDays(1); // sistemski cas iz krmilnika se zamakne za en dan nazaj, tako da se da to upostevati pri vdom kar je glede pozitivnega in negativnega intervala
                                        }

                                        // **** OVERTIME ANNOUNCE ****
                                        if (ec.OvertimeAnnounce != null)
                                        {
                                            var announceIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddEntryInterval);
                                            if (!announceIntervals.Any(i => i.OvertimeAnnounce))
                                            {
                                                lateTime = DateTimeUtils.MaxOrDefault(ec.OvertimeAnnounce.FromTime, nextTime);
                                            }

                                            if (announceIntervals.FirstOrDefault()?.OvertimeAnnounce ?? !ec.Interval.AddEntry)
                                            {
                                                nextTime = DateTimeUtils.MaxOrDefault(ec.OvertimeAnnounce.FromTime, nextTime);
                                            }
                                        }

                                        // **** WORK SCHEDULE ****
                                        if (ec.WorkSchedule != null)
                                        {
                                            var scheduleIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddEntryInterval);
                                            if (!scheduleIntervals.Any(i => i.WorkSchedule))
                                            {
                                                lateTime = DateTimeUtils.MaxOrDefault(ec.WorkSchedule.StartTime, nextTime);
                                            }

                                            if (scheduleIntervals.FirstOrDefault()?.WorkSchedule ?? !ec.Interval.AddEntry)
                                            {
                                                nextTime = DateTimeUtils.MaxOrDefault(ec.WorkSchedule.StartTime, nextTime);
                                            }
                                        }

                                        // An entry earlier than lateTime gets the text "Entry"
                                        // plus the lateness interval, and a pair covering the span
                                        // up to lateTime. Otherwise the plain interval text is
                                        // used.
                                        if (ec.Interval.AddEntry && nextTime < lateTime)
                                        {
                                            var intPrivatnost = Repositories.TimetablesRepository.GetInterval(ec.Interval.AddEntryInterval) ?? TASettings.IntervalSysPrivate;
                                            var os = Entry.Translate(ec.User.Language) + " " + intPrivatnost.Text;
                                            SetDayEntry(ec, ec.Interval, nextTime, os, false);
                                            AddLatenessIntervals(ec, intPrivatnost, true, true, nextTime, lateTime, false, false);
                                        }
                                        else
                                        {
                                            SetDayEntry(ec, ec.Interval, nextTime, ec.Interval.Text, false);
                                        }

                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                                        LCDMessage.SetData(LcdLineContent.Line3, ec.Interval.Text);
                                    }
                                    else
                                    {
                                        LCDMessage.SetData(LcdLineContent.Line3, dayExitText);
                                    }
                                }
                                else
                                {
                                    // The day stays open, so the display only reports a return
                                    // from the automatic interval.
                                    LCDMessage.SetData(LcdLineContent.Line3, Return.Translate(ec.User.Language) + " " + prevInterval.Text);
                                }

                                // If the new interval is itself automatic, it is started. With
                                // FromBeginning it is backfilled from AutoFrom minutes past
                                // midnight: AutoFrom 720 and an exit time of 12:30 give a 12:00 to
                                // 12:30 pair. With FromEnd, AutoFrom 15 gives 12:15 to 12:30.
                                if (ec.Interval.Type == IntervalTypes.Automatic) // LXFILL
                                {
                                    var zaHodPrekinitve = GetTimeExit(ec, ec.Interval);
                                    var isFilled = false;
                                    switch (ec.Interval.AutoFromModifier)
                                    {
                                        case AutoFromModifierType.FromBeginning: //do stevila minut
                                            if (ec.Interval.AutoFrom <= zaHodPrekinitve.TimeOfDay.TotalMinutes)
                                            {
                                                endTime = zaHodPrekinitve.Date.AddMinutes(ec.Interval.AutoFrom);
                                                isFilled = true;
                                            }
                                            else if (ec.Interval.AutoFrom >= TASettings.NightWork.TotalMinutes && zaHodPrekinitve.TimeOfDay < TASettings.NightWorkNewDay)
                                            {
                                                endTime = zaHodPrekinitve.Date.AddMinutes(ec.Interval.AutoFrom).AddDays(-1);
                                                isFilled = true;
                                            }
                                            break;
                                        case AutoFromModifierType.FromEnd: //izborno stevilo minut
                                            {
                                                endTime = zaHodPrekinitve.AddMinutes(-ec.Interval.AutoFrom);
                                                isFilled = true;
                                                break;
                                            }
                                    }
                                    // Backfilled time is recorded at once as pairs. Otherwise a
                                    // pair is opened at the start-modified event time and stays
                                    // open.
                                    if (isFilled)
                                    {
                                        AddLatenessIntervals(ec, ec.Interval, true, true, endTime, zaHodPrekinitve, false, false);
                                    }
                                    else
                                    {
                                        endTime = TAUtils.GetModifiedTime(ec.Interval.StartAtModifier, ec.Interval.StartAt, ec.Event.EventTime);
                                        ec.UserStatus.SetPairEntry(ec.Event, ec.Interval, ec.StartDay, endTime); //OPP
                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, ec.Interval, ec.StartDay);
                                    }
                                    LCDMessage.SetData(LcdLineContent.Line3, ec.Interval.Text);
                                }

                                if (prevInterval.MaxDurationModifier == MaxDurationModifierType.ByPlaceDayQuota)
                                {
                                    var place = Repositories.PlacesRepository.GetPlaceParentWithUseLimitation(prevQuotaPlaceId);
                                    if (place != null)
                                    {
                                        var aggregate = TAUtils.GetStatisticAggregate(prevInterval.StatisticId, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                                        LCDMessage.SetData(LcdLineContent.Line4, TranslationManager.Translate(TranslatedStrings.Time, ec.User.Language),
                                            $"{DateTimeUtils.FormatTime(aggregate.Duration)} / {DateTimeUtils.FormatTime(place.AllowedIntervalDuration)}");
                                    }
                                }
                                else // NE STANDARDNI MAX TRAJANJA
                                {
                                    if (latenessIntervals.Any(d => d.Lateness > 0 || d.Excess > 0))
                                    {
                                        LCDMessage.SetData(LcdLineContent.Line4, TranslationManager.Translate(TranslatedStrings.Late,
                                            ec.User.Language), DateTimeUtils.FormatTime(latenessIntervals.First().Lateness));
                                    }
                                    else // ni zamud ali prekoracitev
                                    {
                                        LCDMessage.SetData(LcdLineContent.Line4, TranslationManager.Translate(TranslatedStrings.Time, ec.User.Language),
                                            DateTimeUtils.FormatTime(durationSum));
                                    }
                                }
                            }
                            else
                            {
                                // While present, a Napaka event leaves the open interval as it is.
                                // It records a zero-length error pair, saves the status itself and
                                // returns.
                                if (ec.Interval.Type == IntervalTypes.Napaka)
                                {
                                    //Create pair with error
                                    LCDMessage.SetLine(1, TranslationManager.Translate(TranslatedStrings.ErrorEntryExit, ec.User.Language));
                                    LCDMessage.SetLine(3, TranslationManager.Translate(TranslatedStrings.NoInterval, ec.User.Language));
                                    ec.UserStatus.SetPairError(ec.Event, ec.Interval, ec.StartDay, ec.Event.EventTime, ec.Event.EventTime);
                                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, ec.Interval, ec.StartDay);
                                    TAUserStatusRepository.Save(ec.UserStatus);
                                    return;
                                }

                                // Inside a normal day, an automatic interval starts with the same
                                // backfill rules as above. The display shows InFast, and quota
                                // usage is shown for the new interval.
                                if (ec.Interval.Type == IntervalTypes.Automatic)
                                {
                                    LCDMessage.TAInterval = LcdLineContentInterval.InFast;
                                    var zaHodPrekinitve = GetTimeExit(ec, ec.Interval);
                                    var isFilled = false;
                                    switch (ec.Interval.AutoFromModifier)
                                    {
                                        case AutoFromModifierType.FromBeginning: //do stevila minut
                                            if (ec.Interval.AutoFrom <= zaHodPrekinitve.TimeOfDay.TotalMinutes)
                                            {
                                                endTime = zaHodPrekinitve.Date.AddMinutes(ec.Interval.AutoFrom);
                                                isFilled = true;
                                            }
                                            else if (ec.Interval.AutoFrom >= TASettings.NightWork.TotalMinutes && zaHodPrekinitve.TimeOfDay < TASettings.NightWorkNewDay)
                                            {
                                                endTime = zaHodPrekinitve.Date.AddMinutes(ec.Interval.AutoFrom).AddDays(-1);
                                                isFilled = true;
                                            }
                                            break;
                                        case AutoFromModifierType.FromEnd: //izborno stevilo minut
                                            {
                                                endTime = zaHodPrekinitve.AddMinutes(-ec.Interval.AutoFrom);
                                                isFilled = true;
                                                break;
                                            }
                                    }
                                    if (isFilled)
                                    {
                                        AddLatenessIntervals(ec, ec.Interval, true, true, endTime, zaHodPrekinitve, false, false);
                                    }
                                    else
                                    {
                                        endTime = TAUtils.GetModifiedTime(ec.Interval.StartAtModifier, ec.Interval.StartAt, ec.Event.EventTime);
                                        ec.UserStatus.SetPairEntry(ec.Event, ec.Interval, ec.StartDay, endTime);
                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, ec.Interval, ec.StartDay);
                                    }
                                    LCDMessage.SetData(LcdLineContent.Line3, ec.Interval.Text);

                                    if (ec.Interval.MaxDurationModifier == MaxDurationModifierType.ByPlaceDayQuota)
                                    {
                                        var place = Repositories.PlacesRepository.GetPlaceParentWithUseLimitation(ec.UserStatus.DayQuotaPlaceId);
                                        if (place != null)
                                        {
                                            var aggregate = TAUtils.GetStatisticAggregate(ec.Interval.StatisticId, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                                            LCDMessage.SetData(LcdLineContent.Line4, TranslationManager.Translate(TranslatedStrings.Time, ec.User.Language),
                                                $"{DateTimeUtils.FormatTime(aggregate.Duration)} / {DateTimeUtils.FormatTime(place.AllowedIntervalDuration)}");
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other interval ends the day. An exit earlier than the
                                    // day entry is moved to the entry, so an exit computed as
                                    // 06:55 after a 07:00 entry becomes 07:00.
                                    LCDMessage.SetData(LcdLineContent.Line3, Exit.Translate(ec.User.Language));
                                    if (endTime < ec.UserStatus.DayEntry)
                                    {
                                        endTime = ec.UserStatus.DayEntry;
                                    }
                                    SetDayExit(ec, ec.Interval, endTime, ec.Interval.Text, false);
                                    WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);

                                    // Runs the same exit sequence as the automatic close above.
                                    // The sum is recalculated, the exit is derived from duration
                                    // and lateness, trimmed by overtime announce or work schedule,
                                    // and an excess pair is added.
                                    TAUtils.RecalculateSum(ec.User.Id, ec.StartDay, ec.StartDay, false, false, ec.TANavigator);
                                    var duration = TAUtils.GetDayDuration(ec.UserStatus.Interval, ec.UserStatus.DayEntryPlaceId, ec.StartDay, ec.UserStatus.DayLastEntry, ec.UserStatus.DayExit, ec.TANavigator.GetDayInterval(ec.StartDay).PresentSumTime, ec.TANavigator);
                                    var latenessDate = duration.OutTime;

                                    // **** OVERTIME ANNOUNCE ****
                                    var announceUsed = false;
                                    if (ec.OvertimeAnnounce != null)
                                    {
                                        var latenessIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddExitInterval);
                                        var oForRatio = latenessIntervals.LastOrDefault(i => i.OvertimeAnnounce) ?? ec.UserStatus.Interval;
                                        var from = DateTimeUtils.MaxOrDefault(ec.OvertimeAnnounce.FromTime, ec.UserStatus.DayLastEntry);
                                        var to = DateTimeUtils.MinOrDefault(ec.OvertimeAnnounce.ToTime, ec.UserStatus.DayExit, from.AddMinutes(ec.OvertimeAnnounce.Duration));
                                        var hours = TAUtils.GetIntervalDuration(oForRatio, ec.UserStatus.DayQuotaPlaceId, ec.UserStatus.DayLastEntryPlaceId, ec.StartDay, from, to, ec.TANavigator);

                                        if (!latenessIntervals.Any(i => i.OvertimeAnnounce))
                                        {
                                            latenessDate = hours.OutTime;
                                            announceUsed = true;
                                        }

                                        if (latenessIntervals.LastOrDefault()?.OvertimeAnnounce ?? !ec.Interval.AddExit)
                                        {
                                            endTime = DateTimeUtils.MinOrDefault(hours.OutTime, duration.OutTime.AddMinutes(duration.Lateness));
                                        }
                                    }
                                    else
                                    {
                                        endTime = duration.OutTime.AddMinutes(duration.Lateness);
                                    }

                                    // **** WORK SCHEDULE ****
                                    var scheduleUsed = false;
                                    if (ec.WorkSchedule != null)
                                    {
                                        var latenessIntervals = Repositories.TimetablesRepository.GetLatenessIntervals(ec.Interval.AddExitInterval);
                                        var sForRatio = latenessIntervals.LastOrDefault(i => i.WorkSchedule) ?? ec.UserStatus.Interval;
                                        var from = DateTimeUtils.MaxOrDefault(ec.WorkSchedule.StartTime, ec.UserStatus.DayLastEntry);
                                        var to = DateTimeUtils.MinOrDefault(ec.WorkSchedule.EndTime, ec.UserStatus.DayExit);
                                        var hours = TAUtils.GetIntervalDuration(sForRatio, ec.UserStatus.DayQuotaPlaceId, ec.UserStatus.DayLastEntryPlaceId, ec.StartDay, from, to, ec.TANavigator);

                                        if (!latenessIntervals.Any(i => i.WorkSchedule))
                                        {
                                            latenessDate = hours.OutTime;
                                            scheduleUsed = true;
                                        }

                                        if (latenessIntervals.LastOrDefault()?.WorkSchedule ?? !ec.Interval.AddExit)
                                        {
                                            endTime = DateTimeUtils.MinOrDefault(hours.OutTime, duration.OutTime.AddMinutes(duration.Lateness));
                                        }
                                    }
                                    else
                                    {
                                        endTime = duration.OutTime.AddMinutes(duration.Lateness);
                                    }

                                    if (ec.UserStatus.DayExit != endTime)
                                    {
                                        ec.UserStatus.DayExit = endTime;
                                        WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Allday, ec.Interval, ec.StartDay);
                                    }
                                    if (ec.Interval.AddExit && ec.UserStatus.DayEntry <= latenessDate && latenessDate < endTime)
                                    {
                                        var intPrivatnost = TASettings.IntervalSysPrivate;
                                        if (ec.Interval.AddExitInterval > 0)
                                        {
                                            intPrivatnost = Repositories.TimetablesRepository.GetInterval(ec.Interval.AddExitInterval);
                                        }

                                        if (intPrivatnost != null)
                                        {
                                            var os = Exit.Translate(ec.User.Language) + " " + intPrivatnost.Text;
                                            AddLatenessIntervals(ec, intPrivatnost, true, true, latenessDate, endTime, announceUsed, scheduleUsed);

                                            SetDayExit(ec, ec.Interval, endTime, os, false);
                                        }
                                    }
                                    // Shows the day exit text from the status. SetDayExit may have
                                    // replaced it with the worktime-limit message.
                                    LCDMessage.SetData(LcdLineContent.Line3, ec.UserStatus.DayExitText);
                                }
                            }

                        }// oseba je ze v stanju prisoten -> zakljuci pretekli interval in napolni datoteko

                        // Every default path reaches this save except the Napaka early return,
                        // which saves the status itself.
                        TAUserStatusRepository.Save(ec.UserStatus);
                        break;
                    }
            }
        }

        /// <summary>
        /// Hierarchically modifies the max/min times with the relevant within/before/after the specified interval
        /// </summary>
        /// <param name="ec">The event context.</param>
        /// <param name="interval">The latenessIntervals interval prefab.</param>
        /// <param name="modifyInTime">Modify the exit time with the before and within intervals.</param>
        /// <param name="modifyOutTime">Modify the exit time with the within and after intervals.</param>
        /// <param name="inTime">The hierarchically modified maximum time.</param>
        /// <param name="outTime">The hierarchically modified maximum time.</param>
        /// <param name="overtimeUsed">if set to <c>true</c> [overtime used].</param>
        /// <param name="workScheduleUsed">if set to <c>true</c> [work schedule used].</param>
        /// <returns></returns>
        public static List<IntervalDuration> AddLatenessIntervals(EventContext ec, Interval interval, bool modifyInTime, bool modifyOutTime, DateTime inTime, DateTime outTime, bool overtimeUsed, bool workScheduleUsed)
        {
            // TAUtils.GetLatenessIntervals splits inTime to outTime into pairs for the interval
            // and its chained lateness intervals, using the day's places, overtime announce and
            // work schedule.
            var latenessIntervals = TAUtils.GetLatenessIntervals(interval, ec.UserStatus.DayQuotaPlaceId, ec.UserStatus.DayEntryPlaceId, modifyInTime, modifyOutTime, ec.StartDay, inTime, outTime, ec.UserStatus.DayLastEntry, ec.UserStatus.DayExit, ec.TANavigator, ec.OvertimeAnnounce, ec.WorkSchedule, overtimeUsed, workScheduleUsed);
            // Each pair is set on the status and written before the next one. WriteToWorktimes
            // reads the pair fields just set, so the order matters.
            foreach (var lateness in latenessIntervals)
            {
                // Inverted pairs are skipped. A zero-length pair is kept only for the requested
                // interval itself, so an empty segment of a chained interval writes no record.
                if (lateness.InTime > lateness.OutTime)
                {
                    continue; // Skip this interval only if the interval is invalid
                }
                else if (lateness.InTime == lateness.OutTime && lateness.Interval.Id != interval.Id)
                {
                    continue;
                }
                ec.UserStatus.SetPairExit(ec.Event, lateness.Interval, ec.StartDay, lateness.InTime, lateness.EventInTime, lateness.OutTime, lateness.EventOutTime);
                WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, lateness.Interval, ec.StartDay);
            }
            // Returns the full list, skipped pairs included. Callers read First() and Last() from
            // it.
            return latenessIntervals;
        }

        public static void WriteToWorktimes(EventContext ec, TAUserStatus us, WorktimesRecordType wrt, Interval i, DateTime startDay)
        {
            // For Allday records, choosing which day record to update depends on the status.
            if (wrt == WorktimesRecordType.Allday)
            {
                Worktime worktime;
                // A later entry than the first day entry updates a secondary day record keyed by
                // that entry time.
                if (us.DayEntry < us.DayLastEntry)
                {
                    worktime = ec.TANavigator.GetSecondaryDayInterval(startDay, us.DayLastEntry); //Ali ze obstaja Allday
                }
                else if (us.DayLastEntry == DateTime.MinValue && (i.StrictMode || TASettings.IntervalsStrictMode))
                {
                    worktime = ec.TANavigator.GetDayInterval(startDay);
                    if (worktime.datasource != default(WorktimesDataSource))
                        worktime = ec.TANavigator.AddDayRecord(startDay, WorktimesRecordType.LegacyWorktime);
                }
                else
                {
                    worktime = ec.TANavigator.GetDayInterval(startDay);
                }

                // While the user is present the status exit is cleared. This also changes the
                // status object the caller saves.
                if (us.IsPresent) us.DayExit = default(DateTime);

                // The changed flags are set only when a record first gets an in or out time. They
                // are true when the event came from the server or xlapi sources.
                if (worktime.InTime == DateTime.MinValue && us.DayLastEntry != DateTime.MinValue)
                    worktime.InChanged = ec.Event.EventSource == PelmeRia.EventSource.server || ec.Event.EventSource == PelmeRia.EventSource.xlapi;
                if (worktime.OutTime == DateTime.MinValue && us.DayExit != DateTime.MinValue)
                    worktime.OutChanged = ec.Event.EventSource == PelmeRia.EventSource.server || ec.Event.EventSource == PelmeRia.EventSource.xlapi;
                // The event ids stay as they were when a time is unchanged. Otherwise they point
                // to this event.
                worktime.EventInHweId = worktime.InTime == us.DayLastEntry ? worktime.EventInHweId : ec.Event.Id;
                worktime.EventOutHweId = worktime.OutTime == us.DayExit ? worktime.EventOutHweId : ec.Event.Id;
                worktime.datasource = WorktimesDataSource.rawdata;
                worktime.InTime = us.DayLastEntry;
                worktime.InTimeError = us.isDayLastEntryError;
                worktime.InTimeText = us.DayLastEntryText;
                worktime.OutTime = us.DayExit;
                worktime.OutTimeError = us.isExitError;
                worktime.OutTimeText = us.DayExitText;
                // Sum and texts come from the status. The record's statistic is replaced only when
                // its current statistic is missing or may be overwritten.
                worktime.sumtime = TAUtils.ComputeSumDuration(us);
                if (us.Statistic != null && us.Statistic.Id != worktime.StatId)
                {
                    var existingStatistic = Repositories.StatisticsRepository.GetById(worktime.StatId);
                    if (existingStatistic == null || existingStatistic.Overwrite)
                    {
                        worktime.StatId = us.Statistic.Id;
                        worktime.StatChanged = false;
                        // Hand time is the record's work obligation when the statistic asks for it
                        // by default, otherwise 0.
                        worktime.HandTime = us.Statistic.isAskHoursDefaultWO ? worktime.WorkObligation : 0;
                    }
                }
                worktime.EventInTime = us.DayLastEntryEvent;
                worktime.EventOutTime = us.DayExitEvent;
                worktime.EventInPlaceId = us.DayLastEntryPlaceId;
                worktime.EventOutPlaceId = us.DayExitPlaceId;
                ec.TANavigator.Save(worktime);
            }
            else
            {
                // Pair records are found by the pair's in time within the start day, so the same
                // pair is updated when it is later closed.
                var worktime = ec.TANavigator.GetDaySubinterval(startDay, us.PairInTime);
                if (worktime.InTime == DateTime.MinValue && us.PairInTime != DateTime.MinValue)
                    worktime.InChanged = ec.Event.EventSource == PelmeRia.EventSource.server || ec.Event.EventSource == PelmeRia.EventSource.xlapi;
                if (worktime.OutTime == DateTime.MinValue && us.PairOutTime != DateTime.MinValue)
                    worktime.OutChanged = ec.Event.EventSource == PelmeRia.EventSource.server || ec.Event.EventSource == PelmeRia.EventSource.xlapi;
                worktime.EventInHweId = worktime.InTime == us.PairInTime ? worktime.EventInHweId : ec.Event.Id;
                worktime.EventOutHweId = worktime.OutTime == us.PairOutTime ? worktime.EventOutHweId : ec.Event.Id;
                worktime.datasource = WorktimesDataSource.rawdata;
                worktime.InTime = us.PairInTime;
                worktime.InTimeError = false;
                worktime.InTimeText = us.PairInterval.Text;
                worktime.OutTime = us.PairOutTime;
                worktime.OutTimeError = false;
                // The out text is "Return" plus the pair interval's text. The sum is out minus in,
                // so an open pair with no out time yet has no meaningful length.
                worktime.OutTimeText = TranslationManager.Translate(TranslatedStrings.Return, ec.User.Language) + " " + us.PairInterval.Text;
                worktime.sumtime = DateTimeUtils.TimeDuration(us.PairOutTime, us.PairInTime);
                worktime.IntervalId = us.PairInterval.Id;
                if (us.PairInterval.StatisticId != worktime.StatId)
                {
                    var existingStatistic = Repositories.StatisticsRepository.GetById(worktime.StatId);
                    if (existingStatistic == null || existingStatistic.Overwrite)
                    {
                        var pairStatistic = Repositories.StatisticsRepository.GetById(us.PairInterval.StatisticId);
                        if (pairStatistic != null)
                        {
                            worktime.StatId = pairStatistic.Id;
                            worktime.StatChanged = false;
                            // Hand time for a pair comes from the main day record's work
                            // obligation, because the pair record does not carry its own.
                            worktime.HandTime = pairStatistic.isAskHoursDefaultWO ? ec.TANavigator.GetDayInterval(startDay).WorkObligation : 0;
                        }
                    }
                }
                worktime.EventInTime = us.PairEntryEvent;
                worktime.EventOutTime = us.PairExitEvent;
                worktime.EventInPlaceId = us.PairEntryPlaceId;
                worktime.EventOutPlaceId = us.PairExitPlaceId;
                ec.TANavigator.Save(worktime);
            }
        }

        /// <summary>
        /// Tries to resolve an automatic entry time. If it cannot, result stays DateTime.MinValue,
        /// which fails both window checks at the end, and the method returns false.
        /// </summary>
        private static bool TryGetAutoEntry(EventContext ec, Interval interval, out DateTime result)
        {
            result = default(DateTime);

            switch (interval.AutoFromModifier)
            {
                case AutoFromModifierType.PlannedTime:
                    {
                        // A work-schedule interval takes the schedule start for the event's place
                        // and time and returns at once, bypassing the window checks below. Without
                        // a schedule there is no automatic entry.
                        if (interval.WorkSchedule)
                        {
                            var workSchedule = ec.TANavigator.GetWorkSchedule(ec.Event.PlaceId, ec.Event.EventTime);
                            if (workSchedule == null)
                            {
                                return false;
                            }
                            result = workSchedule.StartTime;
                            return true;
                        }
                        // Otherwise the planned time is AutoFrom minutes past midnight of the
                        // event date.
                        result = ec.Event.EventTime.Date.AddMinutes(interval.AutoFrom);
                        break;
                    }
                case AutoFromModifierType.PlannedTimePresent:
                    {
                        // Present time below AutoFrom moves the entry back by the missing minutes.
                        // With 300 minutes present and AutoFrom 480, the entry is 180 minutes
                        // before the event.
                        var worktimeToday = ec.TANavigator.GetDayInterval(ec.StartDay);
                        if (worktimeToday.PresentSumTime <= interval.AutoFrom)
                        {
                            result = ec.Event.EventTime.AddMinutes(worktimeToday.PresentSumTime - interval.AutoFrom);
                        }
                        break;
                    }
                case AutoFromModifierType.PlannedTimeTotal:
                    {
                        var worktimeToday = ec.TANavigator.GetDayInterval(ec.StartDay);
                        // This is like the previous case, but the target adds the context's work
                        // obligation to AutoFrom.
                        if (worktimeToday.PresentSumTime <= interval.AutoFrom + ec.WorkObligation)
                        {
                            result = ec.Event.EventTime.AddMinutes(worktimeToday.PresentSumTime - interval.AutoFrom - ec.WorkObligation);
                        }
                        break;
                    }
                default:
                    break;
            }

            // A time later than the event belongs to the previous day. AutoFrom 1320 (22:00) with
            // an event at 01:00 gives 22:00 of the day before.
            if (result > ec.Event.EventTime)
                result = result.AddDays(-1);
            // The time is accepted if it falls on or after NewDay of the event date. It is also
            // accepted if it falls on or after NightWork of the previous day while the event is
            // before NightWorkNewDay.
            if (result >= ec.Event.EventTime.Date.Add(TASettings.NewDay))
                return true;
            if (result >= ec.Event.EventTime.Date.AddDays(-1).Add(TASettings.NightWork) && ec.Event.EventTime < ec.Event.EventTime.Date.Add(TASettings.NightWorkNewDay))
                return true;

            return false;
        }

        /// <summary>
        /// Gets the day entry time/date for the relevant Event/User
        /// </summary>
        /// <param name="ec">The ec.</param>
        /// <param name="interval">The interval.</param>
        /// <returns></returns>
        public static DateTime GetTimeEntry(EventContext ec, Interval interval)
        {
            // An automatic entry that resolves takes precedence. Otherwise the time comes from
            // GetModifiedTime applied to the event time.
            if (TryGetAutoEntry(ec, interval, out DateTime result)) return result;

            return TAUtils.GetModifiedTime(ec.Interval.StartAtModifier, ec.Interval.StartAt, ec.Event.EventTime);
        }

        public static DateTime GetTimeExit(EventContext ec, Interval interval)
        {
            // Applies the interval's StopAt modifier to the event time.
            return TAUtils.GetModifiedTime(interval.StopAtModifier, interval.StopAt, ec.Event.EventTime);
        }

        /// <summary>
        /// Writes day entry and Accumulate Interval sum for user and day.
        /// Sets UserStatus.
        /// </summary>
        /// <param name="ec">The event context</param>
        /// <param name="interval">The interval.</param>
        /// <param name="inTime">The in time.</param>
        /// <param name="text">The text.</param>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        private static void SetDayEntry(EventContext ec, Interval interval, DateTime inTime, string text, bool isError)
        {
            // isNight is true when the entry is at or after NightWork on its own date. The
            // timetable's multi-day flag is passed to the status along with it.
            var statistic = GetDayStatistic(ec.TANavigator, ec.UserStatus, ec.Interval);
            var isNight = inTime >= inTime.Date.Add(TASettings.NightWork);
            ec.UserStatus.SetDayEntry(ec.Event, interval, statistic, ec.StartDay, inTime, text, isError, ec.Timetable.isMultiDay, isNight);
        }

        private static void SetDayExit(EventContext ec, Interval interval, DateTime outTime, string text, bool isError)
        {
            var statistic = GetDayStatistic(ec.TANavigator, ec.UserStatus, ec.Interval);
            // If a worktime limit ends the day earlier, the excess from the limit to the requested
            // exit becomes an error pair. The exit is then clamped to the limit with an error
            // text. A limit of 18:00 and an exit at 19:30 give an 18:00 to 19:30 error pair and an
            // 18:00 exit.
            var worktimeLimitTimeExit = GetWorktimeLimitTimeExit(ec, outTime);
            if (worktimeLimitTimeExit < outTime)
            {
                ec.UserStatus.SetPairError(ec.Event, TASettings.IntervalSysError, ec.StartDay, worktimeLimitTimeExit, outTime);
                WriteToWorktimes(ec, ec.UserStatus, WorktimesRecordType.Pair, ec.Interval, ec.StartDay);
                outTime = worktimeLimitTimeExit;
                text = TranslationManager.Translate("ta_upper_worktime_limit_exceeded", null, ec.User.Language);
                isError = true;
            }
            ec.UserStatus.SetDayExit(ec.Event, interval, statistic, ec.StartDay, outTime, text, isError);
        }

        /// <summary>
        /// Returns time exit according to worktime limits that apply at the moment.
        /// </summary>
        /// <param name="ec"></param>
        /// <param name="exitTime"></param>
        /// <returns></returns>
        public static DateTime GetWorktimeLimitTimeExit(EventContext ec, DateTime exitTime)
        {
            // Reads the Worktime-type daily sum settings of the timetable for the day's entry
            // place and start day, in Position order. Settings that cannot be loaded are dropped.
            var timetable = ec.TANavigator.GetTimetable(ec.UserStatus.DayEntryPlaceId, ec.UserStatus.StartDay, null);
            var settings = Repositories.TA.TADailySumRepository
                .GetTimetableSettingsByTimetableId(timetable.Id)
                .OrderBy(tdss => tdss.Position)
                .Select(tdss => Repositories.TA.TADailySumRepository.GetSetting(tdss.TADailySumSettingId))
                .Where(dss => dss is not null && dss.SumType == TADailySumType.Worktime)
                .ToList();

            // With no Worktime settings the requested exit is returned unchanged.
            if (settings.Count == 0)
            {
                return exitTime;
            }

            var lastWorktime = ec.TANavigator.GetLastDayInterval(ec.UserStatus.StartDay);
            // Only an open last day record, one with an in time and no out time, can be limited.
            // Otherwise the exit is returned unchanged.
            if (!lastWorktime.HasInTime || lastWorktime.HasOutTime)
            {
                return exitTime;
            }
            var stat = GetDayStatistic(ec.TANavigator, ec.UserStatus, ec.Interval);
            var origOutTime = lastWorktime.OutTime;
            var origWorkTimeStatId = lastWorktime.StatId;
            // The record temporarily gets the proposed exit and the day statistic, and the sums
            // are recalculated. The finally block puts back the original out time and statistic on
            // this record object.
            try
            {
                lastWorktime.OutTime = exitTime;
                lastWorktime.StatId = stat.Id;
                TAUtils.RecalculateSum(lastWorktime.UserId, lastWorktime.startDay, lastWorktime.startDay, true, false, ec.TANavigator);

                foreach (var setting in settings)
                {
                    var periods = ec.TANavigator.GetDailySumPeriods(setting.Id, lastWorktime.startDay, lastWorktime.startDay);

                    // Periods are visited in date order. The first one whose upper limit is
                    // exceeded decides the result.
                    foreach (var period in periods.OrderBy(dsp => dsp.DateFrom).ThenBy(dsp => dsp.DateTo).ThenBy(dsp => dsp.Id))
                    {
                        var dailySum = ec.TANavigator.GetOrCreateDailySum(setting.Id, period.Id, lastWorktime.startDay);
                        // For real-time events, mail is sent when a limit lies within the range
                        // from the sum's initial minutes up to, but not including, its closing
                        // minutes, so it is crossed by this exit.
                        if (ec.IsRealTime)
                        {
                            var closingTime = DateTimeUtils.FormatTime(dailySum.ClosingMinutes);
                            var periodFrom = period.DateFrom.ToShortDateString();
                            var periodTo = period.DateTo.ToShortDateString();
                            var limit = DateTimeUtils.FormatTime(setting.UpperLimitMinutes ?? 0);
                            string mailGroup;

                            // The mail group depends on the period: a single day, a whole week, a
                            // whole month, a whole year, or any other span.
                            if (period.DateFrom == period.DateTo)
                            {
                                mailGroup = "ta_has_worked_hours_in_day";
                            }
                            else if (period.DateFrom == DateTimeUtils.GetFirstDayOfWeek(period.DateFrom) && period.DateTo == DateTimeUtils.GetLastDayOfWeek(period.DateTo))
                            {
                                mailGroup = "ta_has_worked_hours_in_week";
                            }
                            else if (period.DateFrom == DateTimeUtils.GetFirstDayOfMonth(period.DateFrom) && period.DateTo == DateTimeUtils.GetLastDayOfMonth(period.DateTo))
                            {
                                mailGroup = "ta_has_worked_hours_in_month";
                            }
                            else if (period.DateFrom == DateTimeUtils.GetFirstDayOfYear(period.DateFrom) && period.DateTo == DateTimeUtils.GetLastDayOfYear(period.DateTo))
                            {
                                mailGroup = "ta_has_worked_hours_in_year";
                            }
                            else
                            {
                                mailGroup = "ta_has_worked_hours_in_period";
                            }

                            // A lower limit of 480 with initial 420 and closing 500 sends mail. A
                            // null limit compares as false, so no mail is sent.
                            if (setting.LowerLimitMinutes >= dailySum.InitialMinutes && setting.LowerLimitMinutes < dailySum.ClosingMinutes)
                            {
                                TAUtils.SendMailForUser(ec.User, Fentevo.Domain.AdminRight.ObjectTypeEnum.PrivateDataInfo, "ta_lower_worktime_limit_exceeded", mailGroup, [closingTime, periodFrom, periodTo, limit]);
                            }
                            if (setting.UpperLimitMinutes >= dailySum.InitialMinutes && setting.UpperLimitMinutes < dailySum.ClosingMinutes)
                            {
                                TAUtils.SendMailForUser(ec.User, Fentevo.Domain.AdminRight.ObjectTypeEnum.PrivateDataInfo, "ta_upper_worktime_limit_exceeded", mailGroup, [closingTime, periodFrom, periodTo, limit]);
                            }
                        }

                        // A null upper limit compares as false, so no cap applies. The deficit is
                        // negative: an upper limit of 480 and closing 510 move an exit at 17:30
                        // back to 17:00, but never before the record's in time.
                        if (setting.UpperLimitMinutes < dailySum.ClosingMinutes)
                        {
                            var timeDeficit = setting.UpperLimitMinutes.Value - dailySum.ClosingMinutes;
                            var limitedExitTime = lastWorktime.OutTime.AddMinutes(timeDeficit);

                            return DateTimeUtils.MaxOrDefault(lastWorktime.InTime, limitedExitTime);
                        }
                    }
                }
            }
            finally
            {
                lastWorktime.OutTime = origOutTime;
                lastWorktime.StatId = origWorkTimeStatId;
            }
            return exitTime;
        }

        public static Interval GetFitTimeInterval(EventContext ec, int daySum, bool checkStatus, params IntervalTypes[] intervalTypes)
        {
            Log(Message.debug, $"GetFitTimeInterval In");
            // The statistic ids already present on the day are used by the DodajStatistiko and
            // zaposlitveneStatistike type checks. With no navigator the set is empty.
            var statisticIds = ec.TANavigator?.GetDayStatisticIds(ec.StartDay) ?? [];
            Interval checkedPermitInterval = null;
            Interval checkedOvertimeAnnounceInterval = null;
            // Intervals are tested in timetable order and the first that passes every check is
            // returned. Permit and CallForOvertime intervals are only remembered, so they decide
            // the button rule for later flagged intervals.
            foreach (var interval in ec.Timetable.Intervals)
            {
                if (!TimetablesRepository.IsInInterval(interval, ec))
                {
                    continue;
                }
                if (!CheckIntervalButton(ec, interval, checkedPermitInterval, checkedOvertimeAnnounceInterval))
                {
                    continue;
                }
                if (!CheckIntervalType(ec, interval, checkStatus, intervalTypes, statisticIds))
                {
                    continue;
                }
                if (!CheckIntervalDuration(ec, interval, checkStatus))
                {
                    continue;
                }
                // An interval is rejected when daySum is below MinDaySumCondition, if that is
                // positive, or above MaxDaySumCondition, if that is positive. Min 240 rejects a
                // daySum of 200.
                if (!(daySum >= interval.MinDaySumCondition || interval.MinDaySumCondition <= 0) || daySum > interval.MaxDaySumCondition && interval.MaxDaySumCondition > 0)
                {
                    // When the rejected interval recalculates its day-sum condition, the status is
                    // marked for that while checking status in time attendance.
                    if (checkStatus && ec.IsTimeAttendance && interval.RecalculateDaySumCondition) ec.UserStatus.IsDaySumCondition = true;
                    continue;
                }

                switch (interval.Type)
                {
                    case IntervalTypes.Permit:
                        checkedPermitInterval = interval;
                        break;
                    case IntervalTypes.CallForOvertime:
                        checkedOvertimeAnnounceInterval = interval;
                        break;
                    default:
                        // When checking status in time attendance, the chosen interval sets the
                        // status's permit and overtime-announce intervals. The remembered interval
                        // is preferred; the chosen one is used when none was seen, and undefined
                        // when the flag is off.
                        if (checkStatus && ec.IsTimeAttendance)
                        {
                            if (interval.Permit)
                            {
                                if (checkedPermitInterval == null) ec.UserStatus.SetPermitInterval(interval);
                                else ec.UserStatus.SetPermitInterval(checkedPermitInterval);
                            }
                            else
                            {
                                ec.UserStatus.SetPermitInterval(TASettings.IntervalUndefined);
                            }
                            if (interval.OvertimeAnnounce)
                            {
                                if (checkedOvertimeAnnounceInterval == null) ec.UserStatus.SetOvertimeAnnounceInterval(interval);
                                else ec.UserStatus.SetOvertimeAnnounceInterval(checkedOvertimeAnnounceInterval);
                            }
                            else
                            {
                                ec.UserStatus.SetOvertimeAnnounceInterval(TASettings.IntervalUndefined);
                            }
                        }
                        Log(Message.debug, $"GetFitTimeInterval Timetable: {ec.Timetable.Name} Interval: {interval.Id} {interval.Name}");
                        return interval;
                }
            }
            Log(Message.debug, $"GetFitTimeInterval Timetable: {ec.Timetable.Name} Interval: IntervalSysError");
            // No interval matched, so the system error interval is returned.
            return TASettings.IntervalSysError;
        }

        private static bool CheckIntervalDuration(EventContext ec, Interval interval, bool checkStatus)
        {
            // Automatic intervals are limited by count and duration. Exit and Error intervals are
            // limited by count only, and every other type passes.
            int maxCount;
            int maxDuration;
            IntervalAggregate aggregate;
            switch (interval.Type)
            {
                case IntervalTypes.Automatic:
                    {
                        switch (interval.MaxDurationModifier)
                        {
                            case MaxDurationModifierType.None:
                                {
                                    maxCount = interval.MaxCount;
                                    maxDuration = interval.MaxDuration;
                                    aggregate = TAUtils.GetIntervalAggregate(interval.Id, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                                    break;
                                }
                            case MaxDurationModifierType.ByPlaceDayQuota:
                                {
                                    // The quota place is the status's quota place when checking
                                    // status in time attendance and one is set. Otherwise the
                                    // event's place is used. If no parent place with a use
                                    // limitation exists, the interval's own limits apply.
                                    var placeEventId = checkStatus && ec.IsTimeAttendance && ec.UserStatus.DayQuotaPlaceId > 0 ? ec.UserStatus.DayQuotaPlaceId : ec.Event.PlaceId;
                                    var place = Repositories.PlacesRepository.GetPlaceParentWithUseLimitation(placeEventId);
                                    if (place == null) goto case MaxDurationModifierType.None;
                                    maxCount = place.AllowedIntervalCount;
                                    maxDuration = place.AllowedIntervalDuration;
                                    aggregate = TAUtils.GetStatisticAggregate(interval.StatisticId, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                                    break;
                                }
                            // Other modifiers keep the count limit but do not limit duration.
                            default:
                                {
                                    maxCount = interval.MaxCount;
                                    maxDuration = 0;
                                    aggregate = TAUtils.GetIntervalAggregate(interval.Id, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                                    break;
                                }
                        }

                        // The count passes when lateness counting is allowed, maxCount is 0, or
                        // fewer uses exist: maxCount 2 with 2 uses is rejected. The duration
                        // applies only when RepeatLate is off and a maximum is set.
                        return (interval.AllowLatenessCount || maxCount == 0 || aggregate.Count < maxCount) && (!(!interval.RepeatLate && maxDuration != 0) || aggregate.Duration < maxDuration);
                    }
                case IntervalTypes.Exit:
                case IntervalTypes.Error:
                    {
                        // Uses the aggregate for id 0 and passes while the count does not exceed
                        // MaxCount, so a count equal to MaxCount still passes.
                        var aggregate2 = TAUtils.GetIntervalAggregate(0, ec.StartDay, ec.Event.EventTime, ec.TANavigator);
                        return interval.MaxCount == 0 || !(aggregate2.Count > interval.MaxCount);
                    }
                default:
                    return true;
            }
        }

        private static bool CheckIntervalType(EventContext ec, Interval i, bool checkStatus, IntervalTypes[] intervalTypes, HashSet<int> statisticIds)
        {
            // When the caller names types, any other type is rejected before the per-type rules
            // run.
            if (intervalTypes.Length != 0 && !intervalTypes.Contains(i.Type))
                return false;

            // Outside time attendance, Automatic, Entry, Exit and Error match only through a
            // permit or overtime announce. In time attendance, the result depends on presence, the
            // current interval and strict mode, and the report and statistic types require time
            // attendance.
            return i.Type switch
            {
                IntervalTypes.Automatic => ec.IsTimeAttendance switch
                {
                    false => (i.Permit && ec.Permits.Any()) || (i.OvertimeAnnounce && ec.OvertimeAnnounces.Any()), // call for overtime works like permit

                    true when !checkStatus || !ec.UserStatus.IsPresent => i.AddEntry || TryGetAutoEntry(ec, i, out _),
                    true when ec.UserStatus.IsInHouse => true,
                    true when i.Button == 0 => false,
                    true when i.Button == ec.UserStatus.Button => false,
                    true => true,
                },

                // Entry
                IntervalTypes.Entry => ec.IsTimeAttendance switch
                {
                    false => (i.Permit && ec.Permits.Any()) || (i.OvertimeAnnounce && ec.OvertimeAnnounces.Any()), // call for overtime works like permit

                    true when i.StrictMode => true,
                    true when !checkStatus => true,
                    true when !ec.UserStatus.IsPresent => true,
                    true when ec.UserStatus.IsInHouse => false,
                    true when ec.UserStatus.Interval.AddExit => true,
                    true => i.CloseOpenInterval
                },

                // Exit
                IntervalTypes.Exit => ec.IsTimeAttendance switch
                {
                    false => (i.Permit && ec.Permits.Any()) || (i.OvertimeAnnounce && ec.OvertimeAnnounces.Any()), // call for overtime works like permit

                    true when i.StrictMode => true,
                    true when !checkStatus => false,
                    true when !ec.UserStatus.IsPresent => false,
                    true when ec.UserStatus.IsInHouse => true,
                    true when ec.UserStatus.Interval.AddExit => true,
                    true => i.CloseOpenInterval
                },

                // Error
                IntervalTypes.Error => ec.IsTimeAttendance switch
                {
                    false => (i.Permit && ec.Permits.Any()) || (i.OvertimeAnnounce && ec.OvertimeAnnounces.Any()), // call for overtime works like permit

                    true when !checkStatus => true,
                    true when !ec.UserStatus.IsPresent => true,
                    true when ec.UserStatus.IsInHouse => true,
                    true when ec.UserStatus.Interval.AddExit => true,
                    true => i.CloseOpenInterval
                },

                IntervalTypes.Tid => ec.IsTimeAttendance,

                IntervalTypes.Okno => ec.IsTimeAttendance,

                // Stat
                IntervalTypes.Statistika => ec.IsTimeAttendance,

                // DayStat
                IntervalTypes.DnevnaStatistika => ec.IsTimeAttendance,

                IntervalTypes.Access => !ec.IsTimeAttendance,

                // Permit
                IntervalTypes.Permit => ec.Permits.Any(),

                // AddStat
                IntervalTypes.DodajStatistiko => ec.IsTimeAttendance && !statisticIds.Contains(i.StatisticIdCondition),

                // EmpStat
                IntervalTypes.zaposlitveneStatistike => intervalTypes.Length != 0 && ec.IsTimeAttendance && !statisticIds.Contains(i.StatisticIdCondition),

                IntervalTypes.CallForOvertime => ec.OvertimeAnnounces.Any(),

                _ => false
            };
        }

        /// <summary>
        /// A negative button counts as 0. A permit-flagged or announce-flagged interval, once the
        /// matching interval has been seen, must use the permit's key code, and a missing permit
        /// fails. zaposlitveneStatistike intervals need button 0, and every other interval must
        /// match the event's button.
        /// </summary>
        private static bool CheckIntervalButton(EventContext ec, Interval interval, Interval permitInterval, Interval overtimeAnnounceInterval)
        {
            var keyCode = Math.Max(interval.Button, 0);

            if (interval.Permit && permitInterval != null)
            {
                var permit = TimetablesRepository.GetPermitByInterval(interval, ec);
                return keyCode == permit?.KeyCode;
            }
            if (interval.OvertimeAnnounce && overtimeAnnounceInterval != null)
            {
                var permit = TimetablesRepository.GetOvertimeAnnounceByInterval(interval, ec);
                return keyCode == permit?.KeyCode;
            }

            return interval.Type switch
            {
                IntervalTypes.zaposlitveneStatistike => keyCode == 0,
                _ => keyCode == ec.Event.Button
            };
        }

        /// <summary>
        /// A statistic already on the status that does not overwrite is kept while the user is
        /// present or before the first event.
        /// </summary>
        public static Statistic GetDayStatistic(TAWorktimesNavigator worktimesNavigator, TAUserStatus userStatus, Interval interval)
        {
            if (userStatus.Statistic != null && !userStatus.Statistic.Overwrite && (userStatus.IsFirstEvent || userStatus.IsPresent)) return userStatus.Statistic;

            switch (interval.Type)
            {
                // An Entry while absent, an Exit while present, or an Error event takes the
                // interval's own statistic when it exists.
                case IntervalTypes.Entry when !userStatus.IsPresent:
                case IntervalTypes.Exit when userStatus.IsPresent:
                case IntervalTypes.Error:
                    var aggregateStatistic = Repositories.StatisticsRepository.GetById(interval.StatisticId);
                    if (aggregateStatistic != null)
                        return aggregateStatistic;
                    break;
            }

            // While present, the place's default statistic is used unless its alias is Skipp. In
            // that case Ignore intervals take the no-return statistic and all others take work
            // time.
            if (userStatus.IsPresent)
            {
                var defaultStat = worktimesNavigator.GetDefaultStatistic(userStatus.DayLastEntryPlaceId, userStatus.StartDay);
                if (defaultStat.Alias != StatAliasType.Skipp) return defaultStat;
                if (interval.Type == IntervalTypes.Ignore) return TASettings.StatisticNoReturn;

                return TASettings.StatisticWorkTime;
            }

            // While absent, an Exit takes the only-exit statistic and anything else takes
            // only-entry.
            if (interval.Type == IntervalTypes.Exit) return TASettings.StatisticOnlyExit;

            return TASettings.StatisticOnlyEntry;
        }
    }
}
