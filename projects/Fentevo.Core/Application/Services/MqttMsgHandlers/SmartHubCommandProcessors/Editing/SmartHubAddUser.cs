/*
 * Handles a Smart Hub command that adds a user. The JSON payload becomes an AddHubUserRequest.
 * When the user has an MQTT card, MQTT topic permissions are granted in the cloud. The user is
 * then added locally, and the request's layout rights are saved against the new user id. The grant
 * result picks the path: with no grant attempted or an OK response the user is added, while any
 * other response stops with Failed. When a grant succeeded, its result is sent back on the
 * request's response topic.
 */
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.Cloud;
using Fentevo.Cloud.CloudUsersManagement.DTO;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.Models.Cloud.SmartHouse;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddUser : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddUser));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.UserManagementInfo, "IN", "", "ProcessCommandAsync");

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Adding user started");

            // Deserializes straight from the payload string, unlike the commands that go through a
            // memory stream.
            AddHubUserRequest? addUserRequest = JsonSerializer.Deserialize<AddHubUserRequest>(handlerParams.Request.Payload);

            if (addUserRequest == null)
            {
                log.LogMessage(Message.UserManagementError, "Unexpected error: addUserRequest is null", "", "ProcessCommandAsync");

                PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: addUserRequest is null");
                return;
            }

            // Stays null when no card is of type MqttUser, which lets the local add go ahead
            // without a cloud grant.
            GrantUserRequestResult? grantResult = null;
            
            CloudRegistrationManager cloudUserRegistration = new CloudRegistrationManager();

            if (addUserRequest.Cards.Count > 0)
            {
                // Each MqttUser card triggers a grant call with the whole request. A later card's
                // result overwrites an earlier one, so the last grant decides the outcome.
                foreach (UserCard userCard in addUserRequest.Cards)
                {
                    if (userCard.CardType == UserCardType.MqttUser)
                    {
                        grantResult = await cloudUserRegistration.GrantMqttUserTopicsAsync(addUserRequest);
                    }
                }
            }

            int newUserId;
            // Example: cards with no MqttUser entry leave grantResult null and take this branch. A
            // grant returning any code other than OK takes the else branch and adds nothing.
            if (grantResult == null || grantResult.ResponseCode == Responses.OK)
            {
                newUserId = await cloudUserRegistration.AddLocalUserAsync(addUserRequest);
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Used added");
            }
            else
            {
                log.LogMessage(Message.SmartHubCommand, "Failed to grant user permissions.", "", "ProcessCommandAsync", null, 1);
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to add user");
                return;
            }

            // Rights are saved only after AddLocalUserAsync has produced newUserId, because each
            // right is rewritten to point at that id before it is saved.
            foreach (UserRight userRight in addUserRequest.LayoutUserRights)
            {
                userRight.UserId = newUserId;
                FentevoObjectCollection<UserRight>.Save(userRight);
            }

            if (grantResult != null && grantResult.ResponseCode == Responses.OK)
            {
                // The local variable named request hides the inherited field, which is why the
                // response topic below is read through this.request.
                CloudRequest request = new CloudRequest()
                {
                    MessageType = Models.Cloud.CloudMessageTypes.CloudResponceMsg,
                    Payload = JsonSerializer.Serialize(grantResult)
                };
                await MqttListener.Instance.PublishAsync(this.request.ResponseTopic, request, usersPublicKey);
                log.LogMessage(Message.UserManagementInfo, "OUT", "", "ProcessCommandAsync", null, 10);
            }
        }
    }
}
