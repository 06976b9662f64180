// Plain stand-in for Google.Apis.Gmail.v1 (not served; a sign-in/mail service that is not rebuilt).
// The code imports the namespace and calls nothing from it.
namespace Google.Apis.Gmail.v1
{
    internal static class Namespace { }
}
