/*
 * Renders a one-line export template for one record: tokens of the form {NAME(arg)format} are
 * resolved against the public fields the caller has filled in (user, dates, minute counts,
 * statistics, hardware events, the eBol record) and formatted. FillData replaces every token in
 * Line and returns text, while SetSpreadsheetCell renders only the first token into a GemBox
 * ExcelCell, where the EXCEL_NUM, EXCEL_TIME, EXCEL_DATE and EXCEL_TIMESTAMP formats give typed
 * cell values instead of strings. Both paths switch over the same set of token names in two
 * parallel methods, and any name missing from a switch throws ArgumentException there. Numbers go
 * through FormatDouble's width.decimals notation and text through FormatString's width.maxlength
 * notation. User details and the department are read from repositories on demand and cached until
 * the user or department id changes.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.eVem.DTO;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Callers set the public fields for the current record and Line for the current template, then
    /// call FillData or SetSpreadsheetCell; userDetail and dep stay cached on the instance between
    /// calls.
    /// </summary>
    internal class SmartExportDataHandler
    {
        /// <summary>
        /// Rendered by DATE and also compared, by calendar day, with IntervalFirstDay in the
        /// INTERVALFIRSTDAY "#" check.
        /// </summary>
        public DateTime Date;
        public DateTime DateTo;
        public DateTime IntervalFirstDay;
        /// <summary>
        /// Dereferenced without null checks by most USER_* tokens and the access-group lookups, so
        /// it must be set before those tokens render; only LoadUserDetail and LoadDepartment treat
        /// null as "no data".
        /// </summary>
        public User userData;
        /// <summary>
        /// Output unchanged, apart from formatting, by the STAT token.
        /// </summary>
        public string Text;
        public DateTime Hours;
        public int Days;
        /// <summary>
        /// Signed minute count behind HOURS, HOURS_FLOOR, HOURS_ROUND, ABS_HOURS_FLOOR, MINUTES,
        /// HOUR_MINUTES, TIME, SIGN and MINUTES2DAYS; each case divides by 60 with either double or
        /// integer arithmetic, as noted per case.
        /// </summary>
        public int Minutes;
        /// <summary>
        /// Also in minutes: PERIOD_WO shows it as hours, and MINUTES2DAYS uses it as the divisor
        /// and renders nothing unless it is positive.
        /// </summary>
        public int MustWork;
        public DateTime PeriodFrom;
        public DateTime PeriodTo;
        public UserStatisticSum StatSum;
        public HardwareEvent EventIn;
        public HardwareEvent EventOut;
        /// <summary>
        /// Only STAT_INFOTYPE reads this; STAT_DESCRIPTION reads StatSum instead, and a null source
        /// renders an empty string in either case.
        /// </summary>
        public Statistic Stat=null;
        public Statistic DayStat=null;
        /// <summary>
        /// Pairs of button number and text; the BTN_FUNC tokens output the value of the first pair
        /// whose key equals the event's Button, without passing it through FormatString.
        /// </summary>
        public List<KeyValuePair<int, string>> ButtonFunctions;
        /// <summary>
        /// The spreadsheet path writes this decimal into the cell as is and ignores the format,
        /// while the text path converts it to double and formats it with FormatDouble.
        /// </summary>
        public decimal Distance;
        public IPotrdiloOZadrzanostiOdDela eBol;
        /// <summary>
        /// The template being rendered. Each render call rewrites "%%{" to "{" in this field
        /// itself, and a null value throws at the ToUpper check.
        /// </summary>
        public string Line;

        /// <summary>
        /// Cached detail row for userData; LoadUserDetail refreshes it when the user id changes.
        /// </summary>
        private UserDetail userDetail=null;
        private Department dep = null;
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Culture number settings used only by FormatDouble; DecimalSeparator reads and writes its
        /// separator.
        /// </summary>
        private NumberFormatInfo numberFormatInfo;
        /// <summary>
        /// Invariant culture, so every text date uses fixed patterns and English month and day
        /// names whatever the machine culture is.
        /// </summary>
        private DateTimeFormatInfo dtfi;
        /// <summary>
        /// Captured once in the constructor and used as the as-of time for access-group lookups,
        /// whereas DATE_NOW reads the clock each time it renders.
        /// </summary>
        private DateTime now;
        private Regex reg;
        /// <summary>
        /// Changing this alters the separator in FormatDouble output and the string the '!' flag
        /// strips out.
        /// </summary>
        public string DecimalSeparator {
            get { return numberFormatInfo.NumberDecimalSeparator; }
            set { numberFormatInfo.NumberDecimalSeparator = value; } 
        }
        /// <summary>
        /// Built once in the constructor and handed to Regex.Replace in FillData, so
        /// LineDataHandlerMethod runs once per token match.
        /// </summary>
        private MatchEvaluator DataReplacer;

        public SmartExportDataHandler() {
            now = DateTime.Now;
            // Group 1 is the selector up to the first '(', group 2 the argument inside the
            // parentheses, group 3 the format up to '}'. For "{HOURS_ROUND(15)4.1}" they are
            // HOURS_ROUND, 15 and 4.1.
            reg = new Regex(@"\{([^\(]+)\(([^\)]*)\)([^\}]*)\}");
            DataReplacer = new MatchEvaluator(LineDataHandlerMethod);

            // useUserOverride false takes the culture's default settings and ignores the user's
            // customised number settings; the new CultureInfo also gives a writable NumberFormat
            // that DecimalSeparator can change.
            numberFormatInfo = new CultureInfo(CultureInfo.CurrentCulture.Name, false).NumberFormat;
            dtfi = CultureInfo.InvariantCulture.DateTimeFormat;
        }



        /// <summary>
        /// Returns Line with every token replaced by its formatted text and literal text kept
        /// between tokens. A token that throws aborts the whole line.
        /// </summary>
        public string FillData()
        {
            string result = string.Empty;
            // Only the bare word EMPTY, in any letter case, gives an empty line here;
            // SetSpreadsheetCell checks for "{EMPTY()}" instead.
            if (Line.ToUpper() == "EMPTY")
                return result;

            Line = Line.Replace("%%{", "{");
            result = reg.Replace(Line, DataReplacer);
            // The two characters backslash and t become a real tab. This runs after substitution,
            // so the sequence also turns into a tab when it comes from data values.
            result = Regex.Replace(result, @"\\t", "\t");

            return result;
        }

        /// <summary>
        /// Writes one cell from Line. A matched token sets cell.Value to a string, number or
        /// DateTime, depending on the token and format.
        /// </summary>
        public void SetSpreadsheetCell(ExcelCell cell) {

            string result = string.Empty;
            // A template of exactly "{EMPTY()}", in any letter case, leaves the cell's existing
            // value untouched.
            if (Line.ToUpper() == "{EMPTY()}")
                return;

            Line = Line.Replace("%%{", "{");
            // Only the first token is used and the literal text around it is dropped, so "Total
            // {MINUTES()5}" writes just the formatted minutes.
            Match m = reg.Match(Line);

            // With no token at all, the whole template goes into the cell as a literal string.
            if (m.Success)
                SpreadsheetDataHandler(m, cell);
            else
                cell.Value = Line;
        }

        /// <summary>
        /// Sets result.Value for one token. Several branches (department, events, eBol,
        /// MINUTES2DAYS) assign nothing when their source is missing, so the cell keeps whatever it
        /// held before.
        /// </summary>
        private void SpreadsheetDataHandler(Match m, ExcelCell result)
        {
            
            if (string.IsNullOrEmpty(m.Groups[1].Value))
                return;

            List<AccessesCollection> accessesCollections;
            // The format after the closing parenthesis; it may be an EXCEL_* keyword or the width
            // notation handled by FormatString and FormatDouble.
            string iniFormater = m.Groups[3].Value;
            double d;
            string ss;
            int i, hours, minutes; double dm;
            TimeSpan ts;
            int size = 0;
            switch (m.Groups[1].Value)
            {

                case "USER_CODE":
                    result.Value = FormatString(userData.Code, iniFormater);
                    break;

                case "USER_CARD":
                    result.Value = FormatString(userData.Card, iniFormater);
                    break;

                case "STAT":
                    result.Value = FormatString(this.Text, iniFormater);
                    break;

                case "STAT_DESCRIPTION":
                    if (this.StatSum != null)
                        result.Value = FormatString(StatSum.Description, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;

                case "STAT_INFOTYPE":
                    if (this.Stat != null)
                        result.Value = FormatString(this.Stat.InfoType, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;

                case "DAY_STAT":
                    if (this.DayStat != null)
                        result.Value = FormatString(this.DayStat.Name, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;

                case "DAY_STAT_DESCRIPTION":
                    if (this.DayStat != null)
                        result.Value = FormatString(this.DayStat.Description, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;

                case "DAY_STAT_INFOTYPE":
                    if (this.DayStat != null)
                        result.Value = FormatString(this.DayStat.InfoType, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;
                   
                case "USER_ID":
                    result.Value = FormatString(userData.PersonalId, iniFormater);
                    break;

                case "USER_EXTERNAL_ID":
                    result.Value = FormatString(userData.ExternalId, iniFormater);
                    break;

                case "USER_EXPORT_ID":
                    result.Value = FormatString(userData.ExportId, iniFormater);
                    break;

                case "USER_NAME":
                    result.Value = FormatString(userData.LastAndFirstName, iniFormater);
                    break;

                case "USER_FIRSTNAME":
                    result.Value = FormatString(userData.Firstname, iniFormater);
                    break;

                case "USER_LASTNAME":
                    result.Value = FormatString(userData.Lastname, iniFormater);
                    break;

                case "USER_DEPARTMENT":
                    // When the user has no department, dep stays null and the cell is left
                    // untouched, unlike STAT_DESCRIPTION, which writes an empty string.
                    LoadDepartment();
                    if (dep != null)
                    {                        
                        result.Value = FormatString(dep.Code, iniFormater);
                    }
                    break;

                case "USER_DEPARTMENT_NAME":
                    // Calls the repository on every render; this name is not cached the way dep
                    // is.
                    ss = DepartmentsRepository.GetName(userData.DepartmentId);
                    result.Value = FormatString(ss, iniFormater);
                    break;

                case "USER_DEPARTMENT_FULLNAME":
                    LoadDepartment();                    
                    if (dep != null)
                        result.Value = FormatString(dep.FullName, iniFormater);
                    break;

                case "USER_GROUP_ID":
                    result.Value = string.Empty;
                    // Groups valid at `now`; only the first collection in the returned list is
                    // used, and an empty list leaves the empty string set above.
                    accessesCollections = AccessGroupsRepository.GetAccessCollectionsByUserId(userData.Id, now);
                    if (accessesCollections.Count > 0)
                    {
                        result.Value = this.FormatNumber(accessesCollections.First().Id, iniFormater);
                    }
                    break;

                case "USER_GROUP_NAME":
                    result.Value = string.Empty;
                    accessesCollections = AccessGroupsRepository.GetAccessCollectionsByUserId(userData.Id, now);
                    if (accessesCollections.Count > 0)
                    {
                        result.Value = FormatString(accessesCollections.First().Name, iniFormater);
                    }
                    break;

                case "USER_CUST_FIELD1":
                    result.Value = FormatString(userData.CustomField1, iniFormater);
                    break;

                case "USER_CUST_FIELD2":
                    result.Value = FormatString(userData.CustomField2, iniFormater);
                    break;

                case "USER_CUST_FIELD3":
                    result.Value = FormatString(userData.CustomField3, iniFormater);
                    break;

                case "USER_EMAIL":
                    result.Value = FormatString(userData.Email, iniFormater);
                    break;

                case "USER_DETAIL_EMSO":
                    // LoadUserDetail reuses the cached row when it belongs to the same user; a
                    // missing row gives an empty string.
                    LoadUserDetail();
                    if (userDetail != null)
                        result.Value = FormatString(userDetail.EMSONumber, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;
                case "USER_DETAIL_VAT":
                    LoadUserDetail();
                    if (userDetail != null)
                        result.Value = FormatString(userDetail.VATNumber, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;
                case "USER_DETAIL_SSN":
                    LoadUserDetail();
                    if (userDetail != null)
                        result.Value = FormatString(userDetail.SocialSecurityNumber, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;
                case "USER_DETAIL_ADDRESS":
                    LoadUserDetail();
                    if (userDetail != null)
                        result.Value = FormatString(userDetail.PermanentResidence, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;
                case "USER_DETAIL_ADDRESS_TEMP":
                    LoadUserDetail();
                    if (userDetail != null)
                        result.Value = FormatString(userDetail.TemporaryResidence, iniFormater);
                    else
                        result.Value = string.Empty;
                    break;
                

                case "USER_INSERT_HOURS":
                case "HOURS":
                    // Double division keeps the fraction, so 90 minutes give 1.5. EXCEL_TIME
                    // passes the minutes themselves to the time conversion rather than the hours.
                    d = Convert.ToDouble(this.Minutes) / 60;
                    if (iniFormater == "EXCEL_NUM")
                        result.Value = d;
                    else if (iniFormater == "EXCEL_TIME")
                        result.Value = DateTimeUtils.MinutesToExcelTime(Convert.ToInt32(this.Minutes));
                    else
                        result.Value = FormatDouble(d, iniFormater);
                    break;

                case "HOURS_FLOOR":
                    // Integer division truncates toward zero before the cast: 90 gives 1 and -90
                    // gives -1. The EXCEL_TIME branch still converts the full Minutes value.
                    d = (double)(this.Minutes / 60);
                    if (iniFormater == "EXCEL_NUM")
                        result.Value = d;
                    else if (iniFormater == "EXCEL_TIME")
                        result.Value = DateTimeUtils.MinutesToExcelTime(Convert.ToInt32(this.Minutes));
                    else
                        result.Value = FormatDouble(d, iniFormater);
                    break;

                case "PERIOD_WO":
                    d = Convert.ToDouble(this.MustWork) / 60;
                    if (iniFormater == "EXCEL_NUM")
                        result.Value = d;
                    else if (iniFormater == "EXCEL_TIME")
                        result.Value = DateTimeUtils.MinutesToExcelTime(Convert.ToInt32(this.MustWork));
                    else
                        result.Value = FormatDouble(d, iniFormater);
                    break;

                case "HOURS_ROUND":
                    int roundMinutes;
                    // The argument in parentheses is the rounding threshold; when it is not an
                    // integer, the raw minute count is rendered instead of hours.
                    if (!int.TryParse(m.Groups[2].Value, out roundMinutes))
                    {
                        result.Value = FormatNumber(Minutes, iniFormater);
                    }
                    else
                    {
                        hours = this.Minutes / 60;
                        minutes = this.Minutes % 60;
                        if ((roundMinutes == 0) || (minutes == 0))
                        {
                            result.Value = FormatNumber(hours, iniFormater);
                        }
                        else
                        {
                            // With q = (minutes - 1) / roundMinutes in integer division, dm is (q
                            // - q/2) * 0.5, which is q/2 rounded up, in half hours. For a
                            // threshold of 15: 1 to 15 minutes add 0, 16 to 45 add 0.5, 46 to 59
                            // add 1. So 140 minutes give 2 + 0.5 = 2.5.
                            dm = (((minutes - 1) / roundMinutes) - ((minutes - 1) / roundMinutes / 2)) * 0.5;
                            d = hours + dm;
                            result.Value = FormatNumber(d, iniFormater);
                        }
                    }
                    break;

                case "ABS_HOURS_FLOOR":
                    // Integer division comes before Abs, so -150 gives -2 and then 2. The
                    // EXCEL_TIME branch keeps the sign and cuts to whole hours, so -150 becomes
                    // -120 minutes.
                    d = Math.Abs(this.Minutes / 60);
                    if (iniFormater == "EXCEL_NUM")
                        result.Value = d;
                    else if (iniFormater == "EXCEL_TIME")
                        result.Value = DateTimeUtils.MinutesToExcelTime(Convert.ToInt32(this.Minutes / 60 * 60));
                    else
                        result.Value = FormatDouble(d, iniFormater);
                    break;

                case "DAYS":
                   
                    result.Value = FormatNumber(this.Days, iniFormater);
                    break;

                case "ABS_DAYS":
                    result.Value = FormatNumber(Math.Abs(this.Days), iniFormater); 
                    break;

                case "MINUTES":

                    result.Value = FormatNumber(this.Minutes, iniFormater); 
                    break;

                case "HOUR_MINUTES":

                    // These are the minutes past the whole hour, so 135 gives 15. For negatives
                    // this is 60 minus the remainder, so -135 gives 45.
                    result.Value = FormatNumber(((this.Minutes % 60) + 60) % 60, iniFormater);
                    break;

                case "DATE":
                    result.Value = FormatDateTime(this.Date, iniFormater); 
                    break;

                case "DATETO":
                    result.Value = FormatDateTime(this.DateTo, iniFormater);  
                    break;

                case "DATE_NOW":
                    result.Value = FormatDateTime(DateTime.Now, iniFormater);
                    break;

                case "INTERVALFIRSTDAY":
                    // The argument "#" blanks the value when IntervalFirstDay is unset
                    // (DateTime.MinValue, the field's default) or falls on the same day as Date;
                    // without "#" it is always rendered.
                    if ((m.Groups[2].Value == "#") && ((this.IntervalFirstDay.Date == DateTime.MinValue.Date) || (this.IntervalFirstDay.Date == this.Date.Date)))
                    {
                        result.Value = string.Empty;
                    }
                    else
                        result.Value = FormatDateTime(this.IntervalFirstDay, iniFormater);
                    break;

                case "PERIOD_START":
                    result.Value = FormatDateTime(this.PeriodFrom, iniFormater);
                    break;

                case "PERIOD_END":
                    result.Value = FormatDateTime(this.PeriodTo, iniFormater);
                    break;

                case "TIME":
                    // Total hours are Days*24 + Hours with at least two digits, so 1500 minutes
                    // give "25:00" and -75 gives "-01:15". The format is ignored and the cell gets
                    // a string.
                    ts = new TimeSpan(0, Math.Abs(this.Minutes), 0);
                    result.Value = (((ts.Days * 24) + ts.Hours).ToString("##00") + ":" + ts.Minutes.ToString("00"));
                    if (this.Minutes < 0)
                    {
                        result.Value = "-" + result.Value?.ToString();
                    }
                    break;

                case "SIGN":
                    // The format holds two characters, the first for zero or more minutes and the
                    // second for negative minutes, as in "{SIGN()+-}". A format too short for the
                    // case throws IndexOutOfRangeException.
                    if (Minutes < 0)
                        result.Value = iniFormater[1].ToString();
                    else
                        result.Value = iniFormater[0].ToString();
                    break;

                case "MINUTES2DAYS":
                    // Minutes / MustWork is integer division, so the value is already whole before
                    // Floor: 1000 over 480 gives 2, and -1000 gives -2, which Abs makes 2.
                    if (MustWork > 0)
                    {
                        if (Minutes < 0)
                            result.Value = FormatNumber(Math.Floor(Math.Abs((float)(Minutes / MustWork))), iniFormater);
                        else
                            result.Value = FormatNumber(Math.Floor((float)(Minutes / MustWork)), iniFormater);
                    }           
                    break;

                case "SPACE":
                    // The format is the number of spaces, as in "{SPACE()5}"; a non-integer
                    // throws, and a negative count makes the string constructor throw.
                    if (!int.TryParse(iniFormater, out size))
                    {
                        throw new Exception("Wrong SPACE length in line handler, unable to parse");
                    }
                    result.Value = new string(' ', size);
                    break;

                case "EVNTIN_PLACE":
                    if (EventIn != null)
                        result.Value = FormatString(EventIn.PlaceName, iniFormater);
                    break;

                case "EVNTOUT_PLACE":
                    if (EventOut != null)
                        result.Value = FormatString(EventOut.PlaceName, iniFormater);
                    break;

                case "EVNTIN_BTN":
                    if (EventIn != null)
                        result.Value = FormatNumber(EventIn.Button, iniFormater);
                    break;

                case "EVNTOUT_BTN":
                    if (EventOut != null)
                        result.Value = FormatNumber(EventOut.Button, iniFormater);
                    break;

                case "EVNTIN_BTN_NAME":
                    if (EventIn != null)
                        result.Value = FormatString(EventIn.ButtonText, iniFormater);
                    break;

                case "EVNTOUT_BTN_NAME":
                    if (EventOut != null)
                        result.Value = FormatString(EventOut.ButtonText, iniFormater);
                    break;

                case "EVNTIN_BTN_FUNC":
                    if ((EventIn != null) && (ButtonFunctions != null))
                    {
                        // Exists followed by Find keeps a missing key from producing
                        // default(KeyValuePair), whose Value is null.
                        if (ButtonFunctions.Exists(x => x.Key == EventIn.Button))
                            result.Value = ButtonFunctions.Find(x => x.Key == EventIn.Button).Value;
                    }
                    break;

                case "EVNTOUT_BTN_FUNC":
                    if ((EventOut != null) && (ButtonFunctions != null))
                    {
                        if (ButtonFunctions.Exists(x => x.Key == EventOut.Button))
                            result.Value = ButtonFunctions.Find(x => x.Key == EventOut.Button).Value;
                    }
                    break;

                case "EVNTIN_EVENTID":
                    if (EventIn != null)
                        result.Value = FormatNumber(EventIn.EventId, iniFormater);
                    break;

                case "EVNTIN_EVENTID_NAME":
                    if (EventIn != null)
                        result.Value = FormatString(EventIn.EventName, iniFormater);
                    break;

                case "EVNTOUT_EVENTID":
                    if (EventOut != null)
                        result.Value = FormatNumber(EventOut.EventId, iniFormater);
                    break;

                case "EVNTOUT_EVENTID_NAME":
                    if (EventOut != null)
                        result.Value = FormatString(EventOut.EventName, iniFormater);
                    break;

                case "DISTANCE":
                    result.Value = Distance;
                    break;

                // A token named EMPTY inside a longer template leaves the cell as it was.
                case "EMPTY":  
                    break;

                case "EBOL_PRVI_DAN":
                    if (eBol != null)
                        result.Value = FormatDateTime(eBol.DateFirst, iniFormater);
                    break;

                case "EBOL_OD":
                    if (eBol != null)
                        result.Value = FormatDateTime(eBol.DateStart, iniFormater);
                    break;

                case "EBOL_DO":
                    if (eBol != null)
                        result.Value = FormatDateTime(eBol.DateEnd, iniFormater);
                    break;

                case "EBOL_NUM":
                    if (eBol != null)
                        result.Value = FormatNumber(eBol.StevilkaPotrdilaOZadrzanostiOdDela, iniFormater);
                    break;

                default:
                    // An unknown selector aborts rendering with an ArgumentException that names
                    // it.
                    throw new ArgumentException("Wrong data selector: " + m.Groups[1].Value);

            }
        }

       
        /// <summary>
        /// Text counterpart of SpreadsheetDataHandler for Regex.Replace. Dates go straight to
        /// DateTime.ToString, and numbers go to FormatDouble rather than FormatNumber, so the
        /// EXCEL_* keywords have no special meaning here.
        /// </summary>
        private string LineDataHandlerMethod(Match m)
        {
            if (string.IsNullOrEmpty(m.Groups[1].Value))
                return string.Empty;

            List<AccessesCollection> accessesCollections;
            string iniFormater = m.Groups[3].Value;
            // Starts empty, so every branch that assigns nothing (missing user detail, department,
            // event, eBol, or MustWork not above zero) substitutes an empty string for the token.
            string result = string.Empty;
            double d;
            string ss;
            int i, hours, minutes; double dm;
            TimeSpan ts;
            int size = 0;
            switch (m.Groups[1].Value)
            {

                case "USER_CODE":
                    result = FormatString(userData.Code, iniFormater);
                    break;

                case "USER_CARD":
                    result = FormatString(userData.Card, iniFormater);
                    break;

                case "STAT":
                    result = FormatString(this.Text, iniFormater);
                    break;

                case "STAT_DESCRIPTION":
                    if (this.StatSum != null)
                        result = FormatString(StatSum.Description, iniFormater);
                    else
                        result = string.Empty;
                    break;

                case "STAT_INFOTYPE":
                    if (this.Stat != null)
                        result = FormatString(this.Stat.InfoType, iniFormater);
                    else
                        result = string.Empty;
                    break;

                case "DAY_STAT":
                    if (this.DayStat != null)
                        result = FormatString(this.DayStat.Name, iniFormater);
                    else
                        result = string.Empty;
                    break;

                case "DAY_STAT_DESCRIPTION":
                    if (this.DayStat != null)
                        result = FormatString(this.DayStat.Description, iniFormater);
                    else
                        result = string.Empty;
                    break;

                case "DAY_STAT_INFOTYPE":
                    if (this.DayStat != null)
                        result = FormatString(this.DayStat.InfoType, iniFormater);
                    else
                        result = string.Empty;
                    break;

                case "USER_ID":
                    result = FormatString(userData.PersonalId, iniFormater);
                    break;

                case "USER_EXTERNAL_ID":
                    result = FormatString(userData.ExternalId, iniFormater);
                    break;

                case "USER_EXPORT_ID":
                    result = FormatString(userData.ExportId, iniFormater);
                    break;

                case "USER_NAME":
                    result = FormatString(userData.LastAndFirstName, iniFormater);
                    break;

                case "USER_FIRSTNAME":
                    result = FormatString(userData.Firstname, iniFormater);
                    break;

                case "USER_LASTNAME":
                    result= FormatString(userData.Lastname, iniFormater);
                    break;

                case "USER_DEPARTMENT":
                    LoadDepartment();
                    if (dep != null)
                    {                        
                        result = FormatString(dep.Code, iniFormater);
                    }
                    break;

                case "USER_DEPARTMENT_NAME":
                    ss = DepartmentsRepository.GetName(userData.DepartmentId);
                    result = FormatString(ss, iniFormater);
                    break;

                case "USER_DEPARTMENT_FULLNAME":
                    LoadDepartment();                    
                    if (dep != null)
                        result = FormatString(dep.FullName, iniFormater);
                    break;

                case "USER_GROUP_ID":
                    result = string.Empty;
                    accessesCollections = AccessGroupsRepository.GetAccessCollectionsByUserId(userData.Id, now);
                    if (accessesCollections.Count > 0)
                    {
                        // FormatDouble takes the format as width.decimals only, so a spreadsheet
                        // keyword such as EXCEL_NUM reaching it throws FormatException from
                        // Convert.ToInt32.
                        result = FormatDouble(accessesCollections.First().Id, iniFormater);
                    }
                    break;

                case "USER_GROUP_NAME":
                    result = string.Empty;
                    accessesCollections = AccessGroupsRepository.GetAccessCollectionsByUserId(userData.Id, now);
                    if (accessesCollections.Count > 0)
                    {
                        result = FormatString(accessesCollections.First().Name, iniFormater);
                    }
                    break;

                case "USER_CUST_FIELD1":
                    result = FormatString(userData.CustomField1, iniFormater);
                    break;

                case "USER_CUST_FIELD2":
                    result = FormatString(userData.CustomField2, iniFormater);
                    break;

                case "USER_CUST_FIELD3":
                    result = FormatString(userData.CustomField3, iniFormater);
                    break;

                case "USER_EMAIL":
                    result = FormatString(userData.Email, iniFormater);
                    break;

                case "USER_DETAIL_EMSO":
                    LoadUserDetail();
                    if (userDetail != null)
                        result = FormatString(userDetail.EMSONumber, iniFormater);
                    break;
                case "USER_DETAIL_VAT":
                    LoadUserDetail();
                    if (userDetail != null)
                        result = FormatString(userDetail.VATNumber, iniFormater);
                    break;
                case "USER_DETAIL_SSN":
                    LoadUserDetail();
                    if (userDetail != null)
                        result = FormatString(userDetail.SocialSecurityNumber, iniFormater);
                    break;
                case "USER_DETAIL_ADDRESS":
                    LoadUserDetail();
                    if (userDetail != null)
                        result = FormatString(userDetail.PermanentResidence, iniFormater);
                    break;
                case "USER_DETAIL_ADDRESS_TEMP":
                    LoadUserDetail();
                    if (userDetail != null)
                        result = FormatString(userDetail.TemporaryResidence, iniFormater);
                    break;
                

                case "USER_INSERT_HOURS":
                case "HOURS":
                    d = (double)this.Minutes / 60;
                    result = FormatDouble(d, iniFormater);
                    break;

                case "HOURS_FLOOR":
                    d = (double)(this.Minutes / 60);
                    result = FormatDouble(d, iniFormater);
                    break;

                case "PERIOD_WO":
                    d = (double)this.MustWork / 60;
                    result = FormatDouble(d, iniFormater);
                    break;

                case "HOURS_ROUND":
                    int roundMinutes;
                    if (!int.TryParse(m.Groups[2].Value, out roundMinutes))
                    {
                        // The threshold did not parse, so the raw minute count is formatted, as in
                        // the spreadsheet path.
                        result = FormatDouble(Minutes, iniFormater);
                    }
                    else
                    {
                        hours = this.Minutes / 60;
                        minutes = this.Minutes % 60;
                        if ((roundMinutes == 0)||(minutes==0))
                        {
                            result = FormatDouble(hours, iniFormater);
                        }
                        else
                        {
                            dm = (((minutes - 1) / roundMinutes) - ((minutes - 1) / roundMinutes / 2)) * 0.5;
                            d = (double)hours + dm;
                            result = FormatDouble(d, iniFormater);
                        }
                    }
                    break;

                case "ABS_HOURS_FLOOR":
                    d = Math.Abs((double)(this.Minutes / 60));
                    result = FormatDouble(d, iniFormater);
                    break;

                case "DAYS":
                    result = FormatDouble(this.Days, iniFormater);
                    break;

                case "ABS_DAYS":
                    result = FormatDouble(Math.Abs(this.Days), iniFormater);
                    break;

                case "MINUTES":

                    result = FormatDouble(this.Minutes, iniFormater);
                    break;

                case "HOUR_MINUTES":

                    result = FormatDouble(((this.Minutes % 60) + 60) % 60, iniFormater);
                    break;

                case "DATE":
                    // An empty format makes DateTime.ToString use the invariant general pattern
                    // "G", for example "03/05/2024 14:30:00"-style month/day/year with time.
                    result = this.Date.ToString(iniFormater, dtfi);
                    break;

                case "DATETO":
                    result = this.DateTo.ToString(iniFormater, dtfi);
                    break;

                case "DATE_NOW":
                    result = DateTime.Now.ToString(iniFormater, dtfi);
                    break;

                case "INTERVALFIRSTDAY":
                    if ((m.Groups[2].Value == "#") && ((this.IntervalFirstDay.Date == DateTime.MinValue.Date) || (this.IntervalFirstDay.Date == this.Date.Date)))
                    {
                        result = string.Empty;
                    }
                    else
                        result = this.IntervalFirstDay.ToString(iniFormater, dtfi);
                    break;

                case "PERIOD_START":
                    result = this.PeriodFrom.ToString(iniFormater, dtfi);
                    break;

                case "PERIOD_END":
                    result = this.PeriodTo.ToString(iniFormater, dtfi);
                    break;

                case "TIME":
                    ts = new TimeSpan(0, Math.Abs(this.Minutes), 0);
                    // Same hours:minutes text as the spreadsheet TIME case, with the sign put in
                    // front when Minutes is negative.
                    result = (((ts.Days * 24) + ts.Hours).ToString("##00") + ":" + ts.Minutes.ToString("00"));
                    if (this.Minutes < 0)
                    {
                        result = "-" + result;
                    }
                    break;

                case "SIGN":
                    if (Minutes < 0)
                        result = iniFormater[1].ToString();
                    else
                        result = iniFormater[0].ToString();
                    break;

                case "MINUTES2DAYS":
                    if (MustWork > 0)
                    {
                        if (Minutes < 0)
                            result = FormatDouble(Math.Floor(Math.Abs((float)(Minutes / MustWork))), iniFormater);
                        else
                            result = FormatDouble(Math.Floor((float)(Minutes / MustWork)), iniFormater);
                    }           
                    break;

                case "SPACE":
                    if (!int.TryParse(iniFormater, out size))
                    {
                        throw new Exception("Wrong SPACE length in line handler, unable to parse");
                    }
                    result = new string(' ', size);
                    break;

                case "EVNTIN_PLACE":
                    if (EventIn != null)
                        result = FormatString(EventIn.PlaceName, iniFormater);
                    break;

                case "EVNTOUT_PLACE":
                    if (EventOut != null)
                        result = FormatString(EventOut.PlaceName, iniFormater);
                    break;

                case "EVNTIN_BTN":
                    if (EventIn != null)
                        result = FormatDouble(EventIn.Button, iniFormater);
                    break;

                case "EVNTOUT_BTN":
                    if (EventOut != null)
                        result = FormatDouble(EventOut.Button, iniFormater);
                    break;

                case "EVNTIN_BTN_NAME":
                    if (EventIn != null)
                        result = FormatString(EventIn.ButtonText, iniFormater);
                    break;

                case "EVNTOUT_BTN_NAME":
                    if (EventOut != null)
                        result = FormatString(EventOut.ButtonText, iniFormater);
                    break;

                case "EVNTIN_BTN_FUNC":
                    if ((EventIn != null) && (ButtonFunctions != null))
                    {
                        if (ButtonFunctions.Exists(x => x.Key == EventIn.Button))
                            result = ButtonFunctions.Find(x => x.Key == EventIn.Button).Value;
                    }
                    break;

                case "EVNTOUT_BTN_FUNC":
                    if ((EventOut != null) && (ButtonFunctions != null))
                    {
                        if (ButtonFunctions.Exists(x => x.Key == EventOut.Button))
                            result = ButtonFunctions.Find(x => x.Key == EventOut.Button).Value;
                    }
                    break;

                case "EVNTIN_EVENTID":
                    if (EventIn != null)
                        result = FormatDouble(EventIn.EventId, iniFormater);
                    break;

                case "EVNTIN_EVENTID_NAME":
                    if (EventIn != null)
                        result = FormatString(EventIn.EventName, iniFormater);
                    break;

                case "EVNTOUT_EVENTID":
                    if (EventOut != null)
                        result = FormatDouble(EventOut.EventId, iniFormater);
                    break;

                case "EVNTOUT_EVENTID_NAME":
                    if (EventOut != null)
                        result = FormatString(EventOut.EventName, iniFormater);
                    break;

                case "DISTANCE":
                    // Distance is a decimal; converting it to double before formatting can drop
                    // precision beyond about 15 significant digits.
                    result = FormatDouble(Convert.ToDouble(Distance), iniFormater);
                    break;

                case "EMPTY":
                    result = string.Empty;                     
                    break;
                case "EBOL_PRVI_DAN":
                    if (eBol != null)
                        result = eBol.DateFirst.ToString(iniFormater, dtfi);
                    break;

                case "EBOL_OD":
                    if (eBol != null)
                        result = eBol.DateStart.ToString(iniFormater, dtfi);
                    break;

                case "EBOL_DO":
                    if (eBol != null)
                        result = eBol.DateEnd.ToString(iniFormater, dtfi);
                    break;

                case "EBOL_NUM":
                    if (eBol != null)
                        result = FormatDouble(eBol.StevilkaPotrdilaOZadrzanostiOdDela, iniFormater);
                    break;

                default:
                    throw new ArgumentException("Wrong data selector: " + m.Groups[1].Value);

            }

            // The returned string replaces the whole token, braces included, in FillData's output.
            return result;
        }

        /// <summary>
        /// Turns a number into a cell value: a raw double for EXCEL_NUM, an Excel time for
        /// EXCEL_TIME, and otherwise a padded string from FormatDouble.
        /// </summary>
        private object FormatNumber(double d, string iniFormatter)
        {
            // EXCEL_TIME treats the number as minutes, and Convert.ToInt32 rounds it to the
            // nearest integer, with halves going to the even neighbour.
            if (iniFormatter == "EXCEL_NUM")
                return d;
            else if (iniFormatter == "EXCEL_TIME")
                return DateTimeUtils.MinutesToExcelTime(Convert.ToInt32(d));
            else
                return FormatDouble(d, iniFormatter);

        }

        /// <summary>
        /// Spreadsheet date conversion: EXCEL_DATE gives midnight of the day, EXCEL_TIMESTAMP the
        /// full DateTime, EXCEL_TIME the time of day, and any other format an invariant-culture
        /// string.
        /// </summary>
        private object FormatDateTime(DateTime dt, string iniFormater)
        {
            switch (iniFormater)
            {
                case "EXCEL_DATE":
                    return dt.Date;                    

                case "EXCEL_TIME":
                    // Minutes since midnight with the seconds dropped by the cast, so 14:30:45
                    // becomes 870.
                    return DateTimeUtils.MinutesToExcelTime((int)dt.Subtract(dt.Date).TotalMinutes);
                    
                case "EXCEL_TIMESTAMP":
                    return dt;                    

                default:
                    return dt.ToString(iniFormater, dtfi);
                    
            }            
        }

        /// <summary>
        /// Format notation: [$][-][!]width[.decimals]. '$' pads the integer digits with zeros, '-'
        /// left-aligns, and '!' removes the decimal separator. It builds a composite format such as
        /// "{0,6:###0.00}" and formats with numberFormatInfo. The width is a minimum, so a longer
        /// number is not cut.
        /// </summary>
        private string FormatDouble(double d, string iniFormater)
        {
            int decimals = 0;
            int size = 1;

            // An empty or blank format means width 6 with 2 decimals.
            if (string.IsNullOrWhiteSpace(iniFormater))
                iniFormater = "6.2";

            // The flag characters are removed wherever they appear, so "-$6.2" and "$6.2-" mean
            // the same thing.
            bool zeroFormater = iniFormater.IndexOf('$') > -1;
            bool negative = iniFormater.IndexOf('-') > -1;
            bool removeDecSep = iniFormater.IndexOf('!') > -1;

            iniFormater = iniFormater.Replace("$", "");
            iniFormater = iniFormater.Replace("-", "");
            iniFormater = iniFormater.Replace("!", "");

            // '#' digit places are dropped when empty and '0' places are always printed, which is
            // how '$' turns spaces into leading zeros.
            char c = zeroFormater ? '0' : '#';

            string format = "{0,";
            int posPoint = iniFormater.IndexOf('.');

            // The width must come before the dot. ".2" skips this branch, and
            // Convert.ToInt32(".2") then throws FormatException; "6." also throws, because the
            // decimals part is empty.
            if (posPoint>0)
            {
                string t = iniFormater.Substring(posPoint + 1);
                decimals = Convert.ToInt32(t);
                t = iniFormater.Substring(0, posPoint);
                size = Convert.ToInt32(t);
            }
            else
            {
                size = Convert.ToInt32(iniFormater);
            }


            // A negative alignment in composite formatting pads on the right, which left-aligns
            // the number.
            if (negative)
                size *= -1;

            format = format + size.ToString() + ":";

            if (decimals > 0)
            {
                // The digit places before the last integer digit take up width minus one minus
                // decimals minus the separator position. For "6.2" that is 6-1-2 = 3 '#' and
                // "0.00", so 1.5 becomes "  1.50", or "0001.50" with '$'. "2.2" gives a negative
                // count and the string constructor throws.
                format = format + new string(c, Math.Abs(size) - 1 - decimals) + "0." + new string('0', decimals);
            }
            else
            { 
                // With no decimals, the value is rounded to a whole number: "4" builds
                // "{0,4:###0}".
                format = format + new string(c, Math.Abs(size) - 1) + "0";
            }

            format += "}";

            // The '!' flag only matters when there are decimals: "!6.2" turns 1.5 into "  1.50"
            // and then "  150", so the result is one separator shorter than the width.
            if (removeDecSep && decimals > 0)
            {
                string res = String.Format(numberFormatInfo, format, d);
                return res.Replace(DecimalSeparator, string.Empty);
            }
            else
                return String.Format(numberFormatInfo, format, d);

        }

        /// <summary>
        /// Format notation: [$][-]width[.maxlength]. The text is trimmed and then right-aligned, or
        /// left-aligned with '-', to the width. '$' pads with zeros on the left, and maxlength cuts
        /// the result. A null or empty source renders as padding only.
        /// </summary>
        private string FormatString(string s, string iniFormater)
        {
            if (string.IsNullOrEmpty(s))
            {
                s = string.Empty;
            }

            // Unlike FormatDouble, there is no '!' flag here and no default format; an empty
            // format gives width 0, which is just the trimmed text.
            bool zeroFormater = iniFormater.IndexOf('$') > -1;
            string sign = iniFormater.IndexOf('-') > -1 ? "-" : "";

            iniFormater = iniFormater.Replace("$", "");
            iniFormater = iniFormater.Replace("-", "");

            int decimals = 0;
            int size = 0;

            int posPoint = iniFormater.IndexOf('.');
            string format = "{0";
            string res;

            // With the dot at position 0, as in ".3", the else branch's TryParse fails and leaves
            // size at 0, so no maximum length applies. A trailing dot such as "10." leaves
            // decimals at 0.
            if (posPoint > 0)
            {
                string t = iniFormater.Substring(0, posPoint);
                // Parse failures leave zero and never throw, so a malformed format falls back to
                // no padding instead of aborting the line as FormatDouble would.
                int.TryParse(t, out size);
                t = string.Empty;
                if (iniFormater.Length-1 > posPoint)
                {
                    t = iniFormater.Substring(posPoint+1);
                    int.TryParse(t, out decimals);
                }
            }
            else
            {
                int.TryParse(iniFormater, out size);
            }
            // The field is never wider than its maximum length, so the cut below keeps the data
            // and not the alignment padding.
            if ((decimals > 0) && (size > decimals))
                size = decimals;

            // The alignment sign comes from the '-' flag, so "-10" builds "{0,-10}".
            format = format + "," + sign + size.ToString();

            format += "}";

            s = s.Trim();
            res = string.Format(format, s);

            if (zeroFormater)
            {
                // Trim undoes the alignment padding before zero padding, so "$5" on "42" gives
                // "00042", and so does "$-5".
                res = res.Trim().PadLeft(size, '0');
            }

            // Truncation runs after padding and keeps the leading characters. So "-10.3" on
            // "Smith" gives "Smi", as does right-aligned "10.3", and "10.3" on "AB" gives " AB".
            if ((decimals > 0) && (res.Length > decimals))
            {
                res = res.Substring(0, decimals);
            }
            return res;            
        }

        /// <summary>
        /// Fetches detail only when there is no cached row or it belongs to another user. A
        /// repository result of null is stored, so the next call for the same user fetches again.
        /// </summary>
        private void LoadUserDetail() {

            if (userData == null)
                userDetail = null;
            else if ((userDetail == null) || (userDetail.UserId != userData.Id))
                userDetail = UserDetailsRepository.GetForUser(userData.Id);

        }

        /// <summary>
        /// A department id of 0 counts as no department. Otherwise the cached dep is reused while
        /// its Id still matches the user's DepartmentId.
        /// </summary>
        private void LoadDepartment()
        {
            if ((userData == null) || (userData.DepartmentId == 0))
                dep = null;
            else if ((dep == null) || (dep.Id != userData.DepartmentId))
                dep = DepartmentsRepository.Get(userData.DepartmentId);
            
        }
    
    }
}
