// Plain stand-in for Microsoft.Azure.NotificationHubs (not served; a cloud push service that is not
// rebuilt). The code imports the namespaces and calls nothing from them.
namespace Microsoft.Azure.NotificationHubs
{
    internal static class Namespace { }
}

namespace Microsoft.Azure.NotificationHubs.Messaging
{
    internal static class Namespace { }
}
