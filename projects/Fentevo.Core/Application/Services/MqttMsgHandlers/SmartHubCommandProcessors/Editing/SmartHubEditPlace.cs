/*
 * Handles an MQTT edit-place command whose payload holds a list of places. The payload is
 * deserialized on a worker thread into the wrapper field and read back after the await. Each
 * listed place is then passed to PlacesRepository.UpdatePlace under the global write lock, all in
 * one transaction. Progress goes from Started at 10 to Running at 20, then ends as Completed or
 * Failed at 100. The hardware change date is published after the lock is released, and only when
 * the commit succeeded.
 */
using AngleSharp.Text;
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Definitions;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using MailKit.Search;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    /// <summary>
    /// Handles an edit-place command. Unlike the other edit processors, its payload is XML
    /// deserialized into FentevoImportWrapper.
    /// </summary>
    public class SmartHubEditPlace : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log =
            MessageLogFactory.GetMessageLogger(typeof(SmartHubEditPlace));
        /// <summary>
        /// Holds the result of the latest deserialization; it is written inside Task.Run and read
        /// only after that task has been awaited.
        /// </summary>
        private FentevoImportWrapper wrapper;
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.MessageInfoIn,
                "IN", "", nameof(ProcessCommandAsync), null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Edit place operation started");

            MemoryStream stream = new MemoryStream();

            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            // Built with an empty default namespace, so the XML elements are expected without a
            // namespace.
            XmlSerializer serializer = new XmlSerializer(typeof(FentevoImportWrapper), "");

            // DTD processing is prohibited and no resolver is set, so a DOCTYPE makes
            // deserialization fail and no external entity is fetched; that failure, like any
            // malformed XML, is thrown outside the try and propagates from the await.
            await Task.Run(() =>
            {
                using XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                wrapper = (FentevoImportWrapper)serializer.Deserialize(reader);
            });

            // A null wrapper, a missing places wrapper, a null list or an empty list all fall to
            // the Failed branch without taking the lock.
            if (wrapper?.PlacesWrapper?.listPlaces?.Count > 0)
            {
                PublishProgress(TaskProgressStatus.Running, 20, "Smart Hub: Editing place");
                using (LockManager.Locker.WriteLock())
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // Places are updated in list order; an exception from any one of them
                            // stops the rest, and the transaction is rolled back instead of
                            // committed.
                            foreach (var editOrAddPlaceRequest in wrapper.PlacesWrapper.listPlaces)
                            {
                                PlacesRepository.UpdatePlace(editOrAddPlaceRequest);
                            }
                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            log.LogMessage(Message.MessageInfoIn,
                                "Failed to edit place: " + e.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.Failed, 100,
                                "Smart Hub: Failed to edit place");
                            transaction.Rollback();
                            return;
                        }
                    }
                }

                // Reached only when the commit succeeded, after the lock and the transaction are
                // released.
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit place completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No places in request to edit");
            }
        }
    }
}
