/*
 * Builds a user listing report, one row per user with cards, IDs, department, access groups, time
 * attendance flag, validity and an empty signature cell, and saves it as a spreadsheet or PDF. The
 * constructor decides which columns are shown from licenses and settings by zeroing their width
 * shares, and reads the optional custom field names. GenerateReport writes column headers, then
 * AddUserData writes the rows; both share currentWsRow, so headers must come first. Columns with a
 * zero share are deleted before saving. Errors are logged and make the method return null.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;

namespace Fentevo.Application.Reports
{
    public class UsersReportADV : ReportBase
    {
        private const string reportName = "UserReport";
        private string reportHeaderTitle;
        private DateTime StartDate;
        private DateTime StopDate;
        PageOrientation pageOrientation;

        FileFormat exportFormat;

        private string customField1Name;
        private string customField2Name;
        private string customField3Name;

        IMessageLog log = MessageLogFactory.GetMessageLogger();
        int currentWsRow = 0;

        bool isPDF = false;
        double maxTableWidth = 190;
        /// <summary>
        /// Width shares of the nine columns card, external ID, user, department, group, personal
        /// ID, TA, valid till and signature, summing to 1.00 before any column is hidden.
        /// </summary>
        double[] columnPercentage = new double[] { .12, .12, .13, .12, .12, .12, .05, .12, .10 };

        /// <summary>
        /// Positions in columnPercentage of the columns that licenses or settings can hide.
        /// </summary>
        int externalIdIndex = 1;
        int personalIdIndex = 5;
        int isTAIndex = 6;
        int validTillIndex = 7;

        /// <summary>
        /// A hidden column gets a share of 0; the remaining shares are then handed to
        /// NormalizeColumnPercentages.
        /// </summary>
        public UsersReportADV(ReportCreatorInfo creatorInfo) : base(creatorInfo) 
        {
            bool haveExternalIDColumnLicense = CodeksConfigManager.haveLicense(BuiltInColumns.ExternalID, 0);
            bool haveTAColumnLicense = CodeksConfigManager.haveLicense(BuiltInColumns.TA, 0);
            bool haveValidTillColumnLicense = CodeksConfigManager.haveLicense(BuiltInColumns.ValidUntil, 0);

            // External ID and TA are hidden together, only when both the ExternalID and TA
            // licenses are missing.
            if (!haveExternalIDColumnLicense && !haveTAColumnLicense)
            {
                columnPercentage[externalIdIndex] = 0;
                columnPercentage[isTAIndex] = 0;
            }

            // Valid till is hidden only when both the ExternalID and ValidUntil licenses are
            // missing.
            if (!haveExternalIDColumnLicense && !haveValidTillColumnLicense)
            {
                columnPercentage[validTillIndex] = 0;
            }

            // The setting defaults to true, so personal IDs are hidden unless it is explicitly
            // turned off.
            if (SettingsRepository.GetValue("NoPersonalIdOnReport", true))
            {
                columnPercentage[personalIdIndex] = 0;
            }

            NormalizeColumnPercentages(columnPercentage);

            // An empty name means that custom field gets no column; the names double as the column
            // titles.
            customField1Name = SettingsRepository.GetValue("UserCustomField1", string.Empty);
            customField2Name = SettingsRepository.GetValue("UserCustomField2", string.Empty);
            customField3Name = SettingsRepository.GetValue("UserCustomField3", string.Empty);
        }
        /// <summary>
        /// Returns the saved file name, or null on any error. When Users is empty and
        /// FilterByListId is positive, the list's members are appended to the caller's list.
        /// </summary>
        public string GenerateReport(List<User> Users, DateTime fromTime, DateTime toTime,  int FilterByListId, FileFormat OutputFormat)
        {
            Log(translationID_RPT_GenerationStarted, reportName, "Generate start");
            StartDate = fromTime;
            StopDate = toTime;
            exportFormat = OutputFormat;
            string ret = string.Empty;

            reportHeaderTitle = TranslationManager.Translate("report_users", "User Report", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                // Margins are in inches, matching the inch-to-millimetre conversion of the page
                // width below.
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                }

                // Unlike the margin-aware width used elsewhere, the table width here is the full
                // page width in millimetres.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Inch, LengthUnit.Millimeter);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_users", "User Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // pageOrientation is set to Landscape only at the end of a successful run, so
                // later runs on the same instance print in landscape.
                if (pageOrientation == PageOrientation.Landscape)
                    workSheet.PrintOptions.Portrait = false;

                CreateHeader();
                CreateFooter();
                CreateColumnHeaders();

                if (Users.Count == 0 && FilterByListId > 0)
                {
                    var ulms = FentevoObjectCollection<UserListMember>.GetAll()
                        .Where(userlm => userlm.UserListId == FilterByListId);
                    var uids = ulms.Select(ulm => ulm.UserId).ToList();
                    Users.AddRange(uids.Select(id => FentevoObjectCollection<User>.Get(id)));
                }

                AddUserData(Users);
                // Explicit widths are set only for PDF; a hidden column gets 0 mm before it is
                // removed below.
                if (isPDF)
                {
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Millimeter);
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // remove empty cols
                for (var i = columnPercentage.Length - 1; i >= 0; i--)
                {
                    // Walking from the last column down keeps the indexes of columns still to be
                    // checked unchanged when one is removed.
                    if (columnPercentage[i] < .001)
                        workSheet.Columns.Remove(i);
                }

                // File name pattern is "UserReport_", year, unpadded month, UTC milliseconds, then
                // the OutputFormat enum name as extension.
                ret = "UserReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat;
                try
                {
                    Save(ret, OutputFormat);
                    Log(translationID_RPT_GenerationStarted, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(translationID_RPT_Error, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log(translationID_RPT_Error, reportName, ex.Message, ex);
                return null;
            }
            pageOrientation = PageOrientation.Landscape;
            return ret;
        }

        /// <summary>
        /// The titles must mirror the cell order in AddUserData, including the same custom field
        /// conditions, or data would fall under the wrong headers.
        /// </summary>
        public void CreateColumnHeaders()
        {
            int row = currentWsRow;
            int cell = 0;
           
            WriteData(TranslationManager.Translate("mm_card", "Card", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("takit_externalid", "External ID", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_group", "Group", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_ta", "TA", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_valid_till", "Valid till", reportLang), row, cell++);

            // Custom field columns are written only for non-PDF output, so a PDF keeps exactly the
            // nine columns that columnPercentage sizes.
            if (!isPDF)
            {
                if (!string.IsNullOrEmpty(customField1Name))
                    WriteData(customField1Name, row, cell++);
                if (!string.IsNullOrEmpty(customField2Name))
                    WriteData(customField2Name, row, cell++);
                if (!string.IsNullOrEmpty(customField3Name))
                    WriteData(customField3Name, row, cell++);
            }

            WriteData(TranslationManager.Translate("report_signature", "Signature", reportLang), row, cell++);

            if (isPDF)
            {
                // Header styling spans all nine PDF columns.
                SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);
            }
            currentWsRow++;
        }

        /// <summary>
        /// One row per user, sorted by last and first name, starting at currentWsRow and leaving it
        /// after the last row.
        /// </summary>
        public void AddUserData(List<User> users)
        {
            int row = currentWsRow;
            int cell = 0;

            foreach (var user in users.OrderBy(u => u.LastAndFirstName))
            {
                cell = 0;
                // All protected card values of the user are joined with ", " into one cell.
                var allUserCardsList = UsersRepository.GetProtectedCards(user);
                var cardsString = string.Join(", ", allUserCardsList);
                // A null external ID gives an empty cell.
                var externalId = user.ExternalId == null ? "" : user.ExternalId.ToString();
                // The department is null when it cannot be found; that null is passed to
                // WriteData.
                var departmentName = DepartmentsRepository.Get(user.DepartmentId)?.FullName;

                // Access groups valid at StartDate are listed by name, comma separated.
                var allAccessGroupsList = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, StartDate);
                var listOfAccessGroups = string.Join(", ", allAccessGroupsList.Select(g => g.Name));
                string haveTimeAttendance;

                if (user.IsTimeAttendance)
                {
                    haveTimeAttendance = TranslationManager.Translate("takit_yes", "Yes", reportLang);
                }
                else
                {
                    haveTimeAttendance = TranslationManager.Translate("takit_no", "No", reportLang);
                }

                // DateTime.MinValue marks no expiry and leaves the cell empty.
                string validTill = (user.ValidTill == DateTime.MinValue) ? "" : user.ValidTill.ToShortDateString();

                WriteData(cardsString, row, cell++);
                WriteData(externalId, row, cell++);
                WriteData(user.LastAndFirstName, row, cell++);
                WriteData(departmentName, row, cell++);
                WriteData(listOfAccessGroups, row, cell++);
                WriteData(user.PersonalId, row, cell++);
                WriteData(haveTimeAttendance, row, cell++);
                WriteData(validTill, row, cell++);

                if (!isPDF)
                {
                    if (!string.IsNullOrEmpty(customField1Name))
                        WriteData(user.CustomField1, row, cell++);
                    if (!string.IsNullOrEmpty(customField2Name))
                        WriteData(user.CustomField2, row, cell++);
                    if (!string.IsNullOrEmpty(customField3Name))
                        WriteData(user.CustomField3, row, cell++);
                }

                // The signature column is always written empty.
                WriteData("", row, cell++);
                if (isPDF)
                {
                    // cell - 1 is the index of the last written column, the signature cell.
                    SetRowDataStyle(workSheet.Rows[row], cell - 1);
                }
                row++;
            }

            currentWsRow = row;
        }
    }
}
