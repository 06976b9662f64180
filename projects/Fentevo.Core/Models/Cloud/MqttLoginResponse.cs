/*
 * MQTT login result: a nullable session token and a list of roles, which is empty by default.
 */
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Models.Cloud;

public class MqttLoginResponse
{
    public string? SessionToken { get; set; }
    public List<ObjectTypeEnum> UserRoles { get; set; } = new List<ObjectTypeEnum>();

}
