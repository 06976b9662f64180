/*
 * Handles a Smart Hub command that deletes an interval whose id arrives as the plain-text payload.
 * The id is parsed and the interval is loaded. It is then passed to TimetablesRepository for
 * deletion inside the write lock and a transaction. The hardware change date is published after
 * the commit.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteInterval : SmartHubCommandProcessorBase, Fentevo.SmartHub.Services.SmartHubCommandProcessors.ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteInterval));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SmartHubCommand, "IN", "", "ProcessCommandAsync", null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Deleting interval operation started");

            // TryParse fails on a null, empty, non-numeric or out-of-range payload, such as "abc"
            // or "99999999999", and falls through to the Failed branch. "42" parses to 42.
            if (Int32.TryParse(request?.Payload, out int intervalId))
            {
                PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: deleting interval and timetable intervals with this interval id");

                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            var interval = IntervalsRepository.GetInterval(intervalId);
                            // A missing interval is turned into an exception so it shares the
                            // rollback and Failed path with repository errors.
                            if (interval != null)
                            {
                                TimetablesRepository.DeleteInterval(interval);
                            }
                            else
                            {
                                throw new Exception("Interval with id: " + intervalId + " does not exists.");
                            }
                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            log.LogMessage(Message.SmartHubCommand, "Failed to delete interval: " + e.Message, "", "ProcessCommandAsync", null, 1);

                            PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to delete interval");
                            transaction.Rollback();
                            return;
                        }
                    }
                }

                // Reached only after a successful commit, once the lock is released.
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: delete interval and timetable intervals with this interval id completed");
            }
            else  
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to parse interval Id to delete");
            }
        }
    }
}
