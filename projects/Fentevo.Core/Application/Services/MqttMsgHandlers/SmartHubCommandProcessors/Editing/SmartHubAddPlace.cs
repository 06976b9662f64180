/*
 * Adds places from an XML Smart Hub request. The payload is read as an import wrapper, and each
 * place in its place list is inserted under the write lock within one transaction. A place of type
 * LIFT also gets a child place of type EQUIPMENT_CABINET, created right after it. Any exception
 * rolls back all places from the request, and an empty or absent list reports ERROR without
 * touching the database.
 */
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddPlace : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddPlace));
        private FentevoImportWrapper wrapper = null;

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.enDEBUG9001, LibResourceString.IN, "", "ProcessCommandAsync");
            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Add place operation started");

            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            // Deserialization sits outside the try block, so malformed XML throws out of
            // ProcessCommandAsync to its caller with no ERROR progress.
            var serializer = new XmlSerializer(typeof(FentevoImportWrapper), "");
            wrapper = (FentevoImportWrapper)serializer.Deserialize(stream);

            // A null wrapper, place wrapper or list makes Count null, and null > 0 is false, so
            // those cases and an empty list all take the else branch.
            if (wrapper?.PlacesWrapper?.listPlaces?.Count > 0)
            {
                PublishProgress(TaskProgressStatus.IN_PROGRESS, 50, "Smart Hub: Adding place");

                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            foreach (var place in wrapper.PlacesWrapper.listPlaces)
                            {
                                // AddPlace returns the new id, which becomes the Parent of the
                                // equipment cabinet created for a lift.
                                int parentId = PlacesRepository.AddPlace(place);

                                if (place.Type == PlaceTypes.LIFT)
                                {
                                    // Example: a lift named North yields a second place named
                                    // "North - EC", whose Parent is North's new id.
                                    Place pEquipmentCabinet = new Place
                                    {
                                        Name = place.Name + " - EC",
                                        Type = PlaceTypes.EQUIPMENT_CABINET,
                                        Parent = parentId
                                    };

                                    PlacesRepository.AddPlace(pEquipmentCabinet);
                                }
                            }

                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            log.LogMessage(Message.enDEBUG9001, "Failed to add place: " + ex.Message);
                            PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add place");
                            transaction.Rollback();

                            return;
                        }
                    }
                }

                // Reached only after the commit, outside the lock.
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: Add place completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: No places in request to add");
            }
        }
    }
}
