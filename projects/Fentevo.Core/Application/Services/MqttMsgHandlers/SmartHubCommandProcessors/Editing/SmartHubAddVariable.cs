/*
 * Handles a Smart Hub command that adds a smart variable from a JSON AddVariableRequest. Inside
 * the write lock and one database transaction it checks the cap on active variables, adds the
 * variable, reindexes the variables' internal ids and records a hardware database change. Any
 * exception rolls the transaction back and ends with Failed. After the commit, the hardware change
 * date is published over MQTT.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddVariable : SmartHubCommandProcessorBase, Fentevo.SmartHub.Services.SmartHubCommandProcessors.ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddVariable));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
        {
            Init(message, usersPublicKey);
            log.LogMessage(Message.SmartHubCommand, "IN", "", "ProcessCommandAsync", null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Add variable operation started");

            // The payload is written and flushed into a memory stream, then rewound to 0 so
            // deserialization starts at the first byte.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();

            stream.Position = 0;
            AddVariableRequest? variableRequest = JsonSerializer.Deserialize<AddVariableRequest>(stream);

            // A payload of the JSON literal null yields null and ends here with Failed.
            if (variableRequest == null)
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No variable in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: Adding variable");

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        // The cap counts active variables before the insert. With 29 active the
                        // add proceeds and makes 30; with 30 it throws, and the catch turns that
                        // into a rollback and a Failed status.
                        if (SmartVariableRepository.GetAllActiveVariables().Count >= 30)
                        {
                            throw new Exception("Only 30 variables are allowed.");
                        }
                        SmartVariableRepository.AddVariable(variableRequest.SmartVariable);
                        // Reindexing runs after the insert so the new variable is included in the
                        // renumbering.
                        SmartVariableRepository.ReIndexVariableInternalId();
                        // Runs last before Commit, only after the cap check and both variable
                        // writes have succeeded.
                        CodeksConfigManager.UpdateLastDbChangeForHardware();
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        log.LogMessage(Message.SmartHubCommand, "Failed to add variable: " + e.Message, "", "ProcessCommandAsync", null, 1);

                        PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to add variable");
                        transaction.Rollback();
                        return;
                    }

                }
            }

            // Reached only after a successful commit, and outside the lock.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Add variable completed");
        }
    }
}
