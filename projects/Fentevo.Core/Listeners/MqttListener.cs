using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Utils;
using SessionStatus = Fentevo.Application.Managers.SessionStatus;
#if NET
using MQTTnet;
#endif

namespace Fentevo.Listeners
{
    /// <summary>
    /// The server's connection to the MQTT broker (the SmartHub cloud). Topics are given relative
    /// ("/sh/u/scmd") and live below "fentevo.si/&lt;partner&gt;/&lt;tenant&gt;" on the broker. Each
    /// message on a subscribed topic is read as a CloudRequest, its session token checked, and
    /// handed to the topic's handler; replies are published encrypted to the user's key.
    /// </summary>
    public class MqttListener
    {
        private static readonly Lazy<MqttListener> instance = new Lazy<MqttListener>(() => new MqttListener());
        public static MqttListener Instance => instance.Value;

        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(MqttListener), "");
        private readonly ConcurrentDictionary<string, IMqttMessageHandler> handlers = new ConcurrentDictionary<string, IMqttMessageHandler>();
#if NET
        private IMqttClient client;
        private MqttClientOptions clientOptions;
#endif
        private MqttListenerConnectionParameters parameters;
        private CancellationTokenSource connectionCheck;

        /// <summary>
        /// Checks the session token of an incoming request; the session manager's JWT check.
        /// </summary>
        public SessionValidationHandlerDelegate SessionValidationHandler { get; set; } = SessionManager.ValidateJwtTokenSession;

        public bool IsMQTTClientConnected()
        {
#if NET
            return client != null && client.IsConnected;
#else
            // MQTTnet 5 has no .NET Framework build: the Mono server (TorlaTia) has no broker connection
            return false;
#endif
        }

        /// <summary>
        /// The broker topic of a relative topic.
        /// </summary>
        public string GetBrokerTopic(string topic)
        {
            return Constants.mqttTopicRoot + "/" + parameters?.PartnerId + "/" + parameters?.TennantId + topic;
        }

#if NET
        /// <summary>
        /// Connects (TLS on the MQTTS port 8883) and keeps the connection: every check interval a
        /// lost connection is made again, with its subscriptions.
        /// </summary>
        public async Task ConnectToBrokerAsync(MqttListenerConnectionParameters connectionParameters)
        {
            parameters = connectionParameters;
            MqttClientFactory factory = new MqttClientFactory();
            client = factory.CreateMqttClient();
            client.ApplicationMessageReceivedAsync += OnMessageReceivedAsync;

            MqttClientOptionsBuilder builder = factory.CreateClientOptionsBuilder()
                .WithTcpServer(parameters.BrokerAddress, parameters.BrokerPort)
                .WithClientId(parameters.MqttClientId)
                .WithKeepAlivePeriod(TimeSpan.FromMilliseconds(Math.Max(parameters.MqttClientOptionsKeepAlivePeriod, 1000)))
                .WithTimeout(TimeSpan.FromMilliseconds(parameters.MqttClientOptionsTimeout))
                .WithWillDelayInterval(parameters.MqttClientOptionsWillDelayInterval)
                .WithCleanSession(true);
            if (!string.IsNullOrEmpty(parameters.Username))
                builder = builder.WithCredentials(parameters.Username, parameters.Password);
            if (parameters.BrokerPort == Constants.mqttBrokerPort)
                builder = builder.WithTlsOptions(o => o.UseTls());
            clientOptions = builder.Build();

            await ConnectAsync();

            connectionCheck?.Cancel();
            connectionCheck = new CancellationTokenSource();
            _ = KeepConnectedAsync(connectionCheck.Token);
        }

        public async Task DisconnectAsync()
        {
            connectionCheck?.Cancel();
            if (client != null && client.IsConnected)
                await client.DisconnectAsync(new MqttClientDisconnectOptionsBuilder().Build());
        }

        private async Task ConnectAsync()
        {
            try
            {
                await client.ConnectAsync(clientOptions, CancellationToken.None);
                log.LogMessage(Message.Info, "Connected to MQTT broker " + parameters.BrokerAddress + ":" + parameters.BrokerPort, "", "ConnectAsync");
                foreach (string topic in handlers.Keys)
                    await SubscribeOnBrokerAsync(topic);
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, "Unable to connect to MQTT broker " + parameters.BrokerAddress + ":" + parameters.BrokerPort, "", "ConnectAsync", ex);
            }
        }

        private async Task KeepConnectedAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(parameters.ManagedClientOptionsConnectionCheckInterval, cancellationToken);
                    if (!client.IsConnected)
                    {
                        await Task.Delay(parameters.ManagedClientOptionsAutoReconnectDelay, cancellationToken);
                        await ConnectAsync();
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Hands the messages of a relative topic to the handler.
        /// </summary>
        public async Task SubscribeAsync(string topic, IMqttMessageHandler handler)
        {
            handlers[topic] = handler;
            if (IsMQTTClientConnected())
                await SubscribeOnBrokerAsync(topic);
        }

        private async Task SubscribeOnBrokerAsync(string topic)
        {
            MqttClientSubscribeOptions options = new MqttClientFactory().CreateSubscribeOptionsBuilder()
                .WithTopicFilter(GetBrokerTopic(topic))
                .Build();
            await client.SubscribeAsync(options, CancellationToken.None);
        }

        private async Task OnMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs e)
        {
            string topic = e.ApplicationMessage.Topic;
            string prefix = GetBrokerTopic(string.Empty);
            string relativeTopic = topic.StartsWith(prefix) ? topic.Substring(prefix.Length) : topic;
            if (!handlers.TryGetValue(relativeTopic, out IMqttMessageHandler handler))
                return;

            try
            {
                CloudRequest request = JsonSerializer.Deserialize<CloudRequest>(e.ApplicationMessage.ConvertPayloadToString());
                if (request == null)
                    return;

                MqttMsgHandlerParameters messageParameters = new MqttMsgHandlerParameters()
                {
                    Topic = relativeTopic,
                    Request = request,
                };

                if (!string.IsNullOrEmpty(request.SessionToken))
                {
                    if (SessionValidationHandler == null
                        || SessionValidationHandler(request.SessionToken, out Guid sessionGuid, out string mqttClientId) != SessionStatus.OK)
                    {
                        log.LogMessage(Message.Warning, "Invalid session token on topic " + relativeTopic, "", "OnMessageReceivedAsync");
                        return;
                    }
                    messageParameters.SessionGuid = sessionGuid;
                    messageParameters.MqttClientId = mqttClientId;
                }

                await handler.ProcessMessageAsync(messageParameters);
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, "Processing of message on topic " + relativeTopic + " failed", "", "OnMessageReceivedAsync", ex);
            }
        }

#endif

        /// <summary>
        /// Publishes a request on a relative topic. With the receiver's public key the payload is
        /// AES encrypted, the AES key encrypted to that key and the encrypted payload signed with
        /// the server's key (the way MqttMsgHandlerBase reads incoming requests).
        /// </summary>
        public async Task PublishAsync(string topic, CloudRequest message, RSAHelper usersPublicKey)
        {
            if (!IsMQTTClientConnected())
            {
                log.LogMessage(Message.Warning, "Not connected, message to " + topic + " dropped", "", "PublishAsync");
                return;
            }

            if (usersPublicKey != null && !string.IsNullOrEmpty(usersPublicKey.KeyName))
            {
                byte[] aesKey = RandomNumberGenerator.GetBytes(32);
                message.PayloadBin = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(message.Payload ?? string.Empty), aesKey);
                message.Key = usersPublicKey.Encrypt(aesKey);
                message.SenderSignature = CodeksConfigManager.ServerRsaKey?.SignData(message.PayloadBin);
                message.Payload = null;
            }

#if NET
            MqttApplicationMessage applicationMessage = new MqttApplicationMessageBuilder()
                .WithTopic(GetBrokerTopic(topic))
                .WithPayload(JsonSerializer.Serialize(message))
                .Build();
            await client.PublishAsync(applicationMessage, CancellationToken.None);
#endif
        }
    }
}
