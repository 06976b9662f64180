/*
 * Two MQTT client ids for a user, each defaulting to an empty string.
 */
namespace CloudUsersManagement.DTO;

public class UserIdInfo
{
    public string MqttClientId { get; set; } = string.Empty;
    public string AditionalMqttClientId { get; set; } = string.Empty;
}
