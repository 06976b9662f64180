/*
 * Numbers the applications and add-ons a licence can cover and maps each number to a name, a
 * relative start page path, an installer id and a setup name. Each class fills a public static
 * list in its static constructor, and its Name and StartUrl helpers index that list directly by
 * number, so a number is also its row position. Out-of-range numbers give "Error" from Name and an
 * empty string from StartUrl.
 */
using System.Collections.Generic;

namespace Fentevo.FentevoLib.Utils
{

    /// <summary>
    /// Row of the apps table; empty strings stand where a row has no start page, installer id or
    /// setup name.
    /// </summary>
    public struct FentevoAppsItem
    {
        public int AppNumber;
        public string Name;
        public string StartUrl;
        public string InstallAppId;
        public string BaseSetupName;

        public FentevoAppsItem(int pLicenseId, string pName, string pStartUrl, string pInstallAppId, string pBaseSetupName)
        {
            AppNumber = pLicenseId;
            Name = pName;
            StartUrl = pStartUrl;
            InstallAppId = pInstallAppId;
            BaseSetupName = pBaseSetupName;
        }
    }

    /// <summary>
    /// Row of the addons table, laid out like FentevoAppsItem but keyed by AddonNumber.
    /// </summary>
    public struct FentevoAddonsItem
    {
        public int AddonNumber;
        public string Name;
        public string StartUrl;
        public string InstallAppId;
        public string BaseSetupName;

        public FentevoAddonsItem(int pLicenseId, string pName, string pStartUrl, string pInstallAppId, string pBaseSetupName)
        {
            AddonNumber = pLicenseId;
            Name = pName;
            StartUrl = pStartUrl;
            InstallAppId = pInstallAppId;
            BaseSetupName = pBaseSetupName;
        }
    }

    public class FentevoAppsNumber
    {
        /// <summary>
        /// Row 0 holds this placeholder, which keeps every later number equal to its list index.
        /// </summary>
        public const int Error = 0;				//napaka
        public const int GeoIP = 1;				//am_geo_ip
        public const int ScreenKeypadEditor = 2;
        public const int EPurseSetCard = 3;
        public const int TAPresentMonitor = 4;
        public const int CodeksLunch = 5;
        public const int CodeksHotel = 6;
        public const int CodeksCRM = 7;
        public const int CodeksTravelWarrants = 8;
        public const int CodeksWorkOrders = 9;
        public const int CodeksFitness = 10;
        public const int CodeksFlexibleWorkTimePlanner = 11;
        /// <summary>
        /// Upper bound for the range checks in Name and StartUrl; it must equal AppsList.Count - 1,
        /// or lookups either miss rows or run past the end of the list.
        /// </summary>
        public const int lastAppsNum = CodeksFlexibleWorkTimePlanner;
        /// <summary>
        /// Public and writable; Name and StartUrl index it by number, so inserting or removing rows
        /// shifts every later lookup.
        /// </summary>
        public static List<FentevoAppsItem> AppsList;

        /// <summary>
        /// Rows must be added in numeric order with no gaps, because AppsList[i] is read as the row
        /// for number i.
        /// </summary>
        static FentevoAppsNumber()
        {
            AppsList = new List<FentevoAppsItem>();
            AppsList.Add(new FentevoAppsItem(Error, "mm_error", "", "", ""));
            AppsList.Add(new FentevoAppsItem(GeoIP, "am_geo_ip", "../apps/geoip/geoip.html", "", ""));
            AppsList.Add(new FentevoAppsItem(FentevoAppsNumber.ScreenKeypadEditor, "mm_screen_keypad_editor", "../apps/scrkpdeditor/screen_keypad_editor.html", "{C46EBC60-D115-45DE-BE85-28D703BF5F7C}", "CodeksAppScreenKeypadEditorSetup"));
            AppsList.Add(new FentevoAppsItem(EPurseSetCard, "epursesetcard_main", "../apps/epursesetcard/epursesetcard.html", "{C46EBC60-D115-45DE-BE85-28D703BF5F7C}", "CodeksAppEPurseSetCardSetup"));
            AppsList.Add(new FentevoAppsItem(FentevoAppsNumber.TAPresentMonitor, "tapresentmonitor_main", "../apps/tapresencemonitor/tapresencemonitor.html", "{AFCB8374-504F-451A-99A9-8FA46D3CEDDE}", "CodeksAppTAPresenceMonitor"));
            AppsList.Add(new FentevoAppsItem(CodeksLunch, "Lunch", "../addons/userslogin.html", "", ""));
            AppsList.Add(new FentevoAppsItem(CodeksHotel, "hotel_hotel", "../apps/hotel/adminhotellogin.html", "", ""));
            AppsList.Add(new FentevoAppsItem(CodeksCRM, "CRM", "../addons/userslogin.html", "", ""));
            AppsList.Add(new FentevoAppsItem(CodeksTravelWarrants, "pn_travel_orders", "../addons/userslogin.html", "", ""));
            AppsList.Add(new FentevoAppsItem(CodeksWorkOrders, "work_orders", "../addons/userslogin.html", "", ""));
            AppsList.Add(new FentevoAppsItem(CodeksFitness, "fitness", "../addons/userslogin.html", "", ""));
            AppsList.Add(new FentevoAppsItem(CodeksFlexibleWorkTimePlanner, "flex_work_planing", "../addons/userslogin.html", "", ""));
        }
        /// <summary>
        /// Name(7) reads AppsList[7], the CodeksCRM row; Name(12) or Name(-1) returns "Error".
        /// </summary>
        static public string Name(int i)
        {
            string result = "Error";
            if (i >= 0 && i <= lastAppsNum)
            {
                result = AppsList[i].Name;
            }
            return result;
        }
        /// <summary>
        /// StartUrl(1) returns the geoip page path; numbers out of range, and rows without a page
        /// such as Error, give an empty string.
        /// </summary>
        static public string StartUrl(int i)
        {
            string result = "";
            if (i >= 0 && i <= lastAppsNum)
            {
                result = AppsList[i].StartUrl;
            }
            return result;
        }
    }

    /// <summary>
    /// Numbers the add-ons in the same way FentevoAppsNumber numbers the applications, with a
    /// placeholder Error row at 0.
    /// </summary>
    public class FentevoAddonsNumber
    {
        public const int Error = 0;							//napaka
        public const int IPCamera = 1;						//am_ip_camera
        public const int CodeksAddonTAUserStats = 2;
        public const int CodeksAddonPermits = 3;			//am_permits
        public const int CodeksAddonFrontDesk = 4;
        public const int CodeksAddonLayouts = 5;			//mm_layout
        public const int CodeksAddonShifts = 6;				//ta_shifts
        public const int CodeksAddonSAPExport = 7;			//ta_SAPExport
        public const int CodeksAddonBAANExport = 8;			//ta_BAANExport
        public const int CodeksAddonZENDENIAExport = 9;		//ta_ZENDENIAExport
        public const int CodeksAddonReservations = 10;		//am_reservations;
        public const int CodeksAddonTAWeeklyTableView = 11;	//ta_weekly_table_view
        public const int CodeksAddonParking = 12;			//mm_parking
        public const int CodeksAddonEBOLImport = 13;		//ta_ebol_import
        public const int CodeksAddonDriveRoutes = 14;		//ta_distance_table
        public const int CodeksAddonExternalEventProcessor = 15; //hw_external_event_processor
        public const int CodeksAddonOvertimeAnnounces = 16;	// am_overtime_announce
        public const int CodeksAddonAssemblyPoint = 17;		// am_assembly_point
        public const int CodeksAddonAnalitics = 18;
        /// <summary>
        /// Range bound for the addon lookups; it must equal AddonsList.Count - 1.
        /// </summary>
        public const int lastAddonsNum = CodeksAddonAnalitics;
        /// <summary>
        /// Public and writable like AppsList; lookups depend on each row staying at the index equal
        /// to its number.
        /// </summary>
        public static List<FentevoAddonsItem> AddonsList;

        /// <summary>
        /// Rows are appended in numeric order from 0 to 18, so AddonsList[i] is the addon numbered
        /// i.
        /// </summary>
        static FentevoAddonsNumber()
        {
            AddonsList = new List<FentevoAddonsItem>();
            AddonsList.Add(new FentevoAddonsItem(Error, "mm_error", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(IPCamera, "am_ip_camera", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonTAUserStats, "am_ta_leave_announces", "../addons/userslogin.html", "{1A01DFF7-CDFC-4013-856A-199C4897175C}", "CodeksAddonTALeaveAnnouncesSetup"));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonPermits, "am_permits", "../addons/userslogin.html", "{C7CF9BD3-5C3A-4FF1-8A49-F49A50C85B6E}", "CodeksAddonPermitsSetup"));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonFrontDesk, "am_fd_main", "../addons/frontdesk/adminuserslogin.html", "{8214B4AA-7FFB-4ED5-9889-73C3A0DC68B4}", "CodeksAddonFrontdeskSetup"));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonLayouts, "mm_layout", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonShifts, "ta_shifts", "", "{1DC6948D-CC41-4B7B-8FE7-EF216E4DDFE9}", "CodeksAddonShiftsSetup"));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonSAPExport, "ta_SAPExport", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonBAANExport, "ta_BAANExport", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonZENDENIAExport, "ta_ZENDENIAExport", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonReservations, "am_reservations", "../addons/userslogin.html", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonTAWeeklyTableView, "ta_weekly_table_view", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonParking, "mm_parking", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonEBOLImport, "ta_ebol_import", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonDriveRoutes, "ta_distance_table", "../addons/userslogin.html", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonExternalEventProcessor, "hw_external_event_processor", "", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonOvertimeAnnounces, "am_overtime_announce", "../addons/userslogin.html", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonAssemblyPoint, "am_assembly_point", "../addons/userslogin.html", "", ""));
            AddonsList.Add(new FentevoAddonsItem(CodeksAddonAnalitics, "am_analitics", "../addons/userslogin.html", "", ""));
        }
        /// <summary>
        /// Name(5) reads AddonsList[5] and gives "mm_layout"; 19 or -1 give "Error".
        /// </summary>
        static public string Name(int i)
        {
            string result = "Error";
            if (i >= 0 && i <= lastAddonsNum)
            {
                result = AddonsList[i].Name;
            }
            return result;
        }
        /// <summary>
        /// Several addons share the same start page; those with no page, such as IPCamera, return
        /// an empty string.
        /// </summary>
        static public string StartUrl(int i)
        {
            string result = "";
            if (i >= 0 && i <= lastAddonsNum)
            {
                result = AddonsList[i].StartUrl;
            }
            return result;
        }
        
    }

}
