using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
    /// <summary>
    /// Application numbers of the licences the employee login checks (CodeksConfigManager.haveLicense):
    /// the T&amp;A products, the mobile (virtual card) licence, the add-ons and the apps.
    /// </summary>
    internal static class Area
    {
        public const int TA_WORKTIME = FentevoApplicationNumber.CodeksTA;
        public const int TA_ATTENDANCE = FentevoApplicationNumber.CodeksTAKit;
        public const int MOBILITY = FentevoApplicationNumber.VirtualCard;
        public const int TA_MOBILEAPP = FentevoApplicationNumber.VirtualCard;
        public const int TIMEANDATTENDANCE = FentevoApplicationNumber.CodeksAddons;
        public const int TIMETABLES = FentevoApplicationNumber.CodeksApps;
    }

    /// <summary>
    /// Add-ons of the T&amp;A views the login reports settings for: the weekly table view and the leave announces.
    /// </summary>
    internal static class TAModule
    {
        public const int EMB = FentevoAddonsNumber.CodeksAddonTAWeeklyTableView;
        public const int ALPUS = FentevoAddonsNumber.CodeksAddonTAUserStats;
    }

    /// <summary>
    /// How worktimes are approved (the taWorktimeApprovalType setting); cumulative approval is the default.
    /// </summary>
    internal enum WorktimeApprovalTypeEnum
    {
        Kumulativna = 0,
    }
}
