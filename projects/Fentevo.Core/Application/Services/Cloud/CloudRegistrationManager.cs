/*
 * Registers this hub with a cloud user-management service and adds cloud users locally.
 * SendRegistrationRequestAsync stores the hub name and, on success, keeps the confirmation id that
 * the result message carries. SendConfirmationAsync has to follow on the same instance, because it
 * sends that stored id with the user's code; on success it writes the MQTT credentials and the hub
 * name into settings and reloads them. AddLocalUserAsync creates a local user record from a hub
 * request, and GrantMqttUserTopicsAsync asks the service to grant that user access under this
 * hub's MQTT client. Every service call goes through one RegistrationHelper built per instance.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Cloud.CloudUsersManagement.Client;
using Fentevo.Cloud.CloudUsersManagement.DTO;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Models.Cloud.SmartHouse;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.Cloud
{
    public class CloudRegistrationManager
    {
        /// <summary>
        /// Built in the constructor from the MqttUserManagementUrl setting, falling back to the
        /// default URI constant, together with the server RSA key.
        /// </summary>
        private RegistrationHelper registrationHelper;
        private MessageLogger logger = new MessageLogger(typeof(CloudRegistrationManager));
        /// <summary>
        /// Set only by a successful registration request. Until then it is empty, and a
        /// confirmation sent before that carries the empty id.
        /// </summary>
        private string confirmationId = string.Empty;
        /// <summary>
        /// Holds the hub name from the last registration request that passed the name check;
        /// confirmation saves it as company_name.
        /// </summary>
        private string _smartHubName = string.Empty;
        private static readonly HttpClient _httpClient;

        public string SmartHubName
        {
            get { return _smartHubName; }
        }

        static CloudRegistrationManager()
        {
            _httpClient = new HttpClient
            {
                BaseAddress = Constants.mqttUserManagementUri
            };
        }

        public CloudRegistrationManager()
        {
            // The URL setting is read once, at construction, so a later change to the setting only
            // applies to new instances.
            registrationHelper =
            new RegistrationHelper(new Uri(SettingsRepository.GetValue("MqttUserManagementUrl", Constants.mqttUserManagementUri.ToString())), CodeksConfigManager.ServerRsaKey);
        }

        public async Task<UserRegistrationRequestResult> SendRegistrationRequestAsync(
            CloudUserDTO cloudUserDTO, string smartHubName)
        {
            // A missing name is rejected before any network call and leaves the stored name and
            // confirmation id unchanged.
            if (string.IsNullOrEmpty(smartHubName))
            {
                return new UserRegistrationRequestResult(Responses.WrongProgramVersion, "Missing Smart Hub name");
            }

            _smartHubName = smartHubName;

            var result = await registrationHelper.SendRegistrationRequestAsync(cloudUserDTO);

            if (result != null)
            {
                // Only a successful reply replaces confirmationId. A failed reply is returned as
                // it came and the earlier id stays.
                if (result.ResponseCode == Responses.Success)
                {
                    confirmationId = result.Message;
                }
                return result;
            }

            // A null reply from the helper becomes an EmptyResponse result, so every path of this
            // method returns a non-null result.
            return new UserRegistrationRequestResult(Responses.EmptyResponse, "Registration result is null");
        }


        public async Task<UserConfirmationResult> SendConfirmationAsync(string confirmationCode)
        {
            // Sends the code together with the id kept by SendRegistrationRequestAsync and the
            // server RSA key.
            UserConfirmationResult confirmationResult = await registrationHelper.ConfirmRegistrationAsync(confirmationCode, confirmationId, CodeksConfigManager.ServerRsaKey);
            
            if (confirmationResult != null && confirmationResult.ResponseCode == Responses.Success && confirmationResult.User != null)
            {
                SettingsRepository.SetValue("MqttClientId", confirmationResult.User.MqttClientId ?? string.Empty);
                SettingsRepository.SetValue("MqttTennantId", confirmationResult.User.MqttClientId ?? string.Empty);
                SettingsRepository.SetValue("MqttUsername", confirmationResult.User.Username ?? string.Empty);
                SettingsRepository.SetValue("MqttPassword", confirmationResult.User.Password ?? string.Empty);
                SettingsRepository.SetValue("company_name", this._smartHubName);
                // The listener is saved as enabled only when the service returned a client id and
                // the system GUID is set; otherwise it is saved as disabled.
                if (string.IsNullOrEmpty(confirmationResult.User.MqttClientId) ||
                    string.IsNullOrEmpty(CodeksConfigManager.SystemGUID))
                {
                    SettingsRepository.SetValue("MqttListenerEnabled", false);
                }
                else
                {
                    SettingsRepository.SetValue("MqttListenerEnabled", true);
                }

                // The reload comes after every setting is written, so the config manager reads the
                // values just stored.
                CodeksConfigManager.LoadMqttSettings();
                return confirmationResult;
            }
            // A failed reply, or a successful one without a user, is returned unchanged and no
            // setting is touched.
            if (confirmationResult != null)
            {
                return confirmationResult;
            }

            return new UserConfirmationResult(Responses.InvalidResponse, "Confirmation result is null", null);
        }

        /// <summary>
        /// The method contains no await, so all its work runs synchronously and the returned task
        /// has already completed.
        /// </summary>
        public async Task<int> AddLocalUserAsync(AddHubUserRequest addHubUserRequest)
        {
            // The user starts with keypad, master, export, alternative action, time attendance and
            // login all off, the default language and no card type. The validity period is copied
            // from the request.
            Fentevo.Domain.User newUser = new Fentevo.Domain.User
            {
                Firstname = addHubUserRequest.Firstname,
                Lastname = addHubUserRequest.Lastname,
                Email = addHubUserRequest.Email,
                ExternalId = addHubUserRequest.MqttClientId,
                Memo = addHubUserRequest.Comment,
                UseKeypad = false,
                Master = false,
                isExport = false,
                IsAlternativeActionActive = false,
                IsTimeAttendance = false,
                IsLoginAllowed = false,
                Language = CodeksConfigManager.codeksDefaultLanguage,
                CardType = Fentevo.Domain.UserCardType.None,
                ValidFrom = addHubUserRequest.ValidFrom,
                ValidTill = addHubUserRequest.ValidTo
            };

            // Login is switched on only if at least one card in the request is a mobile key.
            if (addHubUserRequest.Cards.Any(uc => uc.CardType == Fentevo.Domain.UserCardType.MobileKey))
            {
                newUser.IsLoginAllowed = true;
            }

            // A single right is built, with the request's role as the object type and the
            // ViewArchive action.
            var rights = new List<Fentevo.Domain.UserRight>(1)
            {
                new Fentevo.Domain.UserRight
                {
                    ObjectType = addHubUserRequest.UserRole,
                    Action = Fentevo.Domain.AdminRight.ActionsEnum.ViewArchive
                }
            };

            // The cards and the right are stored together with the user, and the repository's new
            // id is returned to the caller.
            int newUserId = UsersRepository.Add(newUser, null, null, addHubUserRequest.Cards, rights);
            logger.LogMessage(Message.AddObject, "Added user " + newUser.LastAndFirstName, "",
                "GrantUserAsync", null, 10);
            return newUserId;
        }

        public async Task<GrantUserRequestResult> GrantMqttUserTopicsAsync(AddHubUserRequest addHubUserRequest)
        {
            logger.LogMessage(Message.AddObject, "Granting; Grantor: " + CodeksConfigManager.MqttClientId + "; user: " + addHubUserRequest.MqttClientId,
                "",
                "GrantUserAsync", null, 10);
            // The grantor is this hub's MQTT client id from the config; the grantee is the client
            // id given in the request.
            var grantResult =
                await registrationHelper.GrantUserAsync(CodeksConfigManager.MqttClientId,
                    addHubUserRequest.MqttClientId);

            // A null reply becomes OperationFailed with an empty message. A reply other than
            // success is logged and returned unchanged.
            if (grantResult == null)
            {
                logger.LogMessage(Message.AddObject, "grantResult is null", "", 
                    "GrantUserAsync", null, 10);
                return new GrantUserRequestResult(Responses.OperationFailed, string.Empty);
            }

            if (grantResult.ResponseCode != Responses.Success)
            {
                logger.LogMessage(Message.AddObject, "grantResult failed: " + grantResult.ResponseCode +  ", " + grantResult.Message, "",
                    "GrantUserAsync", null, 10);
                return grantResult;
            }

            logger.LogMessage(Message.AddObject, "User access grant added"  + addHubUserRequest.Firstname + " " + addHubUserRequest.Lastname, "",
                "GrantUserAsync", null, 10);

            return grantResult;
        }
    }
}
