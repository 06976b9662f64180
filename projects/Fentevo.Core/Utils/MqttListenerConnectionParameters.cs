namespace Fentevo.Utils
{
    /// <summary>
    /// Where and as whom MqttListener connects to the MQTT broker, and the timing of its
    /// connection (milliseconds, except the will delay in seconds).
    /// </summary>
    public class MqttListenerConnectionParameters
    {
        public string BrokerAddress { get; set; } = string.Empty;
        public int BrokerPort { get; set; }
        public string PartnerId { get; set; } = string.Empty;
        public string TennantId { get; set; } = string.Empty;
        public string MqttSystemId { get; set; } = string.Empty;
        public string MqttClientId { get; set; } = string.Empty;
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        /// <summary>
        /// True for the Codeks server itself (as opposed to an app connecting to it).
        /// </summary>
        public bool IsCodeksHost { get; set; }
        public int ManagedClientOptionsAutoReconnectDelay { get; set; } = 2500;
        public int ManagedClientOptionsConnectionCheckInterval { get; set; } = 1000;
        public int MqttClientOptionsKeepAlivePeriod { get; set; } = 1000;
        public int MqttClientOptionsTimeout { get; set; } = 500;
        public uint MqttClientOptionsWillDelayInterval { get; set; }
    }
}
