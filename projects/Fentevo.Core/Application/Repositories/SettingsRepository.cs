using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Managers;
using Microsoft.Win32;
using System.Text;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;
using PelmeRia;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.Application.Repositories.TA;
using System;
using MailKit.Security;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain.TA;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using PelmeRia.FENVIRO;
using PelmeRia.Definitions;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Reads, validates and stores key/value settings and keeps a set of static fields in step with
    /// the store. It also assembles the settings tabs whose grids depend on the licences held.
    /// </summary>
    public class SettingsRepository
    {
        /// <summary>
        /// Keys of the mail settings, read by their names (SettingsEnum.X.ToString()).
        /// </summary>
        public enum SettingsEnum
        {
            mail_name,
            mail_sender,
            mail_do_not_send_links,
            mail_include_ics_calendar_attachement,
            mail_ics_notify_pending_announcements,
            mail_ics_use_method_request_for_changes,
            mail_send_on_approval_or_rejection,
        }

        /// <summary>
        /// Members are stored by number in comma-separated lists and select values, so they must
        /// not be reordered or have new members inserted. For example, "1,2,3" means Lastname,
        /// Firstname, Department.
        /// </summary>
        public enum UserDataColumns
        {
            None = 0,         
            Lastname,
            Firstname,
            Department,
            Group,
            Card,
            PersonalID,
            Email,
            TAStartDate,
            PIN,
            Username,
            Calendar,
            ExternalID,
            ExportID,
            CustomField1,
            CustomField2,
            CustomField3,
            VehicleRegistrationPlate,
            ExportId = ExportID,
            ExternalId = ExternalID,
            PersonalId = PersonalID,
        }

        /// <summary>
        /// Stored as a number in "ExternalEventProcessorEndpointResponseContent", so AlwaysFunNone
        /// is "0" and FunPulseIfAccess is "1".
        /// </summary>
        public enum ExternalEventProcessorEndpointResponseContent
        {
            AlwaysFunNone,
            FunPulseIfAccess,
            AccessesForUser = FunPulseIfAccess,
        }

        /// <summary>
        /// Reading the column lists through UserDataColumns: "1,2,3" is Lastname, Firstname,
        /// Department, and "2,1,6,5,4,3" is Firstname, Lastname, PersonalID, Card, Group,
        /// Department.
        /// </summary>
        public const string DEFAULT_InterfaceGroupsUsersDataTable = "1,2,3";
        public const string DEFAULT_InterfaceGroupsUsersDataHover = "2,1,6,5,4,3";
        public const string DEFAULT_InterfaceTAUsersDataTable = "1,2,6,3";
        public const string DEFAULT_InterfaceTAUsersDataHover = "2,1,6,5,4,3";
        /// <summary>
        /// Stays null until an instance is constructed or Load runs.
        /// </summary>
        static public Encoding TAExportsCharSet = null;
        public const string DEFAULT_InterfaceReportsUsersDataTable = "1,2,4,3";
        public const string DEFAULT_InterfaceReportsUsersDataHover = "2,1,6,5,4,3";
        public const string DEFAULT_InterfaceUsersUsersDataTable = "1,2,6,5,4,3";
        public const string DEFAULT_InterfaceUsersUsersDataHover = "2,1,6,5,4,3";

        /// <summary>
        /// Each entry is a stored setting key, spelled exactly as the reads and form builders in
        /// this class use it. A renamed key here no longer matches the stored data.
        /// </summary>
        public static string[] TAKitSettingKeys = new string[]
        {
            "DefaultLanguage",
            "company_name",
            "company_address",
            "company_vatid",
            "e_mail",
            "company_regnum",
            "codeks_service_hostname",
            "active_directory_authentication",
            "ad_authentication_over_ssl",
            "ad_fallback_authentication",
            "codeks_service_domain",
            "MandatoryEncryptionLogin",
            "EnableAccessRevisions",
            "PresentInRoomMode",
            "AdvancedHierarchicalAPBMode",
            "NightWork",
            "NightWorkNewDay",
            "taLockEditingMonth",
            "taAutoLockEditing",
            "taAutoLockEditingDay",
            "taMandatoryReasonForChanges",
            "taCountSecondLunch",
            "taExportsCharSet",
            "taEnableSendReportOnGenerate",
            "taRequireExactMobileLocation",
            "taIntervalsStrictMode",
            "taShowPresenceOnController",
            "taShowDailyNotesAboveTimeline",
            "taDisableDailyNotesForReadonlyUsers",
            "taDisableMonthlyRemarksForReadonlyUsers",
            "taDisableYearlyRemarksForReadonlyUsers",
            "eBolTriggerInterval",
            "eBolWeeklyTriggerDayOfWeek",
            "eBolRequestDelay",
            "eBolLimitToWorkObligation",
            "eVemCertificateThumbprint",
            "eBolGetForAllCompanyBranches",
            "eBolCompanyBranchNumbers",
            "taDisableReportsForReadonlyUsers",
            "taShowSaldo",
            "taShowLeave",
            "taEntryLcdContentLine1",
            "taEntryLcdContentLine2",
            "taEntryLcdContentLine3",
            "taEntryLcdContentLine4",
            "taEntryLcdContentLine5",
            "taEntryLcdContentLine6",
            "taEntryLcdContentLine7",
            "taEntryLcdContentLine8",
            "taExitLcdContentLine1",
            "taExitLcdContentLine2",
            "taExitLcdContentLine3",
            "taExitLcdContentLine4",
            "taExitLcdContentLine5",
            "taExitLcdContentLine6",
            "taExitLcdContentLine7",
            "taExitLcdContentLine8",
            "taGeneralIntervalStartLcdContentLine1",
            "taGeneralIntervalStartLcdContentLine2",
            "taGeneralIntervalStartLcdContentLine3",
            "taGeneralIntervalStartLcdContentLine4",
            "taGeneralIntervalStartLcdContentLine5",
            "taGeneralIntervalStartLcdContentLine6",
            "taGeneralIntervalStartLcdContentLine7",
            "taGeneralIntervalStartLcdContentLine8",
            "taGeneralIntervalEndLcdContentLine1",
            "taGeneralIntervalEndLcdContentLine2",
            "taGeneralIntervalEndLcdContentLine3",
            "taGeneralIntervalEndLcdContentLine4",
            "taGeneralIntervalEndLcdContentLine5",
            "taGeneralIntervalEndLcdContentLine6",
            "taGeneralIntervalEndLcdContentLine7",
            "taGeneralIntervalEndLcdContentLine8",
            "taInfoPresentLcdContentLine1",
            "taInfoPresentLcdContentLine2",
            "taInfoPresentLcdContentLine3",
            "taInfoPresentLcdContentLine4",
            "taInfoPresentLcdContentLine5",
            "taInfoPresentLcdContentLine6",
            "taInfoPresentLcdContentLine7",
            "taInfoPresentLcdContentLine8",
            "taInfoNotPresentLcdContentLine1",
            "taInfoNotPresentLcdContentLine2",
            "taInfoNotPresentLcdContentLine3",
            "taInfoNotPresentLcdContentLine4",
            "taInfoNotPresentLcdContentLine5",
            "taInfoNotPresentLcdContentLine6",
            "taInfoNotPresentLcdContentLine7",
            "taInfoNotPresentLcdContentLine8",
            "mail_port",
            "mail_host",
            "mail_username",
            "mail_password",
            "mail_options",
            "mail_authentication_method",
            "mail_sender",
            "mail_name",
            "mail_do_not_send_links",
            "ignore_present",
            "mail_send_on_request",
            "mail_send_on_approval_or_rejection",
            "leave_announces_days_in_advance",
            "leave_announces_days_in_advance_to_cancel",
            "leave_announces_cancel_approved_requests",
            "leave_announces_approve_cancellation_of_approved_requests",
            "leave_announces_replacement_functionality",
            "leave_announces_middle_addressee_functionality",
            "leave_announces_uniform_leave",
            "leave_announces_confirmation_action",
            "permits_days_in_advance",
            "permits_days_in_advance_to_cancel",
            "permits_cancel_approved_requests",
            "permits_approve_cancellation_of_approved_requests",
            "mail_include_ics_calendar_attachement",
            "mail_ics_notify_pending_announcements",
            "mail_ics_use_method_request_for_changes",
            "overtime_announces_days_in_advance",
            "overtime_announces_days_in_advance_to_cancel",
            "overtime_announces_cancel_approved_requests",
            "overtime_announces_approve_cancellation_of_approved_requests",
            "ta_corrections_days_in_advance",
            "ta_corrections_days_in_advance_to_cancel",
            "DefaultFingerEnrollmentPlace",
            // Password requirements
            "password_min_characters",
            "password_max_characters",
            "password_max_same_characters",
            "password_must_contain_capital_letter",
            "password_must_contain_special_character",
            "password_dont_allow_simple_passwords",
            "password_required_security_level",
            // 2 factor authentication settings
            "2fa_login_enabled_users",
            "2fa_login_enabled_admins",
            "2fa_login_provider"
        };

        /// <summary>
        /// Key set for the apartment kit. It shares the company and mail keys with the list above
        /// and adds the hotel and table-sending keys.
        /// </summary>
        public static string[] ApartmentKitSettingKeys = new string[]
        {
            "DefaultLanguage",
            "company_name",
            "company_address",
            "company_vatid",
            "e_mail",
            "codeks_service_hostname",
            "codeks_service_domain",
            "mail_port",
            "mail_host",
            "mail_username",
            "mail_password",
            "mail_options",
            "mail_authentication_method",
            "mail_sender",
            "mail_name",
            "mail_do_not_send_links",
            "ignore_present",
            "mail_send_on_request",
         
            "hotelDefaultReservationStart",
            "hotelDefaultReservationEnd",
            "hotelGuestCodeLength",
            "hotelCodeMailContent",
            "hotelEmailSendType",
            
            "AutomaticTableSendingMode",
            "AutomaticTableSendingTriggerPeriod",
            "AutomaticTableSendingFixedTimes",
            "AutomaticTableSendingSoundSignal"
        };
        

        #nullable enable
        /// <summary>
        /// Load always sets this to 1.
        /// </summary>
        public static int CodeksSystemId = 0;
        public static PelmeRia.AutomaticTableSending AutomaticTableSendingMode = PelmeRia.AutomaticTableSending.Disabled;
        public static int AutomaticTableSendingTriggerPeriod = 30;
        /// <summary>
        /// Initial fallback used by Load when the key is missing. GetAppSettings joins it as
        /// "0,720" for the form default.
        /// </summary>
        public static int[] AutomaticTableSendingFixedTimes = [0, 720];
        public static bool AutomaticTableSendingSoundSignal = false;
        public static bool ImportUsers = false;
        public static int ImportUsersPeriod = 0;
        public static string ImportUsersFilePath = string.Empty;
        public static int ImportUsersDefaultGroup = 0;
        public static bool ImportUsersAutoSendTables = false;
        public static bool ImportMessages = false;
        public static int ImportMessagesPeriod = 0;
        public static string ImportMessagesFilePath = string.Empty;
        public static bool ExportHardwareEvents = false;
        public static int ExportHardwareEventsPeriod = 0;
        public static string ExportHardwareEventsFilePath = string.Empty;
        public static int ExportHardwareEventsMaxPerFile = 0;
        public static int[] ExportHardwareEventsFilterKeyCodes = new int[0];
        public static int ExportHardwareEventsLastEventId = 0;
        public static string UsersTableFilteringPrefix = "%";

        #nullable restore

        /// <summary>
        /// Shared logger that records save refusals before the exception is thrown.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        public SettingsRepository()
        {
            // On .NET the windows code pages are only available after CodePagesEncodingProvider is
            // registered. The registration must come before the lookup below.
#if NET
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
#endif
            TAExportsCharSet = JUtils.GetEncoding("windows-1250");
        }

        static public List<Setting> All()
        {
            // Returns every stored setting unfiltered. Deleted entries and SETT1NK-prefixed keys
            // are included, unlike in AllSettings.
            return FentevoObjectCollection<Setting>.GetAll();
        }

        static public List<Setting> AllSettings()
        {
            List<Setting> retVal = new List<Setting>();
            List<Setting> settings = FentevoObjectCollection<Setting>.GetAll();
                       
            foreach(Setting setting in settings)
            {
                // Deleted entries and keys that start with "SETT1NK" are left out. The length test
                // keeps Substring from throwing on keys shorter than seven characters. A key that
                // is exactly "SETT1NK" is kept, because only longer keys are compared.
                if (!setting.Deleted && (setting.Key.Length <= 7 || ((setting.Key.Length > 7) && ( setting.Key.Substring(0, 7) != "SETT1NK"))))
                    retVal.Add(setting);
            }

            // This entry and the next are computed from timetable state on every call and are
            // never stored. Their values are lower-case "true" or "false", the same form that
            // SetValue(bool) writes.
            Setting twoTypesOfLunch = new Setting();
            twoTypesOfLunch.Key = "taShowTwoTypesOfLunch";
            twoTypesOfLunch.Value = TimetablesRepository.ShowTwoTypesOfLunch().ToString().ToLower();
            retVal.Add(twoTypesOfLunch);

            Setting lunchInMinutes = new Setting();
            lunchInMinutes.Key = "taShowSecondLunchInMinutes";
            lunchInMinutes.Value = TimetablesRepository.ShowSecondLunchInMinutes().ToString().ToLower();
            retVal.Add(lunchInMinutes);

            return retVal;
        }

        /// <summary>
        /// initialise settings
        /// </summary>
        static public void Load()
        {
            
            CodeksSystemId = 1;

            // With licence (11, 0), a missing mode falls back to TriggerPeriod and a missing
            // period to 0. Without it, a missing key keeps whatever the static field currently
            // holds, which starts as Disabled and 30.
            if (CodeksConfigManager.haveLicense(11, 0))
            {
                AutomaticTableSendingMode = GetValue<PelmeRia.AutomaticTableSending>("AutomaticTableSendingMode", PelmeRia.AutomaticTableSending.TriggerPeriod);
                AutomaticTableSendingTriggerPeriod = GetValue("AutomaticTableSendingTriggerPeriod", 0);
                // Fixed times and the sound signal fall back to their current static values in
                // both branches. A key removed after an earlier Load therefore keeps the
                // previously loaded value rather than returning to [0, 720] and false.
                AutomaticTableSendingFixedTimes = GetValue("AutomaticTableSendingFixedTimes", AutomaticTableSendingFixedTimes);
                AutomaticTableSendingSoundSignal = GetValue("AutomaticTableSendingSoundSignal", AutomaticTableSendingSoundSignal);
            }
            else
            {
                AutomaticTableSendingMode = GetValue<PelmeRia.AutomaticTableSending>("AutomaticTableSendingMode", AutomaticTableSendingMode);
                AutomaticTableSendingTriggerPeriod = GetValue("AutomaticTableSendingTriggerPeriod", AutomaticTableSendingTriggerPeriod);
                AutomaticTableSendingFixedTimes = GetValue("AutomaticTableSendingFixedTimes", AutomaticTableSendingFixedTimes);
                AutomaticTableSendingSoundSignal = GetValue("AutomaticTableSendingSoundSignal", AutomaticTableSendingSoundSignal);
            }
            // These fields do not keep earlier values. A missing or unparsable key resets them to
            // false, 0 or an empty path on every Load.
            ImportUsers = GetValue("ImportUsers", false);
            ImportUsersPeriod = GetValue("ImportUsersPeriod", 0);
            ImportUsersFilePath = GetValue("ImportUsersFilePath", string.Empty);
            ImportUsersDefaultGroup = GetValue("ImportUsersDefaultGroup", 0);
            ImportUsersAutoSendTables = GetValue("ImportUsersAutoSendTables", false);
            ImportMessages = GetValue("ImportMessages", false);
            ImportMessagesPeriod = GetValue("ImportMessagesPeriod", 0);
            ImportMessagesFilePath = GetValue("ImportMessagesFilePath", string.Empty);
            ExportHardwareEvents = GetValue("ExportHardwareEvents", false);
            ExportHardwareEventsPeriod = GetValue("ExportHardwareEventsPeriod", 0);
            ExportHardwareEventsFilePath = GetValue("ExportHardwareEventsFilePath", string.Empty);
            ExportHardwareEventsMaxPerFile = GetValue("ExportHardwareEventsMaxPerFile", 0);
            // When "starts with" filtering is on, the prefix is empty. Otherwise it is "%", the
            // initial value of the field.
            UsersTableFilteringPrefix = GetValue("UsersTableFilteringStartsWith", false) ? "" : "%";

            List<int> kc = [];
            // Empty items are dropped and non-numeric items are skipped. For example, "3,,7,x"
            // yields [3, 7], and a missing key yields an empty array.
            foreach (string eventCodeStr in GetValue("ExportHardwareEventsFilterKeyCodes", string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(eventCodeStr, out int eventCode))
                {
                    kc.Add(eventCode);
                }
            }

            // Each key created here goes through SetValue, which saves it and then calls Load
            // again, so this method re-enters itself. The nesting ends because each key is stored
            // before the reload, so the next pass finds it and creates nothing.
            CreateSettingsIfNotPresent();

            // The filter codes are assigned only after the creation step, so the list parsed by
            // this call is the one left in place even when that step re-entered Load.
            ExportHardwareEventsFilterKeyCodes = [.. kc];
            ExportHardwareEventsLastEventId = GetValue("ExportHardwareEventsLastEventId", 0);

            // The code-pages provider is registered here as well, so the windows-125x names
            // resolve even when Load runs before any instance has been constructed.
#if NET
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
#endif
            TAExportsCharSet = JUtils.GetEncoding(GetValue("taExportsCharSet", "windows-1250"));            
        }

        public static void CreateSettingsIfNotPresent()
        {
            CreateSettingIfNotExists("taRequireExactMobileLocation", "false");
            CreateSettingIfNotExists("cmCardByteOrder", "0");
            CreateSettingIfNotExists("EnableAccessRevisions", "false");
            CreateSettingIfNotExists("DefaultRegionId", "0");
            CreateSettingIfNotExists("CardNumberLength", ((int)CardNumberLength.FourBytes).ToString("d"));
        }

        public static void CreateSettingIfNotExists(string keyword, string defaultValue)
        {
            if (GetSetting(keyword) == null)
            {
                SetValue(keyword, defaultValue);
            }
        }

        /// <summary>
        /// Null input is ignored. Otherwise the list is validated and written, mail and TA settings
        /// are reloaded, live config values are refreshed, and hardware processing is switched if
        /// communication was toggled.
        /// </summary>
        public static void SaveSettings(List<Setting> list)
        {
            if (list == null)
                return;

            bool commStateUpdated = false;

            // Several gate-opener buttons mapped to the same keypad code are refused. For example,
            // two buttons both set to "5" abort the save, while any number of buttons left at ""
            // pass, because empty values are filtered out first.
            var duplicateFifoButtonValues = list
            .Where(o => CodeksConfigManager.FifoButtons.Keys.Contains(o.Key)) // only test FIFO aka gate access openers buttons
            .Where(o => !string.IsNullOrEmpty(o.Value)) // ignore empty strings
            .GroupBy(o => o.Value)
            .Where(g => g.Count() > 1) // more than 1 FIFO button with the same value
            .Select(g => g.Key)
            .ToList();

            // This check runs before the save loop, so a duplicate rejects the whole list and
            // nothing from it is stored.
            if (duplicateFifoButtonValues.Any())
            {
                string errMessage = "Duplicate FIFO button values found: " + string.Join(", ", duplicateFifoButtonValues);
                log.LogMessage(Message.SETT_ERR_SAVE, errMessage, "");
                throw new Exception(errMessage);
            }
            

            // Validation runs per entry inside the same loop that saves. An exception on a later
            // entry leaves earlier entries in the list already saved and skips the reload steps
            // after the loop.
            foreach (Setting setting in list)
            {
                if (setting.Key == "taLockEditingMonth")
                {
                    // Only an exact four-digit year, a dash and a two-digit month parse, using the
                    // invariant culture. A value with a day appended, or a one-digit month, is
                    // rejected.
#if NET
                    if (!DateOnly.TryParseExact(setting.Value, "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _))
#else
                    if (!DateTime.TryParseExact(setting.Value, "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _))
#endif
                    {
                        string errMessage = "Invalid locked editing month, required format: YYYY-MM";
                        log.LogMessage(Message.SETT_ERR_SAVE, errMessage, "");
                        throw new Exception(errMessage);
                    }
                }

                if (setting.Key == "taAutoLockEditingDay")
                {
                    // An empty value gets its own message. Without this check it would fail the
                    // range test below with a message that shows a blank day.
                    if (string.IsNullOrEmpty(setting.Value))
                    {
                        string errMessage = "Day of month to automatically lock editing cannot be empty";
                        log.LogMessage(Message.SETT_ERR_SAVE, errMessage, "");
                        throw new Exception(errMessage);
                    }

                    // Both bounds are inclusive, so 1 and 31 are accepted and 0 and 32 are not.
                    // The check does not depend on how many days a given month has.
                    if (!int.TryParse(setting.Value, out int day) || day < 1 || day > 31)
                    {
                        string errMessage = "Invalid day of month to automatically lock editing: " + setting.Value + ", valid range: 1 - 31";
                        log.LogMessage(Message.SETT_ERR_SAVE, errMessage, "");
                        throw new Exception(errMessage);
                    }
                }

                if (setting.Key == "MandatoryEncryptionLogin" && setting.Value == "true")
                {
                    //AD authentication and encryption of the password over mandatory encryption can not be used simultaneously
                    bool adAutentication = CodeksConfigManager.isADAuthentication;
                    Setting adAuthentication = list.Find(s => s.Key == "active_directory_authentication");
                    if (adAuthentication != null)
                    {
                        adAutentication = adAuthentication.Value == "true";
                    }
                    if (adAutentication)
                    {
                        log.LogMessage(Message.SETT_ERR_SAVE, "\"Mandatory encryption of passwords when logging in\" can not be used alongside \"Authenticate users with Active directory\"", "");
                        throw new Exception("\"Mandatory encryption of passwords when logging in\" can not be used alongside \"Authenticate users with Active directory\"");
                    }
                }
                else if (setting.Key == "DisableCommunication")
                {
                    // The change is detected against the configuration value before it is
                    // overwritten further down. The comparison has to happen here, before
                    // DisableCommunication is reloaded.
                    bool newVal = setting.Value == "true";
                    if (CodeksConfigManager.DisableCommunication != newVal)
                    {
                        commStateUpdated = true;
                    }
                }
                else if (setting.Key == "eBolRequestDelay")
                {
                    // Both limits are inclusive (500 and 10000 pass), and a non-numeric value is
                    // refused the same way as one out of range.
                    if (!int.TryParse(setting.Value, out int val) || (val < 500) || (val > 10000))
                    {
                        log.LogMessage(Message.SETT_ERR_SAVE, "Zakasnitev med klici spletnih metod eBol mora biti med 500 ms in 10000 ms", "");
                        throw new Exception("Zakasnitev med klici spletnih metod eBol mora biti med 500 ms in 10000 ms");
                    }
                }
                else if (setting.Key == "IpCameraFilenameFormat")
                {
                    // No file extension will be added automatically. Report and close the dialog.
                    if (JDirectory.DoesFilenameContainProhibitedCharacters(setting.Value) || !EventImagesRepository.IsImageFilenameFormatValid(setting.Value))
                    {
                        log.LogMessage(Message.SETT_ERR_SAVE, "IP Camera filename format contains prohibited characters or unknown {} variables!", "");
                        throw new Exception("IP Camera filename format contains prohibited characters or unknown {} variables!");
                    }
                }

                // An entry whose Value and ExtendedValue are both null is skipped and leaves the
                // stored setting as it is. An entry with only ExtendedValue set is still written,
                // and its Value is stored as null.
                if (setting.Value == null && setting.ExtendedValue == null)
                {
                    continue;
                }

                // A key that is not stored yet comes back as a new, unsaved Setting that already
                // carries the incoming value. The Save call below is what first creates it in the
                // store.
                Setting tmpSetting = GetSetting(setting.Key, setting.Value);

                // Entries whose protected value and extended value already equal the incoming pair
                // cause no write. Resubmitting the whole form only touches the keys that changed.
                if (tmpSetting.ProtectedValue == setting.Value && tmpSetting.ProtectedExtendedValue == setting.ExtendedValue)
                {
                    continue;
                }

                tmpSetting.Key = setting.Key;
                tmpSetting.ProtectedValue = setting.Value;
                tmpSetting.ProtectedExtendedValue = setting.ExtendedValue;

                FentevoObjectCollection<Setting>.Save(tmpSetting);
            }

            // Mail configuration is rebuilt only after every entry has been written, so it sees
            // the new host, port and credential values together.
            CodeksConfigManager.ConfigureMailManager();

            TASettings.Load();
            
            CodeksConfigManager.codeksDefaultLanguage = GetValue("DefaultLanguage", "en");
            CodeksConfigManager.HotelEmailSendingMode = GetValue("hotelEmailSendType", "Manual");
            CodeksConfigManager.FrontDeskAutomaticVisitorRemoval = GetValue("FrontDeskAutomaticGuestRemoval", false);
            CodeksConfigManager.AdvancedHierarchicalAPBMode = GetValue("AdvancedHierarchicalAPBMode", false);
            CodeksConfigManager.ShowPresenceOnController = GetValue("taShowPresenceOnController", false);
            CodeksConfigManager.DisableCommunication = GetValue("DisableCommunication", false);
            CodeksConfigManager.RemoveLunchOrdersOnAbsencePresence = GetValue("RemoveLunchOrdersOnAbsencePresence", false);
            CodeksConfigManager.CompanyName = GetValue("company_name", string.Empty);
            CodeksConfigManager.CompanyAddress = GetValue("company_address", string.Empty);
            CodeksConfigManager.CompanyVATId = GetValue("company_vatid", string.Empty);
            CodeksConfigManager.CompanyRegistrationNumber = GetValue("company_regnum", string.Empty);
            CodeksConfigManager.ContactEmail = GetValue("e_mail", string.Empty);
            CodeksConfigManager.CountryIndex = GetValue("country_index", 201);

            // Operation processing is started or stopped only when the flag actually changed in
            // this save. It runs after the config value above has been refreshed, so the branch
            // reads the new state.
            if (commStateUpdated)
            {                
                if (CodeksConfigManager.DisableCommunication)
                    HardwareManager.Instance.FENVIRO.StopOperationProcessing();
                else
                    HardwareManager.Instance.FENVIRO.StartOperationProcessing();
            }

            // Load runs last so the static import, export and table-sending fields reflect what
            // was just stored.
            Load();
        }
        
        /// <summary>
        /// returns specific setting value
        /// </summary>
        /// <param name="key"> key </param>
        /// <returns> string </returns>
        public static string? GetValue(string key)
        {
            Setting? setting = GetSetting(key);

            return setting?.Value;
        }

        public static string GetValue(string key, string defaultValue)
        {
            Setting? setting = GetSetting(key);

            // A stored null falls back to the default just as a missing key does; an empty string
            // is returned as is.
            return setting?.Value ?? defaultValue;
        }

        public static bool GetValue(string key, bool defaultValue)
        {
            Setting? setting = GetSetting(key);

            // bool.TryParse ignores case, so "True" and "true" both read as true. Anything else,
            // including a missing key, returns the default.
            if (bool.TryParse(setting?.Value, out bool valueParsed)) return valueParsed;

            return defaultValue;
        }

        public static int GetValue(string key, int defaultValue)
        {
            Setting? setting = GetSetting(key);

            // A missing key, an empty string or a non-integer such as "1.5" all return the
            // default.
            if (int.TryParse(setting?.Value, out int valueParsed)) return valueParsed;

            return defaultValue;
        }

        /// <summary>
        /// A missing key returns the default. A stored empty string does not: it splits to one
        /// empty item that fails to parse, so the result is an empty array. For example, "0,720,x"
        /// gives [0, 720].
        /// </summary>
        public static int[] GetValue(string key, int[] defaultValue)
        {            
            Setting? setting = GetSetting(key);

            if (setting?.Value == null) return defaultValue;

            List<int> retVal = [];

            foreach (string valS in setting.Value.Split(','))
            {
                if (int.TryParse(valS, out int val)) retVal.Add(val);
            }

            return [.. retVal];            
        }

        public static decimal GetValue(string key, decimal defaultValue)
        {            
            Setting? setting = GetSetting(key);

            // Commas are turned into dots, so "1,5" reads as 1.5. Only a decimal point is allowed,
            // so a sign, thousands separators or surrounding spaces make the parse fail and return
            // the default. For example, "-1" gives the default.
            if (decimal.TryParse(setting?.Value?.Replace(',', '.'), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo, out decimal valueParsed)) return valueParsed;

            return defaultValue;
        }

        public static DateTime GetValue(string key, DateTime defaultValue)
        {
            Setting? setting = GetSetting(key);

            // Parsing uses the current culture. Values written by SetValue(DateTime) use the
            // sortable "s" pattern, which parses back in any culture.
            if (DateTime.TryParse(setting?.Value, out DateTime valueParsed)) return valueParsed;

            return defaultValue;
        }

        public static T GetValue<T>(string key, T defaultValue = default ) where T : struct, Enum
        {           
            Setting? setting = GetSetting(key);

            // Enum.TryParse accepts either a member name or a number. IsDefined then rejects
            // numbers that are not a member, so a stored "99" falls back to the default instead of
            // yielding an undefined value.
            if (!Enum.TryParse<T>(setting?.Value, out T value)) return defaultValue;
            if (!Enum.IsDefined(typeof(T), value)) return defaultValue;

            return value;                       
        }

        public static string GetExtendedValue(string key, string defaultValue)
        {
            Setting? setting = GetSetting(key);

            // Long text such as mail templates lives in ExtendedValue, not Value. Reading Value
            // for those keys returns something else.
            return setting?.ExtendedValue ?? defaultValue;
        }

        /// <summary>
        /// Single lookup by Key used by every read and write in this class.
        /// </summary>
        public static Setting? GetSetting(string key)
        {
            return FentevoObjectCollection<Setting>.GetOneByPropertyIfSet("Key", key);
        }

        /// <summary>
        /// When the key is missing, the result is a new, unsaved Setting with both Value and
        /// ExtendedValue set to the default. Form defaults built this way are only stored once
        /// SaveSettings receives them.
        /// </summary>
        public static Setting GetSetting(string key, string defaultValue)
        {
            Setting? setting = GetSetting(key);
            if (setting == null)
            {
                setting = new Setting();
                setting.Key = key;
                setting.Value = defaultValue;
                setting.ExtendedValue = defaultValue;
            }
            return setting;
        }

        public static void SetValue(string key, bool value)
        {
            // The value is stored lower-case so it matches the "true"/"false" literals that the
            // form defaults and string comparisons in this class use.
            SetValue(key, value.ToString().ToLower());
        }

        public static void SetValue(string key, int value)
        {
            SetValue(key, value.ToString());
        }

        public static void SetValue(string key, decimal value)
        {
            // The invariant culture always writes a dot, for example "1.5", which
            // GetValue(decimal) reads back.
            SetValue(key, value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
        }

        public static void SetValue(string key, DateTime value)
        {
            // The "s" pattern has a fixed, culture-independent layout, so the stored text reads
            // back the same on any server locale.
            SetValue(key, value.ToString("s"));
        }

        public static void SetValue<T>(string key, T value = default) where T : struct, Enum
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be of enumeration type!");
            // The enum is stored as its number, for example "1" rather than the member name.
            // GetValue<T> accepts that number back.
            SetValue(key, value.ToString("d"));
        }

        /// <summary>
        /// Only Value is written here, and ExtendedValue keeps its stored content. Every call saves
        /// and then runs a full Load, so changing many keys one by one reloads each time;
        /// SaveSettings writes a batch with a single reload.
        /// </summary>
        public static void SetValue(string key, string value)
        {
            Setting? setting = GetSetting(key);
            if (setting == null)
            {
                setting = new Setting();
                setting.Key = key;
                setting.Value = value;
            }
            else
            {
                setting.Value = value;
            }

            FentevoObjectCollection<Setting>.Save(setting);
            Load();
        }

        /// <summary>
        /// Writes both parts and then reloads, like the single-value overload.
        /// </summary>
        public static void SetValue(string key, string value, string extendedValue)
        {
            Setting? setting = GetSetting(key);
            if (setting == null)
            {
                setting = new Setting();
                setting.Key = key;
                setting.Value = value;
                setting.ExtendedValue = extendedValue;
            }
            else
            {
                setting.Value = value;
                setting.ExtendedValue = extendedValue;
            }

            FentevoObjectCollection<Setting>.Save(setting);
            Load();
        }


        /// <summary>
        /// Returns false when no setting with that key exists, and true after deleting one.
        /// </summary>
        public static bool DeleteSetting(string key)
        {
            Setting? tmp = FentevoObjectCollection<Setting>.GetOneByPropertyIfSet("Key", key);
            if (tmp != null)
            {
                FentevoObjectCollection<Setting>.Delete(tmp, true);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Only Key and Value are carried over; ExtendedValue is not part of a pair.
        /// </summary>
        public static void settingListToPairList(List<Setting> settingList, out List<pair> pairList)
        {
            pairList = new List<pair>();

            pair pr = new pair();
            foreach (Setting setting in settingList)
            {
                pr = new pair();
                pr.value = setting.Value;
                pr.key = setting.Key;

                pairList.Add(pr);
            }
        }

        /// <summary>
        /// The settings produced have no ExtendedValue. A pair with a null value therefore turns
        /// into an entry that SaveSettings skips.
        /// </summary>
        public static void pairListToSettingList(List<pair> pairList, out List<Setting> settingList)
        {
            settingList = new List<Setting>();

            Setting tmpSetting = new Setting();

            foreach (pair pr in pairList)
            {
                tmpSetting = new Setting();
                tmpSetting.Key = pr.key;
                tmpSetting.Value = pr.value;
                settingList.Add(tmpSetting);
            }
        }

        /// <summary>
        /// Keys are matched without regard to case. Empty values leave the ref argument unchanged,
        /// and when a key repeats, the last non-empty value wins.
        /// </summary>
        public static void getDataFromSettings(List<Setting> data, ref string company,  ref string contact, ref string country)
        {
            foreach (Setting s in data)
            {
                if (s.Key.ToLower() == "e_mail" && s.Value != "")
                    contact = s.Value;
                else if (s.Key.ToLower() == "country" && s.Value != "")
                    country = s.Value;
                else if (s.Key.ToLower() == "company_name" && s.Value != "")
                    company = s.Value;
            }
        }

        /// <summary>
        /// Builds the licence-dependent tabs into settingsTabs. Every basic grid goes into
        /// settingsTabs[0], whichever tab the caller passed first. A new "takit_program_settings"
        /// tab is created only when the list is empty.
        /// </summary>
        public static void GetAppSettings(List<SettingsTab> settingsTabs, string language)
        {
            //  Basic settings

            if (settingsTabs.Count == 0)
            {
                SettingsTab takit = new SettingsTab("takit_program_settings");
                settingsTabs.Add(takit);
            }

            SettingsGrid grid = new SettingsGrid("takit_language");
            Setting? setting = GetSetting("DefaultLanguage", "en");
            SettingParam param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "takit_language", setting.Value, "", 0, 0, 0);
            param.SelectItems = new List<SettingParamSelectValue>();
            foreach (KeyValuePair<string, string> pair in TranslationManager.supportedLanguages)
            {
                param.SelectItems.Add(new SettingParamSelectValue(pair.Value, pair.Key));
            }
            grid.SettingParams.Add(param);
            settingsTabs[0].SettingGrids.Add(grid);
            
            grid = new SettingsGrid("mm_company_data");
            setting = GetSetting("company_name", string.Empty);
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "mm_company", setting.Value, "");
            grid.SettingParams.Add(param);
            
            setting = GetSetting("company_address", string.Empty);
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "takit_company_address", setting.Value, "");
            grid.SettingParams.Add(param);
            
            setting = GetSetting("company_vatid", string.Empty);
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "takit_company_taxid", setting.Value, "");
            grid.SettingParams.Add(param);

            
            setting = GetSetting("company_regnum", string.Empty);
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "company_reg_num", setting.Value, "");
            grid.SettingParams.Add(param);
            settingsTabs[0].SettingGrids.Add(grid);

            // codeks service
            grid = new SettingsGrid("csm_codeks_service_host_name");
            // A blank stored host name is shown as the machine name. The replacement is only made
            // on the form object and is not saved.
            setting = GetSetting("codeks_service_hostname", System.Environment.MachineName);
            if (setting.Value.Trim() == "")
                setting.Value = System.Environment.MachineName;
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "csm_codeks_service_host_name", setting.Value, "");
            grid.SettingParams.Add(param);
            settingsTabs[0].SettingGrids.Add(grid);

            // Login settings
            grid = new SettingsGrid("mm_login");

            // Authenticate with AD
            setting = GetSetting("active_directory_authentication", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_authenticate_with_ad", setting.Value, "");
            grid.SettingParams.Add(param);
            
            // force SSL authentication
            setting = GetSetting("ad_authentication_over_ssl", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_ad_authentication_over_ssl", setting.Value, "");
            grid.SettingParams.Add(param);
            
            // fallback offline authentication
            setting = GetSetting("ad_fallback_authentication", "true");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_ad_fallback_authentication", setting.Value, "");
            grid.SettingParams.Add(param);

            // codeks service
            setting = GetSetting("codeks_service_domain", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "csm_codeks_service_domain", setting.Value, "");
            grid.SettingParams.Add(param);

            
            if (CodeksConfigManager.haveLicense(5, 0))
            {
                // Enable username and card login
                setting = GetSetting("ta_enable_user_card_login", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_enable_user_card_login", setting.Value, "");
                grid.SettingParams.Add(param);
            }
            
            // Encryption
            setting = GetSetting("MandatoryEncryptionLogin", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "mm_mandatory_encryption_login", setting.Value, "");
            grid.SettingParams.Add(param);

            // Client session inactivity timeout
            setting = GetSetting("ClientSessionInactivityTimeout", Convert.ToString(CodeksConfigManager.ClientSessionInactivityTimeout.TotalMinutes));
            param = new SettingParam(SettingParamTypes.Time, setting.Key, "mm_client_inactivity_timeout", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("2fa_login_enabled_users", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "mm_enable_2fa_login", setting.Value, "");
            grid.SettingParams.Add(param);

            // 2fa admins
            setting = GetSetting("2fa_login_enabled_admins", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "mm_enable_2fa_login_admins", setting.Value, "");
            grid.SettingParams.Add(param);

            // 2fa method
            setting = GetSetting("2fa_login_provider", "0");
            // "0" selects e-mail and "1" selects TOTP; the stored value is the string, not an
            // enum.
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "mm_2fa_login_method", setting.Value, "");
            param.SelectItems = new();
            param.SelectItems.Add(new SettingParamSelectValue("E-mail", "0"));
            param.SelectItems.Add(new SettingParamSelectValue("TOTP", "1"));
            grid.SettingParams.Add(param);

            setting = GetSetting("MinimumPinAndCodeLength", "0");
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "mm_minimum_length_of_keypad_and_pin_code", setting.Value, "");
            param.SelectItems = new();
            param.SelectItems.Add(new SettingParamSelectValue("4", "4"));
            param.SelectItems.Add(new SettingParamSelectValue("5", "5"));
            param.SelectItems.Add(new SettingParamSelectValue("6", "6"));
            param.SelectItems.Add(new SettingParamSelectValue("7", "7"));
            param.SelectItems.Add(new SettingParamSelectValue("8", "8"));
            grid.SettingParams.Add(param);

            settingsTabs[0].SettingGrids.Add(grid);

            // Remote assistence
            if (
                CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0)
                )
            {
                grid = new SettingsGrid("ta_remote_help");
                setting = GetSetting("enable_remote_help", "true");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_enable_remote_help", setting.Value, "");
                grid.SettingParams.Add(param);
                settingsTabs[0].SettingGrids.Add(grid);                

                // Codeks mobility
                grid = new SettingsGrid("Codeks Mobility");

                // Stored as "0" for big endian or "1" for little endian.
                // CreateSettingsIfNotPresent guarantees that a "0" row exists.
                setting = GetSetting("cmCardByteOrder", "0");
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "cm_card_byte_order", setting.Value, "");
                param.SelectItems = new List<SettingParamSelectValue>();
                param.SelectItems.Add(new SettingParamSelectValue("Big endian", "0"));
                param.SelectItems.Add(new SettingParamSelectValue("Little endian", "1"));
                grid.SettingParams.Add(param);

                if (CodeksConfigManager.haveLicense(9, 0))
                {
                    setting = GetSetting("AllowCodeksMobilityAccess", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_enable_access_control_with_mobile_application", setting.Value, "");
                    grid.SettingParams.Add(param);
                }

                settingsTabs[0].SettingGrids.Add(grid);
                
            }
            
            grid = new SettingsGrid("hw_advanced");
            
            // Mifare sector
            if(
                CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0)
            )
            {
                setting = GetSetting("MifareClassicOffset", "512");
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "mifare_sector_used", setting.Value, "");
                grid.SettingParams.Add(param);

                // show user card and PIN
                setting = GetSetting("showUserCardAndPIN", Convert.ToString(true).ToLower());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "mm_show_user_card_and_PIN", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("AdditionalCardWithUserExceptions", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "AdditionalCardWithUserExceptions", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("MergeTimetablesFromOverlappingAccesses", "false");
                param = new(SettingParamTypes.CheckBox, setting.Key, "ac_merge_timetables_from_overlapping_accesses", setting.Value);
                grid.SettingParams.Add(param);

                // Stored as the enum number. This default matches the value that
                // CreateSettingsIfNotPresent writes when the key is missing.
                setting = GetSetting("CardNumberLength", ((int)CardNumberLength.FourBytes).ToString("d"));
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ac_card_number_length", setting.Value, "");
                param.SelectItems = new();
                param.SelectItems.Add(new SettingParamSelectValue("3B", ((int)CardNumberLength.ThreeBytes).ToString("d")));
                param.SelectItems.Add(new SettingParamSelectValue("4B", ((int)CardNumberLength.FourBytes).ToString("d")));
                param.SelectItems.Add(new SettingParamSelectValue("mm_unlimited", ((int)CardNumberLength.Unlimited).ToString("d")));
                grid.SettingParams.Add(param);

                setting = GetSetting(nameof(IntervalSendMode), ((int)IntervalSendMode.AllIntervals).ToString());
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ac_interval_send_mode", setting.Value, "");
                param.SelectItems = new();
                param.SelectItems.Add(new SettingParamSelectValue("ac_all_intervals", ((int)IntervalSendMode.AllIntervals).ToString()));
                param.SelectItems.Add(new SettingParamSelectValue("ac_only_ac_intervals", ((int)IntervalSendMode.OnlyAccessControlIntervals).ToString()));
                grid.SettingParams.Add(param);

                // Personal ID on report
                setting = GetSetting("NoPersonalIdOnReport", "true");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_no_personal_id_report", setting.Value, "");
                grid.SettingParams.Add(param);

                // Display creator on report
                setting = GetSetting("ShowCreatorOnReports", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_creator_on_reports", setting.Value, "");
                grid.SettingParams.Add(param);

                // Users table filtering behavior
                setting = GetSetting("UsersTableFilteringStartsWith", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_user_table_filter_start", setting.Value, "");
                grid.SettingParams.Add(param);

                // Default Region
                setting = GetSetting(nameof(CodeksConfigManager.DefaultRegionId), "0");
                // "0" comes first and turns regions off. The other options are region ids whose
                // labels read "Country / Region", or just the region name when the country is not
                // found.
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ac_default_region", setting.Value, "");
                param.SelectItems = new();
                param.SelectItems.Add(new SettingParamSelectValue("ac_disable_regions", "0"));

                List<Tuple<int, string>> regions = []; // id, name
                foreach (Region r in RegionsRepository.GetAll())
                {
                    string name = string.Empty;
                    
                    Country c = CountriesRepository.Get(r.CountryId);
                    if (c == null)
                    {
                        name = r.Name;
                    }
                    else
                    {
                        name = c.Name + " / " + r.Name;
                    }
                    regions.Add(Tuple.Create(r.Id, name));
                }

                // Options are sorted by the displayed label, not by id, so a region lands where
                // its country prefix places it.
                foreach (Tuple<int, string> r in regions.OrderBy(r => r.Item2))
                {
                    param.SelectItems.Add(new SettingParamSelectValue(r.Item2, r.Item1.ToString()));
                }
                
                grid.SettingParams.Add(param);

            }

            // Enable access revisions
            setting = GetSetting("EnableAccessRevisions", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_enable_access_revisions", setting.Value, "");
            grid.SettingParams.Add(param);

            // Present in room mode
            if (
                CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0)
            )
            {
                setting = GetSetting("PresentInRoomMode", "0");
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ac_present_in_room_mode", setting.Value, "");
                param.SelectItems = new List<SettingParamSelectValue>();
                param.SelectItems.Add(new SettingParamSelectValue("ta_standard", "0"));
                param.SelectItems.Add(new SettingParamSelectValue("hw_anti_pass_back", "1"));
                grid.SettingParams.Add(param);

                // Advanced HierarchicalAPB mode
                setting = GetSetting("AdvancedHierarchicalAPBMode", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ackit_advanced_global_APB_mode", setting.Value, "");
                grid.SettingParams.Add(param);


                // Disable communication
                setting = GetSetting("DisableCommunication", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_disable_communication", setting.Value, "");
                grid.SettingParams.Add(param);                
            }

            // Export Charset
#if NET
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
#endif
            setting = GetSetting("taExportsCharSet", "windows-1250");
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_exports_codepage", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("Unicode", "Unicode"));
            param.SelectItems.Add(new SettingParamSelectValue("UTF-8 with BOM", "Utf8WithBom"));
            param.SelectItems.Add(new SettingParamSelectValue("UTF-8 without BOM", "Utf8WithoutBom"));
            param.SelectItems.Add(new SettingParamSelectValue("Central European (Windows 1250) ", "windows-1250"));
            param.SelectItems.Add(new SettingParamSelectValue("Cyrillic (Windows 1251)", "windows-1251"));
            param.SelectItems.Add(new SettingParamSelectValue("Western European (Windows 1252)", "windows-1252"));
            param.SelectItems.Add(new SettingParamSelectValue("Baltic (Windows 1257) ", "windows-1257"));
            grid.SettingParams.Add(param);
            settingsTabs[0].SettingGrids.Add(grid);

            //Automatic table sending
            if (CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0))
            {
                grid = new SettingsGrid("hotel_automatic_table_sending");
                // The form default comes from the static mode that Load set, written as its enum
                // number.
                setting = GetSetting("AutomaticTableSendingMode", ((int)AutomaticTableSendingMode).ToString());
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "mm_mode", setting.Value, "");
                param.SelectItems = new List<SettingParamSelectValue>
                {
                    new SettingParamSelectValue("mm_disabled", ((int)PelmeRia.AutomaticTableSending.Disabled).ToString("d")),
                    new SettingParamSelectValue("mm_trigger_period", ((int)PelmeRia.AutomaticTableSending.TriggerPeriod).ToString("d")),
                    new SettingParamSelectValue("mm_fixed_times", ((int)PelmeRia.AutomaticTableSending.FixedTimes).ToString("d"))
                };                
                grid.SettingParams.Add(param);

                setting = GetSetting("AutomaticTableSendingTriggerPeriod", AutomaticTableSendingTriggerPeriod.ToString());
                param = new SettingParam(SettingParamTypes.Time, setting.Key, "mm_trigger_period", setting.Value, "");
                grid.SettingParams.Add(param);

                // The array is written back as a comma list, so [0, 720] becomes "0,720".
                // GetValue(int[]) parses that form.
                setting = GetSetting("AutomaticTableSendingFixedTimes", string.Join(',', AutomaticTableSendingFixedTimes));
                param = new SettingParam(SettingParamTypes.TimeList, setting.Key, "mm_fixed_times", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("AutomaticTableSendingSoundSignal", AutomaticTableSendingSoundSignal.ToString().ToLowerInvariant());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "mm_acknowledgment_of_receipt_with_a_sound_signal", setting.Value, "");
                grid.SettingParams.Add(param);

                settingsTabs[0].SettingGrids.Add(grid);
            }


            // Controller alarms
            if (
                CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0) ||
                CodeksConfigManager.haveLicense(6, 0)
            )
            {
                //// lost communication notifications
                grid = new SettingsGrid("csm_comm_lost_with_controller");

                setting = GetSetting("lost_controller_communication_warning_enabled", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_create_event_when_comm_lost_with_controller", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("lost_controller_communication_time", "10");
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "csm_lost_controller_event_time", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("lost_controller_communication_warning_repeat", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_repeat_create_event_when_comm_lost_with_controller", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("lost_controller_communication_warning_repeat_period", "1");
                param = new SettingParam(SettingParamTypes.Time, setting.Key, "csm_event_repeat_period", setting.Value, "");
                grid.SettingParams.Add(param);

                settingsTabs[0].SettingGrids.Add(grid);
            }
            
            // Password rules are shown under licence (4, 0), (5, 0) or (6, 0). Their defaults come
            // from the values currently held by TASettings.
            if (
                CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0) ||
                CodeksConfigManager.haveLicense(6, 0)
            )
            {
                grid = new SettingsGrid("settings_password_format_rules");
                setting = GetSetting("password_min_characters", TASettings.passwordMinCharacters.ToString());
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "password_too_short", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("password_max_characters", "");
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "password_too_long", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("password_max_same_characters", "");
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "password_max_same_characters", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("password_must_contain_capital_letter", true.ToString().ToLowerInvariant());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "password_must_contain_capital_letter", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("password_must_contain_special_character", true.ToString().ToLowerInvariant());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "password_must_contain_special_character", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("password_dont_allow_simple_passwords", true.ToString().ToLowerInvariant());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "password_dont_allow_simple_passwords", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("password_required_security_level", TASettings.passwordRequiredSecurityLevel.ToString());
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "password_required_security_level", setting.Value, "");
                // Only these three values are offered; the stored value is the string shown here.
                param.SelectItems = [
                    new SettingParamSelectValue("password_dont_enforce", "-1"),
                    new SettingParamSelectValue("password_secure", "3"),
                    new SettingParamSelectValue("password_very_secure", "4")
                ];

                grid.SettingParams.Add(param);
                settingsTabs[0].SettingGrids.Add(grid);
            }

            if (CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0))
            {
                grid = new SettingsGrid("settings_ip_camera");
                setting = GetSetting("IpCameraFilenameFormat", "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "ip_camera_filename_format", setting.Value, "");
                grid.SettingParams.Add(param);
                settingsTabs[0].SettingGrids.Add(grid);
            }

            if (CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0))
            {
                grid = new SettingsGrid("ac_event_priorities");
                setting = GetSetting("event_priorities_enabled", TASettings.eventPrioritiesEnabled.ToString().ToLowerInvariant());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_enable_event_priorities", setting.Value, "");
                grid.SettingParams.Add(param);
                settingsTabs[0].SettingGrids.Add(grid);
            }

            // External event processor
            if ((CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0)) &&
                CodeksConfigManager.haveLicense(7, 15))
            {

                // Shown only when (4, 0) or (5, 0) is held together with (7, 15).
                grid = new SettingsGrid("hw_external_event_processor");
                setting = GetSetting("EnableExternalEventProcessor", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "enable_external_event_processor", setting.Value, "");
                grid.SettingParams.Add(param);


                setting = GetSetting("ExternalEventProcessorURL", "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "external_processor_api_url", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ExternalEventProcessorClientId", "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "external_processor_client_id", setting.Value, "");
                grid.SettingParams.Add(param);                

                setting = GetSetting("ExternalEventProcessorUserIdField", "PersonalId");
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "external_processor_userid_field", setting.Value, "");
                param.SelectItems = new();
                param.SelectItems.Add(new SettingParamSelectValue("mm_personal_ID", "PersonalId"));
                param.SelectItems.Add(new SettingParamSelectValue("takit_externalid", "ExternalId"));
                param.SelectItems.Add(new SettingParamSelectValue("takit_exportid", "ExportId"));
                param.SelectItems.Add(new SettingParamSelectValue("ta_custom_field_1", "CustonField1"));
                param.SelectItems.Add(new SettingParamSelectValue("ta_custom_field_2", "CustonField2"));
                param.SelectItems.Add(new SettingParamSelectValue("ta_custom_field_3", "CustonField3"));
                grid.SettingParams.Add(param);

                setting = GetSetting("ExternalEventProcessorDiventaAPI", "codeksapi");
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "Diventa API", setting.Value, "");
                param.SelectItems = new();
                param.SelectItems.Add(new SettingParamSelectValue("Codeks external processor API", "codeksapi"));
                param.SelectItems.Add(new SettingParamSelectValue("Diventa API", "diventaapi"));

                grid.SettingParams.Add(param);


                setting = GetSetting("ExternalEventProcessorDefaultLcdMessageDuration", "4");
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "External event processor default Lcd message duration", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ExternalEventProcessorAuthentication", "0");
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "Authentication", setting.Value, "");
                param.SelectItems = new();
                param.SelectItems.Add(new SettingParamSelectValue("Disabled", "0"));
                param.SelectItems.Add(new SettingParamSelectValue("NSOFT Vision API", "1"));
                grid.SettingParams.Add(param);

                setting = GetSetting("ExternalEventProcessorUsername", "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "mm_username", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ExternalEventProcessorPassword", "");
                // Password fields are filled from ProtectedValue rather than Value, as for the
                // mail passwords.
                param = new SettingParam(SettingParamTypes.Password, setting.Key, "mm_password", setting.ProtectedValue, "");
                grid.SettingParams.Add(param);

                settingsTabs[0].SettingGrids.Add(grid);

                grid = new SettingsGrid("processing_events_from_external_sources");

                setting = GetSetting("ExternalEventProcessorEndPoint", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "external_processor_end_point", setting.Value, "");
                grid.SettingParams.Add(param);

                // The default is AlwaysFunNone's number, "0".
                setting = GetSetting("ExternalEventProcessorEndpointResponseContent", ((int)ExternalEventProcessorEndpointResponseContent.AlwaysFunNone).ToString());
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "action_type_in_response", setting.Value, "");
                param.SelectItems = [
                    new SettingParamSelectValue("always_fun_none", ((int)ExternalEventProcessorEndpointResponseContent.AlwaysFunNone).ToString("d")),
                    new SettingParamSelectValue("fun_pulse_if_access", ((int)ExternalEventProcessorEndpointResponseContent.FunPulseIfAccess).ToString("d"))
                ];
                grid.SettingParams.Add(param);

                settingsTabs[0].SettingGrids.Add(grid);
            }


            // ScaleTrap
            if (CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0))
            {
                grid = new SettingsGrid("ScaleTrap");

                setting = GetSetting("ScaleTrapHostname", "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Hostname", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ScaleTrapPort", "1234");
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "TCP Port", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ScaleTrapDecimalSeparator", ".");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Decimal separator", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ScaleTrapDateFormat", "dd.MM.yy");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Date format", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ScaleTrapWeightTolerance", "0.5");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Weight tolerance (kg)", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("ScaleTrapFreepassGroup", "");
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "Freepass group", setting.Value, "");
                param.SelectItems = new();
                // The "0" option with an empty label stands for no freepass group; the other
                // values are access group ids.
                param.SelectItems.Add(new SettingParamSelectValue("", "0"));

                foreach (AccessesCollection acc in AccessGroupsRepository.Read(false))
                {
                    param.SelectItems.Add(new SettingParamSelectValue(acc.Name, $"{acc.Id}"));
                }

                grid.SettingParams.Add(param);

                setting = GetSetting("ScaleTrapErrorMailRecipients", string.Empty);
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Seznam prejemnikov epošte v primeru napake tehtanje", setting.Value, "");
                grid.SettingParams.Add(param);

                settingsTabs[0].SettingGrids.Add(grid);
            }

            // Key manager
            if (CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0))
            {
                grid = new SettingsGrid("Key manager");
                // Access software access
                setting = GetSetting("KeyManagerEnableSoftwareAccess", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ac_enable_KM_soft_access", setting.Value, "");
                grid.SettingParams.Add(param);

                // same key timeout in minutes
                setting = GetSetting("FifoKMFifoSameKeyInterval", "10");
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "FifoKMFifoSameKeyTime", setting.Value, "");
                param.SelectItems = new List<SettingParamSelectValue>();
                param.SelectItems.Add(new SettingParamSelectValue("Disable", "0"));
                param.SelectItems.Add(new SettingParamSelectValue("1 minute", "1"));
                param.SelectItems.Add(new SettingParamSelectValue("5 minutes", "5"));
                param.SelectItems.Add(new SettingParamSelectValue("10 minutues", "10"));
                param.SelectItems.Add(new SettingParamSelectValue("15 minutes", "15"));
                grid.SettingParams.Add(param);

                // notification about keys needing maintenance
                setting = GetSetting("FifoNotifyMaintenanceRecipients", string.Empty);
                // Unlike the other labels, which are passed as translation keys, this one is
                // translated here into the default language.
                param = new SettingParam(SettingParamTypes.Text, setting.Key, TranslationManager.Translate("fifo_ntfy_recipients", CodeksConfigManager.codeksDefaultLanguage), setting.Value, "");
                grid.SettingParams.Add(param);



                // gate access openers
                List<KeypadButton> keypadButtons = TimetablesRepository.GetKeypadButtons();
                List<SettingParamSelectValue> selectKpButtons = new List<SettingParamSelectValue>();
                // A leading empty option lets a button stay unassigned. SaveSettings ignores empty
                // values in its duplicate check, so any number of buttons can be left blank.
                selectKpButtons.Add(new SettingParamSelectValue("", ""));

                // Keypad buttons are listed by key code. Labels read "[code] text" and the stored
                // value is the bare code.
                foreach (KeypadButton button in keypadButtons.OrderBy(b => b.KeyCode))
                {
                    selectKpButtons.Add(new SettingParamSelectValue($"[{button.KeyCode}] {button.ButtonText}", $"{button.KeyCode}"));
                }

                foreach (var button in CodeksConfigManager.FifoButtons)
                {
                    setting = GetSetting(button.Key, string.Empty);
                    param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, button.Key, setting.Value, "");
                    // Each button gets its own copy of the option list, so changing one param's
                    // list does not alter the others.
                    param.SelectItems = new List<SettingParamSelectValue>(selectKpButtons);
                    grid.SettingParams.Add(param);
                }

                settingsTabs[0].SettingGrids.Add(grid);
            }

            if (CodeksConfigManager.haveLicense(5, 0) ||
                CodeksConfigManager.haveLicense(6, 0))
            {
                // Time and attendance
                SettingsTab time_and_attendance = new SettingsTab("mm_time_attendance");

                // night
                time_and_attendance.SettingGrids.Add(GetNightShiftSettings());
                
                //lock editing
                grid = new SettingsGrid("mm_time_attendance");
                time_and_attendance.SettingGrids.Add(grid);
                // The sortable "s" form begins with year-dash-month, and only those first seven
                // characters are kept. That is the yyyy-MM shape SaveSettings requires for this
                // key.
                setting = GetSetting("taLockEditingMonth", AccessRevision.InitialRevisionDate.AddMonths(-1).ToString("s").Truncate(7));
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_lock_editing_to_month", setting.Value, "");
                grid.SettingParams.Add(param);


                setting = GetSetting("taAutoLockEditing", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_auto_lock_editing", setting.Value, "");
                grid.SettingParams.Add(param);

                // The default day, 15, lies inside the 1–31 range that SaveSettings enforces.
                setting = GetSetting("taAutoLockEditingDay", "15");
                param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_auto_lock_editing_day", setting.Value, "");
                grid.SettingParams.Add(param);


                if (CodeksConfigManager.haveLicense(5, 0))
                {
                    setting = GetSetting("taAllowSuperAdminTAEdit", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_Allow_SuperAdmin_TAEdit", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taLimitWorktimeTextToIntervalText", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_limit_worktime_text", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taLimitUserTAHistory", TASettings.TaLimitUserTAHistory.ToString());
                    param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_limit_user_ta_history", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taLimitAnnounceHistory", TASettings.TaLimitAnnounceHistory.ToString());
                    param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_limit_announce_history", setting.Value, "");
                    grid.SettingParams.Add(param);
                }


                setting = GetSetting("taMandatoryReasonForChanges", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_mandatory_reason_for_changes", setting.Value, "");
                grid.SettingParams.Add(param);

                // Hidden params are still part of the grid, so their stored values are submitted
                // along with the form.
                setting = GetSetting("taShowSaldo", "true");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_saldo", setting.Value, "");
                param.Hidden = true;
                grid.SettingParams.Add(param);

                setting = GetSetting("taShowLeave", "true");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_leave", setting.Value, "");
                param.Hidden = true;
                grid.SettingParams.Add(param);

                if (CodeksConfigManager.haveLicense(5, 0))
                {
                    setting = GetSetting("taShowHourFunds", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_fund", setting.Value, "");
                    param.Hidden = true;
                    grid.SettingParams.Add(param);

                    //lunch settings
                    setting = GetSetting("taLunchTreshold", Convert.ToString(240));
                    param = new SettingParam(SettingParamTypes.Time, setting.Key, "ta_lunch_treshold", setting.Value, "");
                    grid.SettingParams.Add(param);
                }


                setting = GetSetting("taCountSecondLunch", Convert.ToString(true).ToLower());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_count_second_lunch", setting.Value, "");
                grid.SettingParams.Add(param);

                if (CodeksConfigManager.haveLicense(5, 0))
                {
                    setting = GetSetting("taLunchCountMode", Timetable.LunchCountModeType.Standard.DeclaredName().ToLower());
                    param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_timetable_lunch_count_mode", setting.Value, "");

                    param.SelectItems = new List<SettingParamSelectValue>();
                    param.SelectItems.Add(new SettingParamSelectValue("ta_standard", "0"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_twotypes", "1"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_second_lunch_in_hours", "2"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_no_lunch", "3"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_second_lunch_in_hours_or_standard", "4"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_second_lunch_from_surplus_hours", "5"));
                    grid.SettingParams.Add(param);

                    //drive settings
                    setting = GetSetting("taDriveCountMode", Timetable.DriveCountModeType.Standard.DeclaredName().ToLower());
                    param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_drive_count_mode", setting.Value, "");
                    param.SelectItems = new List<SettingParamSelectValue>();
                    param.SelectItems.Add(new SettingParamSelectValue("ta_standard", "0"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_double_Drive", "1"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_standard_multi_count", "2"));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_no_drive", "3"));

                    grid.SettingParams.Add(param);
                    setting = GetSetting("taCountIntervalDrives", false.ToString().ToLower());
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_count_interval_drives", setting.Value, "");
                    grid.SettingParams.Add(param);
                }

                if (CodeksConfigManager.haveLicense(5, 0))
                {
                    setting = GetSetting("taSecondLunchTreshold", Convert.ToString(720));
                    param = new SettingParam(SettingParamTypes.Time, setting.Key, "ta_second_lunch_treshold", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taSecondLunchInHoursTreshold", Convert.ToString(600));
                    param = new SettingParam(SettingParamTypes.Time, setting.Key, "ta_second_lunch_in_hours_treshold", setting.Value, "");
                    grid.SettingParams.Add(param);
                    
                    setting = GetSetting("taSaldoCalculateMode", Convert.ToString(TASettings.SaldoCalculationMode));
                    param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_saldo_calculate_mode", setting.Value, "");
                    param.SelectItems = new List<SettingParamSelectValue>();

                    // The options are the enum member names in declaration order, and the stored
                    // value is the name itself.
                    string[] saldoCalcTypes = Enum.GetNames(typeof(UserSaldo.SaldoCalculationType));
                    foreach (string type in saldoCalcTypes)
                    {
                        param.SelectItems.Add(new SettingParamSelectValue(type, type));
                    }
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taUseMonthlySaldoTransferLimit", Convert.ToString(false));
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_use_mothly_transfer_limit", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taMonthlySaldoTransferLimit", Convert.ToString(0));
                    param = new SettingParam(SettingParamTypes.Hours, setting.Key, "am_stat_set_max_monthly_transfer_hours", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taUsePeriodSaldoTransferLimit", Convert.ToString(false));
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_use_total_transfer_limit", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taPeriodSaldoTransferLimit", Convert.ToString(0));
                    param = new SettingParam(SettingParamTypes.Hours, setting.Key, "am_stat_set_max_total_transfer_hours", setting.Value, "");
                    grid.SettingParams.Add(param);



                    if (CodeksConfigManager.haveLicense(7, 6))
                    {
                        SettingsGrid shift_work = new SettingsGrid("ta_shifts");

                        setting = GetSetting("taCheckShiftOnEntry", "false");
                        param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_notify_on_wrong_shift", setting.Value, "");
                        shift_work.SettingParams.Add(param);

                        setting = GetSetting("taPlannedShiftWorkMailTemplate", "");
                        // TextContainer fields display ExtendedValue; the template text is kept
                        // there, not in Value.
                        param = new SettingParam(SettingParamTypes.TextContainer, setting.Key, "ta_planned_shift_work_mail_template", setting.ExtendedValue, "");
                        shift_work.SettingParams.Add(param);

                        time_and_attendance.SettingGrids.Add(shift_work);
                    }

                    SettingsGrid transferCutGrid = new SettingsGrid("ta_periodical_saldo_transfer_cut");
                    setting = GetSetting("taEnablePeriodicalSaldoTransferCut", false.ToString().ToLower());
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_enable_transfer_cut", setting.Value, "");
                    transferCutGrid.SettingParams.Add(param);

                    setting = GetSetting("taSaldoTransferCutDay", 1.ToString());
                    param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_transfer_cut_day", setting.Value, "");
                    transferCutGrid.SettingParams.Add(param);

                    setting = GetSetting("taSaldoTransferCutMonths", "");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_transfer_execution_months", setting.Value, "");
                    transferCutGrid.SettingParams.Add(param);

                    setting = GetSetting("taSaldoTransferCutValue", "1800");
                    param = new SettingParam(SettingParamTypes.Hours, setting.Key, "ta_saldo_transfer_cut_value", setting.Value, "");
                    transferCutGrid.SettingParams.Add(param);

                    time_and_attendance.SettingGrids.Add(transferCutGrid);

                    SettingsGrid presenceBonus = new SettingsGrid("ta_presence_bonus_calc");

                    setting = GetSetting("taPresenceBonusStatId", 0.ToString());
                    param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_presence_bonus_statistic", setting.Value, "");
                    param.SelectItems = new();
                    // "0" stands for no statistic. Real statistics follow, sorted by description,
                    // with their ids as values.
                    param.SelectItems.Add(new("mm_none", 0.ToString()));
                    
                    foreach (Statistic stat in StatisticsRepository.GetAll().OrderBy(stat => stat.Description))
                    {
                        param.SelectItems.Add(new(stat.Description, stat.Id.ToString()));
                    }

                    presenceBonus.SettingParams.Add(param);

                    setting = GetSetting("taPresenceBonusDecrease", 50.ToString());
                    param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_decrease_presence_bonus_by", setting.Value, "");
                    presenceBonus.SettingParams.Add(param);

                    setting = GetSetting("taPresenceBonusUserListId", 0.ToString());
                    param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_presence_bonus_userlist", setting.Value, "");
                    param.SelectItems = new();
                    // "0" stands for all users. User lists follow, sorted by name.
                    param.SelectItems.Add(new("mm_all", 0.ToString()));
                    foreach (UserList list in FentevoObjectCollection<UserList>.GetAll().OrderBy(l => l.Name))
                    {
                        param.SelectItems.Add(new(list.Name, list.Id.ToString()));
                    }

                    presenceBonus.SettingParams.Add(param);


                    time_and_attendance.SettingGrids.Add(presenceBonus);

                    SettingsGrid importCommands = new SettingsGrid("ta_import_commands_settings");

                    setting = GetSetting("import_commands", "true");
                    // Any stored value other than exactly "false", including a missing key, shows
                    // as enabled.
                    if (setting.Value != "false")
                        setting.Value = "true";
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_import_commands", setting.Value, "");
                    importCommands.SettingParams.Add(param);

                    setting = GetSetting("import_commands_interval", "10");
                    param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_import_commands_interval", setting.Value, "");
                    importCommands.SettingParams.Add(param);


                    time_and_attendance.SettingGrids.Add(importCommands);

                    SettingsGrid taAutoErrorReport = new SettingsGrid("ta_auto_error_report");

                    setting = GetSetting("ta_auto_error_report", "false");
                    // Only an exact "false" shows as off. Any other stored text shows as on, even
                    // though a missing key defaults to "false".
                    if (setting.Value != "false")
                        setting.Value = "true";
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "enable_ta_auto_error_report", setting.Value, "");
                    taAutoErrorReport.SettingParams.Add(param);

                    setting = GetSetting("ta_auto_error_report_recipient", "");
                    param = new SettingParam(SettingParamTypes.Email, setting.Key, "send_ta_auto_error_report_to", setting.Value, "");
                    taAutoErrorReport.SettingParams.Add(param);

                    setting = GetSetting("ta_auto_error_report_sum_less", "0");
                    param = new SettingParam(SettingParamTypes.Time, setting.Key, "ta_auto_error_report_sum_less", setting.Value, "");
                    taAutoErrorReport.SettingParams.Add(param);

                    time_and_attendance.SettingGrids.Add(taAutoErrorReport);

                    SettingsGrid taWorkHoursRecordReport = new SettingsGrid("ta_work_hours_record_report_settings");

                    setting = GetSetting("taWHBusinessTripStatistics", string.Empty);
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_business_trip_statistics", setting.Value, "");
                    taWorkHoursRecordReport.SettingParams.Add(param);

                    setting = GetSetting("taWHOvertimeStatistics", string.Empty);
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_overtime_statistics", setting.Value, "");
                    taWorkHoursRecordReport.SettingParams.Add(param);

                    setting = GetSetting("taWHExceptionalLeaveStatistics", string.Empty);
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_exceptional_leave_statistics", setting.Value, "");
                    taWorkHoursRecordReport.SettingParams.Add(param);

                    setting = GetSetting("taWHMaternityLeaveStatistics", string.Empty);
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_maternity_leave_statistics", setting.Value, "");
                    taWorkHoursRecordReport.SettingParams.Add(param);

                    setting = GetSetting("taWHPaternityLeaveStatistics", string.Empty);
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_paternity_leave_statistics", setting.Value, "");
                    taWorkHoursRecordReport.SettingParams.Add(param);

                    setting = GetSetting("taWHAdditionalStatstics", string.Empty);
                    param = new SettingParam(SettingParamTypes.TextContainer, setting.Key, "ta_other_statistics", setting.ExtendedValue, "");
                    taWorkHoursRecordReport.SettingParams.Add(param);

                    time_and_attendance.SettingGrids.Add(taWorkHoursRecordReport);
                }

                if (
                    CodeksConfigManager.haveLicense(5, 0) ||
                    CodeksConfigManager.haveLicense(6, 0))
                {
                    // Reporting
                    SettingsGrid reports = new SettingsGrid("mm_reports");
                    setting = GetSetting("taDisableReportsForReadonlyUsers", "true");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_Disable_ReportsForReadonlyUsers", setting.Value, "");
                    reports.SettingParams.Add(param);

                    setting = GetSetting("taEnableSendReportOnGenerate", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_can_send_fullreport", setting.Value, "");
                    reports.SettingParams.Add(param);

                    if (CodeksConfigManager.haveLicense(5, 0))
                    {
                        setting = GetSetting("taOvertimeReportDisclaimer", "");
                        param = new SettingParam(SettingParamTypes.TextContainer, setting.Key, "ta_overtime_report_disclaimer", setting.ExtendedValue, "");
                        reports.SettingParams.Add(param);
                    }

                    setting = GetSetting("taEnableCustomReportFilter", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_enable_custom_report_filter", setting.Value, "");
                    reports.SettingParams.Add(param);


                    time_and_attendance.SettingGrids.Add(reports);
                }


                if (CodeksConfigManager.haveLicense(5, 0))
                {
                    SettingsGrid euhreka_xml_export = new SettingsGrid("Euhreka XML export");

                    setting = GetSetting("taDayStatsCCODE", "");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "CCODE", setting.Value, "");
                    euhreka_xml_export.SettingParams.Add(param);

                    setting = GetSetting("taDayStatsSYSTID", "");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "SYSTID", setting.Value, "");
                    euhreka_xml_export.SettingParams.Add(param);

                    setting = GetSetting("taDayStatsLunchSubtype", "");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_day_stats_Lunch_Subtype", setting.Value, "");
                    euhreka_xml_export.SettingParams.Add(param);

                    setting = GetSetting("taDayStatsLunchInfoType", "");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_day_stats_Lunch_Infotype", setting.Value, "");
                    euhreka_xml_export.SettingParams.Add(param);

                    setting = GetSetting("taDayStatsDriveSubtype", "");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_day_stats_Drive_Subtype", setting.Value, "");
                    euhreka_xml_export.SettingParams.Add(param);

                    setting = GetSetting("taDayStatsDriveInfoType", "");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_day_stats_Drive_Infotype", setting.Value, "");
                    euhreka_xml_export.SettingParams.Add(param);

                    time_and_attendance.SettingGrids.Add(euhreka_xml_export);

                    // Worktime approval
                    setting = GetSetting("taPeriodWorktimeApproval", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_period_worktime_approval", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taWorktimeApprovalType", Convert.ToInt32(Timetable.PeriodType.Month).ToString());
                    param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_worktime_approval_type", setting.Value, "");
                    param.SelectItems = new List<SettingParamSelectValue>();
                    param.SelectItems.Add(new SettingParamSelectValue("ackit_monthly", Convert.ToInt32(Timetable.PeriodType.Month).ToString()));
                    param.SelectItems.Add(new SettingParamSelectValue("ta_period", Convert.ToInt32(Timetable.PeriodType.Period).ToString()));
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taWorktmeApprovalLocksEditing", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_worktime_approval_locks_editing", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taEnableSaldoTransferRequest", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_en_saldo_tr_req", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taLastStrProcessDay", "4");
                    param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_last_day_to_process_str", setting.Value, "");
                    grid.SettingParams.Add(param);

                    setting = GetSetting("taWEBRegistrationRegiuresRegistration", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_web_registation_requires_location", setting.Value, "");
                    grid.SettingParams.Add(param);
                    
                }

                // Still the same lock-editing grid, now unconditional within the
                // time-and-attendance licences.
                setting = GetSetting("taRequireExactMobileLocation", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_Req_Exact_Mobile_Loc", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taRequireActiveConnectionToServer", Convert.ToString(false));
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_require_active_connection_to_server", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taIntervalsStrictMode", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_intervals_strict_mode", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taShowPresenceOnController", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_presence_on_controller", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taShowDailyNotesAboveTimeline", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_daily_notes_above_timeline", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taDisableDailyNotesForReadonlyUsers", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_disable_daily_notes_for_readonly_users", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taDisableMonthlyRemarksForReadonlyUsers", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_disable_monthly_remarks_for_readonly_users", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taDisableYearlyRemarksForReadonlyUsers", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_disable_yearly_remarks_for_readonly_users", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("taRecomputeLeaveStatistics", Convert.ToString(true).ToLower());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_recompute_leave_statistics", setting.Value, "");
                grid.SettingParams.Add(param);

                // ZENDENIA export
                if (CodeksConfigManager.haveLicense(7, 9))
                {
                    SettingsGrid zendenia_export = new SettingsGrid("ZENDENIA");
                    setting = GetSetting("taZENDENIAFileIdentifier", "Fentevo");
                    param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_zendenia_file_identifier", setting.Value, "");
                    zendenia_export.SettingParams.Add(param);

                    setting = GetSetting("taZENDENIAPredictAbsence", "false");
                    param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Upoštevaj vpisane odsotnosti do konca trenutnega meseca", setting.Value, "");
                    zendenia_export.SettingParams.Add(param);

                    time_and_attendance.SettingGrids.Add(zendenia_export);
                }

                // add eBol tab for clients with correct module
                if (CodeksConfigManager.haveLicense(7, 13))
                {
                    // One grid holds the general settings and each company grid follows, all added
                    // in order.
                    foreach (SettingsGrid eBolGrid in GetEBolSettings())
                    {
                        time_and_attendance.SettingGrids.Add(eBolGrid);
                    }
                }

                // add SAP export for clients with correct module
                if (CodeksConfigManager.haveLicense(7, 7))
                {
                    time_and_attendance.SettingGrids.Add(GetSAPExportSettings());
                }
                
                //Largo Export
                time_and_attendance.SettingGrids.Add(GetLargoExportSettings());

                if (CodeksConfigManager.haveLicense(5, 0))
                {
                    time_and_attendance.SettingGrids.Add(GetOvertimeImportSettings());
                    time_and_attendance.SettingGrids.Add(GetLeaveImportSettings());
                }

                settingsTabs.Add(time_and_attendance);

                // LCD line content
                SettingsTab settingsLcdLineContent = GetLcdLineContentSettings(language);
                settingsTabs.Add(settingsLcdLineContent);

                if (CodeksConfigManager.haveLicense(7, 14))
                {
                    SettingsGrid driveRoutes = new SettingsGrid("ta_drive_routes");
                    setting = GetSetting("taDriveRoutesMinDistance", "2");
                    param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_min_drive_route_dist", setting.Value, "");
                    driveRoutes.SettingParams.Add(param);
                    time_and_attendance.SettingGrids.Add(driveRoutes);
                }
            }

            SettingsTab mailSettings = GetMailSettings();
            settingsTabs.Add(mailSettings);

            bool hasLeaveAnnouncesLicense = CodeksConfigManager.haveLicense(7, 2);
            bool hasTovLicense = CodeksConfigManager.haveLicense(7, 3);

            if (hasLeaveAnnouncesLicense)
            {
                SettingsTab settingsLeaveAnnounce = GetLeaveAnnouncesSettings();
                settingsTabs.Add(settingsLeaveAnnounce);

                SettingsTab settingsPresenceAnnounce = GetPresenceAnnounceSettings();
                settingsTabs.Add(settingsPresenceAnnounce);
            }

            if (hasTovLicense)
            {
                SettingsTab settingsTovAnnounce = GetEPermitsSettings();
                settingsTabs.Add(settingsTovAnnounce);

                SettingsTab settingsTaCorrections = GetTaCorrectionsSettings();
                settingsTabs.Add(settingsTaCorrections);
            }

            if (hasLeaveAnnouncesLicense || hasTovLicense)
            {
                if (hasTovLicense)
                {
                    // Because hasTovLicense is true here, the last tab is the corrections tab
                    // added just above. The ICS tab therefore goes right before it: [..., permits,
                    // ics, corrections].
                    settingsTabs.Insert(settingsTabs.IndexOf(settingsTabs.LastOrDefault()), GetIcsSettings());
                }
                else
                {
                    // Without the (7, 3) licence the ICS tab simply follows the announce tabs.
                    settingsTabs.Add(GetIcsSettings());
                }
            }

            if (CodeksConfigManager.haveLicense(7, 16))
            {
                var settingsOvertimeAnnounce = GetOvertimeAnnounceSettings();
                settingsTabs.Add(settingsOvertimeAnnounce);
            }

            // Null when no finger reader exists, in which case the tab is left out.
            var settingsFingerReaderDefaultPlace = GetDefaultFingerReaderIdSettings();
            if (settingsFingerReaderDefaultPlace != null)
            {
                settingsTabs.Add(settingsFingerReaderDefaultPlace);
            }

            if (CodeksConfigManager.haveLicense(7, 4))
            {
                // add Front desk tab
                var frontDeskSettings = new SettingsTab("am_fd_main");
                grid = new SettingsGrid("am_fd_main");

                // Strict remove on exit
                setting = GetSetting("UseStrictRemoveOnExit", Convert.ToString(CodeksConfigManager.UseStrictRemoveOnExit).ToLower());
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_use_strict_remove_on_exit", setting.Value);
                grid.SettingParams.Add(param);

                // Automatic guest check out
                setting = GetSetting("FrontDeskAutomaticGuestRemoval", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "am_fd_automatic_guest_check_out", setting.Value, "");
                grid.SettingParams.Add(param);

                // Limit guest enter and leave events to specified period (hours)
                setting = GetSetting("LimitVisitorEventsPeriod", "0");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "fd_limit_visitor_events_period", setting.Value);
                grid.SettingParams.Add(param);

                // Resend announce notification after specified period (minutes)
                setting = GetSetting("FrontDeskResendAnnounce", "120");
                param = new SettingParam(SettingParamTypes.Hours, setting.Key, "am_fd_resend_announce_notification_after", setting.Value, "");
                grid.SettingParams.Add(param);

				// Send announcement to next higher organizational unit after (minutes)
                setting = GetSetting("FrontDeskSendHigher", "1440");
                param = new SettingParam(SettingParamTypes.Hours, setting.Key, "am_fd_send_to_next_defartments_after", setting.Value, "");
                grid.SettingParams.Add(param);
                					
                // Front Desk e-mail sender name is language dependant.
                setting = GetSetting("FrontDeskMailSenderName_" + CodeksConfigManager.codeksDefaultLanguage, string.Empty);
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "mail_sender_name", setting.Value, "");
                grid.SettingParams.Add(param);

                frontDeskSettings.SettingGrids.Add(grid);
                settingsTabs.Add(frontDeskSettings);
            }

            if (
                CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0)    
            )
            {
                //automatic import and export
                SettingsTab automatic_import_export_settings;
                automatic_import_export_settings = GetImportExportSettings(language);
                settingsTabs.Add(automatic_import_export_settings);
            }

            // The export tab is added regardless of licence, as is the mail tab above.
            settingsTabs.Add(GetExport());

            //custom table fields
            if (
                CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0)    
            )
            {
                SettingsTab settingsCustomFields;
                settingsCustomFields = GetCustomFields();
                settingsTabs.Add(settingsCustomFields);
            }

            // lunch settings
            if (CodeksConfigManager.haveLicense(8, 5))
            {                
                settingsTabs.Add(GetLunchSettings());
            }

            //Hotel settings
            if (CodeksConfigManager.haveLicense(8, 6))
            {
                settingsTabs.Add(GetHotelSettings());
            }

            if (CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0))
            {
                settingsTabs.Add(GetUserInterfaceSettings());
            }

            if (CodeksConfigManager.haveLicense(8, 8))
            {
                settingsTabs.Add(GetTravelOrdersTab());
            }
        }

        private static SettingsGrid GetLargoExportSettings()
        {
            SettingsGrid grid = new SettingsGrid("Largo Export");
            Setting setting;
            SettingParam param;

            // Keys are numbered from 0 and labels from 1: "LargoStatFormula0" is shown as
            // "Statistic formula 1", up to index 4.
            for (int i = 0; i < 5; i++)
            {
                setting = GetSetting("LargoStatFormula" + i, "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Statistic formula " + (i + 1).ToString(), setting.Value, "");
                grid.SettingParams.Add(param);
            }

            return grid;
        }

        private static SettingsGrid GetSAPExportSettings()
        {
            SettingsGrid grid = new SettingsGrid("SAP Export");
            Setting setting = GetSetting("SAPExportFileType", "CSV");
            SettingParam param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "Export file type", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("CSV", "CSV"));
            param.SelectItems.Add(new SettingParamSelectValue("Excel", "Excel"));
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPDecimalSeparator", ",");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Decimal separator", setting.Value, "");
            grid.SettingParams.Add(param);

            for (int i = 0; i < 12; i++)
            {
                setting = GetSetting("SAPExportLine" + i, "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Export Line " + (i + 1).ToString(), setting.Value, "");
                grid.SettingParams.Add(param);
            }

            setting = GetSetting("SAPExportLunchInfoType", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Lunch infotype", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportLunchCode", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Lunch code", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportDriveInfoType", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Drive infotype", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportDriveCode", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Drive code", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportStimulationInfoType", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Stimulation infotype", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportStimulationCode", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Stimulation code", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportAddonsInfoType", "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Addons infotype", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportSeparateSicknessIntervals", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Separate sickness intervals", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportHolidayStopsSicknessIntervals", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Holiday stops sickness intervals", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportWeekendStopsSicknessIntervals", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Weekend stops sickness intervals", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportHolidayStopsAbsenceIntervals", "true");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Holiday stops absence intervals", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("SAPExportWeekendStopsAbsenceIntervals", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Weekend stops absence intervals", setting.Value, "");
            grid.SettingParams.Add(param);

            return grid;
        }
        private static List<SettingsGrid> GetEBolSettings()
        {
            SettingsGrid grid = new SettingsGrid("eBol");
            Setting setting = GetSetting("eBolTriggerInterval", "0");
            SettingParam param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "mm_trigger_period", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("sel_val_DisableReader", "0"));
            param.SelectItems.Add(new SettingParamSelectValue("ackit_daily", "1"));
            param.SelectItems.Add(new SettingParamSelectValue("ackit_weekly", "7"));
            grid.SettingParams.Add(param);

            // Values follow System.DayOfWeek, where Sunday is 0, so the list shows Monday first
            // but stores Sunday as "0". The default "4" is the option labelled Thursday.
            setting = GetSetting("eBolWeeklyTriggerDayOfWeek", "4");
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "Dan proženja uvoza eBol-ov", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("mm_monday", "1"));
            param.SelectItems.Add(new SettingParamSelectValue("mm_tuesday", "2"));
            param.SelectItems.Add(new SettingParamSelectValue("mm_wednesday", "3"));
            param.SelectItems.Add(new SettingParamSelectValue("mm_thursday", "4"));
            param.SelectItems.Add(new SettingParamSelectValue("mm_friday", "5"));
            param.SelectItems.Add(new SettingParamSelectValue("mm_saturday", "6"));
            param.SelectItems.Add(new SettingParamSelectValue("mm_sunday", "0"));
            grid.SettingParams.Add(param);

            setting = GetSetting("eBolRequestDelay", 1000.ToString());
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "Zakasnitev med klici spletnih metod (ms)", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("eBolLimitToWorkObligation", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Omeji dnevni seštevek na delovno obveznost", setting.Value, "");
            grid.SettingParams.Add(param);

            List<SettingsGrid> grids = new();
            grids.Add(grid);

            // The local machine's personal store is opened read-only once and shared by every
            // company grid, then closed after the last one.
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            // One grid is added per company slot, from 0 up to maxEBolCompanies minus one.
            for (int i = 0; i < CodeksConfigManager.maxEBolCompanies; i++)
            {
                grids.Add(AddMultipleCompanies(i, ref store));
            }

            store.Close();

            return grids;
        }

        private static SettingsGrid AddMultipleCompanies(int id, ref X509Store store)
        {
            // Slot 0 uses the unsuffixed keys, such as "eVemCertificateThumbprint". Slot 2 uses
            // "eVemCertificateThumbprint2". The registration number field exists only for slots
            // above 0.
            string suffix = "";
            if (id > 0)
                suffix = id.ToString();

            SettingsGrid grid = new SettingsGrid("eBol podatki podjetja " + suffix);

            Setting setting = GetSetting("eVemCertificateThumbprint" + suffix, "");
            SettingParam param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "Certifikat za prijavo v eVem", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            foreach (X509Certificate2 certificate in store.Certificates)
            {
                // Only certificates with a private key are offered, since a thumbprint without one
                // cannot be used to sign in.
                if (certificate.HasPrivateKey)
                {
                    string status = string.Empty;
                    // A certificate that is not returned when only valid certificates are searched
                    // gets a status tag. Failing chain verification and being past NotAfter each
                    // add another, and the tags accumulate.
                    if (store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, true).Count == 0)
                        status += " (Neveljaven)";
                    if (!certificate.Verify())
                        status += " (Nepreverjen)";
                    if (certificate.NotAfter < DateTime.Today)
                        status += " (Pretečen)";

                    SettingParamSelectValue item = new SettingParamSelectValue(certificate.Subject + status, certificate.Thumbprint);
                    // Certificates with no status tag are inserted at the front, so they list
                    // before tagged ones. Among themselves they end up in reverse store order: A,
                    // B, C become C, B, A.
                    if (string.IsNullOrEmpty(status))
                        param.SelectItems.Insert(0, item);
                    else
                        param.SelectItems.Add(item);
                }
            }
            grid.SettingParams.Add(param);

            if (id > 0)
            {
                setting = GetSetting("eBolCompanyRegnum" + suffix, "");
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "Matična številka podjetja", setting.Value, "");
                grid.SettingParams.Add(param);
            }

            setting = GetSetting("eBolGetForAllCompanyBranches" + suffix, "true");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "Pridobi podatke za vse poslovne enote", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("eBolCompanyBranchNumbers" + suffix, "");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "Matične številke poslovnih enot", setting.Value, "");
            grid.SettingParams.Add(param);

            return grid;
        }

        public static SettingsTab GetMailSettings()
        {
            SettingsTab smtpSettingsList = new SettingsTab("mail_settings");

            // The POP3 grid is shown only with licence (8, 7).
            if (CodeksConfigManager.haveLicense(8, 7))
            {
                // POP 3 settings
                SettingsGrid grid = new SettingsGrid("pop3_settings");

                Setting? setting = GetSetting("pop3_port", string.Empty);
                // A non-numeric port is shown as 110. The replacement is made only on the form
                // object and is not saved.
                if (!int.TryParse(setting.Value, out int port))
                    setting.Value = "110";
                SettingParam param = new SettingParam(SettingParamTypes.Text, setting.Key, "pop3_port", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("pop3_host", string.Empty);
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "pop3_host", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("pop3_username", string.Empty);
                param = new SettingParam(SettingParamTypes.Text, setting.Key, "mail_username", setting.Value, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("pop3_password", string.Empty);
                param = new SettingParam(SettingParamTypes.Password, setting.Key, "mail_password", setting.ProtectedValue, "");
                grid.SettingParams.Add(param);

                setting = GetSetting("pop3_options", ((int)SecureSocketOptions.Auto).ToString("d"));
                param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "mail_connection_security", setting.Value, "");
                // Options come from MailKit's SecureSocketOptions. The label is the member name
                // and the stored value is its number, which is also how the Auto default is
                // written.
                param.SelectItems = Enum.GetValues(typeof(SecureSocketOptions))
                    .Cast<SecureSocketOptions>()
                    .Select(o => new SettingParamSelectValue($"{o:g}", $"{o:d}")).ToList();
                grid.SettingParams.Add(param);

                smtpSettingsList.SettingGrids.Add(grid);
            }


            // SMTP settings
            SettingsGrid smtpSettings = new SettingsGrid("smtp_settings");
            Setting? setitng = GetSetting("mail_port", string.Empty);
            // A non-numeric SMTP port is shown as 25, on the form only.
            if (!int.TryParse(setitng.Value, out int port2))
                setitng.Value = "25";
            SettingParam prm = new SettingParam(SettingParamTypes.Number, setitng.Key, "smtp_port", setitng.Value, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_host", string.Empty);
            prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "smtp_host", setitng.Value, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_username", string.Empty);
            prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "mail_username", setitng.Value, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_password", string.Empty);
            prm = new SettingParam(SettingParamTypes.Password, setitng.Key, "mail_password", setitng.ProtectedValue, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_options", ((int)SecureSocketOptions.Auto).ToString("d"));
            prm = new SettingParam(SettingParamTypes.SelectBox, setitng.Key, "mail_connection_security", setitng.Value, "");
            prm.SelectItems = Enum.GetValues(typeof(SecureSocketOptions))
                .Cast<SecureSocketOptions>()
                .Select(o => new SettingParamSelectValue($"{o:g}", $"{o:d}")).ToList();
            smtpSettings.SettingParams.Add(prm);
            smtpSettingsList.SettingGrids.Add(smtpSettings);


            SettingsGrid oAuthSettings = new SettingsGrid("mail_settings");
             
            setitng = GetSetting("mail_authentication_method", "basic");
            prm = new SettingParam(SettingParamTypes.SelectBox, setitng.Key, "mail_authentication_method", setitng.Value, "");
            prm.SelectItems = new List<SettingParamSelectValue>();
            prm.SelectItems.Add(new SettingParamSelectValue("mail_authentication_method_basic", "basic"));
            prm.SelectItems.Add(new SettingParamSelectValue("mail_authentication_method_oauth", "oauth"));
            oAuthSettings.SettingParams.Add(prm);
            smtpSettingsList.SettingGrids.Add(oAuthSettings);


            setitng = GetSetting("mail_sender", string.Empty);
            prm = new SettingParam(SettingParamTypes.Email, setitng.Key, "mail_sender", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_name", string.Empty);
            prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "mail_name", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);

            // Only an exact "true" shows as on. Anything else, a missing key included, shows as
            // off.
            setitng = GetSetting("mail_do_not_send_links", string.Empty);
            if (setitng == null || setitng.Value != "true") setitng.Value = "false";
            prm = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "csm_do_not_send_links", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);

            // Here, and for the two flags below, only an exact "false" shows as off; a missing key
            // shows as on.
            setitng = GetSetting("ignore_present", string.Empty);
            if (setitng == null || setitng.Value != "false") setitng.Value = "true";
            prm = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "csm_ignore_whether_user_is_present_when_notify_by_email", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_send_on_request", string.Empty);
            if (setitng == null || setitng.Value != "false") setitng.Value = "true";
            prm = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "csm_send_mail_on_request", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_send_on_approval_or_rejection", string.Empty);
            if (setitng == null || setitng.Value != "false") setitng.Value = "true";
            prm = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "csm_send_mail_on_approval_or_rejection", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);

            if (CodeksConfigManager.haveLicense(5, 0))
            {
                // Same rule, shown only with licence (5, 0): only an exact "false" shows as off.
                setitng = GetSetting("mail_send_when_statistic_limit_exceeded", string.Empty);
                if (setitng == null || setitng.Value != "false")
                {
                    setitng.Value = "true";
                }

                prm = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "csm_send_mail_when_statistic_limit_exceeded", setitng.Value, "");
                oAuthSettings.SettingParams.Add(prm);
            }

            if (CodeksConfigManager.haveLicense(4, 0) ||
                CodeksConfigManager.haveLicense(5, 0))
            {
                setitng = GetSetting("server_url", string.Empty);
                prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "ta_server_url", setitng.Value, "");
                oAuthSettings.SettingParams.Add(prm);
            }

            SettingsGrid mailTestGrid = new SettingsGrid("mail_test_email_setting");
            // This is a Function entry that triggers a test message. It is not a stored key.
            prm = new SettingParam(SettingParamTypes.Function, "am_stat_send", "mail_send_test_message", "email_test", "");
            mailTestGrid.SettingParams.Add(prm);
            smtpSettingsList.SettingGrids.Add(mailTestGrid);

            return smtpSettingsList;
        }

        private static SettingsTab GetLeaveAnnouncesSettings()
        {
            SettingsTab leaveAnnounces = new SettingsTab("am_leave_announces_settings");

            SettingsGrid grid = new SettingsGrid("am_leave_announces_settings");
            Setting? setting = GetSetting("leave_announces_days_in_advance", 0.ToString());
            SettingParam param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("leave_announces_days_in_advance_to_cancel", 0.ToString());
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance_to_cancel", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("leave_announces_cancel_approved_requests", false.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_cancel_approved_requests", setting.Value, "");
            grid.SettingParams.Add(param);


            setting = GetSetting("leave_announces_approve_cancellation_of_approved_requests", true.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_approve_cancellation_of_approved_requests", setting.Value, "");
            grid.SettingParams.Add(param);


            setting = GetSetting("leave_announces_replacement_functionality", false.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "la_enable_announce_replacement", setting.Value, "");
            grid.SettingParams.Add(param);


            setting = GetSetting("leave_announces_middle_addressee_functionality", false.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "la_enable_announce_middle_addressee", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("leave_announces_uniform_leave", true.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "la_uniform_leave", setting.Value, "");
            grid.SettingParams.Add(param);

            // The stored value is the AbsenceConfirmationAction number. The default is
            // SkipManualChanges.
            setting = GetSetting("leave_announces_confirmation_action", ((int)AbsenceConfirmationAction.SkipManualChanges).ToString("d"));
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "am_stat_confirmation_action", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>
            {
                new SettingParamSelectValue("mm_none", ((int)AbsenceConfirmationAction.None).ToString("d")),
                new SettingParamSelectValue("am_stat_skip_manual_changes", ((int)AbsenceConfirmationAction.SkipManualChanges).ToString("d")),
                new SettingParamSelectValue("am_stat_overwrite_manual_changes", ((int)AbsenceConfirmationAction.OverWriteManualChanges).ToString("d")),
                new SettingParamSelectValue("am_stat_reset_manual_changes", ((int)AbsenceConfirmationAction.ResetManualChanges).ToString("d"))
            };
            grid.SettingParams.Add(param);

            leaveAnnounces.SettingGrids.Add(grid);

            return leaveAnnounces;
        }

        private static SettingsTab GetPresenceAnnounceSettings()
        {
            SettingsTab presenceAnnounces = new SettingsTab("am_presence_announce_settings");

            SettingsGrid grid = new SettingsGrid("am_presence_announce_settings");
            Setting? setting = GetSetting("presence_announces_days_in_advance", 0.ToString());
            SettingParam param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("presence_announces_days_in_advance_to_cancel", 0.ToString());
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance_to_cancel", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("presence_announces_cancel_approved_requests", false.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_cancel_approved_requests", setting.Value, "");
            grid.SettingParams.Add(param);


            setting = GetSetting("presence_announces_approve_cancellation_of_approved_requests", true.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_approve_cancellation_of_approved_requests", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("presence_announces_confirmation_action", ((int)AbsenceConfirmationAction.SkipManualChanges).ToString("d"));
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "am_stat_confirmation_action", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>
            {
                new SettingParamSelectValue("mm_none", ((int)AbsenceConfirmationAction.None).ToString("d")),
                new SettingParamSelectValue("am_stat_skip_manual_changes", ((int)AbsenceConfirmationAction.SkipManualChanges).ToString("d")),
                new SettingParamSelectValue("am_stat_overwrite_manual_changes", ((int)AbsenceConfirmationAction.OverWriteManualChanges).ToString("d")),
                new SettingParamSelectValue("am_stat_reset_manual_changes", ((int)AbsenceConfirmationAction.ResetManualChanges).ToString("d"))
            };
            grid.SettingParams.Add(param);

            presenceAnnounces.SettingGrids.Add(grid);

            return presenceAnnounces;
        }

        private static SettingsTab GetEPermitsSettings()
        {
            SettingsTab tovAnnounces = new SettingsTab("am_permits_settings");

            SettingsGrid grid = new SettingsGrid("am_permits_settings");
            Setting? setting = GetSetting("permits_days_in_advance", 0.ToString());
            SettingParam param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("permits_days_in_advance_to_cancel", 0.ToString());
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance_to_cancel", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("permits_cancel_approved_requests", false.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_cancel_approved_requests", setting.Value, "");
            grid.SettingParams.Add(param);


            setting = GetSetting("permits_approve_cancellation_of_approved_requests", true.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_approve_cancellation_of_approved_requests", setting.Value, "");
            grid.SettingParams.Add(param);

            tovAnnounces.SettingGrids.Add(grid);

            return tovAnnounces;
        }

        private static SettingsTab GetIcsSettings()
        {
            SettingsTab mailIcsSettings = new SettingsTab("ics_settings");

            SettingsGrid grid = new SettingsGrid("ics_settings");

            Setting? setting = GetSetting("mail_include_ics_calendar_attachement", string.Empty);
            if (setting == null || setting.Value != "false") setting.Value = "true";
            SettingParam param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_attach_ics_to_emails", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("mail_ics_notify_pending_announcements", string.Empty);
            if (setting == null || setting.Value != "true") setting.Value = "false";
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_ics_notify_pending_announcements", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("mail_ics_use_method_request_for_changes", string.Empty);
            if (setting == null || setting.Value != "true") setting.Value = "false";
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "csm_ics_use_method_request_for_changes", setting.Value, "");
            grid.SettingParams.Add(param);

            mailIcsSettings.SettingGrids.Add(grid);

            return mailIcsSettings;
        }

        private static SettingsTab GetOvertimeAnnounceSettings()
        {
            SettingsTab overtimeAnnounces = new SettingsTab("am_overtime_announces_settings");

            SettingsGrid grid = new SettingsGrid("am_overtime_announces_settings");
            Setting? setting = GetSetting("overtime_announces_days_in_advance", 0.ToString());
            SettingParam param = new SettingParam(SettingParamTypes.Number, setting.Key, "am_overtime_announces_days_in_advance", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("overtime_announces_days_in_advance_to_cancel", 0.ToString());
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance_to_cancel", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("overtime_announces_cancel_approved_requests", false.ToString().ToLowerInvariant());
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "am_overtime_announces_cancel_approved_requests", setting.Value, "");
            grid.SettingParams.Add(param);

            overtimeAnnounces.SettingGrids.Add(grid);

            return overtimeAnnounces;
        }

        private static SettingsTab GetTaCorrectionsSettings()
        {
            SettingsTab tovAnnounces = new SettingsTab("ta_correction_settings");

            SettingsGrid grid = new SettingsGrid("ta_correction_settings");
            // Both defaults are -30, unlike the zero defaults on the other request tabs.
            Setting? setting = GetSetting("ta_corrections_days_in_advance", (-30).ToString());
            SettingParam param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("ta_corrections_days_in_advance_to_cancel", (-30).ToString());
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_days_in_advance_to_cancel", setting.Value, "");
            grid.SettingParams.Add(param);

            tovAnnounces.SettingGrids.Add(grid);

            return tovAnnounces;
        }

        private static SettingsGrid GetOvertimeImportSettings()
        {
            SettingsGrid grid = new SettingsGrid("ta_import_overtime");

            Setting? setting = GetSetting("taImportOvertimeTabName", "importdata");
            SettingParam param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_tab_name_for_overtime_import", setting.Value, "");
            grid.SettingParams.Add(param);

            // The identifier choice is stored as a UserDataColumns number; only PersonalID,
            // ExternalID and ExportID are offered.
            setting = GetSetting("taImportOvertimeIdentifierType", ((int)UserDataColumns.PersonalID).ToString("d"));
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_field_used_to_identify_user", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>
            {
                new SettingParamSelectValue("mm_personal_ID",   ((int)UserDataColumns.PersonalID).ToString("d")),
                new SettingParamSelectValue("takit_externalid", ((int)UserDataColumns.ExternalID).ToString("d")),
                new SettingParamSelectValue("takit_exportid",   ((int)UserDataColumns.ExportID).ToString("d"))

            };
            grid.SettingParams.Add(param);

            return grid;
        }

        private static SettingsGrid GetLeaveImportSettings()
        {
            SettingsGrid grid = new SettingsGrid("ta_import_leave");

            Setting? setting = GetSetting("taImportLeaveTabName", "importdata");
            SettingParam param = new SettingParam(SettingParamTypes.Text, setting.Key, "ta_tab_name_for_leave_import", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("taImportLeaveIdentifierType", ((int)UserDataColumns.PersonalID).ToString("d"));
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_field_used_to_identify_user", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>
            {
                new SettingParamSelectValue("mm_personal_ID",   ((int)UserDataColumns.PersonalID).ToString("d")),
                new SettingParamSelectValue("takit_externalid", ((int)UserDataColumns.ExternalID).ToString("d")),
                new SettingParamSelectValue("takit_exportid",   ((int)UserDataColumns.ExportID).ToString("d"))

            };
            grid.SettingParams.Add(param);

            // Column numbers default to 1 through 4, in the order identifier, leave, old leave,
            // total leave.
            setting = GetSetting("taImportLeaveIdentifierColumnNumber", "1");
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_identifier_column_number", setting.Value);
            grid.SettingParams.Add(param);

            setting = GetSetting("taImportLeaveColumnNumber", "2");
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_leave_column_number", setting.Value);
            grid.SettingParams.Add(param);

            setting = GetSetting("taImportOldLeaveColumnNumber", "3");
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_old_leave_column_number", setting.Value);
            grid.SettingParams.Add(param);

            setting = GetSetting("taImportTotalLeaveColumnNumber", "4");
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "ta_total_leave_column_number", setting.Value);
            grid.SettingParams.Add(param);

            return grid;
        }

        /// <summary>
        /// Returns null rather than an empty tab when no reader is a finger reader.
        /// </summary>
        private static SettingsTab? GetDefaultFingerReaderIdSettings()
        {
            SettingsTab? settingsTab = null;

            bool haveFingerReader = HardwareRepository.GetReaders().Any(r => r.IsFingerReader);
            if (haveFingerReader)
            {
                settingsTab = new SettingsTab("csm_default_fingerprint_reader");
                SettingsGrid grid = new SettingsGrid();

                Setting? setting = GetSetting("DefaultFingerEnrollmentPlace", "");
                SettingParam param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "csm_default_fingerprint_reader", setting.Value, "");
                param.SelectItems = new List<SettingParamSelectValue>();
                foreach (Place p in PlacesRepository.GetFingerEnrollmentPlaces(true))
                {
                    param.SelectItems.Add(new SettingParamSelectValue(p.GetFullName(), p.Id.ToString()));
                }
                grid.SettingParams.Add(param);
                settingsTab.SettingGrids.Add(grid);
            }

            return settingsTab;

        }

        private static SettingsTab GetImportExportSettings(string language)
        {
            SettingsTab automaticImportExport = new SettingsTab("automatic_import_export");

            SettingsGrid grid = new SettingsGrid("import_users");

            // Enable
            Setting? setting = GetSetting("ImportUsers", "false");
            SettingParam param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "import_users", setting.Value, "");
            grid.SettingParams.Add(param);

            // Period
            setting = GetSetting("ImportUsersPeriod", "0");
            param = new SettingParam(SettingParamTypes.Time, setting.Key, "mm_trigger_period", setting.Value, "");
            grid.SettingParams.Add(param);

            // File path
            setting = GetSetting("ImportUsersFilePath", "Users.csv");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "mm_file_path", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            grid.SettingParams.Add(param);

            // default group
            setting = GetSetting("ImportUsersDefaultGroup", "");
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "mm_default_group", setting.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            // The "0" option with an empty label means no default group, which matches the 0 that
            // Load falls back to.
            param.SelectItems.Add(new SettingParamSelectValue("", "0"));
            foreach (AccessesCollection act in AccessGroupsRepository.Read(false))
            {
                param.SelectItems.Add(new SettingParamSelectValue(act.Name, act.Id.ToString()));
            }
            grid.SettingParams.Add(param);

            // auto send tables
            setting = GetSetting("ImportUsersAutoSendTables", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "mm_send_tables", setting.Value, "");
            grid.SettingParams.Add(param);


            automaticImportExport.SettingGrids.Add(grid);

            grid = new SettingsGrid("import_messages");

            // Enable
            setting = GetSetting("ImportMessages", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "import_messages", setting.Value, "");
            grid.SettingParams.Add(param);

            // Period
            setting = GetSetting("ImportMessagesPeriod", "0");
            param = new SettingParam(SettingParamTypes.Time, setting.Key, "mm_trigger_period", setting.Value, "");
            grid.SettingParams.Add(param);

            // File path
            setting = GetSetting("ImportMessagesFilePath", "Messages.xml");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "mm_file_path", setting.Value, "");
            grid.SettingParams.Add(param);

            automaticImportExport.SettingGrids.Add(grid);

            grid = new SettingsGrid("export_hardware_events");

            // Enable
            setting = GetSetting("ExportHardwareEvents", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "export_hardware_events", setting.Value, "");
            grid.SettingParams.Add(param);

            // Period
            setting = GetSetting("ExportHardwareEventsPeriod", "0");
            param = new SettingParam(SettingParamTypes.Time, setting.Key, "mm_trigger_period", setting.Value, "");
            grid.SettingParams.Add(param);

            // File path
            setting = GetSetting("ExportHardwareEventsFilePath", "HardwareEvents.xml");
            param = new SettingParam(SettingParamTypes.Text, setting.Key, "mm_file_path", setting.Value, "");
            grid.SettingParams.Add(param);           

            // Hardware event ignoring when filter selected keycodes
            setting = GetSetting("ExportHardwareEventsFilterKeyCodes", "");
            // Stored as a comma-separated list of key codes, which Load parses while skipping
            // empty and non-numeric items. "0" is offered first and labelled none.
            param = new SettingParam(SettingParamTypes.List, setting.Key, "mm_ignore_events_with_key_codes", setting.Value ?? "");
            param.SelectItems = new();
            param.SelectItems.Add(new SettingParamSelectValue($@"[0] {TranslationManager.Translate("mm_none", "None", language)}", "0"));

            foreach (KeypadButton button in TimetablesRepository.GetKeypadButtons().OrderBy(b => b.KeyCode))
            {
                param.SelectItems.Add(new SettingParamSelectValue($@"[{button.KeyCode}] {button.ButtonText}", $@"{button.KeyCode}"));
            }
            grid.SettingParams.Add(param);

            // Maximum number of events per file
            setting = GetSetting("ExportHardwareEventsMaxPerFile", "0");
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "mm_maximum_number_of_events_per_file", setting.Value, "");
            grid.SettingParams.Add(param);

            automaticImportExport.SettingGrids.Add(grid);

            return automaticImportExport;
        }

        private static SettingsGrid GetNightShiftSettings()
        {
            SettingsGrid grid = new SettingsGrid("takit_night_shift");

            // The default is the TASettings time in whole minutes with no decimals. For example,
            // 22:00 gives "1320".
            Setting? setitng = GetSetting("NightWork", TASettings.NightWork.TotalMinutes.ToString("F0"));
            SettingParam param = new SettingParam(SettingParamTypes.Time, setitng.Key, "takit_start_night_work", setitng.Value, "");
            grid.SettingParams.Add(param);

            setitng = GetSetting("NightWorkNewDay", TASettings.NightWorkNewDay.TotalMinutes.ToString("F0"));
            param = new SettingParam(SettingParamTypes.Time, setitng.Key, "takit_end_night_work", setitng.Value, "");
            grid.SettingParams.Add(param);

            if (CodeksConfigManager.haveLicense(5, 0))
            {
                setitng = GetSetting("taRestBetweenConsecutiveWorkDays", "0");
                param = new SettingParam(SettingParamTypes.Time, setitng.Key, "ta_rest_between_consecutive_work_days", setitng.Value, "");
                grid.SettingParams.Add(param);

                setitng = GetSetting("taNotifyOnIllegalEntry", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "ta_notify_on_illegal_entry", setitng.Value, "");
                grid.SettingParams.Add(param);

                setitng = GetSetting("taNotifyOnPrematureEntry", "false");
                param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "ta_notify_on_premature_entry", setitng.Value, "");
                grid.SettingParams.Add(param);
            }
            return grid;
        }

        private static SettingsTab GetExport()
        {
            SettingsTab exportwork = new SettingsTab("mm_export");

            SettingsGrid exportworkGrid = new SettingsGrid("mm_export");

            SettingParam param = new SettingParam(SettingParamTypes.Function, "mm_export", "takit_export_statistics", "export_statistics", "");
            exportworkGrid.SettingParams.Add(param);

            param = new SettingParam(SettingParamTypes.Function, "mm_export", "takit_export_timetables_intervals_statistics", "export_tt_int_stat", "");
            exportworkGrid.SettingParams.Add(param);

            exportwork.SettingGrids.Add(exportworkGrid);

            return exportwork;
        }

        private static SettingsTab GetCustomFields()
        {

            SettingsTab customFields = new SettingsTab("ta_additional_fields");

            SettingsGrid inUserProfileGrid = new SettingsGrid("ta_in_user_profile");

            //custom field 1
            Setting? setitng = GetSetting("UserCustomField1", "");
            SettingParam param = new SettingParam(SettingParamTypes.Text, setitng.Key, "ta_custom_field_1", setitng.Value, "");
            inUserProfileGrid.SettingParams.Add(param);
            //checkbox for searching criteria
            setitng = GetSetting("isUserCustomField1Selectable", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "ta_search_custom_field_1_dropdown", setitng.Value, "");
            inUserProfileGrid.SettingParams.Add(param);

            //custom field 2

            setitng = GetSetting("UserCustomField2", "");
            param = new SettingParam(SettingParamTypes.Text, setitng.Key, "ta_custom_field_2", setitng.Value, "");
            inUserProfileGrid.SettingParams.Add(param);
            setitng = GetSetting("isUserCustomField2Selectable", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "ta_search_custom_field_2_dropdown", setitng.Value, "");
            inUserProfileGrid.SettingParams.Add(param);

            //custom field 3
            setitng = GetSetting("UserCustomField3", "");
            param = new SettingParam(SettingParamTypes.Text, setitng.Key, "ta_custom_field_3", setitng.Value, "");
            inUserProfileGrid.SettingParams.Add(param);
            //checkbox for searching criteria
            setitng = GetSetting("isUserCustomField3Selectable", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "ta_search_custom_field_3_dropdown", setitng.Value, "");
            inUserProfileGrid.SettingParams.Add(param);

            customFields.SettingGrids.Add(inUserProfileGrid);

            return customFields;
        }

        private static SettingsTab GetLunchSettings()
        {
            SettingsTab lunchSettingsTab = new SettingsTab("Lunch");
            SettingsGrid lunchSettingsGrid = new SettingsGrid("csg_products_price");

            Setting? setitng = GetSetting("useLunchPrices", "false");
            SettingParam param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "lunch_use_prices", setitng.Value);
            lunchSettingsGrid.SettingParams.Add(param);

            setitng = GetSetting("showPricesForUser", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "lunch_show_prices_to_user", setitng.Value, "");
            lunchSettingsGrid.SettingParams.Add(param);

            setitng = GetSetting("showPricesOnReports", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "lunch_show_price_on_reports", setitng.Value, "");
            lunchSettingsGrid.SettingParams.Add(param);

            setitng = GetSetting("priceOfUnorderedLunch", 0.ToString());
            param = new SettingParam(SettingParamTypes.SelectBox, setitng.Key, "lunch_unordered_meal_price", setitng.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("lunch_chosen_menu", ((int)Reports.ReportBase.LunchPricingType.DesignatedMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_first_menu", ((int)Reports.ReportBase.LunchPricingType.FirstMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_last_menu", ((int)Reports.ReportBase.LunchPricingType.LastMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_cheapest_menu", ((int)Reports.ReportBase.LunchPricingType.CheapestMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_most_expensive_menu", ((int)Reports.ReportBase.LunchPricingType.MostExpensiveMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_special_menu_price", ((int)Reports.ReportBase.LunchPricingType.SpecialMenuPrice).ToString()));
            lunchSettingsGrid.SettingParams.Add(param);

            setitng = GetSetting("valueOfUnorderedSpecialLunch", "0.00");
            param = new SettingParam(SettingParamTypes.Text, setitng.Key, "lunch_unordered_special_menu_price", setitng.Value, "");
            lunchSettingsGrid.SettingParams.Add(param);

            setitng = GetSetting("priceOfMissedLunch", 0.ToString());
            param = new SettingParam(SettingParamTypes.SelectBox, setitng.Key, "lunch_missed_meal_price", setitng.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("lunch_chosen_menu", ((int)Reports.ReportBase.LunchPricingType.DesignatedMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_first_menu", ((int)Reports.ReportBase.LunchPricingType.FirstMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_last_menu", ((int)Reports.ReportBase.LunchPricingType.LastMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_cheapest_menu", ((int)Reports.ReportBase.LunchPricingType.CheapestMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_most_expensive_menu", ((int)Reports.ReportBase.LunchPricingType.MostExpensiveMenu).ToString()));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_special_menu_price", ((int)Reports.ReportBase.LunchPricingType.SpecialMenuPrice).ToString()));
            lunchSettingsGrid.SettingParams.Add(param);

            setitng = GetSetting("valueOfMissedSpecialLunch", "0.00");
            param = new SettingParam(SettingParamTypes.Text, setitng.Key, "lunch_missed_special_menu_price", setitng.Value, "");
            lunchSettingsGrid.SettingParams.Add(param);
            lunchSettingsTab.SettingGrids.Add(lunchSettingsGrid);

            SettingsGrid lunchUsageGrid = new SettingsGrid("lunch_usage");

            setitng = GetSetting("useLunchGrouping", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "lunch_use_grouping", setitng.Value, "");
            lunchUsageGrid.SettingParams.Add(param);

            setitng = GetSetting("automaticLunchOrderTime", 120.ToString());
            param = new SettingParam(SettingParamTypes.Time, setitng.Key, "lunch_time_of_automatic_ordering", setitng.Value, "");
            lunchUsageGrid.SettingParams.Add(param);

            setitng = GetSetting("automaticLunchOrderPeriod", 14.ToString());
            param = new SettingParam(SettingParamTypes.Number, setitng.Key, "lunch_automatic_ordering_in_advance", setitng.Value, "");
            lunchUsageGrid.SettingParams.Add(param);

            setitng = GetSetting("allowUserChangeLunchAfterDeadline", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "lunch_allow_user_change_lunch_after_deadline", setitng.Value, "");
            lunchUsageGrid.SettingParams.Add(param);

            setitng = GetSetting("servedLunchIfLaterChoice", 0.ToString());
            param = new SettingParam(SettingParamTypes.SelectBox, setitng.Key, "ta_user_lunch_later_choice", setitng.Value, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("lunch_originaly_choosen", "0"));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_second_choice", "1"));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_more_expensive_option", "2"));
            param.SelectItems.Add(new SettingParamSelectValue("lunch_cheaper_option", "3"));
            lunchUsageGrid.SettingParams.Add(param);

            setitng = GetSetting("removeLunchOrderOnPresenceOrAbsence", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setitng.Key, "lunch_remove_orders_if_user_absent", setitng.Value, "");
            lunchUsageGrid.SettingParams.Add(param);
            lunchSettingsTab.SettingGrids.Add(lunchUsageGrid);

            return lunchSettingsTab;
        }

        private static SettingsTab GetHotelSettings()
        {
            SettingsTab hotel = new SettingsTab("hotel_hotel");

            SettingsGrid grid = new SettingsGrid("hw_general_settings");
            
            Setting? setting = GetSetting("hotelDefaultReservationStart", 840.ToString());
            SettingParam param = new SettingParam(SettingParamTypes.Time, setting.Key, "hotel_default_arrival_time", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("hotelDefaultReservationEnd", 600.ToString());
            param = new SettingParam(SettingParamTypes.Time, setting.Key, "hotel_default_departure_time", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("hotelGuestCodeLength", 4.ToString());
            param = new SettingParam(SettingParamTypes.Number, setting.Key, "hotel_access_code_length", setting.Value, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("hotelCodeMailContent", "");
            param = new SettingParam(SettingParamTypes.TextContainer, setting.Key, "hotel_access_code_email_template", setting.ExtendedValue, "");
            grid.SettingParams.Add(param);

            setting = GetSetting("hotelEmailSendType", "Manual");
            // The selected value comes from CodeksConfigManager.HotelEmailSendingMode, which
            // SaveSettings refreshes from "hotelEmailSendType", rather than from setting.Value.
            param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "hotel_access_code_delivery_type", CodeksConfigManager.HotelEmailSendingMode, "");
            param.SelectItems = new List<SettingParamSelectValue>();
            param.SelectItems.Add(new SettingParamSelectValue("hotel_manual", "Manual"));
            param.SelectItems.Add(new SettingParamSelectValue("sel_val_DisableReader", "Disabled"));
            grid.SettingParams.Add(param);

            hotel.SettingGrids.Add(grid);

            return hotel;
        }

        private static SettingsTab GetUserInterfaceSettings()
        {
            List<SettingParamSelectValue> dropdownSelectItems = new()
            {
                new SettingParamSelectValue("mm_name",                         ((int)UserDataColumns.Firstname).ToString()),
                new SettingParamSelectValue("mm_lastname",                     ((int)UserDataColumns.Lastname).ToString()),
                new SettingParamSelectValue("mm_department",                   ((int)UserDataColumns.Department).ToString()),
                new SettingParamSelectValue("mm_group",                        ((int)UserDataColumns.Group).ToString()),
                new SettingParamSelectValue("mm_card",                         ((int)UserDataColumns.Card).ToString()),
                new SettingParamSelectValue("mm_personal_ID",                  ((int)UserDataColumns.PersonalID).ToString()),
                new SettingParamSelectValue("mm_email",                        ((int)UserDataColumns.Email).ToString()),
                new SettingParamSelectValue("mm_username",                     ((int)UserDataColumns.Username).ToString()),
                new SettingParamSelectValue("ta_timetable_calendar",           ((int)UserDataColumns.Calendar).ToString()),
                new SettingParamSelectValue("takit_externalid",                ((int)UserDataColumns.ExternalID).ToString()),
                new SettingParamSelectValue("takit_exportid",                  ((int)UserDataColumns.ExportID).ToString()),
                new SettingParamSelectValue("mm_vehicle_registration_plate",   ((int)UserDataColumns.VehicleRegistrationPlate).ToString()),
            };

            
            // A custom field joins the column choices only after it has been given a name, and
            // that name becomes its label.
            Setting? setting = GetSetting("UserCustomField1", "");
            if (!string.IsNullOrEmpty(setting.Value))
            {
                dropdownSelectItems.Add(new SettingParamSelectValue(setting.Value,                 ((int)UserDataColumns.CustomField1).ToString()));
            }

            setting = GetSetting("UserCustomField2", "");
            if (!string.IsNullOrEmpty(setting.Value))
            {
                dropdownSelectItems.Add(new SettingParamSelectValue(setting.Value,                 ((int)UserDataColumns.CustomField2).ToString()));
            }

            setting = GetSetting("UserCustomField3", "");
            if (!string.IsNullOrEmpty(setting.Value))
            {
                dropdownSelectItems.Add(new SettingParamSelectValue(setting.Value,                 ((int)UserDataColumns.CustomField3).ToString()));
            }

            SettingsTab mmUserInterface = new SettingsTab("mm_user_interface");

            if (CodeksConfigManager.haveLicense(5, 0))
            {
                mmUserInterface.SettingGrids.Add(GetUserInterfaceTASettings(dropdownSelectItems));

                if (CodeksConfigManager.haveLicense(7, 11))
                {
                    var tadw = new SettingsGrid("ta_default_view");
                    // The options store member names through ToString(), not numbers.
                    setting = GetSetting("DefaultTAView", 0.ToString());
                    var param1 = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "ta_default_view", setting.Value, "");
                    param1.SelectItems = new List<SettingParamSelectValue>
                    {
                                new SettingParamSelectValue("ta_standard",          SettingDefaultTAView.Standard.ToString()),
                                new SettingParamSelectValue("ta_weekly_table_view", SettingDefaultTAView.WeeklyTableView.ToString()),
                    };
                    
                    tadw.SettingParams.Add(param1);
                    mmUserInterface.SettingGrids.Add(tadw);
                }
            }

            mmUserInterface.SettingGrids.Add(GetUserInterfaceGroupsSettings(dropdownSelectItems));
            mmUserInterface.SettingGrids.Add(GetUserInterfaceReportsSettings(dropdownSelectItems));
            mmUserInterface.SettingGrids.Add(GetUserInterfaceUsersSettings(dropdownSelectItems));
            mmUserInterface.SettingGrids.Add(GetUserInterfaceKeyManagerStatusSettings());
            mmUserInterface.SettingGrids.Add(GetMonitorDataSettings());
            return mmUserInterface;
        }

        private static SettingsGrid GetUserInterfaceKeyManagerStatusSettings()
        {
            SettingsGrid kmStatus = new SettingsGrid("mm_key_manager_status");
            Setting? setting = GetSetting("DefaultKeyManagerStatusView", 0.ToString());
            SettingParam param1 = new SettingParam(SettingParamTypes.SelectBox, setting.Key, "km_keys_status", setting.Value, "");
            param1.SelectItems = new List<SettingParamSelectValue>();
            param1.SelectItems.Add(new SettingParamSelectValue("ta_standard", SettingDefaultKeyManagerStatusView.Simple.DeclaredName()));
            param1.SelectItems.Add(new SettingParamSelectValue("mm_extended", SettingDefaultKeyManagerStatusView.Extended.ToString()));
            kmStatus.SettingParams.Add(param1);
            return kmStatus;
        }

        private static SettingsGrid GetUserInterfaceUsersSettings(List<SettingParamSelectValue> dropdownSelectItems)
        {
            SettingsGrid InterfaceUsers = new SettingsGrid("ta_users_table_user_columns");

            // Table columns are limited to 2–6 entries here and hover fields to 0–10. The default
            // "1,2,6,5,4,3" uses all six table slots.
            Setting? setting = GetSetting("InterfaceUsersUsersDataTable", DEFAULT_InterfaceUsersUsersDataTable);
            SettingParam param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_shown", setting.Value ?? "");
            param1.Minimum = 2;
            param1.Maximum = 6;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceUsers.SettingParams.Add(param1);

            setting = GetSetting("InterfaceUsersUsersDataHover", DEFAULT_InterfaceUsersUsersDataHover);
            param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_hover", setting.Value ?? "");
            param1.Minimum = 0;
            param1.Maximum = 10;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceUsers.SettingParams.Add(param1);

            return InterfaceUsers;
        }

        private static SettingsGrid GetUserInterfaceReportsSettings(List<SettingParamSelectValue> dropdownSelectItems)
        {
            SettingsGrid InterfaceReports = new SettingsGrid("ta_reports_table_user_columns");

            // Reports allow 2–5 table columns. The default "1,2,4,3" is Lastname, Firstname,
            // Group, Department.
            Setting? setting = GetSetting("InterfaceReportsUsersDataTable", DEFAULT_InterfaceReportsUsersDataTable);
            SettingParam param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_shown", setting.Value ?? "");
            param1.Minimum = 2;
            param1.Maximum = 5;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceReports.SettingParams.Add(param1);

            setting = GetSetting("InterfaceReportsUsersDataHover", DEFAULT_InterfaceReportsUsersDataHover);
            param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_hover", setting.Value ?? "");
            param1.Minimum = 0;
            param1.Maximum = 10;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceReports.SettingParams.Add(param1);

            return InterfaceReports;
        }

        private static SettingsGrid GetUserInterfaceGroupsSettings(List<SettingParamSelectValue> dropdownSelectItems)
        {
            SettingsGrid InterfaceGroups = new SettingsGrid("ta_groups_table_user_columns");

            // Groups allow 2–6 table columns. The default "1,2,3" is Lastname, Firstname,
            // Department.
            Setting? setting = GetSetting("InterfaceGroupsUsersDataTable", DEFAULT_InterfaceGroupsUsersDataTable);
            SettingParam param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_shown", setting.Value ?? "");
            param1.Minimum = 2;
            param1.Maximum = 6;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceGroups.SettingParams.Add(param1);

            setting = GetSetting("InterfaceGroupsUsersDataHover", DEFAULT_InterfaceGroupsUsersDataHover);
            param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_hover", setting.Value ?? "");
            param1.Minimum = 0;
            param1.Maximum = 10;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceGroups.SettingParams.Add(param1);

            return InterfaceGroups;
        }

        private static SettingsGrid GetUserInterfaceTASettings(List<SettingParamSelectValue> dropdownSelectItems)
        {
            SettingsGrid InterfaceTA = new SettingsGrid("ta_table_user_columns");

            // Time-and-attendance allows 2–5 table columns. The default "1,2,6,3" is Lastname,
            // Firstname, PersonalID, Department.
            Setting? setting = GetSetting("InterfaceTAUsersDataTable", DEFAULT_InterfaceTAUsersDataTable);
            SettingParam param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_shown", setting.Value ?? "");
            param1.Minimum = 2;
            param1.Maximum = 5;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceTA.SettingParams.Add(param1);

            setting = GetSetting("InterfaceTAUsersDataHover", DEFAULT_InterfaceTAUsersDataHover);
            param1 = new SettingParam(SettingParamTypes.OrderedList, setting.Key, "ta_data_hover", setting.Value ?? "");
            param1.Minimum = 0;
            param1.Maximum = 10;
            param1.Description = "takit_choose";
            param1.SelectItems = dropdownSelectItems;
            InterfaceTA.SettingParams.Add(param1);

            return InterfaceTA;
        }

        private static SettingsTab GetLcdLineContentSettings(string language)
        {
            SettingsTab lcdLineContentSettingsTab = new SettingsTab("ta_screen");
            
            List<SettingParamSelectValue> selectItems = new();
            foreach (LcdLineContent lcdLineContentValue in GetLcdLineContentValues())
            {
                // Labels are "lcd_content_" plus the member name, for example
                // "lcd_content_DateAndTime", and the stored value is the member's number.
                selectItems.Add(new SettingParamSelectValue($"lcd_content_{lcdLineContentValue.DeclaredName()}", $"{(int)lcdLineContentValue}"));
            }

            foreach (LcdLineContentInterval lcdLineContentIntervalValue in GetLcdLineContentIntervalValues())
            {
                string settingName = $"ta{lcdLineContentIntervalValue.DeclaredName()}LcdContentLine";

                SettingsGrid grid = new($"ta_displayed_data_registration_{lcdLineContentIntervalValue.DeclaredName()}");
                for (int i = 8, lineCount = TASettings.LcdLineContentCount, line = 1; line <= i; line++)
                {
                    string lineSettingName = settingName + line;
                    
                    Setting? setting = GetSetting(lineSettingName, 0.ToString());
                    SettingParam param = new SettingParam(SettingParamTypes.SelectBox, setting.Key, $"{TranslationManager.Translate("ta_line", "Line", language)} {line}", setting.Value, "");
                    // All lines and intervals share this one option list instance.
                    param.SelectItems = selectItems;
                    param.Hidden = (line > lineCount);
                    grid.SettingParams.Add(param);
                }

                lcdLineContentSettingsTab.SettingGrids.Add(grid);
            }

            return lcdLineContentSettingsTab;
        }

        /// <summary>
        /// Get values for attribute LcdLineContent which is required to be present in most mutable hardware units (e.g. regular LCD line or user list entry).
        /// </summary>
        public static IEnumerable<LcdLineContent> GetLcdLineContentValues()
        {
            // https://docs.microsoft.com/en-us/dotnet/csharp/language-reference/statements/iteration-statements#the-yield-return-statement

            yield return LcdLineContent.MessageNone;

            // Simple LCD line content
            yield return LcdLineContent.MessageLine1; 
            yield return LcdLineContent.MessageLine2;
            yield return LcdLineContent.MessageLine1_2;
            yield return LcdLineContent.UserFirstLastName;
            yield return LcdLineContent.UserLastFirstName;

            yield return LcdLineContent.ProcessingAnimation; 

            yield return LcdLineContent.DateAndTime;

            // This is checked when the sequence is enumerated, not when the method is called. The
            // three user-timetable contents are offered only with licence (5, 0).
            if (CodeksConfigManager.haveLicense(5, 0))
            {
                yield return LcdLineContent.UserLastTimetableView;
                yield return LcdLineContent.UserLastIntervalTimeInfo;
                yield return LcdLineContent.UserLastLunchSum;
            }
        }

        /// <summary>
        /// Get values for attribute LcdLineContentInterval which is required to be present in timetable interval LCD settings.
        /// </summary>
        public static IEnumerable<LcdLineContentInterval> GetLcdLineContentIntervalValues()
        {
            // https://docs.microsoft.com/en-us/dotnet/csharp/language-reference/statements/iteration-statements#the-yield-return-statement

            yield return LcdLineContentInterval.Entry;
            // Member names become part of stored keys through GetLcdLineContentSettings, so
            // renaming one would detach its existing line settings.
            yield return LcdLineContentInterval.Exit;
            yield return LcdLineContentInterval.GeneralIntervalStart;
            yield return LcdLineContentInterval.GeneralIntervalEnd;
            yield return LcdLineContentInterval.InfoPresent;
            yield return LcdLineContentInterval.InfoNotPresent;
        }

        /// <summary>
        /// Builds a reduced mail tab without POP3 or the notification flags, followed by the hotel
        /// tab.
        /// </summary>
        public static void GetHotelSettings(ref List<SettingsTab> settingsTabs)
        {
            SettingsTab smtpSettingsList = new SettingsTab("mail_settings");

            SettingsGrid smtpSettings = new SettingsGrid("smtp_settings");

            Setting? setitng = GetSetting("mail_port", string.Empty);
            if (!int.TryParse(setitng.Value, out int port))
                setitng.Value = "25";
            SettingParam prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "smtp_port", setitng.Value, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_host", string.Empty);
            prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "smtp_host", setitng.Value, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_username", string.Empty);
            prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "mail_username", setitng.Value, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_password", string.Empty);
            prm = new SettingParam(SettingParamTypes.Password, setitng.Key, "mail_password", setitng.ProtectedValue, "");
            smtpSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_options", ((int)SecureSocketOptions.Auto).ToString("d"));
            prm = new SettingParam(SettingParamTypes.SelectBox, setitng.Key, "mail_connection_security", setitng.Value, "");
            prm.SelectItems = Enum.GetValues(typeof(SecureSocketOptions))
                .Cast<SecureSocketOptions>()
                .Select(o => new SettingParamSelectValue($"{o:g}", $"{o:d}")).ToList();
            smtpSettings.SettingParams.Add(prm);

            smtpSettingsList.SettingGrids.Add(smtpSettings);


            SettingsGrid oAuthSettings = new SettingsGrid("mail_settings");

            setitng = GetSetting("mail_authentication_method", "basic");
            prm = new SettingParam(SettingParamTypes.SelectBox, setitng.Key, "mail_authentication_method", setitng.Value, "");
            prm.SelectItems = new List<SettingParamSelectValue>();
            prm.SelectItems.Add(new SettingParamSelectValue("mail_authentication_method_basic", "basic"));
            prm.SelectItems.Add(new SettingParamSelectValue("mail_authentication_method_oauth", "oauth"));
            oAuthSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_sender", string.Empty);
            prm = new SettingParam(SettingParamTypes.Email, setitng.Key, "mail_sender", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);

            setitng = GetSetting("mail_name", string.Empty);
            prm = new SettingParam(SettingParamTypes.Text, setitng.Key, "mail_name", setitng.Value, "");
            oAuthSettings.SettingParams.Add(prm);
            smtpSettingsList.SettingGrids.Add(oAuthSettings);

            SettingsGrid mailTestGrid = new SettingsGrid("mail_test_email_setting");
            prm = new SettingParam(SettingParamTypes.Function, "am_stat_send", "mail_send_test_message", "email_test", "");
            mailTestGrid.SettingParams.Add(prm);
            smtpSettingsList.SettingGrids.Add(mailTestGrid);

            settingsTabs.Add(smtpSettingsList);
            settingsTabs.Add(GetHotelSettings());
        }

        public static SettingsGrid GetMonitorDataSettings()
        {
            SettingsGrid monitor = new SettingsGrid("mm_monitor");
            var setting = GetSetting("MonitorShowPersonalId", "false");
            SettingParam param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_personal_id", setting.Value, "");
            monitor.SettingParams.Add(param);
            setting = GetSetting("MonitorShowExternalId", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_external_id", setting.Value, "");
            monitor.SettingParams.Add(param);
            setting = GetSetting("MonitorShowExportId", "false");
            param = new SettingParam(SettingParamTypes.CheckBox, setting.Key, "ta_show_export_id", setting.Value, "");
            monitor.SettingParams.Add(param);
            return monitor;
        }

        public static SettingsTab GetTravelOrdersTab()
        {
            SettingsTab travelOrdersSettings = new("pn_travel_orders");
            
            SettingsGrid grid = new("pn_travel_orders");
            
            Setting? setting = GetSetting("ManualAdditionOfDailyAllowances", false.ToString().ToLower());
            SettingParam param = new(SettingParamTypes.CheckBox, setting.Key, "pn_manual_addition_of_daily_allowances", setting.Value);
            grid.SettingParams.Add(param);

            setting = GetSetting("DisplayFrequentDestinationsSelector", true.ToString().ToLower());
            param = new(SettingParamTypes.CheckBox, setting.Key, "pn_display_frequent_destinations_selector", setting.Value);
            grid.SettingParams.Add(param);

            travelOrdersSettings.SettingGrids.Add(grid);

            return travelOrdersSettings;
        }
    }
}
