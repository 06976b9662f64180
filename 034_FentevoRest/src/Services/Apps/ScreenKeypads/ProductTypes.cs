using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{
    /// <summary>
    /// The licence of the screen keypad editor: an app (ProductTypes) and its app number (ProductID).
    /// </summary>
    public static class ProductTypes
    {
        public const int CMS = FentevoApplicationNumber.CodeksApps;
    }

    public static class ProductID
    {
        public const int Codecs = FentevoAppsNumber.ScreenKeypadEditor;
    }
}
