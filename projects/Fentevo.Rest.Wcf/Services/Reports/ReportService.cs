/*
 * Serves report work over WCF web HTTP. It builds report files into the generated-reports
 * directory and returns their names and URLs, or streams a stored PDF or a report built on the
 * fly. It also stores and runs SQL report definitions, stores automatic report definitions, and
 * mails one report per user. Most methods hold the shared LockManager.Locker: reads and generation
 * take an upgradable read lock, and saves and deletes take a write lock. CheckPermitedUsers runs
 * before generation and rewrites the request's user, department and place filters to what the
 * session may see. Most outcomes come back as a Status code, where 0 is success, plus a message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Web;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.Application.Managers;
using Fentevo.Application.Reports;
using Fentevo.Application.Reports.TA;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Reports
{
    /// <summary>
    /// The session data, report creator, trace writer and rights checks it calls are not declared
    /// here, so they come from ServiceBase. Each public method builds its own response object. No
    /// request state is kept between calls apart from the logger.
    /// </summary>
    public class ReportService : ServiceBase, IReportService
    {
        /// <summary>
        /// Set once in the constructor for this service type, and used by GetReport, the generate
        /// methods, DeleteAutomaticReport and CheckPermitedUsers to write debug and failure
        /// entries.
        /// </summary>
        private IMessageLog log;

        public ReportService()
        {
            log = GetLogger(typeof(ReportService));
        }

        /// <summary>
        /// Sends a report file that an earlier generate call placed in the generated-reports
        /// directory, as a PDF attachment named after the requested document. When the file is
        /// missing or anything throws, it returns a small HTML fragment built by writeError instead
        /// of the file. The number passed to writeError only appears inside that text, because the
        /// HTTP status is not set here.
        /// </summary>
        public Stream GetReport(ReportServiceRequest request)
        {
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                FileStream fs = null;
                try
                {
                    // no-store is added on every path, for the file and for the error pages, so
                    // browsers and proxies do not keep a copy of the download.
                    WebOperationContext.Current.OutgoingResponse.Headers.Add("Cache-Control", "no-store");

                    // The client-supplied DocumentName is joined under GeneratedReportsDirectory
                    // through SafePathCombine rather than Path.Combine, so the path is built only
                    // by that helper.
                    var path = JDirectory.SafePathCombine(CodeksConfigManager.GeneratedReportsDirectory, new string[] { request.DocumentName });

                    if (File.Exists(path))
                    {
                        // The content type is PDF whatever the file's extension is. A report
                        // generated in another output format is still labelled application/pdf.
                        WebOperationContext.Current.OutgoingResponse.ContentType = "application/pdf";
                        WebOperationContext.Current.OutgoingResponse.Headers.Add("content-disposition", "attachment; filename=" + request.DocumentName);

                        // The FileInfo is only used to put the bare file name into the trace
                        // entry.
                        var fi = new FileInfo(path);
                        SaveTraceMessage(ServiceIds.GetReport, TraceAction.Export, null, 0, "Got report: " + fi.Name);

                        // The open file stream is handed back to the hosting layer, which reads it
                        // into the response. The method does not close it itself.
                        return File.OpenRead(path);
                    }
                    else                     //file doesnt extists
                    {
                        // 400 ends up only in the heading text of the fragment. The document name
                        // is HTML-encoded inside writeError.
                        var strError = writeError(400, "Datoteka '" + request.DocumentName + "' ne obstaja!");
                        var buffer = Encoding.UTF8.GetBytes(strError);

                        WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
                        return new MemoryStream(buffer);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure from the path helper, the header writes, the trace call or
                    // opening the file lands here and is logged under the "HttpFileServer" label
                    // before a 500-style fragment is returned.
                    log.LogMessage(Message.Exception, "HttpFileServer", ex);

                    var strError = writeError(500, "Server Error: " + ex.Message);
                    var buffer = Encoding.UTF8.GetBytes(strError);

                    WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
                    return new MemoryStream(buffer);
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }
        }

        /// <summary>
        /// Builds a one-line HTML heading from a status number and a message. Only the message is
        /// HTML-encoded. For example, writeError(500, "a&lt;b") gives "&lt;h1&gt;500:
        /// a&amp;lt;b&lt;/h1&gt;".
        /// </summary>
        private string writeError(int status, string message)
        {
            return "<h1>" + status + ": " + WebUtility.HtmlEncode(message) + "</h1>";
        }

        /// <summary>
        /// Generates one of four absence or presence reports, chosen by the integer ReportType (1
        /// to 4), and returns the file name and URL. The status codes are -1 for a missing session,
        /// -6 when report 3 lacks its dates, -7 when no file name came back (this includes any
        /// ReportType outside 1 to 4), and 0 on success. Unlike GenerateReport, it does not run
        /// CheckPermitedUsers, so the filters pass to the report classes as sent.
        /// </summary>
        public ReportServiceResponse GenerateAbsenceReport(AddonAbsenceReportRequest request)
        {
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                var response = new ReportServiceResponse();
                response.Message = "Success";
                response.Status = 0;

                var reportLang = GetUsersLanguage();
                var generatedReport = String.Empty;

                // The session is checked before the switch because cases 1, 2 and 4 read
                // sessionData.User.Id and case 3 passes the whole session on.
                var session = sessionData;
                if (session == null)
                {
                    response.Status = -1;
                    response.Message = "Invalid session.";
                    return response;
                }

                log.LogMessage(Message.Debug, "GenerateAbsenceReport " + request.ReportType, "", "", null, 6);
                switch (request.ReportType)
                {
                    case 1:
                        var aar = new AbsenceAnnounceReport(ReportCreator);
                        // The current user's id goes first, so the report class knows who is
                        // asking, followed by the request's filter fields and the output format.
                        generatedReport = aar.GenerateReport(sessionData.User.Id, request.FilterUser, request.FilterLeaveDays, request.FilterDateRequested, request.FilterDateFrom, request.FilterDateTo, request.FilterType, request.FilterComment, request.FilterNotes, request.FilterRecipients, request.FilterPUser, request.FilterRplUser, request.FilterActions, request.OutputFormat);
                        SaveTraceMessage(ServiceIds.GenerateAbsenceReport, TraceAction.Export, typeof(AbsenceAnnounceReport), 0, "Generated absence report: " + generatedReport);
                        break;
                    case 2:
                        var taPermitsReport = new PermitsReport(ReportCreator);
                        generatedReport = taPermitsReport.GenerateReport(sessionData.User.Id, request.FilterUser, request.FilterDateRequested, request.FilterDateFrom, request.FilterDateTo, request.FilterTimeFrom, request.FilterTimeTo, request.FilterType, request.FilterComment, request.FilterNotes, request.FilterRecipients, request.FilterPUser, request.FilterActions, request.OutputFormat);
                        SaveTraceMessage(ServiceIds.GenerateAbsenceReport, TraceAction.Export, typeof(PermitsReport), 0, "Generated permits report: " + generatedReport);
                        break;
                    case 3:
                        // Report 3 unwraps both dates with .Value, so a missing date would throw.
                        // The check returns -6 before that can happen.
                        if (request.FilterDateFrom == null || request.FilterDateTo == null)
                        {
                            response.Status = -6;
                            response.Message = "FilterDateFrom and FilterDateTo must be specified!";

                            return response;
                        }
                        var taAbsenceOverviewReport = new AbsenceOverviewReport(sessionData, ReportCreator);
                        generatedReport = taAbsenceOverviewReport.GenerateReport(request.FilterDateFrom.Value, request.FilterDateTo.Value, request.OnlyUsersWithAnnounces, request.OnlyConfirmedAnnounces, request.FilterUser, request.FilterDepartment, request.OrderBy, request.Desc, request.OutputFormat);
                        SaveTraceMessage(ServiceIds.GenerateAbsenceOverviewReport, TraceAction.Export, typeof(AbsenceOverviewReport), 0, "Generated absence overview report: " + generatedReport);
                        break;
                    case 4:
                        var taPresenceReport = new PresenceAnnounceReport(ReportCreator);
                        generatedReport = taPresenceReport.GenerateReport(sessionData.User.Id, request.FilterUser, request.FilterDateRequested, request.FilterDateFrom, request.FilterDateTo, request.FilterType, request.FilterComment, request.FilterNotes, request.FilterRecipients, request.FilterPUser, request.FilterActions, request.OutputFormat);
                        SaveTraceMessage(ServiceIds.GeneratePresenceReport, TraceAction.Export, typeof(PresenceAnnounceReport), 0, "Generated presence report: " + generatedReport);
                        break;
                }

                // A null or empty name means either that the report class produced nothing or that
                // ReportType matched no case, since generatedReport keeps its String.Empty start
                // value.
                if (string.IsNullOrEmpty(generatedReport))
                {
                    response.Status = -7;
                    response.Message = "ReportNotGenerated";
                    return response;
                }

                // Filename gets forward slashes, so a name returned as "sub\r.pdf" on Windows
                // becomes "sub/r.pdf". url appends the name exactly as the report class returned
                // it.
                response.Filename = generatedReport.Replace(Path.DirectorySeparatorChar, '/');
                response.Message = "ReportGenerated";
                response.Status = 0;
                response.url = CodeksConfigManager.GeneratedReportsFolder + generatedReport;
                return response;
            }
        }

        /***** Reports *****/
        public async Task<ReportServiceResponse> GenerateTAReport(ReportServiceRequest request)    // 100 - 199
        {
            // Passes the request straight to GenerateReport. The comment range 100–199 matches the
            // time-attendance enum values handled there.
            return await GenerateReport(request);
        }

        /// <summary>
        /// Same delegation as GenerateTAReport. The report type inside the request alone decides
        /// what GenerateReport builds.
        /// </summary>
        public async Task<ReportServiceResponse> GenerateCustomReport(ReportServiceRequest request)
        {
            return await GenerateReport(request);
        }

        // Main Report function
        public async Task<ReportServiceResponse> GenerateReport(ReportServiceRequest request)
        {
            // Main dispatcher for ReportTypes. It checks and narrows the request, loads the users
            // once, fills in default times for a few types, runs the matching report class and
            // returns its file name and URL. Typical results are -5 from the permission check, -1,
            // -2 or -6 from case-specific refusals, -7 when no file name came back, and 0 with
            // Filename and url on success.
            ReportServiceResponse response = new ReportServiceResponse();
            string respStatMsg = "";
            int respStatId;
            // CheckPermitedUsers both validates and mutates the request: it replaces UserIds,
            // PlaceIds, DepartmentIds and, for user sessions, UserId. It must run before
            // UsersRepository.GetUsers below, so that only permitted users are loaded.
            if (!CheckPermitedUsers(request, out respStatId, out respStatMsg))
            {
                response.Status = respStatId;
                response.Message = respStatMsg;
                return response;
            }

            // Taken before the key-manager status refresh and passed to KeyManagerReportADV, so
            // the report knows when generation began.
            var KeyManagerStatusTime = DateTime.Now;

            // For key manager reports, the hardware statuses for the already filtered places are
            // awaited here, before LockManager.Locker is taken below, so the await does not happen
            // while the lock is held.
            if (request.ReportType == (int)ReportTypes.KeyManager)
            {
                var guaranteedStatuses = await HardwareManager.Instance.GetKeyManagerStatuses(request.PlaceIds, sessionData);
            }

            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                // Local copies let cases 0–3 and 11 fill in defaults without touching the request.
                // Cases that pass request.FromTime or request.ToTime directly get no defaults.
                var fromTime = request.FromTime;
                var toTime = request.ToTime;
                var now = DateTime.Now;
                var reportLang = GetUsersLanguage();
                var tmp = String.Empty;

                // One lookup serves every case that takes a users collection. Cases that need
                // other ids, such as visitors, places or admins, read them from the request
                // instead.
                var users = UsersRepository.GetUsers(request.UserIds);
                // Stays null when a case only breaks (110, 111) or when the value matches no case,
                // and that null is what reaches the trace call below.
                Type reportType = null;

                log.LogMessage(Message.Debug, "GenerateReport " + request.ReportType, "", "", null, 6);
                switch ((ReportTypes)request.ReportType)
                {
                    case ReportTypes.UsersReport:        //0
                        // An unset start time (default(DateTime)) becomes midnight today, so a
                        // call without FromTime reports on the current day.
                        if (fromTime == default(DateTime)) fromTime = now.Date;
                        var userReport = new UsersReportADV(ReportCreator);
                        tmp = userReport.GenerateReport(users, fromTime, toTime, request.FilterByListId, request.OutputFormat);
                        reportType = typeof(UsersReportADV);
                        break;
                    case ReportTypes.UserAccessesReport: //1
                        if (fromTime == default(DateTime)) fromTime = now.Date;
                        var userAccessesReport = new UserAccessesReport(ReportCreator);
                        tmp = userAccessesReport.GenerateReport(users, fromTime, toTime, request.PlaceIds, request.FilterByListId, request.OutputFormat);
                        reportType = typeof(UserAccessesReport);
                        break;
                    case ReportTypes.GroupAccessesReport:    //2
                        if (fromTime == default(DateTime)) fromTime = now.Date;
                        var groupAccessesReport = new GroupAccessesReport(ReportCreator);
                        tmp = groupAccessesReport.GenerateReport(fromTime, toTime, request.PlaceIds, request.OutputFormat);
                        reportType = typeof(GroupAccessesReport);
                        break;

                    case ReportTypes.PresentUsersReport:     //3
                        var requestPlaceIds = request.PlaceIds;
                        // No place filter means every root place, that is, every place whose
                        // Parent is 0. For user sessions, CheckPermitedUsers has already replaced
                        // the list with an empty one, so this only applies to admins whose
                        // filtered list came back null.
                        if (requestPlaceIds == null) requestPlaceIds = PlacesRepository.All().Where(p => p.Parent == 0).Select(p => p.Id).ToList();

                        // Keeps only the places that have presence configured. If any requested
                        // place was dropped, the whole request is refused. For example, with [3,
                        // 5] where 5 has no presence setup, the result is status -1 with
                        // "csm_no_presence_cfg".
                        var placeIds = requestPlaceIds.Where(id => PlacesRepository.CheckPresenceConfigured(PlacesRepository.GetPlace(id))).ToList();
                        if (requestPlaceIds.Except(placeIds).Any())
                        {
                            response.Status = -1;
                            response.Message = "csm_no_presence_cfg";
                            // Message holds a key rather than readable text, and Translated is set
                            // to false to go with it, as in the other key-style refusals in this
                            // class.
                            response.Translated = false;
                            return response;
                        }

                        // Defaults for the presence report: the start is midnight two days ago,
                        // and an unset end is an hour from now so current presence is included. An
                        // end at exactly midnight is pushed one day later, so a chosen end date of
                        // a given day at 00:00 covers that whole day.
                        if (fromTime == default(DateTime)) fromTime = now.AddDays(-2).Date;
                        if (toTime == default(DateTime))
                            toTime = now.AddHours(1);                            //report is generated even on current time (report: presence now)
                        else if (toTime.TimeOfDay == TimeSpan.Zero)
                            toTime = toTime.AddDays(1);

                        var presentUserReport = new PresentUsersReport(ReportCreator);
                        tmp = presentUserReport.GenerateReport(fromTime, toTime, placeIds, request.OutputFormat, false, request.ReportType);
                        reportType = typeof(PresentUsersReport);
                        break;

                    case ReportTypes.InsideFacility:     //4
                        // Type 4 is refused outright with -2, before any report class is created.
                        response.Status = -2;
                        response.Message = "Method is not allowed";
                        return response;
                    case ReportTypes.EventReport:        //5
                        var eventReport = new EventReportADV(ReportCreator);
                        // Uses the unmodified request times. For EventReport, the UserIds may
                        // already contain 0, which CheckPermitedUsers adds when no users were
                        // asked for.
                        tmp = eventReport.GenerateReport(request.UserIds, request.PlaceIds, request.FromTime, request.ToTime, request.EventTypes, request.BetweenFromTime, request.BetweenEndTime, request.FilterByListId, request.Parameters, request.OutputFormat);
                        reportType = typeof(EventReportADV);
                        break;
                    case ReportTypes.SystemEventReport:      //6
                        // Id 0 is added to the request's own list before generation, so system
                        // events not tied to any user are included. The list is non-null here
                        // because CheckPermitedUsers fills an empty list for this type.
                        request.UserIds.Add(0);
                        var systemEventReport = new SystemEventReport(ReportCreator);
                        tmp = systemEventReport.GenerateReport(request.UserIds, request.PlaceIds, request.FromTime, request.ToTime, request.EventTypes, request.BetweenFromTime, request.BetweenEndTime, request.FilterByListId, request.Parameters, request.OutputFormat);
                        reportType = typeof(SystemEventReport);
                        break;
                    case ReportTypes.FirstLast:          //7
                        var firstLastReport = new FirstLastReport(ReportCreator);
                        tmp = firstLastReport.GenerateReport(request.UserIds, request.PlaceIds, "", request.FromTime, request.ToTime, request.BetweenFromTime, request.BetweenEndTime, request.FilterByListId, request.OutputFormat);
                        reportType = typeof(FirstLastReport);
                        break;
                    case ReportTypes.KeyManager:         //8
                        var kmReport = new KeyManagerReportADV(ReportCreator);
                        // KeyManagerStatusTime is the moment captured before the status refresh
                        // above, so the report can relate controller statuses to when generation
                        // began.
                        tmp = kmReport.GenerateReport(request.PlaceIds, request.FromTime, request.ToTime, request.OutputFormat, KeyManagerStatusTime);
                        reportType = typeof(KeyManagerReportADV);
                        break;
                    case ReportTypes.AdministratorReport:     //9
                        var adminReport = new AdministratorReportADV(ReportCreator);
                        // For admin sessions that named no ids, UserIds holds every administrator
                        // id, filled in by CheckPermitedUsers. This report takes no output format.
                        tmp = adminReport.GenerateReport(request.UserIds, request.FromTime, request.ToTime);
                        reportType = typeof(AdministratorReportADV);
                        break;
                    case ReportTypes.UserCardReport:    //10
                        var visitorsReport = new VisitorsReportADV(ReportCreator);
                        // VisitorIds are passed as sent. CheckPermitedUsers does not filter them.
                        tmp = visitorsReport.GenerateReport(request.VisitorIds, request.OutputFormat);
                        reportType = typeof(VisitorsReportADV);
                        break;
                    case ReportTypes.CountReport:    //11
                        var countReport = new CountReport(ReportCreator);
                        tmp = countReport.GenerateReport(users, request.FilterByListId, request.PlaceIds, fromTime, toTime, request.EventTypes, request.BetweenFromTime, request.BetweenEndTime, request.OutputFormat, request.MaxPasses);
                        reportType = typeof(CountReport);
                        break;
                    case ReportTypes.StatisticsReport:   //100
                        var statRep = new StatisticsReportADV(ReportCreator);
                        tmp = statRep.GenerateReport(users, request.FromTime, request.ToTime, request.PredictWorktime, request.ShowStatisticSums, request.BreakPageAfterUser, request.OutputFormat, request.ErrorFilters, request.ShowDailySums);
                        reportType = typeof(StatisticsReportADV);
                        break;
                    case ReportTypes.FullPeriodReport:   //101
                        var fullRep = new FullPeriodReport(ReportCreator);
                        // FullPeriodReport is the only case in this switch that also receives the
                        // session, together with the long list of display switches taken from the
                        // request.
                        tmp = fullRep.GenerateReport(sessionData, users, request.FromTime, request.ToTime, request.ShowUserData, request.ShowPeriodSum, request.ShowDays, request.ReportSubintervals, request.ShowTimeCuts, request.ShowEventTimes, request.ShowStatisticSums, request.ShowTimecutSums, request.ShowHourFundSums, request.PredictWorktime, request.ShowLegend, request.ShowActualWork, request.BreakPageAfterUser, request.OutputFormat);
                        reportType = typeof(FullPeriodReport);
                        break;

                    case ReportTypes.TimetableReport:    //102
                        var timetableRep = new TimetableReportADV(ReportCreator);
                        tmp = timetableRep.GenerateReport(request.TimetableId);
                        reportType = typeof(TimetableReportADV);
                        break;

                    case ReportTypes.PeriodReport:       //103
                        var periodRep = new PeriodReportADV(ReportCreator);
                        tmp = periodRep.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(PeriodReportADV);
                        break;

                    case ReportTypes.ErrorReport:        //104
                        var errorRep = new ErrorReportADV(ReportCreator);
                        tmp = errorRep.GenerateReport(users, request.FromTime, request.ToTime, request.ErrorFilters, request.OutputFormat, request.BreakPageAfterUser);
                        reportType = typeof(ErrorReportADV);
                        break;

                    case ReportTypes.LeaveReport:        //105
                        var leaveRep = new LeaveReportADV(ReportCreator);
                        tmp = leaveRep.GenerateReport(users, request.FromTime, request.ToTime, request.PredictWorktime, request.OutputFormat);
                        reportType = typeof(LeaveReportADV);
                        break;

                    case ReportTypes.DayReport:          //106
                        var dayRep = new DayReportADV(ReportCreator);
                        tmp = dayRep.GenerateReport(users, request.FromTime, request.ReportSubintervals, request.ShowEventTimes, request.OutputFormat);
                        reportType = typeof(DayReportADV);
                        break;

                    case ReportTypes.CustomReport:       //107
                        var custRep = new CustomReportGenerator(ReportCreator);
                        // Picks the stored custom definition by CustomReportId and runs it for the
                        // loaded users, the period and the department code.
                        tmp = custRep.GenerateReport(request.CustomReportId, users, request.FromTime, request.ToTime, request.PredictWorktime, request.DepartmentCode);
                        reportType = typeof(CustomReportGenerator);
                        break;

                    case ReportTypes.MonthlySaldo:       //108
                        var monthSaldoRep = new MonthlySaldo(ReportCreator);
                        tmp = monthSaldoRep.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(MonthlySaldo);
                        break;

                    case ReportTypes.TAWorktimeReport:   // 109
                        var taWorktimeReport = new TAWorktimeReport(ReportCreator);
                        tmp = taWorktimeReport.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat, request.ReportSubintervals, request.ShowEventTimes, request.ShowDailySums);
                        reportType = typeof(TAWorktimeReport);
                        break;

                    case ReportTypes.EntryExitErrorReport:   // 112
                        var timeDifferenceReport = new EntryExitErrorReport(ReportCreator);
                        tmp = timeDifferenceReport.GenerateReport(users, request.FilterByListId, request.PlaceIds, request.FromTime, request.ToTime, request.BetweenFromTime, request.BetweenEndTime, request.OutputFormat, request.UseTimeDifference, request.TimeDifferenceLimit, request.ShowEntryExitErrors);
                        reportType = typeof(EntryExitErrorReport);
                        break;

                    case ReportTypes.OvertimeOrderReport:    //113
                        // An overtime order is generated only if every selected user has an
                        // approved monthly saldo for the month of FromTime, approved by the user
                        // or by an admin. Otherwise the names of the unapproved users are returned
                        // in one translated message. For example, if user A has admin approval and
                        // user B has no saldo row, the message ends with ": B".
                        var unconfirmedUsers = new List<string>();
                        foreach (var u in users)
                        {
                            var saldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(u.Id, request.FromTime.Year, request.FromTime.Month);
                            if (saldo == null || (saldo.ApprovedByUserId == 0 && saldo.ApprovedByAdminId == 0))
                                unconfirmedUsers.Add(u.LastAndFirstName);
                        }
                        if (unconfirmedUsers.Count > 0)
                        {
                            response.Status = -1;
                            response.Message = TranslationManager.Translate("ta_users_not_confirmed_ta", "Some users do not have confirmed time attendace", reportLang) + ": " + String.Join(", ", unconfirmedUsers);
                            return response;
                        }

                        var oor = new OvertimeOrderReport(ReportCreator);
                        tmp = oor.GenerateReport(users, request.FromTime, request.ToTime);
                        reportType = typeof(OvertimeOrderReport);
                        break;

                    case ReportTypes.CardIssue:      //114
                        var userCardsReport = new CardsIssueReport(ReportCreator);
                        tmp = userCardsReport.GenerateReport(users, request.FilterByListId, request.OutputFormat);
                        reportType = typeof(CardsIssueReport);
                        break;

                    case ReportTypes.AllCalendars:               //115
                        var allCalendarsReport = new AllCalendarsReport(ReportCreator);
                        tmp = allCalendarsReport.GenerateReport(request.FromTime, request.OutputFormat);
                        reportType = typeof(AllCalendarsReport);
                        break;

                    case ReportTypes.SingleCalendar:             //116
                        var singleCalendarReport = new SingleCalendarReport(ReportCreator);
                        tmp = singleCalendarReport.GenerateReport(request.FromTime, request.OutputFormat, request.CalendarId);
                        reportType = typeof(SingleCalendarReport);
                        break;

                    case ReportTypes.ProtocolCardReport:         //117
                        // Only super-admins may run the protocol card report. It is built with all
                        // five switches true and a null last argument.
                        if (!sessionData.IsSuperAdmin)
                        {
                            response.Status = -1;
                            response.Message = "csm_insufficient_rights";
                            response.Translated = false;
                            return response;
                        }

                        var protocolCardReport = new ProtocolCardReport(ReportCreator);
                        tmp = protocolCardReport.GenerateReport(true, true, true, true, true, request.OutputFormat, null);
                        reportType = typeof(ProtocolCardReport);
                        break;

                    case ReportTypes.TaCurrentlyPresentReport:   //118
                        var tpur = new TAPresentUsersReport(ReportCreator);
                        // For user sessions, UserId is the session user's id set by
                        // CheckPermitedUsers. DepartmentIds always comes from the session's
                        // allowed departments.
                        tmp = tpur.GenerateReport(request.OutputFormat, request.UserId, request.DepartmentIds, request.Parameters);
                        reportType = typeof(TAPresentUsersReport);
                        break;

                    case ReportTypes.MonthlyHours:        // 119
                        var monthHoursRep = new MonthlyHours(ReportCreator);
                        tmp = monthHoursRep.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(MonthlyHours);
                        break;

                    case ReportTypes.UnconfirmedTAReport:        //120
                        var utr = new UnconfirmedTAReport(ReportCreator);
                        tmp = utr.GenerateReport(request.FromTime, request.ToTime, request.OutputFormat, request.UserId, request.DepartmentIds);
                        reportType = typeof(UnconfirmedTAReport);
                        break;

                    case ReportTypes.ShiftTimetableReport:       //121
                        var userShiftsGenerator = new ShiftTimetableReport(ReportCreator);
                        tmp = userShiftsGenerator.GenerateReport(request.FromTime, request.ToTime, request.UserIds, request.OutputFormat,
                            request.ShowTimetables, request.ShowAbsence, request.ShowSickness, request.ShowWorkObligation, request.ShowNotes);
                        reportType = typeof(ShiftTimetableReport);
                        break;

                    case ReportTypes.HoursRealizationReport:     //122
                        var hoursRealisationReport = new HoursRealisationReport(ReportCreator);
                        tmp = hoursRealisationReport.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(HoursRealisationReport);
                        break;

                    case ReportTypes.EBolDocuments:              //123
                        var issuedEBolDocumentsReport = new IssuedEBolDocumentsReport(ReportCreator);
                        tmp = issuedEBolDocumentsReport.GenerateReport(request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(IssuedEBolDocumentsReport);
                        break;

                    case ReportTypes.HardwareListReport:         //124
                        var hardwareListReport = new HardwareListReport(ReportCreator);
                        tmp = hardwareListReport.GenerateReport(request.OutputFormat);
                        reportType = typeof(HardwareListReport);
                        break;

                    case ReportTypes.TaCurrentlyPresentReportADV:     //125
                        var currentPresenceReport = new CurrentPresenceReport(ReportCreator);
                        tmp = currentPresenceReport.GenerateReport(users, request.OutputFormat, request.ShowCustomField1);
                        reportType = typeof(CurrentPresenceReport);
                        break;

                    case ReportTypes.WorkHoursRecordsReport:     //126
                        var workHourRecordReport = new WorkHourRecordReport(ReportCreator);
                        // The record report checks its own configuration before generating. An
                        // incomplete setup returns -6 with a key message instead of a file.
                        if (!workHourRecordReport.CheckReportParameters())
                        {
                            response.Status = -6;
                            response.Message = "ta_incomplete_report_parameters";
                            response.Translated = false;
                            return response;
                        }
                        tmp = workHourRecordReport.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(WorkHourRecordReport);
                        break;

                    case ReportTypes.MonthlyOvertimeReport:      //127
                        var monthlyOvertimeReport = new MonthlyOvertimeReport(ReportCreator);
                        tmp = monthlyOvertimeReport.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(MonthlyOvertimeReport);
                        break;

                    case ReportTypes.PlaceReservationReport:     //128
                        var placeReservationReport = new PlaceReservationReport(ReportCreator);
                        tmp = placeReservationReport.GenerateReport(request.PlaceIds, request.FromTime, request.ToTime, request.OutputFormat);
                        reportType = typeof(PlaceReservationReport);
                        break;

                    case ReportTypes.AssemblyPointReport:        //129
                        var assemblyPointReport = new AssemblyPointReport(ReportCreator);
                        tmp = assemblyPointReport.GenerateReport(request.PlaceIds, request.OutputFormat);
                        reportType = typeof(AssemblyPointReport);
                        break;

                    // Both add-on types only break, so tmp stays empty. A trace is still written,
                    // and the call ends with -7.
                    case ReportTypes.AddonAbsence:       //110
                        break;
                    case ReportTypes.AddonTA:            //111
                        break;
                }

                // Written before the empty check, so failed and unmatched types are traced too,
                // with reportType possibly null.
                SaveTraceMessage(ServiceIds.GenerateReport, TraceAction.Export, reportType, 0, "Generated report: " + tmp);

                if (string.IsNullOrEmpty(tmp))
                {
                    response.Status = -7;
                    response.Message = "ReportNotGenerated";
                    return response;
                }

                // Same result shaping as GenerateAbsenceReport: forward slashes in Filename, and
                // the raw name appended to GeneratedReportsFolder for url.
                response.Filename = tmp.Replace(Path.DirectorySeparatorChar, '/');
                response.Message = "ReportGenerated";
                response.Status = 0;
                response.url = CodeksConfigManager.GeneratedReportsFolder + tmp;
                return response;
            }
        }

        //************************* SQLReports *************************
        public SQLReportResponse SaveSqlReport(SQLReportRequest request)                    //300
        {
            // Stores an SQL report definition under the write lock. It needs the Modify right on
            // SqlReportDefinition. A repository count of 0 or less gives -1. On success the
            // response is returned as constructed, with no Status or Message set here.
            using (RWLSExtension.WriteLock(LockManager.Locker))
            {
                var response = new SQLReportResponse();
                var rights = new List<AdminRight>();
                // A one-element rights list is passed to checkAdminAnyRights, so only this single
                // right is tested.
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.SqlReportDefinition.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    // The SQLReportResponse overload of InsufficientReportRights sets Status -2,
                    // where the ReportServiceResponse overload uses -5.
                    InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.SqlReportDefinition.ToString());
                    return response;
                }

                var sqlReport = request.SQLReport;
                var total = SQLReportsRepository.Save(sqlReport);
                if (total <= 0)
                {
                    response.Status = -1;
                    response.Message = "Error, save failed!";
                    return response;
                }

                SaveTraceMessage(ServiceIds.SaveSqlReport, TraceAction.Modified, typeof(SQLReport), sqlReport.Id, "Saved SQL report with id: " + sqlReport.Id);

                return response;
            }
        }

        /// <summary>
        /// Deletes a definition by the id in request.SQLReport. It needs the Execute right, not
        /// Modify. The repository result is not inspected, so the trace entry is written whenever
        /// the rights check passes.
        /// </summary>
        public SQLReportResponse DeleteSqlReport(SQLReportRequest request)                    //301
        {
            using (RWLSExtension.WriteLock(LockManager.Locker))
            {
                var response = new SQLReportResponse();
                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Execute, AdminRight.MenuActions.SqlReportDefinition.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Execute, AdminRight.MenuActions.SqlReportDefinition.ToString());
                    return response;
                }

                SQLReportsRepository.Delete(request.SQLReport.Id);

                SaveTraceMessage(ServiceIds.DeleteSqlReport, TraceAction.Deleted, typeof(SQLReport), request.SQLReport.Id, "Deleted SQL report with id: " + request.SQLReport.Id);

                return response;
            }
        }

        /// <summary>
        /// Runs a stored SQL report and turns the rows into a file through SQLReportGenerator. The
        /// rights check comes first, then the session check. Everything after that runs inside a
        /// try, so an exception becomes Status -1 with an "mm_error" message rather than a fault.
        /// The write lock is taken inside the try, so it has been released by the time the catch
        /// runs.
        /// </summary>
        public ReportServiceResponse ExecuteSqlReport(SQLReportRequest request)               //303
        {
            var response = new ReportServiceResponse();

            var rights = new List<AdminRight>();
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString()));
            if (!checkAdminAnyRights(rights))
            {
                InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString());
                return response;
            }

            response.Message = "Success";
            response.Status = 0;

            var session = sessionData;
            if (session == null)
            {
                response.Message = "Invalid admin session.";
                response.Status = -1;
                return response;
            }
            var reportLang = GetUsersLanguage();
            try
            {
                using (RWLSExtension.WriteLock(LockManager.Locker))
                {
                    var message = "";
                    var report = new SQLReport();

                    // The stored definition is fetched by id. The request then overrides its
                    // landscape flag, column widths, parameter list and output format for this
                    // run.
                    if (request.SQLReport != null) report = SQLReportsRepository.GetById(request.SQLReport.Id);
                    report.Landsacpe = request.SQLReport.Landsacpe;
                    report.ColumnsWidth = request.SQLReport.ColumnsWidth;
                    report.SQLParameter = request.SQLReport.SQLParameter;
                    report.OutputFormat = request.SQLReport.OutputFormat;
                    // The session admin's id is added as an extra "_ADMINID=<id>" parameter, so
                    // ReplaceParameters can substitute it like any other parameter.
                    report.SQLParameter.Add("_ADMINID=" + session.Admin.Id);

                    // The statement with its parameters substituted is what isSQLAllowed checks.
                    // If the check fails, nothing is executed and result is forced to -2.
                    var sqly = SQLReportsRepository.ReplaceParameters(report);
                    var result = -1;
                    List<object[]> rows = null;
                    if (SQLReportsRepository.isSQLAllowed(sqly))
                        rows = SQLReportsRepository.ExecuteSQLStatment(report, out message, out result, reportLang);
                    else result = -2;

                    // Result codes: 0 means rows came back and a file is generated; -2 means the
                    // statement is not allowed; -3 means execution failed and the message from
                    // ExecuteSQLStatment is shown; any other value gives status -3 with
                    // "csm_unknown_error".
                    switch (result)
                    {
                        case 0:
                            // message from the execution is passed to the generator along with the
                            // rows and the definition.
                            var sqlReportGenerator = new SQLReportGenerator(ReportCreator);
                            var genFilename = sqlReportGenerator.GenerateReport(rows, report, message);
                            response.Filename = genFilename;
                            response.url = CodeksConfigManager.GeneratedReportsFolder + genFilename;
                            break;
                        case -2:
                            response.Status = -2;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_sql_statement"));
                            response.AddMessagePart(new MessageToTranslate(": ", true));
                            response.AddMessagePart(new MessageToTranslate("csm_is_not_allowed"));
                            response.Filename = null;
                            response.url = null;
                            break;

                        case -3:
                            response.Status = -3;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_error_could_not_execute_sql_statement"));
                            response.AddMessagePart(new MessageToTranslate(":\n", true));
                            response.AddMessagePart(new MessageToTranslate(message, true));
                            response.Translated = false;
                            response.Filename = null;
                            response.url = null;
                            break;

                        default:
                            response.Status = -3;
                            response.Message = "csm_unknown_error";
                            response.Translated = false;
                            response.Filename = null;
                            response.url = null;
                            break;
                    }

                    // Traced after the switch, so refused and failed runs are logged as exports
                    // too.
                    SaveTraceMessage(ServiceIds.ExecuteSqlReport, TraceAction.Export, typeof(SQLReport), report.Id, "Generated SQL report with id: " + report.Id);
                }
            }
            catch (Exception ex)
            {
                // Clears Filename and url so a half-filled success response is not returned. The
                // exception goes to the factory logger rather than the class's own log.
                response.Status = -1;
                response.ClientMessage = new List<MessageToTranslate>();
                response.AddMessagePart(new MessageToTranslate("mm_error"));
                response.AddMessagePart(new MessageToTranslate(": "));
                response.AddMessagePart(new MessageToTranslate(ex.Message, true));
                response.Filename = null;
                response.url = null;
                var logger = MessageLogFactory.GetMessageLogger();
                logger.LogMessage(Message.Exception, "Error in SQL Report (ExecuteSqlReport): ", ex);
            }

            return response;
        }

        /// <summary>
        /// Returns one definition when request.id is positive, and every definition when the
        /// request is null or the id is 0 or less. It needs the View right. An id with no stored
        /// definition returns the response as constructed and writes no trace.
        /// </summary>
        public SQLReportResponse GetSqlReports(SQLReportRequest request)                // 304
        {
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                var response = new SQLReportResponse();

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString());
                    return response;
                }

                if (request == null || request.id <= 0)
                {
                    response.SQLReport = SQLReportsRepository.GetAll();
                    SaveTraceMessage(ServiceIds.GetSqlReports, TraceAction.Export, typeof(SQLReport), 0, "Got all SQL reports");
                }
                else
                {
                    var sr = SQLReportsRepository.GetById(request.id);
                    if (sr != null)
                    {
                        response.SQLReport = new List<SQLReport>();
                        response.SQLReport.Add(sr);

                        SaveTraceMessage(ServiceIds.GetSqlReports, TraceAction.Export, typeof(SQLReport), sr.Id, "Got SQL report with id: " + sr.Id);
                    }
                }

                return response;
            }
        }

        //************************* Key manager *************************
        public async Task<ReportServiceKeyManagerResponse> GetKeyManagerData(ReportServiceRequest request) //305
        {
            // Returns key manager controller data after refreshing hardware statuses. placeIds
            // stays null and is passed unchanged to both the status refresh and
            // GetKeyManagerControllers.
            var response = new ReportServiceKeyManagerResponse();

            // Captured before the awaited refresh and passed as the generation start, while the
            // separate DateTime.Now argument is read after the refresh finishes.
            var generationStarted = DateTime.Now;
            List<int> placeIds = null;
            // The refresh is awaited before the lock is taken, the same ordering GenerateReport
            // uses for KeyManager.
            var guaranteedStatuses = await HardwareManager.Instance.GetKeyManagerStatuses(placeIds, sessionData);

            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                response.KeyManagerControllers = KeyManagerReportADV.GetKeyManagerControllers(placeIds, DateTime.Now, true, generationStarted);
                SaveTraceMessage(ServiceIds.GetKeyManagerData, TraceAction.Export, typeof(Fentevo.Models.KeyManagerController), 0, "Got key manager controller data");
            }
            return response;
        }

        //************************* Automatic reports *************************
        public ReportServiceResponse SaveAutomaticReport(AutoReportServiceRequest request)    //306
        {
            // Saves an automatic report definition for admin sessions that have the Modify right.
            // Depending on ReportType, the matching filter object is serialised to XML and stored
            // in ReportDefinition before AutomaticReportRepository.Save. Only ErrorReport,
            // LeaveReport and AddonTA are saved. Any other type skips saving and leaves
            // AutomaticReports unset, though the trace is still written.
            var response = new ReportServiceResponse();
            using (RWLSExtension.WriteLock(LockManager.Locker))
            {
                var userType = CurrentSessionType;
                if (userType != SessionTypes.Admin)
                {
                    response.Status = -1;
                    response.Message = "Invalid session.";
                    return response;
                }

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.SqlReportDefinition.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Modify, AdminRight.MenuActions.SqlReportDefinition.ToString());
                    return response;
                }

                if (request.AutoReportDefinition.ReportType == ReportTypes.ErrorReport)
                {
                    // When the client sends no new error filters, the stored XML is reused. If
                    // there is no stored definition either, the request fails with -4 and nothing
                    // is saved.
                    if (request.ErrorReportDefinition == null)
                    {
                        var oldDefinition = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);
                        if (oldDefinition == null || oldDefinition.ReportDefinition == null)
                        {
                            response.Status = -4;
                            response.Message = "Missing report defintion";
                            return response;
                        }

                        request.AutoReportDefinition.ReportDefinition = oldDefinition.ReportDefinition;
                    }
                    else
                    {
                        // The empty default namespace passed to XmlSerializer is used when writing
                        // the XML string that goes into ReportDefinition.
                        var serializer = new XmlSerializer(typeof(ReportErrorFilters), "");
                        using (var stringWriter = new StringWriter())
                        {
                            serializer.Serialize(stringWriter, request.ErrorReportDefinition);
                            request.AutoReportDefinition.ReportDefinition = stringWriter.ToString();
                        }
                    }

                    AutomaticReportRepository.Save(request.AutoReportDefinition);
                    response.AutomaticReports = new List<AutomaticReport>();
                    response.AutomaticReports.Add(request.AutoReportDefinition);
                }
                else if (request.AutoReportDefinition.ReportType == ReportTypes.LeaveReport)
                {
                    // The leave report definition is stored as ReportEventFilters XML, and the
                    // same serializer instance is used to read the old XML and write the new one.
                    var serializer = new XmlSerializer(typeof(ReportEventFilters), "");

                    //kedar refernca na stara definicija, se polni previous last event id
                    var oldDefinition = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);
                    // If a stored definition exists, its LastEventId replaces the one in the
                    // incoming EventReportDefinition before serialising, so the saved XML keeps
                    // the stored LastEventId rather than the client's value.
                    if (oldDefinition != null && oldDefinition.ReportDefinition != null)
                    {
                        var oldData = new ReportEventFilters();
                        var reader = XmlReader.Create(new StringReader(oldDefinition.ReportDefinition));
                        oldData = (ReportEventFilters)serializer.Deserialize(reader);
                        request.EventReportDefinition.LastEventId = oldData.LastEventId;
                    }

                    using (var stringWriter = new StringWriter())
                    {
                        serializer.Serialize(stringWriter, request.EventReportDefinition);
                        request.AutoReportDefinition.ReportDefinition = stringWriter.ToString();
                    }

                    AutomaticReportRepository.Save(request.AutoReportDefinition);
                    response.AutomaticReports = new List<AutomaticReport>();
                    response.AutomaticReports.Add(request.AutoReportDefinition);
                }
                else if (request.AutoReportDefinition.ReportType == ReportTypes.AddonTA)
                {
                    // Same pattern as the ErrorReport branch, using ReportLunchFilters: reuse the
                    // stored XML when no lunch filters are sent, and return -4 when there is
                    // nothing to reuse.
                    if (request.LunchReportDefinition == null)
                    {
                        var oldDefinition = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);
                        if (oldDefinition == null || oldDefinition.ReportDefinition == null)
                        {
                            response.Status = -4;
                            response.Message = "Missing report defintion";
                            return response;
                        }
                        request.AutoReportDefinition.ReportDefinition = oldDefinition.ReportDefinition;
                    }
                    else
                    {
                        var serializer = new XmlSerializer(typeof(ReportLunchFilters), "");
                        using (var stringWriter = new StringWriter())
                        {
                            serializer.Serialize(stringWriter, request.LunchReportDefinition);
                            request.AutoReportDefinition.ReportDefinition = stringWriter.ToString();
                        }
                    }

                    AutomaticReportRepository.Save(request.AutoReportDefinition);
                    response.AutomaticReports = new List<AutomaticReport>();
                    response.AutomaticReports.Add(request.AutoReportDefinition);
                }

                // Reached by every branch that did not return early, including report types that
                // matched none of the branches above.
                SaveTraceMessage(ServiceIds.SaveAutomaticReport, TraceAction.Modified, typeof(AutomaticReport), request.AutoReportDefinition.Id, "Saved automatic report with id: " + request.AutoReportDefinition.Id);
            }

            return response;
        }

        /// <summary>
        /// Fetches one automatic report by the id in AutoReportDefinition. It needs an admin
        /// session and the View right. The fetched object is placed in a one-element
        /// AutomaticReports list.
        /// </summary>
        public ReportServiceResponse GetAutomaticReport(AutoReportServiceRequest request)        //307
        {
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                var response = new ReportServiceResponse();
                var userType = CurrentSessionType;
                if (userType != SessionTypes.Admin)
                {
                    response.Status = -1;
                    response.Message = "Invalid session.";
                    return response;
                }

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString());
                    return response;
                }

                var autoReport = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);

                response.AutomaticReports = new List<AutomaticReport>();
                response.AutomaticReports.Add(autoReport);

                SaveTraceMessage(ServiceIds.GetAutomaticReport, TraceAction.Export, typeof(AutomaticReport), autoReport.Id, "Got automatic report with id: " + autoReport.Id);

                return response;
            }
        }

        /// <summary>
        /// Deletes an automatic report for admin sessions with the Execute right. The object is
        /// looked up through FentevoObjectCollection.GetIfSet, not through the repository. If no
        /// object exists, a log entry is written and the response is returned unchanged, with no
        /// error status.
        /// </summary>
        public ReportServiceResponse DeleteAutomaticReport(AutoReportServiceRequest request)    //308
        {
            using (RWLSExtension.WriteLock(LockManager.Locker))
            {
                var response = new ReportServiceResponse();
                var userType = CurrentSessionType;
                if (userType != SessionTypes.Admin)
                {
                    response.Status = -1;
                    response.Message = "Invalid session.";
                    return response;
                }

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Execute, AdminRight.MenuActions.SqlReportDefinition.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.Execute, AdminRight.MenuActions.SqlReportDefinition.ToString());
                    return response;
                }

                var autoReport = FentevoObjectCollection<AutomaticReport>.GetIfSet(request.AutoReportDefinition.Id);
                if (autoReport != null)
                {
                    AutomaticReportRepository.Delete(autoReport);

                    SaveTraceMessage(ServiceIds.DeleteAutomaticReport, TraceAction.Deleted, typeof(AutomaticReport), autoReport.Id, "Deleted automatic report with id: " + autoReport.Id);
                }
                else
                {
                    log.LogMessage(Message.Exception, "Deleting nonexistent AutomaticReport Id=" + request.AutoReportDefinition.Id, null, "DeleteAutomaticReport");
                }

                return response;
            }
        }

        /// <summary>
        /// Lists every automatic report for admin sessions with the View right. The list comes
        /// straight from the repository.
        /// </summary>
        public ReportServiceResponse GetAllAutomaticReports()     //309
        {
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                var response = new ReportServiceResponse();
                var userType = CurrentSessionType;
                if (userType != SessionTypes.Admin)
                {
                    response.Status = -1;
                    response.Message = "Invalid session.";
                    return response;
                }

                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.SqlReportDefinition.ToString());
                    return response;
                }

                response.AutomaticReports = AutomaticReportRepository.GetAll();
                SaveTraceMessage(ServiceIds.GetAllAutomaticReports, TraceAction.Export, typeof(AutomaticReport), 0, "Got all automatic reports");

                return response;
            }
        }

        // Dodatno za reporte, idejno da bi se tle generiral reporte, trenutno samo getReportData
        public ReportServiceResponse GetReportData(ReportServiceRequest request)
        {
            // Returns error-report lines as data instead of a file. It runs the same
            // CheckPermitedUsers filtering, but takes no lock outside that check. The call with
            // the period, users and filters comes first, and the parameterless GetErrorReportLines
            // call after it supplies ErrorReportValues.
            var response = new ReportServiceResponse();
            string respStatMsg;
            int respStatId;
            if (!CheckPermitedUsers(request, out respStatId, out respStatMsg))
            {
                response.Status = respStatId;
                response.Message = respStatMsg;
                return response;
            }
            var users = UsersRepository.GetUsers(request.UserIds);
            var errorReport = new ErrorReportADV(ReportCreator);
            errorReport.GetErrorReportLines(request.FromTime, request.ToTime, users, request.ErrorFilters);
            response.ErrorReportValues = errorReport.GetErrorReportLines();
            return response;
        }

        // resitev kjer vracam Microsoft Stream in pdf, za stream izgleda vina najbolj primerna
        public Stream GetReportStream(ReportServiceRequest request)
        {
            // Builds a report straight into a stream in two phases. First, rights are checked
            // under a read lock. Then the report is generated under an upgradable read lock.
            // Refusals come back as streams from CreateStreamFault, not as response objects.
            using (RWLSExtension.ReadLock(LockManager.Locker))
            {
                // Admins need View on the TARawData menu action. Users pass if they may view their
                // own time attendance, or if they hold Modify on User for their own department.
                if (sessionData.SessionType == SessionTypes.Admin)
                {
                    var adminRights = new List<AdminRight>();
                    adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SqlReportDefinition, AdminRight.ActionsEnum.View, AdminRight.MenuActions.TARawData.ToString()));
                    if (!checkAdminAnyRights(adminRights))
                        return CreateStreamFault(-5, "User does not have required right " + AdminRight.ActionsEnum.View + " on object " + AdminRight.MenuActions.TARawData);
                }
                else if (sessionData.SessionType == SessionTypes.User)
                {
                    var user = sessionData.User;
                    if (sessionData.User.ViewOwnTimeAndAttendance == false && userACL.HasRight(AdminRight.ObjectTypeEnum.User, AdminRight.ActionsEnum.Modify, user.DepartmentId.ToString()) == false)
                    {
                        var message = "User does not have right to read to access time attendance data data";
                        return CreateStreamFault(-5, message);
                    }
                }

                var aproved = new List<int>();
                int filterAction;
                string error;
                // CheckPermitedUsers narrows UserIds to permitted users. Any unpermitted id ends
                // the call with a -5 fault stream.
                if (!CheckPermitedUsers(request, out filterAction, out error))
                    return CreateStreamFault(-5, error);
            }

            // An integer that is not a defined ReportTypes value gets a -2 fault before any
            // generation starts.
            if (!Enum.IsDefined(typeof(ReportTypes), request.ReportType)) return CreateStreamFault(-2, "Report with type [" + request.ReportType + "] not allowed");

            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            {
                // ShiftTimetableReport is the only type streamed here. Any other defined type
                // falls through to an empty MemoryStream.
                switch ((ReportTypes)request.ReportType)
                {
                    // izpis porocila predvidenih izmen dneva, preverjanje pravic na userja v metodi
                    case ReportTypes.ShiftTimetableReport:       //121
                        var shiftTimetable = new ShiftTimetableReport(ReportCreator);
                        var stream = shiftTimetable.GenerateReportStream(request.FromTime, request.ToTime, request.UserIds, request.ShowTimetables, request.ShowAbsence, request.ShowSickness, request.ShowWorkObligation, request.ShowNotes);
                        // Position is reset to 0 so the reader starts at the first byte rather
                        // than wherever writing left it.
                        stream.Position = 0;
                        return stream;
                }
            }
            return new MemoryStream(); // default
        }

        public ReportServiceResponse MailIndividualReports(ReportServiceRequest request)
        {
            // Generates and mails one report per requested user in parallel. Each user gets a
            // clone of the request narrowed to their own id, so GenerateReport applies its
            // permission check to that single user. The method blocks until every task ends, then
            // returns only the messages of users whose status is not 0, or one success key when
            // none failed.
            var tasks = new List<Task>();
            var userReportResult = new ConcurrentDictionary<int, ReportServiceResponse>();

            foreach (var userId in request.UserIds)
            {
                // The clone keeps each task's UserIds separate, because CheckPermitedUsers and the
                // SystemEventReport case write into the request they are given.
                var requestClone = request.Clone();
                requestClone.UserIds = new List<int>() { userId };
                tasks.Add(Task.Run(async () =>
                {
                    var user = UsersRepository.GetUser(userId);
                    var userResultMessage = user.LastAndFirstName;
                    ReportServiceResponse userResult;
                    // A user without an email address is not processed further. The user's result
                    // is Status -6 with a translated note in the user's message.
                    if (String.IsNullOrWhiteSpace(user.Email))
                    {
                        userResultMessage += " " + TranslationManager.Translate("ta_does_not_have_email", sessionData.Language);
                        userResult = new ReportServiceResponse() { Status = -6 };
                    }
                    else
                    {
                        userResult = await GenerateReport(requestClone);
                        if (userResult.Status == 0)
                        {
                            userResultMessage += " report generated successfully.";
                            string periodText;
                            // When IsMonth accepts the range, the period text is FromTime in the
                            // "Y" year-month pattern. Otherwise it is the two short dates joined
                            // by " - ". For example, a pdf covering one whole month gets an
                            // attachment named "<last and first name> - TA - <year-month>.pdf".
                            if (DateTimeUtils.IsMonth(requestClone.FromTime, requestClone.ToTime)) periodText = requestClone.FromTime.ToString("Y");
                            else periodText = requestClone.FromTime.ToString("d") + " - " + requestClone.ToTime.ToString("d");
                            var attachmentName = user.LastAndFirstName + " - TA - " + periodText + "." + requestClone.OutputFormat;
                            // The file that GenerateReport wrote is read back from
                            // GeneratedReportsDirectory, using the returned Filename, and sent as
                            // the mail attachment.
                            var filePath = JDirectory.SafePathCombine(CodeksConfigManager.GeneratedReportsDirectory, new string[] { userResult.Filename });
                            var fileContent = File.ReadAllBytes(filePath);
                            var attachment = new MailResource(attachmentName, null, null, fileContent, false);

                            // The subject is translated into the recipient's language, while the
                            // missing-email note above uses the session's language.
                            var subject = TranslationManager.Translate("takit_users_period_report", user.Language) + " " + periodText;
                            MailManager.Send(null, new string[] { user.Email },
                                             subject,
                                             "", true,
                                             new List<MailResource>() { attachment });

                            userResultMessage += " Mail sent.";
                        }
                    }

                    userResult.AddMessagePart(new MessageToTranslate(userResultMessage + Environment.NewLine, true));
                    // Results are keyed by user id. If the same id is requested twice, both tasks
                    // still send mail, but only the last writer's result is kept.
                    userReportResult[userId] = userResult;
                }));
            }

            // An exception thrown inside any task surfaces here as an AggregateException, and the
            // method returns no response in that case.
            Task.WaitAll(tasks.ToArray());
            var result = new ReportServiceResponse();
            result.WithoutTrailingSpace = true;
            // Successful users contribute nothing, so the message lists only users who failed or
            // had no email. WithoutTrailingSpace is set before the parts are joined.
            result.ClientMessage = userReportResult.Values.SelectMany(r => r.Status != 0 ? r.ClientMessage : new List<MessageToTranslate>()).ToList();
            if (result.ClientMessage.Count == 0)
                result.AddMessagePart(new MessageToTranslate("ta_reports_generated_and_sent"));
            return result;
        }

        /// <summary>
        /// Wraps a status and message in a small Fault text and returns it rewound to the start.
        /// </summary>
        private Stream CreateStreamFault(int status, string message)
        {
            var stream = new MemoryStream();
            // The writer is flushed but never disposed, because disposing a StreamWriter also
            // closes the MemoryStream it wraps.
            var writer = new StreamWriter(stream);
            writer.Write("<Fault>");
            writer.Write("  <Status>" + status + "</Status>");
            writer.Write("  <Message>" + message + "</Message>");
            writer.Write("</Fault>");
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Validates the requested users and rewrites the request to what the session may see,
        /// returning false with -5 and a logged message when access is refused. It always replaces
        /// DepartmentIds, and it always replaces PlaceIds unless it returns early. Admins get
        /// places filtered by their View rights. Users get their own UserId and, only for place
        /// reservations, places filtered to their reservation locations; every other report type
        /// gets an empty place list.
        /// </summary>
        private bool CheckPermitedUsers(ReportServiceRequest request, out int resultId, out string resultMsg)
        {
            using (RWLSExtension.ReadLock(LockManager.Locker))
            {
                var allowedUsers = sessionData.GetAllowedUserIds();
                request.DepartmentIds = sessionData.GetAllowedDepartmentIds();

                if (sessionData.SessionType == SessionTypes.Admin)
                {
                    // The requested places are passed as candidates to the rights filter, so
                    // admins keep only the places they may view.
                    request.PlaceIds = ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View, request.PlaceIds?.ToListOrDefault());
                }
                else
                {
                    request.UserId = sessionData.User.Id;
                    if (request.ReportType == (int)ReportTypes.PlaceReservationReport)
                    {
                        // Intersects the requested places with the user's reservation locations,
                        // or uses all of them when none were requested. For example, valid {2, 4}
                        // and requested [1, 2] gives [2]. A user with no reservation locations
                        // gets an empty list.
                        var validPlaces = PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id);
                        if (validPlaces != null && validPlaces.Count > 0)
                        {
                            List<int> ids = validPlaces.Select(ap => ap.Id).ToList();
                            var filteredIds = new List<int>();
                            foreach (var id in request.PlaceIds ?? ids)
                            {
                                if (ids.Contains(id))
                                    filteredIds.Add(id);
                            }
                            request.PlaceIds = filteredIds;
                        }
                        else
                        {
                            request.PlaceIds = new List<int>();
                        }
                    }
                    else
                    {
                        request.PlaceIds = new List<int>();
                    }
                }

                // Administrator data is only for admin sessions. This check comes after the place
                // filtering but before any user ids are resolved.
                if (request.ReportType == (int)ReportTypes.AdministratorReport && sessionData.SessionType != SessionTypes.Admin)
                {
                    resultId = -5;
                    resultMsg = "Insuficient rights to access administrator data";
                    log.LogMessage(Message.UserNotAllowedToAccessRequestedResource, resultMsg, "", "CheckPermitedUsers", null, 1);
                    return false;
                }

                // if no user is specified take all user in session,
                // if user is specified, check if we have rights to access it's data
                if (request.UserIds == null || request.UserIds.Count == 0) // take all users
                {
                    // With no ids given, the administrator report covers every administrator. The
                    // present-users report keeps its null or empty list. Every other type gets the
                    // session's allowed users with duplicates removed.
                    if (request.ReportType == (int)ReportTypes.AdministratorReport)
                    {
                        var admins = FentevoObjectCollection<Administrator>.GetAll();
                        request.UserIds = new List<int>();
                        foreach (var ad in admins) request.UserIds.Add(ad.Id);
                    }
                    else
                    {
                        if (request.ReportType != (int)ReportTypes.PresentUsersReport)
                            request.UserIds = allowedUsers.Distinct().ToList();
                    }

                    // EventReport also adds user id 0. UserIds is non-null here because the branch
                    // above filled it for this type.
                    if (request.ReportType == (int)ReportTypes.EventReport) // EventReport je tudi indirektno events brez user-ja
                        request.UserIds.Add(0);  // 0 je StampId za ne dodelane dogodke
                }
                else
                {
                    // Ids given for the administrator report are not checked against allowedUsers.
                    // Any other list fails on the first id the session may not see, and the logged
                    // message names that id.
                    if (request.ReportType != (int)ReportTypes.AdministratorReport)
                    {
                        foreach (var id in request.UserIds)
                        {
                            if (allowedUsers.Contains(id) == false)
                            {
                                resultId = -5;
                                resultMsg = "Insuficient rights to access data of user id: " + id;
                                log.LogMessage(Message.UserNotAllowedToAccessRequestedResource, resultMsg, "", "CheckPermitedUsers", null, 1);
                                return false;
                            }
                        }
                        request.UserIds = request.UserIds.Where(uid => allowedUsers.Contains(uid)).ToList(); // removes non-allowed user ids
                    }
                }
            }

            resultId = 0;
            resultMsg = "";
            return true;
        }

        /// <summary>
        /// Fills a rights refusal on an SQL response with Status -2 and readable English text
        /// marked as translated. For example, Modify on SqlReportDefinition with id
        /// "SqlReportDefinition" reads "User does not have required right Modify on object
        /// SqlReportDefinition [SqlReportDefinition]".
        /// </summary>
        public void InsufficientReportRights(ref SQLReportResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -2;
            var sr = "User does not have required right " + action + " on object " + type + " [" + id + "]";
            r.Message = sr;
            r.Translated = true;
        }

        /// <summary>
        /// Same text as the SQLReportResponse overload, but uses Status -5, the code this class
        /// also uses for the user-permission refusals in CheckPermitedUsers.
        /// </summary>
        public void InsufficientReportRights(ref ReportServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -5;
            var sr = "User does not have required right " + action + " on object " + type + " [" + id + "]";
            r.Message = sr;
            r.Translated = true;
        }
    }
}
