/*
 * Builds a custom time-attendance report for a list of users over a date range, driven by a report
 * definition in INI form that is loaded by id. GenerateReport reads the definition through
 * LoadReportConfig and opens the output: a text stream for CSV and XML, or an in-memory GemBox
 * workbook for Spreadsheet. It then writes document headers and calls AddUserDataToReport for each
 * time-attendance user. For each user, statistic sums come from ReportStatFormulaCalculator and
 * are written either as one block per user (Month mode) or as one row per day (Day mode), with
 * optional statistic intervals and month sums. Row and column cursors, the shared export handler
 * and the template ranges are instance fields, so the helpers rely on being called in this order.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.eVem.DTO;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using TimeZone = Fentevo.Domain.TimeZone;
using Fentevo.Domain.TA;
using Nini.Ini;
using Fentevo.Application.Reports.Lunch;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.FentevoLib.Translations;




namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Keeps the settings read from the report definition, together with the row, column and page
    /// cursors that change as users are written. Most helpers read or move these fields instead of
    /// taking parameters, so the order of calls inside GenerateReport and AddUserDataToReport
    /// matters.
    /// </summary>
    public class CustomReportGenerator
    {
        private ReportCreatorInfo creatorInfo;
        /// <summary>
        /// Shared logger; every method that logs entry or exit writes through this instance.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Language passed to the translation lookups for headers and totals, and to the lunch data
        /// query.
        /// </summary>
        private string reportLang = CodeksConfigManager.codeksDefaultLanguage;

        #region config properties
        private IniDocument reportIni;
        /// <summary>
        /// One shared SmartExportDataHandler instance. Every write first sets Line, Minutes, Days
        /// and related properties on it and then calls FillData or SetSpreadsheetCell. Values left
        /// over from a previous write stay in place unless they are overwritten, which is why many
        /// callers reset Minutes, Days or Line first.
        /// </summary>
        private SmartExportDataHandler SE;
        private ReportModeType reportMode;
        private ReportFormatType reportFormat;
        private string reportFile;
        /// <summary>
        /// ExportZeroDays and ExportZeroAny are read by CheckPrintZeroValue. ExportTimeCuts turns
        /// on the extra time-cut pass in Month mode.
        /// </summary>
        private bool ExportZeroDays;
        private bool ExportZeroHours;
        private bool ExportZeroAny;
        private bool ExportTimeCuts;

        /// <summary>
        /// Text writer over reportFileStream, used for CSV and for XML without a stylesheet. In XML
        /// mode with XSLT it is not created, and bytes are written straight to reportFileStream
        /// instead.
        /// </summary>
        private TextWriter report;
        private FileStream reportFileStream;
        /// <summary>
        /// Encoding for the text writer and the raw byte writes. When ExportEncoding is not set in
        /// the definition, it comes from the TA export charset setting.
        /// </summary>
        private Encoding exportEncoding;

        /// <summary>
        /// Line format used for any statistic that has no more specific format. defaultCalcValLine
        /// is the fallback for calculated values and falls back to this one in turn.
        /// </summary>
        private string defaultLine;
        private string defaultCalcValLine;

        /// <summary>
        /// When true in Spreadsheet format, a line format is split on splitLineColsSeparator and
        /// each part goes into its own adjacent cell (see GetSplitedExportLines and WriteStatData).
        /// </summary>
        private bool splitLineToCells = false;
        private string splitLineColsSeparator;
        /// <summary>
        /// Trimmed prefix line that is written once before a user's days in CSV Day mode.
        /// </summary>
        private string userPrefixLine;
        /// <summary>
        /// Stylesheet text taken from everything after the [XSLT] marker in the definition. When it
        /// is not blank, XML output is produced by XSLUserDataTransform for each user.
        /// </summary>
        private string xslt = string.Empty;

        /// <summary>
        /// Document used only by the ExcelXML format. TableNode and columnNode are kept so
        /// GenerateReport can set the final row and column counts once all rows exist.
        /// </summary>
        private XmlDocument reportXML;
        private XmlElement TableNode;
        private XmlElement columnNode;
        /// <summary>
        /// Number of rows allocated so far in the output, used as the next free row by
        /// CreateExcelXMLRow. For ExcelXML it starts at 1 because row Index attributes are
        /// one-based.
        /// </summary>
        private int XMLRowCount;
        const string xmlns = "urn:schemas-microsoft-com:office:spreadsheet";
        const string xmlns_o = "urn:schemas-microsoft-com:office:office";
        const string xmlns_x = "urn:schemas-microsoft-com:office:excel";
        const string xmlns_ss = "urn:schemas-microsoft-com:office:spreadsheet";
        /// <summary>
        /// Users that share one page block side by side. xmlUsersPerPageCount counts the users
        /// already placed in the current block; LoadReportConfig starts it at the maximum plus one,
        /// so the first user always opens a new block.
        /// </summary>
        private int xmlMaxUsersPerPage;
        private int xmlUsersPerPageCount = 0;
        /// <summary>
        /// Row index of the current header row. Day-mode rows are placed relative to it, and
        /// InsertTemplate moves it down for each later user.
        /// </summary>
        private XmlElement currentXmlHeaderRow;
        private int currentXmlHeaderRowIndex;
        private bool isSetCurrentXmlHeaderRowIndex = false;
        /// <summary>
        /// Column shift for the current user when several users share a page, increased after each
        /// user by the number of columns they used. xmlSumColumnOffset is the one-based position of
        /// the first summed column, computed in LoadReportConfig.
        /// </summary>
        private int xmlColumnOffset = 0;
        private int xmlSumColumnOffset = 0;
        /// <summary>
        /// When set, XML output is wrapped in an element with this name. It is opened in
        /// WriteDocumentHeaders and closed at the end of GenerateReport.
        /// </summary>
        private string XMLRootElementName = string.Empty;
        private XmlNode currentXmlSumRow;
        private int currentXmlSumRowIndex;
        /// <summary>
        /// Sum rows shared by all users on a multi-user page, keyed by statistic name. Each value
        /// holds the row index and the row node, so every user writes their total for a statistic
        /// into the same row.
        /// </summary>
        private Dictionary<string, KeyValuePair<int, XmlNode>> xmlSumRows;

        /// <summary>
        /// currentUserColumnIndex indexes the column-name list being walked. currentUserColumnPos
        /// is the output position, which in Day mode skips the "!" columns that are left out.
        /// </summary>
        private int currentUserColumnIndex = 0;
        private int currentUserColumnPos = 0;

        /// <summary>
        /// Rows used by the current user's block, counted from the header row.
        /// maxCurrentUserRowIndex is the deepest row reached, and the next day's row is placed
        /// there.
        /// </summary>
        private int currentUserRowIndex = 0;
        private int maxCurrentUserRowIndex = 0;


        /// <summary>
        /// Writes every configured column of a statistic on a line of its own, with each column
        /// using its own line format (see WriteStatData). In Day mode it also forces one line per
        /// value.
        /// </summary>
        private bool dayStatPerLine = false;

        private bool ExportColumnHeaders = false;
        private bool ExportUserHeaders = false;
        private bool ExportPageHeaders = false;

        private bool ExportMonthSums = false;

        /// <summary>
        /// Day mode can merge consecutive days of the same statistic into one output line. The
        /// flags decide whether weekends and holidays are skipped and whether intervals are also
        /// split by eBol document. statIntervals holds the intervals still open for the current
        /// user.
        /// </summary>
        private bool ExportStatsIntervals = false;
        private bool ExportStatsIntervalsIgnoreWeekendHoliday = false;
        private bool ExportStatsIntervalsWithEBol = false;
        private List<StatInterval> statIntervals = new List<StatInterval>();

        /// <summary>
        /// When true, extra entry and exit times from split worktimes are added under the EntryTime
        /// and ExitTime columns in single-user Day mode.
        /// </summary>
        private bool PrintAdditionalEntryExits = true;
        double wsPrintMarginLeft = 0.0;
        double wsPrintMarginRight = 0.0;
        double wsPrintMarginTop = 0.0;
        double wsPrintMarginBottom = 0.0;

        private PageOrientation pageOrientation = PageOrientation.Portrait;
        private bool printGridlines = true;

        /// <summary>
        /// Font size for the s68 style, plus the header style name: s68 normally, or s69 (rotated
        /// text) when HeaderStyle is VERTICAL.
        /// </summary>
        private int xmlFontSize;
        private string cHeaderStyle;

        /// <summary>
        /// Width for header columns, where -1 means autofit. xmlColumnsOrder is the raw setting;
        /// slXMLColumnsOrder is its expanded list; slSumColumnsOrder starts as a copy and gains the
        /// names parsed from the template; columnsOrderLines holds one column list per template
        /// DATAROW row.
        /// </summary>
        private int xmlColumnWidth;
        private string xmlColumnsOrder;
        private List<string> slXMLColumnsOrder;
        private List<string> slSumColumnsOrder;
        private List<List<string>> columnsOrderLines;

        /// <summary>
        /// Line formats keyed by statistic name, by statistic InfoType, by InfoType for sickness
        /// statistics, and by statistic group name. GetExportLine looks them up in that order.
        /// </summary>
        Dictionary<string, string> statLineFormats;
        Dictionary<string, string> statInfotypeLineFormats;
        Dictionary<string, string> statInfotypeSickLineFormats;
        Dictionary<string, string> statGroupLineFormats;

        /// <summary>
        /// UserHeaderLine_ settings keyed by their full key, kept sorted so CSV user headers come
        /// out in key order.
        /// </summary>
        SortedDictionary<string, string> userHeaderLines;
        private string departmentCode = null;
        /// <summary>
        /// Default passage ids of the departments matching departmentCode, passed to every
        /// attendance-data query. It stays null when no department filter is given.
        /// </summary>
        private List<int> passageIds = null;

        private string companyName;
        private string companyAddress;


        private string xmlReportTitle;

        private bool PredictWorktime = false;
        #endregion

        /// <summary>
        /// Dictionary of sums for cotain statistics in formulas of calculated values 
        /// Key = Name of formula,
        /// Value = String representation of statistic formula
        /// </summary>
        private Dictionary<string, string> statFormulasDict;
        /// <summary>
        /// Report-level sums for the current user. It is passed by ref to
        /// CalculateStatisticDictFormulas on every call and is reset only at the start of a user
        /// (and once more before the Day loop), and WriteUserSums reads it for totals.
        /// </summary>
        private Dictionary<string, UserStatisticSum> currentUserReportStatSums = new Dictionary<string, UserStatisticSum>();

        /// <summary>
        /// Created in GenerateReport after LoadReportConfig, because it needs the formulas, enabled
        /// calculated values and column order read there.
        /// </summary>
        private ReportStatFormulaCalculator formulaCalculator;
        /// <summary>
        /// Navigator over the user's worktimes for the whole period. Day mode reuses it for per-day
        /// lookups, interval starts and eBol documents.
        /// </summary>
        private TAWorktimesNavigator currentUserTANavigator;
        /// <summary>
        /// Attendance data for the current scope: the whole period in Month mode, or a single day
        /// inside the Day loop. currentUserMonthTAData always keeps the whole-period data, so month
        /// sums can be written after the Day loop.
        /// </summary>
        private UserAttendanceData currentUserTAData;
        /// <summary>
        /// Statistic sums for the current scope, keyed by name. PrepareStatsDictionary fills it,
        /// drive-route sums are added to it, and formulas extend it.
        /// </summary>
        private Dictionary<string, UserStatisticSum> dictUsersStatSums;
        private UserAttendanceData currentUserMonthTAData;
        private LunchUserContainer currentUserLunchData;

        /// <summary>
        /// Number of consecutive template rows copied per user in Month mode: the rows from the
        /// first to the last row containing %%DATAROW, or 1 without a template.
        /// </summary>
        private int dataRowCount = 1;
        private DateTime periodStart;
        private DateTime periodEnd;

        /// <summary>
        /// Names left out of sum rows in WriteUserSums, because they hold times or day numbers
        /// rather than amounts.
        /// </summary>
        List<string> notSumableValues;

        /// <summary>
        /// Size of the template's used range and the row and column where %%DATAROW was found. Data
        /// cells and copied rows are placed relative to these.
        /// </summary>
        private int templateWidth = 0;
        private int templateHeight = 0;
        private int templateDataRowOffset = 0;
        private int templateDataColOffset = 0;
        /// <summary>
        /// Set when the template data row holds spreadsheet formulas. Their row references are then
        /// rewritten for each copied row.
        /// </summary>
        private bool templateDataRowHasExcelFormula = false;

        private int userCount = 0;
        private int currentRow = 0;
        private int currentCol = 0;
        /// <summary>
        /// Template markers. %%DATAROW marks data rows, %%STATDATA(name) and %%SUMDATA(name) mark
        /// statistic and sum cells, and %%{ marks cells that are filled once per template copy.
        /// </summary>
        public static string cmdPrefix = "%%";
        public static string cmdDataRow = cmdPrefix + "DATAROW";
        /// <summary>
        /// Row token inside template formulas. LoadReportConfig replaces it with the private
        /// placeholder token, and CopyGemBoxCellProperties replaces that token with the one-based
        /// output row; for example, output row index 14 becomes 15.
        /// </summary>
        public static string cmdCurrentRow = "999999";
        private static string cmdCurrentRowHolder = "ŽŽ99ŽŽ";
        public static string cmdStatData = cmdPrefix + "STATDATA";
        public static string cmdSumData = cmdPrefix + "SUMDATA";

        /// <summary>
        /// List of configured names of calculated values that are exported
        /// </summary>
        private List<string> exportedCalcValues;
        /// <summary>
        /// Maps each calculated-value key to the name it is exported under, and is passed to
        /// ReportStatFormulaCalculator. Keys set to an empty value are left out, except MustWork
        /// and ComparativeMustWork.
        /// </summary>
        private Dictionary<string, string> enabledCalcValues;

        /// <summary>
        /// Header columns set to autofit. They are autofitted again by AutoFitColumns at the end,
        /// once the data is in place.
        /// </summary>
        List<int> autoFitColumns = new List<int>();

        bool csvAlwaysQuoteValues = false;

        /// <summary>
        /// Places used for drive-route columns. Both collections stay empty unless haveLicense(7,
        /// 14) is true.
        /// </summary>
        List<Place> driveRouteLocations;
        Dictionary<string, UserDriveRouteSummary> driveRouteSummarys;

        /// <summary>
        /// Output workbook and its one worksheet for Spreadsheet format. userSpreadsheetTemplate is
        /// the loaded template file, which is read from but never saved.
        /// </summary>
        private ExcelFile spreadsheetDoc;
        private ExcelWorksheet workSheet;
        private ExcelFile userSpreadsheetTemplate;
        /// <summary>
        /// currentUserCells covers the template copy for the current block; InsertTemplate and
        /// WriteUserSums search it for markers. templateCells covers the template's used range, and
        /// templateDataRowCells covers its data rows.
        /// </summary>
        private CellRange currentUserCells;
        private CellRange templateCells;
        private ExcelRow templateDataRow;
        private CellRange templateDataRowCells;

        private bool useSpreadsheetTemplate = false;

        /// <summary>
        /// Only the first character of CsvValueSeparator is used. It is also the separator for CSV
        /// output saved through the workbook.
        /// </summary>
        private char csvValueSeparator;

        /// <summary>
        /// Output formats. LoadReportConfig reads "txt" as CSV and turns ExcelXML into Spreadsheet.
        /// </summary>
        private enum ReportFormatType
        {
            CSV = 0,
            ExcelXML = 1,
            XML = 2,
            Spreadsheet = 3,
        }

        /// <summary>
        /// Month writes one block per user for the whole period; Day writes one row per day for
        /// each user.
        /// </summary>
        private enum ReportModeType
        {
            Month = 0,
            Day = 1,
        }

        /// <summary>
        /// Only sets up empty collections. Everything that comes from the definition is loaded by
        /// LoadReportConfig when GenerateReport runs.
        /// </summary>
        public CustomReportGenerator(ReportCreatorInfo creatorInfo)
        {
            this.creatorInfo = creatorInfo;

            notSumableValues = new List<string> { "DayNumber", "EntryTime", "ExitTime", "EventEntryTime", "EventExitTime" };
            exportedCalcValues = new List<string>();
            enabledCalcValues = new Dictionary<string, string>();
            SE = new SmartExportDataHandler();
            currentUserReportStatSums = new Dictionary<string, UserStatisticSum>();
            xmlSumRows = new Dictionary<string, KeyValuePair<int, XmlNode>>();

        }

        /// <summary>
        /// Report generation
        /// </summary>
        /// <param name="reportId">report ID</param>
        /// <param name="users">ta_Users collection</param>
        /// <param name="start">start of period</param>
        /// <param name="stop">enf od period</param>
        /// <returns></returns>
        public string GenerateReport(int reportId, List<User> users, DateTime start, DateTime stop, bool pPredictWorktime, string pDepartmentCode)
        {
            log.LogMessage(Message.MethodExited, "IN", "", "GenerateReport");

            // Period, department filter and prediction flag are stored in fields before the
            // configuration is loaded, because the helpers read them from there.
            periodStart = start;
            periodEnd = stop;
            departmentCode = pDepartmentCode;
            PredictWorktime = pPredictWorktime;

            // Must run before everything else: it sets the format, encoding, column order and
            // formulas that the calculator and all writers use. It runs outside the try block, so
            // a missing [Report] section or an invalid Mode or ExportFormat reaches the caller as
            // an exception instead of being logged.
            LoadReportConfig(reportId);

            formulaCalculator = new ReportStatFormulaCalculator(statFormulasDict, enabledCalcValues, slXMLColumnsOrder);
            // Formula logging is turned on only when EnableFormulaCalculationLogging is exactly
            // "1".
            formulaCalculator.SetFormulaCalculationLogging(IniGetValueDefault(reportIni, "Report", "EnableFormulaCalculationLogging", "0") == "1" ? true : false);

            //do it once for base file, it will be compared with filter values set in ini file
            SE.PeriodFrom = start;
            SE.PeriodTo = stop;
            SE.Date = start;
            // The configured file name is set as the handler's Line and replaced by what FillData
            // returns, using the period just set on the handler. That result becomes the saved
            // file name and is also what the method returns.
            SE.Line = reportFile;
            reportFile = SE.FillData();

            // Resolves the file under the generated-reports directory. Spreadsheet output is
            // written to this path only at the end.
            string saveFile = JDirectory.GetFullPath(creatorInfo,CodeksConfigManager.GeneratedReportsDirectory, reportFile);

            dictUsersStatSums = new Dictionary<string, UserStatisticSum>();

            // Only the text-based formats open the file now; FileMode.Create replaces any existing
            // file with the same name.
            if (reportFormat != ReportFormatType.Spreadsheet)
            {
                reportFileStream = new FileStream(saveFile, FileMode.Create);
                // The text writer is skipped only for XML with an XSLT set. The finally block
                // tests the same condition before closing it.
                if (reportFormat != ReportFormatType.XML || string.IsNullOrWhiteSpace(xslt))
                    report = new StreamWriter(reportFileStream, exportEncoding);
            }

            // Any exception from header writing to saving is logged and turns the return value
            // into an empty string. The finally block still closes the streams.
            try
            {
                WriteDocumentHeaders();

                // With a department code, attendance is limited to the distinct positive default
                // passages of the matching departments.
                if (!string.IsNullOrEmpty(departmentCode))
                {
                    passageIds = DepartmentsRepository.GetDepartmentsByCode(departmentCode).Where(d => d.DefaultPassageId > 0).Select(d => d.DefaultPassageId).Distinct().ToList();
                }

                // In Month mode the template is copied once at the top of the sheet; Day mode
                // copies it once per user inside WriteExcelXMLUserHeaders. A new User is set on
                // the handler first, because no user has been processed yet when InsertTemplate
                // fills its cells through it.
                if (reportFormat == ReportFormatType.Spreadsheet && reportMode == ReportModeType.Month && useSpreadsheetTemplate)
                {
                    SE.userData = new User();
                    InsertTemplate();
                }

                // Users without time attendance are skipped. The write lock is held while one
                // user's data is read and written.
                foreach (User u in users)
                {
                    if (u.IsTimeAttendance)
                    {
                        using (u.Locker.ObjectWriteLock())
                        {
                            AddUserDataToReport(u, PredictWorktime);
                        }
                    }

                }

                // The legend comes after all users, and the autofit is repeated now that the data
                // cells exist.
                WriteLegend();
                AutoFitColumns();

                // For ExcelXML the placeholder sizes set in WriteExcelXMLReportHeaders are
                // replaced with real ones: ExpandedRowCount is XMLRowCount + 2, so 40 rows give
                // 42, and the column count is at least 31. The text writer and stream are closed
                // before the XmlDocument is saved to the same path.
                if (reportFormat == ReportFormatType.ExcelXML)
                {
                    TableNode.SetAttribute("ExpandedRowCount", xmlns, (XMLRowCount + 2).ToString());
                    TableNode.SetAttribute("ExpandedColumnCount", xmlns, Math.Max(xmlColumnOffset + currentUserColumnIndex + 2, Math.Max(slXMLColumnsOrder.Count + 2, 31)).ToString());
                    columnNode.SetAttribute("Span", xmlns, Math.Max(xmlColumnOffset + currentUserColumnIndex + 1, Math.Max(slXMLColumnsOrder.Count + 1, 30)).ToString());
                    report.Close();
                    reportFileStream.Close();
                    reportXML.Save(saveFile);
                }
                // Closes the root element opened in WriteDocumentHeaders.
                if (reportFormat == ReportFormatType.XML && !string.IsNullOrWhiteSpace(XMLRootElementName))
                    WriteLine("</" + XMLRootElementName + ">");
                if (reportFormat == ReportFormatType.Spreadsheet)
                {
                    // Calculate evaluates template formulas before saving. A file name ending in
                    // .csv is saved as CSV with the configured separator and smart quoting; any
                    // other extension is saved in the format GemBox picks from it.
                    spreadsheetDoc.Calculate();
                    if (Path.GetExtension(reportFile).ToLowerInvariant() == ".csv")
                    {
                        GemBox.Spreadsheet.CsvSaveOptions sOptions = new GemBox.Spreadsheet.CsvSaveOptions(csvValueSeparator);
                        sOptions.QuoteMode = GemBox.Spreadsheet.CsvQuoteMode.SmartQuote;
                        spreadsheetDoc.Save(saveFile, sOptions);
                    }
                    else
                        spreadsheetDoc.Save(saveFile);
                }
            }
            catch (Exception e)
            {
                log.LogMessage(Message.UnexpectedError, "Unexpected error generating report", "", "GenerateReport", e, (int)EventLogEntryType.Error);
                // An empty return value tells the caller that no report was produced.
                reportFile = String.Empty;
            }
            finally
            {
                if (reportFormat != ReportFormatType.Spreadsheet)
                {
                    // The same condition as when the writer was created, so report is closed only
                    // where it exists.
                    if (reportFormat != ReportFormatType.XML || string.IsNullOrWhiteSpace(xslt)) report.Close();
                    reportFileStream.Close();
                }
            }
            log.LogMessage(Message.MethodExited, "OUT", "", "GenerateReport");

            return reportFile;
        }
        #region reportheaderconfig
        private void LoadReportConfig(int reportId)
        {
            // Reads the stored definition, splits off any XSLT and parses the rest as an INI
            // document. It then copies every [Report] setting into fields, expands column-order
            // keywords, parses the spreadsheet template and collects the per-statistic line
            // formats.
            log.LogMessage(Message.MethodExited, "IN", "", "LoadReportConfig");

            Domain.TA.CustomReport rInfo = CustomReportsRepository.Get(reportId);

            // Only checks that the text contains "[Report]". Later reads of Sections["Report"]
            // rely on that section existing.
            if (!rInfo.ReportDefinition.Contains("[Report]"))
            {
                throw new System.Exception("[Report] section of custom report definition is missing");
            }

            // Fresh dictionaries on each load, so formats added while expanding columns and
            // parsing the template start empty.
            statLineFormats = new Dictionary<string, string>();
            statInfotypeLineFormats = new Dictionary<string, string>();
            statInfotypeSickLineFormats = new Dictionary<string, string>();
            statGroupLineFormats = new Dictionary<string, string>();
            userHeaderLines = new SortedDictionary<string, string>();
            statFormulasDict = new Dictionary<string, string>();
            columnsOrderLines = new List<List<string>>();

            // Drive-route columns exist only with this license check. Both queries keep
            // time-attendance places that have a place code, and the summaries get one entry per
            // distinct code.
            if (CodeksConfigManager.haveLicense(7, 14))
            {
                driveRouteLocations = PlacesRepository.All().Where(p => p.isTimeAttendance && !string.IsNullOrEmpty(p.PlaceCode)).ToList();
                driveRouteSummarys = PlacesRepository.All().Where(p => p.isTimeAttendance && !string.IsNullOrEmpty(p.PlaceCode)).Select(p => p.PlaceCode).Distinct().ToDictionary(k => k, e => new UserDriveRouteSummary());
            }
            else
            {
                driveRouteLocations = new List<Place>();
                driveRouteSummarys = new Dictionary<string, UserDriveRouteSummary>();
            }

            string reportIniContents = rInfo.ReportDefinition;

            // Everything after the six-character "[XSLT]" marker becomes the stylesheet, and only
            // the text before it is parsed as INI. For example,
            // "[Report]...[XSLT]<xsl:stylesheet..." gives xslt "<xsl:stylesheet...".
            if (reportIniContents.Contains("[XSLT]"))
            {
                xslt = reportIniContents.Substring(reportIniContents.IndexOf("[XSLT]") + 6);
                reportIniContents = reportIniContents.Substring(0, reportIniContents.IndexOf("[XSLT]"));
            }
            StringReader stringReader = new StringReader(reportIniContents);
            reportIni = new IniDocument();
            // Samba-style INI parsing is what the definition text is loaded with.
            reportIni.FileType = IniFileType.SambaStyle;
            reportIni.Load(stringReader);


            companyName = IniGetValueDefault(reportIni, "Report", "CompanyName", CodeksConfigManager.CompanyName);
            companyAddress = IniGetValueDefault(reportIni, "Report", "CompanyAddress", CodeksConfigManager.CompanyAddress);            

            xmlReportTitle = IniGetValueDefault(reportIni, "Report", "XMLReportTitle", "");

            // When DecimalSeparator is absent, the handler keeps its current separator.
            SE.DecimalSeparator = IniGetValueDefault(reportIni, "Report", "DecimalSeparator", SE.DecimalSeparator);

            // Path.GetFileName drops any directory part of the configured name, so only a file
            // name reaches JDirectory.GetFullPath; the default is "CustomReport_".
            reportFile = Path.GetFileName(IniGetValueDefault(reportIni, "Report", "File", "CustomReport_"));

            string enumValStr = IniGetValueDefault(reportIni, "Report", "Mode", "month").ToLowerInvariant();
            // Enum.Parse ignores case but throws on an unknown value, for example "week".
            reportMode = (ReportModeType)Enum.Parse(typeof(ReportModeType), enumValStr, true);

            enumValStr = IniGetValueDefault(reportIni, "Report", "ExportFormat", "csv").ToLowerInvariant();
            // "txt" is accepted as another name for CSV. A requested ExcelXML format is then built
            // as Spreadsheet.
            if (enumValStr.ToLower() == "txt") enumValStr = "csv";
            reportFormat = (ReportFormatType)Enum.Parse(typeof(ReportFormatType), enumValStr, true);
            if (reportFormat == ReportFormatType.ExcelXML) reportFormat = ReportFormatType.Spreadsheet;

            csvValueSeparator = ';';
            // The value is lowercased and only its first character is kept, so "," gives ',' and
            // an empty or blank value keeps ';'.
            string csvValueSeparatorStr = IniGetValueDefault(reportIni, "Report", "CsvValueSeparator", ";").ToLowerInvariant();
            if (!string.IsNullOrWhiteSpace(csvValueSeparatorStr))
            {
                csvValueSeparator = csvValueSeparatorStr[0];
            }
            csvAlwaysQuoteValues = false;
            // CsvAlwaysQuoteValues is on only when set to exactly "1", like every flag read this
            // way.
            csvAlwaysQuoteValues = IniGetValueDefault(reportIni, "Report", "CsvAlwaysQuoteValues", "0") == "1" ? true : false;

            ExportZeroDays = IniGetValueDefault(reportIni, "Report", "ExportZeroDays", "0") == "1" ? true : false;
            // ExportZeroAny defaults to "1" while ExportZeroDays defaults to "0", so by default
            // only values that are zero in both minutes and count are suppressed.
            ExportZeroAny = IniGetValueDefault(reportIni, "Report", "ExportZeroAny", "1") == "1" ? true : false;

            ExportTimeCuts = IniGetValueDefault(reportIni, "Report", "ExportTimeCuts", "0") == "1" ? true : false;

            // Read directly rather than through IniGetValueDefault, so an absent key and an empty
            // value both fall back to the TA export charset.
            string encoding = reportIni.Sections["Report"].GetValue("ExportEncoding");
            if (string.IsNullOrEmpty(encoding))
            {
                exportEncoding = SettingsRepository.TAExportsCharSet;
            }
            else
            {
                exportEncoding = JUtils.GetEncoding(encoding);
            }

            // The page counter starts one above the maximum, so the first user's header check
            // (count >= max) opens a new block; with the default of 1 it starts at 2.
            xmlMaxUsersPerPage = Convert.ToInt32(IniGetValueDefault(reportIni, "Report", "XMLMaxUsersPerPage", "1"));
            xmlUsersPerPageCount = xmlMaxUsersPerPage + 1;
            xmlFontSize = Convert.ToInt32(IniGetValueDefault(reportIni, "Report", "XMLFontSize", "6"));
            cHeaderStyle = "s68";
            if (IniGetValueDefault(reportIni, "Report", "HeaderStyle", "").ToUpperInvariant() == "VERTICAL") cHeaderStyle = "s69";

            // AUTOFIT gives -1 (autofit) except for ExcelXML, where it gives a fixed 21. Any other
            // value must be an integer, or Convert.ToInt32 throws and loading fails.
            string columnWidth = IniGetValueDefault(reportIni, "Report", "XMLColumnWidth", "AUTOFIT");
            if (columnWidth.ToUpperInvariant().Trim() == "AUTOFIT" && reportFormat != ReportFormatType.ExcelXML)
                xmlColumnWidth = -1;
            else if (columnWidth.ToUpperInvariant().Trim() == "AUTOFIT" && reportFormat == ReportFormatType.ExcelXML)
                xmlColumnWidth = 21;
            else
                xmlColumnWidth = Convert.ToInt32(columnWidth);

            ExportStatsIntervals = IniGetValueDefault(reportIni, "Report", "ExportStatsIntervals", "0") == "1" ? true : false;
            ExportStatsIntervalsIgnoreWeekendHoliday = IniGetValueDefault(reportIni, "Report", "ExportStatsIntervalsIgnoreWeekendHoliday", "1") == "1" ? true : false;
            // ExportStatsIntervalsWithEBol defaults to the value of ExportStatsIntervals, so
            // turning on intervals also turns on eBol splitting unless the definition says
            // otherwise.
            string defaultExportStatsIntervalsWithEBol = ExportStatsIntervals ? "1" : "0";
            ExportStatsIntervalsWithEBol = IniGetValueDefault(reportIni, "Report", "ExportStatsIntervalsWithEBol", defaultExportStatsIntervalsWithEBol) == "1" ? true : false;

            // Overwrites the flag that GenerateReport stored from its argument before calling this
            // method, so AddUserDataToReport receives the definition's value (default "0").
            PredictWorktime = IniGetValueDefault(reportIni, "Report", "PredictWorktime", "0") == "1" ? true : false;

            // XMLColumnsOrder is split on ';' with empty entries dropped, and keywords are
            // expanded in place in the loop below.
            xmlColumnsOrder = IniGetValueDefault(reportIni, "Report", "XMLColumnsOrder", "");
            char[] charSeparators = new char[] { ';' };
            List<int> toDeleteColumns = new List<int>();

            //convert this.xmlColumnsOrder to this.slXMLColumnsOrder
            slXMLColumnsOrder = new List<string>(xmlColumnsOrder.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries));
            // Keywords add their names to the end of the list, not at the keyword's position, and
            // the keyword's index is recorded for removal. The loop bound is read again on each
            // pass, so the added names are visited too but match no case. For example,
            // "DayNumber;STATISTICS;DaySum" ends as DayNumber, DaySum and then every statistic
            // name.
            for (int i = 0; i < slXMLColumnsOrder.Count; i++)
            {
                switch (slXMLColumnsOrder[i].ToUpperInvariant())
                {
                    // ALL adds every statistic and then every time-cut interval, with time cuts
                    // prefixed by "!". Day-mode writers and headers skip "!" columns when several
                    // users share a page.
                    case "ALL":
                        toDeleteColumns.Add(i);
                        foreach (Statistic stat in StatisticsRepository.GetAll())
                            slXMLColumnsOrder.Add(stat.Name);
                        foreach (Interval tc in TimetablesRepository.GetAllIntervals())
                            if (tc.Type == IntervalTypes.TimeCut)
                                slXMLColumnsOrder.Add("!" + tc.Name);
                        break;
                    case "STATISTICS":
                        toDeleteColumns.Add(i);
                        foreach (Statistic stat in StatisticsRepository.GetAll())
                            slXMLColumnsOrder.Add(stat.Name);
                        break;
                    case "EXPORTABLESTATISTICS":
                        toDeleteColumns.Add(i);
                        foreach (Statistic stat in StatisticsRepository.GetAll())
                            if (stat.Export)
                                slXMLColumnsOrder.Add(stat.Name);
                        break;
                    case "TIMECUTS":
                        toDeleteColumns.Add(i);
                        foreach (Interval tc in TimetablesRepository.GetAllIntervals())
                            if (tc.Type == IntervalTypes.TimeCut)
                                slXMLColumnsOrder.Add("!" + tc.Name);
                        break;
                    case "EXPORTABLESTATISTICSANDTIMECUTS":
                        toDeleteColumns.Add(i);
                        foreach (Statistic stat in StatisticsRepository.GetAll())
                            if (stat.Export)
                                slXMLColumnsOrder.Add(stat.Name);
                        foreach (Interval tc in TimetablesRepository.GetAllIntervals())
                            if (tc.Type == IntervalTypes.TimeCut)
                                slXMLColumnsOrder.Add("!" + tc.Name);
                        break;
                    // Adds, for each place code, a count column and a distance column with fixed
                    // line formats, plus a formula entry for the count column; total and
                    // public-transport columns follow. Without the license only the keyword itself
                    // is removed.
                    case "DRIVEROUTEDATA":
                        toDeleteColumns.Add(i);
                        if (!CodeksConfigManager.haveLicense(7, 14)) break;
                        foreach (string pCode in driveRouteSummarys.Keys)
                        {
                            slXMLColumnsOrder.Add("DriveRoute_Count_" + pCode);
                            statLineFormats["DriveRoute_Count_" + pCode] = "{DAYS()3.0}";
                            statFormulasDict["DriveRoute_Count_" + pCode] = "{SUM()+DriveRoute_" + pCode + ";}";
                            slXMLColumnsOrder.Add("DriveRoute_" + pCode);
                            statLineFormats["DriveRoute_" + pCode] = "{DISTANCE()8.3}";
                        }
                        slXMLColumnsOrder.Add("DriveRoute_PTCost");
                        statLineFormats["DriveRoute_PTCost"] = "{DISTANCE()8.3}";
                        slXMLColumnsOrder.Add("DriveRoute_Count_Total");
                        statLineFormats["DriveRoute_Count_Total"] = "{DAYS()3.0}";
                        statFormulasDict["DriveRoute_Count_Total"] = "{SUM()+DriveRoute_Total;}";
                        slXMLColumnsOrder.Add("DriveRoute_Total");
                        statLineFormats["DriveRoute_Total"] = "{DISTANCE()8.3}";
                        break;
                    default:
                        break;
                }
            }
            if (toDeleteColumns.Count > 0)
                toDeleteColumns.OrderByDescending(x => x).ToList().ForEach(r => slXMLColumnsOrder.RemoveAt(r));

            // Copy taken before template parsing; ParseTemplateDatarow appends to it, while
            // slXMLColumnsOrder may be replaced.
            slSumColumnsOrder = new List<string>(this.slXMLColumnsOrder);

            defaultLine = reportIni.Sections["Report"].GetValue("Line");

            if (string.IsNullOrEmpty(defaultLine))
            {
                // Built-in line used when the definition has no Line: period, user id, user name,
                // statistic, days and hours.
                defaultLine = "{DATE()yyyyMM};{USER_ID()10};{USER_NAME()10};{STAT()};{DAYS()5.2};{HOURS()5.2};";
            }

            defaultCalcValLine = reportIni.Sections["Report"].GetValue("LineForCalculatedValues");

            if (string.IsNullOrEmpty(defaultCalcValLine))
            {
                // Calculated values use the default line unless LineForCalculatedValues is set.
                defaultCalcValLine = defaultLine;
            }

            userPrefixLine = IniGetValueDefault(reportIni, "Report", "UserPrefixLine", "");
            userPrefixLine = userPrefixLine.Trim();

            XMLRootElementName = IniGetValueDefault(reportIni, "Report", "XMLRootElementName", "");

            // An unparsable PageOrientation falls back to Portrait instead of throwing.
            if (!Enum.TryParse<PageOrientation>(IniGetValueDefault(reportIni, "Report", "PageOrientation", "Portrait"), out pageOrientation))
                pageOrientation = PageOrientation.Portrait;

            printGridlines = (IniGetValueDefault(reportIni, "Report", "PrintGridlines", "1") == "1" ? true : false);

            ExportUserHeaders = (IniGetValueDefault(reportIni, "Report", "ExportUserHeaders", "1") == "1" ? true : false);
            ExportPageHeaders = IniGetValueDefault(reportIni, "Report", "ExportPageHeaders", "0") == "1" ? true : false;


            ExportMonthSums = IniGetValueDefault(reportIni, "Report", "ExportMonthSums", "0") == "1" ? true : false;

            PrintAdditionalEntryExits = IniGetValueDefault(reportIni, "Report", "PrintAdditionalEntryExits", "1") == "1" ? true : false;

            // Print margins default to 0.7 when absent or not parsable.
            wsPrintMarginLeft = IniGetDoubleDefault(reportIni, "Report", "PrintMarginLeft", 0.7);
            wsPrintMarginRight = IniGetDoubleDefault(reportIni, "Report", "PrintMarginRight", 0.7);
            wsPrintMarginTop = IniGetDoubleDefault(reportIni, "Report", "PrintMarginTop", 0.7);
            wsPrintMarginBottom = IniGetDoubleDefault(reportIni, "Report", "PrintMarginBottom", 0.7);

            useSpreadsheetTemplate = IniGetValueDefault(reportIni, "Report", "UseSpreadsheetTemplate", "0") == "1" ? true : false;

            // A template is used only when the flag is on and the report has a template name.
            // Otherwise the flag is forced off, so every later check sees no template.
            if (useSpreadsheetTemplate && !String.IsNullOrWhiteSpace(rInfo.TemplateName))
            {
                GemBox.Spreadsheet.LoadOptions loadOptions;
                // The loader follows the template's extension: .ods and .xls have their own
                // options, and anything else is loaded as xlsx. Unsupported features are kept so
                // they survive the copy.
                switch (Path.GetExtension(rInfo.TemplateName).ToLower())
                {
                    case ".ods":
                        loadOptions = new GemBox.Spreadsheet.OdsLoadOptions() { PreserveUnsupportedFeatures = true };
                        break;
                    case ".xls":
                        loadOptions = new GemBox.Spreadsheet.XlsLoadOptions() { PreserveUnsupportedFeatures = true };
                        break;
                    default:
                        loadOptions = new GemBox.Spreadsheet.XlsxLoadOptions() { PreserveUnsupportedFeatures = true };
                        break;
                }
                using (MemoryStream w = new MemoryStream(rInfo.TemplateFile))
                {
                    userSpreadsheetTemplate = ExcelFile.Load(w, loadOptions);
                    log.LogMessage(Message.MethodExited, "Loaded SpreadsheetTemplate; Rows: " + userSpreadsheetTemplate.Worksheets[0].Rows.Count.ToString() + ", Columns: " + userSpreadsheetTemplate.Worksheets[0].Columns.Count.ToString(), "", "LoadReportConfig");
                }
            }
            else
            {
                useSpreadsheetTemplate = false;
            }

            splitLineToCells = IniGetValueDefault(reportIni, "Report", "SplitLineToCells", "0") == "1" ? true : false;
            splitLineColsSeparator = IniGetValueDefault(reportIni, "Report", "SplitLineColsSeparator", ";");

            dayStatPerLine = IniGetValueDefault(reportIni, "Report", "DayStatPerLine", "0") == "1" ? true : false;

            if (useSpreadsheetTemplate)
            {
                // Width and height come from the first worksheet's used range, so a last column
                // index of 7 gives a width of 8. templateCells spans that range from cell (0,0).
                templateWidth = userSpreadsheetTemplate.Worksheets[0].GetUsedCellRange(true).LastColumnIndex + 1;
                templateHeight = userSpreadsheetTemplate.Worksheets[0].GetUsedCellRange(true).LastRowIndex + 1;
                templateCells = userSpreadsheetTemplate.Worksheets[0].Cells.GetSubrangeAbsolute(0, 0, templateHeight - 1, templateWidth - 1);

                log.LogMessage(Message.MethodExited, "SpreadsheetTemplate; Template Rows: " + templateHeight.ToString() + ", Template Columns: " + templateWidth.ToString(), "", "LoadReportConfig");

                int templateDatarowRow, templateDatarowColumn;
                // Without split mode, every row from the first %%DATAROW row to the bottom of the
                // template that contains the marker is parsed. dataRowCount spans the first to the
                // last such row, so markers in rows 5 and 6 give 2 rows copied per user.
                if (templateCells.FindText(cmdDataRow, true, false, out templateDatarowRow, out templateDatarowColumn) && !splitLineToCells)
                {
                    int firstFoundDataRowIndex = templateDatarowRow;
                    int lastFoundDataRowIndex = firstFoundDataRowIndex;
                    for (int r = firstFoundDataRowIndex; r < templateHeight; r++)
                    {
                        if (userSpreadsheetTemplate.Worksheets[0].Rows[r].Cells.FindText(cmdDataRow, true, false, out int cr, out int cc))
                        {
                            lastFoundDataRowIndex = r;
                            ParseTemplateDatarow(cr, cc);
                        }
                    }
                    dataRowCount = lastFoundDataRowIndex - firstFoundDataRowIndex + 1;

                    templateDataRowCells = userSpreadsheetTemplate.Worksheets[0].Cells.GetSubrangeAbsolute(firstFoundDataRowIndex, 0, lastFoundDataRowIndex, templateWidth - 1);
                    log.LogMessage(Message.MethodExited, "SpreadsheetTemplate; Template DATAROWS: " + firstFoundDataRowIndex.ToString() + " to " + lastFoundDataRowIndex.ToString(), "", "LoadReportConfig");
                    // The first data row and its column become the offsets for data cells, and its
                    // parsed columns replace the configured column order.
                    templateDataRow = userSpreadsheetTemplate.Worksheets[0].Rows[templateDatarowRow];
                    templateDataRowOffset = templateDatarowRow;
                    templateDataColOffset = templateDatarowColumn;
                    slXMLColumnsOrder = columnsOrderLines[0];
                }
                else if (templateCells.FindText(cmdDataRow, true, false, out templateDatarowRow, out templateDatarowColumn) && splitLineToCells)
                {
                    templateCells[templateDatarowRow, templateDatarowColumn].ReplaceText(cmdDataRow, "");
                    templateDataRow = userSpreadsheetTemplate.Worksheets[0].Rows[templateDatarowRow];
                    templateDataRowCells = userSpreadsheetTemplate.Worksheets[0].Cells.GetSubrangeAbsolute(templateDatarowRow, 0, templateDatarowRow, templateWidth - 1);
                    templateDataRowOffset = templateDatarowRow;
                    templateDataColOffset = templateDatarowColumn;
                    slXMLColumnsOrder.Clear();
                }
                // Row tokens in the data row's formulas are swapped for the placeholder token
                // here, so that each copy can later insert its own row number.
                templateDataRowHasExcelFormula = templateDataRow.Cells.Any(c => !String.IsNullOrEmpty(c.Formula));
                if (templateDataRowHasExcelFormula)
                {
                    foreach (ExcelCell ec in templateDataRow.Cells.Where(c => !String.IsNullOrEmpty(c.Formula)))
                        ec.Formula = ec.Formula.Replace(cmdCurrentRow, cmdCurrentRowHolder);
                }
            }

            // Works out the one-based position of the first summed column, skipping "!" columns.
            // For "Name;!TC;Dept;DaySum", Name moves it to 2, "!TC" is skipped, Dept moves it to
            // 3, and DaySum stops it at 3.
            xmlSumColumnOffset = 1;
            if (slXMLColumnsOrder.Contains("DaySum"))
            {
                foreach (string statName in slXMLColumnsOrder)
                {
                    if (statName.StartsWith("!"))
                        continue;
                    if (statName == "DaySum")
                        break;
                    xmlSumColumnOffset++;
                }
            }
            else
            {
                // Without DaySum, the first column whose line format mentions HOURS, DAYS, MINUTES
                // or TIME decides the position. The line checked is the one at index
                // xmlSumColumnOffset - 1, and a column without its own format returns "" and never
                // stops the loop. For "UserName;Work" with Work formatted in HOURS, the position
                // ends at 2.
                foreach (string statName in slXMLColumnsOrder)
                {
                    if (statName.StartsWith("!"))
                        continue;
                    string exportLine = GetExportLine(slXMLColumnsOrder[xmlSumColumnOffset - 1], "");
                    if (exportLine.Contains("HOURS") || exportLine.Contains("DAYS") || exportLine.Contains("MINUTES") || exportLine.Contains("TIME"))
                        break;
                    xmlSumColumnOffset++;
                }
            }

            ExportColumnHeaders = IniGetValueDefault(reportIni, "Report", "ExportColumnHeaders", "0") == "1" ? true : false;
            // Day mode with user headers and no template turns column headers on, unless the
            // definition sets ExportColumnHeaders explicitly.
            if (reportMode == ReportModeType.Day && ExportUserHeaders && userSpreadsheetTemplate == null && !reportIni.Sections["Report"].Contains("ExportColumnHeaders"))
                ExportColumnHeaders = true;


            // For each calculated value: a non-empty setting adds its value to the exported names.
            // enabledCalcValues maps the key to the configured name, or to the key itself when
            // absent. A key set to an empty value is dropped, except MustWork and
            // ComparativeMustWork, which then map to their own key; for example, "MustWork=" gives
            // MustWork -> MustWork.
            foreach (string key in ReportStatFormulaCalculator.calculatedValues)
            {
                string val = IniGetValueDefault(reportIni, "Report", key, "");
                if (!string.IsNullOrEmpty(val))
                    exportedCalcValues.Add(val);

                string valName = IniGetValueDefault(reportIni, "Report", key, key);
                if (!string.IsNullOrEmpty(valName)) enabledCalcValues.Add(key, valName);
                else if (key == "MustWork" && string.IsNullOrWhiteSpace(valName))
                    enabledCalcValues.Add(key, key);
                else if (key == "ComparativeMustWork" && string.IsNullOrWhiteSpace(valName))
                    enabledCalcValues.Add(key, key);
            }



            //Load configured line formats for statistics, infotipes and groups
            foreach (string key in reportIni.Sections["Report"].GetKeys())
            {
                // Key prefixes choose the map. "Line_Work" stores a format under "Work", and a key
                // starting with "StatInfotypeLine_" does not start with "Line_", so the branches
                // do not overlap. Formula_ keys keep the name after their eight-character prefix,
                // so "Formula_Total" becomes "Total".
                if (key.StartsWith("Line_"))
                {
                    string statKey = key.Replace("Line_", "");
                    statLineFormats[statKey] = reportIni.Sections["Report"].GetValue(key);
                }
                else if (key.StartsWith("StatInfotypeLine_"))
                {
                    string statKey = key.Replace("StatInfotypeLine_", "");
                    statInfotypeLineFormats[statKey] = reportIni.Sections["Report"].GetValue(key);
                }
                else if (key.StartsWith("StatInfotypeSickLine_"))
                {
                    string statKey = key.Replace("StatInfotypeSickLine_", "");
                    statInfotypeSickLineFormats[statKey] = reportIni.Sections["Report"].GetValue(key);
                }
                else if (key.StartsWith("StatGroupLine_"))
                {
                    string statKey = key.Replace("StatGroupLine_", "");
                    statGroupLineFormats[statKey] = reportIni.Sections["Report"].GetValue(key);
                }
                else if (key.StartsWith("UserHeaderLine_"))
                {
                    // User header lines keep their full key, so their sorted order follows the key
                    // names.
                    userHeaderLines[key] = reportIni.Sections["Report"].GetValue(key);
                }
                else if (key.StartsWith("Formula_"))
                {
                    string statKey = key.Substring(8);
                    statFormulasDict[statKey] = reportIni.Sections["Report"].GetValue(key);
                }
            }

            // Any exported calculated value without a format of its own gets the Line_ setting for
            // its name, or LineForCalculatedValues. Since Line_ keys were already loaded above,
            // this mostly fills in the fallback.
            foreach (string key in ReportStatFormulaCalculator.calculatedValues)
            {
                string val = IniGetValueDefault(reportIni, "Report", key, "");
                if (!string.IsNullOrEmpty(val) && !statLineFormats.ContainsKey(val))
                {
                    //No Line exists, try to get value from normal Line or create a new Line
                    statLineFormats[val] = IniGetValueDefault(reportIni, "Report", "Line_" + val, defaultCalcValLine);
                }
            }
        }


        private void ParseTemplateDatarow(int idxRow, int idxCol)
        {
            // Turns one template data row into column names and line formats. Each of
            // templateWidth cells from idxCol adds a name to a new list, which is appended to
            // columnsOrderLines, and a sum name to slSumColumnsOrder. Generated names carry the
            // index of this line, so cell 3 of the second parsed row becomes "COL_DATA_3_1".
            log.LogMessage(Message.MethodEntered, "IN", "", "ParseTemplateDatarow " + idxRow.ToString() + ", " + idxCol.ToString());
            // Removes the marker first, so the marker cell is read below with the text that is
            // left.
            templateCells[idxRow, idxCol].ReplaceText(cmdDataRow, "");
            List<string> parsedTemplateDataRowColumnNames = new List<string>();
            for (int r = 0; r < templateWidth; r++)
            {
                // Empty cells become "EMPTY" with an {EMPTY()} format; the null check comes before
                // Value.ToString().
                if (userSpreadsheetTemplate.Worksheets[0].Cells[idxRow, (idxCol + r)].ValueType == CellValueType.Null || String.IsNullOrWhiteSpace(userSpreadsheetTemplate.Worksheets[0].Cells[idxRow, (idxCol + r)].Value.ToString()))
                {
                    parsedTemplateDataRowColumnNames.Add("EMPTY");
                    slSumColumnsOrder.Add("EMPTY");
                    statLineFormats["EMPTY"] = "{EMPTY()}";
                }
                else if (userSpreadsheetTemplate.Worksheets[0].Cells[idxRow, (idxCol + r)].ValueType != CellValueType.String)
                {
                    string newName = "COL_DATA_" + r.ToString() + "_" + columnsOrderLines.Count.ToString();
                    parsedTemplateDataRowColumnNames.Add(newName);
                    slSumColumnsOrder.Add(newName);
                    statLineFormats[newName] = "{SKIP()}";
                }
                else
                {
                    string templateCellContent = userSpreadsheetTemplate.Worksheets[0].Cells[idxRow, (idxCol + r)].Value.ToString();
                    string lineFormat = templateCellContent;

                    string newColName = "COL_DATA_" + r.ToString() + "_" + columnsOrderLines.Count.ToString();

                    // For a text cell, the whole text is the line format unless it contains
                    // %%STATDATA(name) or %%SUMDATA(name). For
                    // "%%STATDATA(Work){HOURS()5.2}%%SUMDATA(WorkSum){HOURS()6.2}", the column is
                    // Work with "{HOURS()5.2}", and the sum column is WorkSum with "{HOURS()6.2}".
                    // An empty name in the parentheses keeps the generated one.
                    int statDataIndex = templateCellContent.IndexOf(cmdStatData);
                    int sumDataIndex = templateCellContent.IndexOf(cmdSumData);

                    if (statDataIndex >= 0)
                    {
                        int pos1 = templateCellContent.IndexOf("(", statDataIndex);
                        int pos2 = templateCellContent.IndexOf(")", pos1);
                        string colName = templateCellContent.Substring(pos1 + 1, pos2 - pos1 - 1);
                        if (!string.IsNullOrWhiteSpace(colName))
                            newColName = colName;
                        if (sumDataIndex < 0)
                            lineFormat = templateCellContent.Substring(pos2 + 1);
                        else
                        {
                            // With both markers, the statistic's format runs from after its ')' up
                            // to the %%SUMDATA marker.
                            int stopPos = sumDataIndex - pos2 - 1;
                            lineFormat = templateCellContent.Substring(pos2 + 1, stopPos);
                        }
                    }
                    parsedTemplateDataRowColumnNames.Add(newColName);
                    statLineFormats[newColName] = lineFormat;
                    string newColNameSum = newColName;
                    string lineFormatSum = lineFormat;
                    if (sumDataIndex >= 0)
                    {
                        string templateCellContentSum = templateCellContent.Substring(sumDataIndex + cmdSumData.Length);
                        int pos1 = templateCellContent.IndexOf("(", sumDataIndex);
                        int pos2 = templateCellContent.IndexOf(")", pos1);
                        string colName = templateCellContent.Substring(pos1 + 1, pos2 - pos1 - 1);
                        if (!string.IsNullOrWhiteSpace(colName))
                            newColNameSum = colName;
                        lineFormatSum = templateCellContent.Substring(pos2 + 1);
                        // A blank sum format leaves the column's own format in place under the sum
                        // name.
                        if (!String.IsNullOrWhiteSpace(lineFormatSum))
                            statLineFormats[newColNameSum] = lineFormatSum;
                    }
                    slSumColumnsOrder.Add(newColNameSum);
                    // The template cell is cleared, so copies of the data row carry no format
                    // text; output values are written into the copies instead.
                    templateCells[idxRow, (idxCol + r)].Value = "";

                }
            }
            columnsOrderLines.Add(parsedTemplateDataRowColumnNames);
        }

        private string IniGetValueDefault(IniDocument ini, string section, string key, string defualtValue = "")
        {
            // Returns the default only when the key is absent. A key present with an empty value
            // returns an empty string, which several callers treat differently from a missing key.
            if (!ini.Sections[section].Contains(key))
                return defualtValue;

            return ini.Sections[section].GetValue(key);
        }

        private double IniGetDoubleDefault(IniDocument ini, string section, string key, double defualtValue)
        {
            // Returns the default when the value is missing, empty or not a number. Parsing uses
            // the current culture, so "0,5" is read as 0.5 only where the comma is the decimal
            // separator.
            double o = defualtValue;
            string s = ini.Sections[section].GetValue(key);
            if (String.IsNullOrEmpty(s))
                return defualtValue;
            if (double.TryParse(s, out o))
                return o;
            return defualtValue;
        }
        #endregion

        private void WriteDocumentHeaders()
        {
            
            // Header writing starts from row 0 for every format.
            currentRow = 0;
            switch (reportFormat)
            {
                case ReportFormatType.CSV:
                    // CSV and Spreadsheet column headers are written once at the top in Month
                    // mode; Day mode writes them per user from WriteUserHeaders.
                    if (reportMode == ReportModeType.Month)
                        WriteColumnHeaders();
                    break;
                case ReportFormatType.XML:
                    // The declared encoding is the WebName of the export encoding, so it matches
                    // the bytes that follow. In XSLT mode WriteLine writes these as raw bytes.
                    WriteLine("<?xml version=\"1.0\" encoding=\"" + this.exportEncoding.WebName + "\"?>");
                    if (!string.IsNullOrWhiteSpace(XMLRootElementName))
                        WriteLine("<" + XMLRootElementName + ">", false);
                    break;
                case ReportFormatType.ExcelXML:
                    WriteExcelXMLReportHeaders();
                    break;
                case ReportFormatType.Spreadsheet:
                    WriteSpreadsheetReportHeaders();
                    if (reportMode == ReportModeType.Month)
                        WriteColumnHeaders();
                    break;
                default:
                    break;
            }
        }

        private bool WriteStatSumData(UserStatisticSum statSum, SmartExportDataHandler data, bool addNewLine, string style, Dictionary<string, UserStatisticSum> usersStatSums)
        {
            // Copies one statistic sum (minutes, count, name, distance and eBol document) onto the
            // shared handler before writing it with WriteStatData.
            SE.Minutes = statSum.StatSum;
            SE.Days = statSum.StatCount;
            SE.Text = statSum.Name;
            SE.StatSum = statSum;
            SE.Distance = statSum.Distance;
            SE.eBol = statSum.EBolDocument;

            return WriteStatData(statSum.Name, SE, addNewLine, style, usersStatSums);
        }


        private bool WriteStatData(string statName, SmartExportDataHandler data, bool addNewLine,string style, Dictionary<string, UserStatisticSum> usersStatSums)
        {
            // Column for the value: template column plus page offset, plus the column position
            // except in split Spreadsheet mode, where the parts are laid out from the start.
            int cellIndex = templateDataColOffset + xmlColumnOffset;
            if (!splitLineToCells || reportFormat != ReportFormatType.Spreadsheet)
                cellIndex += currentUserColumnPos;

            string line = GetExportLine(statName, defaultLine);

            // A line format containing SKIP writes nothing and returns false. Callers use that
            // result to decide whether the row moves down.
            if (line.ToUpper().Contains("SKIP")) return false;

            List<string> partLines = new List<string>();
            List<string> parts = new List<string>();

            // Minutes and days are saved because the loop below overwrites the handler for
            // dayStatPerLine parts. COL_DATA_ parts get the saved values back.
            int minutes = SE.Minutes;
            int days = SE.Days;

            // In dayStatPerLine mode there is one part per configured column, each with its own
            // format. Its values are looked up by column name in usersStatSums, or set to zero
            // when the name is absent. Otherwise the parts are the pieces of the split line.
            if (dayStatPerLine)
            {
                List<string> tmparts = slXMLColumnsOrder;
                parts = tmparts;
                slXMLColumnsOrder.ForEach(x => partLines.Add(GetExportLine(x, defaultLine)));
            }
            else
            {
                partLines = GetSplitedExportLines(line);
                partLines.ForEach(l => parts.Add("COL_DATA_"));
            }
            for (int ii = 0; ii < partLines.Count; ii++)
            {
                SE.Line = partLines[ii];
                if (parts[ii].StartsWith("COL_DATA_"))
                {
                    SE.Minutes = minutes;
                    SE.Days = days;
                }
                else
                {
                    if (usersStatSums.ContainsKey(parts[ii]))
                    {
                        SE.Minutes = usersStatSums[parts[ii]].StatSum;
                        SE.Days = usersStatSums[parts[ii]].StatCount;
                    }
                    else
                    {
                        SE.Minutes = 0;
                        SE.Days = 0;
                    }
                }

                if (reportFormat == ReportFormatType.Spreadsheet)
                {
                    // Spreadsheet cells are filled by the handler itself; styles are applied only
                    // without a template, so template formatting is kept.
                    SE.SetSpreadsheetCell(workSheet.Cells[currentRow, cellIndex]);
                    if (!useSpreadsheetTemplate && !String.IsNullOrWhiteSpace(style))
                        workSheet.Cells[currentRow, cellIndex].Style = spreadsheetDoc.Styles[style];
                }
                else WriteData(SE.FillData(), currentRow, cellIndex, 0, style, addNewLine);

                // Only split and per-line modes move to the next cell for each part. For
                // "{USER_NAME()};{HOURS()5.2}" in split mode, the two parts land in cellIndex and
                // cellIndex + 1.
                if (splitLineToCells || dayStatPerLine) 
                    cellIndex++;
            }

            // In line-per-value mode, the row moves down after the value is written.
            if (addNewLine)
            {
                currentRow++;
                if (reportFormat == ReportFormatType.Spreadsheet)
                    XMLRowCount++;

            }
            return true;

        }

        private void WriteData(object data, int nRowIndex, int nCellIndex, int nMergeAcross,string cStyle, bool addNewLine=true)
        {
            // Checks the handler's current Line, not the data being written. Callers writing plain
            // text set Line to empty first, so a SKIP left by a previous format does not hide it.
            if (SE.Line.ToUpper().Contains("SKIP")) return;
            if (reportFormat == ReportFormatType.Spreadsheet)
            {
                workSheet.Cells[nRowIndex, nCellIndex].Value = data;
                if (!useSpreadsheetTemplate && !String.IsNullOrWhiteSpace(cStyle))
                    workSheet.Cells[nRowIndex, nCellIndex].Style = spreadsheetDoc.Styles[cStyle];
                // Merges nMergeAcross cells from the target cell; a cell index of 2 with a merge
                // of 3 merges cells 2 to 4.
                if (nMergeAcross > 0)
                {
                    CellRange range = workSheet.Cells.GetSubrangeAbsolute(nRowIndex, nCellIndex, nRowIndex, nCellIndex + nMergeAcross - 1);
                    range.Merged = true;
                }
            }
            else
            {
                string strData = (string)data;
                // Text formats cast the data to a string. XSLT mode writes its encoded bytes
                // straight to the file stream, while CSV goes through the writer with or without a
                // line end.
                if (reportFormat == ReportFormatType.XML && !string.IsNullOrWhiteSpace(xslt))
                {
                    byte[] info = exportEncoding.GetBytes(strData);
                    this.reportFileStream.Write(info, 0, info.Count());
                }
                else if (reportFormat == ReportFormatType.CSV)
                {
                    if (addNewLine)
                        report.WriteLine(strData);
                    else
                        report.Write(strData);
                }
                else if (reportFormat == ReportFormatType.ExcelXML)
                {
                    string ctype = "String";
                    // An ExcelXML cell is typed Number when the line format has DAYS(), HOURS() or
                    // MINUTES() after its first character. The cell index is raised by one because
                    // the Index attribute is one-based.
                    if (SE.Line.IndexOf("DAYS()") > 0 || SE.Line.IndexOf("HOURS()") > 0 || SE.Line.IndexOf("MINUTES()") > 0)
                        ctype = "Number";
                    XmlNode RowNode = GetExcelXMLRow(nRowIndex);
                    AddXMLCellWithData(RowNode, nCellIndex + 1, nMergeAcross, cStyle, ctype, (string)data);
                }
            }
        }

        private void WriteLine(String text, bool addNewLine = true)
        {
            // Same routing as WriteData: raw encoded bytes in XSLT mode, which never get a line
            // end, otherwise the text writer.
            if (this.reportFormat == ReportFormatType.XML && !string.IsNullOrWhiteSpace(xslt))
            {
                byte[] info = exportEncoding.GetBytes(text);
                this.reportFileStream.Write(info, 0, info.Count());
            }
            else
            {
                if (addNewLine)
                    report.WriteLine(text);
                else
                    report.Write(text);
            }
        }

        /// <summary>
        /// Add user data to report. This method appends user data to report definition.
        /// </summary>
        /// <param name="userData">User</param>
        /// <returns></returns>
        private void AddUserDataToReport(User userData, bool predictWorktime)
        {
            // Builds the user's whole-period navigator, attendance data, lunch data and statistic
            // sums, then writes the user in Month or Day layout. Day layout is followed by month
            // sums, and page breaks are added as needed. The field cursors it moves carry over to
            // the next user.
            log.LogMessage(Message.MethodExited, "IN for user " + userData.LastAndFirstName, "", "AddUserDataToReport");


            bool separateLine = false;
            // Per-user sums are reset here; Day mode resets them once more before the day loop.
            currentUserReportStatSums = new Dictionary<string, UserStatisticSum>();

            dictUsersStatSums = new Dictionary<string, UserStatisticSum>();

            SE.userData = userData;
            SE.Line = defaultLine;
            SE.StatSum = null;

            // The navigator covers the whole period, and the Day loop reuses it for single-day
            // lookups.
            currentUserTANavigator = new TAWorktimesNavigator(((Fentevo.DomainMapper.FentevoObject)userData).Id, this.periodStart, this.periodEnd, true, true);
            // Whole-period data is kept in its own field, so month sums can still be written after
            // Day mode replaces currentUserTAData with single-day data.
            currentUserMonthTAData = TAUtils.GetUserAttendanceData(userData, periodStart, periodEnd, predictWorktime, currentUserTANavigator, passageIds, ExportStatsIntervalsWithEBol);

            currentUserLunchData = LunchUserSelectedMealsRepository.GetLunchDataForUser(periodStart, periodEnd, ((Fentevo.DomainMapper.FentevoObject)userData).Id, this.reportLang);


            currentUserTAData = currentUserMonthTAData;
            // Null worktimes ask for whole-period sums; the Day loop passes the day's first and
            // last worktimes instead.
            dictUsersStatSums = formulaCalculator.PrepareStatsDictionary(null, null, currentUserTANavigator, currentUserTAData, currentUserLunchData);

            SE.Date = this.periodStart;
            SE.DateTo = this.periodEnd;
            SE.MustWork = currentUserTAData.periodWorkobligation;

            // The calculator reads these fields during formula calculation, so they are set first.
            // Drive-route sums are added to dictUsersStatSums before it goes by ref to
            // CalculateStatisticDictFormulas.
            formulaCalculator.currentUserTAData = currentUserTAData;
            formulaCalculator.currentUserLunchData = currentUserLunchData;
            AddDriveRouteSummariesToUserStats();
            List<UserStatisticSum> usersChoosedFormulasCalculatedValues = formulaCalculator.CalculateStatisticDictFormulas(ref dictUsersStatSums, null,this.reportMode == ReportModeType.Day, ref currentUserReportStatSums);

            if (reportMode == ReportModeType.Month)
            {
                currentUserColumnIndex = 0;

                userCount++;

                // In XSLT mode the user's data is fetched again and transformed straight into the
                // file. The early return skips rows, sums and page breaks.
                if (reportFormat == ReportFormatType.XML && !string.IsNullOrWhiteSpace(xslt))
                {
                    this.currentUserTAData = TAUtils.GetUserAttendanceData(userData, periodStart, periodEnd, predictWorktime, currentUserTANavigator, passageIds, ExportStatsIntervalsWithEBol);
                    XSLUserDataTransform();
                    return;
                }
                separateLine = false;
                List<string> columnNamesOrder = null;
                // With no configured columns, each exported statistic, or each drive route with a
                // distance, becomes its own line, and separateLine makes every written value end
                // its line.
                if (slXMLColumnsOrder.Count == 0)
                {
                    separateLine = true;
                    columnNamesOrder = new List<string>();
                    foreach (UserStatisticSum uss in usersChoosedFormulasCalculatedValues)
                    {
                        if ((uss.Statistic != null && uss.Statistic.Export) || (uss.isDriveRoute && uss.Distance > 0))
                            columnNamesOrder.Add(uss.Name);
                    }
                }
                else
                    columnNamesOrder = new List<string>(this.slXMLColumnsOrder);

                // Before each user's copy, merges in the target rows are undone and the merged
                // ranges cleared. The data rows are then copied, with formulas pointing at this
                // row.
                if (useSpreadsheetTemplate)
                {
                    UnMergeAndClearCells(currentRow, 0, currentRow + dataRowCount, templateWidth, false);
                    CopyTemplateDatarows();
                }

                WriteUserHeaders();

                for (int iRow = 0; iRow < dataRowCount; iRow++)
                {
                    //Support for old columns definition

                    if (useSpreadsheetTemplate && !splitLineToCells)
                    {
                        // Each template data row has its own column list, taken from
                        // columnsOrderLines by row number.
                        columnNamesOrder = columnsOrderLines[iRow];
                    }

                    currentUserColumnIndex = 0;


                    for (; currentUserColumnIndex < columnNamesOrder.Count; currentUserColumnIndex++)
                    {
                        currentUserColumnPos = currentUserColumnIndex;
                        string tmpStatName = columnNamesOrder[currentUserColumnIndex];
                        Statistic stat = StatisticsRepository.FindStatisticByName(tmpStatName);
                        bool hasStat = (stat != null);
                        UserStatisticSum tmpSum = null;
                        List<UserStatisticSum> sums = new List<UserStatisticSum>();
                        // A sickness statistic in eBol mode gives one sum per eBol document,
                        // ordered by document start. Other statistics use the dictionary entry,
                        // and unknown names get an empty sum, or a calculated value when the name
                        // is one.
                        if (hasStat && ExportStatsIntervalsWithEBol && dictUsersStatSums.ContainsKey(tmpStatName))
                        {
                            if (stat.isSickness)
                            {
                                sums = currentUserTAData.StatisticSums.FindAll(x => x.Name == tmpStatName && x.EBolDocument != null).OrderBy(o => o.EBolDocument.DateStart).ToList();
                            }
                            else sums.Add(dictUsersStatSums[tmpStatName]);
                        }
                        else if (dictUsersStatSums.ContainsKey(tmpStatName)) sums.Add(dictUsersStatSums[tmpStatName]);
                        else
                        {
                            tmpSum = new UserStatisticSum();
                            tmpSum.Name = tmpStatName;
                            if (hasStat) tmpSum.Statistic = stat;
                            else if (ReportStatFormulaCalculator.calculatedValues.Contains(tmpStatName))
                            {
                                int minutes = 0;
                                int days = 0;
                                formulaCalculator.GetCalculatedValue(tmpStatName, ref minutes, ref days);

                                tmpSum.StatSum = minutes;
                                tmpSum.StatCount = days;
                            }
                            sums.Add(tmpSum);
                        }
                        foreach (UserStatisticSum ussValue in sums)
                        {
                            // Columns that are not statistics are always written, so texts and
                            // calculated values appear even when zero. Statistics must pass
                            // CheckPrintZeroValue; with defaults, zero minutes and zero count skip
                            // the cell.
                            if ((ussValue.Statistic == null && !hasStat) || CheckPrintZeroValue(ussValue.StatSum, ussValue.StatCount))
                            {
                                WriteStatSumData(ussValue, SE, separateLine, "s68", dictUsersStatSums);
                            }
                        }
                        // CSV separators go between configured columns and a line end after the
                        // last; for three columns that gives separators after columns 0 and 1 and
                        // a WriteLine after column 2.
                        if (reportFormat == ReportFormatType.CSV && slXMLColumnsOrder.Count > 0 && currentUserColumnIndex + 1 < slXMLColumnsOrder.Count && !String.IsNullOrEmpty(splitLineColsSeparator))
                            WriteData(splitLineColsSeparator, currentRow, currentUserColumnIndex,0,"",false);
                        if (reportFormat == ReportFormatType.CSV && currentUserColumnIndex + 1 == slXMLColumnsOrder.Count)
                            report.WriteLine();
                    }
                    // Multi-row templates move down between data rows but not after the last one;
                    // the final move to the next user is made below.
                    if (useSpreadsheetTemplate && dataRowCount > 1 && iRow < dataRowCount - 1)
                    {
                        currentRow++;
                        XMLRowCount++;
                    }
                }

                if (ExportTimeCuts)
                {
                    SE.StatSum = null;
                    // Time-cut sums are written under the column named "*" plus the cut name, or
                    // as their own lines when no columns are configured.
                    foreach (UserTimeCutSum tcSum in currentUserTAData.TimeCutSums)
                    {
                        if (!separateLine)
                        {
                            currentUserColumnIndex = slXMLColumnsOrder.IndexOf("*" + tcSum.Name);
                            currentUserColumnPos = currentUserColumnIndex;
                        }

                        SE.Minutes = tcSum.TimeCutSum;
                        SE.Days = tcSum.TimeCutCount;
                        SE.Text = tcSum.Name;

                        WriteStatData("*" + tcSum, SE, separateLine, "s68", dictUsersStatSums);

                    }
                }
                // Writes calculated values that are not covered by the column order;
                // WriteCalculatedValues returns at once when XMLColumnsOrder is set.
                WriteCalculatedValues(ref this.currentRow, ref separateLine);

                // In single-line mode the user's line is finished here, so the next user starts on
                // a new row.
                if (!separateLine)
                {
                    currentRow++;
                    XMLRowCount++;
                }

            }
            else if (reportMode == ReportModeType.Day)
            {
                // Day mode: headers come first, because they set the header row that each day's
                // row is placed under.
                WriteUserHeaders();
                if (reportFormat == ReportFormatType.ExcelXML || reportFormat == ReportFormatType.Spreadsheet)
                {
                    xmlUsersPerPageCount++;
                    userCount++;
                }
                statIntervals = new List<StatInterval>();
                // CSV prefix line for the user, written with zeroed values and without a line end,
                // so the first day follows on the same line.
                if (!string.IsNullOrWhiteSpace(userPrefixLine) && reportFormat == ReportFormatType.CSV)
                {
                    SE.Line = userPrefixLine;
                    SE.Minutes = 0;
                    SE.Days = 0;
                    SE.Text = string.Empty;

                    WriteData(SE.FillData(), currentRow, currentCol, 1, "s68", false);
                }

                // first_month_day stays true until the first day that is not a weekend or holiday.
                // in_month_open_interval marks a period that starts on such a day, so intervals
                // opened then look back for their real start.
                bool in_month_open_interval = false;
                bool first_month_day = true;
                currentUserReportStatSums = new Dictionary<string, UserStatisticSum>();
                dictUsersStatSums = new Dictionary<string, UserStatisticSum>();
                // Inclusive day loop; each day gets its own attendance and lunch data from the
                // period navigator.
                for (DateTime day = periodStart; day <= periodEnd; day = day.AddDays(1))
                {
                    currentUserColumnIndex = 0;
                    currentUserTAData = TAUtils.GetUserAttendanceData(userData, day, day, predictWorktime, currentUserTANavigator, passageIds, ExportStatsIntervalsWithEBol);
                    currentUserLunchData = LunchUserSelectedMealsRepository.GetLunchDataForUser(day, day, ((Fentevo.DomainMapper.FentevoObject)userData).Id, this.reportLang);

                    // The day's first and last worktimes supply the entry and exit events, loaded
                    // only when their hardware event ids are positive, along with the day's
                    // statistic.
                    Worktime inWT = currentUserTANavigator.GetDayInterval(day);
                    Worktime outWT = currentUserTANavigator.GetLastDayInterval(day);
                    SE.EventIn = null;
                    SE.EventOut = null;
                    if (inWT.EventInHweId > 0)
                    {
                        SE.EventIn = HardwareEventsRepository.Get(inWT.EventInHweId);
                    }
                    if (outWT.EventOutHweId > 0)
                    {
                        SE.EventOut = HardwareEventsRepository.Get(outWT.EventOutHweId);
                    }
                    SE.DayStat = StatisticsRepository.GetById(inWT.StatId);
                    SE.eBol = null;
                    // The eBol document, if any, is the one whose date range covers the day.
                    if (currentUserTANavigator.EBolDocuments.Count > 0)
                        SE.eBol = currentUserTANavigator.EBolDocuments.FirstOrDefault(ebol => day >= ebol.DateStart && day <= ebol.DateEnd);

                    formulaCalculator.currentUserTAData = currentUserTAData;
                    formulaCalculator.currentUserLunchData = currentUserLunchData;

                    // Per-day sums and formulas are calculated the same way as for the period, but
                    // with the day's worktimes.
                    dictUsersStatSums = formulaCalculator.PrepareStatsDictionary(inWT, outWT, currentUserTANavigator, currentUserTAData, currentUserLunchData);
                    AddDriveRouteSummariesToUserStats();

                    usersChoosedFormulasCalculatedValues = formulaCalculator.CalculateStatisticDictFormulas(ref dictUsersStatSums, null,this.reportMode == ReportModeType.Day, ref currentUserReportStatSums);

                    // RILPRE6 in CSV writes one fixed-width string per day and no columns.
                    if (this.defaultLine.ToUpperInvariant() == "RILPRE6" && reportFormat == ReportFormatType.CSV)
                    {
                        WriteData(GetRilpre6Day(), currentRow, 0, 0, "s68", false);
                    }
                    else
                    {
                        XmlNode RowNode = null;
                        // Each day goes below the deepest row the user has used so far; a header
                        // at row 10 with three rows used puts the day at row 13.
                        currentRow = currentXmlHeaderRowIndex + maxCurrentUserRowIndex;
                        RowNode = GetExcelXMLRow(currentRow);

                        bool bwd = false;
                        if (this.userSpreadsheetTemplate != null)
                        {
                            // The template data row is copied under the day without blank cells,
                            // so existing values there stay.
                            templateDataRow.Cells.CopyTo(this.workSheet, currentRow, 0, new CopyOptions() { SkipBlanks = true });
                        }
                        List<string> columnNamesOrder = null;
                        List<UserStatisticSum> usersChoosedFormulasCalculatedValuesForExport = new List<UserStatisticSum>();
                        // Without a column order, or in per-line mode, the day's exported
                        // statistics become the columns, each on its own line.
                        if (slXMLColumnsOrder.Count == 0 || dayStatPerLine)
                        {
                            separateLine = true;
                            columnNamesOrder = new List<string>();
                            foreach (UserStatisticSum uss in usersChoosedFormulasCalculatedValues)
                            {
                                if (uss.Statistic != null && uss.Statistic.Export)
                                {
                                    columnNamesOrder.Add(uss.Name);
                                    usersChoosedFormulasCalculatedValuesForExport.Add(uss);
                                }
                            }
                        }
                        else
                        {
                            separateLine = false;
                            columnNamesOrder = new List<string>(this.slXMLColumnsOrder);
                            usersChoosedFormulasCalculatedValuesForExport = usersChoosedFormulasCalculatedValues;
                        }

                        // for one line per day write columns


                        if (dayStatPerLine)
                            separateLine = true;


                        // Interval mode adds days to open intervals instead of writing columns.
                        // With weekend and holiday skipping, those days are left out completely,
                        // including the closing check and the first-day update below.
                        if (ExportStatsIntervals)
                        {
                            if (first_month_day && (inWT.StatId == TASettings.StatisticHoliday.Id || inWT.StatId == TASettings.StatisticWeekend.Id))
                                in_month_open_interval = true;
                            if (this.ExportStatsIntervalsIgnoreWeekendHoliday && (inWT.StatId == TASettings.StatisticHoliday.Id || inWT.StatId == TASettings.StatisticWeekend.Id))
                            {
                                continue;
                            }

                            // Each statistic with an id extends the open interval of the same
                            // statistic, which in eBol mode must also have the same document
                            // number. If there is none, a new interval starts today. For example,
                            // sick days 3 to 5 give one interval from 3 to 5 whose count and
                            // minutes add up the three days.
                            foreach (UserStatisticSum uss in usersChoosedFormulasCalculatedValuesForExport.Where(x => x.StatisticId > 0))
                            {
                                StatInterval statInterval = null;
                                if (ExportStatsIntervalsWithEBol)
                                {
                                    statInterval = statIntervals.Find(x => x.StatId == uss.StatisticId && ((x.eBol != null || SE.eBol != null) ? (x.eBol?.StevilkaPotrdilaOZadrzanostiOdDela == SE.eBol?.StevilkaPotrdilaOZadrzanostiOdDela) : true));
                                }
                                else
                                    statInterval = statIntervals.Find(x => x.StatId == uss.StatisticId);
                                if (statInterval == null)
                                {
                                    statInterval = new StatInterval(uss.StatisticId);
                                    statInterval.Start = day;
                                    statInterval.FirstDate = day;
                                    statInterval.SeekFirstDay = (in_month_open_interval || first_month_day);
                                    if (ExportStatsIntervalsWithEBol) statInterval.eBol = SE.eBol;
                                    statIntervals.Add(statInterval);
                                }
                                statInterval.End = day;
                                statInterval.Count += uss.StatCount;
                                statInterval.Minutes += uss.StatSum;
                            }

                            // Write closed intervals in some day
                            WriteClosedStatIntervals(((Fentevo.DomainMapper.FentevoObject)userData).Id, day, separateLine);

                            // The first working day ends the look-back for intervals opened later.
                            if (first_month_day && (inWT.StatId != TASettings.StatisticHoliday.Id && inWT.StatId != TASettings.StatisticWeekend.Id))
                            {
                                first_month_day = false;
                                in_month_open_interval = false;
                            }
                        }
                        else
                        {
                            // The position starts at -1 and is raised before each written column,
                            // so the first written column is position 0.
                            currentUserColumnPos = -1;

                            // export columns
                            currentUserColumnIndex = 0;

                            for (; currentUserColumnIndex < columnNamesOrder.Count; currentUserColumnIndex++)
                            {
                                string tmpStatName = columnNamesOrder[currentUserColumnIndex];

                                // "!" columns are skipped while xmlUsersPerPageCount is above 1;
                                // otherwise the prefix is dropped and the column is written.
                                if (tmpStatName.StartsWith("!"))
                                {
                                    if (xmlUsersPerPageCount > 1)
                                        continue;
                                    tmpStatName = tmpStatName.Substring(1);
                                }
                                currentUserColumnPos++;


                                int cellIndex = templateDataColOffset + xmlColumnOffset + currentUserColumnPos;
                                SE.Minutes = 0;
                                SE.Days = 0;
                                SE.Text = columnNamesOrder[currentUserColumnIndex];
                                SE.MustWork = currentUserTAData.periodWorkobligation;

                                // The date is the first entry time, or the day itself when there
                                // is none. A DayNumber column on a day without entry uses the day
                                // directly. DateTo is the last exit time, or the day.
                                if (tmpStatName == "DayNumber" && inWT.InTime == DateTime.MinValue)
                                    SE.Date = day;
                                else
                                {
                                    SE.Date = inWT.InTime;
                                    if (SE.Date == DateTime.MinValue)
                                        SE.Date = day;
                                }

                                SE.DateTo = outWT.OutTime;
                                if (SE.DateTo == DateTime.MinValue)
                                    SE.DateTo = day;

                                // DAYSUMMARY joins the main worktime and every split of the day
                                // with " ; ". Each piece is a time range when there was presence,
                                // for example "08:00-12:00 ; 13:00-16:00", or otherwise the
                                // statistic name.
                                if (GetExportLine(tmpStatName, "").ToUpperInvariant() == "DAYSUMMARY")
                                {
                                    string daySummary = string.Empty;
                                    if (inWT.PresentSumTime > 0)
                                        daySummary = inWT.InTime.ToString("HH\\:mm") + "-" + inWT.OutTime.ToString("HH\\:mm");
                                    else
                                        daySummary = StatisticsRepository.GetStatName(inWT.StatId);
                                    List<Worktime> daySplits = currentUserTANavigator.GetWorktimes(day, WorktimesRecordType.SplitType);
                                    foreach (Worktime split in daySplits)
                                    {
                                        if (split.PresentSumTime > 0)
                                            daySummary += " ; " + split.InTime.ToString("HH\\:mm") + "-" + split.OutTime.ToString("HH\\:mm");
                                        else
                                            daySummary += " ; " + StatisticsRepository.GetStatName(split.StatId);
                                    }
                                    WriteData(daySummary, currentRow, cellIndex, 0, "s68", false);
                                }
                                else
                                {                                   
                                    string tmpColName = tmpStatName;
                                    // A "%" column lists each worktime of that statistic as a time
                                    // range: the first on the day row and the rest on rows below,
                                    // with new rows allocated past the deepest one. Both row
                                    // cursors are then restored, and continue skips the zero check
                                    // for this column.
                                    if (tmpStatName.StartsWith("%"))
                                    {
                                        tmpColName = tmpStatName.Substring(1);
                                        if (dictUsersStatSums.ContainsKey(tmpColName))
                                        {
                                            List<Worktime> ws = currentUserTANavigator.GetWorktimes(day).FindAll(w => w.StatId == dictUsersStatSums[tmpColName].StatisticId);
                                            if (ws.Count > 0)
                                            {
                                                int bu = currentUserRowIndex;
                                                int bcr = currentRow;
                                                WriteData(ws[0].InTime.ToString("HH\\:mm") + "-" + ws[0].OutTime.ToString("HH\\:mm"), currentRow, cellIndex, 0, "s68", false);
                                                for (int i = 1; i < ws.Count; i++)
                                                {
                                                    if (currentUserRowIndex == maxCurrentUserRowIndex)
                                                    {
                                                        XmlElement RowNode2 = CreateExcelXMLRow();
                                                        maxCurrentUserRowIndex++;
                                                    }
                                                    else currentRow++;
                                                    currentUserRowIndex++;
                                                    WriteData(ws[i].InTime.ToString("HH\\:mm") + "-" + ws[i].OutTime.ToString("HH\\:mm"), currentRow, cellIndex, 0, "s68", false);
                                                }
                                                currentUserRowIndex = bu;
                                                currentRow = bcr;
                                                continue;
                                            }
                                        }
                                    }
                                    else if (dictUsersStatSums.ContainsKey(tmpStatName))
                                    {
                                        SE.StatSum = dictUsersStatSums[tmpStatName];
                                        SE.Minutes = dictUsersStatSums[tmpStatName].StatSum;
                                        SE.Days = dictUsersStatSums[tmpStatName].StatCount;
                                    }
                                    // A written value sets bwd. With no column order and more
                                    // columns to come, each written statistic moves the user's
                                    // rows down one.
                                    if (CheckSEPrintZeroValue(tmpColName))
                                    {
                                        bwd = WriteStatData(tmpColName, SE, separateLine, "s68", dictUsersStatSums);
                                        if (slXMLColumnsOrder.Count == 0 && columnNamesOrder.Count > 1 && currentUserColumnIndex + 1 < columnNamesOrder.Count && bwd)
                                        {
                                            currentUserRowIndex++;
                                            maxCurrentUserRowIndex++;
                                            RowNode = GetExcelXMLRow(currentRow);
                                        }
                                    }
                                    else if (userSpreadsheetTemplate != null)
                                    {
                                        // With a template, a column that is not printed is written
                                        // empty, so copied template text does not show through.
                                        WriteData("", currentRow, cellIndex, 0, "s68", separateLine);
                                    }
                                }
                            }

                            // Extra entry and exit times from split worktimes: in Spreadsheet
                            // format they are appended to the EntryTime and ExitTime cells after a
                            // line break, and the row is autofitted. Other formats write them on
                            // new rows. The column is the name's position in the column list.
                            if (currentUserTAData.SplitTime > 0 && PrintAdditionalEntryExits && xmlMaxUsersPerPage == 1 && (columnNamesOrder.Contains("EntryTime") || columnNamesOrder.Contains("ExitTime")))
                            {
                                List<Worktime> splitWts = currentUserTANavigator.GetWorktimes(day, WorktimesRecordType.SplitType);
                                foreach (Worktime splitWt in splitWts)
                                {
                                    if (splitWt.PresentSumTime > 0 && (columnNamesOrder.Contains("EntryTime") || columnNamesOrder.Contains("ExitTime")))
                                    {
                                        if (reportFormat == ReportFormatType.Spreadsheet)
                                        {
                                            if (columnNamesOrder.Contains("EntryTime"))
                                                workSheet.Cells[currentRow, columnNamesOrder.IndexOf("EntryTime")].Value += "\n" + splitWt.InTime.ToString("HH\\:mm");
                                            if (columnNamesOrder.Contains("ExitTime"))
                                                workSheet.Cells[currentRow, columnNamesOrder.IndexOf("ExitTime")].Value += "\n" + splitWt.OutTime.ToString("HH\\:mm");
                                            workSheet.Rows[currentRow].AutoFit();
                                        }
                                        else
                                        {
                                            XmlElement splitRowNode = CreateExcelXMLRow();
                                            currentUserRowIndex++;
                                            maxCurrentUserRowIndex++;
                                            if (columnNamesOrder.Contains("EntryTime"))
                                                WriteData(splitWt.InTime.ToString("HH\\:mm"), currentRow, columnNamesOrder.IndexOf("EntryTime"), 0, "s68", false);
                                            if (columnNamesOrder.Contains("ExitTime"))
                                                WriteData(splitWt.OutTime.ToString("HH\\:mm"), currentRow, columnNamesOrder.IndexOf("ExitTime"), 0, "s68", false);
                                        }
                                    }
                                }
                            }
                            // The row moves down only if the last written statistic was actually
                            // written.
                            if (bwd)
                            {
                                currentUserRowIndex++;
                                maxCurrentUserRowIndex++;
                            }
                        }
                    }
                }
                if (this.defaultLine.ToUpperInvariant() == "RILPRE6")
                {
                    //WriteData to end of month if user is fired or has ended employment
                    int cntr = periodEnd.Day;
                    // Writes one filler per day from the period's last day number up to 30. A
                    // period ending on the 28th writes three fillers, for counters 28, 29 and 30;
                    // each filler is "0000" followed by six groups of "    0000".
                    while (cntr < 31)
                    {
                        string regijeca = "";
                        regijeca = regijeca = "0000";
                        for (int rrr = 0; rrr < 6; rrr++) regijeca += "    0000";
                        WriteData(regijeca, currentRow, 0, 0, "s68", false);
                        cntr += 1;
                    }
                }
                // Passing the period end closes every interval still open, because the closing
                // test is always true on that day.
                WriteClosedStatIntervals(((Fentevo.DomainMapper.FentevoObject)userData).Id, this.periodEnd, separateLine);

                // Several users per page place the next user to the right; if this user's last
                // position was 5, the offset grows by 6.
                if (xmlMaxUsersPerPage > 1)
                    xmlColumnOffset += currentUserColumnPos + 1;
            }

            switch (reportFormat)
            {
                case ReportFormatType.ExcelXML:
                case ReportFormatType.Spreadsheet:
                    if (this.reportMode == ReportModeType.Day)
                    {
                        // Month sums use the whole-period data saved earlier, not the last day's
                        // data.
                        if (this.ExportMonthSums)
                        {
                            this.currentUserTAData = currentUserMonthTAData;
                            WriteUserSums();
                        }

                        // Outside split mode, the row moves down once the page block is complete
                        // or when each user has a page of their own.
                        if (!splitLineToCells && (xmlMaxUsersPerPage == 1 || xmlUsersPerPageCount > xmlMaxUsersPerPage))
                        {
                            currentRow++;
                            currentUserRowIndex++;
                            maxCurrentUserRowIndex++;
                        }
                    }
                    break;
            }
            if (this.reportMode == ReportModeType.Day)
                AddPageBreak();

            log.LogMessage(Message.MethodExited, "OUT user " + userData.LastAndFirstName, "", "AddUserDataToReport");
        }

        private void WriteClosedStatIntervals(int userId, DateTime day, bool addNewLine)
        {
            int _i = 0;
            while (_i < statIntervals.Count)
            {
                // An interval is closed when it was not extended on this day, when this day is the
                // period end, or when its eBol document ended before this day. Closed intervals
                // are removed in place, so the index moves on only for intervals that stay open.
                if ((statIntervals[_i].End.Date != day.Date || day == periodEnd) || (statIntervals[_i].eBol != null && statIntervals[_i].eBol.DateEnd < day))
                {
                    SE.Stat = statIntervals[_i].Stat;
                    SE.eBol = statIntervals[_i].eBol;
                    SE.Minutes = 0;
                    SE.Days = 0;

                    // Intervals opened at the start of the period ask the navigator for the
                    // statistic's real first date.
                    if (statIntervals[_i].SeekFirstDay)
                        statIntervals[_i].FirstDate = currentUserTANavigator.FindStatisticStart(statIntervals[_i].Start, statIntervals[_i].StatId, false, true, true, true);

                    // When weekends and holidays are skipped and the real start lies before the
                    // period, the written start is clamped to the period start.
                    if (ExportStatsIntervalsIgnoreWeekendHoliday && statIntervals[_i].FirstDate != DateTime.MinValue && statIntervals[_i].FirstDate < periodStart)
                        SE.Date = periodStart;
                    else
                        SE.Date = statIntervals[_i].Start;

                    if (day == periodEnd)
                        SE.DateTo = periodEnd;


                    SE.Text = statIntervals[_i].StatName;

                    // The written end is the interval's last added day, and IntervalFirstDay
                    // carries the real start found above.
                    SE.DateTo = statIntervals[_i].End;

                    SE.IntervalFirstDay = statIntervals[_i].FirstDate;
                    SE.Minutes = statIntervals[_i].Minutes;
                    SE.Days = statIntervals[_i].Count;

                    // A zero interval is not written. A SKIP format drops it too, but it is still
                    // removed from the open list.
                    if (CheckPrintZeroValue(SE.Minutes, SE.Days))
                    {
                        SE.Line = GetExportLine(SE.Text, defaultLine);
                        if (!SE.Line.ToUpper().Contains("SKIP"))
                        {
                            // The single-entry sums dictionary lets per-line mode look up this
                            // interval's values by name.
                            Dictionary<string, UserStatisticSum> usersStatSums = new Dictionary<string, UserStatisticSum>();
                            UserStatisticSum uss = new UserStatisticSum();
                            uss.Name = statIntervals[_i].StatName;
                            uss.StatSum = statIntervals[_i].Minutes;
                            uss.StatCount = statIntervals[_i].Count;
                            usersStatSums.Add(uss.Name, uss);

                            WriteStatData(SE.Stat.Name, SE, true,"s68", usersStatSums);
                        }
                    }
                    statIntervals.RemoveAt(_i);
                }
                else
                    _i++;
            }
        }

        private bool CheckPrintZeroValue(int statMinutes, int statCount)
        {
            // ExportZeroAny off suppresses any value with zero minutes or zero count.
            // ExportZeroDays off suppresses values where both are zero. For minutes 0 and count 2
            // with defaults (Any on, Days off), the value is printed; for 0 and 0 it is not.
            if (!ExportZeroAny && (statMinutes == 0 || statCount == 0)) return false;
            if (!ExportZeroDays && statMinutes == 0 && statCount == 0) return false;
            return true;
        }



        private bool CheckSEPrintZeroValue(string statName)
        {
            // Lines showing user data, or a date that is set, print even when the amounts are
            // zero; all other lines use CheckPrintZeroValue.
            string line = GetExportLine(statName, defaultLine);
            if (line.ToUpper().Contains("USER_"))
            {
                return true;
            }
            if (line.ToUpper().Contains("DATE(") && SE.Date > DateTime.MinValue)
            {
                return true;
            }
            if (line.ToUpper().Contains("DATETO(") && SE.DateTo > DateTime.MinValue)
            {
                return true;
            }

            return CheckPrintZeroValue(SE.Minutes, SE.Days);
        }


        private void AddPageBreak()
        {
            // Page breaks are added only in Spreadsheet format.
            if (reportFormat == ReportFormatType.Spreadsheet)
            {
                int brindex = currentRow;
                // With one user per page, or in Month mode, the break goes at the current row. It
                // is pushed down to the end of the template copy if the data is shorter, so with
                // the header at 0, a template height of 20 and the current row at 12, it goes at
                // 20.
                if ((xmlMaxUsersPerPage == 1 && reportMode == ReportModeType.Day) || reportMode == ReportModeType.Month)
                {
                    if (useSpreadsheetTemplate && currentRow < currentXmlHeaderRowIndex + templateHeight)
                    {
                        brindex = currentXmlHeaderRowIndex + templateHeight;
                    }

                    workSheet.HorizontalPageBreaks.Add(brindex);
                    
                }
                if (xmlMaxUsersPerPage > 1 && xmlUsersPerPageCount >= xmlMaxUsersPerPage)
                {
                    // With several users per page, the break goes below the lowest shared sum row,
                    // or at the next free row when there are no sum rows.
                    brindex = xmlSumRows.Count > 0 ? xmlSumRows.Values.Select(kvp => kvp.Key).Max() + 1 : XMLRowCount;
                    workSheet.HorizontalPageBreaks.Add(brindex);
                }
            }
        }


        private void XSLUserDataTransform()
        {
            // Serializes the user's attendance data to XML in memory and runs the stylesheet text
            // over it. The result is written to the report file stream in the export encoding, so
            // each user's output follows the previous one in the same file.
            XmlSerializer ser = new XmlSerializer(typeof(UserAttendanceData), "");
            MemoryStream ms = new MemoryStream();
            ser.Serialize(ms, currentUserTAData);
            ms.Position = 0;
            XPathDocument myXPathDoc = new XPathDocument(ms);

            XslCompiledTransform xslt = new XslCompiledTransform();


            XmlReader reader = XmlReader.Create(new StringReader(this.xslt));

            xslt.Load(reader);

            XmlTextWriter transformedWriter = new XmlTextWriter(this.reportFileStream, exportEncoding);

            XsltArgumentList xAL = new XsltArgumentList();

            xslt.Transform(myXPathDoc, xAL, transformedWriter);

        }




        #region write_headers

        private string GetExportLine(string statName, string defaultExportLine)
        {
            // Format lookup order: a format stored under the exact name, then the sick-InfoType
            // format for sickness statistics, then the InfoType format, then the group format,
            // then a Line_ setting for the name, and finally the default passed in. A statistic
            // with an InfoType never falls through to its group.
            string line = string.Empty;

            if (statLineFormats.ContainsKey(statName))
                line = statLineFormats[statName];
            else
            {
                Statistic tmpStat = FentevoObjectCollection<Statistic>.GetOneByPropertyIfSet("Name", statName);
                if (tmpStat != null && !string.IsNullOrWhiteSpace(tmpStat.InfoType))
                {
                    if (tmpStat.isSickness && statInfotypeSickLineFormats.ContainsKey(tmpStat.InfoType))
                        line = statInfotypeSickLineFormats[tmpStat.InfoType];
                    else if (statInfotypeLineFormats.ContainsKey(tmpStat.InfoType))
                        line = statInfotypeLineFormats[tmpStat.InfoType];
                }
                else if (tmpStat != null && tmpStat.StatGroupId > 0)
                {
                    StatisticsGroup statGroup = FentevoObjectCollection<StatisticsGroup>.GetIfSet(tmpStat.StatGroupId);
                    if (statGroup != null && statGroupLineFormats.ContainsKey(statGroup.Name))
                        line = statGroupLineFormats[statGroup.Name];
                }
            }
            if (string.IsNullOrEmpty(line))
                line = IniGetValueDefault(reportIni, "Report", "Line_" + statName, "");

            if (string.IsNullOrEmpty(line))
            {
                line = defaultExportLine;
            }
            return line;
        }

        private List<string> GetSplitedExportLines(string line)
        {
            List<string> lines = new List<string>();
            // Lines are split only in Spreadsheet split mode, with empty parts dropped, so "a;;b"
            // gives "a" and "b"; every other mode keeps one part.
            if (!splitLineToCells || reportFormat != ReportFormatType.Spreadsheet)
                lines.Add(line);
            else
            {
                string[] charSeparators = new string[] { splitLineColsSeparator };
                lines = new List<string>(line.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries));
            }
            return lines;
        }

        private void WriteColumnHeaders()
        {
            // Writes one header cell per configured column on the header row. "!" columns are
            // skipped while the page counter is above 0.
            if (!this.ExportColumnHeaders) return;

            log.LogMessage(Message.MethodEnteredWithData, "XMLRowCount: " + XMLRowCount.ToString() + " current row:" + currentRow.ToString(), "WriteColumnHeaders");

            string tmpHeader = string.Empty;
            int cellIndex = xmlColumnOffset;
            XmlElement RowNode = CreateExcelXMLRow();

            currentUserColumnIndex = 0;
            while (currentUserColumnIndex < slXMLColumnsOrder.Count)
            {
                string colName = slXMLColumnsOrder[currentUserColumnIndex];
                if (colName.StartsWith("!") && xmlUsersPerPageCount > 0)
                {
                    currentUserColumnIndex++;
                    continue;
                }
                tmpHeader = GetColumnHeaderName(colName);
                WriteData(tmpHeader, currentXmlHeaderRowIndex, cellIndex, 0, cHeaderStyle, false);

                // Spreadsheet columns get their configured pixel width, or are autofitted now and
                // recorded so AutoFitColumns repeats the fit after the data is written.
                if (reportFormat == ReportFormatType.Spreadsheet)
                {
                    int cwidth = GetColumnWidth(colName);
                    if (cwidth >= 0)
                        workSheet.Columns[cellIndex].SetWidth(cwidth, GemBox.Spreadsheet.LengthUnit.Pixel);
                    else
                    {
                        workSheet.Columns[cellIndex].AutoFit();
                        autoFitColumns.Add(cellIndex);
                    }
                }
                // CSV headers are separated with csvValueSeparator and end with a line end after
                // the last column.
                if (reportFormat == ReportFormatType.CSV && slXMLColumnsOrder.Count > 0 && currentUserColumnIndex + 1 < slXMLColumnsOrder.Count && !String.IsNullOrEmpty(splitLineColsSeparator))
                    WriteData(csvValueSeparator.ToString(), currentRow, currentUserColumnIndex, 0, "", false);
                if (reportFormat == ReportFormatType.CSV && currentUserColumnIndex + 1 == slXMLColumnsOrder.Count)
                    report.WriteLine();
                cellIndex++;
                currentUserColumnIndex++;
            }
            if (reportFormat == ReportFormatType.Spreadsheet) 
                workSheet.Rows[currentXmlHeaderRowIndex].AutoFit();
            // Data starts on the row after the headers.
            currentRow++;
        }

        private void WriteUserSums()
        {
            // Writes a user's month totals in Day mode. With one user per block, totals go on a
            // row below the days, labelled "Total". With several users per block, each statistic
            // has one shared row, and each user writes into their own column.
            if (ExportMonthSums)
            {
                XmlNode RowNode = null;

                int cellIndex = 0;
                if (reportFormat == ReportFormatType.ExcelXML || reportFormat == ReportFormatType.Spreadsheet)
                {
                    // Single user per block: a new row is created when the cursor is past the
                    // allocated rows. The first total column is DaySum's position in the sum
                    // columns, or xmlSumColumnOffset when there is no DaySum.
                    if (xmlUsersPerPageCount == 1)
                    {
                        if (currentRow > XMLRowCount)
                        {
                            RowNode = CreateExcelXMLRow();
                            currentXmlSumRow = RowNode;
                            currentXmlSumRowIndex = XMLRowCount - 1;
                        }
                        else
                        {
                            GetExcelXMLRow(currentRow + 1);
                            currentXmlSumRowIndex = currentRow;
                        }
                        cellIndex = slSumColumnsOrder.IndexOf("DaySum");
                        if (cellIndex == -1)
                            cellIndex = xmlSumColumnOffset;
                        SE.Line = string.Empty;
                        WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("ta_total", "Total", this.reportLang), currentRow, 0, 0, "s68", false);
                    }
                    else
                    {
                        // Multi-user blocks reuse the stored sum row and place this user's totals
                        // at the column where their block starts, plus the sum offset.
                        RowNode = (XmlElement)GetExcelXMLRow(currentXmlSumRowIndex);
                        cellIndex = xmlColumnOffset - currentUserColumnIndex + xmlSumColumnOffset;
                    }
                }
                // The first sum column is skipped, since the label stands in its place.
                List<string> SummarizedStatisticsList = slSumColumnsOrder.Skip(1).ToList();

                // With several users per page, DaySum goes in first and the list becomes the
                // user's exported statistics plus the exported calculated values.
                if ((reportFormat == ReportFormatType.ExcelXML || reportFormat == ReportFormatType.Spreadsheet) && xmlMaxUsersPerPage > 1)
                {
                    SE.Minutes = currentUserReportStatSums["DaySum"].StatSum;
                    SE.Days = currentUserReportStatSums["DaySum"].StatCount;
                    SE.Line = GetExportLine("DaySum", defaultLine);
                    WriteData(SE.FillData(), currentRow, cellIndex, 0, "s68", false);
                    SummarizedStatisticsList = new List<string>(currentUserTAData.StatisticSums.Where(s => s.Statistic != null && s.Statistic.Export).Select(s => s.Name));
                    SummarizedStatisticsList.AddRange(this.exportedCalcValues);
                }


                foreach (string userStatisticSumName in SummarizedStatisticsList)
                {
                    if (currentUserReportStatSums.ContainsKey(userStatisticSumName))
                    {
                        // The first user to reach a statistic creates its shared row and writes
                        // the translated label in column 0; later users write into the same row.
                        if (xmlMaxUsersPerPage > 1)
                        {
                            if (xmlSumRows.ContainsKey(userStatisticSumName))
                            {
                                RowNode = xmlSumRows[userStatisticSumName].Value;
                                currentRow = xmlSumRows[userStatisticSumName].Key;
                            }
                            else
                            {
                                RowNode = CreateExcelXMLRow();
                                xmlSumRows[userStatisticSumName] = new KeyValuePair<int, XmlNode>(currentRow, RowNode);
                                SE.Line = string.Empty;
                                WriteData(GetColumnHeaderName(userStatisticSumName),currentRow,0,0,"s68",false);
                            }
                        }
                        else
                        {
                            // Single-user totals go under the same column as the statistic,
                            // shifted by the template's data column.
                            cellIndex = templateDataColOffset + slSumColumnsOrder.IndexOf(userStatisticSumName);
                        }
                        SE.Minutes = currentUserReportStatSums[userStatisticSumName].StatSum;
                        SE.Days = currentUserReportStatSums[userStatisticSumName].StatCount;
                        // Times and day numbers are never summed, and zero totals follow the usual
                        // zero rules.
                        if (!notSumableValues.Contains(userStatisticSumName) && CheckPrintZeroValue(SE.Minutes, SE.Days))
                        {
                            SE.Line = GetExportLine(userStatisticSumName, defaultLine);
                            WriteData(SE.FillData(), currentRow, cellIndex, 0, "s68", false);
                        }
                    }
                }

                int sumColIdx;
                int sumRowIdx;

                // Template %%SUMDATA(name) cells in this block are filled from the report sums
                // using the format after ')', or emptied. The search runs again after each change.
                while (useSpreadsheetTemplate && currentUserCells.FindText(cmdSumData, true, false, out sumRowIdx, out sumColIdx))
                {
                    string templateCellContent = workSheet.Cells[sumRowIdx, sumColIdx].Value.ToString();

                    int sumDataIndex = templateCellContent.IndexOf(cmdSumData);

                    if (sumDataIndex >= 0)
                    {
                        int pos1 = templateCellContent.IndexOf("(", sumDataIndex);
                        int pos2 = templateCellContent.IndexOf(")", pos1);
                        string colName = templateCellContent.Substring(pos1 + 1, pos2 - pos1 - 1);

                        SE.Minutes = currentUserReportStatSums[colName].StatSum;
                        SE.Days = currentUserReportStatSums[colName].StatCount;
                        if (!notSumableValues.Contains(colName) && CheckPrintZeroValue(SE.Minutes, SE.Days))
                        {
                            SE.Line = templateCellContent.Substring(pos2 + 1);
                            workSheet.Cells[sumRowIdx, sumColIdx].Value = SE.FillData();
                        }
                        else workSheet.Cells[sumRowIdx, sumColIdx].Value = "";
                    }
                }
            }
        }

        private void WriteLegend()
        {
            // The legend needs ExportLegend set to "1". It writes a "Legenda:" title merged across
            // the columns, then one row per column with the header name and its Legend_ text; CSV
            // writes name and text as one line.
            if (IniGetValueDefault(reportIni, "Report", "ExportLegend", "0") == "1")
            {
                string legendValue = string.Empty;
                string name = string.Empty;
                SE.Line = string.Empty;
                XmlElement RowNode = CreateExcelXMLRow();
                WriteData("Legenda:", currentRow, 0, slXMLColumnsOrder.Count - 1, "s68", false);
                foreach (string colName in slXMLColumnsOrder)
                {
                    RowNode = CreateExcelXMLRow();
                    name = GetColumnHeaderName(colName);
                    legendValue = IniGetValueDefault(reportIni, "Report", "Legend_" + colName, "");
                    if (reportFormat == ReportFormatType.CSV)
                        WriteLine(name + " " + legendValue);
                    else
                    {
                        WriteData(name, currentRow, 0, 2, "s68", false);
                        WriteData(legendValue, currentRow, 2, slXMLColumnsOrder.Count - 4, "s68", false);
                    }
                }
            }
        }
        private void AutoFitColumns()
        {
            // Repeats the autofit for the recorded header columns, now that data widths are known.
            if (reportFormat == ReportFormatType.Spreadsheet)
            {
                foreach (int iCol in autoFitColumns)
                    workSheet.Columns[iCol].AutoFit();
            }
        }
        private void WriteCalculatedValues(ref int row, ref bool addNewLine)
        {
            // Only used when XMLColumnsOrder is empty. Each calculated value the calculator knows
            // is then offered to WriteCalculateValue.
            if (!string.IsNullOrEmpty(xmlColumnsOrder))
                return;
            SE.StatSum = null;
            foreach (string calcValue in ReportStatFormulaCalculator.calculatedValues)
            {
                int minutes = 0;
                int days = 0;
                formulaCalculator.GetCalculatedValue(calcValue, ref minutes,ref days);
                WriteCalculateValue(calcValue, minutes,days, ref row, ref addNewLine);
            }
        }
        private void WriteCalculateValue(string calcValueName, int minutes, int days, ref int row, ref bool addNewLine)
        {
            // Written when ExportZeroDays is on or either amount is non-zero. The name is the
            // calculated value's own setting; with no column order it is written as its own line,
            // and otherwise only if that name is one of the columns.
            if (ExportZeroDays || minutes != 0 || days != 0)
            {
                string colName = IniGetValueDefault(reportIni, "Report", calcValueName, "");
                currentUserColumnIndex = 0;
                if (!addNewLine)
                    currentUserColumnIndex = slXMLColumnsOrder.IndexOf(colName);

                if ((!string.IsNullOrEmpty(colName) && slXMLColumnsOrder.Count == 0) ||
                    (slXMLColumnsOrder.Count > 0 && currentUserColumnIndex != -1))
                {
                    SE.Text = colName;
                    SE.Minutes = minutes;
                    SE.Days = days;
                    WriteStatData(colName, SE, addNewLine, "s68",new Dictionary<string, UserStatisticSum>());
                }
            }


        }
        private int GetColumnWidth(string columnName)
        {
            // A ColumnWidth_ setting for the column overrides the global width. AUTOFIT returns
            // -1, the global default of -1 also means autofit, and other text must be an integer.
            string cwidth = IniGetValueDefault(reportIni, "Report", "ColumnWidth_" + columnName, xmlColumnWidth.ToString());
            if (cwidth.ToUpperInvariant().Trim() == "AUTOFIT")
                return -1;
            return Convert.ToInt32(cwidth);
        }
        private string GetColumnHeaderName(string columnName)
        {
            // "%" and "!" prefixes are stripped; statistics use their description. A Header_
            // setting replaces either one.
            string headerName = columnName;
            if (columnName.StartsWith("%") || columnName.StartsWith("!"))
                headerName = columnName.Substring(1);
            else
            {
                Statistic tmpStat = StatisticsRepository.FindStatisticByName(columnName);
                if (tmpStat != null)
                    headerName = tmpStat.Description;
            }


            string headerText = IniGetValueDefault(reportIni, "Report", "Header_" + columnName, headerName);
            // A header starting with "{" is a line format, filled with the column name as Text and
            // zero amounts.
            if (headerText.StartsWith("{"))
            {
                SE.Line = headerText;
                SE.Text = columnName;
                SE.Minutes = 0;
                SE.Days = 0;
                headerText = SE.FillData();
            }
            return headerText;
        }
        private string GetRilpre6Day()
        {
            // Uses its own handler, so the shared one keeps its state. The string is the period
            // sum followed by six slots.
            SmartExportDataHandler sr = new SmartExportDataHandler();
            string retList = string.Empty;

            sr.Line = "{HOURS()$!-4.2}";
            sr.Text = "";
            sr.Days = 0;
            sr.Minutes = currentUserTAData.periodSum;
            retList += sr.FillData();



            List<UserStatisticSum> uds = currentUserTAData.StatisticSums.Where(uss => uss.Statistic != null && uss.Statistic.Export).ToList();
            // Each slot holds the first four characters of an exported statistic's name, padded
            // with spaces, followed by its sum: "Overtime" becomes "Over" and "AB" becomes "AB  ".
            // With more than six statistics the sixth name is "XX  ", and empty slots are "
            // 0000".
            for (int i = 0; i < 6; i++)
            {
                if (i < uds.Count)
                {
                    string _stt = string.Format("{0,-4}", uds[i].Name).Substring(0, 4);
                    if (i == 5 && uds.Count > 6)
                        _stt = "XX  ";
                    retList += _stt;
                    sr.Minutes = uds[i].StatSum;
                    retList += sr.FillData();
                }
                else retList += "    0000";
            }
            return retList;
        }
        #endregion

        #region spreadsheet
        private void WriteSpreadsheetReportHeaders()
        {
            log.LogMessage(Message.MethodExited, "IN", "", "WriteSpreadsheetReportHeaders");

            // Starts a new workbook with one translated sheet and resets the row cursors, then
            // applies orientation, gridlines and margins.
            currentRow = 0;
            currentCol = 0;
            XMLRowCount = 0;


            spreadsheetDoc = new ExcelFile();
            workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(this.reportLang));
            if (pageOrientation == PageOrientation.Landscape) workSheet.PrintOptions.Portrait = false;
            workSheet.PrintOptions.PrintGridlines = printGridlines;

            workSheet.PrintOptions.TopMargin = wsPrintMarginTop;
            workSheet.PrintOptions.BottomMargin = wsPrintMarginBottom;
            workSheet.PrintOptions.LeftMargin = wsPrintMarginLeft;
            workSheet.PrintOptions.RightMargin = wsPrintMarginRight;
            
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Author] = "Fentevo Codeks";
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Category] = xmlReportTitle;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = companyName;

            SpreadsheetColor borderColor = SpreadsheetColor.FromArgb(178, 178, 178);

            // Named styles that WriteData and the header code look up by name: s68 bordered text,
            // s69 rotated headers, s87 bold centered titles, s63 bordered labels. Font size is in
            // twentieths of a point, so 6 becomes 120.
            Style s68 = spreadsheetDoc.Styles.Add("s68");
            s68.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Bottom, borderColor, LineStyle.Thin);
            s68.Font.Name = "Swiss";
            s68.Font.Size = this.xmlFontSize * 20;
            s68.VerticalAlignment = VerticalAlignmentStyle.Bottom;
            Style s69 = spreadsheetDoc.Styles.Add("s69");
            s69.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Bottom, borderColor, LineStyle.Thin);
            s69.Font.Name = "Swiss";
            s69.Rotation = -90;
            Style s87 = spreadsheetDoc.Styles.Add("s87");
            s87.Font.Name = "Swiss";
            s87.Font.Weight = ExcelFont.BoldWeight;
            s87.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            s87.VerticalAlignment = VerticalAlignmentStyle.Bottom;
            Style s63 = spreadsheetDoc.Styles.Add("s63");
            s63.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Left | MultipleBorders.Right | MultipleBorders.Bottom, borderColor, LineStyle.Thin);
            s63.Font.Name = "Swiss";
            s63.VerticalAlignment = VerticalAlignmentStyle.Bottom;

            // Optional print headers: company name and address on the left, the category (report
            // title) in the middle and the period on the right. The first page's header is reused
            // for all pages.
            if (this.ExportPageHeaders)
            {
                SheetHeaderFooter HeadersFooters = workSheet.HeadersFooters;
                if (!string.IsNullOrWhiteSpace(companyName))
                    HeadersFooters.FirstPage.Header.LeftSection.Append(companyName);
                if (!string.IsNullOrWhiteSpace(companyAddress))
                    HeadersFooters.FirstPage.Header.LeftSection.Append(Environment.NewLine + companyAddress);
                HeadersFooters.FirstPage.Header.CenterSection.Content = workSheet.Parent.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Category];
                HeadersFooters.FirstPage.Header.RightSection.Append(Fentevo.FentevoLib.Translations.TranslationManager.Translate("ta_period", "Period", this.reportLang) + " " + periodStart.ToShortDateString() + " - " + periodEnd.ToShortDateString());
                HeadersFooters.DefaultPage.Header = HeadersFooters.FirstPage.Header;
            }


            // Template styles are copied first, because the column, row and cell copies look
            // styles up by name. Column widths, visibility and outline levels then follow the
            // template.
            if (userSpreadsheetTemplate != null)
            {
                foreach (GemBox.Spreadsheet.CellStyle tmpStyle in userSpreadsheetTemplate.Styles)
                {
                    CopyGemBoxStyle(tmpStyle);
                }

                for (int c = 0; c < templateWidth; c++)
                {
                    GemBox.Spreadsheet.ExcelColumn tmpCol = userSpreadsheetTemplate.Worksheets[0].Columns[c];
                    workSheet.Columns[tmpCol.Index].Width = tmpCol.Width;
                    workSheet.Columns[tmpCol.Index].Collapsed = tmpCol.Collapsed;
                    workSheet.Columns[tmpCol.Index].Hidden = tmpCol.Hidden;
                    workSheet.Columns[tmpCol.Index].OutlineLevel = tmpCol.OutlineLevel;
                    workSheet.Columns[tmpCol.Index].Style = spreadsheetDoc.Styles[tmpCol.Style.Name];
                }
            }
        }




        private void CopyGemBoxStyle(GemBox.Spreadsheet.CellStyle fromStyle)
        {
            // Creates a missing style, then copies each format property, so later lookups by the
            // same name find it.
            if (!spreadsheetDoc.Styles.Contains(fromStyle.Name)) spreadsheetDoc.Styles.Add(fromStyle.Name);
            spreadsheetDoc.Styles[fromStyle.Name].Borders = fromStyle.Borders;
            spreadsheetDoc.Styles[fromStyle.Name].FillPattern = fromStyle.FillPattern;
            spreadsheetDoc.Styles[fromStyle.Name].Font = fromStyle.Font;
            spreadsheetDoc.Styles[fromStyle.Name].FormulaHidden = fromStyle.FormulaHidden;
            spreadsheetDoc.Styles[fromStyle.Name].HorizontalAlignment = fromStyle.HorizontalAlignment;
            spreadsheetDoc.Styles[fromStyle.Name].Indent = fromStyle.Indent;
            spreadsheetDoc.Styles[fromStyle.Name].IsTextVertical = fromStyle.IsTextVertical;
            spreadsheetDoc.Styles[fromStyle.Name].Locked = fromStyle.Locked;
            spreadsheetDoc.Styles[fromStyle.Name].NumberFormat = fromStyle.NumberFormat;
            spreadsheetDoc.Styles[fromStyle.Name].QuotePrefix = fromStyle.QuotePrefix;
            spreadsheetDoc.Styles[fromStyle.Name].Rotation = fromStyle.Rotation;
            spreadsheetDoc.Styles[fromStyle.Name].ShrinkToFit = fromStyle.ShrinkToFit;
            spreadsheetDoc.Styles[fromStyle.Name].VerticalAlignment = fromStyle.VerticalAlignment;
            spreadsheetDoc.Styles[fromStyle.Name].WrapText = fromStyle.WrapText;
        }
        private void CopyGemBoxRowProperties(ExcelRow source, ExcelRow target)
        {
            // The row style is looked up by name in the output workbook, so it must have been
            // copied by CopyGemBoxStyle first.
            target.Height = source.Height;
            target.Collapsed = source.Collapsed;
            target.Hidden = source.Hidden;
            target.OutlineLevel = source.OutlineLevel;
            target.Style = spreadsheetDoc.Styles[source.Style.Name];
        }

        private void CopyGemBoxCellProperties(ExcelCell source, ExcelCell target)
        {
            target.Comment = source.Comment;
            target.Hyperlink = source.Hyperlink;
            target.Formula = source.Formula;
            target.Style = spreadsheetDoc.Styles[source.Style.Name];
            // For formulas from the data row, the placeholder token becomes the output row number
            // in one-based form, so output row index 14 becomes 15.
            if (templateDataRowHasExcelFormula && !String.IsNullOrEmpty(source.Formula))
                target.Formula = source.Formula.Replace(cmdCurrentRowHolder, (this.currentRow + 1).ToString());
        }



        private void CopyTemplateDatarows()
        {

            // Row and cell properties are copied for each data row, then the values are copied as
            // a range at the current row.
            for (int r = 0; r < this.dataRowCount; r++)
            {
                CopyGemBoxRowProperties(userSpreadsheetTemplate.Worksheets[0].Rows[templateDataRowOffset + r], workSheet.Rows[currentRow + r]);
                for (int c = 0; c < this.templateWidth; c++)
                    CopyGemBoxCellProperties(userSpreadsheetTemplate.Worksheets[0].Cells[templateDataRowOffset + r, c], workSheet.Cells[currentRow + r, c]);
            }
            templateDataRowCells.CopyTo(workSheet, currentRow, 0);

        }



        private void InsertTemplate()
        {
            // Places a full copy of the template for the next user and fills its once-per-copy
            // cells. It then resets the page counters and points the row cursors at the copy's
            // first data row.
            log.LogMessage(Message.MethodExited, "IN", "", "InsertTemplate");
            // After the first user, the header row moves down by the template height, or by the
            // rows the previous user used if that is more; a height of 20 after 25 used rows moves
            // it by 25.
            if (userCount > 0)
            {
                if (maxCurrentUserRowIndex > this.templateHeight)
                    currentXmlHeaderRowIndex += maxCurrentUserRowIndex;
                else
                    currentXmlHeaderRowIndex += this.templateHeight;
                currentRow = currentXmlHeaderRowIndex;
            }



            for (int r = 0; r < templateHeight; r++)
                CopyGemBoxRowProperties(userSpreadsheetTemplate.Worksheets[0].Rows[r], workSheet.Rows[currentRow + r]);

            templateCells.CopyTo(workSheet, currentRow, 0);



            // The block covers the copy's rows and one more row, and all marker searches stay
            // inside it.
            currentUserCells = workSheet.Cells.GetSubrangeAbsolute(currentRow, 0, currentRow + templateHeight, templateWidth - 1);
            // Pictures are re-anchored at the same columns, with their rows shifted by the copy's
            // start row.
            foreach (ExcelPicture picture in userSpreadsheetTemplate.Worksheets[0].Pictures)
            {
                AnchorCell pictureFrom = new AnchorCell(workSheet.Columns[picture.Position.From.Column.Index], workSheet.Rows[currentRow + picture.Position.From.Row.Index], picture.Position.From.ColumnOffset, picture.Position.From.RowOffset);
                AnchorCell pictureTo = new AnchorCell(workSheet.Columns[picture.Position.To.Column.Index], workSheet.Rows[currentRow + picture.Position.To.Row.Index], picture.Position.To.ColumnOffset, picture.Position.To.RowOffset);
                ExcelPicture pic = workSheet.Pictures.Add(picture.PictureStream, picture.PictureFormat, pictureFrom, pictureTo);

            }


            int rowIndex;
            int colIndex;
            // %%{ cells are filled from their own text by the handler. %%STATDATA(name) cells use
            // the named sum when present, or zero amounts, with the format after ')'.
            while (currentUserCells.FindText(cmdPrefix + "{", true, false, out rowIndex, out colIndex))
            {
                SE.Line = workSheet.Cells[rowIndex, colIndex].Value.ToString();
                SE.SetSpreadsheetCell(workSheet.Cells[rowIndex, colIndex]);
            }


            int rowIndexStat;
            int colIndexStat;
            while (currentUserCells.FindText(cmdStatData, true, false, out rowIndexStat, out colIndexStat))
            {
                string templateCellContent = workSheet.Cells[rowIndexStat, colIndexStat].Value.ToString();

                int statDataIndex = templateCellContent.IndexOf(cmdStatData);

                if (statDataIndex >= 0)
                {
                    int pos1 = templateCellContent.IndexOf("(", statDataIndex);
                    int pos2 = templateCellContent.IndexOf(")", pos1);
                    string colName = templateCellContent.Substring(pos1 + 1, pos2 - pos1 - 1);
                    SE.StatSum = null;
                    SE.Minutes = 0;
                    SE.Days = 0;
                    if (dictUsersStatSums.ContainsKey(colName))
                    {
                        SE.StatSum = dictUsersStatSums[colName];
                        SE.Minutes = dictUsersStatSums[colName].StatSum;
                        SE.Days = dictUsersStatSums[colName].StatCount;
                    }
                    SE.Line = templateCellContent.Substring(pos2 + 1);
                    SE.SetSpreadsheetCell(workSheet.Cells[rowIndexStat, colIndexStat]);
                }
            }


            // A full page, or one user per page, starts a new block at column offset 0.
            if (xmlMaxUsersPerPage == 1 || xmlUsersPerPageCount >= xmlMaxUsersPerPage)
            {
                this.xmlUsersPerPageCount = 0;
                this.xmlColumnOffset = 0;
            }

            // Data starts at the template's data row inside this copy, and the allocated row count
            // moves up to match.
            currentRow = currentXmlHeaderRowIndex + templateDataRowOffset;
            this.currentUserRowIndex = templateDataRowOffset;
            maxCurrentUserRowIndex = currentUserRowIndex;

            XMLRowCount = currentRow;
        }

        private void UnMergeAndClearCells(int row, int col, int toRow, int toCol, bool clear)
        {
            // Undoes and clears every merged range that touches the area. The whole area is
            // cleared only when clear is true.
            CellRange tmpRange = workSheet.Cells.GetSubrangeAbsolute(row, col, toRow, toCol);
            foreach (CellRange range in tmpRange.Select(cell => cell.MergedRange).Where(range => range != null))
            {
                workSheet.Cells.GetSubrange(range.Name).Merged = false;
                range.Clear(ClearOptions.All);
            }
            if (clear)
                tmpRange.Clear(ClearOptions.All);
        }
        #endregion

        #region xml
        private void WriteExcelXMLReportHeaders()
        {
            // Builds the workbook XML skeleton: document properties, window settings, the same
            // four named styles, one worksheet and its table. Row numbering starts at 1 here.
            XMLRowCount = 1;
            string borderColor = "#B2B2B2";
            const string htmlNS = "http://www.w3.org/TR/REC-html40";

            XmlElement XMLElement;
            XmlElement TempElement;
            XmlElement TempElement2;

            reportXML = new XmlDocument();
            XmlNode docNode = reportXML.CreateProcessingInstruction("xml", "version=\"1.0\"");
            reportXML.AppendChild(docNode);
            XmlNode processingNode = reportXML.CreateProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
            reportXML.AppendChild(processingNode);

            XMLElement = reportXML.CreateElement("Workbook", "");
            XMLElement.SetAttribute("xmlns", xmlns);
            XMLElement.SetAttribute("xmlns:o", xmlns_o);
            XMLElement.SetAttribute("xmlns:x", xmlns_x);
            XMLElement.SetAttribute("xmlns:ss", xmlns_ss);
            XMLElement.SetAttribute("xmlns:html", htmlNS);
            reportXML.AppendChild(XMLElement);

            XMLElement = reportXML.CreateElement("DocumentProperties");
            reportXML.DocumentElement.AppendChild(XMLElement);
            XMLElement.SetAttribute("xmlns", xmlns_o);

            TempElement = reportXML.CreateElement("Author");
            TempElement.InnerText = "Fentevo Codeks";
            XMLElement.AppendChild(TempElement);
            TempElement = reportXML.CreateElement("Created");
            TempElement.InnerText = DateTime.Now.ToString("s");
            XMLElement.AppendChild(TempElement);
            TempElement = reportXML.CreateElement("Version");
            TempElement.InnerText = "10.6867";
            XMLElement.AppendChild(TempElement);

            XMLElement = reportXML.CreateElement("OfficeDocumentSettings");
            reportXML.DocumentElement.AppendChild(XMLElement);
            XMLElement.SetAttribute("xmlns", xmlns_o);
            TempElement = reportXML.CreateElement("DownloadComponents");
            XMLElement.AppendChild(TempElement);
            TempElement = reportXML.CreateElement("RemovePersonalInformation");
            XMLElement.AppendChild(TempElement);

            XMLElement = reportXML.CreateElement("ExcelWorkbook");
            reportXML.DocumentElement.AppendChild(XMLElement);
            XMLElement.SetAttribute("xmlns", xmlns_o);
            TempElement = reportXML.CreateElement("WindowHeight");
            XMLElement.AppendChild(TempElement);
            TempElement.InnerText = "5000";
            TempElement = reportXML.CreateElement("WindowWidth");
            XMLElement.AppendChild(TempElement);
            TempElement.InnerText = "8000";
            TempElement = reportXML.CreateElement("WindowTopX");
            XMLElement.AppendChild(TempElement);
            TempElement.InnerText = "120";
            TempElement = reportXML.CreateElement("WindowTopY");
            XMLElement.AppendChild(TempElement);
            TempElement.InnerText = "120";
            TempElement = reportXML.CreateElement("ProtectStructure");
            XMLElement.AppendChild(TempElement);
            TempElement.InnerText = "False";
            TempElement = reportXML.CreateElement("ProtectWindows");
            XMLElement.AppendChild(TempElement);
            TempElement.InnerText = "False";

            XmlElement Styles = reportXML.CreateElement("Styles");
            reportXML.DocumentElement.AppendChild(Styles);
            TempElement = reportXML.CreateElement("Style");
            Styles.AppendChild(TempElement);
            TempElement.SetAttribute("ID", xmlns, "Default");
            TempElement.SetAttribute("Name", xmlns, "Normal");
            TempElement2 = reportXML.CreateElement("Alignment");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("Vertical", xmlns, "Bottom");
            TempElement2 = reportXML.CreateElement("Borders");
            TempElement.AppendChild(TempElement2);
            TempElement2 = reportXML.CreateElement("Font");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("CharSet", xmlns_x, "238");
            TempElement2 = reportXML.CreateElement("Interior");
            TempElement.AppendChild(TempElement2);
            TempElement2 = reportXML.CreateElement("NumberFormat");
            TempElement.AppendChild(TempElement2);
            TempElement2 = reportXML.CreateElement("Protection");
            TempElement.AppendChild(TempElement2);
            TempElement = reportXML.CreateElement("Style");
            Styles.AppendChild(TempElement);
            TempElement.SetAttribute("ID", xmlns, "s68");
            TempElement2 = reportXML.CreateElement("Borders");
            TempElement.AppendChild(TempElement2);
            XmlElement TmpElement3 = reportXML.CreateElement("Border");
            TempElement2.AppendChild(TmpElement3);
            TmpElement3.SetAttribute("Position", xmlns, "Bottom");
            TmpElement3.SetAttribute("LineStyle", xmlns, "Continuous");
            TmpElement3.SetAttribute("Weight", xmlns, "1");
            TmpElement3.SetAttribute("Color", xmlns, borderColor);
            TmpElement3 = reportXML.CreateElement("Border");
            TempElement2.AppendChild(TmpElement3);
            TmpElement3.SetAttribute("Position", xmlns, "Left");
            TmpElement3.SetAttribute("LineStyle", xmlns, "Continuous");
            TmpElement3.SetAttribute("Weight", xmlns, "1");
            TmpElement3.SetAttribute("Color", xmlns, borderColor);
            TmpElement3 = reportXML.CreateElement("Border");
            TempElement2.AppendChild(TmpElement3);
            TmpElement3.SetAttribute("Position", xmlns, "Right");
            TmpElement3.SetAttribute("LineStyle", xmlns, "Continuous");
            TmpElement3.SetAttribute("Weight", xmlns, "1");
            TmpElement3.SetAttribute("Color", xmlns, borderColor);

            TempElement2 = reportXML.CreateElement("Font");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("CharSet", xmlns_x, "238");
            TempElement2.SetAttribute("Family", xmlns_x, "Swiss");
            TempElement2.SetAttribute("Size", xmlns, xmlFontSize.ToString());
            TempElement = reportXML.CreateElement("Style");
            Styles.AppendChild(TempElement);
            TempElement.SetAttribute("ID", xmlns, "s69");
            TempElement2 = reportXML.CreateElement("Alignment");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("Rotate", xmlns, "-90");
            TempElement2 = reportXML.CreateElement("Borders");
            TempElement.AppendChild(TempElement2);
            TmpElement3 = reportXML.CreateElement("Border");
            TempElement2.AppendChild(TmpElement3);
            TmpElement3.SetAttribute("Position", xmlns, "Bottom");
            TmpElement3.SetAttribute("LineStyle", xmlns, "Continuous");
            TmpElement3.SetAttribute("Weight", xmlns, "1");
            TmpElement3.SetAttribute("Color", xmlns, borderColor);
            TmpElement3 = reportXML.CreateElement("Border");
            TempElement2.AppendChild(TmpElement3);
            TmpElement3.SetAttribute("Position", xmlns, "Left");
            TmpElement3.SetAttribute("LineStyle", xmlns, "Continuous");
            TmpElement3.SetAttribute("Weight", xmlns, "1");
            TmpElement3.SetAttribute("Color", xmlns, borderColor);
            TmpElement3 = reportXML.CreateElement("Border");
            TempElement2.AppendChild(TmpElement3);
            TmpElement3.SetAttribute("Position", xmlns, "Right");
            TmpElement3.SetAttribute("LineStyle", xmlns, "Continuous");
            TmpElement3.SetAttribute("Weight", xmlns, "1");
            TmpElement3.SetAttribute("Color", xmlns, borderColor);
            TempElement2 = reportXML.CreateElement("Font");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("CharSet", xmlns_x, "238");
            TempElement2.SetAttribute("Family", xmlns_x, "Swiss");
            TempElement2.SetAttribute("Size", xmlns, xmlFontSize.ToString());
            TempElement = reportXML.CreateElement("Style");
            Styles.AppendChild(TempElement);
            TempElement.SetAttribute("ID", xmlns, "s87");
            TempElement2 = reportXML.CreateElement("Alignment");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("Horizontal", xmlns, "Center");
            TempElement2.SetAttribute("Vertical", xmlns, "Bottom");
            TempElement2 = reportXML.CreateElement("Font");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("CharSet", xmlns_x, "238");
            TempElement2.SetAttribute("Family", xmlns_x, "Swiss");
            TempElement2.SetAttribute("Bold", xmlns, "1");

            TempElement = reportXML.CreateElement("Style");
            Styles.AppendChild(TempElement);
            TempElement.SetAttribute("ID", xmlns, "s63");
            TempElement2 = reportXML.CreateElement("Alignment");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("Vertical", xmlns, "Bottom");
            TempElement2 = reportXML.CreateElement("Font");
            TempElement.AppendChild(TempElement2);
            TempElement2.SetAttribute("CharSet", xmlns_x, "238");
            TempElement2.SetAttribute("Family", xmlns_x, "Swiss");



            XmlElement Worksheet = reportXML.CreateElement("Worksheet");
            reportXML.DocumentElement.AppendChild(Worksheet);
            Worksheet.SetAttribute("Name", xmlns, "List1");
            TableNode = reportXML.CreateElement("Table");
            Worksheet.AppendChild(TableNode);
            // Placeholder sizes; GenerateReport replaces them with the real counts when the report
            // is finished.
            TableNode.SetAttribute("ExpandedColumnCount", xmlns, "3001");
            TableNode.SetAttribute("ExpandedRowCount", xmlns, "3000");
            TableNode.SetAttribute("FullColumns", xmlns_x, "1");
            TableNode.SetAttribute("FullRows", xmlns_x, "1");
            columnNode = reportXML.CreateElement("Column");
            TableNode.AppendChild(columnNode);
            // A column width of -1 turns on autofit; otherwise the fixed width is set and autofit
            // is turned off.
            if (xmlColumnWidth == -1)
                columnNode.SetAttribute("AutoFitWidth", xmlns, "1");
            else
            {
                columnNode.SetAttribute("AutoFitWidth", xmlns, "0");
                columnNode.SetAttribute("Width", xmlns, xmlColumnWidth.ToString());
            }
            columnNode.SetAttribute("Span", xmlns, "3000");

            // Only landscape adds worksheet options, since portrait needs no setting.
            if (pageOrientation == PageOrientation.Landscape)
            {
                XmlElement workSheetOptions = reportXML.CreateElement("x", "WorksheetOptions", xmlns_x);
                Worksheet.AppendChild(workSheetOptions);
                XmlElement pageSetup = reportXML.CreateElement("x", "PageSetup", xmlns_x);
                workSheetOptions.AppendChild(pageSetup);
                XmlElement layout = reportXML.CreateElement("x", "Layout", xmlns_x);
                pageSetup.AppendChild(layout);
                layout.SetAttribute("Orientation", xmlns_x, "Landscape");
            }
        }

        private XmlElement CreateExcelXMLRow()
        {
            // Returns the next free row and allocates it. In non-XML formats no node exists: the
            // count goes up and, without a template, the next row gets s68. For example, a count
            // of 5 sets the current row to 5 and the count to 6.
            currentRow = XMLRowCount;
            if (reportFormat != ReportFormatType.ExcelXML)
            {
                this.XMLRowCount++;
                if (reportFormat == ReportFormatType.Spreadsheet && userSpreadsheetTemplate == null)
                    this.workSheet.Rows[XMLRowCount].Style = this.spreadsheetDoc.Styles["s68"];
                return null;
            }


            XmlElement RowNode = reportXML.CreateElement("Row");
            TableNode.AppendChild(RowNode);
            RowNode.SetAttribute("Index", xmlns, XMLRowCount.ToString());
            this.XMLRowCount++;
            return RowNode;
        }

        private XmlNode GetExcelXMLRow(int rowIndex)
        {
            // Outside ExcelXML, a row below the allocated count is reused and becomes current. A
            // row at or past the count allocates one through CreateExcelXMLRow, which sets the
            // current row to the old count, so a count of 5 with a request for row 5 gives row 5
            // and a count of 6.
            currentRow = rowIndex;
            if (reportFormat != ReportFormatType.ExcelXML)
            {
                if (rowIndex + 1 > this.XMLRowCount)
                    return CreateExcelXMLRow();
                else
                {
                    currentRow = rowIndex;
                    return null;
                }
            }

            XmlNode RowNode = null;

            XmlNamespaceManager ns = new XmlNamespaceManager(reportXML.NameTable);
            ns.AddNamespace("ss", xmlns);

            // ExcelXML looks the row up by its ss:Index attribute and appends a new row if none is
            // found.
            RowNode = reportXML.SelectSingleNode("//Workbook//Worksheet//Row[@ss:Index='" + rowIndex.ToString() + "']", ns);
            if (RowNode == null)
                RowNode = CreateExcelXMLRow();
            return RowNode;
        }

        private void AddXMLCellWithData(XmlNode RowNode, int nCellIndex, int nMergeAcross, string cStyle, string cDataType, string cData)
        {
            XmlElement CellNode;
            XmlElement xmlData;
            string valueType = cDataType;
            string value = cData;


            CellNode = reportXML.CreateElement("Cell");
            RowNode.AppendChild(CellNode);

            // The cell Index is one-based and written only when positive. A merge of n cells is
            // written as MergeAcross n - 1.
            if (nCellIndex > 0)
                CellNode.SetAttribute("Index", xmlns, nCellIndex.ToString());
            if (nMergeAcross > 1)
                CellNode.SetAttribute("MergeAcross", xmlns, (nMergeAcross - 1).ToString());

            if (!string.IsNullOrEmpty(cStyle))
                CellNode.SetAttribute("StyleID", xmlns, cStyle);

            double tmp = 0.0;
            // Number cells with empty or zero values become empty strings, so zeros show as blank.
            // Values that are not numeric become String.
            if (cDataType == "Number" && (string.IsNullOrEmpty(cData) || (double.TryParse(cData, out tmp) && tmp == 0)))
            {
                valueType = "String";
                value = "";
            }

            if (cDataType == "Number" && !double.TryParse(cData, out tmp))
                valueType = "String";
            xmlData = reportXML.CreateElement("Data");
            CellNode.AppendChild(xmlData);
            xmlData.SetAttribute("Type", xmlns, valueType);
            if (valueType == "Number")
            {
                // Numbers are trimmed and their commas turned into dots, so " 7,50" becomes
                // "7.50".
                value = value.Trim().Replace(',', '.');
            }
            xmlData.InnerText = value;
        }

        private void WriteUserHeaders()
        {

            // Does nothing unless user headers or column headers are on.
            if (!ExportUserHeaders && !ExportColumnHeaders) return;

            switch (reportFormat)
            {
                case ReportFormatType.ExcelXML:
                case ReportFormatType.Spreadsheet:
                    // The flag records whether the user-header block already started a new page
                    // block, so the column-header branch does not reset the counters a second
                    // time.
                    this.isSetCurrentXmlHeaderRowIndex = false;
                    if (ExportUserHeaders)
                    {
                        WriteExcelXMLUserHeaders();
                    }
                    // Spreadsheet column headers go on each user's block in Day mode, but only
                    // before the first user in Month mode. The header row index and current row
                    // move to the next free row when a new block starts.
                    if (ExportColumnHeaders && (reportMode == ReportModeType.Day || ((reportMode == ReportModeType.Month) && userCount == 0)))
                    {
                        if (!this.isSetCurrentXmlHeaderRowIndex && (xmlMaxUsersPerPage == 1 || xmlUsersPerPageCount >= xmlMaxUsersPerPage))
                        {
                            currentRow = XMLRowCount;
                            currentXmlHeaderRowIndex = XMLRowCount;
                            this.xmlUsersPerPageCount = 0;
                            this.xmlColumnOffset = 0;
                        }
                        // Day rows are counted from 1, the row right after the column header.
                        currentUserRowIndex = 1;
                        maxCurrentUserRowIndex = 1;

                        WriteColumnHeaders();
                    }
                    break;
                case ReportFormatType.CSV:
                    WriteCSVUserHeaders();
                    break;
                default:
                    break;
            }
        }

        private void WriteCSVUserHeaders()
        {
            // Each UserHeaderLine_ setting in sorted key order becomes its own CSV line, filled
            // for the current user.
            if (!ExportUserHeaders) return;

            foreach (KeyValuePair<string, string> s in userHeaderLines)
            {
                SE.Line = s.Value;

                WriteData(SE.FillData(), currentRow, 0, 0, "",true);

            }
        }

        private void WriteExcelXMLUserHeaders()
        {
            if (ExportUserHeaders)
            {
                // Without a template, a new Day-mode block gets company lines, period, company id,
                // an optional title and the department code. Merge widths follow the column count
                // or fixed spans, so single-user and multi-user layouts differ.
                if (userSpreadsheetTemplate == null)
                {
                    XmlElement RowNode = null;

                    if (reportMode == ReportModeType.Day && (xmlMaxUsersPerPage == 1 || xmlUsersPerPageCount >= xmlMaxUsersPerPage))
                    {
                        SE.Line = string.Empty;
                        RowNode = CreateExcelXMLRow();
                        WriteData(companyName, currentRow, 0, slXMLColumnsOrder.Count - 1, "s63", false);
                        RowNode = CreateExcelXMLRow();
                        if (xmlMaxUsersPerPage == 1)
                        {
                            WriteData(companyAddress, currentRow, 0, 14, "s63", false);
                            WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("ta_period", "Period", this.reportLang) + " " + periodStart.ToShortDateString() + " - " + periodEnd.ToShortDateString(), currentRow, 15, 10, "s63", false);
                        }
                        else
                        {
                            WriteData(companyAddress, currentRow, 0, 4, "s63", false);
                            WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("ta_period", "Period", this.reportLang) + " " + periodStart.ToShortDateString() + " - " + periodEnd.ToShortDateString(), currentRow, 5, 5, "s63", false);
                        }
                        RowNode = CreateExcelXMLRow();
                        WriteData(IniGetValueDefault(reportIni,"Report","CompanyIDNumber",SettingsRepository.GetValue("company_vatid", "")), currentRow, 0, slXMLColumnsOrder.Count - 1, "s63", false);
                        if (!string.IsNullOrWhiteSpace(xmlReportTitle))
                        {
                            RowNode = CreateExcelXMLRow();
                            WriteData(xmlReportTitle, currentRow, 0, slXMLColumnsOrder.Count - 1, "s87", false);
                        }
                        if (!string.IsNullOrEmpty(departmentCode))
                        {
                            RowNode = CreateExcelXMLRow();
                            WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("ta_department_code", "Department code", this.reportLang), currentRow, 2, 4, "s63", false);
                            WriteData(departmentCode, currentRow, 6, 10, "s63", false);
                        }
                    }

                    // With one user per page, the user's name, personal id and department are
                    // added, followed by a blank row.
                    if (xmlMaxUsersPerPage == 1)
                    {

                        string departmentName = DepartmentsRepository.GetName(SE.userData.DepartmentId);

                        RowNode = CreateExcelXMLRow();
                        WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("am_fd_name_and_lastname", "", this.reportLang), currentRow, 1, 4, "s63", false);
                        WriteData(SE.userData.Firstname.Trim() + " " + SE.userData.Lastname.Trim(), currentRow, 5, 10, "s63", false);

                        WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("mm_personal_ID", "", this.reportLang), currentRow, 15, 3, "s63", false);
                        WriteData(SE.userData.PersonalId, currentRow, 18, 6, "s63", false);

                        RowNode = CreateExcelXMLRow();
                        WriteData(Fentevo.FentevoLib.Translations.TranslationManager.Translate("mm_department", "", this.reportLang), currentRow, 1, 4, "s63", false);
                        WriteData(departmentName, currentRow, 5, 10, "s63", false);

                        RowNode = CreateExcelXMLRow();
                        WriteData("", currentRow, 0, slXMLColumnsOrder.Count - 1, "", false);
                    }

                    // The header row is placed after these rows, and the block counters reset; the
                    // set flag tells WriteUserHeaders that this is done.
                    if (xmlMaxUsersPerPage == 1 || xmlUsersPerPageCount >= xmlMaxUsersPerPage)
                    {
                        currentXmlHeaderRowIndex = XMLRowCount;
                        this.xmlUsersPerPageCount = 0;
                        this.xmlColumnOffset = 0;
                        this.isSetCurrentXmlHeaderRowIndex = true;
                    }

                }
                else
                {
                    // With a template in Day mode, each user gets a fresh template copy instead of
                    // generated header rows.
                    if (reportMode == ReportModeType.Day)
                        InsertTemplate();
                }
            }
        }
        #endregion

        private void AddDriveRouteSummariesToUserStats()
        {
            // Runs only with the drive-route license, and clears the summaries before each call.
            if (!CodeksConfigManager.haveLicense(7, 14)) return;

            foreach (var x in driveRouteSummarys.Keys.ToList())
                driveRouteSummarys[x] = new UserDriveRouteSummary();
            {
                // Counts and distances are added up by place code, so two places sharing code A
                // with counts 2 and 3 give a count of 5 for A.
                for (int iLoc = 0; iLoc < driveRouteLocations.Count; iLoc++)
                {
                    UserDriveRouteSummary drivers = currentUserTAData.UserDrivesSummary.Routes.Find(x => x.PlaceId == driveRouteLocations[iLoc].Id);
                    if (drivers != null)
                    {
                        driveRouteSummarys[driveRouteLocations[iLoc].PlaceCode].Count += drivers.Count;
                        driveRouteSummarys[driveRouteLocations[iLoc].PlaceCode].Distance += drivers.Distance;
                    }
                }
            }


            // Only codes with a count above zero get a DriveRoute_ entry. The total and
            // public-transport entries appear only when their amounts are positive, and both take
            // their count from the sum over all routes.
            foreach (var k in driveRouteSummarys.Keys)
            {
                if (driveRouteSummarys[k].Count > 0)
                {
                    var stId = "DriveRoute_" + k;
                    dictUsersStatSums.Add(stId, new UserStatisticSum()
                    {
                        StatCount = driveRouteSummarys[k].Count,
                        Distance = driveRouteSummarys[k].Distance,
                        Description = stId,
                        Name = stId,
                        isDriveRoute = true
                    });
                }
            }
            if (currentUserTAData.UserDrivesSummary.TotalDistance > 0)
            {
                dictUsersStatSums.Add("DriveRoute_Total", new UserStatisticSum()
                {
                    StatCount = currentUserTAData.UserDrivesSummary.Routes.Sum(r => r.Count),
                    Distance = currentUserTAData.UserDrivesSummary.TotalDistance,
                    Description = "DriveRoute_Total",
                    Name = "DriveRoute_Total",
                    isDriveRoute = true
                });
            }
            if (currentUserTAData.UserDrivesSummary.PublicTransportCost > 0)
            {
                dictUsersStatSums.Add("DriveRoute_PTCost", new UserStatisticSum()
                {
                    StatCount = currentUserTAData.UserDrivesSummary.Routes.Sum(r => r.Count),
                    Distance = currentUserTAData.UserDrivesSummary.PublicTransportCost,
                    Description = "DriveRoute_PTCost",
                    Name = "DriveRoute_PTCost",
                    isDriveRoute = true
                });
            }
        }
    }
}
