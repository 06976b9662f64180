/*
 * Holds fixed log message texts as constants, so logging code reports each step with the same
 * wording.
 */
namespace Fentevo.FentevoLib.Logger
{
    /// <summary>
    /// Being const, these values are compiled into calling assemblies, so changing a text requires
    /// rebuilding those callers.
    /// </summary>
    public static class MessageKeywords
    {
        public const string CollectHardwareDataForPlaces = "Zbiram podatke za prehode";
        public const string LookupForControllers =  "Iskanje kontrolerjev";
        public const string LookupForHolidaysOnController = "Iskanje praznikov na kontrolerju";
        public const string LookupForUsersOnController = "Iskanje uporabnikov na kontrolerju";
        public const string LookupForIntervalsOnController = "Iskanje intervalov na kontrolerju";
        public const string FoundControllerForPlace = "Kontroler združen s prehodom";
        public const string LookupForUsersOnReader = "Iskanje uporabnikov na čitalcu";
        public const string LookupForUsersInGroup = "Iskanje uporabnikov v skupini";
        /// <summary>
        /// Unlike the Slovenian entries above, these last two texts are English.
        /// </summary>
        public const string FoundUsers = "Found users";
        public const string FoundIntervals = "Found intervals";
    }
}
