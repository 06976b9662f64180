namespace Fentevo.Utils
{
    /// <summary>
    /// How an event entered by hand marks the timetable: as an arrival, a departure or neither.
    /// </summary>
    public enum TimetableEventTypes
    {
        TimetabeEventMarkNone = 0,
        TimetabeEventMarkCome = 1,
        TimetabeEventMarkGo = 2,
    }

    /// <summary>
    /// Tags of the licences that enable a feature.
    /// </summary>
    public static class LicenseTags
    {
        public const string geolocation = "geolocation";
    }
}
