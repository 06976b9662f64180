/*
 * Calculates report statistics for one user and day from per-statistic formula strings and adds
 * them into report-wide totals. PrepareStatsDictionary must run first. It stores the user's
 * attendance, lunch and worktime objects in public fields and builds the day's dictionary of named
 * UserStatisticSum entries from worktime times, stored sums, predefined calculated values and
 * every formula name. CalculateStatisticDictFormulas then evaluates each entry through the
 * recursive CalculateStatFormula, which parses CONST, NOT0CONST, LIMIT, MINLIMIT, SUM and
 * FLOOR_TO_HOURS expressions and reads other entries by name. The LIMIT keywords and
 * GetCalculatedValue read the fields set during preparation.
 */
using Fentevo.Application.Repositories;
using Fentevo.Application.Reports.Lunch;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Reports.TA
{
    /// <summary>
    /// Object for calculation of special "Sum" type statistical items
    /// </summary>
    public class ReportStatFormulaCalculator
    {
        /// <summary>
        /// List of available calculated statistics (predefined, and not stored in STATISTICS table)
        /// </summary>
        public static readonly List<string> calculatedValues;
        /// <summary>
        /// Fills the shared list of predefined calculated statistic names once per type. Every name
        /// added here has a matching case in the switch of GetCalculatedValue, and that switch, not
        /// this list, decides which names produce values.
        /// </summary>
        static ReportStatFormulaCalculator()
        {
            calculatedValues = new List<string>();
            calculatedValues.Add("MustWork");
            calculatedValues.Add("ComparativeMustWork");
            calculatedValues.Add("SplitTime");
            calculatedValues.Add("Lunch");
            calculatedValues.Add("Lunch2");
            calculatedValues.Add("Lunch2Minutes");
            calculatedValues.Add("LunchAppOrdered");
            calculatedValues.Add("LunchAppServed");
            calculatedValues.Add("LunchAppNotEaten");
            calculatedValues.Add("LunchAppCanceled");
            calculatedValues.Add("LunchAppNotOrdered");
            calculatedValues.Add("LunchAppChanged");
            calculatedValues.Add("Drive");
            calculatedValues.Add("HourSum");
            calculatedValues.Add("Saldo");
            calculatedValues.Add("ComparativeSaldo");
            calculatedValues.Add("Overtime");
            calculatedValues.Add("Stimulation");
            calculatedValues.Add("PeriodPlus");
            calculatedValues.Add("ComparativePeriodPlus");
            calculatedValues.Add("SaldoTotal");
            calculatedValues.Add("ComparativeSaldoTotal");
            calculatedValues.Add("RemainingLeave");
            calculatedValues.Add("RemainingOldLeave");
            calculatedValues.Add("Leave");
            calculatedValues.Add("OldLeave");
            calculatedValues.Add("UsedLeave");
            calculatedValues.Add("UsedOldLeave");
            calculatedValues.Add("SumOfSurplusHours");
            calculatedValues.Add("SumOfDeficitHours");
            calculatedValues.Add("SelectedPeriodWorkObligation");
            calculatedValues.Add("SelectedPeriodComparativeWorkObligation");
        }
        /// <summary>
        /// Dictionary of specific calculated values defined in NT/TA statistics tables although they are calculated in one formula 
        /// For example formula:
        /// {Sum([DayTotal],[Lunch],[Approved],[Drive],[Timediff],[InterimSum],[RestSum],[Std],[CarDrive],[CarDrivePrivate],[Business])}
        /// </summary>
        private Dictionary<string, string> enabledCalculatedValues;
        /// <summary>
        /// Reference to list of formulas for certain statistics, formulas are taken from the STATISTICS table and from the Dictionary in XML definition file section
        /// </summary>
        private Dictionary<string, string> statFormulasDict;
        /// <summary>
        /// Columns order in the XML definition file + statistics that are not in the XML definition file but have to be in the report file - set automatically
        /// </summary>
        private List<string> statColumnsOrder;
        /// <summary>
        /// Reference to the currentUserTANavigator - object that has all the worktimes loaded
        /// </summary>
        public TAWorktimesNavigator currentUserTANavigator;
        /// <summary>
        /// Reference to the CurrentUserTAData - object that has all columns
        /// </summary>
        public UserAttendanceData currentUserTAData;
        /// <summary>
        /// Reference to the currentUserLunchData - object that has all lunch data
        /// </summary>
        public LunchUserContainer currentUserLunchData;
        /// <summary>
        /// If true, all the actions during statistical formulas calculation are logged
        /// </summary>
        private bool logFormulaCalculation = false;
        /// <summary>
        /// Logger class
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ReportStatFormulaCalculator), "");
        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="_statFormulasDict">Dictionary of formulas from the XML definition file section <STATISTICFORMULAS></param>
        /// <param name="_enabledCalculatedValues">Dictionary of specific calculated statistics obtained from the [STATISTICS] table from columns: CALCULATE_COUNT_AS_STAT, CALCULATE_SUM_AS_STAT, CALCULATE_SALDO_AS_STAT</param>
        /// <param name="_statColumnsOrde">Columns order as defined in the XML definition file, with possible additional statistics declared in "enabledCalculatedValues" dictionary that have to be in report but not in the XML definition file</param>
        public ReportStatFormulaCalculator(Dictionary<string, string> _statFormulasDict, Dictionary<string, string> _enabledCalculatedValues, List<string> _statColumnsOrde)
        {
            // Keeps the caller's dictionaries and list by reference rather than copying them, so
            // entries the caller adds or changes later are seen by PrepareStatsDictionary and
            // CalculateStatFormula. None of the three is checked for null, so a null argument
            // throws a NullReferenceException when it is first used.
            statFormulasDict = _statFormulasDict;
            enabledCalculatedValues = _enabledCalculatedValues;
            statColumnsOrder = _statColumnsOrde;
        }
        /// <summary>
        /// Turns on or off the logging of all the actions connected with formula calculation (key steps, algorith execution steps, etc.) 
        /// Logging messages are with level DEBUG
        /// </summary>
        /// <param name="log">If true - logging is on, if false - logging is off</param>
        public void SetFormulaCalculationLogging(bool log)
        {
            // Only the trace messages in CalculateStatFormula depend on this flag: the processed
            // formula, each SUM step and the final result. The FormulaParseError message for a
            // formula without braces is logged regardless of it.
            logFormulaCalculation = log;
        }
        /// <summary>
        /// Calculates statitics that have formulas instead of simple statistics (LIMIT, SUM, CONST, COUNTOF, FLOOR_TO_HOURS)
        /// </summary>
        /// <param name="statSumsDict">Dictionary of statistics in Fentevo.Application.TA.DataTypes.UserStatisticSum type for a day (day report has Worktimes.cs entries)</param>
        /// <param name="dayWtFirst">First worktime entry for the day</param>
        /// <param name="updateEntryExitTimes">If the time off is used the time recorded in the worktime entry is adjusted with the amount of the time used by time off</param>
        /// <param name="currentUserReportStatSums">Dictionary of statistics for the whole report (non formatted), one day adds to the existent data</param>
        /// <returns></returns>
        public List<UserStatisticSum> CalculateStatisticDictFormulas(ref Dictionary<string, UserStatisticSum> statSumsDict, Worktime dayWtFirst, bool updateEntryExitTimes, ref Dictionary<string, UserStatisticSum> currentUserReportStatSums)
        {
            //statData from value stored
            //builds list of calculated statistic using formulas
            List<UserStatisticSum> statSumsList = new List<UserStatisticSum>(statSumsDict.Values);
            // Each statistic's formula reads its inputs from statSumsList, and its result
            // replaces the entry in both statSumsDict and statSumsList, so later formulas and the
            // sorted list that is returned see the calculated objects.
            foreach (UserStatisticSum statSum in new List<UserStatisticSum>(statSumsList))
            {
                //--
                int previousStatSum = statSumsDict[statSum.Name].StatSum;
                //--
                statSumsDict[statSum.Name] = CalculateStatFormula(statSum, ref statSumsList);
                // The foreach runs over a snapshot copy because this indexer assignment changes
                // statSumsList, and a List enumerator throws once its list has changed.
                // ReferenceEquals finds the slot of the original object, and when no formula
                // applies the same object comes back, so the replacement changes nothing. Because
                // later formulas read statSumsList, a formula sees calculated values only for
                // statistics processed before it in the dictionary's order, and stored values for
                // the rest.
                statSumsList[statSumsList.FindIndex(x => ReferenceEquals(x, statSum))] = statSumsDict[statSum.Name];
                //--
                if ((updateEntryExitTimes) && (dayWtFirst != null) && (dayWtFirst.StatId == statSum.StatisticId))
                {
                    // The exit time is adjusted only when the caller asks for it, and only for the
                    // statistic whose StatisticId equals the first worktime's StatId. timeSaved
                    // compares the sum captured before CalculateStatFormula with the calculated
                    // one, so it is positive only when the formula lowered the value. Both
                    // branches index "ExitTime" and "EntryTime" directly; the dictionary from
                    // PrepareStatsDictionary always has them, and a dictionary without them throws
                    // KeyNotFoundException.
                    string statFormula = string.Empty;
                    //---
                    if (statFormulasDict.ContainsKey(statSum.Name))
                        statFormula = statFormulasDict[statSum.Name];
                    //--
                    int timeSaved = previousStatSum - statSumsDict[statSum.Name].StatSum;
                    //--
                    if ((!string.IsNullOrEmpty(statFormula)) && (statFormula.Contains("LIMIT")) && (timeSaved > 0))
                    {
                        // Example: a statistic of 540 minutes under LIMIT[480] becomes 480, so
                        // timeSaved is 60 and an ExitTime of 1020 (17:00) becomes 960 (16:00).
                        // Contains also matches MINLIMIT, but such a formula only gets here when
                        // it lowered the sum.
                        statSumsDict["ExitTime"].StatSum = statSumsDict["ExitTime"].StatSum - timeSaved;// update exitTime
                    }
                    //--
                    if ((!string.IsNullOrEmpty(statFormula)) && (statFormula.Contains("NOT0CONST")))
                    {
                        // The exit time is rebuilt as the entry time plus the calculated minutes.
                        // For example, EntryTime 480 (08:00) with NOT0CONST[480,1] gives ExitTime
                        // 960 (16:00). A statistic with zero sum and count keeps its zero, so
                        // ExitTime then equals EntryTime.
                        statSumsDict["ExitTime"].StatSum = statSumsDict["EntryTime"].StatSum + statSumsDict[statSum.Name].StatSum;// update exitTime
                    }
                    //--
                }
                //--
                if (!currentUserReportStatSums.ContainsKey(statSum.Name))
                    currentUserReportStatSums[statSum.Name] = statSumsDict[statSum.Name];
                else
                {
                    // The first day a name appears, the report dictionary takes this day's object
                    // itself, so from the next day on the additions here go into that same
                    // instance. StatSum, StatCount and Distance are summed, and any other field
                    // keeps the first day's value.
                    currentUserReportStatSums[statSum.Name].StatSum += statSumsDict[statSum.Name].StatSum;
                    currentUserReportStatSums[statSum.Name].StatCount += statSumsDict[statSum.Name].StatCount;
                    currentUserReportStatSums[statSum.Name].Distance += statSumsDict[statSum.Name].Distance;
                }
            }
            //--Sort
            statSumsList.Sort();
            //--
            return statSumsList;
        }
        /// <summary>
        /// Calculates statistical sum db data using iniStatFormula string. If iniStatFormula is empty, calculates using db stored sum formula.
        /// </summary>
        /// <param name="statSum">Statistic to be processed</param>
        /// <param name="statSums">List of data from which the calculated value is obtained</param>
        /// <param name="iniStatFormula">External formula used to calculate minutes and days</param>
        /// <returns>UserStatisticSum object with calculated minutes and days</returns>
        private UserStatisticSum CalculateStatFormula(UserStatisticSum statSum, ref List<UserStatisticSum> statSums, string iniStatFormula = null)
        {
            // Resolves the formula, parses it and returns a UserStatisticSum. Recursive calls pass
            // an inner braced formula in iniStatFormula instead of looking one up by name. The
            // leading keyword selects CONST, NOT0CONST, LIMIT, MINLIMIT or a name(...) function
            // such as SUM or FLOOR_TO_HOURS. Inner {...} formulas are evaluated first and replaced
            // with RESULT_nn names, and the remaining parameters are read from statSums by name.
            if (string.IsNullOrEmpty(iniStatFormula))
                if (statFormulasDict.ContainsKey(statSum.Name))
                    iniStatFormula = statFormulasDict[statSum.Name];

            //if there is no formula in the Formulas dictionary (defined in the xml definition file in the <STATISTICFORMULA> tag) the statistic is returned unchanged
            if (string.IsNullOrEmpty(iniStatFormula))
            {
                // With no formula the very same object comes back, not one from Clone(), so the
                // caller's replacement leaves its list unchanged.
                return statSum;
            }
            else
            {
                // Every formula path below writes to and returns the object from Clone(), never
                // statSum itself.
                UserStatisticSum calculatedStatSum = statSum.Clone();
                //--
                int startFormulaId = iniStatFormula.IndexOf('{');
                // LastIndexOf is used for the end so nested inner formulas stay inside the cut.
                // For example, "{LIMIT[480]{SUM()+A;+B}}" yields "LIMIT[480]{SUM()+A;+B}".
                int endFormulaId = iniStatFormula.LastIndexOf('}');
                //-----
                if (startFormulaId < 0 || endFormulaId < 0)
                {
                    // A formula lacking either brace is logged as a parse error, and the input
                    // comes back unchanged instead of an exception being thrown.
                    log.LogMessage(Message.FormulaParseError, "Invalid statistic formula: " + statSum.Statistic.Name + " : " + iniStatFormula, null, "CalculateStatFormula");
                    return statSum;
                }
                //---
                if (logFormulaCalculation)
                    log.LogMessage(Message.LogMessage, "Processing formula: " + statSum.Name + " : " + iniStatFormula, null, "CalculateStatFormula", null, 10);
                //-----

                //parse init formula, cut out internal formula
                string formula = iniStatFormula.Substring(startFormulaId + 1, endFormulaId - startFormulaId - 1);
                // Trimming lets the StartsWith keyword tests below ignore spaces after the opening
                // brace.
                formula = formula.Trim();
                //--
                int tmpStatSum = 0;
                int tmpStatCount = 0;
                // These temporaries are shared by every branch below; in the SUM loop only
                // tmpStatSum and tmpStatCount are cleared for each parameter.
                decimal tmpDistance = 0;

                #region simple CONST value formulas
                //Check if simple formula const
                if (formula.StartsWith("CONST"))
                {
                    // CONST replaces the values with the bracketed literals whatever was stored.
                    // For example, {CONST[360,1,0]} gives StatSum 360, StatCount 1 and Distance 0.
                    // Literals left out keep the temporaries' starting 0.
                    ParseFormulaConst(formula, ref tmpStatSum, ref tmpStatCount, ref tmpDistance);
                    //--
                    calculatedStatSum.StatCount = tmpStatCount;
                    calculatedStatSum.StatSum = tmpStatSum;
                    calculatedStatSum.Distance = tmpDistance;
                    //--
                    return calculatedStatSum;
                }
                #endregion

                #region NOT0CONST - const value only if value is not 0
                //Check if simple formula NOT0CONST
                else if (formula.StartsWith("NOT0CONST"))
                {
                    // The constant applies only when the stored sum or count is positive,
                    // otherwise the clone is returned with its stored values. For example, 30
                    // stored minutes under {NOT0CONST[480,1]} become 480 and 1, while 0 and 0 stay
                    // 0. Only sum and count are replaced here; Distance keeps its cloned value.
                    if ((statSum.StatSum > 0) || (statSum.StatCount > 0))
                    {
                        ParseFormulaConst(formula, ref tmpStatSum, ref tmpStatCount, ref tmpDistance);
                        //--
                        calculatedStatSum.StatCount = tmpStatCount;
                        calculatedStatSum.StatSum = tmpStatSum;
                    }
                    return calculatedStatSum;
                }
                #endregion

                //Start for every enclosed parameter
                startFormulaId = 0;
                endFormulaId = 0;
                string key = string.Empty;
                string attributes = string.Empty;
                #region look for func1(attrib1;attrib2;attrin3) <- key=func1, attributes = attrib1;attrib2;attrin3
                // LIMIT and MINLIMIT carry their arguments in brackets rather than parentheses, so
                // they are recognised before the generic name(...) parsing. "MINLIMIT" does not
                // start with "LIMIT", so the order of these two tests does not matter.
                if (formula.StartsWith("LIMIT"))
                {
                    key = "LIMIT";
                    endFormulaId = formula.IndexOf(']');
                }
                else if (formula.StartsWith("MINLIMIT"))
                {
                    key = "MINLIMIT";
                    endFormulaId = formula.IndexOf(']');
                }
                else
                {
                    // Any other formula must contain '('. Without it IndexOf returns -1 and the
                    // Substring for the key throws ArgumentOutOfRangeException. The key is the
                    // case-sensitive text before '(' and is later matched with StartsWith("SUM")
                    // or StartsWith("FLOOR_TO_HOURS").
                    startFormulaId = formula.IndexOf('(');
                    // endFormulaId, the first ')', is measured before inner formulas are replaced
                    // below. Parameters are read from the text after it, so the index stays
                    // accurate only while braced inner formulas come after the ')'.
                    endFormulaId = formula.IndexOf(')');
                    key = formula.Substring(0, startFormulaId);
                    //--
                    if ((endFormulaId - startFormulaId) > 1)
                    {
                        attributes = formula.Substring(startFormulaId + 1, endFormulaId - startFormulaId - 1);
                    }
                }
                #endregion
                //--
                List<UserStatisticSum> parameterStatSumValues = new List<UserStatisticSum>();
                #region find inner formula, inner formulas are separated with "{}", RESULT = result of an inner formula
                // Each pass evaluates the first top-level inner formula recursively and splices
                // its generated name into the text. For example, "SUM()+{CONST[60]};+B" becomes
                // "SUM()+RESULT_00;+B", with RESULT_00 holding 60. The loop ends once no '{'
                // remains, so brackets from inner formulas are gone before LIMIT parsing looks for
                // '[' and ']'.
                while (formula.Contains('{'))
                {
                    //find inner formula, inner formulas are separated with "{}", RESULT = result of an inner formula
                    int innerFormulaStartId = formula.IndexOf('{');
                    // FindFormulaEnd returns the index of the '}' that matches the first '{'. The
                    // substring below therefore includes both braces, as the recursive call
                    // expects.
                    int innerFormulaEndId = FindFormulaEnd(formula);
                    //--
                    string innerFormulaValue = formula.Substring(innerFormulaStartId, innerFormulaEndId - innerFormulaStartId + 1);
                    innerFormulaValue = innerFormulaValue.Trim();
                    //Change inner formula with result
                    //RESULT_00 is the unique name convention of formula values
                    UserStatisticSum innerFormulaStatsSum = new UserStatisticSum();
                    // Names are numbered from the count of results so far, giving RESULT_00,
                    // RESULT_01 and so on. Each name is exactly 9 characters while fewer than 100
                    // inner formulas appear at one level.
                    innerFormulaStatsSum.Name = "RESULT_" + parameterStatSumValues.Count().ToString("D2");
                    // The recursion gets a new statistic, so a NOT0CONST inside an inner formula
                    // tests that new object's values, not the outer statistic's. It reads the same
                    // statSums list as the outer call.
                    parameterStatSumValues.Add(CalculateStatFormula(innerFormulaStatsSum, ref statSums, innerFormulaValue));
                    //--
                    formula = formula.Substring(0, innerFormulaStartId) + innerFormulaStatsSum.Name + formula.Substring(innerFormulaEndId + 1);
                }
                #endregion
                //--
                UserStatisticSum parameterStatSumValue = null;
                #region formula is LIMIT formula (min max)
                //If the formula has parameter <RESULT_>, it means that formula has been a parameter of another formula
                if (formula.Contains("RESULT_"))
                {
                    // Only the first RESULT_ name in the text is picked up, as 9 characters to
                    // match the two-digit names above, and it becomes the input for LIMIT and
                    // MINLIMIT. SUM formulas do not use this value, because each RESULT_ parameter
                    // is looked up on its own.
                    int resultIndex = formula.IndexOf("RESULT_");
                    string resultName = formula.Substring(resultIndex, 9);
                    parameterStatSumValue = parameterStatSumValues.Find((statSumToCompare) => { return statSumToCompare.Name == resultName; });
                }

                //If the formula is a special case of LIMIT type calculate in ParseFormulaLimit
                if (formula.StartsWith("LIMIT"))
                {
                    // Example: "LIMIT[480]RESULT_00" with RESULT_00 at 540 minutes first sets the
                    // clone's sum to 540, then caps it at 480. Without a RESULT_ parameter the
                    // limit applies to the statistic's own stored values.
                    ParseFormulaLimit(formula, ref calculatedStatSum, false, parameterStatSumValue);
                    //--
                    return calculatedStatSum;
                }
                else if (formula.StartsWith("MINLIMIT"))
                {
                    // MINLIMIT raises the value instead of capping it. MINLIMIT[480] turns 300
                    // minutes into 480, while 600 stays 600.
                    ParseFormulaLimit(formula, ref calculatedStatSum, true, parameterStatSumValue);
                    //--
                    return calculatedStatSum;
                }
                #endregion
                //-----
                else
                {
                    //formula is SUM or FLOOR_TO_HOURS formula
                    calculatedStatSum.StatCount = 0;
                    // SUM and FLOOR_TO_HOURS build the result from zero rather than from the
                    // stored values, and any other key leaves both sum and count at 0.
                    calculatedStatSum.StatSum = 0;

                    //parameters are spearated with ";" char
                    char[] separators = new char[] { ';' };
                    // Parameters are the ';'-separated text after the key's ')'. For example,
                    // "SUM()+DayTotal;-Lunch" yields "+DayTotal" and "-Lunch". Empty pieces from
                    // doubled separators are dropped, which keeps formulaPart[0] below valid.
                    String[] formulas = formula.Substring(endFormulaId + 1).Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    //go trough all the parameters (calculates and has parentheses "[]")
                    foreach (string formulaPart in formulas)
                    {
                        string tmpFs = formulaPart;

                        // 'z' marks a parameter without a leading operator. In a SUM it matches no
                        // case and the parameter is ignored, so every SUM parameter, the first
                        // included, needs '+', '-' or '*'.
                        char operand = 'z';
                        #region operand is the first character in tmpFs
                        if ("+-*".Contains(formulaPart[0]))
                        {
                            // extract operand
                            operand = formulaPart[0];
                            tmpFs = formulaPart.Substring(1);
                        }
                        #endregion

                        // Sum and count are cleared for each parameter, so a name that is not
                        // found contributes 0 rather than the previous parameter's values.
                        tmpStatSum = 0;
                        tmpStatCount = 0;

                        if (tmpFs.StartsWith("RESULT_"))
                        {
                            // A RESULT_ parameter takes the value computed for that inner formula.
                            // The name has to come from the loop above; for any other RESULT_
                            // name, Find returns null and reading StatSum throws.
                            tmpStatSum = parameterStatSumValues.Find((statSumToCompare) => { return statSumToCompare.Name == tmpFs; }).StatSum;
                            tmpStatCount = parameterStatSumValues.Find((statSumToCompare) => { return statSumToCompare.Name == tmpFs; }).StatCount;
                        }
                        #region using 'const' or 'not0const' in formula is const value, not const in statistics table
                        else if (tmpFs.StartsWith("CONST"))//CONST(360,0,0.0)
                        {
                            // A constant inside a SUM contributes its literals; for example,
                            // "+CONST[60,0]" adds 60 minutes and no count.
                            ParseFormulaConst(tmpFs, ref tmpStatSum, ref tmpStatCount, ref tmpDistance);
                        }
                        else if (tmpFs.StartsWith("NOT0CONST"))//NOT0CONST(360,0,0.0) - const only if value is not 0
                        {
                            // Here the outer statistic's stored values decide. The constant
                            // contributes only when that statistic had a positive sum or count,
                            // otherwise the parameter adds 0.
                            if ((statSum.StatSum > 0) || (statSum.StatCount > 0))
                                ParseFormulaConst(tmpFs, ref tmpStatSum, ref tmpStatCount, ref tmpDistance);
                        }
                        #endregion
                        #region special cases used only in global period generation reports    
                        #region COUNTOF(STATISTIC_NAME) get the number of calculated STATs in particular day, it will be 0 or 1
                        else if (tmpFs.StartsWith("COUNTOF"))
                        {
                            // COUNTOF takes the named statistic's StatCount for both sum and
                            // count. In "SUM()+COUNTOF[Lunch]", a day with a Lunch count of 1 adds
                            // 1 to each, and a statistic that is not found adds 0.
                            string countOfStatName = GetCountOfStatName(tmpFs);
                            UserStatisticSum countOfStatSum = statSums.Find(x => x.Name == countOfStatName);
                            if (countOfStatSum != null)
                            {
                                tmpStatSum = countOfStatSum.StatCount;
                                tmpStatCount = countOfStatSum.StatCount;
                            }
                        }
                        #endregion
                        #endregion
                        #region [STATISTIC_NAME], all other statistics
                        else
                        {
                            // Plain parameters are matched by exact, case-sensitive name against
                            // statSums, written without brackets, and an unknown name adds 0.
                            UserStatisticSum foundStatSum = statSums.Find(x => x.Name == tmpFs);
                            if (foundStatSum != null)
                            {
                                tmpStatSum = foundStatSum.StatSum;
                                tmpStatCount = foundStatSum.StatCount;
                            }
                        }
                        #endregion
                        //-----
                        #region SUM formula
                        if (key.StartsWith("SUM"))
                        {
                            // Operators apply left to right to the running totals. For example,
                            // "+DayTotal;-Lunch;*Factor" with 500, 30 and 2 gives ((0+500)-30)*2 =
                            // 940 minutes. Because the totals start at 0, a leading '*' yields 0.
                            switch (operand)
                            {
                                case '+':
                                    calculatedStatSum.StatSum += tmpStatSum;
                                    calculatedStatSum.StatCount += tmpStatCount;
                                    calculatedStatSum.Distance += tmpDistance;
                                    break;
                                case '-':
                                    calculatedStatSum.StatSum -= tmpStatSum;
                                    calculatedStatSum.StatCount -= tmpStatCount;
                                    calculatedStatSum.Distance -= tmpDistance;
                                    break;
                                case '*':
                                    calculatedStatSum.StatSum *= tmpStatSum;
                                    calculatedStatSum.StatCount *= tmpStatCount;
                                    calculatedStatSum.Distance *= tmpDistance;
                                    break;
                            }
                            if (logFormulaCalculation)
                                log.LogMessage(Message.LogMessage, "SUM formula: " + formulaPart + " tmpStatSum = " + tmpStatSum.ToString() + ", tmpStatCount = " + tmpStatCount.ToString() +
                                    ", calculatedStatSum.StatSum = " + calculatedStatSum.StatSum.ToString() + ", calculatedStatSum.StatCount = " + calculatedStatSum.StatCount.ToString(), null, "CalculateStatFormula", null, 10);
                        }
                        else if (key.StartsWith("FLOOR_TO_HOURS"))
                        {
                            // Integer division rounds toward zero to whole hours, so 135 becomes
                            // 120 and -135 becomes -120. Each parameter overwrites the result, so
                            // only the last one counts and its operator is not used.
                            calculatedStatSum.StatSum = (tmpStatSum / 60) * 60;
                            calculatedStatSum.StatCount = tmpStatCount;
                        }
                        #endregion
                    }
                    // Written only after SetFormulaCalculationLogging(true); it reports the totals
                    // after all parameters have been applied.
                    if (logFormulaCalculation)
                        log.LogMessage(Message.LogMessage, "Formula result: " + ", calculatedStatSum.StatSum = " + calculatedStatSum.StatSum.ToString() + ", calculatedStatSum.StatCount = " + calculatedStatSum.StatCount.ToString(), null, "CalculateStatFormula", null, 10);

                    return calculatedStatSum;
                }
            }
        }
        /// <summary>
        /// Returns the index of the '}' that closes the first '{' by counting nesting depth.
        /// Example: for "a{b{c}d}e" the scan starts at index 2. The depth rises to 2 at index 3,
        /// falls to 1 at index 5 and to 0 at index 7, where the index is not advanced any more, so
        /// 7 is returned.
        /// </summary>
        private int FindFormulaEnd(string formula)
        {
            int start = formula.IndexOf('{');
            //--
            int innerFormulaCharId = start + 1;
            int innerFormulasLeft = 1;
            // Braces must balance. If the closing '}' is missing, the scan reaches formula.Length
            // and the indexer throws IndexOutOfRangeException.
            while (innerFormulaCharId <= formula.Length && innerFormulasLeft > 0)
            {
                if (formula[innerFormulaCharId] == '{')
                {
                    innerFormulasLeft++;
                    innerFormulaCharId++;
                }
                else if (formula[innerFormulaCharId] == '}')
                {
                    innerFormulasLeft--;
                    if (innerFormulasLeft > 0)
                        innerFormulaCharId++;
                }
                else
                    innerFormulaCharId++;
            }
            return innerFormulaCharId;
        }
        /// <summary>
        /// Extracts the statistic name from COUNTOF(STATISTIC_NAME) string
        /// </summary>
        /// <param name="value">COUNTOF(STATISTIC_NAME) formatted string</param>
        /// <returns>STATISTIC_NAME</returns>
        private string GetCountOfStatName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;

            // The name sits between the first '[' and the last ']', so "COUNTOF[Lunch]" gives
            // "Lunch".
            int start = value.IndexOf('[');
            int end = value.LastIndexOf(']');

            // Without both brackets an empty string is returned.
            if (start >= 0 && end > 0)
                return value.Substring(start + 1, end - start - 1);
            else
                return string.Empty;
        }
        /// <summary>
        /// Reads up to three comma-separated literals between the first '[' and the last ']' into
        /// sum, count and distance; for example, "CONST[360,1,0]" gives 360, 1 and 0. Positions
        /// that are absent leave the matching ref argument as passed in. A literal that fails to
        /// parse throws ArgumentException with the formula text as its parameter name, and without
        /// brackets the Substring call throws.
        /// </summary>
        private void ParseFormulaConst(string value, ref int sum, ref int count, ref decimal distance)
        {
            int start = value.IndexOf('[');
            int end = value.LastIndexOf(']');
            string constValues = value.Substring(start + 1, end - start - 1);
            string[] constValuesArray = constValues.Split(',');
            //--
            if (constValuesArray.Length >= 3)
                if (!decimal.TryParse(constValuesArray[2], out distance))
                    throw new ArgumentException("Failed to parse formula CONST distance value: " + constValuesArray[2], value);
            if (constValuesArray.Length >= 2)
                if (!int.TryParse(constValuesArray[1], out count))
                    throw new ArgumentException("Failed to parse formula CONST count value: " + constValuesArray[1], value);
            // int.TryParse rejects fractions, so the sum and count literals must be whole numbers,
            // while only distance accepts a decimal.
            if (constValuesArray.Length >= 1)
                if (!int.TryParse(constValuesArray[0], out sum))
                    throw new ArgumentException("Failed to parse formula CONST sum value: " + constValuesArray[0], value);
        }
        /// <summary>
        /// Parses limit formulas: LIMIT[sum_limit, count_limit]
        /// </summary>
        /// <param name="limitFormula">parse string value</param>
        /// <param name="statData">limited input and output value</param>
        /// <param name="minLimit">flag minimum limit</param>
        /// <param name="value">calculated statatistics parameter to compare with</param>
        private void ParseFormulaLimit(string limitFormula, ref UserStatisticSum statData, bool minLimit, UserStatisticSum value)
        {
            // An inner formula result replaces the statistic's sum and count before limiting, so
            // the limit applies to that result rather than to the stored values.
            if (value != null)
            {
                statData.StatSum = value.StatSum;
                statData.StatCount = value.StatCount;
            }


            // Brackets bound the limit arguments. The caller has already replaced inner braced
            // formulas, so no nested ']' is left to confuse LastIndexOf.
            int startFormulaId = limitFormula.IndexOf('[');
            int endFormulaId = limitFormula.LastIndexOf(']');
            //--
            string innerFormulaValue = limitFormula.Substring(startFormulaId + 1, endFormulaId - startFormulaId - 1);
            //for SUM LIMIT
            int statValuesKeyId = innerFormulaValue.IndexOf(',');
            //--
            string sumLimit = "";
            string countLimit = "";
            // A comma after the first character splits "sum,count", so "[480,1]" gives a sum limit
            // of 480 and a count limit of 1. Without a comma only a sum limit applies. A leading
            // comma, as in "[,1]", is not split, and the whole text then fails the sum parse and
            // throws.
            if (statValuesKeyId > 0)
            {
                sumLimit = innerFormulaValue.Substring(0, statValuesKeyId);
                countLimit = innerFormulaValue.Substring(statValuesKeyId + 1);
            }
            else//COUNT TO LIMIT
            {
                sumLimit = innerFormulaValue;
            }
            //--
            if (!string.IsNullOrEmpty(sumLimit))
            {
                // The keywords MUSTWORK and COMPARATIVEMUSTWORK, in any letter case, cap the sum
                // at the period obligation held in currentUserTAData. They only lower the value,
                // in MINLIMIT too. A keyword whose sum is already within the obligation passes
                // none of the three tests and changes nothing.
                if ((sumLimit.ToUpper() == "MUSTWORK") && (statData.StatSum > currentUserTAData.periodWorkobligation))
                    statData.StatSum = currentUserTAData.periodWorkobligation;
                else if ((sumLimit.ToUpper() == "COMPARATIVEMUSTWORK") && (statData.StatSum > currentUserTAData.PeriodComparativeWorkObligation))
                    statData.StatSum = currentUserTAData.PeriodComparativeWorkObligation;
                else if ((sumLimit.ToUpper() != "MUSTWORK") && (sumLimit.ToUpper() != "COMPARATIVEMUSTWORK"))
                {
                    // Any other text must be an integer, or a plain Exception is thrown. LIMIT
                    // keeps the smaller value and MINLIMIT the larger, so LIMIT[480] turns 540
                    // into 480.
                    int sumLimitInt = 0;
                    //check if formula parameter is a number
                    if (!int.TryParse(sumLimit, out sumLimitInt))
                        throw new Exception("Wrong SUM LIMIT in formula, unable to parse");

                    //if the limit is a parameter, compare sum values
                    if ((!minLimit) && (sumLimitInt < statData.StatSum))
                        statData.StatSum = sumLimitInt;
                    else if ((minLimit) && (sumLimitInt > statData.StatSum))
                        statData.StatSum = sumLimitInt;
                }
            }
            //
            if (!string.IsNullOrEmpty(countLimit))
            {
                // Count keywords take their cap from the MustWork or ComparativeMustWork statistic
                // in currentUserTAData, not from the obligation fields used for sums. Otherwise
                // counts follow the sum logic, so LIMIT[480,1] caps a count of 2 at 1.
                if ((countLimit.ToUpper() == "MUSTWORK") && (statData.StatCount > currentUserTAData.GetStatisticSumByStatName("MustWork").StatCount))
                    statData.StatCount = currentUserTAData.GetStatisticSumByStatName("MustWork").StatCount;
                else if ((countLimit.ToUpper() == "COMPARATIVEMUSTWORK") && (statData.StatCount > currentUserTAData.GetStatisticSumByStatName("ComparativeMustWork").StatCount))
                    statData.StatCount = currentUserTAData.GetStatisticSumByStatName("ComparativeMustWork").StatCount;
                else if ((countLimit.ToUpper() != "MUSTWORK") && (countLimit.ToUpper() != "COMPARATIVEMUSTWORK"))
                {
                    int countLimitInt = 0;
                    //check if formula parameter is a number
                    if (!int.TryParse(countLimit, out countLimitInt))
                        throw new Exception("Wrong COUNT LIMIT in formula, unable to parse");

                    //if the limit is a parameter, compare count values
                    if ((!minLimit) && (countLimitInt < statData.StatCount))
                        statData.StatCount = countLimitInt;
                    else if ((minLimit) && (countLimitInt > statData.StatCount))
                        statData.StatCount = countLimitInt;
                }
            }
        }
        /// <summary>
        /// Makes a dictionary of statistical sums data calculated in database. 
        /// </summary>
        /// <param name="dayWtFirst">First worktme entery in a day</param>
        /// <param name="dayWtLast">Last worktime entery in a day</param>
        /// <param name="_currentUserTANavigator">Object that loaded worktimes</param>
        /// <param name="_currentUserTAData">Object that has the statistical data getched from the repositories</param>
        /// <param name="_currentUserLunchData">Object that has the lunch information</param>
        /// <returns></returns>
        public Dictionary<string, UserStatisticSum> PrepareStatsDictionary(Worktime dayWtFirst, Worktime dayWtLast, TAWorktimesNavigator _currentUserTANavigator, UserAttendanceData _currentUserTAData, LunchUserContainer _currentUserLunchData)
        {
            // These references are used by GetCalculatedValue here and by the MUSTWORK limits
            // during later formula calculation, so this method must run for a day before that
            // day's CalculateStatisticDictFormulas call.
            currentUserTAData = _currentUserTAData;
            currentUserLunchData = _currentUserLunchData;
            currentUserTANavigator = _currentUserTANavigator;
            //--
            Dictionary<string, UserStatisticSum> statSumsDict = new Dictionary<string, UserStatisticSum>();
            //--
            UserStatisticSum statSumData = new UserStatisticSum();
            // DayNumber has sum 0 and count 1 for every day, so adding it across a report's days
            // in CalculateStatisticDictFormulas gives the number of days as its count.
            statSumData.Name = "DayNumber";
            statSumData.StatSum = 0;
            statSumData.StatCount = 1;
            statSumsDict.Add("DayNumber", statSumData);
            //--
            statSumData = new UserStatisticSum();
            statSumData.Name = "EntryTime";
            statSumData.StatSum = 0;
            if (dayWtFirst != null)
                statSumData.StatSum = dayWtFirst.InTime.Hour * 60 + dayWtFirst.InTime.Minute;
            statSumData.StatCount = 1;
            statSumsDict.Add("EntryTime", statSumData);
            //--
            statSumData = new UserStatisticSum();
            statSumData.Name = "ExitTime";
            statSumData.StatSum = 0;
            if (dayWtLast != null)
            {
                // With SplitTime 0 the exit is the last worktime's out-time, otherwise the first
                // worktime's out-time is used. That branch reads dayWtFirst whenever dayWtLast is
                // not null, so a caller passing a last worktime must also pass a first one.
                if (currentUserTAData.SplitTime == 0)
                    statSumData.StatSum = dayWtLast.OutTime.Hour * 60 + dayWtLast.OutTime.Minute;
                else
                    statSumData.StatSum = dayWtFirst.OutTime.Hour * 60 + dayWtFirst.OutTime.Minute;
            }
            statSumData.StatCount = 1;
            statSumsDict.Add("ExitTime", statSumData);
            //--
            statSumData = new UserStatisticSum();
            // The event times mirror EntryTime and ExitTime, with the same SplitTime rule, but
            // come from EventInTime and EventOutTime.
            statSumData.Name = "EventEntryTime";
            statSumData.StatSum = 0;
            if (dayWtFirst != null)
                statSumData.StatSum = dayWtFirst.EventInTime.Hour * 60 + dayWtFirst.EventInTime.Minute;
            statSumData.StatCount = 1;
            statSumsDict.Add("EventEntryTime", statSumData);
            //--
            statSumData = new UserStatisticSum();
            statSumData.Name = "EventExitTime";
            statSumData.StatSum = 0;
            if (dayWtLast != null)
            {
                if (currentUserTAData.SplitTime == 0)
                    statSumData.StatSum = dayWtLast.EventOutTime.Hour * 60 + dayWtLast.EventOutTime.Minute;
                else
                    statSumData.StatSum = dayWtFirst.EventOutTime.Hour * 60 + dayWtFirst.EventOutTime.Minute;
            }
            statSumData.StatCount = 1;
            statSumsDict.Add("EventExitTime", statSumData);
            //--
            statSumData = new UserStatisticSum();
            // DaySum adds DayTotal over accepted and business_travel_on_business_premises
            // worktimes on the first worktime's date. Without a first worktime, the navigator's
            // overload without a date is used.
            statSumData.Name = "DaySum";
            if (dayWtFirst != null)
                statSumData.StatSum = currentUserTANavigator.GetWorktimes(dayWtFirst.startDay.Date, WorktimesRecordType.accepted, WorktimesRecordType.business_travel_on_business_premises).Sum(w => w.DayTotal);
            else
                statSumData.StatSum = currentUserTANavigator.GetWorktimes(WorktimesRecordType.accepted, WorktimesRecordType.business_travel_on_business_premises).Sum(w => w.DayTotal);
            statSumData.StatCount = 1;
            statSumsDict.Add("DaySum", statSumData);
            //--Statistics stored in (UT_REP_DATA) procedure result fields
            foreach (UserStatisticSum subStatSum in currentUserTAData.StatisticSums)
            {
                // Stored sums are merged by name. The first is added through Clone(), and later
                // ones with the same name, including the fixed entries above, add their sum and
                // count into it instead of failing. Distance is not merged.
                if (!statSumsDict.ContainsKey(subStatSum.Name))
                    statSumsDict[subStatSum.Name] = subStatSum.Clone();
                else
                {
                    statSumsDict[subStatSum.Name].StatSum += subStatSum.StatSum;
                    statSumsDict[subStatSum.Name].StatCount += subStatSum.StatCount;
                }
            }
            //--Calculated from stored procedure
            foreach (string key in enabledCalculatedValues.Keys)
            {
                // Keys are predefined calculated value names, and values are the report statistic
                // names they appear under; an empty name creates no entry for that key.
                string name = enabledCalculatedValues[key];
                if (!string.IsNullOrEmpty(name))
                {
                    statSumData = new UserStatisticSum();
                    statSumData.Name = name;
                    int minutes = 0;
                    int days = 0;
                    GetCalculatedValue(key, ref minutes, ref days);
                    statSumData.StatSum = minutes;
                    statSumData.StatCount = days;
                    // Add throws ArgumentException when the name already came from the stored sums
                    // or the fixed entries above.
                    statSumsDict.Add(name, statSumData);
                }
                //--we have to collect all of this values
                if ((key == "MustWork") && (name != "MustWork"))
                {
                    // When an obligation value is configured under another name, it is also added
                    // under its own name, so formulas can reference MustWork, ComparativeMustWork
                    // or the selected period obligations directly. The copy takes statSumData's
                    // current sum and count, and Add throws if that name already exists.
                    UserStatisticSum statValuesData = new UserStatisticSum();
                    statValuesData.Name = "MustWork";
                    statValuesData.StatSum = statSumData.StatSum;
                    statValuesData.StatCount = statSumData.StatCount;
                    statSumsDict.Add("MustWork", statValuesData);
                }
                //--
                if ((key == "ComparativeMustWork") && (name != "ComparativeMustWork"))
                {
                    UserStatisticSum statValuesData = new UserStatisticSum();
                    statValuesData.Name = "ComparativeMustWork";
                    statValuesData.StatSum = statSumData.StatSum;
                    statValuesData.StatCount = statSumData.StatCount;
                    statSumsDict.Add("ComparativeMustWork", statValuesData);
                }
                //--
                if (key == "SelectedPeriodComparativeWorkObligation" && (name != "SelectedPeriodComparativeWorkObligation"))
                {
                    UserStatisticSum statValuesData = new UserStatisticSum();
                    statValuesData.Name = "SelectedPeriodComparativeWorkObligation";
                    statValuesData.StatSum = statSumData.StatSum;
                    statValuesData.StatCount = statSumData.StatCount;
                    statSumsDict.Add("SelectedPeriodComparativeWorkObligation", statValuesData);
                }
                //--
                if (key == "SelectedPeriodWorkObligation" && (name != "SelectedPeriodWorkObligation"))
                {
                    UserStatisticSum statValuesData = new UserStatisticSum();
                    statValuesData.Name = "SelectedPeriodWorkObligation";
                    statValuesData.StatSum = statSumData.StatSum;
                    statValuesData.StatCount = statSumData.StatCount;
                    statSumsDict.Add("SelectedPeriodWorkObligation", statValuesData);
                }
            }
            //--
            foreach (string statColumn in statColumnsOrder)
            {
                // Report columns that have a formula but no entry yet get one here. Its starting
                // value comes from GetCalculatedValue, which gives 0 and 0 for names its switch
                // does not know, before CalculateStatisticDictFormulas evaluates the formula.
                string formula = string.Empty;
                //--
                if (statFormulasDict.ContainsKey(statColumn))
                    formula = statFormulasDict[statColumn];
                else
                    continue;
                //--
                if (statSumsDict.ContainsKey(statColumn)) //formula is calculated in the database and inserted in the Formulas dictionary in the CalculatedValues dictionary, statistic should be already included
                    continue;
                else  //formula is not calculated in the database and calculation needs to be added
                {
                    statSumData = new UserStatisticSum();
                    statSumData.Name = statColumn;
                    //--
                    Statistic stat = StatisticsRepository.FindStatisticByName(statColumn);
                    // StatisticId and Description are filled only when the statistics repository
                    // knows the name. StatisticId is what CalculateStatisticDictFormulas compares
                    // with the first worktime's StatId before adjusting the exit time.
                    if (stat != null)
                    {
                        statSumData.StatisticId = ((FentevoObject)stat).Id;
                        statSumData.Description = stat.Description;
                    }
                    //--
                    int minutes = 0;
                    int days = 0;
                    GetCalculatedValue(statColumn, ref minutes, ref days);
                    statSumData.StatSum = minutes;
                    statSumData.StatCount = days;
                    statSumsDict.Add(statColumn, statSumData);

                }
            }
            //--Just in order to have all statistics in the dictionary even if value is not calculated
            foreach (string key in statFormulasDict.Keys)
            {
                // Every formula name gets an entry, at zero when nothing else supplied one,
                // because CalculateStatisticDictFormulas only evaluates formulas for names that
                // are present in this dictionary.
                if (!statSumsDict.ContainsKey(key))
                {
                    statSumData = new UserStatisticSum();
                    statSumData.Name = key;
                    //--
                    Statistic stat = StatisticsRepository.FindStatisticByName(key);
                    if (stat != null)
                    {
                        statSumData.StatisticId = ((FentevoObject)stat).Id;
                        statSumData.Description = stat.Description;
                    }
                    statSumData.StatSum = 0;
                    statSumData.StatCount = 0;
                    statSumsDict.Add(key, statSumData);
                }
            }
            return statSumsDict;
        }
        /// <summary>
        /// Specific calculated statistic values (predefined, not stored in STATISTICS table), spealised in calculatedValues List<>
        /// </summary>
        /// <param name="calcValueName">The name of calculated statistic, for example "MustWork"</param>
        /// <param name="minutes">Returns minutes of statistic</param>
        /// <param name="days">Returns days of statistic</param>
        public void GetCalculatedValue(string calcValueName, ref int minutes, ref int days)
        {
            // Both outputs are cleared first, so an unknown name, or a case that sets only one
            // output, returns 0 for the other. The cases read currentUserTAData and, for the
            // LunchApp values, currentUserLunchData; these must be set first, by
            // PrepareStatsDictionary or directly through the public fields.
            minutes = 0;
            days = 0;
            //--
            switch (calcValueName)
            {
                case "MustWork":
                    minutes = currentUserTAData.periodWorkobligation;
                    days = currentUserTAData.periodWorkobligationCount;
                    break;
                case "ComparativeMustWork":
                    minutes = currentUserTAData.PeriodComparativeWorkObligation;
                    days = currentUserTAData.PeriodComparativeWorkObligationCount;
                    break;
                case "SelectedPeriodWorkObligation":
                    minutes = currentUserTAData.selectedPeriodWorkObligation;
                    days = currentUserTAData.selectedPeriodWorkObligation;
                    break;
                case "SelectedPeriodComparativeWorkObligation":
                    minutes = currentUserTAData.SelectedPeriodComparativeWorkObligation;
                    days = currentUserTAData.SelectedPeriodComparativeWorkObligation;
                    break;
                // SplitTime, Lunch and Drive report only a count; the lunch count, for instance,
                // ends up in StatCount with StatSum 0.
                case "SplitTime":
                    days = currentUserTAData.SplitTime;
                    break;
                case "Lunch":
                    days = currentUserTAData.LunchCount;
                    break;
                case "Lunch2":
                    minutes = currentUserTAData.Lunch2Minutes;
                    days = currentUserTAData.Lunch2Count;
                    break;
                case "Lunch2Minutes":
                    minutes = currentUserTAData.Lunch2Minutes;
                    days = currentUserTAData.Lunch2Count;
                    break;
                case "Drive":
                    days = currentUserTAData.DriveCount;
                    break;
                // HourSum through ComparativeSaldoTotal report minutes only, and their count stays
                // 0.
                case "HourSum":
                    minutes = currentUserTAData.periodSum;
                    break;
                case "Saldo":
                    minutes = currentUserTAData.periodSaldo;
                    break;
                case "ComparativeSaldo":
                    minutes = currentUserTAData.PeriodComparativeSaldo;
                    break;
                case "Overtime":
                    minutes = currentUserTAData.periodOvertime;
                    break;
                case "Stimulation":
                    minutes = currentUserTAData.periodStimulation;
                    break;
                case "PeriodPlus":
                    minutes = currentUserTAData.periodPlus;
                    break;
                case "ComparativePeriodPlus":
                    minutes = currentUserTAData.PeriodComparativePlus;
                    break;
                case "SaldoTotal":
                    minutes = currentUserTAData.UserYearData.TotalSaldo;
                    break;
                case "ComparativeSaldoTotal":
                    minutes = currentUserTAData.UserYearData.ComparativeSaldo;
                    break;
                case "RemainingLeave":
                    // Remaining values subtract used from granted for both minutes and days. For
                    // example, Leave 9600 and UsedLeave 2400 minutes give 7200, and 20 minus 5
                    // days gives 15. The result is negative whenever more was used than granted.
                    minutes = currentUserTAData.UserYearData.Leave - currentUserTAData.UserYearData.UsedLeave;
                    days = currentUserTAData.UserYearData.LeaveDays - currentUserTAData.UserYearData.UsedLeaveDays;
                    break;
                case "RemainingOldLeave":
                    minutes = currentUserTAData.UserYearData.OldLeave - currentUserTAData.UserYearData.UsedOldLeave;
                    days = currentUserTAData.UserYearData.OldLeaveDays - currentUserTAData.UserYearData.UsedOldLeaveDays;
                    break;
                // The PreviousLeave cases follow the Leave pattern. They are reached when such a
                // name is passed as a formula column, an enabled calculated value key, or directly
                // by a caller.
                case "RemainingPreviousLeave":
                    minutes = currentUserTAData.UserYearData.PreviousLeave - currentUserTAData.UserYearData.UsedPreviousLeave;
                    days = currentUserTAData.UserYearData.PreviousLeaveDays - currentUserTAData.UserYearData.UsedPreviousLeaveDays;
                    break;
                case "Leave":
                    minutes = currentUserTAData.UserYearData.Leave;
                    days = currentUserTAData.UserYearData.LeaveDays;
                    break;
                case "OldLeave":
                    minutes = currentUserTAData.UserYearData.OldLeave;
                    days = currentUserTAData.UserYearData.OldLeaveDays;
                    break;
                case "PreviousLeave":
                    minutes = currentUserTAData.UserYearData.PreviousLeave;
                    days = currentUserTAData.UserYearData.PreviousLeaveDays;
                    break;
                case "UsedLeave":
                    minutes = currentUserTAData.UserYearData.UsedLeave;
                    days = currentUserTAData.UserYearData.UsedLeaveDays;
                    break;
                case "UsedOldLeave":
                    minutes = currentUserTAData.UserYearData.UsedOldLeave;
                    days = currentUserTAData.UserYearData.UsedOldLeaveDays;
                    break;
                case "UsedPreviousLeave":
                    minutes = currentUserTAData.UserYearData.UsedPreviousLeave;
                    days = currentUserTAData.UserYearData.UsedPreviousLeaveDays;
                    break;
                // LunchAppOrdered adds the period summary's Normal, NotEaten and Canceled counts,
                // while LunchAppServed adds Normal and NotOrdered. For example, Normal 10,
                // NotEaten 2, Canceled 1 and NotOrdered 3 give 13 for each.
                case "LunchAppOrdered":
                    days = currentUserLunchData.PeriodSummary.Normal + currentUserLunchData.PeriodSummary.NotEaten + currentUserLunchData.PeriodSummary.Canceled;
                    break;
                case "LunchAppServed":
                    days = currentUserLunchData.PeriodSummary.Normal + currentUserLunchData.PeriodSummary.NotOrdered;
                    break;
                case "LunchAppNotEaten":
                    days = currentUserLunchData.PeriodSummary.NotEaten;
                    break;
                case "LunchAppCanceled":
                    days = currentUserLunchData.PeriodSummary.Canceled;
                    break;
                case "LunchAppNotOrdered":
                    days = currentUserLunchData.PeriodSummary.NotOrdered;
                    break;
                case "LunchAppChanged":
                    days = currentUserLunchData.PeriodSummary.Changed;
                    break;
                // Surplus and deficit hours arrive as minutes only, with the count left at 0.
                case "SumOfSurplusHours":
                    minutes = currentUserTAData.SumOfSurplusHours;
                    break;
                case "SumOfDeficitHours":
                    minutes = currentUserTAData.SumOfDeficitHours;
                    break;
            }
        }
    }
}
