/*
 * Turns one export template line into text for one user and one period. The caller fills the
 * public fields and Line, then calls FillData, which replaces each {NAME(arg)format} placeholder
 * through the regex and LineDataHandlerMethod. That method picks a value by NAME and passes it,
 * with the format text after the parentheses, to FormatString or FormatDouble, or formats a date
 * with that text as a .NET date format. Numbers use this handler's own writable copy of the
 * current culture's number format, whose decimal separator can be changed through
 * DecimalSeparator.
 */
using System;
using System.Linq;
using System.Timers;
using System.Text.RegularExpressions;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using System.Globalization;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Keeps its state between calls, and FillData rewrites Line, so each new template line must be
    /// assigned before the next call.
    /// </summary>
    internal class SmartExportDataHandler
    {
        /// <summary>
        /// Date, DateTo, PeriodFrom and PeriodTo only feed the date placeholders; Minutes drives
        /// every hour, minute, time and sign placeholder, and Days the day ones.
        /// </summary>
        public DateTime Date;
        public DateTime DateTo;
        public Domain.User  userData;
        public string Text;
        public DateTime Hours;
        public int Days;
        public int Minutes;
        /// <summary>
        /// Minutes in one working day, used by MINUTES2DAYS; zero or less leaves that placeholder
        /// empty.
        /// </summary>
        public int MustWork;
        public DateTime PeriodFrom;
        public DateTime PeriodTo;

        public string Line;
        /// <summary>
        /// Used by FormatDouble for every number, so DecimalSeparator also decides what the ! flag
        /// strips.
        /// </summary>
        private NumberFormatInfo numberFormatInfo;

        private Regex reg;  // matching {name(formating)text}
        private MatchEvaluator DataReplacer;

        /// <summary>
        /// Changes the separator only on this handler's own number format, which FormatDouble uses.
        /// </summary>
        public string DecimalSeparator
        {
            get { return numberFormatInfo.NumberDecimalSeparator; }
            set { numberFormatInfo.NumberDecimalSeparator = value; }
        }

        public SmartExportDataHandler()
        {
            // Group 1 is the name up to "(", group 2 the text inside the parentheses, and group 3
            // the text after ")" up to "}". In {USER_CODE()10.5}, group 1 is USER_CODE, group 2 is
            // empty and group 3 is 10.5, which becomes the format text.
            reg = new Regex(@"\{([^\(]+)\(([^\)]*)\)([^\}]*)\}");
            DataReplacer = new MatchEvaluator(LineDataHandlerMethod);
            // NumberDecimalSeparator is read-only property, but we need change it
            numberFormatInfo = new CultureInfo(CultureInfo.CurrentCulture.Name, false).NumberFormat;
        }

        #region public 

        /// <summary>
        /// After all properties set preform replace all coded data to real values
        /// </summary>
        /// <returns></returns>
        public string FillData()
        {
            string result = string.Empty;
            // Line must be set; a line reading EMPTY in any letter case yields an empty string
            // with no substitution.
            if (Line.ToUpper() == "EMPTY") return result;
            // featured string combinations returned to "{" before decode. For example, %%{text -> {text
            Line = Line.Replace("%%{", "{");
            // Placeholders whose name has no case below are replaced by an empty string.
            result = reg.Replace(Line, DataReplacer);
            // replace all \t symbols to tab symbol
            result = Regex.Replace(result, @"\\t", "\t");
            return result;
        }

        #endregion public 

        #region private functions for FillData

        /// <summary>
        /// Every pattern string is replaced by its formatted value
        /// </summary>
        /// <param name="m">Regular expresion match object</param>
        /// <returns>replace string for the matched element</returns>
        private string LineDataHandlerMethod(Match m)
        {
            // The text after the parentheses is the format for every placeholder; group 2 is read
            // only by HOURS_ROUND.
            string formatiniBuffer = m.Groups[3].Value;
            string HandlerData = string.Empty;
            double d;
            int hpart, mpart;
            Department depObj;
            int d1, d2;
            double rounder;
            TimeSpan time;
            int paddinglength = 0;

            switch (m.Groups[1].Value)
            {
                case "USER_CODE": HandlerData = FormatString(userData.Code, formatiniBuffer); break;
                case "USER_CARD": HandlerData = FormatString(userData.Card, formatiniBuffer); break;
                case "STAT": HandlerData = FormatString(Text, formatiniBuffer); break;
                case "USER_ID": HandlerData = FormatString(userData.PersonalId, formatiniBuffer); break;
                case "USER_EXTERNAL_ID": HandlerData = FormatString(userData.ExternalId, formatiniBuffer); break;
                case "USER_EXPORT_ID": HandlerData = FormatString(userData.ExportId, formatiniBuffer); break;
                case "USER_NAME": HandlerData = FormatString(userData.LastAndFirstName, formatiniBuffer); break;
                case "USER_DEPARTMENT":
                    // Looks the department up by id and writes its code; if none is found, the
                    // placeholder becomes empty.
                    depObj = DepartmentsRepository.Get(userData.DepartmentId, true);
                    if (depObj != null)
                    {
                        HandlerData = FormatString(depObj.Code, formatiniBuffer);
                    }
                    break;
                case "USER_DEPARTMENT_NAME": HandlerData = FormatString(userData.DepartmentName, formatiniBuffer); break;
                case "USER_GROUP_ID":
                    HandlerData = string.Empty;
                    // Only the first access group counts; a user with none gets an empty value.
                    if (userData.AccessGroups.Count() > 0)
                    {
                        AccessesCollection ag = userData.AccessGroups[0];
                        HandlerData = FormatDouble(ag.Id, formatiniBuffer);
                    } break;
                case "USER_GROUP_NAME":
                    HandlerData = string.Empty;
                    if (userData.AccessGroups.Count() > 0)
                    {
                        AccessesCollection ag = userData.AccessGroups[0];
                        HandlerData = FormatString(ag.Name, formatiniBuffer);
                    } break;
                case "USER_CUST_FIELD1": HandlerData = FormatString(userData.CustomField1, formatiniBuffer); break;
                case "USER_CUST_FIELD2": HandlerData = FormatString(userData.CustomField2, formatiniBuffer); break;
                case "USER_CUST_FIELD3": HandlerData = FormatString(userData.CustomField3, formatiniBuffer); break;
                case "HOURS":
                    // Exact hours: 135 minutes give 2.25.
                    d = ((double)Minutes) / 60;
                    HandlerData = FormatDouble(d, formatiniBuffer);
                    break;
                case "HOURS_FLOOR":
                    // Integer division truncates toward zero, so 135 gives 2 and -135 gives -2.
                    d = ((int)(Minutes / 60));
                    HandlerData = FormatDouble(d, formatiniBuffer);
                    break;
                case "HOURS_ROUND":
                    // Group 2 holds the step; if it isn't a whole number, the raw minute count is
                    // written instead.
                    if (int.TryParse(m.Groups[2].Value, out d1) == false)
                    {
                        HandlerData = FormatDouble(Minutes, formatiniBuffer);
                        break;
                    }
                    d = Minutes / 60;
                    hpart = Minutes % 60;
                    mpart = hpart;
                    if (d1 == 0 || mpart == 0)
                    {
                        HandlerData = FormatDouble(d, formatiniBuffer);
                        break;
                    }
                    // Whole-number arithmetic until the final * 0.5. With Minutes 160 and step 15,
                    // the remainder is 40, (40-1)/15 = 2, and 2 - 2/2 = 1, so 0.5 is added to 2
                    // hours, giving 2.5. With Minutes 135 the remainder is 15 and (15-1)/15 = 0,
                    // so the result stays 2.
                    rounder = ((((mpart - 1) / d1) - ((mpart - 1) / d1) / 2) * 0.5);
                    d = (int)d + rounder;
                    HandlerData = FormatDouble(d, formatiniBuffer);
                    break;
                case "ABS_HOURS_FLOOR":
                    // The division happens before Math.Abs, so -135 gives 2.
                    d = (int)Math.Abs(Minutes / 60);
                    HandlerData = FormatDouble(d, formatiniBuffer);
                    break;
                case "DAYS": HandlerData = FormatDouble(Days, formatiniBuffer); break;
                case "ABS_DAYS": HandlerData = FormatDouble(Math.Abs(Days), formatiniBuffer); break;
                case "MINUTES": HandlerData = FormatDouble(Minutes, formatiniBuffer); break;
                case "HOUR_MINUTES":
                    // Takes the fractional hour back to minutes. For example, 135 gives 15. For
                    // negative Minutes, this is 60 minus the remainder: -135 gives
                    // 45.
                    HandlerData = FormatDouble(((Minutes % 60) + 60) % 60, formatiniBuffer);
                    break;
                case "DATE":
                    HandlerData = Date.ToString(formatiniBuffer);
                    break;
                case "DATETO":
                    HandlerData = DateTo.ToString(formatiniBuffer);
                    break;
                case "PERIOD_START":
                    HandlerData = PeriodFrom.ToString(formatiniBuffer);
                    break;
                case "PERIOD_END":
                    HandlerData = PeriodTo.ToString(formatiniBuffer);
                    break;
                case "TIME":
                    // Whole days of the span are folded into the hour count: 1500 minutes is 1 day
                    // 1 hour, written 25:00. The absolute value is formatted, and a minus sign is
                    // put in front for negative Minutes.
                    time = new TimeSpan(0, Math.Abs(Minutes), 0);
                    HandlerData = (((time.Days * 24) + time.Hours).ToString("##00") + ":" + time.Minutes.ToString("00"));
                    if (Minutes < 0)
                    {
                        HandlerData = "-" + HandlerData;
                    }
                    break;
                case "SIGN":
                    // The format text supplies the sign characters, the first for zero or positive
                    // and the second for negative, as in +-. It must hold at least two characters
                    // when Minutes is negative.
                    if (Minutes < 0) HandlerData = formatiniBuffer[1].ToString();
                    else HandlerData = formatiniBuffer[0].ToString();
                    break;
                case "MINUTES2DAYS":
                    if (MustWork > 0)
                    {
                        // Minutes / MustWork is integer division, so the count is already whole
                        // before Floor. 1000 minutes with MustWork 480 give 2, and -1000 also
                        // gives 2.
                        if (Minutes < 0) HandlerData = FormatDouble(Math.Floor((float)Math.Abs(Minutes / MustWork)), formatiniBuffer);
                        else HandlerData = FormatDouble(Math.Floor((float)(Minutes / MustWork)), formatiniBuffer);
                    }
                    break;
                case "SPACE":
                    // The format text is the number of spaces to write; text that isn't a number
                    // stops the whole line with an exception.
                    if (!int.TryParse(formatiniBuffer, out paddinglength))
                    {
                        throw new Exception("Wrong SPACE length in line handler, unable to parse");
                    }
                    HandlerData = (new String(' ', paddinglength));
                    break;
            }

            return HandlerData;
        }

        /// <summary>
        /// The format text is [flags]length[.decimals], where $ pads with zeros instead of spaces,
        /// - aligns left and ! drops the decimal separator. A length is required, because an empty
        /// or non-numeric one makes Convert.ToInt32 throw, and it must be at least decimals plus
        /// one. For $5.2 and 3.14159 the built format is {0,5:000.00}, giving 003.14, or 00314 with
        /// !.
        /// </summary>
        private string FormatDouble(double d, string iniFormater)
        {
            int decimalSize = 0;
            int length = 1;
            bool leadZero = iniFormater.IndexOf('$') > -1;
            bool leftAlign = iniFormater.IndexOf('-') > -1;
            bool noDecimals = iniFormater.IndexOf('!') > -1;
            iniFormater = iniFormater.Replace("$", "");
            iniFormater = iniFormater.Replace("-", "");
            iniFormater = iniFormater.Replace("!", "");
            // A # digit prints nothing when it has no value, so without $ the width comes from the
            // alignment part and the number is space-padded: 5.2 builds {0,5:##0.00}, and 3.14159
            // becomes " 3.14".
            char fill = leadZero ? '0' : '#';

            string formater = "{0,";

            int pos = iniFormater.IndexOf('.');
            if (pos > 0)
            {
                string tmp = iniFormater.Substring(pos + 1);
                decimalSize = Convert.ToInt32(tmp);
                tmp = iniFormater.Substring(0, pos);
                length = Convert.ToInt32(tmp);
            }
            else
            {
                length = Convert.ToInt32(iniFormater);
            }

            if (leftAlign)
                length *= -1;

            formater += length.ToString() + ":";
            if (decimalSize > 0)
            {
                formater += new String(fill, Math.Abs(length) - 1 - decimalSize) + "0." + new String('0', decimalSize);
            }
            else
            {
                formater += new String(fill, Math.Abs(length) - 1) + "0";

            }

            formater += "}";

            // The separator removed is the one in numberFormatInfo, the same one used to write the
            // number.
            if (noDecimals && decimalSize > 0)
            {
                string ww = String.Format(numberFormatInfo, formater, d);
                return ww.Replace(DecimalSeparator, "");
            }
            else
                return String.Format(numberFormatInfo, formater, d);
        }

        /// <summary>
        /// For text, the format is [flags]width[.maxlength], and numbers that don't parse count as
        /// 0; null or empty input becomes empty. With 10.5 and ABCDEFG, the width is capped to 5,
        /// {0,5} keeps all 7 characters, and the cut below gives ABCDE.
        /// </summary>
        private string FormatString(string s, string iniFormater)
        {
            if (String.IsNullOrEmpty(s))
            {
                s = String.Empty;
            }
            bool iszeroleads = iniFormater.IndexOf('$') > -1;
            string leftalign = iniFormater.IndexOf('-') > -1 ? "-" : "";
            iniFormater = iniFormater.Replace("$", "");
            iniFormater = iniFormater.Replace("-", "");
            int decimals = 0;
            int fieldSize = 0;

            int pos = iniFormater.IndexOf('.');
            string tmp;

            string formater = "{0";
            if (pos > 0)
            {
                tmp = iniFormater.Substring(0, pos);
                int.TryParse(tmp, out fieldSize);
                tmp = string.Empty;
                // A trailing dot, as in 10., sets no maximum length.
                if (iniFormater.Length - 1 > pos)
                {
                    tmp = iniFormater.Substring(pos + 1);
                    int.TryParse(tmp, out decimals);
                }
            }
            else
            {
                int.TryParse(iniFormater, out fieldSize);
            }
            // The field is never wider than its maximum length, so the cut below keeps the data
            // and not the alignment padding.
            if (decimals > 0 && fieldSize > decimals)
                fieldSize = decimals;
            formater += "," + leftalign + fieldSize.ToString();
            formater += "}";
            s = s.Trim();
            string returnString = String.Format(formater, s);

            if (iszeroleads)
            {
                // $ removes the alignment spaces and pads with zeros on the left up to the width,
                // even when - was given.
                returnString = returnString.Trim().PadLeft(fieldSize, '0');
            }

            if (decimals > 0 && returnString.Length > decimals)
            {
                returnString = returnString.Substring(0, decimals);
            }

            return returnString;
        }

        #endregion private functions for FillData
    }

}
