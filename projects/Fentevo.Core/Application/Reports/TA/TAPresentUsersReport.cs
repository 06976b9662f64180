/*
 * Builds a spreadsheet or PDF that lists time-attendance users with their last in time, current
 * statistic, presence and in-house flags, and department. GenerateReport sets up the worksheet and
 * styles, then writes the header row through CreateColumnHeaders. It loads users through
 * UsersRepository.PagedGetUsers, using the caller's parameter string plus a few overrides, and
 * passes them to AddUserData. currentWsRow is the shared row cursor: the header row is written at
 * it and advanced, and the data rows start there. isPDF is set in GenerateReport before either
 * writer runs, and it decides whether custom field columns appear and whether fixed widths and
 * cell styles are applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports.TA
{
    public class TAPresentUsersReport : ReportBase
    {
        /// <summary>
        /// Source name passed with every Log call of this report.
        /// </summary>
        private const string reportName = "TAPresentUsersReport";

        private string reportHeaderTitle;
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        private bool isPDF = false;

        private bool hasTA;
        private bool hasTAKit;
        private bool hasAC;
        private string customField1Name;
        private string customField2Name;
        private string customField3Name;

        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Next free worksheet row. CreateColumnHeaders writes at it and advances it, and
        /// AddUserData starts from it and leaves it on the row after the last data row.
        /// </summary>
        int currentWsRow = 0;
        /// <summary>
        /// Usable width in centimetres for PDF column sizing. GenerateReport replaces the 190
        /// default with the page width converted from inches.
        /// </summary>
        private double maxTableWidth = 190;

        /// <summary>
        /// Share of maxTableWidth for each fixed column, in the order CreateColumnHeaders writes
        /// them. The seven shares add up to 1.0, so in PDF output the fixed columns fill the page
        /// width exactly.
        /// </summary>
        private double[] columnPercentage =
        {
            0.1,    // lastname
            0.1,    // firstname
            0.12,   // intime
            0.13,    // statistic
            0.12,     // presence
            0.12,   // In House
            0.31,   // department
        };

        /// <summary>
        /// Custom field names read from settings. An empty name leaves its column out of non-PDF
        /// output, in both the header row and the data rows.
        /// </summary>
        public TAPresentUsersReport(ReportCreatorInfo creatorInfo)
            : base(creatorInfo)
        {
            customField1Name = SettingsRepository.GetValue("UserCustomField1", string.Empty);
            customField2Name = SettingsRepository.GetValue("UserCustomField2", string.Empty);
            customField3Name = SettingsRepository.GetValue("UserCustomField3", string.Empty);

        }

        #region public void GenerateReport

        /// <summary>
        /// Public method for generation of report
        /// </summary>
        /// <param name="OutputFormat">Format of the output file</param>
        /// <param name="executingUser">The user executing this report</param>
        /// <param name="allowedDepartments">Departments the executing user may see</param>
        /// <param name="parameters">Filter and sort parameters of the user list</param>
        /// <returns>File name</returns>
        public string GenerateReport(FileFormat OutputFormat, int executingUser, List<int> allowedDepartments, string parameters)
        {
            // License flags are read into fields at the start of each run.
            hasTA = CodeksConfigManager.haveLicense((int)LicenseTypesEnum.TAMonitor);
            hasTAKit = CodeksConfigManager.haveLicense((int)LicenseTypesEnum.TAKit);
            hasAC = CodeksConfigManager.haveLicense((int)LicenseTypesEnum.EntranceControl);


            base.Log(Message.ActionFromService, reportName, "Generate start");
            //setup
            exportFormat = OutputFormat;
            // Stays empty until the save step builds the name; any exception returns null instead.
            string reportFilename = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("ta_presence_report", "Presence report", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;

                // PDF output turns on text wrapping in the normal style and in both alternating
                // data row styles. Long values then break inside the fixed column widths set later
                // instead of running past them.
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;

                }

                // PageWidth is in inches. Example: a 10 inch page gives 25.4 cm, so the department
                // column at 0.31 gets about 7.87 cm.
                maxTableWidth = LengthUnitConverter.Convert(
                    (double)workSheet.PrintOptions.PageWidth,
                    LengthUnit.Inch,
                    LengthUnit.Centimeter
                    );

                //set DocumentProperties
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] =
                    TranslationManager.Translate("ta_presence_report", "Presence report", reportLang);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] =
                    CodeksConfigManager.CompanyName;

                //adding users and data
                if (pageOrientation == PageOrientation.Portrait)
                    workSheet.PrintOptions.Portrait = false;

                // Column headers must be written before AddUserData, because they take the row at
                // currentWsRow and advance it.
                CreateHeader();
                CreateFooter();

                CreateColumnHeaders();

                // The parameter string is split into a key/value dictionary, and the entries below
                // are added or overwritten before the query.
                var data = JUtils.SplitStringParameter(parameters);

                // pridat flag pretoze len na filtrovanie userov je TA, mozme ich potom pouzit vo firmwari ako TA users
                data.Add("onlytausers", "true");

                // override column search params with new ones mDataProp_0 ... mDataProp_n replaced with 0 ... n
                data["mDataProp_0"] = "0";
                data["mDataProp_1"] = "1";
                data["mDataProp_7"] = "4";

                // GetValue returns null for a missing key, so sort stays 0 when iSortCol_0 is
                // absent or empty and becomes 1 otherwise.
                var sortColumn = GetValue<string>(data, "iSortCol_0");
                var sortOrder = GetValue<string>(data, "sSortDir_0");
                var sort = 0;
                if (!string.IsNullOrEmpty(sortColumn))
                {
                    sort = 1;
                }

                // An empty array, so items has a value before PagedGetUsers assigns it through its
                // out parameter.
                var items = new MinimalUser[0];
                var total = 0;

                // Passes start 0, count -1, the sort flag, the merged parameters, the allowed
                // departments and the executing user.
                UsersRepository.PagedGetUsers(0, -1, sort, "", false, data, allowedDepartments, executingUser, out items, ref total, true);


                AddUserData(items.ToList());

                // In PDF output each fixed column is auto-fitted first and then set to its share
                // of maxTableWidth, which replaces the fitted width. Custom field columns are not
                // written in PDF, so only these seven columns are sized.
                if (isPDF)
                {

                    //we need to resize template
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(
                                maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);
                    }

                    // Scales printing so the full sheet width fits on one page.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // The name is the prefix, the year, the month without zero padding, the current
                // UTC milliseconds and the format's enum name as extension. For example, month 3
                // gives "_3_".
                reportFilename = @"TAPresentUsersReport_" + DateTime.Now.Year +
                    "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                // A failed save is logged and returns null instead of a file name.
                try
                {
 

                    // The name reaches the caller only if this call returns without an exception.
                    Save(reportFilename, OutputFormat);
                    base.Log(Message.ActionFromService, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    base.Log(Message.ErrorFromService, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }


            }
            catch (Exception ex)
            {
                // Any failure before the save step, including loading users, is logged with the
                // exception and returns null.
                base.Log(Message.ErrorFromService, reportName, ex.Message, ex);
                return null;
            }

            // Runs only after a successful save, since both failure paths return earlier.
            pageOrientation = PageOrientation.Portrait;

            return reportFilename;
        }
        #endregion
        #region private void CreateColumnHeaders

        /// <summary>
        /// Private method for creation of report header;
        /// </summary>
        public void CreateColumnHeaders()
        {
            // The header row uses the current cursor row, with columns counted from 0.
            int row = currentWsRow;
            int col = 0;

            WriteData(TranslationManager.Translate("mm_last_name", "Last name", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_name", "First name", reportLang), row, col++);
            WriteData(TranslationManager.Translate("blk_event_time", "EventTime", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_statistic_name", "Statistic", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_presence", "Presence", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_presence_in_house", "In House", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), row, col++);
            // Custom field headers appear only in non-PDF output and only for names that are set.
            // An empty earlier name shifts later ones left, and AddUserData applies the same
            // checks so the data lines up.
            if (!isPDF)
            {
                if (!string.IsNullOrEmpty(customField1Name)) WriteData(customField1Name, row, col++);
                if (!string.IsNullOrEmpty(customField2Name)) WriteData(customField2Name, row, col++);
                if (!string.IsNullOrEmpty(customField3Name)) WriteData(customField3Name, row, col++);

            }


            // wrap the text
            if (isPDF)
            {
                // Styles as many header cells as columnPercentage has entries, which matches the
                // seven fixed columns written in PDF mode.
                SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);
            }

            

            // Advancing the cursor makes AddUserData start on the row below the headers.
            currentWsRow++;

        }

        #endregion

        #region private void AddUserData

        /// <summary>
        /// Private method for adding statistic and user data to the excel sheet
        /// </summary>
        /// <param name="users">The users to add</param>
        public void AddUserData(List<MinimalUser> users)
        {
            DateTime tempDay = DateTime.Now;
            int row = currentWsRow;
            int col = 0;

            // Translated yes/no texts, looked up once and reused in the presence and in-house
            // columns of every row.
            string enabled = TranslationManager.Translate("takit_yes", "yes", reportLang);
            string disabled = TranslationManager.Translate("takit_no", "no", reportLang);

            string statisticName = string.Empty;

            // First pass: one TAPresentMonitorItem per user, added in the same order as users. The
            // second pass relies on that order to find each user again by index.
            List<TAPresentMonitorItem> monitorData = new List<TAPresentMonitorItem>();

            foreach (MinimalUser user in users)
            {
                TAPresentMonitorItem presence = new TAPresentMonitorItem();
                presence.UserId = Convert.ToInt32(user.Id);
                presence.Firstname = user.Firstname;
                presence.Lastname = user.Lastname;
                presence.DepartmentName = user.DepartmentName;

                presence.IsInHouse = user.IsInHouse;
                presence.IsPresent = user.IsPresent;
                presence.LastIntervalTime = user.InTime;
                // The statistic is loaded per user; when none is found, DayStatisticName is left
                // unset and written as it is.
                Statistic s = StatisticsRepository.GetById(user.TAStatusStatisticId);

                if (s != null)
                {
                    presence.DayStatisticName = s.Description;
                }

                monitorData.Add(presence);
            }

            // Second pass: one worksheet row per item, with columns in the order
            // CreateColumnHeaders wrote them.
            foreach (TAPresentMonitorItem presenceItem in monitorData)
            {
                col = 0;

                WriteData(presenceItem.Lastname, row, col++);
                WriteData(presenceItem.Firstname, row, col++);
                // An in time equal to DateTime.MinValue gives an empty cell. Otherwise the time is
                // written as day.month.year with 24-hour hours and minutes.
                WriteData((
                    presenceItem.LastIntervalTime > DateTime.MinValue ? presenceItem.LastIntervalTime.ToString("dd.MM.yyyy HH:mm") : string.Empty),
                    row,
                    col++
                );
                
                WriteData(presenceItem.DayStatisticName, row, col++);
                WriteData((presenceItem.IsPresent ? enabled : disabled), row, col++);
                WriteData((presenceItem.IsInHouse ? enabled : disabled), row, col++);
                WriteData(presenceItem.DepartmentName, row, col++);
                // The custom field columns CreateColumnHeaders added, from the user of this item.
                if (!isPDF)
                {
                    // Maps the item back to its user by position, which holds because monitorData
                    // was filled with one item per user, in order.
                    MinimalUser user = users[monitorData.IndexOf(presenceItem)];
                    if (!string.IsNullOrEmpty(customField1Name)) WriteData(user.CustomField1, row, col++);
                    if (!string.IsNullOrEmpty(customField2Name)) WriteData(user.CustomField2, row, col++);
                    if (!string.IsNullOrEmpty(customField3Name)) WriteData(user.CustomField3, row, col++);
                }

                if (isPDF)
                {
                    // PDF rows get the data row style, and the in time, statistic, presence and
                    // in-house columns (indexes 2 to 5) are centered.
                    SetRowDataStyle(workSheet.Rows[row], columnPercentage.Length - 1);
                    workSheet.Cells.GetSubrangeAbsolute(row, 2, row, 5).Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                }


                row++;
            }

            // The cursor ends on the first row after the data, so an empty user list leaves it
            // unchanged.
            currentWsRow = row;


        }

        #endregion


        /// <summary>
        /// Looks up key in the parameter dictionary and converts the text with the TypeDescriptor
        /// converter for T. A missing key returns default(T), which is null for string, and text
        /// the converter cannot parse throws.
        /// </summary>
        private T GetValue<T>(Dictionary<string, string> pagingParams, string key)
        {
            T value = default(T);

            string valueString;
            if (pagingParams.TryGetValue(key, out valueString))
            {
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                {
                    value = (T)converter.ConvertFromString(valueString);
                }
            }
            return value;
        }
    }
}
