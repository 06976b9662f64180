namespace Fentevo.Domain.Cloud.SettingsListeners
{
    /// <summary>
    /// Keys of the Settings rows that hold the cloud (MQTT) registration; CloudRegistrationManager
    /// writes them when a registration is confirmed.
    /// </summary>
    public static class CloudSettingsConstants
    {
        public const string MqttClientId = "MqttClientId";
    }
}
