/*
 * Turns a token's decoded JSON payload into session times and keeps the raw token text. The iat
 * and exp claims are read as Unix seconds and converted to UTC issue and expiry times. A missing,
 * non-numeric or non-integer claim makes construction throw, so every instance has both times set.
 */
using System.Text.Json;

namespace Fentevo.Models.Cloud;


/// <summary>
/// Session information.
/// </summary>
public class MqttSessionInfo
{

    public MqttSessionInfo( string tokenJson, string tokenRaw)
    {
        SessionTokenRaw = tokenRaw;
        var tokenDocument = JsonDocument.Parse(tokenJson);
        if (tokenDocument.RootElement.GetProperty("iat").TryGetInt64(out long issuedAtL))
        {
            IssuedAt = DateTimeOffset.FromUnixTimeSeconds(issuedAtL).UtcDateTime;
        }
        else
        {
            throw new ArgumentException("Unable to parse issuedAtL from tokenJson");
        }
        if (tokenDocument.RootElement.GetProperty("exp").TryGetInt64(out long expireL))
        {
            Expire = DateTimeOffset.FromUnixTimeSeconds(expireL).UtcDateTime;
        }
        else
        {
            throw new ArgumentException("Unable to parse expireL from tokenJson");
        }

    }
    public string SessionTokenRaw { get; private set; }

    public DateTime IssuedAt { get; private set; }


    public DateTime Expire { get; private set; }

}
