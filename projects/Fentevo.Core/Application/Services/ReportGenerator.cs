/*
 * Maps a report request to one report class by its report type, fills in default time ranges and
 * place lists for some types, and runs that report's generator. It returns either the produced
 * file path with the report's Type, or a negative status with an error message. Users are loaded
 * once from request.UserIds before the switch and handed to the report classes that take them.
 * Status values used here are -2 for a disallowed type, -5 for missing super admin rights, -6 for
 * incomplete report parameters, and -7 for an unknown type, unconfirmed time attendance or an
 * empty result path.
 */
using ReportType = Fentevo.Domain.ReportTypes;
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Reports;
using Fentevo.Application.Reports.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Reports;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models.DTO;
using Fentevo.Rest.Services.Reports;
using PlaceReservationReport = Fentevo.Application.Reports.PlaceReservationReport;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// Holds no state; its entry point is static, so no instance is needed.
    /// </summary>
    public class ReportGenerator
    {
        /// <summary>
        /// Filename and ReportType are set only on success, while error results carry Status and
        /// ErrorMessage. For -5 and -6 the message is an untranslated key flagged with IsTranslated
        /// = false. Many cases read request.FromTime and request.ToTime directly, so only the cases
        /// that use the local fromTime and toTime get the defaults below.
        /// </summary>
        public static ReportGeneratorResult Generate(ReportServiceRequest request, ReportGeneratorContext generatorContext)
        {
            
            var fromTime = request.FromTime;
            var toTime = request.ToTime;
            // Taken once so every default computed in one call derives from the same instant.
            DateTime now = DateTime.Now;
            string reportPath;
            Type reportType;
            // Loaded for every report type, including those whose generator never receives users,
            // such as VisitorsReport and HardwareListReport.
            var users = UsersRepository.GetUsers(request.UserIds);
            // Filled only by the two presence cases: the first list holds the chosen starting
            // places, the second their expanded and filtered children.
            List<int> placeIds = [];
            List<int> placeIdsAll = [];
            ReportCreatorInfo reportCreator = generatorContext.ReportCreator;

            // The numeric request value is cast to the enum; a value with no matching case falls
            // to default and returns -7.
            switch ((ReportType)request.ReportType)
            {
                case ReportType.UsersReport: //- UsersReport

                    // An unset start equals DateTime.MinValue and becomes midnight of today; an
                    // unset end is passed through unchanged.
                    if (fromTime == new DateTime()) fromTime = now.Date;

                    var report3 = new UsersReportADV(reportCreator);
                    reportPath = report3.GenerateReport(users, fromTime, toTime, request.FilterByListId, request.OutputFormat);
                    reportType = typeof(UsersReportADV);
                    break;

                case ReportType.UserAccessesReport: //- UserAccessesReport

                    // Same start default as UsersReport: an unset start becomes today's midnight.
                    if (fromTime == new DateTime()) fromTime = now.Date;

                    var report4 = new UserAccessesReport(reportCreator);
                    reportPath = report4.GenerateReport(users, fromTime, toTime, request.PlaceIds, request.FilterByListId, request.OutputFormat);
                    reportType = typeof(UserAccessesReport);
                    break;
                case ReportType.PlaceAccessesReport: //- PlaceAccessesReport

                    if (fromTime == new DateTime()) fromTime = now.Date;

                    var report5 = new GroupAccessesReport(reportCreator);
                    reportPath = report5.GenerateReport(fromTime, toTime, request.PlaceIds, request.OutputFormat);
                    reportType = typeof(GroupAccessesReport);
                    break;
                case ReportType.PresentUsers: //- PresentUsers
                    // With no places selected, the report starts from the root places for
                    // presence. The chosen ids are then expanded to their child places and passed
                    // through FilterPlaceIdsByIsAssemblyPoint with false, while
                    // AssemblyPointPresentUsers runs the same pipeline with true.
                    placeIds = request.PlaceIds;

                    if (placeIds == null)
                    {
                        placeIds = PlacesRepository.GetRootPlacesForPresence();
                    }

                    placeIdsAll = PlacesRepository.GetChildrenPlacesForPresence(placeIds);
                    placeIdsAll = PlacesRepository.FilterPlaceIdsByIsAssemblyPoint(placeIdsAll, false);

                    // The default window starts at midnight two days back: if now is 14:30,
                    // fromTime becomes 00:00 of the day before yesterday.
                    if (fromTime == new DateTime())
                    {
                        fromTime = now.AddDays(-2).Date;
                    }

                    // An unset end becomes one hour after now. An end at exactly midnight moves a
                    // day later so the chosen day is covered in full: 00:00 of a day becomes 00:00
                    // of the next, while an end of 17:00 is kept.
                    if (toTime == new DateTime())
                        toTime = now.AddHours(1);
                    else if (toTime.TimeOfDay == TimeSpan.Zero) toTime = toTime.AddDays(1);

                    var report7 = new PresentUsersReport(reportCreator);
                    // The raw request type is forwarded, and that is the only difference from the
                    // AssemblyPointPresentUsers call to the same class.
                    reportPath = report7.GenerateReport(fromTime, toTime, placeIdsAll, request.OutputFormat, type: request.ReportType);
                    reportType = typeof(PresentUsersReport);
                    break;
                case ReportType.UsersNotApprovedAdministratorReport: //- UsersNotApprovedAdministratorReport
                    // Rejected before any report object is created, with status -2.
                    return new ReportGeneratorResult { Status = -2, ErrorMessage = "Method is not allowed" };
                case ReportType.EventReport: //- EventReport
                    // Uses request.FromTime and request.ToTime as given, without the defaults
                    // applied in the cases above.
                    var report11 = new EventReportADV(reportCreator);
                    reportPath = report11.GenerateReport(request.UserIds, request.PlaceIds, request.FromTime, request.ToTime, request.EventTypes, request.BetweenFromTime, request.BetweenEndTime, request.FilterByListId, request.Parameters, request.OutputFormat);
                    reportType = typeof(EventReportADV);
                    break;
                case ReportType.SystemEventReport: //- SystemEventReport
                    // Appends user id 0 to the request's own list before it is passed on, so the
                    // change is visible to anything else holding this request object.
                    request.UserIds.Add(0);
                    var report12 = new SystemEventReport(reportCreator);
                    reportPath = report12.GenerateReport(request.UserIds, request.PlaceIds, request.FromTime, request.ToTime, request.EventTypes, request.BetweenFromTime, request.BetweenEndTime, request.FilterByListId, request.Parameters, request.OutputFormat);
                    reportType = typeof(SystemEventReport);
                    break;
                case ReportType.FirstLastReport: // FirstLastReport
                    var report17 = new FirstLastReport(reportCreator);
                    reportPath = report17.GenerateReport(request.UserIds, request.PlaceIds, "", request.FromTime, request.ToTime, request.BetweenFromTime, request.BetweenEndTime, request.FilterByListId, request.OutputFormat);
                    reportType = typeof(FirstLastReport);
                    break;
                case ReportType.KeyManagerReport: // KeyManagerReport
                    var report19 = new KeyManagerReportADV(reportCreator);
                    // The key manager status time comes from the context, not from the request.
                    reportPath = report19.GenerateReport(request.PlaceIds, request.FromTime, request.ToTime, request.OutputFormat, generatorContext.KeyManagerStatusTime);
                    reportType = typeof(KeyManagerReportADV);
                    break;
                case ReportType.AdministratorReport: // AdministratorReport

                    var report20 = new AdministratorReportADV(reportCreator);
                    // Called with user ids and a time range only; no output format is passed.
                    reportPath = report20.GenerateReport(request.UserIds, request.FromTime, request.ToTime);
                    reportType = typeof(AdministratorReportADV);

                    break;
                case ReportType.VisitorsReport: // VisitorsReport
                    var report21 = new VisitorsReportADV(reportCreator);
                    // Selects by VisitorIds rather than by users or places; the users loaded above
                    // are not used here.
                    reportPath = report21.GenerateReport(request.VisitorIds, request.OutputFormat);
                    reportType = typeof(VisitorsReportADV);

                    break;
                case ReportType.CountReport: //AnalyticReport
                    var report22 = new CountReport(reportCreator);
                    // This is the only case that forwards request.MaxPasses.
                    reportPath = report22.GenerateReport(
                        users,
                        request.FilterByListId,
                        request.PlaceIds,
                        request.FromTime,
                        request.ToTime,
                        request.EventTypes,
                        request.BetweenFromTime,
                        request.BetweenEndTime,
                        request.OutputFormat,
                        request.MaxPasses);
                    reportType = typeof(CountReport);
                    break;
                case ReportType.StatisticsReport: // StatisticReport

                    var report23 = new StatisticsReportADV(reportCreator);
                    reportPath = report23.GenerateReport( users, request.FromTime, request.ToTime, request.PredictWorktime, request.ShowStatisticSums, request.BreakPageAfterUser, request.OutputFormat, request.ErrorFilters, request.ShowDailySums);
                    reportType = typeof(StatisticsReportADV);
                    break;
                case ReportType.FullPeriodReport: // FullPeriodReport TA
                    
                    var report24 = new FullPeriodReport(reportCreator);
                    // Whether the caller holds the time attendance right comes from the context;
                    // the remaining flags are forwarded from the request in the order the report
                    // takes them.
                    reportPath = report24.GenerateReport(users, generatorContext.HasTimeAttendanceRight, request.FromTime, request.ToTime, request.ShowUserData, request.ShowPeriodSum, request.ShowDays,
                        request.ReportSubintervals, request.ShowTimeCuts, request.ShowWeeklySums, request.ShowEventTimes, request.ShowStatisticSums, request.ShowTimecutSums, request.ShowHourFundSums, request.PredictWorktime,
                        request.ShowLegend, request.ShowActualWork, request.BreakPageAfterUser, request.OutputFormat);
                    reportType = typeof(FullPeriodReport);
                    break;
                case ReportType.TimetableReport: //- TimetableReport
                    var timetableReport = new TimetableReportADV(reportCreator);
                    // Only the timetable id is needed; neither an output format nor a time range
                    // is passed.
                    reportPath = timetableReport.GenerateReport(request.TimetableId);
                    reportType = typeof(TimetableReportADV);
                    break;
                case ReportType.PeriodReport: // PeriodReportTA
                    var report25 = new PeriodReportADV(reportCreator);
                    reportPath = report25.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(PeriodReportADV);
                    break;
                case ReportType.ErrorReport: // ErrorReport
                    var report26 = new ErrorReportADV(reportCreator);
                    reportPath = report26.GenerateReport(users, request.FromTime, request.ToTime, request.ErrorFilters, request.OutputFormat, request.BreakPageAfterUser);
                    reportType = typeof(ErrorReportADV);
                    break;
                case ReportType.LeaveReport: // LeaveReportTA
                    var report27 = new LeaveReportADV(reportCreator);
                    reportPath = report27.GenerateReport(users, request.FromTime, request.ToTime, request.PredictWorktime, request.OutputFormat);
                    reportType = typeof(LeaveReportADV);

                    break;
                case ReportType.DayReport: // DayReportTA
                    var report28 = new DayReportADV(reportCreator);
                    reportPath = report28.GenerateReport(users, request.FromTime, request.ReportSubintervals, request.ShowEventTimes, request.OutputFormat);
                    reportType = typeof(DayReportADV);
                    break;
                case ReportType.CustomReport: // CustomReport

                    var report29 = new CustomReportGenerator(reportCreator);
                    // Selects the report definition by CustomReportId and filters by
                    // DepartmentCode; no output format is passed.
                    reportPath = report29.GenerateReport(request.CustomReportId, users, request.FromTime, request.ToTime, request.PredictWorktime, request.DepartmentCode);
                    reportType = typeof(CustomReportGenerator);
                    break;
                case ReportType.MonthlySaldoReport:
                    var report30 = new MonthlySaldo(reportCreator);
                    reportPath = report30.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(MonthlySaldo);
                    break;
                case ReportType.TAWorktimeReport:
                    var report31 = new TAWorktimeReport(reportCreator);
                    reportPath = report31.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat, request.ReportSubintervals, request.ShowEventTimes, request.ShowDailySums);
                    reportType = typeof(TAWorktimeReport);

                    break;
                case ReportType.EntryExitErrorReport:
                    var report32 = new EntryExitErrorReport(reportCreator);
                    reportPath = report32.GenerateReport(users, request.FilterByListId, request.PlaceIds, request.FromTime, request.ToTime,
                        request.BetweenFromTime, request.BetweenEndTime, request.OutputFormat, request.UseTimeDifference, request.TimeDifferenceLimit, request.ShowEntryExitErrors);
                    reportType = typeof(EntryExitErrorReport);
                    break;
                case ReportType.OvertimeOrderReport: // OvertimeReport
                    // Collects the display names of users whose time attendance for the start
                    // month is not confirmed; any name found blocks the report.
                    var usersWhoAreNotConfirmedTA = new List<string>();

                    foreach (var user in users)
                    {
                        int userId = user.Id;
                        // Only the month of FromTime is checked, even when ToTime falls in a later
                        // month: a range starting in month 3 checks each user's saldo for month 3
                        // alone.
                        int year = request.FromTime.Year;
                        int month = request.FromTime.Month;

                        UserSaldo userSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(userId, year, month);

                        // A user counts as unconfirmed when no saldo is set for that month, or
                        // when both approver ids are 0; approval by either the user or an admin is
                        // enough.
                        if (userSaldo == null || (userSaldo.ApprovedByUserId == 0 && userSaldo.ApprovedByAdminId == 0))
                        {
                            usersWhoAreNotConfirmedTA.Add(user.LastAndFirstName);
                        }
                    }
                    if (usersWhoAreNotConfirmedTA.Count > 0)
                    {
                        // Returns -7 with a translated prefix in the report language, then ": "
                        // and the names joined by ", ". For example, users A and B give a message
                        // ending in ": A, B".
                        return new ReportGeneratorResult { Status = -7, ErrorMessage = TranslationManager.Translate("ta_users_not_confirmed_ta", "Some users do not have confirmed time attendace", generatorContext.ReportLanguage) + ": " + string.Join(", ", usersWhoAreNotConfirmedTA) };
                    }

                    var report33 = new OvertimeOrderReport(reportCreator);
                    reportPath = report33.GenerateReport(users, request.FromTime, request.ToTime);
                    reportType = typeof(OvertimeOrderReport);
                    break;
                case ReportType.CardsIssueReport: // CardIssueReport

                    var report34 = new CardsIssueReport(reportCreator);
                    reportPath = report34.GenerateReport(users, request.FilterByListId, request.OutputFormat);
                    reportType = typeof(CardsIssueReport);

                    break;
                case ReportType.AllCalendarsReport:

                    var report35 = new AllCalendarsReport(reportCreator);
                    reportPath = report35.GenerateReport(request.FromTime, request.OutputFormat);
                    reportType = typeof(AllCalendarsReport);

                    break;
                case ReportType.SingleCalendarReport:
                    var report36 = new SingleCalendarReport(reportCreator);
                    reportPath = report36.GenerateReport(request.FromTime, request.OutputFormat, request.CalendarId);
                    reportType = typeof(SingleCalendarReport);
                    break;
                case ReportType.ProtocolCardReport:
                    // Only super admins may produce this report; others get -5 with an
                    // untranslated key.
                    if (!generatorContext.IsSuperAdmin)
                    {
                        return new ReportGeneratorResult { Status = -5, ErrorMessage = "csm_insufficient_rights", IsTranslated = false };
                    }
                    var report37 = new ProtocolCardReport(reportCreator);
                    // The five leading flags are fixed to true and the last argument to null, so
                    // this report ignores any options in the request except the output format.
                    reportPath = report37.GenerateReport(true, true, true, true, true, request.OutputFormat, null);
                    reportType = typeof(ProtocolCardReport);
                    break;
                case ReportType.TAPresentUsers:
                    var report38 = new TAPresentUsersReport(reportCreator);
                    // Scoped by the requesting user's id and the department ids the context
                    // allows, not by the users loaded above.
                    reportPath = report38.GenerateReport(request.OutputFormat, request.UserId, generatorContext.AllowedDepartmentIds, request.Parameters);
                    reportType = typeof(TAPresentUsersReport);
                    break;
                case ReportType.MonthlyHours:
                    var report39 = new MonthlyHours(reportCreator);
                    reportPath = report39.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(MonthlyHours);
                    break;
                case ReportType.UnconfirmedTAReport:
                    var report40 = new UnconfirmedTAReport(reportCreator);
                    reportPath = report40.GenerateReport(
                        request.FromTime,
                        request.ToTime,
                        request.OutputFormat,
                        request.UserId,
                        generatorContext.AllowedDepartmentIds);
                    reportType = typeof(UnconfirmedTAReport);
                    break;
                case ReportType.ShiftTimetableReport:
                    var report41 = new ShiftTimetableReport(reportCreator);
                    reportPath = report41.GenerateReport(request.FromTime, request.ToTime, request.UserIds, request.OutputFormat, request.ShowTimetables, request.ShowAbsence, request.ShowSickness, request.ShowWorkObligation, request.ShowNotes);
                    reportType = typeof(ShiftTimetableReport);
                    break;
                case ReportType.HoursRealisationReport:
                    var report42 = new HoursRealisationReport(reportCreator);
                    reportPath = report42.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(HoursRealisationReport);
                    break;
                case ReportType.IssuedEBolDocumentsReport:
                    var report43 = new IssuedEBolDocumentsReport(reportCreator);
                    reportPath = report43.GenerateReport(request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(IssuedEBolDocumentsReport);
                    break;
                case ReportType.HardwareListReport:
                    var report44 = new HardwareListReport(reportCreator);
                    reportPath = report44.GenerateReport(request.OutputFormat);
                    reportType = typeof(HardwareListReport);
                    break;
                case ReportType.CurrentPresenceReport:
                    var report45 = new CurrentPresenceReport(reportCreator);
                    reportPath = report45.GenerateReport(users, request.OutputFormat, request.ShowCustomField1);
                    reportType = typeof(CurrentPresenceReport);
                    break;
                case ReportType.WorkHourRecordReport:
                    var report46 = new WorkHourRecordReport(reportCreator);
                    // The report checks its own parameters first; if they are incomplete, nothing
                    // is generated and -6 comes back with an untranslated key.
                    if (!report46.CheckReportParameters()) return new ReportGeneratorResult { Status = -6, ErrorMessage = "ta_incomplete_report_parameters", IsTranslated = false };
                    reportPath = report46.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(WorkHourRecordReport);
                    break;
                case ReportType.MonthlyOvertimeReport:
                    var report47 = new MonthlyOvertimeReport(reportCreator);
                    reportPath = report47.GenerateReport(users, request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(MonthlyOvertimeReport);
                    break;
                case ReportType.PlaceReservationReport:
                    var report48 = new PlaceReservationReport(reportCreator);
                    reportPath = report48.GenerateReport(request.PlaceIds, request.FromTime, request.ToTime, request.OutputFormat);
                    reportType = typeof(PlaceReservationReport);
                    break;
                case ReportType.AssemblyPointPresentUsers:
                    // Same place and time pipeline as PresentUsers; null place ids again fall back
                    // to the root places for presence.
                    placeIds = request.PlaceIds;

                    if (placeIds == null)
                    {
                        placeIds = PlacesRepository.GetRootPlacesForPresence();
                    }

                    placeIdsAll = PlacesRepository.GetChildrenPlacesForPresence(placeIds);
                    // Passing true here is what separates this case from PresentUsers, which
                    // passes false.
                    placeIdsAll = PlacesRepository.FilterPlaceIdsByIsAssemblyPoint(placeIdsAll, true);

                    if (fromTime == new DateTime())
                    {
                        fromTime = now.AddDays(-2).Date;
                    }

                    if (toTime == new DateTime())
                        toTime = now.AddHours(1);
                    else if (toTime.TimeOfDay == TimeSpan.Zero) toTime = toTime.AddDays(1);

                    var report49 = new PresentUsersReport(reportCreator);
                    // Uses the same PresentUsersReport class as the PresentUsers case; the
                    // forwarded request type is what differs between the two calls.
                    reportPath = report49.GenerateReport(fromTime, toTime, placeIdsAll, request.OutputFormat, type: request.ReportType);
                    reportType = typeof(PresentUsersReport);
                    break;
                case ReportType.PriorityEventReport:
                    var report50 = new PriorityEventReport(reportCreator);
                    // Takes the same arguments in the same order as EventReport.
                    reportPath = report50.GenerateReport(request.UserIds, request.PlaceIds, request.FromTime, request.ToTime, request.EventTypes, request.BetweenFromTime, request.BetweenEndTime, request.FilterByListId, request.Parameters, request.OutputFormat);
                    reportType = typeof(PriorityEventReport);
                    break;
                case ReportType.TravelOrderReport:
                    var report51 = new TravelOrderReport(reportCreator);
                    reportPath = report51.GenerateReport(request.TravelOrderId, request.OutputFormat);
                    reportType = typeof(TravelOrderReport);
                    break;
                case ReportType.VehicleReport:
                    var report52 = new VehicleReport(reportCreator);
                    // The vehicle id and the missing-distances flag are forwarded together with
                    // the time range.
                    reportPath = report52.GenerateReport(request.VehicleId, request.ShowMissingDistances, request.FromTime,
                        request.ToTime, request.OutputFormat);
                    reportType = typeof(VehicleReport);
                    break;
                default:
                    // Reached by any enum value without a case above, including numbers outside
                    // the enum.
                    return new ReportGeneratorResult{Status = -7, ErrorMessage = "Report type not found"};
            }
            
            // Each report returns its output path. A null or empty path means nothing was
            // produced, which is reported as -7 rather than as a success with no file.
            if (string.IsNullOrEmpty(reportPath))
            {
                return new ReportGeneratorResult
                {
                    Status = -7,
                    ErrorMessage = "ReportNotGenerated"
                };
            }

            // Only Filename and ReportType are set on success; Status keeps whatever default
            // ReportGeneratorResult gives it.
            return new ReportGeneratorResult
            {
                Filename = reportPath,
                ReportType = reportType
            };
        }
    }
}
