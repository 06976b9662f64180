/*
 * Lists time-attendance users whose worktime for the period ending at dateTo has not been
 * approved, with department, last approval date and approver. GenerateReport prepares the
 * worksheet and page header, writes a header row through CreateColumnHeaders, loads the users
 * visible to the executing user and hands them to AddUserData. AddUserData looks up each user's
 * saldo according to the approval mode in TASettings and skips users counted as approved.
 * currentWsRow is the row cursor shared by the two writers. Column widths are set from
 * columnPercentage after the data is written, in every output format.
 */
using System;
using System.Collections.Generic;
using System.Linq;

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
    public class UnconfirmedTAReport : ReportBase
    {
        private const string reportName = "UnconfirmedTAReport";
        private string reportHeaderTitle;

        int currentWsRow = 0;

        private PageOrientation pageOrientation;
        private FileFormat exportFormat;

        /// <summary>
        /// Replaced by the page width in centimetres before it is used.
        /// </summary>
        private double maxTableWidth = 190;

        private bool isPDF = false;

        private DateTime reportFrom;
        private DateTime reportTo;

        /// <summary>
        /// Share of page width for each of the five columns, in header order. The shares add up to
        /// 1.0.
        /// </summary>
        private double[] columnPercentage =
        {
            0.15,   // lastname
            0.15,  // firstname
            0.31,   // department
            0.19,   // last confirmed date
            0.20     // confirmed by;
        };


        public UnconfirmedTAReport(ReportCreatorInfo creatorInfo)
            : base(creatorInfo)
        {
        }

        #region public void GenerateReport

        /// <summary>
        /// Generates a list of users which have unconfirmed saldo for the given month;
        /// </summary>
        /// <param name="dateFrom">The starting date for this report</param>
        /// <param name="dateTo">The end date for this this report</param>
        /// <param name="OutputFormat">Format of the output file</param>
        /// <param name="executingUser">The user executing this report</param>
        /// <param name="allowedDepartments">Departments the executing user may see</param>
        /// <returns></returns>
        public string GenerateReport(DateTime dateFrom, DateTime dateTo, FileFormat OutputFormat, int executingUser, List<int> allowedDepartments)
        {
            base.Log(Message.ActionFromService, reportName, "Generate start");
            //setup
            exportFormat = OutputFormat;
            string reportFilename = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("ta_unconfirmed_report", "Unconfirmed time attendance report", reportLang);

            // Period bounds stored in fields; AddUserData reads reportTo for the saldo lookups.
            reportFrom = dateFrom;
            reportTo = dateTo;



            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;

                // PDF output turns on wrapping in the normal style and both alternating data row
                // styles, so long values break inside the fixed widths.
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                }

                // PageWidth is in inches and is converted to centimetres for the width shares
                // below.
                maxTableWidth = LengthUnitConverter.Convert(
                    (double)workSheet.PrintOptions.PageWidth,
                    LengthUnit.Inch,
                    LengthUnit.Centimeter
                    );

                //set DocumentProperties
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] =
                    TranslationManager.Translate("ta_unconfirmed_report", "Unconfirmed time attendance report", reportLang);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] =
                    CodeksConfigManager.CompanyName;

                if (pageOrientation == PageOrientation.Portrait)
                    workSheet.PrintOptions.Portrait = false;

                // Base header setup; the right section of the first page header is then set below.
                CreateHeader();

                // last line in the header is needed to get the table nicely vertically alligned
                workSheet.HeadersFooters.FirstPage.Header.RightSection.Content = "&" + 20 +
                    workSheet.Parent.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title];
                CreateFooter();

                // Column headers go first, because they advance currentWsRow to the row where
                // AddUserData starts.
                CreateColumnHeaders();
                //add users and data
                var data = new Dictionary<string, string>();
                // pridat flag pretoze len na filtrovanie userov je TA, mozme ich potom pouzit vo firmwari ako TA users
                data.Add("onlytausers", "true");

                // An empty array, so items has a value before PagedGetUsers assigns it through its
                // out parameter.
                var items = new MinimalUser[0];
                var total = 0;

                // Passes only the onlytausers filter, sort 0, start 0, count -1 and the allowed
                // departments.
                UsersRepository.PagedGetUsers(0, -1, 0, "", false, data, allowedDepartments, executingUser, out items, ref total, false);

                AddUserData(items.ToList());

                // Each column is auto-fitted and then set to its share of the page width, which
                // replaces the fitted width. Example: a 10 inch page is 25.4 cm, so the department
                // column at 0.31 gets about 7.87 cm.
                for (int i = 0; i < columnPercentage.Length; i++)
                {
                    workSheet.Columns[i].AutoFit();
                    workSheet.Columns[i].SetWidth(
                            maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);
                }

                // Scales printing so the full sheet width fits on one page.
                workSheet.PrintOptions.FitWorksheetWidthToPages = 1;


                // The name is the prefix, the year, the month without zero padding, the current
                // UTC milliseconds and the format's enum name as extension.
                reportFilename = @"UnconfirmedTAReport_" + DateTime.Now.Year +
                    "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                try
                {
                    Save(reportFilename, OutputFormat);
                    base.Log(Message.ActionFromService, reportName, "Report generated");
                }
                catch (Exception ex)
                {
                    // A save failure is only logged here, and the method goes on to return the
                    // file name.
                    base.Log(Message.ErrorFromService, reportName, "Error saving report: " + ex.Message, ex);
                }


            }
            catch (Exception ex)
            {
                // Failures before saving are logged with the exception and return null.
                base.Log(Message.ErrorFromService, reportName, ex.Message, ex);


                return null;
            }

            // Runs only when no exception reached the outer catch.
            pageOrientation = PageOrientation.Portrait;

            return reportFilename;
        }

        #endregion

        #region private void CreateColumnHeaders

        public void CreateColumnHeaders()
        {
            // The header row uses the current cursor row, with columns counted from 0.
            int row = currentWsRow;
            int col = 0;

            WriteData(TranslationManager.Translate("mm_last_name", "Last name", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_name", "First name", reportLang), row, col++);
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_confirm_date", "Last confirmed date", reportLang), row, col++);
            WriteData(TranslationManager.Translate("ta_checked_by", "Checked by:", reportLang), row, col++);

            // wrap the text
            if (isPDF)
                SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);


            // Advancing the cursor makes AddUserData start on the row below the headers.
            currentWsRow++;

        }

        #endregion

        #region private void addUserData

        /// <summary>
        /// Private method for adding statistic and user data to the excel sheet
        /// </summary>
        /// <param name="users">The current users</param>
        public void AddUserData(List<MinimalUser> users)
        {
            // Data rows start at the cursor left by CreateColumnHeaders.
            int row = currentWsRow;
            int col = 0;

            foreach (MinimalUser user in users)
            {
                UserSaldo userSaldo = null;
                // Monthly mode looks up the saldo for reportTo's year and month. The user is
                // skipped when the saldo has an admin or user approver and an approval date after
                // DateTime.MinValue.
                if (TASettings.WorktimeApprovalType == PeriodModes.Monthly)
                {
                    userSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(Convert.ToInt32(user.Id), reportTo.Year, reportTo.Month);

                    if (userSaldo != null && (userSaldo.ApprovedByAdminId != 0 || userSaldo.ApprovedByUserId != 0) && userSaldo.ApprovalDate > DateTime.MinValue)
                    {
                        continue;
                    }
                }

                // Quarterly mode looks up the saldo with month 0 for reportTo's year. The user is
                // skipped when its approval date is on or after reportTo.
                if (TASettings.WorktimeApprovalType == PeriodModes.Quarterly)
                {
                    userSaldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(Convert.ToInt32(user.Id), reportTo.Year, 0);
                   

                    if (userSaldo != null && userSaldo.ApprovalDate >= reportTo)
                    {
                        continue;
                    }
                }

                // In any other approval mode no saldo is loaded, so every user is listed with
                // empty approval cells.
                col = 0;

                WriteData(user.Lastname, row, col++);
                WriteData(user.Firstname, row, col++);
                WriteData(user.DepartmentName, row, col++);

                // The approval date is written as a date cell and given the configured short date
                // number format.
                if (userSaldo != null && userSaldo.ApprovalDate > DateTime.MinValue)
                {
                    WriteData(userSaldo.ApprovalDate.Date, row, col);
                    workSheet.Cells[row, col].Style.NumberFormat = CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern;
                    col++;
                }
                else
                {
                    WriteData("", row, col);
                }
                // Writes the saldo's ApprovedByUser, or an empty string when no saldo was loaded.
                WriteData(userSaldo != null ? (object)userSaldo.ApprovedByUser : "", row, col);

                // wrap the text;
                if (isPDF)
                    SetRowDataStyle(workSheet.Rows[row], columnPercentage.Length - 1);

                row++;



                // The cursor moves only for rows actually written, so skipped users take up no
                // rows.
                currentWsRow = row;

            }



        }

        #endregion


        /// <summary>
        /// Looks up key in the parameter dictionary and converts the text with the TypeDescriptor
        /// converter for T. A missing key returns default(T), and text the converter cannot parse
        /// throws.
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
