using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    /// <summary>
    /// The licence of the T&amp;A presence monitor: an app (ExtensionTypes) with its app number (Licences).
    /// </summary>
    public static class CodeksExtensionsHwd
    {
        public enum ExtensionTypes
        {
            TAPresentMonitor = FentevoApplicationNumber.CodeksApps,
        }
    }

    public enum Licences
    {
        Version = FentevoAppsNumber.TAPresentMonitor,
    }
}
