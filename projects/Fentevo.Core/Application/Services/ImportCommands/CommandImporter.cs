/*
 * Runs due import commands stored in the database, each inside its own transaction.
 * ImportNewCommands loads commands with status READY or PARSED, skips any whose Execution_Date is
 * still later than the current time, and passes the rest to ProcessCommand. That method maps the
 * Operation text to a processor, then parses and executes the command, saving its status after
 * each phase.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories.TA;

using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Services.ImportCommands
{
	public class CommandImporter {
		private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CommandImporter), "");

		public void ImportNewCommands() {
			var param = new List<DbMapParameter> {
				new DbMapParameter() { Name = "status", ParamType = DbType.String, Value = ImportCommandResult.READY.ToString() },
				new DbMapParameter() { Name = "status1", ParamType = DbType.String, Value = ImportCommandResult.PARSED.DeclaredName() }
			};
			var importCommands = CommandMap.SelectAllWhere("WHERE Status =:status or Status =:status1", param);
			var now = DateTime.Now;

			foreach (Command command in importCommands) {
				// Compare returns a negative value when now is earlier than Execution_Date, so
				// only commands due at or before now go on.
				if (DateTime.Compare(now, command.Execution_Date) < 0)
					continue;

				// An exception rolls back only this command's saves and is logged; the loop goes
				// on with the next command.
				using (FentevoTransaction tran = DBManager.dbHelper.BeginTransaction()) {
					try {
						ProcessCommand(command, now);
						tran.Commit();
					} catch (Exception ex) {
						tran.Rollback();
						log.LogMessage(Message.ERROR_PROCESSING_SQL_COMMAND, "Unexpected error processing SQL command", "", "ImportNewCommands", ex);
					}
				}
			}
		}

		private void ProcessCommand(Command command, DateTime now) {
			ImportCommandOperation parsedOperation;
			if (!Enum.TryParse(command.Operation, out parsedOperation)) {
				// ERR_UNKNOWN_COMMAND takes the command out of the READY/PARSED selection on later
				// runs.
				command.Status = ImportCommandResult.ERR_UNKNOWN_COMMAND.ToString();
				ImportCommandsRepository.Save(command);
				log.LogMessage(Message.UNKNOWN_IMPORT_COMMAND, "Unknown COMMANDS operation, unable to parse:" + command.Operation, "", "ExecuteImportCommands");
				return;
			}

			ICommandProcessor processor = null;
			switch (parsedOperation) {
				case ImportCommandOperation.SET_DAY_STAT:
					processor = new CommandProcessorSetDayStat(command); break;
				case ImportCommandOperation.SET_ENTRY_EXIT_TIME:
					processor = new CommandProcessorSetEntryExit(command); break;
				default:
					log.LogMessage(Message.UNKNOWN_IMPORT_COMMAND, "Unknown COMMANDS operation:" + command.Operation, "", "ExecuteImportCommands");
					return;
			}

			if (command.GetStatus() == ImportCommandResult.READY) {
				command.SetStatus(processor.Parse());
				ImportCommandsRepository.Save(command);
			}

			// Checked after the parse block, so a READY command whose Parse returns PARSED is
			// executed in the same call and transaction.
			if (command.GetStatus() == ImportCommandResult.PARSED) {
				bool ignoreInTA;
				command.SetStatus(processor.Execute(out ignoreInTA));
				command.Execution_Date = now;
				command.IgnoreInTA = ignoreInTA;
				ImportCommandsRepository.Save(command);
			}
		}
	}
}
