/*
 * Fills a spreadsheet template with one user's work plan and returns the saved file's name. It
 * loads the plan, its per-statistic rows and the template workbook, then rewrites command cells in
 * passes over the first worksheet. First it turns prefixed "=" cells into formulas. It then
 * expands each LIST_STATISTICS row into one row per statistic and fills stat-data cells from the
 * user's yearly leave data. Remaining brace keywords are filled from plan values, leave functions
 * or the SmartExportDataHandler. Finally single-cell SUM formulas are widened over the inserted
 * rows. One handler carries the user and period through every pass, and its Minutes, Days and Line
 * are set before each FillData call.
 */
using System;
using System.Collections.Generic;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DomainMapper;
using System.Data;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System.Text.RegularExpressions;
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain.TA;
using Fentevo.Domain;
using System.Globalization;
using System.Linq;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Per-day row holder; the constructor creates AdditionalStatistics empty so entries can be
    /// added by Statistic key without a null check.
    /// </summary>
    class UserDayTotalItem
    {
        public UserDayTotalItem()
        {
            AdditionalStatistics = new Dictionary<Statistic, int>();
        }

        public DateTime Date { get; set; }
        public string DayString { get; set; }
        public int TotalMinutes { get; set; }
        public int PlusMinus { get; set; }
        public int Overtime { get; set; }
        public int NormalLeave { get; set; }
        public int ExceptionalLeave { get; set; }
        public int MaternityLeave { get; set; }
        public int PaternityLeave { get; set; }
        public int SickLeave { get; set; }
        public int BusinessTrip { get; set; }
        public Dictionary<Statistic, int> AdditionalStatistics { get; set; }
        public int Sum { get; set; }
        public int Day { get; set; }
        public int WorkObligation { get; set; }
        public int PresenceArrival { get; set; }
        public int PresenceLeave { get; set; }
        public int PresenceSum { get; set; }
        public int UnpaidAbsenceStart { get; set; }
        public int UnpaidAbsenceEnd { get; set; }
        public int UnpaidAbsenceSum { get; set; }
        public int DaySum { get; set; }
        
        public bool IsWeekendOrHoliday { get; set; }  
    }


    /// <summary>
    /// Per-user totals holder; AdditionalStatistics starts as an empty dictionary for the same
    /// reason as in the per-day holder.
    /// </summary>
    class UserWorkHoursItem
    {
        public UserWorkHoursItem()
        {
            AdditionalStatistics = new Dictionary<Statistic, int>();
        }

        public int UserId { get; set; }
        public string FullName { get; set; }
        public int TotalMinutes { get; set; }
        public int PlusMinus { get; set; }
        public int Overtime { get; set; }
        public int AllLeave { get; set; }
        public int ExceptionalLeave { get; set; }
        public int PaternityLeave { get; set; }
        public int MaternityLeave { get; set; }
        public int SickLeave { get; set; }

        public Dictionary<Statistic, int> AdditionalStatistics { get; set; }

        public int BusinessTrip { get; set; }
        public int Sum { get; set; }

        public int PeriodStartSaldo { get; set; }
        public int PeriodEndSaldo { get; set; }
        
    }

    /// <summary>
    /// Per-date totals holder across users, with the same empty AdditionalStatistics
    /// initialisation.
    /// </summary>
    class DayWorkHoursItem
    {
        public DayWorkHoursItem()
        {
            AdditionalStatistics = new Dictionary<Statistic, int>();
        }

        public DateTime Date { get; set; }
        public string DayName { get; set; }
        public int TotalMinutes { get; set; }
        public int PlusMinus { get; set; }
        public int Overtime { get; set; }
        public int AllLeave { get; set; }
        public int ExceptionalLeave { get; set; }
        public int PaternityLeave { get; set; }
        public int MaternityLeave { get; set; }
        public int SickLeave { get; set; }

        public Dictionary<Statistic, int> AdditionalStatistics { get; set; }

        public int BusinessTrip { get; set; }
        public int Sum { get; set; }

        public bool IsWeekendOrHoliday { get; set; }
    }


    /// <summary>
    /// Builds the work plan workbook on top of ReportBase, which supplies spreadsheetDoc,
    /// workSheet, reportLang, Log and Save.
    /// </summary>
    public class WorkPlanPrintout : ReportBase
    {
        private const string reportName = "WorkPlanPrintout";

        IMessageLog log = MessageLogFactory.GetMessageLogger();
        private string reportHeaderTitle;

        public WorkPlanPrintout(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        { }

        /// <summary>
        /// Returns the generated file name, or null when the user is not found or any step throws;
        /// every failure inside the try block is logged and turned into null.
        /// </summary>
        public string GenerateReport(int userId, int workPlanId, DateTime start, DateTime stop)
        {
            Log(Message.ReportStartGenerating, reportName, "Generate start", null);
               
            string returnValue = string.Empty;

            // Looks up the header title in the report language, with "Users " as the fallback
            // text.
            reportHeaderTitle = TranslationManager.Translate("am_report_users_workplan", "Users ", reportLang);

            var fileFormat = FileFormat.XLSM;
            // get data
            try
            {
                var workPlan = WorkPlanRepository.GetWorkPlan(workPlanId);
                var workPlanData = WorkPlanRepository.GetUsersWorkPlanData(workPlanId);

                // fileFormat is passed by ref, so whatever format the repository leaves there,
                // starting from XLSM, is also used for the file name extension and for Save.
                spreadsheetDoc = WorkPlanRepository.GetExcelFileFromTemplete(workPlan.WorkPlanTemplateId, ref fileFormat);
                workSheet = spreadsheetDoc.Worksheets[0];
                
                var user = UsersRepository.GetUser(userId);
                if (user == null)
                    return null;

                UserAttendanceData uad;
                // The user's write lock is held for all worksheet edits; Calculate and Save run
                // after it is released.
                using (user.Locker.ObjectWriteLock())
                {
                    // Attendance data is read for the plan's start date only, and its UserYearData
                    // feeds the stat-data pass below.
                    uad = TAUtils.GetUserAttendanceData(user, workPlan.StartDate, workPlan.StartDate);

                    // One handler instance is shared by every pass, so its user and plan period
                    // must be set before the first FillData call.
                    var handler = new SmartExportDataHandler();
                    handler.userData = user;
                    handler.PeriodFrom = workPlan.StartDate;
                    handler.PeriodTo = workPlan.EndDate;
                    var usedCellRange = workSheet.GetUsedCellRange(true);
                    var statusCommand = CustomReportGenerator.cmdPrefix + "LIST_STATISTICS";
                    var cmdPrefix2 = CustomReportGenerator.cmdPrefix + "=";
                    // Maps an A1-style row number (zero-based index plus one) to the number of
                    // extra rows inserted below it; the SUM rewrite at the end reads it.
                    var addedRowsOnRowName = new Dictionary<string, int>();
                    // Each match is replaced by a formula built from the cell text minus its first
                    // two characters, so the search text disappears and the loop ends once none
                    // are left.
                    while(usedCellRange.FindText(cmdPrefix2, out int findRow, out int findCol))
                    {
                        var foundCell = workSheet.Cells[findRow, findCol];
                        var cellValue = foundCell.StringValue.Remove(0, 2);
                        foundCell.Formula = cellValue;

                        workSheet.Rows.InsertEmpty(findRow + 1);
                        workSheet.Rows.Remove(findRow + 1);
                    }
                    // Handles statistic-list rows; the used range is re-read after each expansion
                    // because inserted rows change its size.
                    while (usedCellRange.FindText(statusCommand, true, false, out int findRow, out int findCol))
                    {
                        var findRowRow = workSheet.Rows[findRow];
                        var cellValue = workSheet.Cells[findRow, findCol].Value.ToString();
                        int startIndex = cellValue.IndexOf(statusCommand);
                        // If the cell text does not contain the command as found, the range is
                        // refreshed and the search runs again.
                        if (startIndex < 0)
                        {
                            usedCellRange = workSheet.GetUsedCellRange(true);
                            continue;
                        }
                        int startIndex2 = cellValue.IndexOf("(", startIndex);
                        int endIndex2 = cellValue.IndexOf(")", startIndex2);
                        var extraParamsCell = cellValue.Substring(startIndex2 + 1, endIndex2 - startIndex2 - 1);
                        // key1 = value1, key2 = value2
                        var extraParams = extraParamsCell.Split(',').Select(value => value.Split('=')).ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
                        // A hidden list removes its whole template row and produces no statistic
                        // rows.
                        if (extraParams.ContainsKey("hidden") && extraParams["hidden"] == "true")
                        {
                            workSheet.Rows.Remove(findRow);
                            continue;
                        }
                        // reset cell value
                        workSheet.Cells[findRow, findCol].Value = cellValue.Remove(0, endIndex2 + 1);
                        var statistics = StatisticsRepository.GetAll();
                        // With a group name, only that group's statistics are kept; an unknown
                        // name (id 0 or below) leaves an empty list, which blanks the template
                        // cells below.
                        if (extraParams.ContainsKey("StatGroupIdentifier"))
                        {
                            int statGroupId = StatisticsRepository.GetStatisticsGroupIdByName(extraParams["StatGroupIdentifier"]);
                            if (statGroupId > 0)
                                statistics = statistics.FindAll(stat => stat.StatGroupId == statGroupId);
                            else
                                statistics = new List<Statistic>();
                        }
                        // PrintPosition sets the order of the generated rows.
                        statistics = statistics.OrderBy(s => s.PrintPosition).ToList();
                        //FindCell
                        int findStatDescriptionRow = 0;
                        int findStatDescriptionCol = 0;
                        string templateStatDescription = "";

                        int findStatUserInsertHours = 0;
                        int findStatUserInsertHoursCol = 0;
                        string templateStatUserInsertHours = "";

                        bool hasDescription = false;
                        bool hasHours = false;

                        int i = 0;

                        // Looks for a description placeholder in the same row and keeps just its
                        // braced part, from the first "{" to the next "}", as the template line
                        // for each statistic.
                        if (findRowRow.Cells.FindText(CustomReportGenerator.cmdPrefix + "{STAT_DESCRIPTION", true, false, out findStatDescriptionRow, out findStatDescriptionCol))
                        {
                            templateStatDescription = workSheet.Cells[findStatDescriptionRow, findStatDescriptionCol].Value.ToString();
                            startIndex2 = templateStatDescription.IndexOf("{", 0);
                            endIndex2 = templateStatDescription.IndexOf("}", startIndex2);
                            templateStatDescription = templateStatDescription.Substring(startIndex2, endIndex2 - startIndex2 + 1);
                            hasDescription = true;
                        }
                        
                        // Same extraction for the hours placeholder; only its presence and column
                        // matter, because hours are written directly, not through FillData.
                        if (findRowRow.Cells.FindText(CustomReportGenerator.cmdPrefix + "{USER_INSERT_HOURS", true, false, out findStatUserInsertHours, out findStatUserInsertHoursCol))
                        {
                            templateStatUserInsertHours = workSheet.Cells[findStatUserInsertHours, findStatUserInsertHoursCol].Value.ToString();
                            startIndex2 = templateStatUserInsertHours.IndexOf("{", 0);
                            endIndex2 = templateStatUserInsertHours.IndexOf("}", startIndex2);
                            templateStatUserInsertHours = templateStatUserInsertHours.Substring(startIndex2, endIndex2 - startIndex2 + 1);
                            hasHours = true;
                        }

                        // With no statistics, the placeholders are cleared so no raw command text
                        // is left in the output.
                        if (statistics.Count == 0)
                        {
                            if (hasDescription)
                                workSheet.Cells[findRow, findStatDescriptionCol].Value = null;
                            if (hasHours)
                                workSheet.Cells[findRow, findStatUserInsertHoursCol].Value = null;
                        }

                        // Row 0 reuses the template row; each further statistic gets a new row
                        // inserted below and a copy of the template row's cells, so four
                        // statistics occupy rows findRow to findRow+3.
                        for (; i < statistics.Count; ++i)
                        {
                            if (i > 0)
                            {
                                workSheet.Rows.InsertEmpty(findRow + i);
                                findRowRow.Cells.CopyTo(workSheet, findRow + i, 0);
                            }
                            // Minutes and Days are reset per statistic, so a statistic with no
                            // plan entry prints zero and does not pick up the previous one's
                            // values.
                            handler.Minutes = 0;
                            handler.Days = 0;
                            var wpDataItem = workPlanData.Find(x => x.StatId == statistics[i].Id);
                            if (wpDataItem != null)
                            {
                                handler.Minutes = wpDataItem.HoursPlan;
                                handler.Days = wpDataItem.CountPlan;
                            }
                            // A fresh sum object carries the statistic id and description that
                            // FillData uses for the description template.
                            handler.StatSum = new UserStatisticSum();
                            handler.StatSum.StatisticId = statistics[i].Id;
                            handler.StatSum.Description = statistics[i].Description;

                            if (hasDescription)
                            {
                                handler.Line = templateStatDescription;
                                workSheet.Cells[findRow + i, findStatDescriptionCol].Value = handler.FillData();

                            }
                            if (hasHours)
                            {
                                handler.Line = templateStatUserInsertHours;
                                // Planned minutes are converted to hours as a decimal, e.g. 90
                                // minutes gives 1.5; a missing plan entry gives 0.
                                decimal hours = wpDataItem?.HoursPlan ?? 0;
                                workSheet.Cells[findRow + i, findStatUserInsertHoursCol].Value = hours / 60;
                            }
                        }

                        // Records statistics minus one extra rows under the template's row number,
                        // e.g. index 9 with 4 statistics stores "10" -> 3, and zero statistics
                        // store 0; Add throws if that row number is already recorded.
                        addedRowsOnRowName.Add((findRow + 1).ToString(), Math.Max(0, statistics.Count-1));

                        usedCellRange = workSheet.GetUsedCellRange(true);
                    }


                    // Handles stat-data cells; every branch overwrites the cell, which removes the
                    // command text so the search moves on.
                    while (usedCellRange.FindText(CustomReportGenerator.cmdStatData, true, false, out var findRow, out var findCol))
                    {
                        var cellValue = workSheet.Cells[findRow, findCol].Value.ToString();
                        int startIndex = cellValue.IndexOf(CustomReportGenerator.cmdStatData);
                        if (startIndex < 0)
                        {
                            // A cell that matched the search but not the exact text is marked
                            // instead of left as is, which keeps the loop from finding it again.
                            workSheet.Cells[findRow, findCol].Value = "Unknown keyword";
                            continue;
                        }
                        int startIndex2 = cellValue.IndexOf("(", startIndex);
                        int endIndex2 = cellValue.IndexOf(")", startIndex2);
                        string value = cellValue.Substring(startIndex2 + 1, endIndex2 - startIndex2 - 1);
                        // reset cell value
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            // The name in parentheses picks a minutes/days pair from UserYearData;
                            // an unrecognised name keeps whatever Minutes and Days the handler
                            // last held.
                            switch (value)
                            {
                                case "Leave":
                                    handler.Minutes = uad.UserYearData.Leave;
                                    handler.Days = uad.UserYearData.LeaveDays;
                                    break;
                                case "OldLeave":
                                    handler.Minutes = uad.UserYearData.OldLeave;
                                    handler.Days = uad.UserYearData.OldLeaveDays;
                                    break;
                                case "PreviousLeave":
                                    handler.Minutes = uad.UserYearData.PreviousLeave;
                                    handler.Days = uad.UserYearData.PreviousLeaveDays;
                                    break;
                                case "RemainingLeave": //ostao godisnji
                                    // Remaining values are total minus used, e.g. LeaveDays 20 and
                                    // UsedLeaveDays 5 give 15 days.
                                    handler.Minutes = uad.UserYearData.Leave - uad.UserYearData.UsedLeave;
                                    handler.Days = uad.UserYearData.LeaveDays - uad.UserYearData.UsedLeaveDays;
                                    break;
                                case "RemainingOldLeave": //ostao godisnji starog
                                    handler.Minutes = uad.UserYearData.OldLeave - uad.UserYearData.UsedOldLeave;
                                    handler.Days = uad.UserYearData.OldLeaveDays - uad.UserYearData.UsedOldLeaveDays;
                                    break;
                                case "RemainingPreviousLeave": //ostao godisnji prethodnog
                                    handler.Minutes = uad.UserYearData.PreviousLeave - uad.UserYearData.UsedPreviousLeave;
                                    handler.Days = uad.UserYearData.PreviousLeaveDays - uad.UserYearData.UsedPreviousLeaveDays;
                                    break;
                                case "UsedLeave": //iskoriscen
                                    handler.Minutes = uad.UserYearData.UsedLeave;
                                    handler.Days = uad.UserYearData.UsedLeaveDays;
                                    break;
                                case "UsedOldLeave": //iskoriscen godisnji starog
                                    handler.Minutes = uad.UserYearData.UsedOldLeave;
                                    handler.Days = uad.UserYearData.UsedOldLeaveDays;
                                    break;
                                case "UsedPreviousLeave": //iskoriscen godisnji prethodnog
                                    handler.Minutes = uad.UserYearData.UsedPreviousLeave;
                                    handler.Days = uad.UserYearData.UsedPreviousLeaveDays;
                                    break;
                            }

                            // The text after ")" becomes the template that FillData fills with the
                            // chosen minutes and days.
                            handler.Line = cellValue.Substring(endIndex2 + 1);
                            workSheet.Cells[findRow, findCol].Value = handler.FillData();
                        }
                        else
                        {
                            // Empty parentheses just strip the command and keep the trailing text.
                            workSheet.Cells[findRow, findCol].Value = cellValue.Substring(endIndex2 + 1);
                        }
                    }


                    // One timestamp is taken for all leave lookups in this pass, so every cell
                    // uses the same reference time.
                    var now = DateTime.Now;
                    // Handles every remaining brace command; the cell text, minus its first two
                    // characters, is split on braces and each piece is evaluated in turn.
                    while (usedCellRange.FindText(CustomReportGenerator.cmdPrefix + "{", true, false, out var findRow, out var findCol))
                    {
                        var cellValue = workSheet.Cells[findRow, findCol].Value.ToString();
                        var cellValueString = string.Empty;
                        cellValue = cellValue.Remove(0, 2);
                        string[] keywords = cellValue.Split(new string[]{"{", "}"}, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var keyword in keywords)
                        {
                            // Each piece is parsed into a function name and a parameter dictionary
                            // keyed by name or by position ("0", "1").
                            var functionParams = WorkPlanRepository.ParseTemplateFunctionCall(keyword);

                            if(functionParams.Parameters != null && functionParams.Parameters.ContainsKey("valueId")) 
                            {
                                // valueId represents custom value row id
                                cellValueString = (workPlanData.FirstOrDefault(d => d.CustomValueId == functionParams.Parameters["valueId"])?.CustomValue) ?? String.Empty;
                            }
                            else
                            {
                                switch (functionParams.FunctionName)
                                {
                                    case "USER_TOTAL_LEAVE":
                                        // Positional parameter "0" is the year; the lookup is for
                                        // that year's 1 January, and a non-numeric value throws
                                        // and ends in the catch.
                                        int yTotal = int.Parse(functionParams.Parameters["0"]); 
                                        DateTime yearTotal = new DateTime(yTotal, 1, 1);
                                        var userYearDataTotal = UserSaldoRepository.GetUserYearData(user.Id, yearTotal, now);
                                        cellValueString = userYearDataTotal.LeaveDays.ToString();
                                        break;

                                    case "USER_REMAINING_LEAVE":
                                        int yRemain = int.Parse(functionParams.Parameters["0"]);
                                        int mRemain = int.Parse(functionParams.Parameters["1"]); 
                                        // Year and month give the first day of that month; the
                                        // result is total leave days minus used leave days.
                                        DateTime yearMonthRemain = new DateTime(yRemain, mRemain, 1);
                                        var userYearDataRemain = UserSaldoRepository.GetUserYearData(user.Id, yearMonthRemain, now);
                                        cellValueString = (userYearDataRemain.LeaveDays - userYearDataRemain.UsedLeaveDays).ToString();
                                        break;

                                    default:
                                        // Other keywords are filled by the handler using the whole
                                        // cell text, not just this piece.
                                        handler.Line = cellValue;
                                        cellValueString = handler.FillData();
                                        break;
                                }
                            }

                            // CONVERT CELL TO NUMBER VALUE IF WE ARE WRITING A NUMBER TO IT
                            if(Double.TryParse(cellValueString.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleEquivalent)) {
                                // output number should not have any commas!
                                workSheet.Cells[findRow, findCol].Value = doubleEquivalent;
                            } else {
                                // Each piece overwrites the same cell, so with several braced
                                // keywords the last one's value is what remains.
                                workSheet.Cells[findRow, findCol].Value = cellValueString;
                            }
                           
                        }
                    }
                    // Matches only single-cell sums in upper case, such as "=SUM(C10)": group 2 is
                    // the column letters and group 3 the row number.
                    var sumformulaRegex = new Regex(@"(=SUM\()([A-Z]+)([0-9]+)(\))");
                    foreach (var usedCellRangeCell in usedCellRange)
                    {
                        var ucForumula = usedCellRangeCell.Formula;
                        if(!string.IsNullOrWhiteSpace(ucForumula))
                        {
                            // For a recorded row, the sum is widened over the inserted rows, e.g.
                            // "=SUM(C10)" with offset 3 becomes "=SUM(C10:C13)"; sums on other
                            // rows are left unchanged.
                            var newFormula = sumformulaRegex.Replace(ucForumula, (match) => {
                                if(addedRowsOnRowName.ContainsKey(match.Groups[3].Value))
                                {
                                    var offset = addedRowsOnRowName[match.Groups[3].Value];
                                    var start = (int.Parse(match.Groups[3].Value) + offset);
                                    string replace = match.Groups[1].Value + match.Groups[2].Value + match.Groups[3]?.ToString() + ":" + match.Groups[2].Value + start.ToString() + match.Groups[4].Value;
                                    return replace;    
                                }
                                else
                                {
                                    return match.Value;
                                }
                                }
                                );
                            usedCellRangeCell.Formula = newFormula;
                        }
                    }
                }
                // Recalculates after all formulas are final so cached values in the saved file
                // match the filled data.
                workSheet.Calculate();

                // The name combines the current hour, minute and UTC milliseconds with the format
                // as extension, and is what the caller gets back.
                returnValue = $"WorkPlanPrintout_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTimeUtils.GetUTCTimeInMiliseconds()}.{fileFormat}";
                Save(returnValue, fileFormat);

            }
            catch (Exception ex)
            {
                Log(Message.Error, reportName, ex.Message, ex);
                return null;
            }

            return returnValue;
        }

        /// <summary>
        /// Only USER_NAME changes the cell, filling the cell's own text through the handler; the
        /// other listed keywords leave the cell as it is.
        /// </summary>
        private void ProcessTemplateKeyword(ref ExcelCell cell, string keyword, List<WorkPlanData> workPlanData, SmartExportDataHandler dataContextHandler)
        {
            switch (keyword)
            {
                case "USER_NAME":
                dataContextHandler.Line = cell.Value.ToString();
                cell.Value = dataContextHandler.FillData();
                break;
                case "USER_INSERT_HOURS":
                break;
                case "USER_INSERT_COUNT":
                break;
                case "LIST_STATISTICS":
                break;
                case "STAT_DESCRIPTION":
                break;


            }
        }
    }
}
