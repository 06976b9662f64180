/*
 * Builds a one-sheet day report of time-and-attendance users and saves it in the requested format.
 * GenerateReport adds the worksheet and writes the header row. For each time-and-attendance user
 * it then writes a day row and, optionally, one row per sub-interval through printWorkInterval.
 * currentWsRow is a shared write cursor that moves down after the header and after every data row,
 * and colOffset counts columns across a row, so CreateTableHeader must run before any data row.
 * printPersonalId and isPDF are set at the start of GenerateReport and decide the column layout
 * and styling of every row.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.TA;
using Fentevo.FentevoLib.Logger;
using System.Text.Json;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA
{
    public class DayReportADV : ReportBase
    {
        private const string reportName = "DayReport";

        private string reportFile = string.Empty;

        private bool isTa = false;
        private bool isPDF = false;
        private int currentWsRow = 0;
        private int colOffset = 0;
        /// <summary>
        /// Seven entries, one per column when the personal ID column is printed; its length sets
        /// how many header cells get the PDF style, and length minus one is passed for data rows.
        /// </summary>
        double[] columnPercentage = new double[] { 0.1, 0.2, 0.2, 0.15, 0.15, 0.08, 0.12 };

        bool printPersonalId = true;

        public DayReportADV(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {

        }

        /// <summary>
        /// The day report of the users on time and attendance: a row for the day and, with
        /// reportSubIntervals, a row for each interval of it. Returns the file name, or null on
        /// failure.
        /// </summary>
        public string GenerateReport(List<Domain.User> users, DateTime start, bool reportSubIntervals, bool showEventTimes, FileFormat OutputFormat)
        {
            Log(Message.Info, reportName, "Generate start");
            isPDF = OutputFormat == FileFormat.PDF;
            // printPersonalId is the negation of the NoPersonalIdOnReport setting; it must be set
            // before CreateTableHeader because header and data rows both read it.
            printPersonalId = !SettingsRepository.GetValue("NoPersonalIdOnReport", true);
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                CreateTableHeader();

                // Truncating to midnight lets the navigator and GetDayInterval work on the whole
                // day whatever time of day was passed in.
                start = start.Date;
                // The colour index changes per user, not per row, so in PDF a day row and its
                // sub-interval rows share one colour.
                int colorIndex = 0;
                foreach (Domain.User user in users.Where(u => u.IsTimeAttendance))
                {
                    TAWorktimesNavigator navigator = new TAWorktimesNavigator(user.Id, start);
                    printWorkInterval(colorIndex, user, navigator.GetDayInterval(start), showEventTimes, true);
                    if (reportSubIntervals)
                    {
                        // Day and SDay records are skipped because the day row was already written
                        // from GetDayInterval; every other record becomes a sub-row.
                        foreach (Worktime subInterval in navigator.Worktimes.Where(w => w.master != WorktimesRecordType.Day && w.master != WorktimesRecordType.SDay))
                        {
                            printWorkInterval(colorIndex, user, subInterval, showEventTimes);
                        }
                    }
                    colorIndex++;
                }

                // The month is not zero-padded; the millisecond timestamp keeps names distinct,
                // and the extension is the enum name of OutputFormat.
                reportFile = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat;
                Save(reportFile, OutputFormat);
            }
            catch (Exception ex)
            {
                // Any failure, including one in Save, is logged and turned into a null result.
                Log(Message.Error, reportName, ex.Message, ex);
                return null;
            }
            return reportFile;
        }

        /// <summary>
        /// Writes one row at currentWsRow with these columns: optional ID, name, department, in,
        /// out, total and statistic. It then moves the cursor to the next row.
        /// </summary>
        void printWorkInterval(int colorIndex, Domain.User u, Worktime workTime, bool showEventTimes, bool isDayMaster = false)
        {
            var departmentName = DepartmentsRepository.GetName(u.DepartmentId);

            var inChanged = false;
            var outChanged = false;

            // colOffset is shared with the header, so each row starts again from column zero.
            colOffset = 0;

            if (printPersonalId)
            {
                base.WriteData(u.PersonalId, currentWsRow, colOffset++, 0);
            }

            base.WriteData(u.LastAndFirstName, currentWsRow, colOffset++, 0);
            base.WriteData(departmentName, currentWsRow, colOffset++, 0);

            var text = "";

            // A leading "*" marks a changed in time.
            if (workTime.InChanged)
            {
                text = "*";
                inChanged = true;
            }

            text += timeToText(workTime.InTime) + " " + workTime.InTimeText;

            // The event time is appended only when its time of day is non-zero and it differs from
            // the in time by at least one minute. For example, an in time of 08:00 with an event
            // at 08:00:40 differs by 0.67 minutes and is not shown. An event exactly at midnight
            // is treated as absent.
            if (showEventTimes && (workTime.EventInTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((workTime.EventInTime - workTime.InTime).TotalMinutes) >= 1))
            {
                text += " (*" + timeToText(workTime.EventInTime) + ")";
            }

            base.WriteData(text, currentWsRow, colOffset++, 0);


            text = "";

            if (workTime.OutChanged)
            {
                text = "*";
                outChanged = true;
            }

            text += timeToText(workTime.OutTime) + " " + workTime.OutTimeText;

            if (showEventTimes && (workTime.EventOutTime.TimeOfDay.TotalMilliseconds > 0 && Math.Abs((workTime.EventOutTime - workTime.OutTime).TotalMinutes) >= 1))
            {
                text += " (*" + timeToText(workTime.EventOutTime) + ")";
            }

            base.WriteData(text, currentWsRow, colOffset++, 0);

            // The day row shows DayTotal, while sub-interval rows show their own sumtime.
            if (isDayMaster)
            {
                base.WriteData(DateTimeUtils.FormatTime(workTime.DayTotal), currentWsRow, colOffset++, 0);
            } 
            else
            {
                base.WriteData(DateTimeUtils.FormatTime(workTime.sumtime), currentWsRow, colOffset++, 0);
            }

            var statistic = FentevoObjectCollection<Statistic>.GetIfSet(workTime.StatId);
            if (statistic != null)
            {
                base.WriteData(statistic.Description, currentWsRow, colOffset++, 0);
            }
            else
            {
                // A single space is written when StatId has no statistic, so the last column still
                // gets a value.
                base.WriteData(" ", currentWsRow, colOffset++, 0);
            }

            if (isPDF)
            {
                base.SetRowDataStyle(workSheet.Rows[currentWsRow], columnPercentage.Length - 1, colorIndex);

                // Index 4 is the total column without the ID column (name 0, department 1, start
                // 2, stop 3, total 4). Printing the ID shifts it to 5.
                int timeCell = 4;
                
                if (printPersonalId)
                    timeCell++;

                workSheet.Cells[currentWsRow, timeCell].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            }

            currentWsRow++;
        }

        string timeToText(DateTime date)
        {
            var time = "--:--";

            // A default DateTime stands for no recorded time and is shown as "--:--".
            if (date != default)
                time = DateTimeUtils.FormatTime(date);

            return time;
        }

        void CreateTableHeader()
        {
            if (isPDF)
            {
                // In PDF the header style is applied to the row before its texts are written.
                base.SetTableHeaderStyle(workSheet.Rows[currentWsRow], columnPercentage.Length);
            }

            if (printPersonalId)
            {
                base.WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", this.reportLang), currentWsRow, colOffset++, 0);
            }

            // Each label is looked up by key in reportLang, with the second argument given as
            // fallback text.
            base.WriteData(TranslationManager.Translate("mm_user", "Uporabnik", this.reportLang), currentWsRow, colOffset++, 0);
            base.WriteData(TranslationManager.Translate("mm_department", "Department", this.reportLang), currentWsRow, colOffset++, 0);
            base.WriteData(TranslationManager.Translate("mm_start", "Start", this.reportLang), currentWsRow, colOffset++, 0);
            base.WriteData(TranslationManager.Translate("mm_stop", "Stop", this.reportLang), currentWsRow, colOffset++, 0);
            base.WriteData(TranslationManager.Translate("ta_total", "Total", this.reportLang), currentWsRow, colOffset++, 0);
            base.WriteData(TranslationManager.Translate("mm_statistic_name", "Statistic", this.reportLang), currentWsRow, colOffset++, 0);

            currentWsRow++;
        }
    }
}
