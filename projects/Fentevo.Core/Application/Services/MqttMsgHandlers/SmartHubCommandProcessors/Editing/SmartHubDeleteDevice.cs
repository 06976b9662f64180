/*
 * Handles a Smart Hub command that deletes a piece of hardware or a place, chosen by the request's
 * DeviceType string. The JSON DeleteRequest is matched against the full type names of
 * Communication, Controller, Reader and Place. The matching repository deletes run inside one
 * write lock and transaction. After the commit the hardware change date is published, and deleting
 * a communication line also reinitialises that line through HardwareManager. A DeviceType that
 * matches none of the four deletes nothing but still commits and reports completion.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeleteDevice : SmartHubCommandProcessorBase, Fentevo.SmartHub.Services.SmartHubCommandProcessors.ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeleteDevice));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);

            log.LogMessage(Message.SmartHubCommand, "IN", "", "ProcessCommandAsync", null, -1);
            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Deleting device operation started");

            // Deserializes straight from the payload string rather than through a memory stream.
            var deleteRequest = System.Text.Json.JsonSerializer.Deserialize<DeleteRequest>(handlerParams.Request.Payload);

            if (deleteRequest == null)
            {
                log.LogMessage(Message.SmartHubCommand, "Failed to delete device: empty request", "", "ProcessCommandAsync", null, 1);

                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to delete device");
                return;
            }

            log.LogMessage(Message.SmartHubCommand, "Delete type: " + deleteRequest.DeviceType + ", Id: " + deleteRequest.DeviceId, "", "ProcessCommandAsync", null, 10);

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {

                    try
                    {
                        // typeof(...).ToString() gives the namespace-qualified type name, so
                        // DeviceType must carry that exact, case-sensitive string.
                        if (deleteRequest.DeviceType.Equals(typeof(Communication).ToString()))
                        {
                            PublishProgress(TaskProgressStatus.Running, 20, "Smart Hub: Deleting communication in database");
                            HardwareRepository.DeleteCommunicationLine(deleteRequest.DeviceId);
                        }
                        else if (deleteRequest.DeviceType.Equals(typeof(Controller).ToString()))
                        {
                            // The controller and its parameters are read before the delete,
                            // because the parent communication id and the Role parameter are still
                            // needed after the controller row is gone.
                            var controller = HardwareRepository.GetController(deleteRequest.DeviceId);
                            var controllerParameters = HardwareRepository.GetControllerParameters(deleteRequest.DeviceId);

                            // The controller's Parent is passed below as the communication line id
                            // when the controller is the master.
                            int communicationId = controller.Parent;

                            PublishProgress(TaskProgressStatus.Running, 30, "Smart Hub: Deleting controller in database");
                            HardwareRepository.DeleteController(deleteRequest.DeviceId);

                            PublishProgress(TaskProgressStatus.Running, 35, "Smart Hub: Deleting additional controllers in database");
                            // Extension devices listed in the request are deleted as controllers
                            // within the same transaction.
                            foreach (var extensionDeviceId in deleteRequest.ExtensionDevicesId)
                            {
                                HardwareRepository.DeleteController(extensionDeviceId);
                            }

                            // Example: parameters containing Keyword Role with Value Master also
                            // delete line communicationId. A missing Role parameter or any other
                            // value leaves the line in place. Both comparisons are exact and
                            // case-sensitive.
                            var roleParameter = controllerParameters?.FirstOrDefault(cp => cp.Keyword.Equals("Role"));
                            if (roleParameter != null && roleParameter.Value.Equals("Master"))
                            {
                                PublishProgress(TaskProgressStatus.Running, 40, "Smart Hub: Deleting communication in database");
                                HardwareRepository.DeleteCommunicationLine(communicationId);
                            }
                        }
                        else if (deleteRequest.DeviceType.Equals(typeof(Reader).ToString()))
                        {
                            PublishProgress(TaskProgressStatus.Running, 40, "Smart Hub: Deleting reader in database");
                            HardwareRepository.DeleteReader(deleteRequest.DeviceId);
                        }
                        else if (deleteRequest.DeviceType.Equals(typeof(Place).ToString()))
                        {
                            PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: Deleting place in database");
                            // The place is loaded first and passed whole, since the repository
                            // deletes it together with its children.
                            var place = PlacesRepository.GetPlace(deleteRequest.DeviceId);
                            PlacesRepository.DeletePlaceAndChildren(place);
                        }

                        // Reached for any DeviceType, including one that matched no branch.
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        log.LogMessage(Message.SmartHubCommand, "Failed to delete device: " + e.Message, "", "ProcessCommandAsync", null, 1);

                        PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to delete device");
                        transaction.Rollback();
                        return;
                    }

                }
            }

            PublishProgress(TaskProgressStatus.Running, 60, "Smart Hub: Deleted - publish changes");

            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();

            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Deleted finished");

            // Runs after the lock and transaction are released and after Completed has been
            // published, using the id of the deleted communication line.
            if (deleteRequest.DeviceType.Equals(typeof(Communication).ToString()))
            {
                await HardwareManager.Instance.InitCommunication(deleteRequest.DeviceId);
            }
        }
    }
}
