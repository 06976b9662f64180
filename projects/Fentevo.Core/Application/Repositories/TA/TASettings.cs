/*
 * Loads the time-attendance configuration into process-wide static fields, so other code reads
 * settings straight off the class without passing objects around. Load reads each setting through
 * SettingsRepository with a built-in fallback, and it first resolves the system statistics and
 * intervals through their repositories. A few values come from other sources: the server URL can
 * fall back to CodeksConfigManager, mobile location is derived from licence data, and the
 * drive-route minimum depends on a licence check. LCD line contents are built into a dictionary
 * keyed by every enum value. Until Load has run, fields without initializers hold their language
 * defaults.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Definitions;
using static Fentevo.Domain.TA.UserSaldo;

using static Fentevo.Domain.Timetable;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Application.Repositories.TA
{
    /// <summary>
    /// Every member is static: mutable fields filled by Load, and const defaults that Load passes
    /// as fallbacks. An instance carries no state of its own.
    /// </summary>
    public class TASettings
    {

        #region Public members

        /// <summary>
        /// The initial value matters because Load passes the field's current value, in whole
        /// minutes, as its fallback. A second Load therefore falls back to whatever the previous
        /// load set, not to these initializers.
        /// </summary>
        public static TimeSpan NewDay = new TimeSpan(0,0,0);
		
		/// <summary>
		/// Stored by Load as minutes: 20:00 is 1200 minutes and 12:00 for NightWorkNewDay is 720.
		/// The (int) cast in Load drops any seconds.
		/// </summary>
		public static TimeSpan NightWork = new TimeSpan(20, 0, 0);
		public static TimeSpan NightWorkNewDay = new TimeSpan(12, 0, 0);
		/// <summary>
		/// These and the other fields without initializers stay 0 or false until Load assigns them.
		/// </summary>
		public static int LunchTreshold;
        public static bool CountSecondLunch;
		public static int SecondLunchTreshold;
		public static int SecondLunchInHoursTreshold;
        public static int RestBetweenConsecutiveWorkDays;
        public static bool NotifyOnIllegalEntry;
        public static bool NotifyOnPrematureEntry;
        public static LunchCountModeType LunchCountMode;
        public static DriveCountModeType DriveCountMode;
        public static bool CountIntervalDrives;
        /// <summary>
        /// Null until the first Load. Each Load replaces it with a new dictionary, so code still
        /// holding the old reference keeps the old contents.
        /// </summary>
        public static Dictionary<LcdLineContentInterval, LcdLineContent[]> LcdLineContentSettings;
        public static int CONST_MAX_SUMTIME = 4800;
        /// <summary>
        /// Sets the length of every LCD content array built by GetLcdLineContentSettings and the
        /// number of keys read per interval. Changing it changes both.
        /// </summary>
        public static int LcdLineContentCount = 5;
        public static SaldoCalculationType SaldoCalculationMode;
        /// <summary>
        /// Load falls back to DateTime.MinValue for both of these when passing the repository
        /// default.
        /// </summary>
        public static DateTime LastNewDay;
        public static DateTime LastNightWorkNewDay;
        /// <summary>
        /// Load runs this through DateTimeUtils.GetLastDayOfMonth, so it holds the normalised
        /// month-end date rather than the raw stored value.
        /// </summary>
        public static DateTime EditingLockMonth;
        public static bool AllowSuperAdminLockedTAEdit;
        public static bool MandatoryReasonForChanges;
        public static bool EnableRemoteHelp;

        public static string IpCameraFilenameFormat = "";

        /// <summary>
        /// Load does not assign this field, passwordRequiredSecurityLevel or
        /// eventPrioritiesEnabled, so they keep their initializers unless other code sets them.
        /// </summary>
        public static int passwordMinCharacters = 10;
        public static int passwordRequiredSecurityLevel = -1;
        public const bool passwordMustContainCapitalLetter = true;
        public const bool passwordMustContainSpecialCharacter = true;
        public const bool passwordDontAllowSimplePasswords = true;
        public static bool eventPrioritiesEnabled = false;
        public static bool showUserCardAndPIN;
        public static bool IntervalsStrictMode;
        
        /// <summary>
        /// Overwritten in Load only when the module licence check passes. Otherwise the current
        /// value, initially 2, is kept and still pushed to UserDrivesSummary.
        /// </summary>
        public static decimal minDriveRouteDistance = 2;

        // Report settings
        public static bool DisableReportsForReadonlyUsers;

        // Preview TA settings
        public static bool ShowDailysNotesAboveTimeline;

        // Remarks and notes settings
        public static bool DisableDailyNotesForReadyonlyUsers;
        public static bool DisableMonthlyRemarksForReadyonlyUsers;
        public static bool DisableYearlyRemarksForReadyonlyUsers;

        // Report settings
        public static bool RecomputeLeaveStatistics;
        public static bool EnableCustomReportFilter;

        // Browser TA settings
        public static int TaLimitUserTAHistory;
        public static int TaLimitAnnounceHistory;

        // Leave announces
        public static int LeaveAnnouncesDaysInAdvance;
        public static int LeaveAnnouncesDaysInAdvanceToCancel;
        public static bool LeaveAnnouncesCancelApprovedRequests;
        public static bool LeaveAnnouncesApproveCancellationOfApprovedRequests;
        public static bool LeaveAnnouncesReplacementFunctionality;
        public static bool LeaveAnnouncesMiddleAddresseeFunctionality;
        public static bool LeaveAnnouncesUniformLeave;
        public static AbsenceConfirmationAction LeaveAnnouncesConfirmationAction;

        // Presence announces
        public static int PresenceAnnouncesDaysInAdvance;
        public static int PresenceAnnouncesDaysInAdvanceToCancel;
        public static bool PresenceAnnouncesCancelApprovedRequests;
        public static bool PresenceAnnouncesApproveCancellationOfApprovedRequests;
        public static AbsenceConfirmationAction PresenceAnnouncesConfirmationAction;

        // Permits
        public static int PermitsDaysInAdvance;
        public static int PermitsDaysInAdvanceToCancel;
        public static bool PermitsCancelApprovedRequests;
        public static bool PermitsApproveCancellationOfApprovedRequests;

        // Overtime
        public static int OvertimeAnnouncesDaysInAdvance;
        public static int OvertimeAnnouncesDaysInAdvanceToCancel;
        public static bool OvertimeAnnouncesCancelApprovedRequests;
        public static bool OvertimeAnnouncesApproveCancellationOfApprovedRequests;

        // Corrections
        public static int TaCorrectionsDaysInAdvance;
        public static int TaCorrectionsDaysInAdvanceToCancel;

        /// <summary>
        /// Filled by Load through GetExtendedValue, the only read in Load that uses that method
        /// instead of GetValue.
        /// </summary>
        public static string GoogleOAuthRefreshToken;

        // BRGST
        public static string BrgstCCODE = "";
        public static string BrgstSYSTID = "";
        public static string BrgstLunchSubtype = "";
        public static string BrgstLunchInfotype = "";
        public static string BrgstDriveSubtype = "";
        public static string BrgstDriveInfotype = "";

        // ZENDENIA
        public static string ZENDENIAFileIdentifier = "Fentevo";

        public static string UserCustomField1 = "";
        public static string UserCustomField2 = "";
        public static string UserCustomField3 = "";

        /// <summary>
        /// After Load this never ends in '/': the stored value, or the config link path when that
        /// is empty, has trailing slashes trimmed.
        /// </summary>
        public static string ServerURL = "";

        // Saldo transfer settings
        public static bool UseMonthlySaldoTransferLimit;
        public static int MonthlySaldoTransferLimit;
        public static bool UsePeriodSaldoTransferLimit;
        public static int PeriodSaldoTransferLimit;
        public static bool EnableSaldoTransferCut;
        /// <summary>
        /// Null until the first Load, then rebuilt as a fresh list on every load from the
        /// comma-separated stored setting.
        /// </summary>
        public static List<Int32> SaldoCutMonths;
        public static int SaldoTransferCutValue;
        public static int SaldoTransferCutDay;

        //geo registration
        public static bool WEBRegistrationRequiresLocation;
        public static bool MobileRegistrationRequiresLocation;
        public static bool MobileRegistrationRequiredActiveConnectionToServer;

        //Worktime approval
        public static bool EnableWorktimeApproval;
        public static bool WorktimeApprovalLocksEditing;
        public static PeriodModes WorktimeApprovalType;

        public static bool EBolLimitToWorkObligation;

        /// <summary>
        /// Resolved by alias in LoadSystemStatisticsAndIntervals. Like the Interval fields below,
        /// they are null until that method runs.
        /// </summary>
        public static Statistic StatisticWorkTime;
		public static Statistic StatisticNotPresent;
		public static Statistic StatisticOnlyEntry;
		public static Statistic StatisticWeekend;
		public static Statistic StatisticNoReturn;
		public static Statistic StatisticHoliday;
		public static Statistic StatisticLeave;
        public static Statistic StatisticOldLeave;
        public static Statistic StatisticSysPrivate;
		public static Statistic StatisticError;
        public static Statistic StatisticOnlyExit;
        public static Statistic StatisticHolidayHours;
        public static Statistic StatisticPreviousLeave;

        /// <summary>
        /// Resolved by interval type in LoadSystemStatisticsAndIntervals.
        /// </summary>
        public static Interval IntervalSysPrivate;
		public static Interval IntervalSysOvertime;
		public static Interval IntervalSysError;
        public static Interval IntervalSysEntryExit;
        public static Interval IntervalUndefined;
        public static Interval IntervalSysLunchUndefined;
        

        #endregion

        #region Constants

        /// <summary>
        /// The const defaults below are passed by Load as fallback arguments. Because they are
        /// const, their values are compiled into any code that reads them.
        /// </summary>
        public const int defaultLunchTreshold = 240;
        public const bool defaultCountSecondLunch = true;
        public const int defaultSecondLunchTreshold = 720;
        public const int defaultSecondLunchInHoursTreshold = 600;

        public const LunchCountModeType defaultLunchCountMode = LunchCountModeType.StandardCounting;
        public const DriveCountModeType defaultDriveCountMode = DriveCountModeType.StandardCounting;
        public const bool defaultCountIntervalDrives = false;
        /// <summary>
        /// Used through GetValue&lt;SaldoCalculationType&gt;, so the fallback and the result share
        /// the enum type.
        /// </summary>
        public const SaldoCalculationType defaultSaldoCalculationMode = SaldoCalculationType.OneYear;

        public const bool defaultshowUserCardAndPIN = true;
        public const bool defaultIntervalsStrictMode = false;

        // Report settings
        public const bool defaultRecomputeLeaveStatistics = true;

        // TA settings
        public const int defaultTaLimitUserTAHistory = 12;
        public const int defaultTaLimitAnnounceHistory = 12;

        // Leave announces
        public const int defaultLeaveAnnouncesDaysInAdvance = 0;
        public const int defaultLeaveAnnouncesDaysInAdvanceToCancel = 0;
        public const bool defaultLeaveAnnouncesCancelApprovedRequests = false;
        public const bool defaultLeaveAnnouncesApproveCancellationOfApprovedRequests = true;
        public const bool defaultLeaveAnnouncesReplacementFunctionality = false;
        public const bool defaultLeaveAnnouncesMiddleAddresseeFunctionality = false;
        public const bool defaultLeaveAnnouncesUniformLeave = true;
        public const AbsenceConfirmationAction defaultLeaveAnnouncesConfirmationAction = AbsenceConfirmationAction.Leave;

        // Presence announces
        public const int defaultPresenceAnnouncesDaysInAdvance = 0;
        public const int defaultPresenceAnnouncesDaysInAdvanceToCancel = 0;
        public const bool defaultPresenceAnnouncesCancelApprovedRequests = false;
        public const bool defaultPresenceAnnouncesApproveCancellationOfApprovedRequests = true;
        public const AbsenceConfirmationAction defaultPresenceAnnouncesConfirmationAction = AbsenceConfirmationAction.Leave;

        // Permits
        public const int defaultPermitsDaysInAdvance = 0;
        public const int defaultPermitsDaysInAdvanceToCancel = 0;
        public const bool defaultPermitsCancelApprovedRequests = false;
        public const bool defaultPermitsApproveCancellationOfApprovedRequests = true;

        // Overtime
        public const int defaultOvertimeAnnouncesDaysInAdvance = 0;
        public const int defaultOvertimeAnnouncesDaysInAdvanceToCancel = 0;
        public const bool defaultOvertimeAnnouncesCancelApprovedRequests = false;

        // Corrections
        public const int defaultTaCorrectionsDaysInAdvance = -30;
        public const int defaultTaCorrectionsDaysInAdvanceToCancel = -30;

        // Saldo transfer settings
        public const bool defaultUseMonthlySaldoTransferLimit = false;
        public const int defaultMonthlySaldoTransferLimit = 0;
        public const bool defaultUsePeriodSaldoTransferLimit = false;
        public const int defaultPeriodSaldoTransferLimit = 0;
        public const bool defaultEnableSaldoTransferCut = false;
        public const int defaultSaldoTransferCutPeriod = 3;
        /// <summary>
        /// Evaluates to 1800. It is the fallback Load passes for SaldoTransferCutValue.
        /// </summary>
        public const int defaultSaldoTransferCutValue = 30 * 60;
        public const int defaultSaldoTransferCutDay = 1;

        public const bool defaultWEBRegistrationRequiresLocation = false;
        public const bool defaultMobileRegistrationRequiredActiveConnectionToServer = false;

        //Worktime approval
        public const bool defaultEnableWorktimeApproval = false;
        public const bool defaultWorktimeApprovalLocksEditing = false;
        public const PeriodModes defaultWorktimeApprovalType = PeriodModes.month;

        #endregion

        /// <summary>
        /// Every construction reloads all static fields, which affects every reader in the process
        /// and not just this instance.
        /// </summary>
        public TASettings()
        {
            Load();
        }

        /// <summary>
        /// Static, so it is initialised before any static method here runs, including a Load
        /// triggered by the constructor.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Reads the settings in order and assigns each static field in turn. There is no locking
        /// or swapping of a complete snapshot, so concurrent readers can see a mix of old and new
        /// values while it runs.
        /// </summary>
        public static void Load()
        {
            log.LogMessage(Message.DebugData, "TASettings.Load", "");

            // Done first so the statistic and interval references are refreshed together with the
            // settings. Nothing later in Load depends on them.
            LoadSystemStatisticsAndIntervals();

            // The stored value is a minute count. Passing (int)NewDay.TotalMinutes makes the
            // current value the fallback: an initial 0:00 gives 0, and NightWork's 20:00 gives
            // 1200.
            NewDay = TimeSpan.FromMinutes(SettingsRepository.GetValue("NewDay", (int)NewDay.TotalMinutes));
            NightWork = TimeSpan.FromMinutes(SettingsRepository.GetValue("NightWork", (int)NightWork.TotalMinutes));
            NightWorkNewDay = TimeSpan.FromMinutes(SettingsRepository.GetValue("NightWorkNewDay", (int)NightWorkNewDay.TotalMinutes));
            LunchTreshold = SettingsRepository.GetValue("taLunchTreshold", defaultLunchTreshold);
            CountSecondLunch = SettingsRepository.GetValue("taCountSecondLunch", defaultCountSecondLunch);
            SecondLunchTreshold = SettingsRepository.GetValue("taSecondLunchTreshold", defaultSecondLunchTreshold);
            SecondLunchInHoursTreshold = SettingsRepository.GetValue("taSecondLunchInHoursTreshold", defaultSecondLunchInHoursTreshold);
            // The explicit type argument makes the repository return the enum type. Later enum
            // reads, such as the confirmation actions, rely on inference from the const default
            // instead.
            LunchCountMode = SettingsRepository.GetValue<LunchCountModeType>("taLunchCountMode", defaultLunchCountMode);
            DriveCountMode = SettingsRepository.GetValue<DriveCountModeType>("taDriveCountMode", defaultDriveCountMode);
            CountIntervalDrives = SettingsRepository.GetValue("taCountIntervalDrives", defaultCountIntervalDrives);
            // Rebuilt on every load, reading LcdLineContentCount keys for each
            // LcdLineContentInterval value.
            LcdLineContentSettings = GetLcdLineContentSettings();
            LastNewDay = SettingsRepository.GetValue("LastNewDay", DateTime.MinValue);
            LastNightWorkNewDay = SettingsRepository.GetValue("LastNightWorkNewDay", DateTime.MinValue);
            RestBetweenConsecutiveWorkDays = SettingsRepository.GetValue("taRestBetweenConsecutiveWorkDays", 0);
            NotifyOnIllegalEntry = SettingsRepository.GetValue("taNotifyOnIllegalEntry", false);
            NotifyOnPrematureEntry = SettingsRepository.GetValue("taNotifyOnPrematureEntry", false);
            // Whatever date is stored, or one month before AccessRevision.InitialRevisionDate as
            // the fallback, is moved to its month's last day before being kept.
            EditingLockMonth = DateTimeUtils.GetLastDayOfMonth(SettingsRepository.GetValue("taLockEditingMonth", AccessRevision.InitialRevisionDate.AddMonths(-1)));
            AllowSuperAdminLockedTAEdit = SettingsRepository.GetValue("taAllowSuperAdminTAEdit", false);
            MandatoryReasonForChanges = SettingsRepository.GetValue("taMandatoryReasonForChanges", false);
            
            // Unlike the notes and remarks flags below, which fall back to false, this one falls
            // back to a literal true.
            DisableReportsForReadonlyUsers = SettingsRepository.GetValue("taDisableReportsForReadonlyUsers", true);
            ShowDailysNotesAboveTimeline = SettingsRepository.GetValue("taShowDailyNotesAboveTimeline", false);
            DisableDailyNotesForReadyonlyUsers = SettingsRepository.GetValue("taDisableDailyNotesForReadonlyUsers", false);
            DisableMonthlyRemarksForReadyonlyUsers = SettingsRepository.GetValue("taDisableMonthlyRemarksForReadonlyUsers", false);
            DisableYearlyRemarksForReadyonlyUsers = SettingsRepository.GetValue("taDisableYearlyRemarksForReadonlyUsers", false);
            RecomputeLeaveStatistics = SettingsRepository.GetValue("taRecomputeLeaveStatistics", defaultRecomputeLeaveStatistics);
            EnableCustomReportFilter = SettingsRepository.GetValue("taEnableCustomReportFilter", false);

            // Uses a snake_case key and falls back to true, unlike the neighbouring ta-prefixed
            // flags.
            EnableRemoteHelp = SettingsRepository.GetValue("enable_remote_help",true);
            
            SaldoCalculationMode = SettingsRepository.GetValue<SaldoCalculationType>("taSaldoCalculateMode", defaultSaldoCalculationMode);
            EBolLimitToWorkObligation = SettingsRepository.GetValue("eBolLimitToWorkObligation", false);

            BrgstCCODE = SettingsRepository.GetValue("taDayStatsCCODE", String.Empty);
            BrgstSYSTID = SettingsRepository.GetValue("taDayStatsSYSTID", String.Empty);
            BrgstLunchSubtype = SettingsRepository.GetValue("taDayStatsLunchSubtype", String.Empty);
            BrgstLunchInfotype = SettingsRepository.GetValue("taDayStatsLunchInfoType", String.Empty);
            BrgstDriveSubtype = SettingsRepository.GetValue("taDayStatsDriveSubtype", String.Empty);
            BrgstDriveInfotype = SettingsRepository.GetValue("taDayStatsDriveInfoType", String.Empty);

            // zendenia settings :
            ZENDENIAFileIdentifier = SettingsRepository.GetValue("taZENDENIAFileIdentifier", "Fentevo");

            UserCustomField1 = SettingsRepository.GetValue("customField1",  "");
            UserCustomField2 = SettingsRepository.GetValue("customField2",  "");
            UserCustomField3 = SettingsRepository.GetValue("customField3",  "");

            // Called with no fallback argument. An empty or null result switches to the config
            // link path on the next line.
            ServerURL = SettingsRepository.GetValue("server_url");
            if (string.IsNullOrEmpty(ServerURL)) ServerURL = CodeksConfigManager.GetLinkPath();
            // Normalises the URL so callers can append paths with a leading '/'. For example,
            // "host/app/" becomes "host/app".
            ServerURL = ServerURL.TrimEnd('/');

            // Saldo transfer limits :
            UseMonthlySaldoTransferLimit = SettingsRepository.GetValue("taUseMonthlySaldoTransferLimit", defaultUseMonthlySaldoTransferLimit);
            MonthlySaldoTransferLimit = SettingsRepository.GetValue("taMonthlySaldoTransferLimit", defaultMonthlySaldoTransferLimit);
            UsePeriodSaldoTransferLimit = SettingsRepository.GetValue("taUsePeriodSaldoTransferLimit", defaultUsePeriodSaldoTransferLimit);
            PeriodSaldoTransferLimit = SettingsRepository.GetValue("taPeriodSaldoTransferLimit", defaultPeriodSaldoTransferLimit);
            showUserCardAndPIN = SettingsRepository.GetValue("showUserCardAndPIN", defaultshowUserCardAndPIN);

            IntervalsStrictMode = SettingsRepository.GetValue("taIntervalsStrictMode", defaultIntervalsStrictMode);

            // TA user TA history limit
            TaLimitUserTAHistory = SettingsRepository.GetValue("taLimitUserTAHistory", defaultTaLimitUserTAHistory);
            TaLimitAnnounceHistory = SettingsRepository.GetValue("taLimitAnnounceHistory", defaultTaLimitAnnounceHistory);

            // Leave announces
            LeaveAnnouncesDaysInAdvance = SettingsRepository.GetValue("leave_announces_days_in_advance", defaultLeaveAnnouncesDaysInAdvance);
            LeaveAnnouncesDaysInAdvanceToCancel = SettingsRepository.GetValue("leave_announces_days_in_advance_to_cancel", defaultLeaveAnnouncesDaysInAdvanceToCancel);
            LeaveAnnouncesCancelApprovedRequests = SettingsRepository.GetValue("leave_announces_cancel_approved_requests", defaultLeaveAnnouncesCancelApprovedRequests);
            LeaveAnnouncesApproveCancellationOfApprovedRequests = SettingsRepository.GetValue("leave_announces_approve_cancellation_of_approved_requests", defaultLeaveAnnouncesApproveCancellationOfApprovedRequests);
            LeaveAnnouncesReplacementFunctionality = SettingsRepository.GetValue("leave_announces_replacement_functionality", defaultLeaveAnnouncesReplacementFunctionality);
            LeaveAnnouncesMiddleAddresseeFunctionality = SettingsRepository.GetValue("leave_announces_middle_addressee_functionality", defaultLeaveAnnouncesMiddleAddresseeFunctionality);
            LeaveAnnouncesUniformLeave = SettingsRepository.GetValue("leave_announces_uniform_leave", defaultLeaveAnnouncesUniformLeave);
            LeaveAnnouncesConfirmationAction = SettingsRepository.GetValue("leave_announces_confirmation_action", defaultLeaveAnnouncesConfirmationAction);

            // Presence announces
            PresenceAnnouncesDaysInAdvance = SettingsRepository.GetValue("presence_announces_days_in_advance", defaultPresenceAnnouncesDaysInAdvance);
            PresenceAnnouncesDaysInAdvanceToCancel = SettingsRepository.GetValue("presence_announces_days_in_advance_to_cancel", defaultPresenceAnnouncesDaysInAdvanceToCancel);
            PresenceAnnouncesCancelApprovedRequests = SettingsRepository.GetValue("presence_announces_cancel_approved_requests", defaultPresenceAnnouncesCancelApprovedRequests);
            PresenceAnnouncesApproveCancellationOfApprovedRequests = SettingsRepository.GetValue("presence_announces_approve_cancellation_of_approved_requests", defaultPresenceAnnouncesApproveCancellationOfApprovedRequests);
            PresenceAnnouncesConfirmationAction = SettingsRepository.GetValue("presence_announces_confirmation_action", defaultPresenceAnnouncesConfirmationAction);

            // Permits
            PermitsDaysInAdvance = SettingsRepository.GetValue("permits_days_in_advance", defaultPermitsDaysInAdvance);
            PermitsDaysInAdvanceToCancel = SettingsRepository.GetValue("permits_days_in_advance_to_cancel", defaultPermitsDaysInAdvanceToCancel);
            PermitsCancelApprovedRequests = SettingsRepository.GetValue("permits_cancel_approved_requests", defaultPermitsCancelApprovedRequests);
            PermitsApproveCancellationOfApprovedRequests = SettingsRepository.GetValue("permits_approve_cancellation_of_approved_requests", defaultPermitsApproveCancellationOfApprovedRequests);

            // Overtime
            OvertimeAnnouncesDaysInAdvance = SettingsRepository.GetValue("overtime_announces_days_in_advance", defaultOvertimeAnnouncesDaysInAdvance);
            OvertimeAnnouncesDaysInAdvanceToCancel = SettingsRepository.GetValue("overtime_announces_days_in_advance_to_cancel", defaultOvertimeAnnouncesDaysInAdvanceToCancel);
            OvertimeAnnouncesCancelApprovedRequests = SettingsRepository.GetValue("overtime_announces_cancel_approved_requests", defaultOvertimeAnnouncesCancelApprovedRequests);

            // Corrections
            TaCorrectionsDaysInAdvance = SettingsRepository.GetValue("ta_corrections_days_in_advance", defaultTaCorrectionsDaysInAdvance);
            TaCorrectionsDaysInAdvanceToCancel = SettingsRepository.GetValue("ta_corrections_days_in_advance_to_cancel", defaultTaCorrectionsDaysInAdvanceToCancel);

            // The only setting Load reads through GetExtendedValue rather than GetValue.
            GoogleOAuthRefreshToken = SettingsRepository.GetExtendedValue("GoogleOAuthRefreshToken", String.Empty);

            IpCameraFilenameFormat = SettingsRepository.GetValue("IpCameraFilenameFormat", string.Empty);

            EnableSaldoTransferCut = SettingsRepository.GetValue("taEnablePeriodicalSaldoTransferCut", defaultEnableSaldoTransferCut);
            // A new list on each load, so months from a previous configuration never carry over.
            SaldoCutMonths = new List<int>();
            // An empty setting splits into a single empty entry. That entry fails TryParse below,
            // so the list stays empty.
            string[] saldoCutMonths = SettingsRepository.GetValue("taSaldoTransferCutMonths", String.Empty).Split(',');
            foreach (string p in saldoCutMonths)
            {
                int period;
                // Keeps only whole numbers from 1 to 12, in stored order and with duplicates kept.
                // For example, "3,6,x,13,3" gives [3, 6, 3]. Int32.TryParse's default style also
                // accepts surrounding spaces, so " 6" counts.
                if (Int32.TryParse(p, out period) && period >= 1 && period <= 12)
                {
                    TASettings.SaldoCutMonths.Add(period);
                }
            }

            SaldoTransferCutValue = SettingsRepository.GetValue("taSaldoTransferCutValue", defaultSaldoTransferCutValue);
            SaldoTransferCutDay = SettingsRepository.GetValue("taSaldoTransferCutDay", defaultSaldoTransferCutDay);

            // The key must match the stored spelling exactly. Changing it would stop existing
            // values from being read.
            WEBRegistrationRequiresLocation = SettingsRepository.GetValue("taWEBRegistrationRegiuresRegistration", defaultWEBRegistrationRequiresLocation);
            // Not read from settings at all: the flag is true when the geo-registration licence is
            // present or the first activation is after a fixed cut-off.
            MobileRegistrationRequiresLocation = (CodeksConfigManager.hasGeoRegistationLicense) || (CodeksConfigManager.FirstActivation > new DateTime(2021, 10, 1));
            MobileRegistrationRequiredActiveConnectionToServer = SettingsRepository.GetValue("taRequireActiveConnectionToServer", defaultMobileRegistrationRequiredActiveConnectionToServer);

            EnableWorktimeApproval = SettingsRepository.GetValue("taPeriodWorktimeApproval", defaultEnableWorktimeApproval);
            // Like the registration key above, this key must keep its exact stored spelling.
            WorktimeApprovalLocksEditing = SettingsRepository.GetValue("taWorktmeApprovalLocksEditing", defaultWorktimeApprovalLocksEditing);
            WorktimeApprovalType = SettingsRepository.GetValue("taWorktimeApprovalType", defaultWorktimeApprovalType);

            // Without this licence, the stored taDriveRoutesMinDistance is ignored and the
            // previous minDriveRouteDistance stays.
            if (CodeksConfigManager.haveLicense(LicenseType.Module, 14))
                minDriveRouteDistance = SettingsRepository.GetValue("taDriveRoutesMinDistance", 2m);
            
            // Must follow the conditional assignment so UserDrivesSummary always receives the
            // value chosen in this load, whether or not the licence branch ran.
            UserDrivesSummary.minimalDriveRouteDistance = minDriveRouteDistance;
        }

        /// <summary>
        /// Public, so it can refresh these references without rereading the other settings. Load
        /// also calls it before anything else.
        /// </summary>
        public static void LoadSystemStatisticsAndIntervals()
        {
            // Statistics :
            StatisticWorkTime = StatisticsRepository.FindStatisticByAlias(StatAliasType.WorkTime);
            StatisticNotPresent = StatisticsRepository.FindStatisticByAlias(StatAliasType.NotPresent);
            StatisticOnlyEntry = StatisticsRepository.FindStatisticByAlias(StatAliasType.OnlyEntry);
            StatisticWeekend = StatisticsRepository.FindStatisticByAlias(StatAliasType.Weekend);
            StatisticNoReturn = StatisticsRepository.FindStatisticByAlias(StatAliasType.NoReturn);
            StatisticHoliday = StatisticsRepository.FindStatisticByAlias(StatAliasType.Holiday);
            StatisticLeave = StatisticsRepository.FindStatisticByAlias(StatAliasType.Leave);
            StatisticOldLeave = StatisticsRepository.FindStatisticByAlias(StatAliasType.OldLeave);
            StatisticSysPrivate = StatisticsRepository.FindStatisticByAlias(StatAliasType.Private);
            StatisticError = StatisticsRepository.FindStatisticByAlias(StatAliasType.Error);
            StatisticOnlyExit = StatisticsRepository.FindStatisticByAlias(StatAliasType.OnlyExit);
            StatisticHolidayHours = StatisticsRepository.FindStatisticByAlias(StatAliasType.HolidayHours);
            StatisticPreviousLeave = StatisticsRepository.FindStatisticByAlias(StatAliasType.PreviousLeave);

            // Intervals :
            IntervalSysPrivate = TimetablesRepository.GetIntervalByType(IntervalTypes.SysPrivate);
            IntervalSysOvertime = TimetablesRepository.GetIntervalByType(IntervalTypes.Overtime);
            IntervalSysError = TimetablesRepository.GetIntervalByType(IntervalTypes.SysError);
            IntervalSysEntryExit = TimetablesRepository.GetIntervalByType(IntervalTypes.SysEntryExit);
            IntervalUndefined = TimetablesRepository.GetIntervalByType(IntervalTypes.SysUndefined);
            IntervalSysLunchUndefined = TimetablesRepository.GetIntervalByType(IntervalTypes.SysLunchUndefined);
        }

        /// <summary>
        /// Builds one LcdLineContent array per LcdLineContentInterval value. Each array has length
        /// LcdLineContentCount and holds LcdLineContent.Empty as the fallback for each line.
        /// </summary>
        private static Dictionary<LcdLineContentInterval, LcdLineContent[]> GetLcdLineContentSettings()
        {
            Dictionary<LcdLineContentInterval, LcdLineContent[]> result = new Dictionary<LcdLineContentInterval, LcdLineContent[]>();

            // For each interval create array of LcdContents
            foreach (LcdLineContentInterval i in Enum.GetValues(typeof(LcdLineContentInterval)))
            {
                // The array is 0-based while the line numbers in keys are 1-based, hence the l - 1
                // index below.
                result[i] = new LcdLineContent[LcdLineContentCount];

                // For each interval read all 5 settings
                for (int l = 1; l <= LcdLineContentCount; l++)
                {
                    string lcdContentLineKey = String.Format("ta{0}LcdContentLine{1}", i.DeclaredName(), l.ToString());
                    result[i][l - 1] = SettingsRepository.GetValue<LcdLineContent>(lcdContentLineKey, LcdLineContent.Empty);
                }
            }

            // Holds an entry for every enum value, even when none of that value's keys are stored.
            // In that case each element is LcdLineContent.Empty.
            return result;
        }


    }
}
