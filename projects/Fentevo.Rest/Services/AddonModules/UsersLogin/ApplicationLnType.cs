using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin;

// Licence numbers the employee login checks (CodeksConfigManager.haveLicense(application, addon)).

/// <summary>
/// Application numbers: the T&amp;A products, the mobile (virtual card) licence, the addons and the apps.
/// </summary>
public enum ApplicationLnType
{
	apltLns = FentevoApplicationNumber.CodeksTA,
	apltLLns = FentevoApplicationNumber.CodeksTAKit,
	apltWebMsrWebLtd = FentevoApplicationNumber.VirtualCard,
	apltLWebMsr = FentevoApplicationNumber.VirtualCard,
	apltLRepVar = FentevoApplicationNumber.CodeksAddons,
	apltLLeaves = FentevoApplicationNumber.CodeksAddons,
	apltLWebAutomation = FentevoApplicationNumber.CodeksApps,
}

/// <summary>
/// Addon of the T&amp;A views (the weekly table view).
/// </summary>
public enum RepVarApplicationLnType
{
	GF = FentevoAddonsNumber.CodeksAddonTAWeeklyTableView,
}

/// <summary>
/// Addon of the leave announces.
/// </summary>
public enum LeavesEditionLnType
{
	apltLLeavesWeb = FentevoAddonsNumber.CodeksAddonTAUserStats,
}

/// <summary>
/// Apps: lunch and travel orders.
/// </summary>
public enum WebAutomationEditionLnType
{
	apltLWebAutomationDMWJ = FentevoAppsNumber.CodeksLunch,
	apltLWebAutomationPWIOJ = FentevoAppsNumber.CodeksTravelWarrants,
}

/// <summary>
/// How worktimes are approved (the taWorktimeApprovalType setting); the spreadsheet view is the default.
/// </summary>
public enum WTApprovalType
{
	Spreadsheet = 0,
}
