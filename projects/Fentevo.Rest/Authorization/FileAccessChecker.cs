/*
 * Decides for each request whether a static web file may be served, using a fixed table of path
 * rules. Each rule ties a directory or a single file to an application and addon number for the
 * license check, a session type and, optionally, one right. Initialize must fill the lookup map
 * before Check can find anything. It drops rules that fail the license check, scans the folder of
 * each remaining rule group under the web root, and maps every file found to the rules whose paths
 * prefix it. Check looks up the request path, reads the session from HttpContext.Items and grants
 * on the first rule that fits; otherwise it redirects to a login page or writes a 404, and returns
 * false in both cases.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using System.Collections.Concurrent;
using System.Text;

namespace Fentevo.Rest.Authorization
{
    /// <summary>
    /// Class for checking the users access to files (api needed)
    /// </summary>
    public class FileAccessChecker
    {
        /// <summary>
        /// One access rule. Path is either a directory ending in '/', which covers only the files
        /// directly inside it, or a single file. The rule also holds the numbers handed to the
        /// license check, the session type it admits and an optional right that session must hold.
        /// </summary>
        private readonly record struct FileAccessPath
        {
            /// <summary>
            /// Starts with '/' and is matched as a plain string prefix of a file's
            /// web-root-relative path, so its case and separators must match the form Initialize
            /// builds.
            /// </summary>
            public string Path { get; init; }
            /// <summary>
            /// Together with AddonNumber, passed to CodeksConfigManager.haveLicense in Initialize;
            /// a rule that fails this check is dropped before any file is mapped.
            /// </summary>
            public int ApplicationNumber { get; init; }
            public int AddonNumber { get; init; }
            /// <summary>
            /// Any grants every caller, with or without a session; Admin and User require a valid
            /// session of exactly that type.
            /// </summary>
            public SessionTypes SessionType { get; init; }
            /// <summary>
            /// Null means the session type alone is enough. Otherwise it is an
            /// AdminRight.MenuActions value for Admin rules or an AdminRight.ObjectTypeEnum value
            /// for User rules, and Check casts it back to that type.
            /// </summary>
            public Enum? AccessRight { get; init; }

            /// <summary>
            /// Validates the right against the session type so that the casts in Check cannot fail.
            /// The rules are built in a static field initializer, so a mismatched entry throws when
            /// the class is first used, surfacing as a TypeInitializationException, and not at
            /// request time.
            /// </summary>
            public FileAccessPath(string path, int applicationNumber, int addonNumber, SessionTypes sessionType, Enum? accessRight = null)
            {
                // Rejected combinations are an Any rule with any right, or a right of the other
                // enum type, e.g. SessionTypes.User paired with AdminRight.MenuActions.Users.
                if (!CheckAdminRight(sessionType, accessRight))
                    throw new ArgumentOutOfRangeException(nameof(accessRight), accessRight?.GetType(), "Access right type not valid for selected session type!");

                Path = path;
                ApplicationNumber = applicationNumber;
                AddonNumber = addonNumber;
                SessionType = sessionType;
                AccessRight = accessRight;
            }

            /// <summary>
            /// Checks if used AdminRight enum type matches selected SessionType
            /// </summary>
            /// <param name="sessionType">Type of session</param>
            /// <param name="adminRight">Enum type to check (null is acceptable)</param>
            /// <returns>True if enum type matches session type</returns>
            private static bool CheckAdminRight(SessionTypes sessionType, Enum? adminRight)
            {
                // A rule without a right is valid for every session type, Any included.
                if (adminRight == null)
                    return true;

                // Any falls into the default arm, so an Any rule can only be built with a null
                // right.
                return sessionType switch
                {
                    SessionTypes.Admin => adminRight is AdminRight.MenuActions,
                    SessionTypes.User => adminRight is AdminRight.ObjectTypeEnum,
                    _ => false,
                };
            }
        }

        /// <summary>
        /// Order matters here: Initialize keeps it within each directory group, and Check walks the
        /// matched rules in this order, so on denial the first rule of another session type picks
        /// the login page. Several rules for one path are alternatives, and one is enough to grant.
        /// A directory rule reaches no subfolders, which is why every folder under /resources/ has
        /// its own entry. A file rule adds to its directory's rule:
        /// /modules/groups/takit_groups_add_revision.html opens to an admin holding any one of
        /// UserGroups, CompanyWorkCalendars or Users.
        /// </summary>
        private static readonly List<FileAccessPath> FileAccessPaths =
        [
            new (path: "/",                                 applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/ac/",                              applicationNumber: 4,   addonNumber: 0,    sessionType: SessionTypes.Admin),
            new (path: "/ac/adminuserslogin.html",          applicationNumber: 4,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/addons/",                          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/addons/announces/",                applicationNumber: 7,   addonNumber: 2,    sessionType: SessionTypes.User),
            new (path: "/addons/driveroutes/",              applicationNumber: 7,   addonNumber: 14,   sessionType: SessionTypes.User),
            new (path: "/addons/evem/",                     applicationNumber: 7,   addonNumber: 13,   sessionType: SessionTypes.Admin),
            new (path: "/addons/evem/",                     applicationNumber: 7,   addonNumber: 13,   sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/",                applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.MyFentevoOperationsFrontDesk),
            new (path: "/addons/frontdesk/adminuserslogin.html", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.Any),
            new (path: "/addons/frontdesk/frontdesk_add_edit_guest_data.html", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_add_edit_guest_data.js", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_add_users_list.html", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_add_users_list.js", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_edit_process_announcement.html", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_edit_process_announcement.js", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_guest_announcement.html", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_guest_announcement.js", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_lunch_daily_menu_select.html", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/frontdesk/frontdesk_lunch_daily_menu_select.js", applicationNumber: 7,   addonNumber: 4,    sessionType: SessionTypes.User),
            new (path: "/addons/layouts/",                  applicationNumber: 7,   addonNumber: 5,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReportsPastEvents),
            new (path: "/addons/overtimeannounces/",        applicationNumber: 7,   addonNumber: 16,   sessionType: SessionTypes.User),
            new (path: "/addons/overview/",                 applicationNumber: 7,   addonNumber: 16,   sessionType: SessionTypes.User),
            new (path: "/addons/overview/",                 applicationNumber: 7,   addonNumber: 2,    sessionType: SessionTypes.User),
            new (path: "/addons/overview/",                 applicationNumber: 7,   addonNumber: 3,    sessionType: SessionTypes.User),
            new (path: "/addons/permits/",                  applicationNumber: 7,   addonNumber: 3,    sessionType: SessionTypes.User),
            new (path: "/addons/presenceannounces/",        applicationNumber: 7,   addonNumber: 2,    sessionType: SessionTypes.User),
            new (path: "/addons/reservations/",             applicationNumber: 7,   addonNumber: 10,   sessionType: SessionTypes.User,    accessRight: AdminRight.ObjectTypeEnum.Reservations),
            new (path: "/addons/tacorrections/",            applicationNumber: 7,   addonNumber: 3,    sessionType: SessionTypes.User),
            new (path: "/apps/",                            applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/apps/epursesetcard/",              applicationNumber: 8,   addonNumber: 3,    sessionType: SessionTypes.Admin),
            new (path: "/apps/crm/",                        applicationNumber: 8,   addonNumber: 7,    sessionType: SessionTypes.User),
            new (path: "/apps/geoip/",                      applicationNumber: 8,   addonNumber: 1,    sessionType: SessionTypes.Admin),
            new (path: "/apps/geoip/",                      applicationNumber: 8,   addonNumber: 1,    sessionType: SessionTypes.User),
            new (path: "/apps/hotel/",                      applicationNumber: 8,   addonNumber: 6,    sessionType: SessionTypes.Admin),
            new (path: "/apps/hotel/adminhotellogin.html",  applicationNumber: 8,   addonNumber: 6,    sessionType: SessionTypes.Any),
            new (path: "/apps/hotelkit/",                   applicationNumber: 11,  addonNumber: 0,    sessionType: SessionTypes.Admin),
            new (path: "/apps/hotelkit/hotelkitlogin.html", applicationNumber: 11,  addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/apps/lunch/",                      applicationNumber: 8,   addonNumber: 5,    sessionType: SessionTypes.User),
            new (path: "/apps/scrkpdeditor/",               applicationNumber: 8,   addonNumber: 2,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ScreenKeypadEditor),
            new (path: "/apps/tapresencemonitor/",          applicationNumber: 8,   addonNumber: 4,    sessionType: SessionTypes.Admin),
            new (path: "/apps/tapresencemonitor/",          applicationNumber: 8,   addonNumber: 4,    sessionType: SessionTypes.User,    accessRight: AdminRight.ObjectTypeEnum.TapPresenceMonitor),
            new (path: "/apps/worktimeplanner/",            applicationNumber: 8,   addonNumber: 11,   sessionType: SessionTypes.Admin),
            new (path: "/apps/worktimeplanner/",            applicationNumber: 8,   addonNumber: 11,   sessionType: SessionTypes.User),
            new (path: "/modules/",                         applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/modules/admindashboard/",          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.AdminDashboard),
            new (path: "/modules/administrators/",          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Administrators),
            new (path: "/modules/travelexpensetypes/",      applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/modules/calendars/",               applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.CompanyWorkCalendars),
            new (path: "/modules/calendars/",               applicationNumber: 6,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.CompanyWorkCalendars),
            new (path: "/modules/companies/",               applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/modules/counters/",                applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Counters),
            new (path: "/modules/customreport/",            applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserReports),
            new (path: "/modules/customreport/",            applicationNumber: 6,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserReports),
            new (path: "/modules/dailyallowances/",         applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/modules/departments/",             applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Departments),
            new (path: "/modules/departments/takit_company_organization_add.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/departments/takit_company_organization_add.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/devicestatuses/",          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.DeviceStatuses),
            new (path: "/modules/events/",                  applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Events),
            new (path: "/modules/frequentdestinations/",    applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/modules/functions_groups/",        applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.FunctionGroups),
            new (path: "/modules/groups/",                  applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserGroups),
            new (path: "/modules/groups/takit_groups_add.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_add.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_add_revision.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.CompanyWorkCalendars),
            new (path: "/modules/groups/takit_groups_add_revision.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_add_revision.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,    accessRight: AdminRight.MenuActions.CompanyWorkCalendars),
            new (path: "/modules/groups/takit_groups_add_revision.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_assign_group_to_user.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_assign_group_to_user.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_confirm_multiple_revision.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_confirm_multiple_revision.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_confirm_revision.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.CompanyWorkCalendars),
            new (path: "/modules/groups/takit_groups_confirm_revision.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_confirm_revision.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,   accessRight: AdminRight.MenuActions.CompanyWorkCalendars),
            new (path: "/modules/groups/takit_groups_confirm_revision.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_modify_user_groups.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_modify_user_groups.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/groups/takit_groups_user_revisions.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserReports),
            new (path: "/modules/groups/takit_groups_user_revisions.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/groups/takit_groups_user_revisions.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,    accessRight: AdminRight.MenuActions.UserReports),
            new (path: "/modules/groups/takit_groups_user_revisions.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/hardware/",                applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.HardwareWorkers),
            new (path: "/modules/holidays/",                applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Holidays),
            new (path: "/modules/macros/",                  applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Macros),
            new (path: "/modules/monitor/",                 applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.PresenceMonitor),
            new (path: "/modules/monitor/",                 applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReportsPastEvents),
            new (path: "/modules/referencelist/",           applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/modules/regions/",                 applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Holidays),
            new (path: "/modules/reports/",                 applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ActivityMeter),
            new (path: "/modules/reports/ackit_reports_past_events.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReportsPastEvents),
            new (path: "/modules/reports/ackit_reports_past_events.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,    accessRight: AdminRight.MenuActions.ReportsPastEvents),
            new (path: "/modules/reports/ackit_reports_past_events.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserReports),
            new (path: "/modules/reports/ackit_reports_past_events.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/saldotransferrequests/",   applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.User,    accessRight: AdminRight.ObjectTypeEnum.SaldoTransferRequests),
            new (path: "/modules/sendtables/",              applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.SendTablesToWorkers),
            new (path: "/modules/sensors/",                 applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Sensors),
            new (path: "/modules/settings/",                applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.CodeksSettings),
            new (path: "/modules/showuserstats/",           applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserReports),
            new (path: "/modules/showuserstats/",           applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/showuserstats/",           applicationNumber: 6,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserReports),
            new (path: "/modules/showuserstats/",           applicationNumber: 6,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/shifts/",                  applicationNumber: 7,   addonNumber: 6,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.CompanyWorkCalendars),
            new (path: "/modules/statistics/",              applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserStatistics),
            new (path: "/modules/statistics/",              applicationNumber: 6,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.UserStatistics),
            new (path: "/modules/timetables/",              applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.WorkersWorkSchedule),
            new (path: "/modules/transporttypes/",          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/modules/travelorders/",            applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/modules/travelpurposes/",          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/modules/userlist/",                applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/users/",                   applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.Users),
            new (path: "/modules/users/takit_users_change_password.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin),
            new (path: "/modules/users/takit_users_change_password.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/users/takit_users_change_password.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin),
            new (path: "/modules/users/takit_users_change_password.js", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/users/takit_users_filtering.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin),
            new (path: "/modules/users/takit_users_filtering.html", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.User),
            new (path: "/modules/vehicles/",                applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/modules/workplaces/",              applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.ReferenceLists),
            new (path: "/resources/",                       applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/css/",                   applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/css/images/",            applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/html/",                  applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/images/",                applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/images/hotel/",          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/images/menu/",           applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/images/msdropdown/",     applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/images/msdropdown/icons/", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/images/msdropdown/skin1/", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/images/msdropdown/skin2/", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/js/",                    applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/js/fancytree-skin-custom/", applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/resources/js/i18n/",               applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/Sounds/",                          applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.DeviceStatuses),
            new (path: "/Sounds/",                            applicationNumber: 0,   addonNumber: 0,    sessionType: SessionTypes.Admin,     accessRight: AdminRight.MenuActions.PresenceMonitor),
            new (path: "/ta/",                              applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.Admin),
            new (path: "/ta/adminuserslogin.html",          applicationNumber: 5,   addonNumber: 0,    sessionType: SessionTypes.Any),
            new (path: "/takit/",                           applicationNumber: 6,   addonNumber: 0,    sessionType: SessionTypes.Admin),
            new (path: "/takit/adminuserslogin.html",       applicationNumber: 6,   addonNumber: 0,    sessionType: SessionTypes.Any),
        ];

        /// <summary>
        /// Maps each served file's web-root-relative path, with forward slashes, to the rules
        /// covering it. Lookups use the dictionary's default ordinal, case-sensitive comparison
        /// against Request.Path. The map stays empty until Initialize runs, and until then Check
        /// answers 404 to every path except "/".
        /// </summary>
        private static ConcurrentDictionary<string, List<FileAccessPath>> FileAccesses = [];

        /// <summary>
        /// Initializes all static file access rights in API (call it after fentevo files checkup)
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static void Initialize()
        {
            // Clearing first lets a repeated call rebuild the map without TryAdd failing on paths
            // left from the previous run.
            FileAccesses.Clear();
            // Rules are filtered by license and then grouped by directory, meaning the path up to
            // and including its last '/'. So "/addons/frontdesk/frontdesk_guest_announcement.js"
            // and "/addons/frontdesk/" share the key "/addons/frontdesk/", and "/" is its own key.
            // Files are matched only against rules of their own group, so "/apps/hotel/" never
            // reaches files in "/apps/hotelkit/".
            foreach (var faGroup in FileAccessPaths
                .Where(fap => CodeksConfigManager.haveLicense(fap.ApplicationNumber, fap.AddonNumber))
                .GroupBy(fap => fap.Path[..(fap.Path.LastIndexOf('/') + 1)]))
            {
                // Drops the leading '/' so the key can be joined to the web root as a relative
                // part; the root key "/" becomes empty.
                string directoryPath = faGroup.Key[1..];

                // An empty relative part means the web root itself is scanned, which serves the
                // "/" rule.
                string fullDirectoryPath = CodeksConfigManager.WebRootDirectory;
                if (!string.IsNullOrEmpty(directoryPath))
                    fullDirectoryPath = JDirectory.SafePathCombine(CodeksConfigManager.WebRootDirectory, directoryPath);

                // The candidates are the combined path itself if it is a file, plus every file
                // directly inside it if it is a directory. A missing folder yields no candidates,
                // so its rules map nothing.
                List<string> filePaths = [];
                if (File.Exists(fullDirectoryPath))
                    filePaths.Add(fullDirectoryPath);

                // EnumerateFiles without a search option lists only the top directory, so files in
                // subfolders are not picked up here.
                if (Directory.Exists(fullDirectoryPath))
                    filePaths.AddRange(Directory.EnumerateFiles(fullDirectoryPath));
                
                // Keeps only paths that begin with the web root string, so slicing off its length
                // below leaves the relative part.
                foreach (var filePath in filePaths.Where(fp => fp.StartsWith(CodeksConfigManager.WebRootDirectory)))
                {
                    // Turns the absolute file path into request-path form. With web root "C:\web"
                    // and file "C:\web\ta\index.html", the slice is "\ta\index.html" and the
                    // result is "/ta/index.html". A leading '/' appears only when the web root
                    // string has no trailing separator.
                    string path = filePath[CodeksConfigManager.WebRootDirectory.Length..].Replace('\\', '/');
                    
                    // Picks every rule of the group whose path prefixes the file: a directory rule
                    // matches all files in it, and a file rule matches its own file. For
                    // "/ta/adminuserslogin.html", both the "/ta/" Admin rule and the Any rule are
                    // kept when licensed.
                    var faPaths = faGroup.Where(fa => path.StartsWith(fa.Path)).ToList();
                    // A file with no matching rule is left out, so requests for it get a 404. A
                    // path that is already present throws, leaving the map holding only the
                    // entries added before it.
                    if (faPaths.Count > 0 && !FileAccesses.TryAdd(path, faPaths))
                        throw new ArgumentOutOfRangeException(nameof(path), path, "Duplicated access right!");
                }
            }
        }

        /// <summary>
        /// Checks file accesses with given context (path)
        /// </summary>
        /// <param name="context">Context from http managed by ASP.Net Core</param>
        /// <returns>True if access is granted (otherwise calls error responses)</returns>
        public static async Task<bool> Check(AuthorizationHandlerContext context)
        {
            // Only an HttpContext resource can be checked; anything else is denied without
            // touching a response.
            var httpContext = (context.Resource as HttpContext);
            if (httpContext == null)
                return false;

            // The site root has no map entry of its own; it is answered by a redirect and reported
            // as not granted.
            if (httpContext.Request.Path == "/")
            {
                return await RedirectToDefaultPage(httpContext);
            }
            // Request.Path converts implicitly to its string form for the lookup, so the path must
            // equal a key exactly. An unknown or unmapped file gets a plain 404 before any session
            // is read.
            if (!FileAccesses.TryGetValue(httpContext.Request.Path, out var fileAccesses))
            {
                return await SetHttpResponse(httpContext, StatusCodes.Status404NotFound);
            }

            // A missing or invalid session counts as SessionTypes.Any, which only Any rules
            // accept.
            var session = GetSession(httpContext);
            var sessionType = session?.SessionType ?? SessionTypes.Any;

            // The first rule that grants wins; a rule that does not grant leaves the switch
            // through break and the loop moves on to the next one.
            foreach (var fa in fileAccesses)
            {
                switch (fa.SessionType)
                {
                    // Any rules grant every caller regardless of session, so a path carrying one
                    // never reaches the denial steps below.
                    case SessionTypes.Any:
                        return true;

                    case SessionTypes.Admin:
                        // The session type must match exactly: a User session never satisfies an
                        // Admin rule, and the reverse holds as well.
                        if (session == null || sessionType != SessionTypes.Admin)
                            break;

                        // A plain Admin rule admits any valid admin session, e.g. the files
                        // directly in /ac/ or /ta/.
                        if (fa.AccessRight == null)
                            return true;

                        // The cast holds because the FileAccessPath constructor accepts only
                        // MenuActions rights on Admin rules.
                        if (session.ACL.HasAnyRight((AdminRight.MenuActions)fa.AccessRight!))
                            return true;

                        break;

                    case SessionTypes.User:
                        if (session == null || sessionType != SessionTypes.User)
                            break;

                        // A User rule with no right admits every valid User session.
                        if (fa.AccessRight == null)
                            return true;

                        // Works like the Admin case but checks the user ACL, and the constructor
                        // guarantees an ObjectTypeEnum right here.
                        if (session.userACL.HasAnyRight((AdminRight.ObjectTypeEnum)fa.AccessRight!))
                            return true;

                        break;
                }
            }

            // The caller can force a login page with is_admin=1 or is_user=1 in the query;
            // is_admin is tested first when both are present.
            if (httpContext.Request.Query["is_admin"] == "1")
                return await RedirectToAdminLogin(httpContext);

            if (httpContext.Request.Query["is_user"] == "1")
                return await RedirectToUserLogin(httpContext);

            // Leaves out rules of the caller's own session type, so an admin who only lacks the
            // right gets a 404 and not a login page. Any rules cannot appear here, because they
            // would already have granted access above.
            var deniedFileAccesses = fileAccesses
                .Where(fa => fa.SessionType != sessionType);

            // Only the first remaining rule counts. Take a file under "/apps/tapresencemonitor/":
            // its Admin rule comes before its User rule. An anonymous caller goes to the admin
            // login, and so does a User session lacking TapPresenceMonitor, since only the Admin
            // rule is left for it. An admin session was already granted by the plain Admin rule.
            foreach (var fa in deniedFileAccesses)
            {
                switch (fa.SessionType)
                {
                    case SessionTypes.Admin:
                        return await RedirectToAdminLogin(httpContext);

                    case SessionTypes.User:
                        return await RedirectToUserLogin(httpContext);
                }
            }

            // Reached when every rule has the caller's own session type and none granted, e.g. an
            // admin without MenuActions.Users opening a file under "/modules/userlist/".
            return await SetHttpResponse(httpContext, StatusCodes.Status404NotFound);
        }

        /// <summary>
        /// Returns the session stored under "FentevoSession" in HttpContext.Items only if it is a
        /// Session and IsValid is true. A missing entry, another type or an invalid session all
        /// yield null, which Check treats as an anonymous caller.
        /// </summary>
        public static Session? GetSession(HttpContext httpContext)
        {
            if (!httpContext.Items.TryGetValue("FentevoSession", out var sessionObj))
                return null;

            if (sessionObj is not Session)
                return null;

            var session = (Session)sessionObj;
            if (!session.IsValid)
                return null;

            return session;
        }

        private static async Task<bool> RedirectToDefaultPage(HttpContext httpContext)
        {
            // A relative location, which the client resolves against the request URL, so a request
            // for "/" ends up at "/CodeksClient.html".
            httpContext.Response.Redirect("CodeksClient.html");

            // Redirect sets status 302, so the result is false and the redirect stays in place;
            // the 404 branch only runs if the status ended up as something else.
            return httpContext.Response.StatusCode == StatusCodes.Status302Found ? false : await SetHttpResponse(httpContext, StatusCodes.Status404NotFound);
        }

        public static async Task<bool> RedirectToAdminLogin(HttpContext httpContext)
        {
            // Each licensed check calls Redirect again and replaces the Location, so the last
            // match in the order 4, 5, 6, 11 wins; with 5 and 6 licensed, the caller goes to
            // /takit/adminuserslogin.html. The requested path and its query string, which carries
            // its own '?', are appended after r=.
            if (CodeksConfigManager.haveLicense(4, 0))
                httpContext.Response.Redirect("/ac/adminuserslogin.html?r=" + httpContext.Request.Path + httpContext.Request.QueryString.ToString());
            if (CodeksConfigManager.haveLicense(5, 0))
                httpContext.Response.Redirect("/ta/adminuserslogin.html?r=" + httpContext.Request.Path + httpContext.Request.QueryString.ToString());
            if (CodeksConfigManager.haveLicense(6, 0))
                httpContext.Response.Redirect("/takit/adminuserslogin.html?r=" + httpContext.Request.Path + httpContext.Request.QueryString.ToString());
            if (CodeksConfigManager.haveLicense(11, 0))
                httpContext.Response.Redirect("/apps/hotelkit/hotelkitlogin.html?r=" + httpContext.Request.Path + httpContext.Request.QueryString.ToString());

            // With none of the four licensed, Redirect is never called and the status is not 302,
            // so a 404 is written instead.
            return httpContext.Response.StatusCode == StatusCodes.Status302Found ? false : await SetHttpResponse(httpContext, StatusCodes.Status404NotFound);
        }

        private static async Task<bool> RedirectToUserLogin(HttpContext httpContext)
        {
            // Always targets the user login page under /addons/, with the same r= return path as
            // the admin login.
            httpContext.Response.Redirect("/addons/userslogin.html?r=" + httpContext.Request.Path + httpContext.Request.QueryString.ToString());

            return httpContext.Response.StatusCode == StatusCodes.Status302Found ? false : await SetHttpResponse(httpContext, StatusCodes.Status404NotFound);
        }

        private static async Task<bool> SetHttpResponse(HttpContext httpContext, int statusCode, string body = "")
        {
            // Clear resets the status and headers, dropping any Location set earlier, and throws
            // if the response has already started.
            httpContext.Response.Clear();
            httpContext.Response.StatusCode = statusCode;
            httpContext.Response.ContentType = "text/plain";
            // Writes the body as UTF-8 plain text; with the default empty body, only the status
            // and content type are sent.
            await httpContext.Response.WriteAsync(body, Encoding.UTF8);

            // Always returns false, so callers can return this result directly as their denial.
            return false;
        }
    }
}
