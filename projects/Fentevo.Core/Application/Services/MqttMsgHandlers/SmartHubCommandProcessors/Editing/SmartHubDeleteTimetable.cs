/*
 * Handles a Smart Hub command that deletes a timetable given its id as plain text. Inside the
 * global write lock and one transaction it removes, in order, the timetable's intervals, every
 * control-to-timetable link that points at it, and finally the timetable row, and then commits. An
 * unparsable id ends as FAILED, and an exception is logged and rolled back. Otherwise the hardware
 * change date is published after the lock is released.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using DomainMaps = Fentevo.DomainMaps;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteTimetable: SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteTimetable));

        public SmartHubDeleteTimetable() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Deleting timetable operation started");

            if (int.TryParse(request?.Payload, out int timetableId))
            {
                PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting timetable");
                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction dBTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // Id is read straight from the lookup result, and only an Id above 0
                            // counts as a found timetable; for an unknown id nothing is deleted or
                            // committed, but COMPLETED is still reported.
                            var timetable = TimetablesRepository.GetTimetableOrDefault(timetableId);
                            if (timetable.Id > 0)
                            {
                                foreach (var interval in timetable.Intervals)
                                {
                                    TimetablesRepository.DeleteInterval(interval);
                                }
                                // All links are loaded and then filtered in memory by TimetableId:
                                // with links for timetables 4, 5 and 4 and this timetable being 4,
                                // two links are deleted.
                                var controlTimetables = DomainMaps.SmartControlTimetableMap.SelectAll(false);
                                foreach (var controlTimetable in controlTimetables)
                                {
                                    if (controlTimetable.TimetableId == timetable.Id)
                                    {
                                        DomainMaps.SmartControlTimetableMap.Delete(controlTimetable);
                                    }
                                }
                                // The timetable row is deleted last, after its intervals and
                                // links, so nothing removed here still refers to a row that is
                                // already gone.
                                TimetablesRepository.Delete(timetable.Id);
                                dBTransaction.Commit();
                            }
                        }
                        catch (Exception exc)
                        {
                            log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete timetable: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete timetable");
                            dBTransaction.Rollback();
                            return;
                        }
                    }
                }
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: delete timetable completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to parse timetable Id to delete");
            }
        }
    }
}
