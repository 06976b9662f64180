/*
 * Builds a one-period export for a list of users and returns the bare file name. The output is a
 * text file with one formatted line per interval, or an .xlsx workbook with one sheet per info
 * type. Generate calls LoadSettings first, then reads each user's attendance records under that
 * user's write lock. It sorts the records into full-day absence runs, one-day absences,
 * per-statistic work sums, addon sums and period counts. Each interval passes through
 * WriteStatLine, which picks a format key and hands it to the CSV or Excel writer. These writers
 * share the SE handler and the per-run fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.Application.TA;
using Fentevo.Application.Reports;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using System.Data;
using GemBox.Spreadsheet;
using Fentevo.FentevoLib.Utils;
using Fentevo.DomainMapper;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain.TA;
using Fentevo.Application.Exports.TA;

using Fentevo.FentevoLib.Logger;
namespace Fentevo.Application.Exports.TA
{
    /// <summary>
    /// Keeps per-run state in fields (settings, the open writer or workbook, the current user,
    /// interval lists), which Generate and its helpers share.
    /// </summary>
    public class SAPExport
    {
        /// <summary>
        /// Number of numbered setting rows LoadSettings reads, SAPExportLine0 through
        /// SAPExportLine11.
        /// </summary>
        public const int SAPExportLinesCount = 12;

        /// <summary>
        /// Read from the SAPExportFileType setting: CSV writes a .txt file line by line, Excel
        /// builds a workbook that is saved at the end.
        /// </summary>
        public enum SAPExportTypes { CSV=0, Excel=1 }

        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SAPExport), "");
        /// <summary>
        /// Created only for the Excel type; when it is non-null, the finally block in Generate
        /// saves it.
        /// </summary>
        private ExcelFile excellDoc;
        /// <summary>
        /// Maps a sheet name to the worksheet added for it, so rows can be written by name.
        /// </summary>
        private Dictionary<string, ExcelWorksheet> workSheets;

        private SAPExportTypes exportType;

        /// <summary>
        /// Opened only for the CSV type and null otherwise, which the finally block checks before
        /// closing.
        /// </summary>
        private System.IO.TextWriter exportFile = null;
        private User currentUser;

        /// <summary>
        /// Full-day absence runs stored by CloseAbsentInterval; rebuilt for each user.
        /// </summary>
        private List<StatInterval> absentIntervals;
        /// <summary>
        /// One-day intervals from partial absences and absence records; rebuilt for each user and
        /// written with the hours formats.
        /// </summary>
        private List<StatInterval> partialAbsentIntervals;

        private SmartExportDataHandler SE;

        /// <summary>
        /// Format key to the whole format line, used by the CSV writer.
        /// </summary>
        private Dictionary<string, string> statInfotypeLineFormats;
        /// <summary>
        /// Format key to the format split on ';', one entry per Excel column; filled only when the
        /// type is Excel.
        /// </summary>
        private Dictionary<string, string[]> excelInfoTypeFormats;
        /// <summary>
        /// Next free row index per sheet name, starting at 0.
        /// </summary>
        private Dictionary<string, int> workSheetPositions;

        /// <summary>
        /// For lunch, drive and stimulation, an empty info type turns that summary line off, and
        /// the code becomes the line's text.
        /// </summary>
        private string lunchInfoType;
        private string lunchCode;
        private string driveInfoType;
        private string driveCode;
        private string stimulationInfoType;
        private string stimulationCode;
        /// <summary>
        /// Passed to SE; defaults to a comma.
        /// </summary>
        private string decimalSeparator;

        /// <summary>
        /// Compared with the trimmed InfoType of addon statistics; empty turns addon lines off.
        /// </summary>
        private string addonsInfoType;

        /// <summary>
        /// Interval rules from settings; the sickness flags also go into FindStatisticStart, with
        /// the weekend and holiday ones negated.
        /// </summary>
        private bool separateSicknesIntervals;
        private bool holidayStopsSicknessIntervals;
        private bool weekendStopsSicknessIntervals;
        private bool holidayStopsAbsenceIntervals;
        private bool weekendStopsAbsenceIntervals;


        /// <summary>
        /// Creates the dictionaries that LoadSettings and the Excel writer fill.
        /// </summary>
        public SAPExport()
        {
            SE = new SmartExportDataHandler();
            statInfotypeLineFormats = new Dictionary<string, string>();
            excelInfoTypeFormats = new Dictionary<string, string[]>();
            workSheetPositions = new Dictionary<string, int>();
            workSheets = new Dictionary<string, ExcelWorksheet>();
        }

        /// <summary>
        /// Returns only the file name, or null when the license check fails; the file itself goes
        /// under the generated exports directory for the caller's report creator.
        /// </summary>
        public string Generate(Session callerSessionData, ExportFormat format, List<int> UserIds, DateTime FromDate, DateTime ToDate)
        {
            log.LogMessage(Message.INFO, "IN", "", "Generate", null, 10);
            if (!CodeksConfigManager.haveLicense(7, 7))
                return null;
            // Must run first: exportType, the formats and the rule flags all come from here, and
            // the extension chosen below depends on exportType.
            LoadSettings();
            SE.PeriodFrom = FromDate;
            SE.PeriodTo = ToDate;
            SE.DecimalSeparator = decimalSeparator;

            // The name uses the four-digit year and two-digit month of FromDate only, so two runs
            // for the same month get the same name.
            string filename = "SAPExport_" + FromDate.ToString("yyyy") + FromDate.ToString("MM");
            if (exportType == SAPExportTypes.CSV)
                filename += ".txt";
            else if (exportType == SAPExportTypes.Excel)
                filename += ".xlsx";

            string fullFilePath = JDirectory.GetFullPath(callerSessionData.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory, filename);
            try
            {
                // The configured charset is used only by the CSV writer.
                System.Text.Encoding charSet = SettingsRepository.TAExportsCharSet;

                // StreamWriter with append false replaces any earlier file of this name.
                if (exportType == SAPExportTypes.CSV)
                    exportFile = new System.IO.StreamWriter(fullFilePath, false, charSet);
                else if (exportType == SAPExportTypes.Excel)
                    excellDoc = new ExcelFile();

                foreach (int id in UserIds)
                {
                    currentUser = UsersRepository.GetUserIfSet(id);

                    // A user without an ExportId gets an error log and no lines, and the loop goes
                    // on with the next id.
                    if (string.IsNullOrWhiteSpace(currentUser.ExportId))
                    {
                        log.LogMessage(Message.ERROR, "Unable to export user data, user " + currentUser.LastAndFirstName + " has no ExportId", "", "Generate", null, -1);
                        continue;
                    }
                    log.LogMessage(Message.INFO, "Exporting user Id = " + id.ToString() + ", ExportId = " + currentUser.ExportId, "", "Generate", null, 10);

                    // SE keeps this user until the next one is set, so every line below is
                    // formatted with it.
                    SE.userData = currentUser;

                    // The write lock covers both reading the attendance and writing this user's
                    // lines.
                    using (currentUser.Locker.ObjectWriteLock())
                    {
                        TAWorktimesNavigator navigator = new TAWorktimesNavigator(currentUser.Id, FromDate, ToDate);
                        UserAttendanceData attendance = TAUtils.GetUserAttendanceData(currentUser, FromDate, ToDate, false, navigator);

                        // currentPartialData, statAbsence and the stop dates carry state from one
                        // record to the next, so runs form from records as they follow each other
                        // in WorkIntervals.
                        StatInterval currentPartialData = new StatInterval();
                        absentIntervals = new List<StatInterval>();
                        partialAbsentIntervals = new List<StatInterval>();

                        StatInterval statAbsence = new StatInterval();
                        DateTime lastAbsenceStop = DateTime.MinValue;
                        DateTime lastIntervalStop = DateTime.MinValue;


                        // Work minutes per statistic id, keyed by AddToStatId when the statistic
                        // folds into another.
                        Dictionary<int, int> statisticMinutes = new Dictionary<int, int>();
                        Dictionary<int, StatInterval> addonsStatDatas = new Dictionary<int, StatInterval>();

                        foreach (Worktime wt in attendance.WorkIntervals)
                        {
                            Statistic wtStat = StatisticsRepository.GetById(wt.StatId);
                            // Present, exported work adds its WorkObligation to its statistic's
                            // total; for example, 480 and 240 give 720. This block stands apart
                            // from the chain below, so such a record also reaches the final else
                            // branch.
                            if (wt.master == WorktimesRecordType.Work && wtStat.Export == true && !wtStat.isAbsent)
                            {
                                if (wtStat.AddToStat)
                                {
                                    if (statisticMinutes.ContainsKey(wtStat.AddToStatId))
                                        statisticMinutes[wtStat.AddToStatId] += wt.WorkObligation;
                                    else
                                        statisticMinutes[wtStat.AddToStatId] = wt.WorkObligation;
                                }
                                else
                                {
                                    if (statisticMinutes.ContainsKey(wt.StatId))
                                        statisticMinutes[wt.StatId] += wt.WorkObligation;
                                    else
                                        statisticMinutes[wt.StatId] = wt.WorkObligation;
                                }
                            }

                            // A work record with an exported absent statistic and an info type,
                            // whose DayTotal is below its WorkObligation, becomes a one-day
                            // interval of DayTotal minutes; for example, obligation 480 and
                            // DayTotal 240 give 240 minutes on startDay.
                            if (wt.master == WorktimesRecordType.Work && wtStat.Export == true && wtStat.isAbsent && !string.IsNullOrWhiteSpace(wtStat.InfoType) && wt.WorkObligation > wt.DayTotal)
                            {
                                currentPartialData = new StatInterval(wtStat);
                                currentPartialData.Start = wt.startDay;
                                currentPartialData.End = wt.startDay;
                                currentPartialData.Minutes = wt.DayTotal;
                                currentPartialData.Count = 1;
                                partialAbsentIntervals.Add(currentPartialData);
                            }

                            else if (wt.master == WorktimesRecordType.Addons)
                            {
                                // With addon export off, addon records add nothing.
                                if (string.IsNullOrEmpty(addonsInfoType))
                                    continue;
                                if (wtStat.InfoType != null && wtStat.InfoType.Trim() == addonsInfoType)
                                {
                                    // A statistic's first addon record opens its sum dated ToDate;
                                    // each record then adds its sumtime to Minutes and one to
                                    // Count, so three records of 30 add 90 and 3.
                                    if (!addonsStatDatas.ContainsKey(wt.StatId))
                                    {
                                        StatInterval interval = new StatInterval(wtStat);
                                        addonsStatDatas.Add(wtStat.Id, interval);
                                        addonsStatDatas[wt.StatId].Start = ToDate;
                                        addonsStatDatas[wt.StatId].End = ToDate;
                                    }
                                    addonsStatDatas[wt.StatId].Minutes += wt.sumtime;
                                    addonsStatDatas[wt.StatId].Count++;
                                }
                            }
                            else if (wt.master == WorktimesRecordType.Absence && wtStat.Export == true && wtStat.isAbsent && wt.DayTotal > 0)
                            {
                                if (currentPartialData.Stat == null && (wtStat.Export == false || wtStat.isAbsent == false)) // if partial absence export is turned off
                                    continue;
                                // Skipped when the last one-day interval is a sickness or absence
                                // that, by the weekend or holiday flags, this statistic does not
                                // interrupt.
                                if (SkipWeekendOrHoliday(currentPartialData, wtStat))
                                    continue;
                                if (wtStat.Export && wtStat.isAbsent && wt.DayTotal > 0)
                                {
                                    currentPartialData = new StatInterval(wtStat);
                                    currentPartialData.Start = wt.startDay;
                                    lastIntervalStop = wt.startDay;
                                    currentPartialData.End = wt.startDay;
                                    currentPartialData.Minutes = wt.DayTotal;
                                    currentPartialData.Count = 1;
                                    // For sickness, FirstDate is the start that the navigator
                                    // finds for this statistic under the separation and weekend or
                                    // holiday flags.
                                    if (currentPartialData.Stat.isSickness)
                                        currentPartialData.FirstDate = navigator.FindStatisticStart(currentPartialData.Start, currentPartialData.StatId, separateSicknesIntervals, true, !weekendStopsSicknessIntervals, !holidayStopsSicknessIntervals);
                                    partialAbsentIntervals.Add(currentPartialData);
                                }
                            }
                            else
                            {
                                // All other records land here, including present work that the
                                // first block already summed and full-day absences on work
                                // records, and they drive the run of full-day absences held in
                                // statAbsence.
                                Statistic mainStat = wtStat;
                                // Runs follow the main statistic, so a statistic folded into
                                // another continues that statistic's run.
                                if (wtStat.AddToStat)
                                    mainStat = StatisticsRepository.GetById(wtStat.AddToStatId);

                                // With no open run, only an exported absent statistic can start
                                // one.
                                if (statAbsence.Stat == null && (wtStat.Export == false || wtStat.isAbsent == false)) // if absence export is turned off
                                    continue;
                                // Same main statistic: the run grows to this day.
                                if (statAbsence.Stat != null && statAbsence.Stat.Id == mainStat.Id) // if statisitics same
                                {
                                    lastAbsenceStop = wt.startDay;
                                }
                                else // if different
                                {
                                    // A weekend or holiday record that the flags let pass is
                                    // skipped, so it neither ends the run nor moves its end. For
                                    // example, an absence, two weekend records, then the same
                                    // absence again give one run ending on the last absence day.
                                    if (SkipWeekendOrHoliday(statAbsence, wtStat))
                                        continue;

                                    if (statAbsence.Stat == null) // nothing was set
                                    {
                                        statAbsence.SetStatictic(mainStat);
                                        statAbsence.Start = wt.startDay;
                                        lastAbsenceStop = wt.startDay;
                                    }
                                    else
                                    {
                                        // A different statistic ends the open run; a new run
                                        // starts only for an exported full-day absence, otherwise
                                        // statAbsence stays empty.
                                        CloseAbsentInterval(navigator, ref statAbsence, ref lastAbsenceStop);
                                        if (wtStat.Export && wtStat.isAbsent && wt.WorkObligation <= wt.DayTotal)
                                        {
                                            statAbsence.SetStatictic(mainStat);
                                            statAbsence.Start = wt.startDay;
                                            lastAbsenceStop = wt.startDay;
                                        }
                                    }
                                }
                            }
                        }
                        // Closes the run still open after the last record.
                        if (statAbsence.Stat != null)
                            CloseAbsentInterval(navigator, ref statAbsence, ref lastAbsenceStop);

                        //write absent intervals
                        foreach (StatInterval si in absentIntervals)
                            WriteStatLine(si, false);
                        //write hours absent intervals
                        foreach (StatInterval si in partialAbsentIntervals)
                            WriteStatLine(si, true);

                        // write work intervals
                        foreach (KeyValuePair<int, int> s in statisticMinutes)
                        {
                            // Each work sum becomes an interval with Start set to ToDate, its
                            // statistic set by id, and is written only when its minutes are
                            // positive.
                            StatInterval si = new StatInterval();
                            si.Start = ToDate;
                            si.SetStatictic(s.Key);
                            si.Minutes = s.Value;
                            if (si.Minutes > 0)
                                WriteStatLine(si, false);
                        }

                        //write addons intervals
                        foreach (StatInterval interval in addonsStatDatas.Values)
                            WriteStatLine(interval, false);


                        // Lunch and drive lines use a statistic built on the spot, with the code
                        // as name and the configured info type; they carry the period's count and
                        // zero minutes, and are written only when the count is positive.
                        if (!string.IsNullOrWhiteSpace(lunchInfoType))
                        {
                            Statistic lunch = new Statistic();
                            lunch.Name = lunchCode;
                            lunch.InfoType = lunchInfoType;
                            StatInterval si = new StatInterval();
                            si.SetStatictic(lunch);
                            si.Start = FromDate;
                            si.End = ToDate;
                            si.Minutes = 0;
                            si.Count = attendance.LunchCount;
                            if (si.Count > 0)
                                WriteStatLine(si, false);
                        }

                        if (!string.IsNullOrWhiteSpace(driveInfoType))
                        {
                            Statistic drive = new Statistic();
                            drive.Name = driveCode;
                            drive.InfoType = driveInfoType;
                            StatInterval si = new StatInterval();
                            si.SetStatictic(drive);
                            si.Start = FromDate;
                            si.End = ToDate;
                            si.Minutes = 0;
                            si.Count = attendance.DriveCount;
                            if (si.Count > 0)
                                WriteStatLine(si, false);
                        }

                        // The stimulation line carries the period's minutes instead of a count and
                        // is written only when they are positive.
                        if (!string.IsNullOrWhiteSpace(stimulationInfoType))
                        {
                            Statistic stimulation = new Statistic();
                            stimulation.Name = stimulationCode;
                            stimulation.InfoType = stimulationInfoType;
                            StatInterval si = new StatInterval();
                            si.SetStatictic(stimulation);
                            si.Start = FromDate;
                            si.End = ToDate;
                            si.Minutes = attendance.periodStimulation;
                            si.Count = 0;
                            if (si.Minutes > 0)
                                WriteStatLine(si, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any error stops the whole export; the file written so far is still closed or
                // saved, and the error goes on to the caller instead of its name.
                log.LogMessage(Message.CRITICAL, "Unexpected error", "", "Generate", e, -1);
                throw;
            }
            finally
            {
                // Runs on success and on failure, so a CSV file is closed and a workbook saved
                // with whatever was written before the stop.
                if (exportFile != null)
                    exportFile.Close();

                if (excellDoc != null)
                {
                    // A workbook with no sheets gets an empty one, so the saved file always has a
                    // worksheet.
                    if (excellDoc.Worksheets.Count == 0)
                        excellDoc.Worksheets.Add("Sheet1");
                    // Evaluates the workbook's formulas before saving.
                    excellDoc.Calculate();
                    excellDoc.Save(fullFilePath);
                }
            }
            return filename;
        }

        /// <summary>
        /// Ends the open run at its last absence day and resets that day to MinValue. It sets
        /// FirstDate for a sickness, stores the run, and replaces statData with an empty interval
        /// so the caller sees no open run; both arguments are ref because the caller's variables
        /// are replaced.
        /// </summary>
        private void CloseAbsentInterval(TAWorktimesNavigator navigator, ref StatInterval statData, ref DateTime lastIntervalStop)
        {
            statData.End = lastIntervalStop;
            lastIntervalStop = DateTime.MinValue;
            if (statData.Stat.isSickness)
                statData.FirstDate = navigator.FindStatisticStart(statData.Start, statData.StatId, separateSicknesIntervals, true, !weekendStopsSicknessIntervals, !holidayStopsSicknessIntervals);
            absentIntervals.Add(statData);
            statData = new StatInterval();
        }

        /// <summary>
        /// True when the open interval is a sickness and stat is the holiday or weekend statistic
        /// whose sickness stop flag is off, or when it is a non-sickness absence and the matching
        /// absence flag is off; an empty interval never skips.
        /// </summary>
        private bool SkipWeekendOrHoliday(StatInterval statData, Statistic stat)
        {
            if (statData.Stat != null &&  statData.Stat.isSickness && stat.Id  == TASettings.StatisticHoliday.Id && !holidayStopsSicknessIntervals)
                return true;
            else if (statData.Stat != null &&  statData.Stat.isSickness && stat.Id == TASettings.StatisticWeekend.Id && !weekendStopsSicknessIntervals)
                return true;
            else if (statData.Stat != null && statData.Stat.isAbsent && !statData.Stat.isSickness && stat.Id == TASettings.StatisticHoliday.Id && !holidayStopsAbsenceIntervals)
                return true;
            else if (statData.Stat != null && statData.Stat.isAbsent && !statData.Stat.isSickness && stat.Id == TASettings.StatisticWeekend.Id && !weekendStopsAbsenceIntervals)
                return true;
            return false;
        }

        /// <summary>
        /// Builds the setting key from the kind of interval and its info type; for example, a
        /// one-day sickness of info type X gives StatInfotypeHoursSickLine_X and a plain run gives
        /// StatInfotypeLine_X. Stat must be set, since its flags are read here before the writers'
        /// own null checks.
        /// </summary>
        private void WriteStatLine(StatInterval statData, bool isHoursAbsence)
        {
            string infotypeFormatKey = "StatInfotype";
            if (isHoursAbsence)
                infotypeFormatKey += "Hours";
            if (statData.Stat.isSickness)
                infotypeFormatKey += "Sick";
            infotypeFormatKey += "Line_" + statData.Stat.InfoType;
            if (exportType == SAPExportTypes.CSV)
                WriteStatLineCSV(statData, infotypeFormatKey);
            else if (exportType == SAPExportTypes.Excel)
                WriteStatLineExcel(statData, infotypeFormatKey);
        }

        /// <summary>
        /// Writes one row per interval on the sheet named after the info type, with " BOL" added
        /// for sickness. Intervals without a statistic or info type write nothing, and keys without
        /// a format write nothing but log a warning.
        /// </summary>
        private void WriteStatLineExcel(StatInterval statData, string infotypeFormatKey)
        {
            if (statData.Stat == null || string.IsNullOrWhiteSpace(statData.Stat.InfoType))
                return;
            SE.Stat = statData.Stat;
            string wsName = statData.Stat.InfoType;
            if (statData.Stat.isSickness)
                wsName = statData.Stat.InfoType + " BOL";
            if(!excelInfoTypeFormats.ContainsKey(infotypeFormatKey))
            {
                log.LogMessage(Message.WARN, "Missing export line definition for " + infotypeFormatKey, "", "WriteStatLineExcel", null, -1);
                return; 
            }

            // The sheet and its row counter are created on first use, so each sheet starts at row
            // 0.
            if (!excellDoc.Worksheets.Contains(wsName))
                workSheets.Add(wsName, excellDoc.Worksheets.Add(wsName));
            if (!workSheetPositions.ContainsKey(wsName))
                workSheetPositions.Add(wsName, 0);

            SE.Text = statData.Stat.Name;
            SE.Date = statData.Start;
            SE.DateTo = statData.End;
            SE.IntervalFirstDay = statData.FirstDate;
            SE.Minutes = statData.Minutes;
            SE.Days = statData.Count;
            // Each ';' field of the format becomes one cell of the current row: SE fills field i
            // into column i.
            for (int i = 0; i < excelInfoTypeFormats[infotypeFormatKey].Length; i++)
            {
                string line = excelInfoTypeFormats[infotypeFormatKey][i];
                SE.Line = line;
                workSheets[wsName].Cells[workSheetPositions[wsName], i].Value = SE.FillData();
            }
            // Moves to the next row once per interval, however many columns it had.
            workSheetPositions[wsName]++;
        }

        /// <summary>
        /// Writes the whole format line, filled by SE, as one line of the text file; a missing
        /// statistic, info type or format writes nothing and logs nothing.
        /// </summary>
        private void WriteStatLineCSV(StatInterval statData, string infotypeKey)
        {
            SE.Stat = statData.Stat;
            if (SE.Stat != null)
            {
                if(!string.IsNullOrWhiteSpace(SE.Stat.InfoType))
                {
                    if (statInfotypeLineFormats.ContainsKey(infotypeKey))
                    {
                        SE.Text = SE.Stat.Name;
                        SE.Line = statInfotypeLineFormats[infotypeKey];
                        SE.Date = statData.Start;
                        SE.DateTo = statData.End;
                        SE.IntervalFirstDay = statData.FirstDate;
                        SE.Minutes = statData.Minutes;
                        SE.Days = statData.Count;
                        exportFile.WriteLine(SE.FillData());
                    }
                }
            }
        }

        /// <summary>
        /// Reads all export settings. Each non-blank row from SAPExportLine0 to SAPExportLine11 has
        /// the form key=format, where the key must match one that WriteStatLine builds.
        /// </summary>
        private void LoadSettings()
        {
            exportType = SettingsRepository.GetValue("SAPExportFileType", SAPExportTypes.CSV);
            for (int i = 0; i < SAPExportLinesCount; i++)
            {
                string row = SettingsRepository.GetValue("SAPExportLine" + i.ToString(), string.Empty);
                if (!string.IsNullOrWhiteSpace(row))
                {
                    // The text before the first '=' is the key, kept untrimmed, and the trimmed
                    // rest is the format; for example, "StatInfotypeLine_X= a;b;c" gives key
                    // StatInfotypeLine_X and format "a;b;c", three Excel columns. Dictionary.Add
                    // throws for a second row with the same key.
                    int delimiterIndex = row.IndexOf('=');
                    string line = row.Substring(delimiterIndex + 1).Trim();
                    string infotype = row.Substring(0, delimiterIndex);
                    statInfotypeLineFormats.Add(infotype, line);
                    // Only the Excel type keeps the split form.
                    if (exportType == SAPExportTypes.Excel)
                        excelInfoTypeFormats.Add(infotype, line.Split(';'));
                }
            }
            lunchInfoType = SettingsRepository.GetValue("SAPExportLunchInfoType", string.Empty);
            lunchCode = SettingsRepository.GetValue("SAPExportLunchCode", string.Empty);
            driveInfoType = SettingsRepository.GetValue("SAPExportDriveInfoType", string.Empty);
            driveCode = SettingsRepository.GetValue("SAPExportDriveCode", string.Empty);
            stimulationInfoType = SettingsRepository.GetValue("SAPExportStimulationInfoType", string.Empty);
            stimulationCode = SettingsRepository.GetValue("SAPExportStimulationCode", string.Empty);
            decimalSeparator = SettingsRepository.GetValue("SAPDecimalSeparator", ",");
            // Trimmed so it matches the trimmed info types compared in Generate.
            addonsInfoType = SettingsRepository.GetValue("SAPExportAddonsInfoType", string.Empty).Trim();

            // By default only holidays stop absence runs, sickness runs pass weekends and
            // holidays, and sickness starts are not separated.
            separateSicknesIntervals = SettingsRepository.GetValue("SAPExportSeparateSicknessIntervals", false);
            holidayStopsSicknessIntervals = SettingsRepository.GetValue("SAPExportHolidayStopsSicknessIntervals", false);
            weekendStopsSicknessIntervals = SettingsRepository.GetValue("SAPExportWeekendStopsSicknessIntervals", false);
            holidayStopsAbsenceIntervals = SettingsRepository.GetValue("SAPExportHolidayStopsAbsenceIntervals", true);
            weekendStopsAbsenceIntervals = SettingsRepository.GetValue("SAPExportWeekendStopsAbsenceIntervals", false);
        }
    }
}
