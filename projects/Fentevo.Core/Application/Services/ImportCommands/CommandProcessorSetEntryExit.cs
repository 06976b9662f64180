/*
 * Handles an import command that records one entry and one exit for a user. Parse reads DAY, an
 * optional EXIT_DAY, the ENTRY and EXIT times and an optional PLACE_CODE, combines them into entry
 * and exit timestamps, and stores those on the command. Execute reloads the user, recomputes time
 * attendance under the user's write lock and writes a trace. Recalculate, given the recompute
 * state, writes the manual record: when the entry day is among the deleted days it closes an open
 * earlier interval at the exit time and saves a day interval running from entry to exit.
 */
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLibEX;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain.TA;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DAL;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.Managers;

namespace Fentevo.Application.Services.ImportCommands
{
    public class CommandProcessorSetEntryExit : CommandProcessorBase, ICommandProcessor
    {
        /// <summary>
        /// Set by Execute and used by InternalExecute while the lock is held.
        /// </summary>
        User u;
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CommandProcessorSetEntryExit), "");

        public CommandProcessorSetEntryExit(Command _command) : base(_command)
        {
        }

        public ImportCommandResult Parse()
        {
            log.LogMessage(Message.InfoMsg, "IN command.Rec: " + command.Rec.ToString() + " parameters: " + command.Parameters, "", "Parse", null, 10);
            User user = FindUserFromParameters();
            if (user == null)
            {
                log.LogMessage(Message.GetObjectFailed, "User doesn't exist", "", "Parse", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            command.ParsedUserId = user.Id;
            DateTime dateFrom;
            try
            {
                dateFrom = DateTime.Parse(getCommandParameterValue("DAY"));
            }
            catch
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse DAY", "", "Parse", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            DateTime dateTo;
            try
            {
                // Without EXIT_DAY the exit falls on the entry day. A blank value is not an error,
                // but an unparsable one is.
                var tmpstr = getCommandParameterValue("EXIT_DAY");
                if (!string.IsNullOrWhiteSpace(tmpstr))
                    dateTo = DateTime.Parse(tmpstr);
                else
                    dateTo = dateFrom;
            }
            catch
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse EXIT_DAY", "", "Parse", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            int hour = 0, min = 0;
            string t = getCommandParameterValue("ENTRY");
            // A time needs at least five characters, with hours in positions 0-1 and minutes in
            // 3-4, as in "08:30". The separator at position 2 is not checked.
            if (t.Length < 5 || !int.TryParse(t.Substring(0, 2), out hour))
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse ENTRY hours", "", "Parse", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            if (!int.TryParse(t.Substring(3, 2), out min))
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse ENTRY minutes", "", "Parse", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            // The hours and minutes are added onto the parsed DAY value. Example: a DAY that
            // parsed to midnight plus "08:30" gives 08:30 that day. Zero or negative parts are
            // skipped.
            if (hour > 0)
                dateFrom = dateFrom.AddHours(hour);
            if (min > 0)
                dateFrom = dateFrom.AddMinutes(min);

            t = getCommandParameterValue("EXIT");
            hour = min = 0;
            if (t.Length < 5 || !int.TryParse(t.Substring(0, 2), out hour))
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse EXIT hours", "", "Parse", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            if (!int.TryParse(t.Substring(3, 2), out min))
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse EXIT minutes", "", "Parse", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            // Example: DAY at midnight, no EXIT_DAY, ENTRY "22:00" and EXIT "06:00" give an exit
            // six hours after midnight on the same day, which is earlier than the entry. An exit
            // after midnight therefore needs EXIT_DAY set to the next day.
            if (hour > 0)
                dateTo = dateTo.AddHours(hour);
            if (min > 0)
                dateTo = dateTo.AddMinutes(min);

            command.ParsedDateFrom = dateFrom;
            command.ParsedDateTo = dateTo;

            // An empty or unknown place code leaves the id at 0, and Recalculate treats 0 as no
            // place.
            int placeId = 0;
            t = getCommandParameterValue("PLACE_CODE");
            if (!string.IsNullOrWhiteSpace(t))
            {
                var place = PlacesRepository.GetPlaceByCode(t);
                if (place != null)
                    placeId = place.Id;
            }
            command.ParsedPlaceId = placeId;
            return ImportCommandResult.ImportCommandError_OK;
        }

        public ImportCommandResult Execute(out bool ignoreInTA)
        {
            log.LogMessage(Message.InfoMsg, "IN command.Rec: " + command.Rec.ToString(), "", "Execute", null, 10);
            u = UsersRepository.GetUser(command.ParsedUserId);
            // Only the time-attendance flag is checked here, because the timestamps were already
            // built in Parse.
            if (!u.IsTimeAttendance)
            {
                log.LogMessage(Message.GetObjectFailed, "UserId= " + u.Id.ToString() + " " + u.LastAndFirstName + " doesn't have time attendance enabled", "", "ChangePeriodStatistic");
                ignoreInTA = false;
                return ImportCommandResult.ImportCommandError_NoChange;
            }
            using (u.Locker.ObjectWriteLock())
            {
                // A failed recompute sets ignoreInTA to true.
                ignoreInTA = !InternalExecute();
            }
            string data = "Date: " + command.ParsedDateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " entry: " + command.ParsedDateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortTimePattern) + " exit: " + command.ParsedDateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortTimePattern);
            // Both date arguments of the trace are the entry timestamp.
            TraceRepository.CreateTrace(0, 0, ServiceCallerTypes.SCT_PP, ServiceIds.ASCU_USER_TA_SETONEDAYENTRYEXIT, TraceAction.TraceActionModify, typeof(Fentevo.Domain.User), u.Id, data, ServiceTraceTypes.Change, command.ParsedDateFrom, command.ParsedDateFrom, "", "");
            return ImportCommandResult.ImportCommandError_Changed;
        }

        //cannot be locked here
        private bool InternalExecute()
        {
            // The recompute runs from the entry timestamp to the exit timestamp, while the
            // navigator is opened with the entry timestamp as both its start and its end.
            RecomputeInputInfo info = new RecomputeInputInfo
            {
                UserId = u.Id,
                SkipManual = true,
                OverwriteManual = false,
                DeleteManual = false,
                CheckMonthLocking = true,
                StartDay = command.ParsedDateFrom,
                EndDay = command.ParsedDateTo,
                WorktimesNavigator = new TAWorktimesNavigator(u.Id, command.ParsedDateFrom, command.ParsedDateFrom, true, true)
            };

            return TAUtils.Recompute(info);
        }

        public void Recalculate(RecomputeInputInfo info, System.Collections.Generic.HashSet<DateTime> deletedDays)
        {
            // Acts only when the entry's calendar day is among the days the recompute deleted;
            // otherwise the existing records stay as they are.
            if (!deletedDays.Contains(command.ParsedDateFrom.Date))
                return;
            var lastWt = info.WorktimesNavigator.GetLastSubinterval(command.ParsedDateFrom);
            // When the navigator's last subinterval for the entry time has an in time but no out
            // time, it is marked manual, closed at the exit time, given the command's place if one
            // is set, and saved.
            if (lastWt != null && lastWt.HasInTime && !lastWt.HasOutTime)
            {
                lastWt.datasource = WorktimesDataSource.WDR_MANUAL;
                lastWt.OutTime = command.ParsedDateTo;
                lastWt.OutChanged = true;
                if (command.ParsedPlaceId > 0)
                    lastWt.EventOutPlaceId = command.ParsedPlaceId;
                // The duration is computed only after OutTime has been set, so it measures the
                // span from the in time to the new exit.
                lastWt.sumtime = DateTimeUtils.TimeDuration(lastWt.OutTime, lastWt.InTime);
                info.WorktimesNavigator.Save(lastWt);
            }

            //make sure the worktime record goes overnight

            Worktime wt = info.WorktimesNavigator.GetDayInterval(command.ParsedDateFrom);
            // The day interval is overwritten as a manual record with both ends and both changed
            // flags set, which lets it run past midnight into the exit day.
            wt.datasource = WorktimesDataSource.WDR_MANUAL;
            wt.InTime = command.ParsedDateFrom;
            wt.OutTime = command.ParsedDateTo;
            wt.InChanged = true;
            wt.OutChanged = true;
            if (command.ParsedPlaceId > 0)
            {
                wt.EventInPlaceId = command.ParsedPlaceId;
                wt.EventOutPlaceId = command.ParsedPlaceId;
            }
            // The entry day's existing interval records are deleted before the day interval is
            // saved. IntervalsChanged is set only if at least one record was actually removed.
            List<Worktime> wts = info.WorktimesNavigator.GetWorktimes(command.ParsedDateFrom.Date, new WorktimesRecordType[] { WorktimesRecordType.WRT_Interval });
            if (info.WorktimesNavigator.Delete(wts) > 0)
                wt.IntervalsChanged = true;
            info.WorktimesNavigator.Save(wt);
        }
    }
}
