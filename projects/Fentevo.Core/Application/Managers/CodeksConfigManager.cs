/*
 * Holds the server's configuration as static fields that any code in the process reads directly,
 * filled from the Settings table by Configure through SettingsRepository.GetValue, with a default
 * for each missing setting. Configure runs LoadLicenses first, because the licence flags, the
 * interval lists and the number of eBOL clients depend on it, then reads the settings group by
 * group and hands the FIFO buttons, two-factor and mail settings on to the classes that use them.
 * Only a service also creates its session key, the asset folders and the mail configuration. The
 * other members are helpers: licence lookups, the user reference sequence, the endpoint URL from
 * appsettings.json, the log level in logging.config and a temporary local admin password.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Xml;
using Fentevo.Application.EventProcessors;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.Application.Services.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Fifo;
using MailKit.Security;
using MimeKit;
using PelmeRia;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// How the intervals of an access are sent to the controllers: all of them, or only the
    /// access-control ones. Stored by number in the "IntervalSendMode" setting.
    /// </summary>
    public enum IntervalSendMode
    {
        /// <summary>
        /// Configure casts the stored integer straight to this enum, so these numbers must keep
        /// their values; a stored number with no member still casts without an exception and simply
        /// matches neither one.
        /// </summary>
        AllIntervals = 0,
        OnlyAccessControlIntervals = 1,
    }

    /// <summary>
    /// Licensed modules the report jobs check by name (CodeksConfigManager.haveLicense).
    /// </summary>
    public enum LicenseModuleFlags
    {
        /// <summary>
        /// haveLicense(LicenseModuleFlags) maps TimeAttendance to the TA application alone and
        /// Lunch to the apps application with the lunch addon; any other value gives false.
        /// </summary>
        TimeAttendance,
        Lunch,
    }

    /// <summary>
    /// Application (subsystem) and addon numbers of a licence, as haveLicense takes them.
    /// </summary>
    public enum SubsystemCodes
    {
        Payroll = FentevoApplicationNumber.CodeksAddons,
    }

    public enum LicenseModuleCodes
    {
        DriveRoutes = 14,
    }

    public static class LicenseTypes
    {
        public const int ta = FentevoApplicationNumber.CodeksTA;
    }

    public enum CodeksAvailableServices
    {
        CodeksAddonHours = FentevoApplicationNumber.CodeksAddons,
    }

    /// <summary>
    /// The server's configuration, read from the Settings table, the licences held, the folders
    /// below the web root and the keys the server signs with. Every program calls Configure once
    /// the domain is initialised (DomainInitializer); the REST layer calls it again after settings
    /// are saved.
    /// </summary>
    public static class CodeksConfigManager
    {
        /// <summary>
        /// The one logger all members of this class write to, including failures while reading
        /// appsettings.json and logging.config.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CodeksConfigManager), "");

        #region Licence codes used by callers

        /// <summary>
        /// Constants equal to application or app numbers, so callers can pass them to haveLicense
        /// and compare them with a licence's aNum or addon.
        /// </summary>
        public static class Module
        {
            public const int TA = FentevoApplicationNumber.CodeksTA;
        }

        public static class eCodeksProducts
        {
            public const int EPurse = FentevoApplicationNumber.CodeksApps;
        }

        public static class eCodeksModules
        {
            public const int CustomerCardGeneration = FentevoAppsNumber.EPurseSetCard;
        }

        public enum LicenseProducts
        {
            CODEKS_CANTEEN = FentevoApplicationNumber.CodeksApps,
        }

        public enum CanteenModules
        {
            LUNCH_REPORT = FentevoAppsNumber.CodeksLunch,
        }

        /// <summary>
        /// The lunch application, whose licence turns on lunch grouping.
        /// </summary>
        public const int LIC = FentevoAppsNumber.CodeksLunch;

        /// <summary>
        /// Read by number from the "PresentInRoomMode" setting, with Standard as the default.
        /// </summary>
        public enum PresentInRoomModes
        {
            Standard = 0,
            AntiPassback = 1,
        }

        #endregion

        #region Licences

        /// <summary>
        /// Keeps every licence the check returned, invalid ones included; haveLicense checks
        /// IsValid itself, and LoadLicenses replaces the whole list rather than clearing it, so a
        /// reload with fewer licences drops the old ones.
        /// </summary>
        public static List<LicenseData> allLicenses = new List<LicenseData>();
        /// <summary>
        /// True when at least one valid licence is marked IsCore; false until LoadLicenses has run.
        /// </summary>
        public static bool hasValidCoreProductLicense = false;
        public static DateTime UpdatesExpiryDate = DateTime.MinValue;
        public static DateTime FirstActivation = DateTime.MinValue;
        /// <summary>
        /// Sets how many eBOL clients Configure creates, so it is only meaningful after
        /// LoadLicenses.
        /// </summary>
        public static int maxEBolCompanies = 0;
        /// <summary>
        /// Sum of the items limits of all valid third-party hardware licences.
        /// </summary>
        public static int thirdPartyHardwareLicences = 0;
        public static bool hasGeoRegistationLicense = false;
        /// <summary>
        /// Geofencing controller licences by serial, with the number of items each allows.
        /// </summary>
        public static Dictionary<string, int> GeoLocationLicenses = new Dictionary<string, int>();
        /// <summary>
        /// Valid licences grouped by application and product name, as sent to the clients.
        /// </summary>
        public static List<LicenseDataItem> LicenseDataItems = new List<LicenseDataItem>();

        /// <summary>
        /// One eBOL client per company the eBOL licences allow: the first for the company itself,
        /// the others for the "eBolCompanyRegnum&lt;n&gt;" settings.
        /// </summary>
        public static List<Fentevo.eVem.eBolClient> eBolClients = new List<Fentevo.eVem.eBolClient>();

        /// <summary>
        /// The Codeks version enum value as a plain integer constant.
        /// </summary>
        public const int RequiredCodeksVersion = (int)FentevoCodeksVersion.V10;
        public static readonly Version RequiredV7ExportVersion = new Version(1, 0);

        /// <summary>
        /// Reads the licences stored in the settings through the licence check (012 Check, 040
        /// VerifyNet) and sets the licence flags from them.
        /// </summary>
        public static void LoadLicenses()
        {
            // Only reading the Settings table is done under the shared read lock; the conversion
            // to pairs and the licence check run after the lock is released.
            List<Setting> settings;
            using (LockManager.Locker.ReadLock())
            {
                settings = SettingsRepository.All();
            }
            SettingsRepository.settingListToPairList(settings, out List<pair> pairs);

            // Every serial found in the settings comes back as a LicenseData, valid or not;
            // GetLicenseInfo then derives the update expiry, first activation and eBOL company
            // count from that same list.
            List<LicenseData> licenses = new Check().GetAllSerials(pairs, true);
            LicenseInfo info = new LicenseInfo();
            info.GetLicenseInfo(licenses);

            // All derived flags below are computed from this valid subset only, while allLicenses
            // keeps the full list.
            List<LicenseData> valid = licenses.Where(l => l.IsValid).ToList();

            allLicenses = licenses;
            hasValidCoreProductLicense = valid.Any(l => l.IsCore);
            UpdatesExpiryDate = info.UpdatesExpiryDate;
            FirstActivation = info.FirstActivation;
            maxEBolCompanies = info.maxEBolCompanies;
            // Two valid third-party hardware licences with items limits 5 and 3 give 8; none gives
            // 0.
            thirdPartyHardwareLicences = valid.Where(l => l.aNum == FentevoApplicationNumber.ThirdPartyHardware).Sum(l => l.itemsLimit);

            // Duplicate serials count once, with the items limit of the first entry: serial A
            // listed twice with limits 10 and 20 gives A mapped to 10.
            GeoLocationLicenses = valid.Where(l => l.aNum == FentevoApplicationNumber.CodeksGeofencingController)
                .GroupBy(l => l.serial).ToDictionary(g => g.Key, g => g.First().itemsLimit);
            // Set only after the geofencing dictionary is rebuilt, so both always agree.
            hasGeoRegistationLicense = GeoLocationLicenses.Count > 0;

            // One item per application number and name: two valid licences of one app with limits
            // 10 and 5, only one activated, become one item with ItemsLimit 15, Activated true and
            // the later expiration; AppType and Url come from the first licence in the group.
            LicenseDataItems = valid.GroupBy(l => new { l.aNum, l.appName })
                .Select(g => new LicenseDataItem()
                {
                    Name = g.Key.appName,
                    Activated = g.Any(l => l.isActivated),
                    LicenseExpiration = g.Max(l => l.expirationDate),
                    ANum = g.Key.aNum,
                    AppName = g.Key.appName,
                    AppType = g.First().appType,
                    Url = g.First().url,
                    ItemsLimit = g.Sum(l => l.itemsLimit),
                }).ToList();

            // Logs how many licences were read, invalid ones included, and whether a valid core
            // licence is among them.
            log.LogMessage(Message.Info, $"Licences loaded: {allLicenses.Count}, valid core licence: {hasValidCoreProductLicense}", "", "LoadLicenses");
        }

        /// <summary>
        /// True when a valid licence of the application is held and, for a non-zero addon, the
        /// licence is for that addon or app (its items limit in V10 serials, its version before).
        /// </summary>
        public static bool haveLicense(int application, int addon = 0)
        {
            // Before LoadLicenses has run the list is empty and every check returns false.
            foreach (LicenseData license in allLicenses)
            {
                // Invalid licences and licences of other applications are skipped rather than
                // ending the search, so a later matching licence still counts.
                if (!license.IsValid || license.aNum != application)
                    continue;

                // Addon 0 asks only for the application, so the first valid licence of it is
                // enough.
                if (addon == 0)
                    return true;

                // V10 serials carry the addon in itemsLimit, older ones in aVersion; a lunch check
                // passes only if a valid apps licence holds the lunch number there, otherwise the
                // loop goes on and ends with false.
                if ((license.IsV10 ? license.itemsLimit : license.aVersion) == addon)
                    return true;
            }
            return false;
        }

        public static bool haveLicense(LicenseModuleFlags module)
        {
            // A switch expression, so adding a module means adding its arm here; without one the
            // module falls to the default arm and reports no licence.
            return module switch
            {
                LicenseModuleFlags.TimeAttendance => haveLicense(FentevoApplicationNumber.CodeksTA),
                LicenseModuleFlags.Lunch => haveLicense(FentevoApplicationNumber.CodeksApps, FentevoAppsNumber.CodeksLunch),
                _ => false,
            };
        }

        #endregion

        #region Settings

        /// <summary>
        /// Configure reads it from "DefaultLanguage" and builds defaultDateTimeFormats from the
        /// culture of that name.
        /// </summary>
        public static string codeksDefaultLanguage = "en";
        public static DateTimeFormatInfo defaultDateTimeFormats = CultureInfo.InvariantCulture.DateTimeFormat;
        public static string SystemGUID = string.Empty;

        public static string CompanyName = string.Empty;
        public static string CompanyAddress = string.Empty;
        public static string CompanyVATId = string.Empty;
        public static string CompanyRegistrationNumber = string.Empty;
        public static string ContactEmail = string.Empty;
        public static int CountryIndex = 201;

        /// <summary>
        /// Default used when the "hotelEmailSendType" setting is missing.
        /// </summary>
        public static string HotelEmailSendingMode = "Manual";
        public static bool FrontDeskAutomaticVisitorRemoval = false;
        /// <summary>
        /// These defaults apply until UpdateFrontDeskSettings reads the stored values.
        /// </summary>
        public static int FrontDeskResendAnnounce = 120;
        public static int FrontDeskSendHigher = 1440;
        public static bool AdvancedHierarchicalAPBMode = false;
        public static bool ShowPresenceOnController = false;
        public static bool DisableCommunication = false;
        public static bool RemoveLunchOrdersOnAbsencePresence = false;

        /// <summary>
        /// Zero or a negative value means no default region; EnableRegions is derived from it being
        /// positive.
        /// </summary>
        public static int DefaultRegionId = 0;
        public static bool EnableRegions = false;
        /// <summary>
        /// Reset to the local zone on each Configure, then replaced by the default region's zone
        /// when that region exists.
        /// </summary>
        public static TimeZoneInfo DefaultTimeZone = TimeZoneInfo.Local;
        public static bool EnableAccessRevisions = false;

        public static bool isADAuthentication = false;
        public static bool isADAuthenticationOverSSL = false;
        public static bool isADFallbackEnabled = true;
        public static string ADDomain = string.Empty;
        public static bool MandatoryEncryptionLogin = false;
        /// <summary>
        /// Kept at 30 minutes until a positive number is parsed from
        /// "ClientSessionInactivityTimeout".
        /// </summary>
        public static TimeSpan ClientSessionInactivityTimeout = TimeSpan.FromMinutes(30);

        public static bool isImportCommandsEnabled = true;
        public static int ImportCommandsInterval = 10;

        public static int MifareClassicOffset = 512;
        public static bool isAdditionalCardsUserPermissions = false;
        public static bool MergeTimetablesFromOverlappingAccesses = false;
        /// <summary>
        /// Read as an integer and cast to CardNumberLength, with B4 as the default.
        /// </summary>
        public static CardNumberLength CardNumberLength = CardNumberLength.B4;
        public static IntervalSendMode IntervalSendMode = IntervalSendMode.AllIntervals;
        public static bool Change3ProKeyOnCard = false;
        public static bool ShowCreatorOnReports = false;
        public static PresentInRoomModes presentInRoomMode = PresentInRoomModes.Standard;
        public static bool UseStrictRemoveOnExit = false;

        /// <summary>
        /// Read from the setting "FifoKMFifoSameKeyInterval", whose name differs from this field's.
        /// </summary>
        public static int FifoSameKeyInterval = 10;
        /// <summary>
        /// The keypad key code of each gate-opener (FIFO) button, by setting name.
        /// </summary>
        public static Dictionary<string, int> FifoButtons = new Dictionary<string, int>()
        {
            { "FifoIssueKeyButton", 1 },
            { "FifoReturnKeyOkButton", 2 },
            { "FifoCleaningButton", 3 },
            { "FifoMaintenanceButton", 4 },
            { "FifoCleaningTakeButton", 5 },
            { "FifoMaintenanceTakeButton", 6 },
        };

        public static bool isTaCheckShiftOnEntry = false;
        public static string taPlannedShiftWorkMailTemplate = string.Empty;
        public static int presentBonusStatId = 0;
        public static int presentBonusUserListId = 0;
        /// <summary>
        /// Default 1 when "presentBonusDecrease" is missing.
        /// </summary>
        public static int presentBonusDecrease = 1;

        /// <summary>
        /// Configure does not read this from the settings; it stays at the processor count of the
        /// machine.
        /// </summary>
        public static int MaxParallelThreads = Environment.ProcessorCount;
        /// <summary>
        /// Depth of DEBUG logging (1 to 10) set in the logging configuration.
        /// </summary>
        public static int DebugLevel = 0;

        /// <summary>
        /// Filled only when Configure runs as a service; tools keep the empty dictionary.
        /// </summary>
        public static Dictionary<string, ScrKeypad> CustomKeypadFiles = new Dictionary<string, ScrKeypad>();

        /// <summary>
        /// Passed through from DBManager, so it reflects the database DBManager was configured
        /// with.
        /// </summary>
        public static SupportedDatabases ConfiguredDatabaseType => DBManager.ConfiguredDbType;

        public static string CodeksVersion => Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "1.0.0.0";
        /// <summary>
        /// The date the executing assembly file was last written, so copying or rewriting the file
        /// changes it.
        /// </summary>
        public static DateTime CodeksReleaseDate => File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).Date;

        /// <summary>
        /// Reads the whole configuration. A service (isService) also creates or loads its RSA keys
        /// and configures the mail manager; tools only need the settings and licences.
        /// </summary>
        public static void Configure(bool isService = false)
        {
            // Logs whether this call configures a service or a tool.
            log.LogMessage(Message.Info, "Configure", isService.ToString(), "Configure");

            // Set first, keeping its current value when the setting is missing, so it is in place
            // before LoadLicenses runs the licence check.
            Check.LicenseServerUrl = SettingsRepository.GetValue("LicenseServerUrl", Check.LicenseServerUrl);
            LoadLicenses();
            // the interval types and modifiers the licences allow (the timetable editor, the reports and the LCD texts of TA events)
            Repositories.IntervalTypesCollection.Instance.PrepareIntervalsList();
            Repositories.IntervalModifierCollection.Instance.PrepareModifierList();

            // The language name must be one CultureInfo knows; otherwise the catch below applies.
            codeksDefaultLanguage = SettingsRepository.GetValue("DefaultLanguage", "en");
            try
            {
                // A culture that is not found throws CultureNotFoundException, and the formats of
                // the current thread's culture are used instead.
                defaultDateTimeFormats = CultureInfo.GetCultureInfo(codeksDefaultLanguage).DateTimeFormat;
            }
            catch (CultureNotFoundException)
            {
                defaultDateTimeFormats = CultureInfo.CurrentCulture.DateTimeFormat;
            }
            // Read before LoadMqttSettings, which uses it as the default MqttSystemId, and before
            // EnableLocalAdmin, which needs it.
            SystemGUID = SettingsRepository.GetValue("SystemGUID", string.Empty);

            CompanyName = SettingsRepository.GetValue("company_name", string.Empty);
            CompanyAddress = SettingsRepository.GetValue("company_address", string.Empty);
            CompanyVATId = SettingsRepository.GetValue("company_vatid", string.Empty);
            CompanyRegistrationNumber = SettingsRepository.GetValue("company_regnum", string.Empty);
            ContactEmail = SettingsRepository.GetValue("e_mail", string.Empty);
            CountryIndex = SettingsRepository.GetValue("country_index", 201);

            HotelEmailSendingMode = SettingsRepository.GetValue("hotelEmailSendType", "Manual");
            // Shares its reads with the access service, which calls it alone when only the front
            // desk settings change.
            UpdateFrontDeskSettings();
            AdvancedHierarchicalAPBMode = SettingsRepository.GetValue("AdvancedHierarchicalAPBMode", false);
            ShowPresenceOnController = SettingsRepository.GetValue("taShowPresenceOnController", false);
            DisableCommunication = SettingsRepository.GetValue("DisableCommunication", false);
            RemoveLunchOrdersOnAbsencePresence = SettingsRepository.GetValue("RemoveLunchOrdersOnAbsencePresence", false);

            DefaultRegionId = SettingsRepository.GetValue("DefaultRegionId", 0);
            // Regions are on only when a positive default region is set.
            EnableRegions = DefaultRegionId > 0;
            DefaultTimeZone = TimeZoneInfo.Local;
            // A region id that no longer exists leaves the local time zone in place.
            if (EnableRegions)
            {
                Region region = RegionsRepository.Get(DefaultRegionId);
                if (region != null)
                    DefaultTimeZone = TimeZonesRepository.GetTimeZoneInfo(region.TimeZoneId);
            }
            EnableAccessRevisions = SettingsRepository.GetValue("EnableAccessRevisions", false);

            isADAuthentication = SettingsRepository.GetValue("active_directory_authentication", false);
            isADAuthenticationOverSSL = SettingsRepository.GetValue("ad_authentication_over_ssl", false);
            isADFallbackEnabled = SettingsRepository.GetValue("ad_fallback_authentication", true);
            ADDomain = SettingsRepository.GetValue("codeks_service_domain", string.Empty);
            MandatoryEncryptionLogin = SettingsRepository.GetValue("MandatoryEncryptionLogin", false);
            // The two-factor settings are pushed into TwoFactorAuthenticationManager's own fields,
            // with email as the default provider.
            TwoFactorAuthenticationManager._2FAEnabledUsers = SettingsRepository.GetValue("2fa_login_enabled_users", false);
            TwoFactorAuthenticationManager._2FAEnabledAdmins = SettingsRepository.GetValue("2fa_login_enabled_admins", false);
            TwoFactorAuthenticationManager.setProviderType(SettingsRepository.GetValue("2fa_login_provider", (int)TwoFactorAuthenticationManager.ProviderType.Email));
            // Parsed with the invariant culture, so "1.5" gives 90 seconds; an empty, unparseable,
            // zero or negative value leaves the previous timeout, not 30 minutes, in place on a
            // re-configure.
            if (double.TryParse(SettingsRepository.GetValue("ClientSessionInactivityTimeout"), NumberStyles.Float, CultureInfo.InvariantCulture, out double timeoutMinutes) && timeoutMinutes > 0)
                ClientSessionInactivityTimeout = TimeSpan.FromMinutes(timeoutMinutes);

            isImportCommandsEnabled = SettingsRepository.GetValue("import_commands", true);
            ImportCommandsInterval = SettingsRepository.GetValue("import_commands_interval", 10);

            MifareClassicOffset = SettingsRepository.GetValue("MifareClassicOffset", 512);
            isAdditionalCardsUserPermissions = SettingsRepository.GetValue("AdditionalCardWithUserExceptions", false);
            MergeTimetablesFromOverlappingAccesses = SettingsRepository.GetValue("MergeTimetablesFromOverlappingAccesses", false);
            // Stored settings hold these enum values as integers and are cast back here.
            CardNumberLength = (CardNumberLength)SettingsRepository.GetValue("CardNumberLength", (int)CardNumberLength.B4);
            // nameof makes the setting key "IntervalSendMode", so renaming the field renames the
            // key too.
            IntervalSendMode = (IntervalSendMode)SettingsRepository.GetValue(nameof(IntervalSendMode), (int)IntervalSendMode.AllIntervals);
            Change3ProKeyOnCard = SettingsRepository.GetValue("Change3ProKeyOnCard", false);
            ShowCreatorOnReports = SettingsRepository.GetValue("ShowCreatorOnReports", false);
            presentInRoomMode = (PresentInRoomModes)SettingsRepository.GetValue("PresentInRoomMode", (int)PresentInRoomModes.Standard);
            // The current value is the default, so a missing setting keeps what the field already
            // holds.
            UseStrictRemoveOnExit = SettingsRepository.GetValue("UseStrictRemoveOnExit", UseStrictRemoveOnExit);

            FifoSameKeyInterval = SettingsRepository.GetValue("FifoKMFifoSameKeyInterval", 10);
            // Iterates over a copy of the keys because writing to the dictionary while enumerating
            // its Keys would throw; each button's current code is its default, so a missing
            // setting keeps codes 1 to 6.
            foreach (string key in FifoButtons.Keys.ToList())
                FifoButtons[key] = SettingsRepository.GetValue(key, FifoButtons[key]);
            string maintenanceRecipients = SettingsRepository.GetValue("FifoNotifyMaintenanceRecipients", string.Empty);
            // Called only after every button is read, so the event processors and state holders
            // get the final codes together with the maintenance recipients.
            EventProcessorFifoKeymanager.SetButtons(FifoButtons, maintenanceRecipients);
            EventProcessorExtrendedKeymanager.SetButtons(FifoButtons, maintenanceRecipients);
            FifoApplianceStateHolder.SetReturnButtons(FifoButtons);
            FifoSlotStateHolder.SetReturnButtons(FifoButtons);

            isTaCheckShiftOnEntry = SettingsRepository.GetValue("taCheckShiftOnEntry", false);
            taPlannedShiftWorkMailTemplate = SettingsRepository.GetValue("taPlannedShiftWorkMailTemplate", string.Empty);
            presentBonusStatId = SettingsRepository.GetValue("presentBonusStatId", 0);
            presentBonusUserListId = SettingsRepository.GetValue("presentBonusUserListId", 0);
            presentBonusDecrease = SettingsRepository.GetValue("presentBonusDecrease", 1);

            // With maxEBolCompanies 3 the clients use the company registration number, then
            // "eBolCompanyRegnum1" and "eBolCompanyRegnum2"; with 0 the list is empty. This needs
            // LoadLicenses and CompanyRegistrationNumber read first.
            eBolClients = Enumerable.Range(0, maxEBolCompanies)
                .Select(i => new Fentevo.eVem.eBolClient(i == 0 ? CompanyRegistrationNumber : SettingsRepository.GetValue("eBolCompanyRegnum" + i, string.Empty)))
                .ToList();

            // GetLogLevel overwrites these defaults only with values found in logging.config;
            // DebugLevel stays 0 unless the level is DEBUG, e.g. "debug" with debugLevel 5 gives
            // 5.
            string logLevel = "INFO";
            int logLevels = 0;
            GetLogLevel(ref logLevel, ref logLevels);
            DebugLevel = logLevel == "DEBUG" ? logLevels : 0;

            // Runs after SystemGUID is read, which supplies the MqttSystemId default.
            LoadMqttSettings();

            // the tools too: DbMaintenanceConsole's cloud registration sends its public half
            ServerRsaKey = new RSAHelper(FentevoApplications.FentevoWebAPI);
            // Tools stop after the server key; only a service creates the session key, the folders
            // and the mail configuration.
            if (isService)
            {
                SessionInfoPrivateKey = new RSAHelper(FentevoApplications.SessionUniqueKey);
                // Set only here, so in a tool ServerJwkKey stays null while ServerRsaKey is set.
                ServerJwkKey = ServerRsaKey._rsa;

                // CreateDirectory does nothing for a folder that exists and creates missing
                // parents; only these nine folders are made here, not the icons, keypad, work
                // task, XSLT or workplan folders.
                foreach (string directory in new[] { AssetsDirectory, GeneratedReportsDirectory, GeneratedExportsDirectory, EventPicturesDirectory, UserPicturesDirectory, TempDirectory, SentMailDirectory, ReceivedMailDirectory, CustomKeypadsDirectory })
                    Directory.CreateDirectory(directory);

                // Runs after the loop above has created CustomKeypadsDirectory.
                CustomKeypadFiles = ScrKeypadImportHandler.GetCustomKeypadFiles();
                ConfigureMailManager();
            }

            // These two loads run last, after all fields above are set.
            TASettings.Load();
            SettingsRepository.Load();
        }

        /// <summary>
        /// Re-reads the front desk settings that the access service changes.
        /// </summary>
        public static void UpdateFrontDeskSettings()
        {
            FrontDeskAutomaticVisitorRemoval = SettingsRepository.GetValue("FrontDeskAutomaticGuestRemoval", false);
            FrontDeskResendAnnounce = SettingsRepository.GetValue("FrontDeskResendAnnounce", 120);
            FrontDeskSendHigher = SettingsRepository.GetValue("FrontDeskSendHigher", 1440);
        }

        /// <summary>
        /// Hands the SMTP and POP3 servers and the sender from the settings to the mail manager.
        /// </summary>
        public static void ConfigureMailManager()
        {
            // Default ports 25 for SMTP and 110 for POP3; the security option is stored as an
            // integer and cast to MailKit's SecureSocketOptions, with Auto as the default.
            MailManager.Smtp = new MailServerInfo(
                SettingsRepository.GetValue("mail_host", string.Empty),
                SettingsRepository.GetValue("mail_port", 25),
                (SecureSocketOptions)SettingsRepository.GetValue("mail_options", (int)SecureSocketOptions.Auto),
                SettingsRepository.GetValue("mail_username", string.Empty),
                SettingsRepository.GetValue("mail_password", string.Empty));

            MailManager.Pop3 = new MailServerInfo(
                SettingsRepository.GetValue("pop3_host", string.Empty),
                SettingsRepository.GetValue("pop3_port", 110),
                (SecureSocketOptions)SettingsRepository.GetValue("pop3_options", (int)SecureSocketOptions.Auto),
                SettingsRepository.GetValue("pop3_username", string.Empty),
                SettingsRepository.GetValue("pop3_password", string.Empty));

            string senderAddress = SettingsRepository.GetValue("mail_sender", string.Empty);
            // The sender pairs the "mail_name" display name with the "mail_sender" address.
            MailManager.Sender = new MailboxAddress(SettingsRepository.GetValue("mail_name", string.Empty), senderAddress);
            MailManager.SyncReceivedBatchSize = SettingsRepository.GetValue("pop3_batch_size", 50);
            MailManager.DeleteFromServer = SettingsRepository.GetValue("pop3_delete_from_server", false);
            // The Gmail OAuth user reuses the SMTP user name from "mail_username", and must be set
            // before OAuthGmail_isEnabled is called.
            MailManager.OAuthGmail_username = SettingsRepository.GetValue("mail_username", string.Empty);
            MailManager.OAuthGmail_isEnabled();
        }

        /// <summary>
        /// Gives the next number of the one sequence that users and user cards are referenced by
        /// (see DomainInitializer's CreateUserReferenceIds) and stores it.
        /// </summary>
        public static int GetNewUserReferenceId()
        {
            // The lock keeps the read, increment and store together for callers in this process: a
            // stored 41 returns and stores 42, and a missing setting gives 1.
            lock (userReferenceIdLock)
            {
                int id = SettingsRepository.GetValue("LastUserReferenceId", 0) + 1;
                SettingsRepository.SetValue("LastUserReferenceId", id);
                return id;
            }
        }
        /// <summary>
        /// Used only by GetNewUserReferenceId.
        /// </summary>
        private static readonly object userReferenceIdLock = new object();

        #endregion

        #region Hardware data revision

        /// <summary>
        /// When the data that the SmartHub apps show last changed; they reload when it is newer
        /// than their copy.
        /// </summary>
        public static DateTime LastDbChangeForHardware { get; private set; } = DateTime.Now;

        /// <summary>
        /// Passing no time stamps the current local time.
        /// </summary>
        public static void UpdateLastDbChangeForHardware(DateTime? changeTime = null)
        {
            LastDbChangeForHardware = changeTime ?? DateTime.Now;
        }

        #endregion

        #region Cards registered by mobile token

        public static Dictionary<string, int> TokenToUserCard = new Dictionary<string, int>();
        public static Dictionary<string, string> TokenToRSAKey = new Dictionary<string, string>();
        public static Dictionary<string, DateTime> TokenToTimeStarted = new Dictionary<string, DateTime>();

        #endregion

        #region Keys

        /// <summary>
        /// The server's RSA key pair, which the cloud and mobile apps encrypt to and which signs
        /// the session tokens (ServerJwkKey is its RSA).
        /// </summary>
        public static RSAHelper ServerRsaKey { get; private set; }
        public static RSA ServerJwkKey { get; private set; }
        /// <summary>
        /// Encrypts the session data carried inside the session tokens.
        /// </summary>
        public static RSAHelper SessionInfoPrivateKey { get; private set; }

        /// <summary>
        /// The file the custom crypto keys (V9 communication key, 3PRO card key, ...) are kept in.
        /// </summary>
        public static string GetCryptoKeyFileLocation()
        {
            // CryptoKeys.key inside the default Codeks app-data folder.
            return JDirectory.SafePathCombine(JDirectory.GetDefaultFentevoAppDataFolder(true, FentevoApplications.Codeks), "CryptoKeys.key");
        }

        #endregion

        #region MQTT

        /// <summary>
        /// The listener stays off unless "MqttListenerEnabled" is true.
        /// </summary>
        public static bool isMqttListenerEnabled = false;
        /// <summary>
        /// The MQTT broker the listener connects to, from the "MqttBrokerAddress" and
        /// "MqttBrokerPort" settings.
        /// </summary>
        public static string MqttBrokerAddress = "mqtt.broker.example";
        /// <summary>
        /// 8883 is the standard port for MQTT over TLS, used when no port is stored.
        /// </summary>
        public static int MqttBrokerPort = 8883;
        public static string MqttPartnerId = Constants.mqttPartnerId_Fentevo;
        public static string MqttTennantId = string.Empty;
        public static string MqttSystemId = string.Empty;
        public static string MqttClientId = string.Empty;
        public static string MqttUsername = string.Empty;
        public static string MqttPassword = string.Empty;

        /// <summary>
        /// Reads the MQTT settings that cloud registration stores.
        /// </summary>
        public static void LoadMqttSettings()
        {
            isMqttListenerEnabled = SettingsRepository.GetValue("MqttListenerEnabled", false);
            MqttBrokerAddress = SettingsRepository.GetValue("MqttBrokerAddress", "mqtt.broker.example");
            MqttBrokerPort = SettingsRepository.GetValue("MqttBrokerPort", 8883);
            MqttPartnerId = SettingsRepository.GetValue("MqttPartnerId", Constants.mqttPartnerId_Fentevo);
            MqttTennantId = SettingsRepository.GetValue("MqttTennantId", string.Empty);
            // Falls back to SystemGUID, which Configure reads before calling this.
            MqttSystemId = SettingsRepository.GetValue("MqttSystemId", SystemGUID);
            MqttClientId = SettingsRepository.GetValue("MqttClientId", string.Empty);
            MqttUsername = SettingsRepository.GetValue("MqttUsername", string.Empty);
            MqttPassword = SettingsRepository.GetValue("MqttPassword", string.Empty);
        }

        #endregion

        #region Folders

        /// <summary>
        /// The web client's folder: the "WebRoot" app setting, or WebRoot beside the program.
        /// </summary>
        public static string WebRootDirectory
        {
            get
            {
                // An empty or missing app setting uses the WebRoot folder beside the program.
                string webRoot = ConfigurationManager.AppSettings["WebRoot"];
                return string.IsNullOrEmpty(webRoot) ? JDirectory.SafePathCombine(AppContext.BaseDirectory, "WebRoot") : webRoot;
            }
        }

        /// <summary>
        /// Each folder is derived from WebRootDirectory on every access, so none of these paths is
        /// cached.
        /// </summary>
        public static string AssetsDirectory => JDirectory.SafePathCombine(WebRootDirectory, "assets");
        public static string GeneratedReportsDirectory => JDirectory.SafePathCombine(AssetsDirectory, "GeneratedReports");
        public static string GeneratedExportsDirectory => JDirectory.SafePathCombine(AssetsDirectory, "GeneratedExports");
        public static string EventPicturesDirectory => JDirectory.SafePathCombine(AssetsDirectory, "EventPictures");
        public static string UserPicturesDirectory => JDirectory.SafePathCombine(AssetsDirectory, "UserPictures");
        public static string StatisticsIconsDirectory => JDirectory.SafePathCombine(AssetsDirectory, "StatisticsIcons");
        public static string KeypadImagesDirectory => JDirectory.SafePathCombine(AssetsDirectory, "KeypadImages");
        public static string KeypadSoundsDirectory => JDirectory.SafePathCombine(AssetsDirectory, "KeypadSounds");
        public static string CustomKeypadsDirectory => JDirectory.SafePathCombine(AssetsDirectory, "CustomKeypads");
        public static string TempDirectory => JDirectory.SafePathCombine(AssetsDirectory, "Temp");
        public static string SentMailDirectory => JDirectory.SafePathCombine(AssetsDirectory, "SentMails");
        public static string ReceivedMailDirectory => JDirectory.SafePathCombine(AssetsDirectory, "ReceivedMails");
        public static string WorkTasksDirectory => JDirectory.SafePathCombine(AssetsDirectory, "WorkTasks");
        public static string XsltTransformationFilesDirectory => JDirectory.SafePathCombine(AssetsDirectory, "Xslt");
        public static string WorkplanTemplateFilesDirectory => JDirectory.SafePathCombine(AssetsDirectory, "WorkplanTemplates");
        /// <summary>
        /// Beside the program, not under the web root.
        /// </summary>
        public static string LogsDirectory => JDirectory.SafePathCombine(AppContext.BaseDirectory, "Logs");

        /// <summary>
        /// Web paths of the folders above, as the client links to them.
        /// </summary>
        public const string GeneratedReportsFolder = "assets/GeneratedReports/";
        /// <summary>
        /// Relative web paths that must match the folder names of the properties above.
        /// </summary>
        public const string GeneratedExportsFolder = "assets/GeneratedExports/";
        public const string StatIconsFolder = "assets/StatisticsIcons/";

        #endregion

        #region Service address

        /// <summary>
        /// Looked up beside the program first, then relative to the current directory.
        /// </summary>
        private const string appSettingsFile = "appsettings.json";

        /// <summary>
        /// The URL the server listens on, from appsettings.json Kestrel:Endpoints (Http, else
        /// HttpsInlineCertStore); the default Codeks address when it is not set.
        /// </summary>
        public static string GetEndpointConfigUrl()
        {
            // Any failure to read or parse the file is logged and the default address is returned.
            try
            {
                string file = JDirectory.SafePathCombine(AppContext.BaseDirectory, appSettingsFile);
                if (!File.Exists(file))
                    file = appSettingsFile;
                // The file must have a Kestrel section with an Endpoints object; anything else
                // falls through to the default.
                if (File.Exists(file) && JsonNode.Parse(File.ReadAllText(file))?["Kestrel"]?["Endpoints"] is JsonObject endpoints)
                {
                    // Http is preferred; HttpsInlineCertStore is used only when Http has no Url.
                    string url = (string)(endpoints["Http"]?["Url"] ?? endpoints["HttpsInlineCertStore"]?["Url"]);
                    if (!string.IsNullOrEmpty(url))
                        return url;
                }
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, "Unable to read " + appSettingsFile, "", "GetEndpointConfigUrl", ex);
            }
            return Constants.defaultCodeksUrl;
        }

        /// <summary>
        /// The server's address for links, with the "codeks_service_hostname" setting (or the
        /// machine name) as host, e.g. "http://server:9090/".
        /// </summary>
        public static string GetServiceBaseURL()
        {
            Uri endpoint;
            if (!Uri.TryCreate(GetEndpointConfigUrl().Replace("*", "localhost").Replace("+", "localhost"), UriKind.Absolute, out endpoint))
                endpoint = new Uri(Constants.defaultCodeksUrl);

            // A blank or whitespace-only setting means the machine name is used as host.
            string host = SettingsRepository.GetValue("codeks_service_hostname", string.Empty).Trim();
            if (host == string.Empty)
                host = Environment.MachineName;

            return new UriBuilder(endpoint.Scheme, host, endpoint.Port, "/").Uri.ToString();
        }

        /// <summary>
        /// Returns the same address as GetServiceBaseURL.
        /// </summary>
        public static string GetLinkPath()
        {
            return GetServiceBaseURL();
        }

        #endregion

        #region Log level

        /// <summary>
        /// Looked up in the current directory first, then beside the program.
        /// </summary>
        private const string loggingConfigFile = "logging.config";

        /// <summary>
        /// Reads the root level of the logging configuration and, for DEBUG, its depth
        /// (the "debugLevel" attribute beside the level value).
        /// </summary>
        public static void GetLogLevel(ref string logLevel, ref int logLevels)
        {
            // When the file is missing nothing is changed, so the caller's defaults stay.
            XmlDocument doc = LoadLoggingConfig();
            if (doc?.SelectSingleNode("//log4net/root/level") is XmlElement level)
            {
                // The level is uppercased, so "debug" compares equal to "DEBUG" in Configure.
                if (level.HasAttribute("value"))
                    logLevel = level.GetAttribute("value").ToUpperInvariant();
                // A missing or non-numeric debugLevel attribute leaves logLevels unchanged.
                if (int.TryParse(level.GetAttribute("debugLevel"), out int depth))
                    logLevels = depth;
            }
        }

        /// <summary>
        /// Writes the root level and its debug depth into the logging configuration; the service
        /// reloads it when it re-configures.
        /// </summary>
        public static void SetLogLevel(string logLevel, int logLevels)
        {
            XmlDocument doc = LoadLoggingConfig();
            // Without a log4net root element nothing is written.
            if (doc?.SelectSingleNode("//log4net/root") is not XmlElement root)
            {
                log.LogMessage(Message.Error, "No log4net root in " + loggingConfigFile, "", "SetLogLevel");
                return;
            }
            if (root.SelectSingleNode("level") is not XmlElement level)
            {
                // A missing level element is created as the root's first child.
                level = doc.CreateElement("level");
                root.PrependChild(level);
            }
            level.SetAttribute("value", logLevel);
            level.SetAttribute("debugLevel", logLevels.ToString(CultureInfo.InvariantCulture));
            // Saved to the same path it was loaded from.
            doc.Save(LoggingConfigPath);
        }

        private static string LoggingConfigPath => File.Exists(loggingConfigFile) ? loggingConfigFile : JDirectory.SafePathCombine(AppContext.BaseDirectory, loggingConfigFile);

        private static XmlDocument LoadLoggingConfig()
        {
            if (!File.Exists(LoggingConfigPath))
                return null;
            // A null XmlResolver keeps the load from fetching external resources referenced in the
            // XML.
            XmlDocument doc = new XmlDocument() { XmlResolver = null };
            doc.Load(LoggingConfigPath);
            return doc;
        }

        #endregion

        #region Local admin

        private static string localAdminPass;
        /// <summary>
        /// MinValue means the login has never been enabled, so LocalAdminPass returns null.
        /// </summary>
        private static DateTime localAdminValidUntil = DateTime.MinValue;

        /// <summary>
        /// Password of the temporary "localadmin" login, or null when it is not enabled or its
        /// hour is over.
        /// </summary>
        public static string LocalAdminPass => DateTime.Now < localAdminValidUntil ? localAdminPass : null;

        /// <summary>
        /// Enables the "localadmin" login for one hour. The service manager and the service each
        /// call this with the same code (1 to 63), so both derive the same password from it and
        /// the system GUID.
        /// </summary>
        public static void EnableLocalAdmin(int code)
        {
            // Reads SystemGUID itself when Configure has not set it, so both sides hash the same
            // input.
            if (string.IsNullOrEmpty(SystemGUID))
                SystemGUID = SettingsRepository.GetValue("SystemGUID", string.Empty);
            // Both sides combine the same GUID and code, so they get the same ten lowercase
            // characters of the hash.
            localAdminPass = Hashing.SHA256Hash(SystemGUID + "localadmin" + code.ToString(CultureInfo.InvariantCulture)).Substring(0, 10).ToLowerInvariant();
            // Each call starts a new hour and replaces the previous password.
            localAdminValidUntil = DateTime.Now.AddHours(1);
            log.LogMessage(Message.Info, "Local admin login enabled for one hour", "", "EnableLocalAdmin");
        }

        #endregion
    }
}
