/*
 * Bundles what an MQTT message handler works with: client, topic, request, session and the user's
 * public key. Every reference property starts non-null through its initializer.
 */
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Models.Cloud;

public class MqttMsgHandlerParameters
{
    public string MqttClientId { get; set; } = string.Empty;
    public string Topic {  get; set; } = string.Empty;
    public CloudRequest Request { get; set; } = new CloudRequest();
    public Guid SessionGuid { get; set; } = Guid.Empty;

    public RSAHelper UsersPublicKey { get; set; } = new RSAHelper();
}
