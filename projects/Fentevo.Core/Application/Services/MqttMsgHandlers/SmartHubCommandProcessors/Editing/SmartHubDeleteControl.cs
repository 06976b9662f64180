/*
 * Handles a Smart Hub command that deletes the smart device controls listed in an XML payload.
 * XmlSerializer turns the payload into a FentevoImportWrapper. Each control in its
 * SmartDeviceControlsWrapper list is then deleted under its own write lock and transaction. The
 * hardware change date is published once, after the whole list has been processed.
 */
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using System.Text.Json;
using System.Xml.Serialization;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteControl : SmartHubCommandProcessorBase, Fentevo.SmartHub.Services.SmartHubCommandProcessors.ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteControl));
        /// <summary>
        /// Kept as a field because it is assigned inside the Task.Run lambda and read after the
        /// await.
        /// </summary>
        FentevoImportWrapper wrapper;

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.SmartHubCommand, "IN", "", "ProcessCommandAsync", null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Deleting control operation started");

            // The payload here is XML, not JSON. It is flushed into the stream and rewound so
            // XmlSerializer reads it from the start.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();

            stream.Position = 0;
            XmlSerializer serializer = new XmlSerializer(typeof(FentevoImportWrapper));

            // Deserialization runs on the thread pool, and the result is stored in the wrapper
            // field for use after the await.
            await Task.Run(() =>
            {
                wrapper = (FentevoImportWrapper)serializer.Deserialize(stream);
            });

            if (wrapper != null)
            {
                // Only a non-empty list reaches the delete loop and the final publish.
                if (wrapper.SmartDeviceControlsWrapper.listSmartDeviceControls.Count > 0)
                {
                    foreach (SmartDeviceControl deviceControl in wrapper.SmartDeviceControlsWrapper.listSmartDeviceControls)
                    {
                        PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: Deleting control " + deviceControl.Name);
                        
                        // Lock and transaction are taken per control. A failure on the third of
                        // five controls rolls back only the third: the first two stay deleted and
                        // the last two are not attempted.
                        using (LockManager.Locker.WriteLock())
                        {
                            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                            {

                                try
                                {
                                    SmartDeviceControlRepository.Delete(deviceControl);
                                    transaction.Commit();
                                }
                                catch (Exception e)
                                {
                                    log.LogMessage(Message.SmartHubCommand, "Failed to delete control: " + e.Message, "", "ProcessCommandAsync", null, 1);
                                    PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: Failed to delete control");
                                    transaction.Rollback();
                                    return;
                                }

                            }
                        }
                    }
                    // Runs once after every control in the list has been deleted and committed.
                    await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                    PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Delete control completed");
                }
            }
            else PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No controls in request to delete");
        }
    }
}
