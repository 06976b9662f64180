/*
 * Decides, on each call with the current time, which active automatic report definitions are due,
 * works out each one's date range and allowed users, builds the report file and emails it, or runs
 * a hardware events export instead. TriggerGeneration runs one of two passes: a new-day pass for
 * definitions with ReportTimeSchedule 0, run once 20 minutes after TASettings.LastNewDay moves to
 * a later date, or an ordinary pass for definitions with a time-of-day schedule. Each candidate
 * goes through GetDataAndGenerateReport, which checks the computed trigger time against the
 * definition's LastGenerated, resolves start and end dates and user ids, and calls
 * GenerateAutomaticReport. GenerateAutomaticReport stores a new LastGenerated before building the
 * report, and the next call's due check depends on that stored value. The static LastTriggeredTime
 * is the shared state that keeps the new-day pass from repeating.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Reports.Lunch;
using Fentevo.Application.Reports.TA;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Models;
using Fentevo.Rest.Services.Reports;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using DeserializationReportServiceRequest = Fentevo.Rest.Services.Reports.ReportServiceRequest;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// All members are static, so every caller shares the same LastTriggeredTime and logger.
    /// </summary>
    public class AutomaticReportGenerator
    {
        protected static IMessageLog logger;
        /// <summary>
        /// Only its date is compared, against TASettings.LastNewDay. It starts as
        /// DateTime.MinValue, so within a process the first call made 20 minutes or more after
        /// LastNewDay runs the new-day pass.
        /// </summary>
        public static DateTime LastTriggeredTime;

        static AutomaticReportGenerator()
        {
            logger = MessageLogFactory.GetMessageLogger(typeof(AutomaticReportGenerator), "");
        }

        #region TriggerGeneration

        /// <summary>
        /// Returns without doing anything unless the TimeAttendance or the Lunch module is
        /// licensed. Any call that does not qualify as a new day runs the ordinary pass, including
        /// calls made after the new-day pass has already run that day.
        /// </summary>
        public static void TriggerGeneration(DateTime now)
        {
            if (!CodeksConfigManager.haveLicense(LicenseModuleFlags.TimeAttendance) &&
                !CodeksConfigManager.haveLicense(LicenseModuleFlags.Lunch))
            {
                return;
            }

            logger.LogMessage(TraceMessageConstants.InOutService, "IN", "", "TriggerGeneration");
            DateTime today = now.Date;
            // Gives the new-day handling a 20-minute delay after the recorded new day.
            DateTime lastNewDayTime = TASettings.LastNewDay.AddMinutes(20);

            // Example: LastNewDay is the 10th at 00:05 and LastTriggeredTime is on the 9th. From
            // 00:25 on the 10th this branch runs once. It then sets LastTriggeredTime to the 10th,
            // which keeps the branch closed until LastNewDay reaches the 11th.
            if (TASettings.LastNewDay.Date > LastTriggeredTime.Date && lastNewDayTime < now) // New day
            {
                // Set before the loop. GetDataAndGenerateReport catches its own exceptions, so a
                // failing report is not retried through this branch on the same day.
                LastTriggeredTime = now;
                // Only definitions with no time-of-day offset belong to the new-day pass.
                var autoReports = from ar in FentevoObjectCollection<AutomaticReport>.GetAll()
                                  where ar.ReportTimeSchedule == 0 && ar.IsActive
                                  select ar;

                foreach (AutomaticReport autoReport in autoReports)
                {
                    // Trigger periods not handled below keep local midnight today as their trigger
                    // time.
                    DateTime reportTriggerTime = DateTime.Today;
                    switch (autoReport.TriggerPeriod)
                    {
                        case PeriodModes.Weekly:
                            DateTime start = DateTimeUtils.GetFirstDayOfWeek(today);
                            // ScheduleDay is 1-based. ScheduleDay 1 gives the first day of the
                            // week, and ScheduleDay 3 gives two days later.
                            reportTriggerTime = start.AddDays(autoReport.ScheduleDay - 1);
                            break;
                        case PeriodModes.Monthly:
                            start = DateTimeUtils.GetFirstDayOfMonth(today);
                            // Example: ScheduleDay 15 gives the 15th of the current month.
                            reportTriggerTime = start.AddDays(autoReport.ScheduleDay - 1);
                            break;
                        case PeriodModes.Daily:
                            start = DateTime.Today;
                            reportTriggerTime = start.AddMinutes(autoReport.ReportTimeSchedule);
                            break;
                        case PeriodModes.AfterOneTime:
                            start = autoReport.LastGenerated;
                            // With ReportTimeSchedule 0 in this pass, the trigger time equals
                            // LastGenerated. The strict greater-than test in
                            // GetDataAndGenerateReport therefore rejects the AfterOneTime clause,
                            // and only the date clause can match.
                            reportTriggerTime = start.AddMinutes(autoReport.ReportTimeSchedule);
                            break;
                    }
                    GetDataAndGenerateReport(reportTriggerTime, today, now, autoReport);
                }
                // Records the new-day run as a persisted setting.
                SettingsRepository.SetValue("AutomaticReportLastTriggered", now);
            }
            else // ordinary hour
            {
                // Definitions with a minute offset are checked on every ordinary call. The due
                // check in GetDataAndGenerateReport keeps them from running repeatedly.
                var autoReports = from ar in FentevoObjectCollection<AutomaticReport>.GetAll()
                                  where ar.ReportTimeSchedule != 0 && ar.IsActive
                                  select ar;

                foreach (AutomaticReport autoReport in autoReports)
                {
                    DateTime reportTriggerTime = DateTime.Today;
                    switch (autoReport.TriggerPeriod)
                    {
                        case PeriodModes.Weekly:
                            DateTime start = DateTimeUtils.GetFirstDayOfWeek(today);
                            start = start.AddDays(autoReport.ScheduleDay - 1);
                            // ReportTimeSchedule is a minute offset. Example: ScheduleDay 2 and
                            // 480 give the second day of the week at 08:00.
                            reportTriggerTime = start.AddMinutes(autoReport.ReportTimeSchedule);
                            break;
                        case PeriodModes.Monthly:
                            start = DateTimeUtils.GetFirstDayOfMonth(today);
                            start = start.AddDays(autoReport.ScheduleDay - 1);
                            reportTriggerTime = start.AddMinutes(autoReport.ReportTimeSchedule);
                            break;
                        case PeriodModes.Daily:
                            start = DateTime.Today;
                            reportTriggerTime = start.AddMinutes(autoReport.ReportTimeSchedule);
                            break;
                        case PeriodModes.AfterOneTime:
                            start = autoReport.LastGenerated;
                            // Example: LastGenerated at 10:00 with 90 minutes gives 11:30. The
                            // report fires on the first call after 11:30, and the next trigger is
                            // then measured from the new LastGenerated.
                            reportTriggerTime = start.AddMinutes(autoReport.ReportTimeSchedule);
                            break;
                    }
                    GetDataAndGenerateReport(reportTriggerTime, today, now, autoReport);
                }
            }
        }

        /// <summary>
        /// Any exception is caught and logged with the report title, so one faulty definition does
        /// not stop the loop in TriggerGeneration from reaching the rest.
        /// </summary>
        public static void GetDataAndGenerateReport(DateTime reportTriggerTime, DateTime today, DateTime now, AutomaticReport autoReport)
        {
            try
            {
                // The first clause allows at most one run per calendar day, because the trigger
                // date must be later than LastGenerated's date. The second clause lets
                // AfterOneTime reports run several times a day. Example: LastGenerated on the
                // 10th, daily schedule 480, now the 11th at 08:05. The trigger is the 11th at
                // 08:00, which is on a later date and already past, so the report runs.
                if ((reportTriggerTime.Date > autoReport.LastGenerated.Date && reportTriggerTime < now)
                    || (autoReport.TriggerPeriod == PeriodModes.AfterOneTime && reportTriggerTime > autoReport.LastGenerated && reportTriggerTime < now))
                {
                    logger.LogMessage(TraceMessageConstants.InOutService, $"Triggering autoreport: [Id:{autoReport.Id}] {autoReport.Title}, reportTriggerTime: {reportTriggerTime}, autoReport.LastGenerated: {autoReport.LastGenerated} ", "", "GetDataAndGenerateReport");

                    List<int> allowedUserIds = new List<int>();
                    List<int> allowedRemotesUserIds = new List<int>();

                    DateTime start;
                    DateTime end;

                    switch (autoReport.ReportStartDate)
                    {
                        case ReportStartDateMode.LastMonth:
                            // Moves the trigger date back StartMonthCorrector months and
                            // StartDateCorrector days. AddMonths clamps to the last valid day of
                            // the target month.
                            var corrected = reportTriggerTime.Date.AddMonths(-autoReport.StartMonthCorrector).AddDays(-autoReport.StartDateCorrector);
                            var lastMonthLastDay = corrected.GetLastDayOfMonth().Day;
                            // The end offset starts at -1 day. It grows by however many days the
                            // trigger's day-of-month exceeds the length of the corrected month.
                            var monthsLengthDiffAdd = -1;

                            if (reportTriggerTime.Date.Day > lastMonthLastDay)
                                monthsLengthDiffAdd += reportTriggerTime.Date.Day - lastMonthLastDay;

                            // Entirety of the last month
                            if (autoReport.ReportPeriodLength == -1)
                            {
                                start = corrected;
                                // Example: trigger on 1 March, StartMonthCorrector 1,
                                // StartDateCorrector 0. The start is 1 Feb, the offset stays -1,
                                // and the end is 1 Mar minus one day, i.e. 28 Feb in a non-leap
                                // year.
                                end = start.AddMonths(1).AddDays(monthsLengthDiffAdd);
                            }
                            else // ReportPeriodLength is the number of days from the start of the current month
                            {
                                start = corrected;
                                // The end is the last tick before start plus ReportPeriodLength
                                // days. Example: length 10 from 1 Feb ends at 10 Feb
                                // 23:59:59.9999999.
                                end = start
                                    .AddDays(autoReport.ReportPeriodLength)
                                    .AddTicks(-1);
                            }
                            break;
                        case ReportStartDateMode.CurrentMonth:
                            start = today.GetFirstDayOfMonth();
                            // Here the end is the last day of the month or start plus the length
                            // in days, with no tick subtracted.
                            end = autoReport.ReportPeriodLength == -1
                                ? start.GetLastDayOfMonth()
                                : start.AddDays(autoReport.ReportPeriodLength);
                            break;
                        case ReportStartDateMode.LastWeek:
                            if (autoReport.ReportType == ReportTypes.LunchReport)
                            {
                                var request = new ReportLunchFilters();
                                var serializerOrders = new XmlSerializer(typeof(ReportLunchFilters));
                                var reader = XmlReader.Create(new StringReader(autoReport.ReportDefinition));
                                request = (ReportLunchFilters)serializerOrders.Deserialize(reader);

                                // Last week
                                if (request.ReportType == ReportLunchFilters.LunchReportType.Order)
                                {
                                    start = today.GetFirstDayOfWeek();
                                    start = start.AddDays(7 * autoReport.StartWeekCorrector); // 1 week into the future
                                    // Six days after start, so the range covers seven calendar
                                    // days including both ends.
                                    end = start.AddDays(6);
                                }
                                else // Usage
                                {
                                    start = today.GetFirstDayOfWeek();
                                    // Usage looks back instead. StartWeekCorrector 1 gives the
                                    // week before the current one.
                                    start = start.AddDays(7 * autoReport.StartWeekCorrector * -1); // 1 weeks into the past
                                    end = start.AddDays(6);
                                }

                                break;
                            }
                            else
                            {
                                start = today.GetFirstDayOfWeek();
                                // The extra -7 shifts non-lunch reports one week further back than
                                // lunch usage. With StartWeekCorrector 0 this gives the previous
                                // week.
                                start = start.AddDays(7 * autoReport.StartWeekCorrector * -1 - 7); // 2 weeks into the past
                                end = start.AddDays(6);
                                break;
                            }
                        default:
                            // A single day. Lunch reports move forward StartDateCorrector days and
                            // other types move back, so a corrector of 1 gives tomorrow for lunch
                            // and yesterday otherwise.
                            if (autoReport.ReportType == ReportTypes.LunchReport)
                            {
                                start = today.AddDays(autoReport.StartDateCorrector);
                                end = start;
                            }
                            else
                            {
                                start = today.AddDays(autoReport.StartDateCorrector * -1);
                                end = start;
                            }
                            break;
                    }

                    var onlyTA = false;
                    // Error reports are limited to time attendance users, both in the
                    // per-recipient filter and in the all-users list.
                    if (autoReport.ReportType == ReportTypes.ErrorReport)
                        onlyTA = true;

                    // Default language. Per recipient it is replaced through the ref parameter of
                    // GetAllowedUserIds.
                    var reportLang = CodeksConfigManager.codeksDefaultLanguage;

                    // In permission mode each recipient gets a separate report, built only from
                    // the users they may see, in their language, and mailed only to them.
                    if (autoReport.CheckRecipientsPermissions)
                    {
                        var recipients = GetRecipients(autoReport.AdminRecipients, autoReport.UserRecipients);
                        foreach (object recipient in recipients)
                        {
                            allowedUserIds = GetAllowedUserIds(recipient, ref reportLang, onlyTA);
                            List<object> onlyThisRecipient = new List<object>();
                            onlyThisRecipient.Add(recipient);
                            // Called once per recipient, so LastGenerated is saved again for each
                            // one.
                            GenerateAutomaticReport(autoReport, now, allowedUserIds, reportLang, start, end, onlyThisRecipient);
                        }
                    }
                    else
                    {
                        if (!onlyTA)
                            allowedUserIds = FentevoObjectCollection<User>.GetAll().Select(u => u.Id).ToList();
                        else
                            allowedUserIds = FentevoObjectCollection<User>.GetAll().FindAll(u => u.IsTimeAttendance).Select(u => u.Id).ToList();

                        // A single report covers all (or all time attendance) users. Passing null
                        // makes GenerateAutomaticReport send it to every configured recipient.
                        GenerateAutomaticReport(autoReport, now, allowedUserIds, CodeksConfigManager.codeksDefaultLanguage, start, end, null);
                    }
                }
                else
                {
                    logger.LogMessage(TraceMessageConstants.InOutService, $"Not triggering autoreport: [Id:{autoReport.Id}] {autoReport.Title}", "", "GetDataAndGenerateReport");
                }
            }
            catch (Exception e)
            {
                logger.LogMessage(TraceMessageConstants.TraceException, "GetDataAndGenerateReport: " + autoReport.Title, e);
            }
        }

        /// <summary>
        /// Sets reportLang to the recipient's language and collects their department-based ids for
        /// the Reports right. It passes those ids to UsersRepository.PagedGetUsers as the allowed
        /// set and returns the ids of the users it yields. A null recipient or another type leaves
        /// the id list empty.
        /// </summary>
        private static List<int> GetAllowedUserIds(object recipient, ref string reportLang, bool onlyTA)
        {
            var allowedIds = new List<int>();
            Dictionary<string, string> additionalFilters = new Dictionary<string, string>();
            // bool.ToString gives "True"/"False", so the filter values are lowercased to
            // "true"/"false".
            additionalFilters.Add("onlytausers", onlyTA.ToString().ToLower());
            additionalFilters.Add("showUserCards", true.ToString().ToLower());
            if (recipient != null)
            {
                if (recipient.GetType() == typeof(Administrator))
                {
                    Administrator admin = (Administrator)recipient;
                    reportLang = admin.Language;
                    allowedIds = DepartmentsRepository.GetForAdministrator(admin, AdminRight.ObjectTypeEnum.Reports);
                }
                else if (recipient.GetType() == typeof(User))
                {
                    User user = (User)recipient;
                    reportLang = user.Language;
                    allowedIds = DepartmentsRepository.GetForUser(user, AdminRight.ObjectTypeEnum.Reports);
                }
            }

            int origTotalCount = 0;
            MinimalUser[] users;
            UsersRepository.PagedGetUsers(0, -1, 0, string.Empty, false, additionalFilters, allowedIds, 0, out users, ref origTotalCount, false);
            var result = new List<int>();
            foreach (MinimalUser user in users)
            {
                result.Add(Convert.ToInt32(user.Id));
            }
            return result;
        }

        /// <summary>
        /// Both arguments are space-separated id lists. Tokens that do not parse, including empty
        /// ones from doubled spaces, and ids GetIfSet does not find are skipped. Administrators
        /// come before users, and duplicates are kept. Null or blank input adds nothing.
        /// </summary>
        private static List<object> GetRecipients(string adminRecipients, string userRecipients)
        {
            var recipients = new List<object>();
            if (!string.IsNullOrWhiteSpace(adminRecipients))
            {
                string[] adminRecipientIds = adminRecipients.Split(' ');
                foreach (string adminRecipientId in adminRecipientIds)
                {
                    int id;
                    if (int.TryParse(adminRecipientId, out id))
                    {
                        Administrator admin = FentevoObjectCollection<Administrator>.GetIfSet(id);
                        if (admin != null)
                        {
                            recipients.Add(admin);
                        }
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(userRecipients))
            {
                string[] userRecipientIds = userRecipients.Split(' ');
                foreach (string userRecipientId in userRecipientIds)
                {
                    int id;
                    if (int.TryParse(userRecipientId, out id))
                    {
                        User user = FentevoObjectCollection<User>.GetIfSet(id);
                        if (user != null)
                        {
                            recipients.Add(user);
                        }
                    }
                }
            }
            return recipients;
        }

        /// <summary>
        /// The path returned by the report classes is a file name that is later combined with
        /// GeneratedReportsDirectory. Report types other than error and lunch leave it empty, so
        /// nothing is mailed for them.
        /// </summary>
        private static void GenerateAutomaticReport(AutomaticReport autoReport, DateTime now, List<int> userIds, string reportLang, DateTime reportFrom, DateTime reportTo, List<object> recipientsList)
        {
            logger.LogMessage(TraceMessageConstants.InOutService, "IN", "", "GenerateAutomaticReport");
            string path = string.Empty;

            // We don't want to update the modification here for this report type until commands have been sent - doing so prevents a constant trigger loop.
            if (autoReport.ReportType != ReportTypes.HardareEventsExport)
            {
                // Stamped with the wall clock rather than the now argument, and saved before
                // generation. A report whose generation then fails still counts as generated in
                // the next due check.
                autoReport.LastGenerated = DateTime.Now;
                AutomaticReportRepository.Save(autoReport);
            }

            // Null means the report is not per recipient, so every configured administrator and
            // user receives it.
            if (recipientsList == null)
            {
                recipientsList = GetRecipients(autoReport.AdminRecipients, autoReport.UserRecipients);
            }

            // ReportDefinition holds ReportErrorFilters XML.
            if (autoReport.ReportType == ReportTypes.ErrorReport)
            {
                var request = new ReportErrorFilters();
                var serializerOrders = new XmlSerializer(typeof(ReportErrorFilters));
                var reader = XmlReader.Create(new StringReader(autoReport.ReportDefinition));
                request = (ReportErrorFilters)serializerOrders.Deserialize(reader);

                var outputFormat = FileFormat.None;
                var pageBreakAfterUser = false;
                // ReportValues optionally holds a serialized ReportServiceRequest that supplies
                // the output format and the page-break option. Without it the format is
                // FileFormat.None and there are no page breaks.
                if (!string.IsNullOrEmpty(autoReport.ReportValues))
                {
                    var input = new DeserializationReportServiceRequest();
                    var serializerRequest = new XmlSerializer(typeof(DeserializationReportServiceRequest));
                    reader = XmlReader.Create(new StringReader(autoReport.ReportValues));
                    input = (DeserializationReportServiceRequest)serializerRequest.Deserialize(reader);
                    outputFormat = input.OutputFormat;
                    pageBreakAfterUser = input.BreakPageAfterUser;
                }

                var reportADV = new ErrorReportADV(new ReportCreatorInfo(reportLang));
                List<User> users = UsersRepository.GetUsers(userIds);
                path = reportADV.GenerateReport(users, reportFrom, reportTo, request, outputFormat, pageBreakAfterUser);
            }
            else if (autoReport.ReportType == ReportTypes.LunchReport)
            {
                var request = new ReportLunchFilters();
                var serializerOrders = new XmlSerializer(typeof(ReportLunchFilters));
                var reader = XmlReader.Create(new StringReader(autoReport.ReportDefinition));
                request = (ReportLunchFilters)serializerOrders.Deserialize(reader);

                if (request.ReportType == ReportLunchFilters.LunchReportType.Usage)
                {
                    LunchUserReport reportADV = new LunchUserReport(new ReportCreatorInfo(reportLang));

                    Dictionary<int, List<int>> locationIntervals = new Dictionary<int, List<int>>();
                    // LocationId 0 selects every location with all its intervals. A specific
                    // location is used only when interval ids are given. Otherwise the dictionary
                    // stays empty.
                    if (request.LocationId == 0)
                    {
                        locationIntervals = LunchLocationRepository.GetAllLocationIntervals();
                    }
                    else if (request.IntervalIds.Count > 0)
                    {
                        locationIntervals.Add(request.LocationId, request.IntervalIds);
                    }

                    path = reportADV.GenerateReport(reportFrom, reportTo, locationIntervals, 1, userIds, false, 0, request.DetailedView, request.Format, request.LunchStatus, request.UsersFilter);
                }
                else if (request.ReportType == ReportLunchFilters.LunchReportType.Order)
                {
                    LunchOrdersReport reportADV = new LunchOrdersReport(new ReportCreatorInfo(reportLang));

                    Dictionary<int, List<int>> locationIntervals = new Dictionary<int, List<int>>();
                    if (request.LocationId == 0)
                    {
                        locationIntervals = LunchLocationRepository.GetAllLocationIntervals();
                    }
                    else if (request.IntervalIds.Count > 0)
                    {
                        locationIntervals.Add(request.LocationId, request.IntervalIds);
                    }

                    path = reportADV.GenerateReport(reportFrom, reportTo, locationIntervals, 1, userIds, false, 0, request.DetailedView, request.ShowLunchSummary, request.Format, request.UsersFilter);
                }
            }

            // The export runs regardless of path and recipients, and no mail is sent for it here.
            if (autoReport.ReportType == ReportTypes.HardareEventsExport)             
			{  
                 HardwareEventsExport.Execute(now, autoReport);                 
			}
            else if (!string.IsNullOrWhiteSpace(path) && recipientsList.Count > 0)
            {
                List<string> addresses = new List<string>();
                foreach (object recipient in recipientsList)
                {
                    if (recipient.GetType() == typeof(Administrator))
                    {
                        Administrator admin = (Administrator)recipient;
                        // Recipients that are deleted or have a blank email are left out of the
                        // address list.
                        if (admin != null && !string.IsNullOrWhiteSpace(admin.Email) && !admin.Deleted)
                            addresses.Add(admin.Email);
                    }
                    else if (recipient.GetType() == typeof(User))
                    {
                        User user = (User)recipient;
                        if (user != null && !string.IsNullOrWhiteSpace(user.Email) && !user.Deleted)
                            addresses.Add(user.Email);
                    }
                }

                path = JDirectory.SafePathCombine(CodeksConfigManager.GeneratedReportsDirectory, path);

                string subject = TranslationManager.Translate("mm_auto_report", reportLang) + ": " + autoReport.Title;
                string htmlBody = autoReport.Title + " " + TranslationManager.Translate("mm_date", reportLang) + " ";
                if (autoReport.ReportType == ReportTypes.LunchReport)
                    htmlBody += DateTime.Today.AddDays(autoReport.StartDateCorrector).ToShortDateString();
                else
                    htmlBody += DateTime.Today.ToShortDateString();

                // The generated file is attached as the only attachment.
                MailManager.Send(null, addresses, subject, htmlBody, false, new[] { path });
            }
            else
            {
                // Also reached when the report was built but no recipients resolved.
                logger.LogMessage(TraceMessageConstants.Trace, "GenerateAutomaticReport Report not generated or no mail recipients defined.", "", "GenerateAutomaticReport");
            }

            logger.LogMessage(TraceMessageConstants.InOutService, "out", "", "GenerateAutomaticReport");
        }
        #endregion TriggerGeneration
    }
}
