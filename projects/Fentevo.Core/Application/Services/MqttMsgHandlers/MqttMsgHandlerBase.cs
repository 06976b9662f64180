/*
 * Runs the checks that the login and smart-hub handlers call first. For a request that carries a
 * session, it confirms the session exists, verifies the sender signature with the public key from
 * the user card, and decrypts the payload into Request.Payload. It then sends a receipt
 * confirmation when one is asked for, and rejects requests whose timestamp is more than
 * maxAllowedDelayTime seconds old. The login and smart-hub handlers stop as soon as it returns
 * false.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers
{
    public abstract class MqttMsgHandlerBase
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(MqttMsgHandlerBase), "");

        /// <summary>
        /// Seconds a request may lag behind the local clock before it is rejected.
        /// </summary>
        protected readonly int maxAllowedDelayTime = 30;

        protected async Task<bool> ProcessMessageAsync(MqttMsgHandlerParameters messageParams)
        {
            if (messageParams.Request == null)
            {
                log.LogMessage(Message.lmWarning, "Unable to process request, bad request", "", "ProcessMessageAsync");
                return false;
            }

            // An empty SessionGuid skips the session, signature and decryption steps and leaves
            // Payload as received.
            if (!messageParams.SessionGuid.Equals(Guid.Empty))
            {
                // An unknown session throws rather than returning false, so the exception reaches
                // whoever awaits the derived handler.
                if (SessionManager.GetSessionObject(messageParams.SessionGuid.ToString()) == null)
                    throw new ArgumentException("Invalid session ID ");

                if (messageParams.Request.SenderSignature == null)
                {
                    log.LogMessage(Message.lmError, "Data validation failed, missing signature", "", "ProcessMessageAsync", null, 10);
                    return false;
                }

                var userCard = UserCardsRepository.FindByMqttId(messageParams.MqttClientId);
                if (userCard == null)
                {
                    log.LogMessage(Message.lmError, "User card with mqtt client Id " + messageParams.MqttClientId + " not found", "", "ProcessMessageAsync", null, 10);
                    return false;
                }

                if (string.IsNullOrEmpty(userCard.PublicKey) || string.IsNullOrEmpty(userCard.CardDescription))
                {
                    log.LogMessage(Message.lmError, "Data validation failed, missing signature", "", "ProcessMessageAsync", null, 10);
                    return false;
                }

                try
                {
                    // The key is imported into the UsersPublicKey object on the parameters, so
                    // derived handlers and command processors later receive that same key object.
                    messageParams.UsersPublicKey.ImportPublicKeyFromPem(userCard.PublicKey, userCard.CardDescription);
                    // The signature is verified on the encrypted bytes before the AES key is
                    // decrypted, so a bad signature costs no decryption work.
                    if (!messageParams.UsersPublicKey.VerifySignature(messageParams.Request.SenderSignature, messageParams.Request.PayloadBin))
                    {
                        log.LogMessage(Message.lmError, "Data validation failed, wrong signature", "", "ProcessMessageAsync", null, 10);
                        return false;
                    }

                    var aesMessageKey = CodeksConfigManager.ServerRsaKey.Decrypt(messageParams.Request.Key);

                    var payloadBytes = Crypto.JDecryptAES(messageParams.Request.PayloadBin, aesMessageKey);

                    messageParams.Request.Payload = Encoding.UTF8.GetString(payloadBytes);
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.lmError, "Decrypt failed", "", "ProcessMessageAsync", ex, 10);
                    return false;
                }
            }

            log.LogMessage(Message.lmOut, "MqttMsgHandlerBase Request Type: " + messageParams.Request.MessageType.ToString(), "", "ProcessMessageAsync");


            if (messageParams.Request.RequiresReceiptConfirmation && !string.IsNullOrEmpty(messageParams.Request.ReceiptConfirmationTopic))
            {
                // The receipt is sent before the age check below, so a request that is then
                // rejected as too old has still been confirmed.
                await PublishReceiptConfirmationAsync(messageParams.Request.ReceiptConfirmationTopic, messageParams.Request.MessageId, messageParams.UsersPublicKey);
            }

            // For example, a timestamp of 10:00:00 becomes 10:00:30 after the delay is added. A
            // local time of 10:00:31 is later, so the request is rejected, while at 10:00:30 it
            // passes. A timestamp that does not parse skips the check entirely.
            if (DateTime.TryParse(messageParams.Request.Timestamp, out var requestDateTime))
            {
                requestDateTime = requestDateTime.AddSeconds(maxAllowedDelayTime);
                DateTime checkTime = DateTime.Now;
                if (requestDateTime.CompareTo(checkTime) == -1)
                {
                    log.LogMessage(Message.lmWarning, "Unable to process request, max allowed delay time request reached", "", "ProcessMessageAsync");
                    log.LogMessage(Message.lmOut, "Request ID: " + messageParams.Request.MessageId, "", "ProcessMessageAsync");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a confirmation that carries the original message id and publishes it with the
        /// user's key; the empty-topic guard repeats the caller's condition.
        /// </summary>
        private async Task PublishReceiptConfirmationAsync(string receiptConfirmationTopic, string messageId, RSAHelper UsersPublicKey)
        {
            if (string.IsNullOrEmpty(receiptConfirmationTopic))
            {
                log.LogMessage(Message.lmWarning, "Unable to process request, bad request", "", "PublishReceiptConfirmationAsync");
                return;
            }

            log.LogMessage(Message.lmIn, "Publish confirmation on topic: " + receiptConfirmationTopic, "", "PublishReceiptConfirmationAsync");

            var cloudRequest = new CloudRequest()
            {
                Timestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss:fff"),
                MessageType = CloudMessageTypes.smCloudMsgReceiptConfirmation
            };

            var confirmation = new ReceiptConfirmation(messageId);

            cloudRequest.Payload = JsonSerializer.Serialize(confirmation);

            await MqttListener.Instance.PublishAsync(receiptConfirmationTopic, cloudRequest, UsersPublicKey);
        }
    }
}
