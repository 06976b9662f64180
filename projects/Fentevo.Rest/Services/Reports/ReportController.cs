/*
 * Exposes HTTP endpoints that build report files, run stored SQL reports and manage saved SQL and
 * automatic report definitions. The generation endpoints work the same way: they check the session
 * and rights, then switch on the integer report type to pick a report class built on
 * ReportCreator. That class returns a relative file path, which becomes a forward-slash Filename
 * plus a url under the generated reports folder and the session's directory. CheckPermitedUsers
 * runs before GenerateReport, GetReportData and GetReportStream read the request, and it rewrites
 * the request's user and place lists in place to what the session may see. MailIndividualReports
 * calls GenerateReport once per user on parallel tasks and mails each file. Status 0 means
 * success, and negative statuses carry the error in Message or ClientMessage.
 */
namespace Fentevo.Rest.Services.Reports
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Net.Mail;
	using System.Reflection;
	using System.Runtime.Serialization.Json;
	using System.Threading.Tasks;
	using System.Xml;
	using System.Xml.Serialization;
	using GemBox.Spreadsheet;
	using Fentevo.Application.Managers;
	using Fentevo.Application.Reports;
	using Fentevo.Application.Reports.TA;
	using Fentevo.Application.Repositories;
	using Fentevo.Application.Repositories.TA;
	using Fentevo.Application.TA.DataTypes;
	using Fentevo.Domain;
	using Fentevo.Domain.TA;
	using Fentevo.DomainMapper;
	using Fentevo.FentevoLib.ExtentionMethods;
	using Fentevo.FentevoLib.Logger;
	using Fentevo.FentevoLib.Utils;
	using Fentevo.DAL;
	using Fentevo.FentevoLib;
	using Fentevo.FentevoLib.Definitions;
	using Fentevo.FentevoLibEX;
	using Fentevo.Models;
	using Fentevo.Rest.Controllers;
	using Fentevo.Rest.Shared.Requests;
	using Fentevo.Rest.Shared.Responses;
	using Macross.Json.Extensions;
	using Microsoft.AspNetCore.Http;
	using Fentevo.FentevoLib.Translations;
	using Microsoft.AspNetCore.Mvc;

	/// <summary>
	/// API controller with no fields of its own; sessionData, log, userACL, ReportCreator and the
	/// rights helpers it uses are members of FentevoWebApiControllerBase, which the constructor
	/// sets up with this type and the HTTP context accessor.
	/// </summary>
	[ApiController]
	public class ReportController : FentevoWebApiControllerBase
	{
		public ReportController(IHttpContextAccessor httpContextAccessor) : base(typeof(ReportController), httpContextAccessor)
		{
			
		}

		/// <summary>
		///  Generated report from template
		/// </summary>
		/// <param name="request">Request with parameters</param>
		/// <returns>Generated report filename</returns>
		[HttpPost]
        [Route("/addon/tauserstats/generatereport")]
		public ReportServiceResponse GenerateAbsenceReport(AddonAbsenceReportRequest request)
		{
			// The upgradable read lock is held for the whole method, and the using block releases
			// it on every early return as well as on the normal exit.
			using (LockManager.Locker.UpgradableReadLock())
			{
				// The response starts as a success; the error branches and the final block below
				// overwrite Status and Message.
				ReportServiceResponse response = new ReportServiceResponse();
				response.Message = "Success";
				response.Status = 0;
				string usersLanguage = GetUsersLanguage();

				// Stays empty if no case below matches the requested type, which then ends in the
				// -7 "ReportNotGenerated" result.
				string reportFile = string.Empty;

				var session = sessionData;
				// A missing session is rejected with -1 before anything is logged or generated,
				// because several cases read sessionData.User.Id.
				if (session == null)
				{
					response.Status = -1;
					response.Message = "Invalid session.";
					return response;
				}

				log.LogMessage(LogMessageDefinition.SystemMessage, "GenerateAbsenceReport " + request.ReportType, "", "", null, 5);

				// The integer ReportType is compared with ReportTypes values cast to int, so an
				// unknown number matches no case and leaves reportFile empty.
				switch (request.ReportType)
				{
					case (int)ReportTypes.TAAbsenceAnnounce:

						// The announce and permit reports all take the current user's id first,
						// then the request's filter values and the output format, and return a
						// relative file path or an empty string.
						var absAnnounceReport = new AbsenceAnnounceReport(ReportCreator);
						
						reportFile = absAnnounceReport.GenerateReport(
							sessionData.User.Id,
							request.FilterUser,
							request.FilterLeaveDays,
							request.FilterDateRequested,
							request.FilterDateFrom,
							request.FilterDateTo,
							request.FilterType,
							request.FilterComment,
							request.FilterNotes,
							request.FilterRecipients,
							request.FilterPUser,
							request.FilterRplUser,
							request.FilterActions,
							request.OutputFormat);

						// The trace entry is written straight after generation, whether or not a
						// file name came back.
						SaveTraceMessage(ServiceIds.UserReportGeneration, TraceAction.View, typeof(AbsenceAnnounceReport), 0, "Generated absence report: " + reportFile);

						break;
					case (int)ReportTypes.TAPermitReport:

						var permReport = new PermitsReport(ReportCreator);
						reportFile = permReport.GenerateReport(
							sessionData.User.Id,
							request.FilterUser,
							request.FilterDateRequested,
							request.FilterDateFrom,
							request.FilterDateTo,
							request.FilterTimeFrom,
							request.FilterTimeTo,
							request.FilterType,
							request.FilterComment,
							request.FilterNotes,
							request.FilterRecipients,
							request.FilterPUser,
							request.FilterActions, 
							request.OutputFormat);
						
						SaveTraceMessage(ServiceIds.UserReportGeneration, TraceAction.View, typeof(PermitsReport), 0, "Generated permits report: " + reportFile);


						break;
					case (int)ReportTypes.TAAbsenceOverview:
						// Both dates are read through .Value below, so a missing one would throw;
						// this check returns status -6 instead.
						if ((request.FilterDateFrom == null || request.FilterDateTo == null))
						{
							response.Status = -6;
							response.Message = "FilterDateFrom and FilterDateTo must be specified!";
							return response;
						}

						// Unlike the other cases, the overview report is given the whole session
						// object rather than just the user id.
						var absOverview = new AbsenceOverviewReport(sessionData, ReportCreator);
						reportFile = absOverview.GenerateReport(
							request.FilterDateFrom.Value,
							request.FilterDateTo.Value,
							request.OnlyUsersWithAnnounces,
							request.OnlyConfirmedAnnounces,
							request.FilterUser,
							request.FilterDepartment,
							request.OrderBy,
							request.Desc,
							request.OutputFormat);
						SaveTraceMessage(ServiceIds.AbsenceOverviewReportGeneration, TraceAction.View, typeof(AbsenceOverviewReport), 0, "Generated absence overview report: " + reportFile);

						break;

					case (int)ReportTypes.TAPresenceAnnounce:

						var prsReport = new PresenceAnnounceReport(ReportCreator);
						reportFile = prsReport.GenerateReport(
							sessionData.User.Id,
							request.FilterUser,
							request.FilterDateRequested,
							request.FilterDateFrom,
							request.FilterDateTo,
							request.FilterType,
							request.FilterComment,
							request.FilterNotes,
							request.FilterRecipients,
							request.FilterPUser,
							request.FilterActions,
							request.OutputFormat);

						SaveTraceMessage(ServiceIds.PresenceReportGeneration, TraceAction.View, typeof(PresenceAnnounceReport), 0, "Generated presence report: " + reportFile);


						break;
					case (int)ReportTypes.TAOvertimeAnnounce:

						var otReport = new OvertimeAnnounceReport(ReportCreator);
						
						reportFile = otReport.GenerateReport(
							sessionData.User.Id,
							request.FilterUser,
							request.FilterDateRequested,
							request.FilterDateFrom,
							request.FilterDateTo,
							request.FilterTimeFrom,
							request.FilterTimeTo,
							request.FilterDuration,
							request.FilterType,
							request.FilterComment,
							request.FilterProcessedComment,
							request.FilterNotes,
							request.FilterRecipients,
							request.FilterPUser,
							request.FilterActions,
							request.OutputFormat);

						SaveTraceMessage(ServiceIds.UserReportGeneration, TraceAction.View, typeof(PermitsReport), 0, "Generated overtimes report: " + reportFile);


						break;
				}

				// An empty path from any report class, or from an unmatched type, becomes status
				// -7 with no Filename or url.
				if (string.IsNullOrEmpty(reportFile))
				{
					response.Status = -7;
					response.Message = "ReportNotGenerated";
					return response;
				}

				// Filename uses forward slashes whatever the platform: on Windows a path
				// "dir\r.xlsx" becomes "dir/r.xlsx", while on a '/' platform the string is
				// unchanged.
				response.Filename = reportFile.Replace(Path.DirectorySeparatorChar, '/');
				response.Message = "ReportGenerated";
				response.Status = 0;
				// The url joins the configured reports folder, the session's directory name and
				// the path as the report returned it, without the slash replacement applied to
				// Filename.
				response.url = CodeksConfigManager.GeneratedReportsFolder + sessionData.DirectoryName + reportFile;

				return response;
			}
		}

		#region Access Reports

		/// <summary>
		/// Generate User Report
		/// </summary>
		/// <param name="request">Generate report request with request type and parameters</param>
		/// <returns>Generated report filename</returns>
		[HttpPost]
		[Route("/ta/reports/generate")]
		public async Task<ReportServiceResponse> GenerateTAReport(ReportServiceRequest request)
		{
			// Delegates to GenerateReport, so this route gets the same permission filtering and
			// report dispatch as the access reports route.
			return await GenerateReport(request);
		}


		/// <summary>
		/// Generate Custom Reports
		/// </summary>
		/// <param name="request">Generate report request with request type and parameters</param>
		/// <returns>Generated report filename</returns>
		[HttpPost]
		[Route("/ta/reports/generatecustom")]
		public async Task<ReportServiceResponse> GenerateCustomReport(ReportServiceRequest request)
		{
			// Also delegates to GenerateReport; the custom report itself is chosen there by
			// ReportTypes.Custom and CustomReportId.
			return await GenerateReport(request);
		}


		/// <summary>
		///  Generated report from template
		/// </summary>
		/// <param name="request">Request with parameters</param>
		/// <returns>Generated report filename</returns>
		[HttpPost]
		[Route("/access/reports/generate")]
		public async Task<ReportServiceResponse> GenerateReport(ReportServiceRequest request)
		{
			ReportServiceResponse response = new ReportServiceResponse();

			string respStatMsg = "";
			int respStatId;
			// Must run before anything else reads the request: it can reject the call, and it
			// replaces request.UserIds, request.PlaceIds and for non-admin sessions
			// request.UserId.
			if (!CheckPermitedUsers(request, out respStatId, out respStatMsg))
			{
				response.Status = respStatId;
				response.Message = respStatMsg;
				return response;
			}
			// Taken before the hardware refresh and passed to the key manager report as its status
			// time.
			DateTime KeyManagerStatusTime = DateTime.Now;
			if (request.ReportType == (int)Fentevo.Domain.ReportTypes.KeyManager)
			{
				// For key manager reports, controller statuses are refreshed for the already
				// filtered place ids; the call is awaited before the LockManager lock below is
				// taken.
				await HardwareManager.Instance.GetKeyManagerStatuses(request.PlaceIds, sessionData);
			}

			using (LockManager.Locker.UpgradableReadLock())
			{
				// Local copies that some cases fill with defaults; cases that read
				// request.FromTime and request.ToTime directly get no defaults.
				var fromTime = request.FromTime;
				var toTime = request.ToTime;
				// One snapshot of the current time, so every default in a case is computed from
				// the same instant.
				DateTime now = DateTime.Now;
				string reportLang = GetUsersLanguage();

				string tmp = string.Empty;
				// Users are loaded once from the filtered id list and passed to the reports that
				// take User objects; other reports receive the raw id lists instead.
				List<User> users = UsersRepository.GetUsers(request.UserIds);

				List<int> requestPlaceIds = new List<int>();
				List<int> placeIds = new List<int>();

				// Type recorded in the trace entry; stays null when no case matches.
				Type reportType = null;

				log.LogMessage(LogMessageDefinition.SystemMessage, "GenerateReport " + request.ReportType, "", "", null, 5);

				switch (request.ReportType)
				{
					case (int)ReportTypes.Users:

						// set default from time for report
						if (fromTime == default(DateTime))
							fromTime = now.Date;

						UsersReportADV userReport = new UsersReportADV(ReportCreator);

						tmp = userReport.GenerateReport(
							users,
							fromTime,
							toTime,
							request.FilterByListId,
							request.OutputFormat);

						reportType = typeof(UsersReportADV);
						break;
					case (int)ReportTypes.UserAccesses:
						if (fromTime == default(DateTime))
							fromTime = now.Date;

						UserAccessesReport userAccessesReport = new UserAccessesReport(ReportCreator);

						tmp = userAccessesReport.GenerateReport(
							users,
							fromTime,
							toTime,
							request.PlaceIds,
							request.FilterByListId,
							request.OutputFormat);
						reportType = typeof(UserAccessesReport);
						break;
					case (int)ReportTypes.GroupAccesses:

						if (fromTime == default(DateTime))
							fromTime = now.Date;
						GroupAccessesReport groupAccessesReport = new GroupAccessesReport(ReportCreator);

						tmp = groupAccessesReport.GenerateReport(
							fromTime,
							toTime,
							request.PlaceIds,
							request.OutputFormat);
						reportType = typeof(GroupAccessesReport);
						break;
					case (int)ReportTypes.PresentUsers:

						// Only a null place list falls back to the root presence places; an empty
						// list is expanded as it is.
						requestPlaceIds = request.PlaceIds;
						if (requestPlaceIds == null)
						{
							requestPlaceIds = PlacesRepository.GetRootPlacesForPresence();
						}

						// The places are expanded to their presence children, then assembly points
						// are removed (false), which keeps this report apart from
						// AssemblyPointPresence.
						placeIds = PlacesRepository.GetChildrenPlacesForPresence(requestPlaceIds);
						placeIds = PlacesRepository.FilterPlaceIdsByIsAssemblyPoint(placeIds, false);

						if (fromTime == default(DateTime))
						{
							// Default start is midnight two days back: at 14:30 on a Wednesday the
							// range starts Monday 00:00.
							fromTime = now.AddDays(-2).Date;
						}

						// No end time means one hour from now; an end time at exactly midnight
						// moves one day on, so choosing Friday 00:00 includes all of Friday and
						// ends Saturday 00:00.
						if (toTime == default(DateTime))
							toTime = now.AddHours(1);
						else if (toTime.TimeOfDay == TimeSpan.Zero)
							toTime = toTime.AddDays(1);

						var presentUserReport = new PresentUsersReport(ReportCreator);
						// The report type is passed in because the same PresentUsersReport class
						// also builds the assembly point report.
						tmp = presentUserReport.GenerateReport(fromTime, toTime, placeIds, request.OutputFormat, false, request.ReportType);
						reportType = typeof(PresentUsersReport);
						break;
					case (int)ReportTypes.NotPresentUsers:
						// This type is refused with -2 and never generated.
						response.Status = -2;
						response.Message = "Method is not allowed";
						return response;
					case (int)ReportTypes.EventReport:

						// The event-style reports take request.UserIds, which CheckPermitedUsers
						// may have filled from the allowed users and extended with id 0.
						var eventReport = new EventReportADV(ReportCreator);

						tmp = eventReport.GenerateReport(
							request.UserIds,
							request.PlaceIds,
							request.FromTime,
							request.ToTime,
							request.EventTypes,
							request.BetweenFromTime,
							request.BetweenEndTime,
							request.FilterByListId,
							request.Parameters,
							request.OutputFormat);
						reportType = typeof(EventReportADV);
						break;
					case (int)ReportTypes.SystemEventReport:
						// Id 0 is appended to the request's own list, so the list handed to the
						// report includes it alongside the filtered user ids.
						request.UserIds.Add(0);	//Add system user
						var systemEventReport = new SystemEventReport(ReportCreator);

						tmp = systemEventReport.GenerateReport(
							request.UserIds,
							request.PlaceIds,
							request.FromTime,
							request.ToTime,
							request.EventTypes,
							request.BetweenFromTime,
							request.BetweenEndTime,
							request.FilterByListId,
							request.Parameters,
							request.OutputFormat);
						reportType = typeof(SystemEventReport);
						break;
					case (int)ReportTypes.FirstLast:

						var firstLastReport = new FirstLastReport(ReportCreator);

						tmp = firstLastReport.GenerateReport(
							request.UserIds,
							request.PlaceIds,
							"",
							request.FromTime,
							request.ToTime,
							request.BetweenFromTime,
							request.BetweenEndTime,
							request.FilterByListId,
							request.OutputFormat);
						reportType = typeof(FirstLastReport);

						break;
					case (int)ReportTypes.KeyManager:

						KeyManagerReportADV kmReport = new KeyManagerReportADV(ReportCreator);
						// KeyManagerStatusTime ties the report to the refresh made before the lock
						// was taken.
						tmp = kmReport.GenerateReport(
							request.PlaceIds,
							request.FromTime,
							request.ToTime,
							request.OutputFormat, 
							KeyManagerStatusTime);
						reportType = typeof(KeyManagerReportADV);
						break;
					case (int)ReportTypes.AdministratorReport:

						AdministratorReportADV adminReport = new AdministratorReportADV(ReportCreator);
						// With an empty request list, CheckPermitedUsers has already filled
						// UserIds with every administrator id; this report takes no output format.
						tmp = adminReport.GenerateReport(request.UserIds, request.FromTime, request.ToTime);
						reportType = typeof(AdministratorReportADV);
						break;
					case (int)ReportTypes.VisitorsReport:

						VisitorsReportADV visitorsReport = new VisitorsReportADV(ReportCreator);
						// Visitor ids go straight from the request; CheckPermitedUsers does not
						// touch them.
						tmp = visitorsReport.GenerateReport(request.VisitorIds, request.OutputFormat);
						reportType = typeof(VisitorsReportADV);
						break;
					case (int)ReportTypes.CounterReport:

						CountReport countReport = new CountReport(ReportCreator);
						tmp = countReport.GenerateReport(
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
					#region TA Reports
					case (int)ReportTypes.TAStatistics:

						StatisticsReportADV statRep = new StatisticsReportADV(ReportCreator);
						// The TA reports from here on use the filtered users list together with
						// the request's own FromTime and ToTime, so no default range is applied.
						tmp = statRep.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.PredictWorktime,
							request.ShowStatisticSums,
							request.BreakPageAfterUser,
							request.OutputFormat,
							request.ErrorFilters,
							request.ShowDailySums);
						reportType = typeof(StatisticsReportADV);
						break;
					case (int)ReportTypes.FullPeriodStatistics:
						FullPeriodReport fullRep = new FullPeriodReport(ReportCreator);
						tmp = fullRep.GenerateReport(
							sessionData,
							users,
							request.FromTime,
							request.ToTime,
							request.ShowUserData,
							request.ShowPeriodSum,
							request.ShowDays,
							request.ReportSubintervals,
							request.ShowTimeCuts,
							request.ShowEventTimes,
							request.ShowStatisticSums,
							request.ShowTimecutSums,
							request.ShowHourFundSums,
							request.PredictWorktime,
							request.ShowLegend,
							request.ShowActualWork,
							request.BreakPageAfterUser,
							request.OutputFormat);
						reportType = typeof(FullPeriodReport);
						break;
					case (int)ReportTypes.Timetable:

						var timetableRep = new TimetableReportADV(ReportCreator);
						tmp = timetableRep.GenerateReport(
							request.TimetableId);
						reportType = typeof(TimetableReportADV);
						break;

					case (int)ReportTypes.TAPeriod:

						PeriodReportADV periodRep = new PeriodReportADV(ReportCreator);
						tmp = periodRep.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.OutputFormat);
						reportType = typeof(PeriodReportADV);
						break;
					case (int)ReportTypes.TAError:

						ErrorReportADV errorRep = new ErrorReportADV(ReportCreator);
						tmp = errorRep.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.ErrorFilters,
							request.OutputFormat,
							request.BreakPageAfterUser);
						reportType = typeof(ErrorReportADV);
						break;
					case (int)ReportTypes.Leaves:

						LeaveReportADV leaveRep = new LeaveReportADV(ReportCreator);
						tmp = leaveRep.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.PredictWorktime,
							request.OutputFormat);
						reportType = typeof(LeaveReportADV);
						break;
					case (int)ReportTypes.TADay:

						DayReportADV dayRep = new DayReportADV(ReportCreator);
						tmp = dayRep.GenerateReport(
							users,
							request.FromTime,
							request.ReportSubintervals,
							request.ShowEventTimes,
							request.OutputFormat);
						reportType = typeof(DayReportADV);
						break;
					case (int)ReportTypes.Custom:

						CustomReportGenerator custRep = new CustomReportGenerator(ReportCreator);
						tmp = custRep.GenerateReport(
							request.CustomReportId,
							users,
							request.FromTime,
							request.ToTime,
							request.PredictWorktime,
							request.DepartmentCode
							);
						reportType = typeof(CustomReportGenerator);
						break;
					case (int)ReportTypes.Sums:

						MonthlySaldo monthSaldoRep = new MonthlySaldo(ReportCreator);
						tmp = monthSaldoRep.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.OutputFormat);
						reportType = typeof(MonthlySaldo);
						break;
					case (int)ReportTypes.TAWorktime:

						TAWorktimeReport taWorktimeReport = new TAWorktimeReport(ReportCreator);
						tmp = taWorktimeReport.GenerateReport(users,
							request.FromTime,
							request.ToTime,
							request.OutputFormat,
							request.ReportSubintervals,
							request.ShowEventTimes,
							request.ShowDailySums);
						reportType = typeof(TAWorktimeReport);
						break;

					case (int)ReportTypes.EntryExitError:

						EntryExitErrorReport timeDifferenceReport = new EntryExitErrorReport(ReportCreator);
						tmp = timeDifferenceReport.GenerateReport(users,
							request.FilterByListId,
							request.PlaceIds,
							request.FromTime,
							request.ToTime,
							request.BetweenFromTime,
							request.BetweenEndTime,
							request.OutputFormat,
							request.UseTimeDifference,
							request.TimeDifferenceLimit,
							request.ShowEntryExitErrors);
						reportType = typeof(EntryExitErrorReport);
						break;

					case (int)ReportTypes.MonthlyOvertime:
						// Before the overtime order report is built, each user needs a saldo for
						// the month of FromTime approved by the user or an admin; only that month
						// is checked, even when ToTime is in a later month.
						List<string> unconfirmedUsers = new List<string>();
						foreach (User u in users)
						{
							int userId = u.Id;
							var us = UserSaldoRepository.GetUserSaldoForMonthIfSet(userId, request.FromTime.Year, request.FromTime.Month);
							// A missing saldo or one with both approver ids at 0 counts as
							// unconfirmed; a saldo with ApprovedByUserId 5 and ApprovedByAdminId 0
							// passes.
							if (us == null || (us.ApprovedByUserId == 0 && us.ApprovedByAdminId == 0))
							{
								unconfirmedUsers.Add(u.LastAndFirstName);
							}
						}

						// Any unconfirmed user stops generation with -1 and a translated message
						// followed by the names, for example "...: A, C" when users A and C fail
						// the check.
						if (unconfirmedUsers.Count > 0)
						{
							response.Status = -1;
							response.Message = TranslationManager.Translate(
								"ta_users_not_confirmed_ta",
								"Some users do not have confirmed time attendace",
								reportLang) + ": " + string.Join(", ", unconfirmedUsers);
							return response;
						}

						OvertimeOrderReport oor = new OvertimeOrderReport(ReportCreator);
						// This report takes no output format from the request.
						tmp = oor.GenerateReport(users,
							request.FromTime,
							request.ToTime);
						reportType = typeof(OvertimeOrderReport);
						break;
					case (int)ReportTypes.CardsIssue:

						CardsIssueReport userCardsReport = new CardsIssueReport(ReportCreator);
						tmp = userCardsReport.GenerateReport(users, request.FilterByListId, request.OutputFormat);
						reportType = typeof(CardsIssueReport);
						break;
						#endregion
					#region TA Events
					case (int)ReportTypes.AllCalendars:;
						var allCalendarsReport = new AllCalendarsReport(ReportCreator);
						// The calendar reports use only FromTime and the format; SingleCalendar
						// also takes CalendarId.
						tmp = allCalendarsReport.GenerateReport(request.FromTime, request.OutputFormat);
						reportType = typeof(AllCalendarsReport);
						break;
					case (int)ReportTypes.SingleCalendar:
						var singleCalendarReport = new SingleCalendarReport(ReportCreator);
						tmp = singleCalendarReport.GenerateReport(request.FromTime, request.OutputFormat, request.CalendarId);
						reportType = typeof(SingleCalendarReport);
						break;

						#endregion

					case (int)ReportTypes.ProtocolCardReport:
						// Only super admin sessions may build the protocol card report; others get
						// -1 with an untranslated message key.
						if (!sessionData.IsSuperAdmin)
						{
							response.Status = -1;
							response.Message = "csm_insufficient_rights";
							response.Translated = false;
							return response;
						}
						var protocolCardReport = new ProtocolCardReport(ReportCreator);
						tmp = protocolCardReport.GenerateReport(true, true,
																true, true, true,
																request.OutputFormat, null);
						reportType = typeof(ProtocolCardReport);
						break;
					
					case (int)ReportTypes.TAPresentUsers:
						var tpur = new TAPresentUsersReport(ReportCreator);

						// If user is in permit mode, then allow them to see all users that is permited to them, otherwise allow them to see only their own
						var tpurAllowedDepartments = sessionData.GetAllowedDepartmentIds(AdminRight.ObjectTypeEnum.TANoPermit, AdminRight.ActionsEnum.View);

						// For non-admin sessions request.UserId was set to the session user's id
						// by CheckPermitedUsers, so the report receives the caller's own id.
						tmp = tpur.GenerateReport(request.OutputFormat, request.UserId, tpurAllowedDepartments, request.Parameters);
						reportType = typeof(TAPresentUsersReport);
						break;

					case (int)ReportTypes.MonthlyHours:

						MonthlyHours monthHoursRep = new MonthlyHours(ReportCreator);
						tmp = monthHoursRep.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.OutputFormat);
						reportType = typeof(MonthlyHours);
						break;

					case (int)ReportTypes.UnconfirmedTA:

						var utr = new UnconfirmedTAReport(ReportCreator);

						// If user is in permit mode, then allow them to see all users that is permited to them, otherwise allow them to see only their own
						var utrAllowedDepartments = sessionData.GetAllowedDepartmentIds();

						// The department list here comes from GetAllowedDepartmentIds with no
						// arguments, unlike the TANoPermit view filter used for TAPresentUsers.
						tmp = utr.GenerateReport(request.FromTime, request.ToTime, request.OutputFormat, request.UserId, utrAllowedDepartments);
						reportType = typeof(UnconfirmedTAReport);
						break;
					case (int)ReportTypes.ShiftTimetable:

						var userShiftsGenerator = new ShiftTimetableReport(ReportCreator);
						tmp = userShiftsGenerator.GenerateReport(
							request.FromTime,
							request.ToTime,
							request.UserIds,
							request.OutputFormat, 
							request.ShowTimetables, 
							request.ShowAbsence, 
							request.ShowSickness, 
							request.ShowWorkObligation, 
							request.ShowNotes);
						reportType = typeof(ShiftTimetableReport);
						break;

					case (int)ReportTypes.HoursRealisation:

						HoursRealisationReport hoursRealisationReport = new HoursRealisationReport(ReportCreator);
						tmp = hoursRealisationReport.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.OutputFormat);
						reportType = typeof(HoursRealisationReport);
						break;
					case (int)ReportTypes.IssuedEBolDocuments:

						IssuedEBolDocumentsReport issuedEBolDocumentsReport = new IssuedEBolDocumentsReport(ReportCreator);
						tmp = issuedEBolDocumentsReport.GenerateReport(
							request.FromTime,
							request.ToTime,
							request.OutputFormat);
						reportType = typeof(IssuedEBolDocumentsReport);
						break;

					case (int)ReportTypes.HardwareList:
						HardwareListReport HardwareListReport = new HardwareListReport(ReportCreator);
						tmp = HardwareListReport.GenerateReport(request.OutputFormat);
						reportType = typeof(HardwareListReport);
						break;
					case (int)ReportTypes.CurrentPresence:
						CurrentPresenceReport currentPresenceReport = new CurrentPresenceReport(ReportCreator);
						tmp = currentPresenceReport.GenerateReport(users, request.OutputFormat, request.ShowCustomField1);
						reportType = typeof(CurrentPresenceReport);
						break;
					case (int)ReportTypes.WorkHourRecord:
						WorkHourRecordReport workHourRecordReport = new WorkHourRecordReport(ReportCreator);
						// The report checks its own configuration first; if that fails, -6 is
						// returned with an untranslated message key and nothing is generated.
						if (!workHourRecordReport.CheckReportParameters())
						{
							response.Status = -6;
							response.Message = "ta_incomplete_report_parameters";
							response.Translated = false;
							return response;
						}
						tmp = workHourRecordReport.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.OutputFormat);
						reportType = typeof(WorkHourRecordReport);
						break;
					case (int)ReportTypes.MonthlyOvertimes:
						MonthlyOvertimeReport monthlyOvertimeReport = new MonthlyOvertimeReport(ReportCreator);
						tmp = monthlyOvertimeReport.GenerateReport(
							users,
							request.FromTime,
							request.ToTime,
							request.OutputFormat);
						reportType = typeof(MonthlyOvertimeReport);
						break;
					case (int)ReportTypes.PlaceReservation:
						var placeReservationReport = new PlaceReservationReport(ReportCreator);

						tmp = placeReservationReport.GenerateReport(
							request.PlaceIds, 
							request.FromTime, 
							request.ToTime, 
							request.OutputFormat);

						reportType = typeof(PlaceReservationReport);
						break;
					case (int)ReportTypes.AssemblyPointPresence:

						// Mirrors PresentUsers step by step, except that the place filter passes
						// true to keep only assembly points.
						requestPlaceIds = request.PlaceIds;
						if (requestPlaceIds == null)
						{
							requestPlaceIds = PlacesRepository.GetRootPlacesForPresence();
						}

						placeIds = PlacesRepository.GetChildrenPlacesForPresence(requestPlaceIds);
						placeIds = PlacesRepository.FilterPlaceIdsByIsAssemblyPoint(placeIds, true);

						if (fromTime == default(DateTime))
						{
							fromTime = now.AddDays(-2).Date;
						}

						if (toTime == default(DateTime))
							toTime = now.AddHours(1);
						else if (toTime.TimeOfDay == TimeSpan.Zero)
							toTime = toTime.AddDays(1);

						var assemblyPointReport = new PresentUsersReport(ReportCreator);
						tmp = assemblyPointReport.GenerateReport(fromTime, toTime, placeIds, request.OutputFormat, false, request.ReportType);
						// The trace records PresentUsersReport because the same class builds both
						// presence reports.
						reportType = typeof(PresentUsersReport);
						break;
					case (int)ReportTypes.PriorityEventReport:

						var priorityEventReport = new PriorityEventReport(ReportCreator);

						tmp = priorityEventReport.GenerateReport(
							request.UserIds,
							request.PlaceIds,
							request.FromTime,
							request.ToTime,
							request.EventTypes,
							request.BetweenFromTime,
							request.BetweenEndTime,
							request.FilterByListId,
							request.Parameters,
							request.OutputFormat);
						reportType = typeof(PriorityEventReport);
						break;
					case (int)ReportTypes.TravelOrder:

						var travelOrderReport = new TravelOrderReport(ReportCreator);
						// Travel order reports need only the order id and the format; no user or
						// place filtering applies to the id.
						tmp = travelOrderReport.GenerateReport(request.TravelOrderId, request.OutputFormat);
						reportType = typeof(TravelOrderReport);

						break;

				}

				// On failure no trace is written and Filename and url stay unset.
				if (string.IsNullOrEmpty(tmp))
				{
					response.Status = -7;
					response.Message = "ReportNotGenerated";
				}
				else
				{
					// Successful access reports are traced with TraceAction.Add and the report
					// class picked in the switch.
					SaveTraceMessage(ServiceIds.AccessReportGeneration, TraceAction.Add, reportType, 0, "Generated report: " + tmp);


					response.Filename = tmp.Replace(Path.DirectorySeparatorChar, '/');
					response.Message = "ReportGenerated";
					response.Status = 0;
					// As in the absence endpoint, the url uses the path as returned, while
					// Filename has forward slashes.
					response.url = CodeksConfigManager.GeneratedReportsFolder + sessionData.DirectoryName + tmp;
				}

				return response;
			}
		}

		#endregion

		#region SQL Reports
		/// <summary>
		///  Save SQL sample to REPORT_SAMPLE
		/// </summary>
		/// <param name="request">Client request with Sample definition</param>
		/// <returns>Service respond with Error ID, Message, values</returns>
		[HttpPost]
		[Route("/reports/savesqlreport")]
		public SQLReportResponse SaveSqlReport(SQLReportRequest request)
		{
			// A write lock is taken because the stored SQL report set changes.
			using (LockManager.Locker.WriteLock())
			{
				SQLReportResponse response = new SQLReportResponse();
				List<AdminRight> adminRights = new List<AdminRight>();
				// The required right is Save on Reports for the CustomReports menu, and it is the
				// only right in the list.
				adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Save, AdminRight.MenuActions.CustomReports.ToString()));
				if (!checkAdminAnyRights(adminRights))
				{
					// The SQLReportResponse overload sets status -2 with a message naming the
					// missing right.
					this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Save, AdminRight.MenuActions.CustomReports.ToString());
					return response;
				}

				SQLReport report = request.SQLReport;
				// A returned id of 0 or less counts as a failed save and gives -1; on success the
				// response keeps its default status.
				int id = SQLReportsRepository.Save(report);
				if (id <= 0)
				{
					response.Status = -1;
					response.Message = "Error, save failed!";
					return response;
				}

				// The trace uses report.Id from the saved object, not the id returned by Save.
				SaveTraceMessage(ServiceIds.ReportSave, TraceAction.Modified, typeof(SQLReport), report.Id, "Saved SQL report with id: " + report.Id);


				return response;
			}
		}


		/// <summary>
		/// Delete sample from REPORT_SAMPLE
		/// </summary>
		/// <param name="request">Client request with the SQL report to delete</param>
		/// <returns>Service response</returns>
		[HttpPost]
		[Route("/reports/deletesqlreport")]
		public SQLReportResponse DeleteSqlReport(SQLReportRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				SQLReportResponse response = new SQLReportResponse();
				List<AdminRight> adminRights = new List<AdminRight>();
				adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CustomReports.ToString()));
				if (!checkAdminAnyRights(adminRights))
				{
					this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CustomReports.ToString());
					return response;
				}

				// Delete runs without first checking that the id exists, and the trace is written
				// either way.
				SQLReportsRepository.Delete(request.SQLReport.Id);

				SaveTraceMessage(ServiceIds.ReportDelete, TraceAction.Delete, typeof(SQLReport), request.SQLReport.Id, "Deleted SQL report with id: " + request.SQLReport.Id);


				return response;
			}
		}
		/// <summary>
		/// Execute SQL report and generate report file
		/// </summary>
		/// <param name="request">Client request with SQL report and its parameters</param>
		/// <returns>Generated report filename</returns>
		[HttpPost]
		[Route("/reports/executesqlreport")]
		public ReportServiceResponse ExecuteSqlReport(SQLReportRequest request)
		{
			ReportServiceResponse response = new ReportServiceResponse();

			// Check admin rights
			List<AdminRight> adminRights = new List<AdminRight>();
            // The View right is checked before the session null check, so a caller without rights
            // gets the rights error first.
            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString()));
            if (!checkAdminAnyRights(adminRights))
            {
                this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString());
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

			string usersLanguage = GetUsersLanguage();

			try
			{
				// The write lock covers loading, parameter substitution, execution and file
				// generation; it is released by using before the catch block runs.
				using (LockManager.Locker.WriteLock())
				{
					string statError = "";
					SQLReport report = new SQLReport();
					// The stored definition is loaded by id, then layout, column widths, parameter
					// values and output format from the request replace the stored ones for this
					// run only; nothing is saved back.
					if (request.SQLReport != null)
						report = SQLReportsRepository.GetById(request.SQLReport.Id);
					report.Landsacpe = request.SQLReport.Landsacpe;
					report.ColumnsWidth = request.SQLReport.ColumnsWidth;
					report.SQLParameter = request.SQLReport.SQLParameter;
					report.OutputFormat = request.SQLReport.OutputFormat;
					// The calling administrator's id is added as an _ADMINID parameter before
					// ReplaceParameters builds the final statement.
					report.SQLParameter.Add("_ADMINID=" + session.Admin.Id);

					string finalSql = SQLReportsRepository.ReplaceParameters(report);

					int resultStatus = -1;
					List<object[]> list = null;
					// The statement with parameters substituted is checked by isSQLAllowed; a
					// refused statement skips execution and takes the -2 branch.
					if (SQLReportsRepository.isSQLAllowed(finalSql))
					{
						// ExecuteSQLStatment gets the report object rather than finalSql and
						// reports its outcome through resultStatus and statError.
						list = SQLReportsRepository.ExecuteSQLStatment(report, out statError, out resultStatus, usersLanguage);
					}
					else
					{
						resultStatus = -2;
					}
					// 0 builds the file from the returned rows, -2 reports a refused statement, -3
					// passes on the execution error text, and any other value is reported as -3
					// with an unknown error key.
					switch (resultStatus)
					{
						case 0:	//All good, generate report
							SQLReportGenerator reportGenerator = new SQLReportGenerator(ReportCreator);
							// statError is also passed on success, so the generator receives any
							// message the execution produced.
							string filename = reportGenerator.GenerateReport(list, report, statError);
							response.Filename = filename;
							response.url = CodeksConfigManager.GeneratedReportsFolder + sessionData.DirectoryName + filename;
							break;
						case -2: //Error, report is not correctly formed or not allowed
							response.Status = -2;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_sql_statement", false));
                            response.AddMessagePart(new MessageToTranslate(": ", true));
                            response.AddMessagePart(new MessageToTranslate("csm_is_not_allowed", false));
							response.Filename = null;
							response.url = null;
							break;
						case -3: //Error, SQL statement could not be executed, exception occured
							response.Status = -3;
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("csm_error_could_not_execute_sql_statement", false));
                            response.AddMessagePart(new MessageToTranslate(":\n", true));
                            response.AddMessagePart(new MessageToTranslate(statError, true));
                            response.Translated = false;
							response.Filename = null;
							response.url = null;
							break;
						default: // unknown errer, should never be reached
							response.Status = -3;
							response.Message = "csm_unknown_error";
							response.Translated = false;
							response.Filename = null;
							response.url = null;
							break;
					}
					// The trace entry is written for every result status, including the refused
					// and failed ones.
					SaveTraceMessage(ServiceIds.ReportGeneration, TraceAction.View, typeof(SQLReport), report.Id, "Generated SQL report with id: " + report.Id);

				}
			}
			catch (Exception ex)
			{
				response.Status = -1;
                response.ClientMessage = new List<MessageToTranslate>();
                response.AddMessagePart(new MessageToTranslate("mm_error", false));
                response.AddMessagePart(new MessageToTranslate(": ", false));
                response.AddMessagePart(new MessageToTranslate(ex.Message, true));
				response.Filename = null;
				response.url = null;
				IMessageLog log = MessageLogFactory.GetMessageLogger();
				log.LogMessage(LogMessageDefinition.GeneralError, "Error in SQL Report (ExecuteSqlReport): ", ex);
			}

			return response;
		}

		/// <summary>
		/// Get SQL Sample(s) definition(s) from Db
		/// </summary>
		/// <param name="request">Service request with definiton</param>
		/// <returns>Service response with the requested SQL reports</returns>
		[HttpPost]
		[Route("/reports/getsqlreports")]
		public SQLReportResponse GetSqlReports(SQLReportRequest request)
		{
			using (LockManager.Locker.UpgradableReadLock())
			{
				SQLReportResponse response = new SQLReportResponse();
                List<AdminRight> adminRights = new List<AdminRight>();
                adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString()));
                if (!checkAdminAnyRights(adminRights))
                {
                    this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString());
					return response;
				}
				// A null request or an id of 0 or less returns every stored SQL report.
				if (request == null || request.id <= 0)
				{
					response.SQLReport = SQLReportsRepository.GetAll();
					SaveTraceMessage(ServiceIds.ReportGet, TraceAction.View, typeof(SQLReport), 0, "Got all SQL reports");

				}
				else
				{
					SQLReport sqlreport = SQLReportsRepository.GetById(request.id);

					// An unknown id leaves SQLReport unassigned, writes no trace, and keeps the
					// default status.
					if (sqlreport != null)
					{
						response.SQLReport = new List<SQLReport>();
						response.SQLReport.Add(sqlreport);
						SaveTraceMessage(ServiceIds.ReportGet, TraceAction.View, typeof(SQLReport), sqlreport.Id,
							"Got SQL report with id: " + sqlreport.Id);
					}
				}

				return response;
			}
		}
		#endregion

		#region Key manager data
		/// <summary>
		/// Get key manager data from Db
		/// </summary>
		/// <returns>Service response with key manager controllers</returns>
		[HttpPost]
		[Route("/reports/getkeymanagerdata")]
		public async Task<ReportServiceKeyManagerResponse> GetKeyManagerData()
		{
			ReportServiceKeyManagerResponse r = new ReportServiceKeyManagerResponse();
			var generationStarted = DateTime.Now;
			// The same null place list is passed to the status refresh and to the controller
			// query.
			List<int> placeIds = null;
			// Statuses are refreshed before the lock is taken; generationStarted, captured before
			// the refresh, goes to the query together with the current time.
			await HardwareManager.Instance.GetKeyManagerStatuses(placeIds, sessionData);
			using (LockManager.Locker.UpgradableReadLock())
			{
				r.KeyManagerControllers = KeyManagerReportADV.GetKeyManagerControllers(placeIds, DateTime.Now, true, generationStarted);
				SaveTraceMessage(ServiceIds.KeyManagerDataGet, TraceAction.View, typeof(KeyManagerController), 0, "Got key manager controller data");
			}

			return r;
		}
		#endregion

		#region Automatic reports

		/// <summary>
		///  Save automatic report
		/// </summary>
		/// <param name="request">Client request</param>
		/// <returns>Service response with AutomaticReports filled in if error does not occur</returns>
		[HttpPost]
		[Route("/reports/automaticreport/save")]
		public ReportServiceResponse SaveAutomaticReport(AutoReportServiceRequest request)
		{
			ReportServiceResponse response = new ReportServiceResponse();
			// One write lock covers reading the stored definition, serializing the new one and
			// saving it.
			using (LockManager.Locker.WriteLock())
			{
				// Only admin sessions may save automatic reports; others get -1 before any rights
				// check.
				if (CurrentSessionType != SessionTypes.Admin)
				{
					response.Status = -1;
					response.Message = "Invalid session.";
					return response;
				}

				List<AdminRight> adminRights = new List<AdminRight>();
                adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Save, AdminRight.MenuActions.CustomReports.ToString()));
                if (!checkAdminAnyRights(adminRights))
                {
                    this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Save, AdminRight.MenuActions.CustomReports.ToString());
					return response;
				}

				// Error reports store two XML strings, the filter definition and the request
				// values; each part comes from the request when given, or else is copied from the
				// stored report with the same Id.
				if (request.AutoReportDefinition.ReportType == ReportTypes.TAError)
				{
					// The stored report is read once and used for both fallbacks; for a new report
					// it is null, so both parts must come from the request.
					var orig = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);
					if (request.ErrorReportDefinition == null)
					{
						// A missing definition with nothing stored to fall back on returns -4
						// before the values are checked.
						if (orig == null || orig.ReportDefinition == null)
						{
							response.Status = -4;
							response.Message = "Missing report defintion";
							return response;
						}
						request.AutoReportDefinition.ReportDefinition = orig.ReportDefinition;
					}
					else
					{
						//Serialize report criteria - report controller will need them to generate reports
						XmlSerializer mySerializer = new XmlSerializer(typeof(ReportErrorFilters), "");
						using (var writer = new System.IO.StringWriter())
						{
							mySerializer.Serialize(writer, request.ErrorReportDefinition);
							request.AutoReportDefinition.ReportDefinition = writer.ToString();
						}

					}
					if (request.ReportValues == null)
					{
						// Missing values with nothing stored to fall back on return -8, and
						// nothing is saved.
						if (orig == null || orig.ReportValues == null)
						{
							response.Status = -8;
							response.Message = "Missing report values";
							return response;
						}

						request.AutoReportDefinition.ReportValues = orig.ReportValues;
					}
					else
					{
						//Serialize report criteria - report controller will need them to generate reports
						XmlSerializer mySerializer = new XmlSerializer(typeof(ReportServiceRequest), "");
						using (var writer = new System.IO.StringWriter())
						{
							mySerializer.Serialize(writer, request.ReportValues);
							request.AutoReportDefinition.ReportValues = writer.ToString();
						}
					}

					// The saved definition, with its XML strings filled in, is returned as a
					// single-element list.
					AutomaticReportRepository.Save(request.AutoReportDefinition);
					response.AutomaticReports = new List<AutomaticReport>();
					response.AutomaticReports.Add(request.AutoReportDefinition);
				}
				else if (request.AutoReportDefinition.ReportType == ReportTypes.Leaves)
				{
					// For leave reports the event filter is always serialized from the request;
					// there is no fallback to the stored definition.
					XmlSerializer mySerializer = new XmlSerializer(typeof(ReportEventFilters), "");
					var orig = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);
					// When a stored definition exists, its LastEventId is read back from its XML
					// and written into the request's filter, so saving keeps the stored value
					// instead of the client's.
					if (orig != null && orig.ReportDefinition != null)
					{
						ReportEventFilters origDefinition = new ReportEventFilters();
						XmlReader rdr = XmlReader.Create(new StringReader(orig.ReportDefinition));
						origDefinition = (ReportEventFilters)mySerializer.Deserialize(rdr);

						request.EventReportDefinition.LastEventId = origDefinition.LastEventId;
					}
					//Serialize report criteria - report controller will need them to generate reports
					using (var writer = new System.IO.StringWriter())
					{
						mySerializer.Serialize(writer, request.EventReportDefinition);
						request.AutoReportDefinition.ReportDefinition = writer.ToString();
					}

					AutomaticReportRepository.Save(request.AutoReportDefinition);
					response.AutomaticReports = new List<AutomaticReport>();
					response.AutomaticReports.Add(request.AutoReportDefinition);
				}
				else if (request.AutoReportDefinition.ReportType == ReportTypes.TALunch)
				{
					// Lunch reports follow the error report rule for the definition only; they
					// carry no separate report values.
					if (request.LunchReportDefinition == null)
					{
						var orig = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);
						if (orig == null || orig.ReportDefinition == null)
						{
							response.Status = -4;
							response.Message = "Missing report defintion";
							return response;
						}
						request.AutoReportDefinition.ReportDefinition = orig.ReportDefinition;
					}
					else
					{
						//Serialize report criteria - report controller will need them to generate reports
						XmlSerializer lunchSerializer = new XmlSerializer(typeof(ReportLunchFilters), "");
						using (var writer = new System.IO.StringWriter())
						{
							lunchSerializer.Serialize(writer, request.LunchReportDefinition);
							request.AutoReportDefinition.ReportDefinition = writer.ToString();
						}
					}
					AutomaticReportRepository.Save(request.AutoReportDefinition);
					response.AutomaticReports = new List<AutomaticReport>();
					response.AutomaticReports.Add(request.AutoReportDefinition);
				}

				// The trace is written for every report type, including types none of the branches
				// handle, for which nothing is saved and AutomaticReports stays unset.
				SaveTraceMessage(ServiceIds.AutoReportSave, TraceAction.Modified, typeof(AutomaticReport), request.AutoReportDefinition.Id, "Saved automatic report with id: " + request.AutoReportDefinition.Id);

			}
			return response;
		}

		/// <summary>
		/// Get automatic report(s)
		/// </summary>
		/// <param name="request">Client request with automatic report id</param>
		/// <returns>Service response with the automatic report</returns>
		[HttpPost]
		[Route("/reports/automaticreport/get")]
		public ReportServiceResponse GetAutomaticReport(AutoReportServiceRequest request)
		{
			using (LockManager.Locker.UpgradableReadLock())
			{
				ReportServiceResponse response = new ReportServiceResponse();
				if (CurrentSessionType != SessionTypes.Admin)
				{
					response.Status = -1;
					response.Message = "Invalid session.";
					return response;
				}

				List<AdminRight> adminRights = new List<AdminRight>();
                adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString()));
                if (!checkAdminAnyRights(adminRights))
                {
                    this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString());
					return response;
				}

				// Fetched by Id and returned as a single-element list.
				AutomaticReport report = AutomaticReportRepository.Get(request.AutoReportDefinition.Id);
				response.AutomaticReports = new List<AutomaticReport>();
				response.AutomaticReports.Add(report);
				SaveTraceMessage(ServiceIds.AutoReportGet, TraceAction.View, typeof(AutomaticReport), report.Id, "Got automatic report with id: " + report.Id);

				return response;
			}
		}

		/// <summary>
		/// Delete automatic report
		/// </summary>
		/// <param name="request">Automatic report definition</param>
		/// <returns>Service response</returns>
		[HttpPost]
		[Route("/reports/automaticreport/delete")]
		public ReportServiceResponse DeleteAutomaticReport(AutoReportServiceRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				ReportServiceResponse response = new ReportServiceResponse();

				if (CurrentSessionType != SessionTypes.Admin)
				{
					response.Status = -1;
					response.Message = "Invalid session.";
					return response;
				}

				List<AdminRight> adminRights = new List<AdminRight>();
                adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CustomReports.ToString()));
                if (!checkAdminAnyRights(adminRights))
                {
                    this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.CustomReports.ToString());
					return response;
				}

				// The report is looked up through FentevoObjectCollection rather than the
				// repository; an unknown id is only logged, and the response still carries the
				// default status.
				AutomaticReport report = FentevoObjectCollection<AutomaticReport>.GetIfSet(request.AutoReportDefinition.Id);
				if (report != null)
				{
					AutomaticReportRepository.Delete(report);
					SaveTraceMessage(ServiceIds.AutoReportDelete, TraceAction.Delete, typeof(AutomaticReport), report.Id, "Deleted automatic report with id: " + report.Id);
				}
				else
				{
					this.log.LogMessage(LogMessageDefinition.ActionFailed, "Deleting nonexistent AutomaticReport Id=" + request.AutoReportDefinition.Id, null, "DeleteAutomaticReport");
				}
				return response;
			}
		}
		/// <summary>
		/// Get automatic report(s)
		/// </summary>
		/// <returns>Service response with all automatic reports</returns>
		[HttpPost]
		[Route("/reports/automaticreport/getall")]
		public ReportServiceResponse GetAllAutomaticReports()
		{
			using (LockManager.Locker.UpgradableReadLock())
			{
				ReportServiceResponse response = new ReportServiceResponse();

				if (CurrentSessionType != SessionTypes.Admin)
				{
					response.Status = -1;
					response.Message = "Invalid session.";
					return response;
				}

				List<AdminRight> adminRights = new List<AdminRight>();
                adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString()));
                if (!checkAdminAnyRights(adminRights))
                {
                    this.InsufficientReportRights(ref response, AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.CustomReports.ToString());
					return response;
				}

				// Returns every stored automatic report after the same admin-session and
				// View-right checks as the single get.
				response.AutomaticReports = AutomaticReportRepository.GetAll();
				SaveTraceMessage(ServiceIds.AutoReportGetAll, TraceAction.View, typeof(AutomaticReport), 0, "Got all automatic reports");
				return response;
			}
		}

		#endregion

		#region Report generation for clients

		/// <summary>
		/// Get error report data
		/// </summary>
		/// <param name="request">Request with parameters</param>
		/// <returns>Service response with error report lines</returns>
		[HttpPost]
		[Route("/reports/getreportdata")]
		public ReportServiceResponse GetReportData(ReportServiceRequest request)
		{
			ReportServiceResponse response = new ReportServiceResponse();
			// The same permission filtering as GenerateReport runs first, so the users loaded
			// below are limited to those the session may see.
			if (!CheckPermitedUsers(request, out int respStatId, out string respStatMsg))
			{
				response.Status = respStatId;
				response.Message = respStatMsg;
				return response;
			}
			List<User> users = UsersRepository.GetUsers(request.UserIds);

			ErrorReportADV errorRep = new ErrorReportADV(ReportCreator);
			// The first call takes the range, users and error filters on this instance; the
			// response then takes its lines from the parameterless overload called on the same
			// instance.
			errorRep.GetErrorReportLines(
				request.FromTime,
				request.ToTime,
				users,
				request.ErrorFilters);

			response.ErrorReportValues = errorRep.GetErrorReportLines();
			return response;
		}
		/// <summary>
		/// Get stream of report data
		/// </summary>
		/// <param name="request">Request with parameters</param>
		/// <returns>Report data stream or fault stream</returns>
		[HttpPost]
		[Route("/reports/getreportstream")]
		public Stream GetReportStream(ReportServiceRequest request)
		{
			// The read lock covers only the rights checks; it is released before the report type
			// is validated and the stream is built under a separate lock.
			using (LockManager.Locker.ReadLock())
			{
				string error = "";

				// Check user rights to see report data
				if (sessionData.SessionType == SessionTypes.Admin)
				{
					List<AdminRight> adminRights = new List<AdminRight>();
                    adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Reports, AdminRight.ActionsEnum.View, AdminRight.MenuActions.TAReports.ToString()));
                    if (!checkAdminAnyRights(adminRights))
                    {
                        return CreateStreamFault(-5, "User does not have required right " + AdminRight.ActionsEnum.View + " on object " + AdminRight.MenuActions.TAReports);
					}
				}
				else if (sessionData.SessionType == SessionTypes.User)
				{
					//access data of users only if it has the rights for it
					User sessUser = sessionData.User;
					// A user who may not view their own TA data still passes if userACL grants
					// Save on TA for their own department; otherwise a -5 fault stream is
					// returned.
					if (!sessionData.User.ViewOwnTimeAndAttendance)
					{
						if (
							// check if a superior
							!userACL.HasRight(AdminRight.ObjectTypeEnum.TA, AdminRight.ActionsEnum.Save, sessUser.DepartmentId.ToString())
						)
						{
							error = "User does not have right to read to access time attendance data data";
							return CreateStreamFault(-5, error);

						}
					}
				}

				//check user rights for custom and TA reports (because they can be generated for other users) 
				//or if user is reading only their own user data - then right is automatically true
				List<int> usersWithoutRights = new List<int>();
				int resultId;
				string resultMsg;
				// Besides the check, this call narrows request.UserIds and request.PlaceIds, and
				// those narrowed lists are what the report below receives.
				if (!CheckPermitedUsers(request, out resultId, out resultMsg))
				{
					return CreateStreamFault(-5, resultMsg);
				}
			}

			// A number outside ReportTypes is refused with a -2 fault; a defined type without a
			// stream case falls through to the empty stream.
			if (!Enum.IsDefined(typeof(ReportTypes), request.ReportType))
				return CreateStreamFault(-2, "Report with type [" + request.ReportType + "] not allowed");

			using (LockManager.Locker.UpgradableReadLock())
			{
				switch (request.ReportType)
				{
					case (int)ReportTypes.ShiftTimetable:

						ShiftTimetableReport userShiftsGenerator = new ShiftTimetableReport(ReportCreator);
						System.IO.Stream stream = userShiftsGenerator.GenerateReportStream(
							request.FromTime,
							request.ToTime,
							request.UserIds,
							request.ShowTimetables,
							request.ShowAbsence,
							request.ShowSickness,
							request.ShowWorkObligation,
							request.ShowNotes);
						// The report stream is rewound so the caller reads it from the start.
						stream.Position = 0;
						return stream;
				}
			}

			// return empty stream in all other conditions
			return new MemoryStream();
		}

		/// <summary>
		/// Builds an in-memory fault body from status and message concatenated into tags without
		/// escaping; CreateStreamFault(-5, "x") yields "&lt;Fault&gt;
		/// &lt;Status&gt;-5&lt;/Status&gt;  &lt;Message&gt;x&lt;/Message&gt;&lt;/Fault&gt;" as one
		/// line, since Write adds no line breaks.
		/// </summary>
		private Stream CreateStreamFault(int status, string message)
		{
			MemoryStream stream = new MemoryStream();
			StreamWriter writer = new System.IO.StreamWriter(stream);

			writer.Write("<Fault>");
			writer.Write("  <Status>" + status + "</Status>");
			writer.Write("  <Message>" + message + "</Message>");
			writer.Write("</Fault>");
			// The writer is flushed but not disposed, because disposing a StreamWriter would also
			// close the memory stream returned to the caller.
			writer.Flush();
			stream.Position = 0;
			return stream;
		}


		/// <summary>
		/// Check if session has rights selected users that are in request
		/// </summary>
		/// <param name="request">Report request</param>
		/// <param name="resultId">result id / status</param>
		/// <param name="resultMsg">result message</param>
		/// <returns>true if user has rights to see all user data in request</returns>
		private bool CheckPermitedUsers(ReportServiceRequest request, out int resultId, out string resultMsg)
		{
			// Works under a read lock and changes the request object in place, so callers must
			// read the request's user and place lists only after this returns true.
			using (LockManager.Locker.ReadLock())
			{
				List<int> allowedUsers = sessionData.GetAllowedUserIds();

				if (sessionData.SessionType == SessionTypes.Admin)
				{
					// Admin sessions get their requested places narrowed to those they may View; a
					// null list is passed on through ToListOrDefault.
					request.PlaceIds = ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View, request.PlaceIds?.ToListOrDefault());
				}
				else
				{
					// Non-admin sessions are pinned to their own user id, and apart from place
					// reservation reports their place list is emptied.
					request.UserId = sessionData.User.Id;
					if (request.ReportType == (int)Fentevo.Domain.ReportTypes.PlaceReservation)
					{
						// user reports can only be created on user's reservation locations
						var resLocations = PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id);
						// Reservation places are intersected with the user's reservation
						// locations: locations {3,7} and request {7,9} give {7}, a null request
						// gives {3,7}, and no locations give an empty list.
						if (resLocations != null && resLocations.Count > 0)
						{
							List<int> locPLaceIds = resLocations.Select(pl => pl.Id).ToList();

							var extractedPlaceIds = new List<int>();
							foreach (int placeid in request.PlaceIds ?? locPLaceIds)
							{
								if (locPLaceIds.Contains(placeid))
								{
									extractedPlaceIds.Add(placeid);
								}
							}
							request.PlaceIds = extractedPlaceIds;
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

				// The administrator report is refused with -5 for any session that is not an admin
				// session, before user ids are looked at.
				if (request.ReportType == (int)Fentevo.Domain.ReportTypes.AdministratorReport && sessionData.SessionType != SessionTypes.Admin)
				{
					resultId = -5;
					resultMsg = "Insuficient rights to access administrator data";
					log.LogMessage(LogMessageDefinition.NoRights, resultMsg, "", "CheckPermitedUsers");
					return false;
				}

				// An empty or missing user list is filled in: all administrator ids for the
				// administrator report, the distinct allowed users for most types, and left
				// untouched for PresentUsers.
				if (request.UserIds == null || request.UserIds.Count == 0)
				{
					if (request.ReportType == (int)Fentevo.Domain.ReportTypes.AdministratorReport)
					{
						// Adminisitrators can contain users that are marked as inactive or are not in the PC, therefore we report on all administrators in the database
						List<Administrator> admins = FentevoObjectCollection<Administrator>.GetAll();
						request.UserIds = new List<int>();
						foreach (var a in admins)
							request.UserIds.Add(a.Id);
					}
					else if (request.ReportType != (int)Fentevo.Domain.ReportTypes.PresentUsers)
					{
						request.UserIds = allowedUsers.Distinct().ToList();
					}

					// Event and priority event reports also get id 0 when the list was filled
					// here; an explicit list does not get it.
					if (request.ReportType == (int)Fentevo.Domain.ReportTypes.EventReport || request.ReportType == (int)Fentevo.Domain.ReportTypes.PriorityEventReport)
					{
						request.UserIds.Add(0); // add anonymous user in report
					}
				}
				else
				{
					// check if user is present in queue
					if (request.ReportType != (int)Fentevo.Domain.ReportTypes.AdministratorReport)
					{
						// One id outside the allowed list rejects the whole request with -5 naming
						// the first such id; there is no partial filtering of an explicit list.
						foreach (int id in request.UserIds)
						{
							if (!allowedUsers.Contains(id))
							{
								resultId = -5;
								resultMsg = "Insuficient rights to access data of user id: " + id;
								log.LogMessage(LogMessageDefinition.NoRights, resultMsg, "", "CheckPermitedUsers");
								return false;
							}
						}

						// After the loop every id is known to be allowed, so this rebuilds the
						// list with the same ids, duplicates included; explicit administrator
						// report ids skip the check.
						request.UserIds = request.UserIds.Where(uid => allowedUsers.Contains(uid)).ToList();
					}
				}

			}
			// The out values are set to 0 and an empty message only on the success path; every
			// failure return sets its own.
			resultId = 0;
			resultMsg = "";

			return true;
		}

		/// <summary>
		/// The SQL response overload reports missing rights as status -2 and marks the message as
		/// already translated, e.g. "User does not have required right Save on object Reports
		/// [CustomReports]".
		/// </summary>
		private void InsufficientReportRights(ref SQLReportResponse response, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			response.Status = -2;
			string message = "User does not have required right " + action + " on object " + type + " [" + id + "]";
			response.Message = message;
			response.Translated = true;
		}

		/// <summary>
		/// Same message as the SQL overload, but report service responses use status -5.
		/// </summary>
		private void InsufficientReportRights(ref ReportServiceResponse response, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			response.Status = -5;
			string message = "User does not have required right " + action + " on object " + type + " [" + id + "]";
			response.Message = message;
			response.Translated = true;
		}

		[HttpPost]
		[Route("/reports/mailer")]
		public ReportServiceResponse MailIndividualReports(ReportServiceRequest request)
		{
			// One task per requested user; each works on a clone whose UserIds holds only that
			// user, so GenerateReport repeats the permission check and builds a report for that
			// user alone.
			var tasks = new List<Task>();
			// The tasks write their results concurrently, keyed by user id, into this dictionary.
			var userReportResult = new ConcurrentDictionary<int, ReportServiceResponse>();
			foreach (int userId in request.UserIds)
			{
				var requestClone = request.Clone();
				requestClone.UserIds = new List<int> { userId };
				tasks.Add(Task.Run(async () =>
				{
					var user = UsersRepository.GetUser(userId);
					var userResultMessage = user.LastAndFirstName;
					ReportServiceResponse userResult;

					// A user with no e-mail address gets status -6 and no report is generated for
					// them.
					if (string.IsNullOrWhiteSpace(user.Email))
					{
						userResultMessage += " " + TranslationManager.Translate("ta_does_not_have_email", sessionData.Language);
						userResult = new ReportServiceResponse() { Status = -6 };
					}
					else
					{
						// The clone goes through the full GenerateReport path, and a non-zero
						// status from it keeps that report's own message parts.
						userResult = await GenerateReport(requestClone);
						if (userResult.Status == 0)
						{
							userResultMessage += " report generated successfully.";
							//Send mail message
							string period;
							// A range that IsMonth accepts is named with the "Y" year-month
							// pattern; any other range is written as two short dates joined by " -
							// ".
							if (DateTimeUtils.IsMonth(requestClone.FromTime, requestClone.ToTime))
								period = requestClone.FromTime.ToString("Y");
							else
								period = $"{requestClone.FromTime:d} - {requestClone.ToTime:d}";
							// Attachment name follows "<last and first name> - TA -
							// <period>.<output format>".
							string attachmentName = $"{user.LastAndFirstName} - TA - {period}.{requestClone.OutputFormat}";
							// The generated file is read back from disk by combining the reports
							// directory with the Filename that GenerateReport returned.
							byte[] fileContent = System.IO.File.ReadAllBytes(JDirectory.GetFullPath(ReportCreator, CodeksConfigManager.GeneratedReportsDirectory, userResult.Filename));
							var attachment = new MailResource(attachmentName, null, null, fileContent);

							// The subject is translated in the recipient's language and followed
							// by the period; the body is empty and the file is the only
							// attachment.
							MailManager.Send(
								null,
								new[] { user.Email },
								TranslationManager.Translate("takit_users_period_report", user.Language) + " " + period,
								"",
								true, new List<MailResource> { attachment });
							userResultMessage += " Mail sent.";
						}
					}
					// Every user's result, success or not, gets a line starting with their name.
					userResult.AddMessagePart(
						new MessageToTranslate(userResultMessage + Environment.NewLine, true));
					userReportResult[userId] = userResult;
				}));
			}

			// Blocks until every per-user task finishes; an exception in any task makes WaitAll
			// throw an AggregateException.
			Task.WaitAll(tasks.ToArray());

			// Only results with a non-zero status contribute their lines; dictionary enumeration
			// order applies, not request order, and with three users of whom one has no e-mail,
			// only that user's line is returned.
			var response = new ReportServiceResponse
			{
				WithoutTrailingSpace = true,
				ClientMessage = userReportResult.Values.SelectMany(r => r.Status == 0 ? new List<MessageToTranslate>() : r.ClientMessage).ToList()
			};
			// With no failed users, the combined response carries a single translatable success
			// key instead.
			if (response.ClientMessage.Count == 0)
			{
				response.AddMessagePart(new MessageToTranslate("ta_reports_generated_and_sent", false));
			}
			return response;
		}

		#endregion
	}
}
