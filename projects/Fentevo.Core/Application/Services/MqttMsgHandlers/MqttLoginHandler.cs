/*
 * Handles an MQTT login after the shared base checks. It decrypts the payload itself, reads a
 * binary login record, and checks both the user and the user's card. It then verifies the sender
 * signature with the card's public key, opens a session through SessionManager and publishes a
 * success message. Each failure is logged and returns false without publishing anything.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using System;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers
{
    public class MqttLoginHandler : MqttMsgHandlerBase, IMqttMessageHandler
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(MqttLoginHandler), "");        

        public async Task<bool> ProcessMessageAsync(MqttMsgHandlerParameters messageInfo)
        {
            if (!await base.ProcessMessageAsync(messageInfo))
            {
                return false;
            }

            // The base has already returned false for a null request, so here the length check on
            // PayloadBin is what turns away an empty encrypted body.
            if (messageInfo.Request == null || messageInfo.Request.PayloadBin.Length == 0)
            {
                log.LogMessage(Message.lmError, "Missing payload", "", "ProcessMessageAsync", null, 10);
                return false;
            }

            log.LogMessage(Message.lmOut, "IN", "", "ProcessMessageAsync", null, 10);
            byte[] data;
            try
            {
                // The per-message AES key arrives encrypted for the server RSA key. Any failure in
                // this block, including malformed Base64, is logged as a decrypt failure and
                // returns false.
                var aesMessageKey = CodeksConfigManager.ServerRsaKey.Decrypt(messageInfo.Request.Key);

                var payloadBytes = Crypto.JDecryptAES(messageInfo.Request.PayloadBin, aesMessageKey);

                // Replaces Payload on the shared request with the decrypted text. That text is
                // itself Base64 and is decoded next into the bytes of the binary login record.
                messageInfo.Request.Payload = Encoding.UTF8.GetString(payloadBytes);

                data = Convert.FromBase64String(messageInfo.Request.Payload);

                
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.lmError, "Decrypt failed", "", "ProcessMessageAsync", ex, 10);
                return false;
            }

            var loginInfo = new BinaryLoginInfo(data);          

            var user = UsersRepository.FindByMqttId(loginInfo.Id);
            if (user == null)
            {
                log.LogMessage(Message.lmError, "User with mqtt client Id " + loginInfo.Id + " not found", "", "ProcessMessageAsync", null, 10);
                return false;
            }

            // The user must both exist and be allowed to log in; the card is then looked up by the
            // same MQTT id from the login record.
            if (!user.IsLoginAllowed)
            {
                log.LogMessage(Message.lmError, "User with mqtt client Id " + loginInfo.Id + " is not allowed to log in", "", "ProcessMessageAsync", null, 10);
                return false;
            }
                        
            var userCard = UserCardsRepository.FindByMqttId(loginInfo.Id);
            if (userCard == null)
            {
                log.LogMessage(Message.lmError, "User card with mqtt client Id " + loginInfo.Id + " not found", "", "ProcessMessageAsync", null, 10);
                return false;
            }

            if (string.IsNullOrEmpty(userCard.PublicKey) || string.IsNullOrEmpty(userCard.CardDescription))
            {
                log.LogMessage(Message.lmError, "Data validation failed, missing signature", "", "ProcessMessageAsync", null, 10);
                return false;
            }

            var usersRsa = new RSAHelper();
            usersRsa.ImportPublicKeyFromPem(userCard.PublicKey, userCard.CardDescription);

            if (messageInfo.Request.SenderSignature == null)
            {
                log.LogMessage(Message.lmError, "Data validation failed, missing signature", "", "ProcessMessageAsync", null, 10);
                return false;
            }
            else
            {
                // The signature is checked against the still-encrypted PayloadBin, not the
                // decrypted text, so the sender must sign the bytes as sent.
                if (!usersRsa.VerifySignature(messageInfo.Request.SenderSignature, messageInfo.Request.PayloadBin))
                {
                    log.LogMessage(Message.lmError, "Data validation failed, wrong signature", "", "ProcessMessageAsync", null, 10);
                    return false;
                }
            }

            var loginResponse = SessionManager.MqttLogin(user, userCard, usersRsa);

            var loginResponseSerialized = JsonSerializer.Serialize(loginResponse);

            // The post-increment puts the current MessageSequence into the reply and then raises
            // the request's counter by one. For example, a request at sequence 4 gets a reply at 4
            // and afterward holds 5.
            CloudRequest cloudMessage = new(CloudMessageTypes.smMqttLoginSuccess, messageInfo.Request.MessageThreadId, messageInfo.Request.MessageSequence++, loginResponseSerialized, new byte[10], false);
            await MqttListener.Instance.PublishAsync(messageInfo.Request.ResponseTopic, cloudMessage, usersRsa);

            log.LogMessage(Message.lmInfo, "Successfull MQTT login", "", "ProcessMessageAsync", null, 10);

            return true;
        }
    }
}
