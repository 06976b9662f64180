/*
 * Exports the worktime records of a list of users over a date range into one worksheet, one row
 * per worktime. GenerateReport writes a single column header row through AddUserHeaderToReport,
 * which also sets headerRows to 1. It then calls AddUserDataToReport for each time-attendance user
 * while holding that user's write lock. The row cursor currentWsRow and the block height
 * userDataRows are shared. AddUserDataToReport raises userDataRows to the number of rows it wrote,
 * and GenerateReport moves the cursor by headerRows plus userDataRows, so user blocks never
 * overlap. The header and data methods must keep the same column order, including the optional
 * personal ID and event time columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;

using GemBox.Spreadsheet;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Time attendance worktime report
    /// </summary>
    public partial class TAWorktimeReport : ReportBase
    {
        #region private variables

        /// <summary>
        /// Source name passed with every Log call of this report.
        /// </summary>
        private const string reportName = "TAWorktimeExport";
        private const int defaultColWidth = 20;

        private DateTime reportPeriodStart;
        private DateTime reportPeriodEnd;
        private bool addPageBreakAfterUser;
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        /// <summary>
        /// Controls the leading personal ID column in both the header row and the data rows.
        /// </summary>
        private bool showPersonalId;

        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Top row of the current user's block. It grows by headerRows plus userDataRows for each
        /// time-attendance user.
        /// </summary>
        int currentWsRow = 0;
        int currentWsColumn = 0;
        /// <summary>
        /// Starts at 4, but AddUserHeaderToReport sets it to 1 before any user data is written.
        /// From then on each block's data begins one row below currentWsRow.
        /// </summary>
        int headerRows = 4;  // how many rows are used for header config
        int userDataCols = 9; // max cols used for user config
        /// <summary>
        /// Rows reserved per user block. GenerateReport resets it from the month span, and
        /// AddUserDataToReport only ever raises it.
        /// </summary>
        int userDataRows = 14; // max rows used for data

        // visuals

        private bool ShowSubIntervals = false;
        /// <summary>
        /// Adds the actual in and out event time columns to the header row and the data rows.
        /// </summary>
        private bool ShowEventTimes = false;
        private bool ShowDailySums = false;

        #endregion
        public TAWorktimeReport(ReportCreatorInfo creatorInfo)
            : base(creatorInfo)
        {
            // The setting defaults to true, so the personal ID column stays hidden unless
            // NoPersonalIdOnReport is set to false.
            showPersonalId = !SettingsRepository.GetValue("NoPersonalIdOnReport", true);
        }

        #region public void GenerateReport

        /// <summary>
        /// Public method for generation of report
        /// </summary>
        /// <param name="users"></param>
        /// <param name="start">The starting date for this report</param>
        /// <param name="stop">The end date for this this report</param>
        /// <param name="outputFormat">Format of the output file</param>
        /// <param name="showSubIntervals">A flag indicating, if subintervals should be shown (if taSettingsData.SumInterval = 0)</param>
        /// <param name="showEventtimes">A flag indicating, if subintervals should be shown</param>
        /// <param name="showDailySums">A flag indicating, if daily sums should be shown</param>
        /// <returns>File name</returns>
        public string GenerateReport(List<User> users, DateTime start, DateTime stop, FileFormat OutputFormat, bool showSubIntervals, bool showEventtimes, bool showDailySums)
        {
            base.Log(Message.ActionFromService, reportName, "Generate start");
            //setup
            exportFormat = OutputFormat;
            // Display flags are stored in fields, where the header and data writers read them.
            ShowSubIntervals = showSubIntervals;
            ShowEventTimes = showEventtimes;
            ShowDailySums = showDailySums;
            string reportFilename = string.Empty;

            reportPeriodStart = start;
            reportPeriodEnd = stop;
            // Months spanned plus 3. Example: a start in January and a stop in March of the same
            // year gives 0*12 + 3 - 1 + 3 = 5 rows.
            userDataRows = ((stop.Year - start.Year) * 12) + stop.Month - start.Month + 3;


            pageOrientation = PageOrientation.Portrait;
            addPageBreakAfterUser = true;


            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                // Gridlines are printed for this report.
                workSheet.PrintOptions.PrintGridlines = true;

                //set DocumentProperties
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] =
                    TranslationManager.Translate("ta_period_report", "Full report", reportLang);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] =
                    CodeksConfigManager.CompanyName;

                //adding users and data
                if (pageOrientation == PageOrientation.Portrait)
                    workSheet.PrintOptions.Portrait = false;

                // Resolves to this class's own CreateHeader below, which puts the report title in
                // the page header.
                CreateHeader();
                CreateFooter();

                // The header row is written once at row 0, and currentWsRow is not advanced here.
                // The first user block therefore starts at rowOffset 0, and its data begins
                // headerRows rows lower.
                AddUserHeaderToReport(currentWsRow, 0);
                foreach (User user in users)
                {
                    // Users without time attendance get no block and do not move the cursor.
                    if (user.IsTimeAttendance)
                    {
                        //lock user while using it
                        using (user.Locker.ObjectWriteLock())
                        {
                            AddUserDataToReport(user, currentWsRow, currentWsColumn);
                        }

                        // Example: with headerRows 1 and userDataRows 5, the cursor moves from 0
                        // to 6 and the next user's first data row is 7. A user with fewer than
                        // five worktimes leaves blank rows before the next block.
                        currentWsRow += headerRows + userDataRows; // + offset
                    }
                }

                // Non-PDF output auto-fits every used column; PDF output skips this step.
                if (exportFormat != FileFormat.PDF)
                {
                    //automatick widths for everything
                    for (int i = 0; i < workSheet.Columns.Count; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                    }
                }

                // The name is the prefix, the year, the month without zero padding, the current
                // UTC milliseconds and the format's enum name as extension.
                reportFilename = @"TAWorktimeExport_" + DateTime.Now.Year +
                    "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                try
                {
                    // A failed save is logged and returns null instead of a file name.
                    Save(reportFilename, OutputFormat);
                    base.Log(Message.ActionFromService, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    base.Log(Message.ErrorFromService, reportName, "Error saving report: " + ex.Message, ex);
                    // A save failure is logged on its own and returns null.
                    return null;

                }


            }
            catch (Exception ex)
            {
                // Any other failure is logged with the exception and returns null.
                base.Log(Message.ErrorFromService, reportName, ex.Message, ex);
                return null;
            }


            return reportFilename;
        }
        #endregion

        #region private void CreateHeader

        private void CreateHeader()
        {
            var headers = workSheet.HeadersFooters;

            // The title goes in the center of the first page header, and the default pages are
            // given that same header, so every page shows it.
            headers.FirstPage.Header.CenterSection.Content = TranslationManager.Translate("ta_period_report", "Full report", reportLang);
            headers.DefaultPage.Header = headers.FirstPage.Header;
        }

        #endregion

        #region private void AddUserDataToReport

        /// <summary>
        /// Writes one row per worktime of the user in the report period, in the columns of
        /// AddUserHeaderToReport, below the header row, and raises userDataRows (the most rows a
        /// user's data takes) to the rows written, so the caller's next block starts below them.
        /// </summary>
        private void AddUserDataToReport(User user, int rowOffset, int colOffset)
        {
            // The first data row is headerRows below the block's top row.
            int row = rowOffset + headerRows;
            // Parameterised query for the user's worktimes whose startDay is on or after the
            // period start and before the day after the period end, so the end date is included.
            // Results are ordered by day, then by start time.
            var worktimes = WorktimeMap.SelectAllWhere(
                $"WHERE UserId = {DBManager.DbParamChar}userId AND startDay >= {DBManager.DbParamChar}fromDate AND startDay < {DBManager.DbParamChar}toDate",
                new List<DbMapParameter>
                {
                    DBManager.MakeDbMapParameter("userId", DbType.Int32, user.Id),
                    DBManager.MakeDbMapParameter("fromDate", DBManager.DbDateType, reportPeriodStart.Date),
                    DBManager.MakeDbMapParameter("toDate", DBManager.DbDateType, reportPeriodEnd.Date.AddDays(1))
                }).OrderBy(w => w.startDay).ThenBy(w => w.StartTime);
            foreach (Worktime worktime in worktimes)
            {
                int col = colOffset;
                // The statistic and the places may be missing; the ?. accesses below then write
                // null into those cells.
                Statistic statistic = StatisticsRepository.GetById(worktime.StatId);
                Place inPlace = FentevoObjectCollection<Place>.GetIfSet(worktime.EventInPlaceId);
                Place outPlace = FentevoObjectCollection<Place>.GetIfSet(worktime.EventOutPlaceId);
                // The column order here must follow AddUserHeaderToReport exactly, including the
                // personal ID and event time conditions.
                if (showPersonalId)
                {
                    WriteData(user.PersonalId, row, col++);
                }
                WriteData(user.ExportId, row, col++);
                WriteData(user.ExternalId, row, col++);
                WriteData(user.LastAndFirstName, row, col++);
                // 1-based day index within the period. A worktime on the period's start date gives
                // 1, and one two days later gives 3.
                WriteData((worktime.startDay - reportPeriodStart.Date).Days + 1, row, col++);
                WriteData(worktime.startDay.ToShortDateString(), row, col++);
                WriteData(DateTimeUtils.GetDayOfWeekTranslated(worktime.startDay, reportLang), row, col++);
                // In and out times are written only when the worktime has them; otherwise the cell
                // gets an empty string.
                WriteData(worktime.HasInTime ? worktime.InTime.ToShortTimeString() : "", row, col++);
                WriteData(worktime.InTimeText, row, col++);
                WriteData(inPlace?.Name, row, col++);
                WriteData(inPlace?.Id, row, col++);
                WriteData(worktime.HasOutTime ? worktime.OutTime.ToShortTimeString() : "", row, col++);
                WriteData(worktime.OutTimeText, row, col++);
                WriteData(outPlace?.Name, row, col++);
                WriteData(outPlace?.Id, row, col++);
                // Minute-based values are formatted through DateTimeUtils.FormatTime before
                // writing.
                WriteData(DateTimeUtils.FormatTime(worktime.sumtime), row, col++);
                WriteData(statistic?.Name, row, col++);
                WriteData(statistic?.Id, row, col++);
                WriteData(worktime.DriveCount, row, col++);
                WriteData(worktime.LunchCount, row, col++);
                WriteData(worktime.Lunch2Count, row, col++);
                WriteData(DateTimeUtils.FormatTime(worktime.Lunch2Minutes), row, col++);
                WriteData(DateTimeUtils.FormatTime(worktime.WorkObligation), row, col++);
                if (ShowEventTimes)
                {
                    // An event time of DateTime.MinValue gives an empty cell.
                    WriteData(worktime.EventInTime > DateTime.MinValue ? worktime.EventInTime.ToShortTimeString() : "", row, col++);
                    WriteData(worktime.EventOutTime > DateTime.MinValue ? worktime.EventOutTime.ToShortTimeString() : "", row, col++);
                }
                WriteData(user.DepartmentName, row, col++);
                row++;
            }
            // Rows written equals row - rowOffset - headerRows. userDataRows keeps the larger of
            // that and its current value, so a user with more worktimes than reserved pushes the
            // next block down instead of being overwritten.
            userDataRows = Math.Max(userDataRows, row - rowOffset - headerRows);
        }

        #endregion

        #region private void AddUserHeaderToReport

        /// <summary>
        /// Private method for adding statistic and user header to the worksheet.
        /// </summary>
        /// <param name="rowOffset">Row index offset</param>
        /// <param name="colOffset">Col index offset</param>

        private void AddUserHeaderToReport(int rowOffset, int colOffset)
        {
            // The header row is written at rowOffset, starting at colOffset.
            int row = rowOffset;
            int col = colOffset;
            //write data
            if (showPersonalId)
            {
                // The personal ID header appears only when showPersonalId is set, matching the
                // data rows.
                WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), row, col++);
            }
            WriteData(TranslationManager.Translate("takit_exportid", "Export ID", reportLang), row, col++);
            WriteData(TranslationManager.Translate("takit_externalid", "External ID", reportLang), row, col++);

            WriteData(TranslationManager.Translate("ta_employee", "Employee", reportLang), row, col++);
            WriteData(TranslationManager.Translate("takit_day", "Day", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_date", "Date", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_day_of_week", "Day of week", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_start", "Start", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_start_description", "Start description", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_start_location_description", "Start location description", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_start_location_ID", "Start location ID", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_end", "End", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_end_description", "End description", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_end_location_description", "End location description", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_end_location_ID", "End location ID", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_total", "Total", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_statistic_name", "Statistic", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_statistic_code", "Statistic code", reportLang), row, col++);
            WriteData(TranslationManager.Translate("am_stat_drivecount", "Drive count", reportLang), row, col++);
            WriteData(TranslationManager.Translate("am_stat_lunchcount", "Lunch count", reportLang), row, col++);
            WriteData(TranslationManager.Translate("am_stat_lunch2count", "Lunch 2 count", reportLang), row, col++);
            WriteData(TranslationManager.Translate("am_stat_lunch2minutes", "Second lunch hours", reportLang), row, col++);
            WriteData(TranslationManager.Translate("jsc_Work_obligation", "Work obligation", reportLang), row, col++);


            // workdaytime in && workdaytime out
            if (ShowEventTimes)
            {
                WriteData(TranslationManager.Translate("am_stat_actual_in_time", "Actual start time", reportLang), row, col++);
                WriteData(TranslationManager.Translate("am_stat_actual_out_time", "Actual exit time", reportLang), row, col++);
            }

            // Department is always the last column, after the optional event time columns.
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), row, col++);


            row++;
            // Sets the block header offset to one row, for both AddUserDataToReport and
            // GenerateReport's cursor step.
            headerRows = 1;
        }


        #endregion
    }
}
