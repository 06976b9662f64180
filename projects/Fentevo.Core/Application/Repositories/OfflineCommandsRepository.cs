/*
 * Stores the controller commands for the current system and decides, for each request, whether to
 * reuse a queued command, cancel it or create a new one. Every query starts from GetAll, which
 * loads the commands whose SystemId equals SettingsRepository.CodeksSystemId, and then filters
 * that list in memory. AddUser, DeleteUser, AssignSystem and ExecuteFunction first look for a
 * matching live command. AddUser, DeleteUser and AssignSystem cancel and save an unsent command
 * they replace. New commands go through CreateCommand, which takes its CommandId from
 * GetNextCommandId. Status reports come back through SetCommandStatus or
 * SetCommandStatusByCommandId, which accept only forward steps and never lift Canceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public static class OfflineCommandsRepository
    {
        /// <summary>
        /// Returns only this system's commands, and every method below starts from a fresh call to
        /// it, so each lookup sees the current stored set.
        /// </summary>
        public static List<OfflineCommand> GetAll()
        {
            return DomainMapper.FentevoObjectCollection<OfflineCommand>.GetByPropertyIfSet("SystemId", SettingsRepository.CodeksSystemId);
        }

        /// <summary>
        /// Returns the live user commands: adds, deletes and erase-alls that are still Created,
        /// Enqueued or Dequeued, leaving out Executed, Canceled and Error ones.
        /// </summary>
        public static List<OfflineCommand> GetPending()
        {
            return GetAll().FindAll(c => (c.Type == OfflineCommandType.AddUser || c.Type == OfflineCommandType.DeleteUser || c.Type == OfflineCommandType.EraseAllUsers) && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued));
        }

        /// <summary>
        /// Returns the cards whose latest user command is an add. Commands that are not Canceled or
        /// Error are grouped by communication address, controller address and card number. The
        /// highest CommandId in each group wins, and the group is kept only if that winner is
        /// AddUser. Example: AddUser 5 then DeleteUser 8 for one card at 1/2 yields nothing, while
        /// a later AddUser 9 would be returned. Erase-alls made through CreateCommand carry
        /// addresses 0/0, so they form groups of their own.
        /// </summary>
        public static List<OfflineCommand> GetLastAddUserCommands()
        {
            return GetAll().FindAll(c => (c.Type == OfflineCommandType.AddUser || c.Type == OfflineCommandType.DeleteUser || c.Type == OfflineCommandType.EraseAllUsers) && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued || c.Status == OfflineCommandStatus.Executed)).GroupBy(c => new { c.CommunicationAddress, c.ControllerAddress, c.CardNumber }, c => c).Select(g => g.OrderByDescending(c => c.CommandId).First()).Where(c => c.Type == OfflineCommandType.AddUser).ToList();
        }

        /// <summary>
        /// Looks up by the stored object's Id, not by CommandId.
        /// </summary>
        public static OfflineCommand Get(int id)
        {
            return DomainMapper.FentevoObjectCollection<OfflineCommand>.GetIfSet(id);
        }

        /// <summary>
        /// Matches on CommandId and returns the first match in GetAll order, or null when no
        /// command has that id.
        /// </summary>
        public static OfflineCommand GetByCommandId(int commandId)
        {
            return GetAll().Find(c => c.CommandId == commandId);
        }

        public static OfflineCommand AddUser(int communicationAddress, int controllerAddress, int timetableId, int functionNumber, string cardNumber)
        {
            List<OfflineCommand> all = GetAll();

            // Finds the newest add or delete for this card on this controller, ignoring Canceled
            // and Error. The ranking reads CommandId as unsigned, so it matches the counting in
            // GetNextCommandId.
            OfflineCommand pendingAdd = all.OrderByDescending(c => (uint)c.CommandId).FirstOrDefault(c => (c.Type == OfflineCommandType.AddUser || c.Type == OfflineCommandType.DeleteUser) && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued || c.Status == OfflineCommandStatus.Executed) && c.CommunicationAddress == communicationAddress && c.ControllerAddress == controllerAddress && c.CardNumber == cardNumber);

            // Finds the newest erase-all matched on card number only, whatever its addresses.
            OfflineCommand lastEraseAll = all.OrderByDescending(c => (uint)c.CommandId).FirstOrDefault(c => c.Type == OfflineCommandType.EraseAllUsers && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued || c.Status == OfflineCommandStatus.Executed) && c.CardNumber == cardNumber);
            if (lastEraseAll == null)
            {
                lastEraseAll = CreateCommand(OfflineCommandType.EraseAllUsers, 0, 0, 0, 0, 0, cardNumber);
            }

            // The newest command is reused only when it is an add made after the last erase-all
            // and asks for the same timetable and function. Example: add 12 with timetable 3 and
            // function 1 against erase-all 9 returns add 12, and nothing is saved. With erase-all
            // 15, or a request for timetable 4, it falls through.
            if (pendingAdd != null && pendingAdd.Type == OfflineCommandType.AddUser && pendingAdd.CommandId > lastEraseAll.CommandId && pendingAdd.TimetableId == timetableId && pendingAdd.FunctionNumber == functionNumber)
            {
                return pendingAdd;
            }

            // A superseded command still on its way, whether add or delete, is canceled with a
            // timestamp and saved before the new add is made, so only the new one stays live. An
            // Executed one is left as it is.
            if (pendingAdd != null && (pendingAdd.Status == OfflineCommandStatus.Created || pendingAdd.Status == OfflineCommandStatus.Enqueued || pendingAdd.Status == OfflineCommandStatus.Dequeued))
            {
                pendingAdd.Status = OfflineCommandStatus.Canceled;
                pendingAdd.CanceledAt = DateTime.Now;
                DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(pendingAdd);
            }

            return CreateCommand(OfflineCommandType.AddUser, communicationAddress, controllerAddress, 0, timetableId, functionNumber, cardNumber);
        }

        public static OfflineCommand DeleteUser(int communicationAddress, int controllerAddress, string cardNumber)
        {
            List<OfflineCommand> all = GetAll();

            // This is the same lookup as in AddUser: the newest add or delete for this card on
            // this controller, excluding Canceled and Error.
            OfflineCommand pendingAddOrDelete = all.OrderByDescending(c => (uint)c.CommandId).FirstOrDefault(c => (c.Type == OfflineCommandType.AddUser || c.Type == OfflineCommandType.DeleteUser) && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued || c.Status == OfflineCommandStatus.Executed) && c.CommunicationAddress == communicationAddress && c.ControllerAddress == controllerAddress && c.CardNumber == cardNumber);

            OfflineCommand lastEraseAll = all.OrderByDescending(c => (uint)c.CommandId).FirstOrDefault(c => c.Type == OfflineCommandType.EraseAllUsers && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued || c.Status == OfflineCommandStatus.Executed) && c.CardNumber == cardNumber);
            if (lastEraseAll == null)
            {
                // With no matching erase-all, an unsaved placeholder with CommandId zero stands in,
                // so the stored add counts as newer and a DeleteUser is created for it.
                lastEraseAll = new OfflineCommand(SettingsRepository.CodeksSystemId, 0, OfflineCommandType.EraseAllUsers, 0, 0, 0, 0, 0, cardNumber);
            }

            // No delete is created when nothing was added, when the newest command is already a
            // delete, or when the add is older than the last erase-all. In those cases the caller
            // gets null or that existing command unchanged. Example: add 12 against erase-all 15
            // returns add 12, while add 12 with no erase-all meets the placeholder 0 and goes on.
            if (pendingAddOrDelete == null || pendingAddOrDelete.Type == OfflineCommandType.DeleteUser || pendingAddOrDelete.CommandId < lastEraseAll.CommandId)
            {
                return pendingAddOrDelete;
            }

            // An add not yet executed is canceled and saved, and a DeleteUser is still created
            // afterwards. An Executed add is kept, and the delete follows it.
            if (pendingAddOrDelete != null && (pendingAddOrDelete.Status == OfflineCommandStatus.Created || pendingAddOrDelete.Status == OfflineCommandStatus.Enqueued || pendingAddOrDelete.Status == OfflineCommandStatus.Dequeued))
            {
                pendingAddOrDelete.Status = OfflineCommandStatus.Canceled;
                pendingAddOrDelete.CanceledAt = DateTime.Now;
                DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(pendingAddOrDelete);
            }

            return CreateCommand(OfflineCommandType.DeleteUser, communicationAddress, controllerAddress, 0, 0, 0, cardNumber);
        }

        public static OfflineCommand AssignSystem(int communicationAddress, int controllerAddress, int newSystemId)
        {
            // Takes the first live assign-system command, in list order, for this communication
            // address and target system on any controller. Commands aimed at another system id are
            // not looked at.
            OfflineCommand pending = GetAll().Find(c => c.Type == OfflineCommandType.AssignSystem && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued) && c.CommunicationAddress == communicationAddress && c.NewSystemId == newSystemId);
            // If the controller is the same, the queued command already does this job and is
            // returned. If it differs, that command is canceled and saved and a fresh one is made.
            // Example: a pending command for controller 4 and a request for controller 5 cancel
            // the first and create a new AssignSystem.
            if (pending != null && pending.ControllerAddress == controllerAddress)
            {
                return pending;
            }

            if (pending != null)
            {
                pending.Status = OfflineCommandStatus.Canceled;
                pending.CanceledAt = DateTime.Now;
                DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(pending);
            }

            // Timetable and function stay 0 and the card number is empty, since only the addresses
            // and the new system id matter here.
            return CreateCommand(OfflineCommandType.AssignSystem, communicationAddress, controllerAddress, newSystemId, 0, 0, string.Empty);
        }

        public static OfflineCommand ExecuteFunction(int communicationAddress, int controllerAddress, int functionNumber)
        {
            // A live command for the same function on the same controller is reused. Nothing is
            // canceled here, so requests for different function numbers queue side by side.
            OfflineCommand pending = GetAll().Find(c => c.Type == OfflineCommandType.ExecuteFunction && (c.Status == OfflineCommandStatus.Created || c.Status == OfflineCommandStatus.Enqueued || c.Status == OfflineCommandStatus.Dequeued) && c.CommunicationAddress == communicationAddress && c.ControllerAddress == controllerAddress && c.FunctionNumber == functionNumber);
            if (pending != null)
            {
                return pending;
            }

            return CreateCommand(OfflineCommandType.ExecuteFunction, communicationAddress, controllerAddress, 0, 0, functionNumber, string.Empty);
        }

        /// <summary>
        /// Applies a reported status, with the event time and returned address, only as a forward
        /// step. Enqueued is taken from Created; Dequeued from Created or Enqueued; Executed and
        /// Error from Created, Enqueued or Dequeued. Any other report, such as a repeated Enqueued
        /// or any report on an Executed or Error command, is dropped without saving.
        /// </summary>
        public static OfflineCommand SetCommandStatus(int id, OfflineCommandStatus status, DateTime time, int returnedAddress = 0)
        {
            OfflineCommand command = Get(id);
            if (command != null)
            {
                switch (status)
                {
                    case OfflineCommandStatus.Enqueued:
                        switch (command.Status)
                        {
                            case OfflineCommandStatus.Created:
                            // A Canceled command keeps that status but still records the time and
                            // returned address, so late reports about it are stored.
                            case OfflineCommandStatus.Canceled:
                                if (command.Status != OfflineCommandStatus.Canceled)
                                {
                                    command.Status = OfflineCommandStatus.Enqueued;
                                }
                                command.EnqueuedAt = time;
                                command.ReturnedAddress = returnedAddress;
                                DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(command);
                                break;
                        }
                        break;
                    case OfflineCommandStatus.Dequeued:
                        switch (command.Status)
                        {
                            case OfflineCommandStatus.Created:
                            case OfflineCommandStatus.Enqueued:
                            case OfflineCommandStatus.Canceled:
                                if (command.Status != OfflineCommandStatus.Canceled)
                                {
                                    command.Status = OfflineCommandStatus.Dequeued;
                                }
                                command.DequeuedAt = time;
                                command.ReturnedAddress = returnedAddress;
                                DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(command);
                                break;
                        }
                        break;
                    case OfflineCommandStatus.Executed:
                        switch (command.Status)
                        {
                            case OfflineCommandStatus.Created:
                            case OfflineCommandStatus.Enqueued:
                            case OfflineCommandStatus.Dequeued:
                            case OfflineCommandStatus.Canceled:
                                if (command.Status != OfflineCommandStatus.Canceled)
                                {
                                    command.Status = OfflineCommandStatus.Executed;
                                }
                                command.ExecutedAt = time;
                                command.ReturnedAddress = returnedAddress;
                                DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(command);
                                break;
                        }
                        break;
                    case OfflineCommandStatus.Error:
                        switch (command.Status)
                        {
                            case OfflineCommandStatus.Created:
                            case OfflineCommandStatus.Enqueued:
                            case OfflineCommandStatus.Dequeued:
                            case OfflineCommandStatus.Canceled:
                                if (command.Status != OfflineCommandStatus.Canceled)
                                {
                                    command.Status = OfflineCommandStatus.Error;
                                }
                                command.ErrorAt = time;
                                command.ReturnedAddress = returnedAddress;
                                DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(command);
                                break;
                        }
                        break;
                }
            }
            // Returns the command as it now stands: unchanged when the report was dropped, or null
            // for an unknown id.
            return command;
        }

        public static OfflineCommand SetCommandStatusByCommandId(int commandId, OfflineCommandStatus status, DateTime time, int returnedAddress)
        {
            // Translates a CommandId into the stored object's Id so SetCommandStatus can apply the
            // transition. The result is null when no command has that CommandId.
            OfflineCommand command = GetByCommandId(commandId);
            if (command != null)
            {
                command = SetCommandStatus(command.Id, status, time, returnedAddress);
            }
            return command;
        }

        public static OfflineCommand CreateCommand(OfflineCommandType type, int communicationAddress, int controllerAddress, int newSystemId, int timetableId, int functionNumber, string cardNumber)
        {
            // Stamps the command with the configured system id and the next CommandId, saves it at
            // once and returns the saved instance.
            OfflineCommand c = new OfflineCommand(SettingsRepository.CodeksSystemId, GetNextCommandId(), type, communicationAddress, controllerAddress, newSystemId, timetableId, functionNumber, cardNumber);
            DomainMapper.FentevoObjectCollection<OfflineCommand>.Save(c);
            return c;
        }

        public static int GetNextCommandId()
        {
            // Takes the highest CommandId read as unsigned and adds one. Example: ids 5 and 7 give
            // 8. With no commands, Max over the nullable values gives null, GetValueOrDefault
            // turns that into 0, and the first id is 1.
            return (int)GetAll().Max(c => (uint?)c.CommandId).GetValueOrDefault() + 1;
        }
    }
}
