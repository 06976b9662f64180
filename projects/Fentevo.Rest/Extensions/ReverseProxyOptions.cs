/*
 * Reverse-proxy settings; both flags default to false and both lists start empty.
 */
namespace Fentevo.Rest.Extensions;

public class ReverseProxyOptions
{
    public bool Enabled { get; set; } = false;
    public bool TrustAllProxies { get; set; } = false;
    public List<string> KnownProxies { get; set; } = new();
    public List<string> KnownNetworks { get; set; } = new();
}
