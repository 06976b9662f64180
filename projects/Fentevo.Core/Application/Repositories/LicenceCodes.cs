using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Repositories
{
    // Names under which the repositories and reports pass licence numbers to
    // CodeksConfigManager.haveLicense(application, addon). The numbers are those of the licence
    // tables (FentevoApplicationNumber, FentevoAddonsNumber, FentevoAppsNumber); the check itself
    // stays in CodeksConfigManager.

    /// <summary>Applications whose licence unlocks interval types and modifiers.</summary>
    public static class LicCode
    {
        /// <summary>T&A: all work-saving interval types (the edition the older interval list gives standby and automatic intervals).</summary>
        public const int INTERVAL_WORK_SAVING = FentevoApplicationNumber.CodeksTA;
        /// <summary>T&A kit: the work-saving interval types without standby and automatic intervals.</summary>
        public const int INTERVAL_WORK_SAVING_ADVANCED = FentevoApplicationNumber.CodeksTAKit;
        public const int ADVANCED_WORKFLOW = FentevoApplicationNumber.CodeksAddons;
        public const int SMARTHOUSE = FentevoApplicationNumber.CodeksSmartHub;
    }

    /// <summary>Addon numbers within an application's licence (0: the application's licence itself).</summary>
    public static class LicSubCode
    {
        public const int BASIC = 0;
        public const int NO_NOTATION = 0;
        public const int OVERTIME_ANNOUNCE = FentevoAddonsNumber.CodeksAddonOvertimeAnnounces;
        /// <summary>Not in the addon table (FentevoAddonsNumber ends with CodeksAddonAnalitics); the next number after it.</summary>
        public const int TIMETABLE_SELECTION = FentevoAddonsNumber.lastAddonsNum + 1;
    }

    /// <summary>Applications by what they license.</summary>
    public enum CodeksLicensingIndex
    {
        /// <summary>Work obligations and their history (the REST layer checks them with the T&A licence).</summary>
        TaWorkObligations = FentevoApplicationNumber.CodeksTA,
    }

    /// <summary>Applications whose licence the presence report checks.</summary>
    public enum LicenseTypesEnum
    {
        EntranceControl = FentevoApplicationNumber.CodeksAC,
        TAMonitor = FentevoApplicationNumber.CodeksTA,
        TAKit = FentevoApplicationNumber.CodeksTAKit,
    }

    /// <summary>Licences that hold modules: the addons (drive routes, ...) and the apps (the screen keypad editor, ...).</summary>
    public static class LicenseType
    {
        public const int Module = FentevoApplicationNumber.CodeksAddons;
        public const int eVemLocal = FentevoApplicationNumber.CodeksApps;
    }

    /// <summary>App modules: keypads on access groups need the screen keypad editor.</summary>
    public static class Module
    {
        public const int ACCESS_CONTROL = FentevoAppsNumber.ScreenKeypadEditor;
    }
}
