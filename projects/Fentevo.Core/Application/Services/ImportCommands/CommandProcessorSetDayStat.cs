/*
 * Handles an import command that assigns a named statistic to a user over a range of days. Parse
 * resolves the user, DAY_FROM, DAY_TO and the STAT name and stores the ids and dates on the
 * command. Execute then reloads the user and the statistic from those ids, checks them, recomputes
 * time attendance for the range under the user's write lock and writes a trace. Parse has to run
 * first, because Execute reads only the parsed fields of the command.
 */
using System;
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
    class CommandProcessorSetDayStat : CommandProcessorBase, ICommandProcessor
    {
        /// <summary>
        /// Set by Execute and read by InternalExecute, which runs while Execute holds the user's
        /// write lock.
        /// </summary>
        User user;
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CommandProcessorSetDayStat), "");

        public CommandProcessorSetDayStat(Command _command) : base(_command)
        {
        }

        public ImportCommandResult Parse()
        {
            log.LogMessage(Message.InfoMsg, "IN command.Rec: " + command.Rec.ToString() + " parameters: " + command.Parameters, "", "ParseSetDayStat", null, 10);
            
            // This local hides the field, and the field stays unset until Execute loads the user
            // again by id.
            User user = FindUserFromParameters();
            if (user == null)
            {
                log.LogMessage(Message.GetObjectFailed, "User doesn't exist", "", "ParseSetDayStat", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            command.ParsedUserId = user.Id;

            DateTime dateFrom;
            try
            {
                // DateTime.Parse throws on an empty string, so a missing DAY_FROM ends up here as
                // invalid parameters. Without a culture argument, parsing follows the current
                // culture.
                dateFrom = DateTime.Parse(getCommandParameterValue("DAY_FROM"));
                command.ParsedDateFrom = dateFrom;
            }
            catch
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse DAY_FROM", "", "ParseSetDayStat", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            DateTime dateTo;
            try
            {
                dateTo = DateTime.Parse(getCommandParameterValue("DAY_TO"));
                command.ParsedDateTo = dateTo;
            }
            catch
            {
                log.LogMessage(Message.GetObjectFailed, "Unable to parse DAY_TO", "", "ParseSetDayStat", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            var statName = getCommandParameterValue("STAT");
            // An unknown or empty statistic name fails the parse. Only the statistic's id is kept
            // on the command.
            var stat = StatisticsRepository.FindStatisticByName(statName);
            if (stat == null)
            {
                log.LogMessage(Message.GetObjectFailed, "Statistic '" + statName + "' doesn't exist", "", "ParseSetDayStat", null, 3);
                return ImportCommandResult.ImportCommandError_InavlidParameters;
            }
            command.ParsedStatId = stat.Id;
            return ImportCommandResult.ImportCommandError_OK;
        }

        public ImportCommandResult Execute(out bool ignoreInTA)
        {
            log.LogMessage(Message.InfoMsg, "IN command.Rec: " + command.Rec.ToString(), "", "Execute", null, 10);

            user = UsersRepository.GetUser(command.ParsedUserId);
            var stat = StatisticsRepository.GetById(command.ParsedStatId);

            // DateTime.MinValue marks a date that was never parsed. Any missing piece returns
            // NoChange with ignoreInTA set to false.
            if (user == null || command.ParsedDateFrom == DateTime.MinValue || command.ParsedDateTo == DateTime.MinValue || stat == null)
            {
                log.LogMessage(Message.GetObjectFailed, "Wrong data in parameters", "", "Execute", null, 3);
                ignoreInTA = false;
                return ImportCommandResult.ImportCommandError_NoChange;
            }

            if (!user.IsTimeAttendance)
            {
                log.LogMessage(Message.GetObjectFailed, "UserId= " + user.Id.ToString() + " " + user.LastAndFirstName + " doesn't have time attendance enabled", "", "Execute");
                ignoreInTA = false;
                return ImportCommandResult.ImportCommandError_NoChange;
            }
            // A reversed range is rejected here rather than in Parse, so Parse can succeed on it
            // and still fail at this point.
            if (command.ParsedDateTo < command.ParsedDateFrom)
            {
                log.LogMessage(Message.GetObjectFailed, "DAY_TO before DAY_FROM", "", "Execute");
                ignoreInTA = false;
                return ImportCommandResult.ImportCommandError_NoChange;
            }

            // A failed recompute sets ignoreInTA to true.
            using (user.Locker.ObjectWriteLock())
            {
                ignoreInTA = !InternalExecute();
            }
            // The trace text joins both dates, in the configured short date pattern, with the
            // statistic name.
            var dataFrom = "From: " + command.ParsedDateFrom.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " to: " + command.ParsedDateTo.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern) + " stat: " + stat.Name;

            // The trace and the Changed result are produced whatever the recompute returned.
            TraceRepository.CreateTrace(0, 0, ServiceCallerTypes.SCT_PP, ServiceIds.ASCU_USER_TA_SETONEDAYSTAT, TraceAction.TraceActionModify, typeof(Fentevo.Domain.User), user.Id, dataFrom, ServiceTraceTypes.Change, command.ParsedDateFrom, command.ParsedDateTo, "", "");

            return ImportCommandResult.ImportCommandError_Changed;
        }

        //cannot be locked here
        private bool InternalExecute()
        {
            // Manual records are skipped rather than overwritten or deleted, and month locking is
            // checked. The worktimes navigator covers exactly the parsed day range.
            RecomputeInputInfo info = new RecomputeInputInfo
            {
                UserId = user.Id,
                SkipManual = true,
                OverwriteManual = false,
                DeleteManual = false,
                CheckMonthLocking = true,
                StartDay = command.ParsedDateFrom,
                EndDay = command.ParsedDateTo,
                WorktimesNavigator = new TAWorktimesNavigator(user.Id, command.ParsedDateFrom, command.ParsedDateTo, true, true)
            };

            return TAUtils.Recompute(info);
        }

        public void Recalculate(RecomputeInputInfo info, System.Collections.Generic.HashSet<DateTime> deletedDays)
        {
        }
    }
}
