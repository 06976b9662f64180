/*
 * Adds hardware from a Smart Hub request. The payload is read as an XML import wrapper that holds
 * communication lines, controllers and readers, each with its own parameter list. The three groups
 * are inserted in that order, inside one write lock and one database transaction. Each group
 * records old-to-new Id pairs in a map, and the next group uses that map to point its Parent
 * values at the rows just created, so the order cannot change. Any failure rolls back everything
 * added so far and reports ERROR; after commit, the hardware change date is published and each new
 * communication line is initialised.
 */
using Fentevo.Application.Exports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddDevice : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddDevice));
        /// <summary>
        /// Set from the request payload at the start of each call; all three insert loops read
        /// their item lists and parameter lists from it.
        /// </summary>
        private FentevoImportWrapper wrapper = null;

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.enDEBUG9001, LibResourceString.IN, "", "ProcessCommandAsync");
            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Add device operation started");

            // Malformed XML, or XML whose root element does not match the wrapper, makes
            // Deserialize throw, which ends the command here before anything is written to the
            // database.
            try
            {
                var stream = new MemoryStream();
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(request?.Payload);
                    writer.Flush();
                    // Writing left the position at the end of the stream; without rewinding, the
                    // deserializer would start reading past the document and find nothing.
                    stream.Position = 0;

                    var serializer = new XmlSerializer(typeof(FentevoImportWrapper), "");
                    wrapper = serializer.Deserialize(stream) as FentevoImportWrapper;
                }
            }
            catch (Exception ex)
            {
                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: Failed to read add device request");
                log.LogMessage(Message.enDEBUG9001, "Failed to add device: " + ex.Message);
                return;
            }

            // Reached only when deserialization produced no object; a wrapper whose lists are
            // absent passes this check and fails inside the first try block instead, where it is
            // rolled back and reported.
            if (wrapper == null)
            {
                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: No devices in request to add");
                return;
            }

            // ID map (old -> new)
            Dictionary<int, int> CommunicationRemap = new Dictionary<int, int>();
            // Keyed by the controller Id from the request and valued by the Id the controller
            // holds after AddController; the reader loop looks up reader Parent values here.
            Dictionary<int, int> ControllerRemap = new Dictionary<int, int>();
            Dictionary<int, int> ReaderRemap = new Dictionary<int, int>();

            // The lock and the transaction span all three groups, so a failure on a reader also
            // undoes the communications and controllers already inserted in this call.
            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Example: a request line with Id 5 saved as Id 42 adds the pair 5 -> 42;
                        // Dictionary.Add throws on a repeated request Id, which lands in the catch
                        // and rolls back.
                        foreach (var newComm in wrapper.CommunicationsWrapper.listCommunications)
                        {
                            int oldId = newComm.Id;
                            // Parameters belong to a line when their Parent equals the line's
                            // request Id; a line with no matching parameters is added with an
                            // empty list.
                            var commParams = wrapper.CommunicationParametersWrapper.listCommunicationParameters.Where(cp => cp.Parent == newComm.Id).ToList();
                            Domain.Communication c = HardwareRepository.AddCommunicationLine(newComm.Name, newComm.Type, commParams);

                            log.LogMessage(Message.enINFO3004, "Added Communication: " + newComm.Id + " " + newComm.Name);

                            CommunicationRemap.Add(oldId, c.Id);
                        }
                        PublishProgress(TaskProgressStatus.IN_PROGRESS, 25, "Smart Hub: Adding communications successfull");
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.enDEBUG9001, "Failed to add communication: " + ex.Message);
                        PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add communication");
                        transaction.Rollback();

                        return;
                    }

                    try
                    {
                        foreach (var newCont in wrapper.ControllersWrapper.listControllers)
                        {
                            // A Parent found in the map is rewritten to the new communication Id;
                            // a Parent not found is kept and is then looked up as an Id already in
                            // the database.
                            if (CommunicationRemap.TryGetValue(newCont.Parent, out var newCommId))
                            {
                                newCont.Parent = newCommId;
                            }

                            int oldId = newCont.Id;
                            // newCont.Id is still the request Id at this point, so it matches the
                            // Parent values of the controller's parameters.
                            var contParams = wrapper.ControllerParametersWrapper.listControllerParameters.Where(cp => cp.Parent == newCont.Id).ToList();
                            var c = HardwareRepository.GetCommunicationById(newCont.Parent);
                            // Every controller needs an Address parameter holding an integer:
                            // First throws when there is none and int.Parse throws on non-numeric
                            // text, and both end in the catch below with a rollback.
                            int tempAddress = int.Parse(contParams.First(cp => cp.Keyword.Equals("Address")).Value);

                            // A false result is reported as a duplicate address on that
                            // communication line, and it stops the whole import, undoing the
                            // earlier inserts.
                            if (!HardwareRepository.CheckAddress<Domain.Controller>(c, tempAddress, null))
                            {
                                log.LogMessage(Message.enDEBUG9001, "Failed to add controller: " + newCont.Name);
                                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add controller - duplicate address");
                                transaction.Rollback();

                                return;
                            }

                            HardwareRepository.AddController(newCont, contParams);

                            log.LogMessage(Message.enINFO3004, "Added Controller: " + newCont.Id + " " + newCont.Name);

                            // Stores whatever Id the controller holds after AddController, and the
                            // reader loop uses that Id to re-parent readers.
                            ControllerRemap.Add(oldId, newCont.Id);
                        }
                        PublishProgress(TaskProgressStatus.IN_PROGRESS, 50, "Smart Hub: Adding controllers successfull");
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.enDEBUG9001, "Failed to add controller: " + ex.Message);
                        PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add controller");
                        transaction.Rollback();

                        return;
                    }

                    try
                    {
                        foreach (var newRdr in wrapper.ReadersWrapper.listReader)
                        {
                            if (ControllerRemap.TryGetValue(newRdr.Parent, out var newContId))
                            {
                                newRdr.Parent = newContId;
                            }

                            int oldId = newRdr.Id;
                            // The Id is cleared before AddReader, which is why the parameter
                            // filter uses the saved oldId rather than newRdr.Id; the Id read back
                            // after the call goes into ReaderRemap.
                            newRdr.Id = 0;
                            var rdrParams = wrapper.ReaderParametersWrapper.listReaderParameters.Where(rp => rp.Parent == oldId).ToList();
                            HardwareRepository.AddReader(newRdr, rdrParams);
                            ReaderRemap.Add(oldId, newRdr.Id);
                        }
                        PublishProgress(TaskProgressStatus.IN_PROGRESS, 75, "Smart Hub: Adding readers successfull");
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.enDEBUG9001, "Failed to add reader: " + ex.Message);
                        PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add reader");
                        transaction.Rollback();

                        return;
                    }

                    // Commit happens only after all three groups succeed; each failure path above
                    // returns after its own rollback.
                    transaction.Commit();
                }
            }

            // Runs after the lock and the transaction are released, so the publish and the line
            // initialisation happen outside the locked section.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();

            PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: Adding devices completed");

            // Only communication lines are initialised, one for each new database Id, and this
            // starts after COMPLETED has already been published.
            foreach (var map in CommunicationRemap)
            {
                await HardwareManager.Instance.InitCommunication(map.Value);
            }

            log.LogMessage(Message.enINFO3004, LibResourceString.OUT, "", "ProcessCommandAsync");
        }
    }
}
