/*
 * Applies an edit of one device read from an XML import document: the communication line, a
 * controller and a reader, each with its parameters. Only the first item in each list is used. All
 * three updates run under the write lock in one transaction. A failure in any step rolls back the
 * earlier ones too. If the line was edited, communication on it is restarted after completion is
 * reported. A new change date is published only when a controller is marked as Master.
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
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    [ExcludeFromCodeCoverage]
    public class SmartrHubEditDevice : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartrHubEditDevice));
        /// <summary>
        /// Set on each run from the payload and read for the rest of that run, so a second call on
        /// the same instance replaces it.
        /// </summary>
        private FentevoImportWrapper? wrapper;
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.IN, "");
            PublishProgress(TaskProgressStatus.started, 10, "Smart Hub: Edit device operation started");
            try
            {
                var stream = new MemoryStream();
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(request?.Payload);
                    writer.Flush();
                    stream.Position = 0;
                    var serializer = new XmlSerializer(typeof(FentevoImportWrapper));
                    // The reader refuses DTDs and resolves no external entities or resources while
                    // the import document is read.
                    using var xmlReader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                    wrapper = serializer.Deserialize(xmlReader) as FentevoImportWrapper;
                }
            }
            catch (Exception ex)
            {
                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: Failed to read edit device request");
                log.LogMessage(Message.EXCEPTION, "Failed to edit device: " + ex.Message);
                return;
            }

            // The cast with "as" yields null for a result of another type, which is handled here
            // like an empty request.
            if (wrapper == null)
            {
                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: No devices in request to edit");
                return;
            }

            // Stays 0 unless a communication line is edited, and in that case holds its Id for the
            // restart at the end.
            int communicationLineIdToUpdate = 0;
            // Set only when a controller parameter Role has the value Master. It decides whether
            // the hardware change date is published.
            var notifyAboutNewDatabase = false;

            using (LockManager.Locker.WriteLock())
            {
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // The parameters are written against the first line's Id. A non-empty
                        // parameter list is ignored if no line is given.
                        if (wrapper.CommunicationsWrapper.listCommunications.Count > 0)
                        {
                            HardwareRepository.UpdateCommunicationLine(wrapper.CommunicationsWrapper.listCommunications[0]);
                            if (wrapper.CommunicationParametersWrapper.listCommunicationParameters.Count > 0)
                            {
                                HardwareRepository.UpdateCommunicationParameters(
                                    wrapper.CommunicationsWrapper.listCommunications[0].Id,
                                    wrapper.CommunicationParametersWrapper.listCommunicationParameters);
                            }
                            // The line Id is kept outside the transaction so the restart can run
                            // after the lock is released.
                            communicationLineIdToUpdate = wrapper.CommunicationsWrapper.listCommunications[0].Id;
                            PublishProgress(TaskProgressStatus.inProgress, 25, "Smart Hub: Edit communication completed");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.EXCEPTION, "Failed to edit communication: " + ex.Message);
                        PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to edit communication");
                        transaction.Rollback();
                        return;
                    }

                    try
                    {
                        if (wrapper.ControllersWrapper.listControllers.Count > 0)
                        {
                            var oldController = HardwareRepository.GetController(wrapper.ControllersWrapper.listControllers[0].Id);
                            var oldCommunication = HardwareRepository.GetCommunicationById(wrapper.ControllersWrapper.listControllers[0].Parent);
                            // The new address is the controller parameter with keyword "Address",
                            // parsed as an int. If it is missing, First throws, and a non-number
                            // makes Parse throw; either one goes to the controller catch.
                            // CheckAddress returning false on the old line is reported as a
                            // duplicate address.
                            if (!HardwareRepository.CheckAddress(oldCommunication, int.Parse(wrapper.ControllerParametersWrapper.listControllerParameters.First(cp => cp.Keyword.Equals("Address")).Value), oldController))
                            {
                                // This rollback also undoes the communication-line update already
                                // made above.
                                log.LogMessage(Message.EXCEPTION, "Failed to add controller: " + wrapper.ControllersWrapper.listControllers[0].Name);
                                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to add controller - duplicate address");
                                transaction.Rollback();
                                return;
                            }
                            HardwareRepository.UpdateController(wrapper.ControllersWrapper.listControllers[0]);
                            if (wrapper.ControllerParametersWrapper.listControllerParameters.Count > 0)
                            {
                                // Keywords and values are kept in two parallel lists, so index i
                                // of one matches index i of the other.
                                List<string> keywords = new List<string>();
                                List<string> values = new List<string>();
                                foreach (var cp in wrapper.ControllerParametersWrapper.listControllerParameters)
                                {
                                    keywords.Add(cp.Keyword);
                                    values.Add(cp.Value);
                                    // Both checks are exact, case-sensitive string matches.
                                    if (cp.Keyword == "Role" && cp.Value == "Master")
                                    {
                                        notifyAboutNewDatabase = true;
                                    }
                                }
                                // The last argument passed here is false. The 50% progress step is
                                // reported only when there were parameters.
                                HardwareRepository.UpdateControllerParameters(wrapper.ControllersWrapper.listControllers[0].Id, keywords, values, false);
                                PublishProgress(TaskProgressStatus.inProgress, 50, "Smart Hub: Edit controllers completed");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.EXCEPTION, "Failed to edit controller: " + ex.Message);
                        PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to edit controller");
                        transaction.Rollback();
                        return;
                    }

                    try
                    {
                        // Like the controller, the reader is updated first. Its parameters follow
                        // only if there are any, and the 75% step is reported only in that case.
                        if (wrapper.ReadersWrapper.listReader.Count > 0)
                        {
                            HardwareRepository.UpdateReader(wrapper.ReadersWrapper.listReader[0]);
                            if (wrapper.ReaderParametersWrapper.listReaderParameters.Count > 0)
                            {

                                List<string> keywords = new List<string>();
                                List<string> values = new List<string>();
                                foreach (var rp in wrapper.ReaderParametersWrapper.listReaderParameters)
                                {
                                    keywords.Add(rp.Keyword);
                                    values.Add(rp.Value);
                                }
                                HardwareRepository.UpdateReaderParameters(wrapper.ReadersWrapper.listReader[0].Id, keywords, values, false);
                                PublishProgress(TaskProgressStatus.inProgress, 75, "Smart Hub: Edit readers completed");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.EXCEPTION, "Failed to edit reader: " + ex.Message);
                        PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to edit reader");
                        transaction.Rollback();
                        return;
                    }
                    // Commit is reached only if all three steps finish without throwing, so the
                    // line, controller and reader edits are saved together or not at all.
                    transaction.Commit();
                }
            }
            // Published after the lock is released, and only for a Master controller, as tracked
            // above.
            if (notifyAboutNewDatabase)
            {
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            }
            PublishProgress(TaskProgressStatus.completed, 100, "Smart Hub: Edit device completed");
            // Restarting communication comes after the completed status, so the status is sent
            // before the line is initialised again.
            if (communicationLineIdToUpdate > 0)
            {
                await HardwareManager.Instance.InitCommunication(communicationLineIdToUpdate);
            }
        }
    }
}
