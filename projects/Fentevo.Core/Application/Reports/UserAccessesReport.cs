/*
 * Builds a spreadsheet or PDF report listing each access right a user holds, one row per access,
 * and saves it under a generated file name. GenerateReport sets up the worksheet, header, footer
 * and column headers, then CreateReportBody writes the data rows. Both row writers share
 * currentWsRow, so the column headers must be written before the body. Column widths are only
 * fixed for PDF output, as shares of the printable width. Any failure is logged and turns the
 * result into null instead of a file name.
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
using System.Text;

namespace Fentevo.Application.Reports
{
    public class UserAccessesReport : ReportBase
    {
        private const string reportName = "UserAccessesReport";
        private string reportHeaderTitle;
        private DateTime StartDate;
        private DateTime StopDate;
        PageOrientation pageOrientation;

        FileFormat exportFormat;


        IMessageLog lm = MessageLogFactory.GetMessageLogger();
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Next free worksheet row, shared by CreateColumnHeaders and CreateReportBody; each writer
        /// starts here and leaves it past its last row.
        /// </summary>
        int currentWsRow = 0;

        double maxTableWidth = 190;
        /// <summary>
        /// Width shares of the six columns, in the order written by CreateColumnHeaders, summing to
        /// 1.00; the location column takes the widest share.
        /// </summary>
        double[] columnPercentage = new double[] { .12, .15, .11, 0.40, .12, 0.10 };
        bool isPDF = false;
        public UserAccessesReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }
        /// <summary>
        /// Returns the saved file name, or null on any error. When Users is empty and
        /// FilterByListId is positive, the users of that list are appended to the caller's own
        /// list.
        /// </summary>
        public string GenerateReport(List<User> Users, DateTime FromTime, DateTime ToTime,  List<int> placeIds, int FilterByListId, FileFormat OutputFormat)
        {
            Log(translationID_RPT_GenerationStarted, reportName, "Generate start");
            exportFormat = OutputFormat;
            string ret = string.Empty;

            StartDate = FromTime;
            StopDate = ToTime;

            reportHeaderTitle = TranslationManager.Translate("report_user_accesses", "User Accesses Report", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.Portrait = true;


                // PDF cells wrap text so long values grow rows downward instead of overflowing the
                // fixed column widths set later.
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    spreadsheetDoc.Styles.Normal.WrapText = true;
                    tableDataStyleEven.WrapText = true;
                    tableDataStyleOdd.WrapText = true;
                }

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_user_accesses", "User accesses report", reportLang);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                CreateHeader();
                CreateFooter();
                // The printable width in millimetres is the page width minus both margins,
                // converted from inches; the PDF column widths are shares of this value.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Millimeter);
                CreateColumnHeaders();

                // An explicit user list takes precedence; the list filter is only used when no
                // users were passed.
                if (Users.Count == 0 && FilterByListId > 0)
                {
                    var ulms = FentevoObjectCollection<UserListMember>.GetAll()
                        .Where(userlm => userlm.UserListId == FilterByListId);
                    var uids = ulms.Select(ulm => ulm.UserId).ToList();
                    Users.AddRange(uids.Select(id => FentevoObjectCollection<User>.Get(id)));
                }

                // ispuniti vrijednosti
                CreateReportBody(Users, placeIds);
                if (isPDF)
                {
                    // For example, with a printable width of 180 mm the location column is set to
                    // 0.40 * 180 = 72 mm; the explicit width replaces the AutoFit result.
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Millimeter);
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }
                
                // The name joins the current year, the unpadded month, UTC milliseconds and the
                // OutputFormat enum name as extension, so month 3 yields a "_3_" segment.
                ret = "UserAccessesReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat;

                // A save failure is logged and returns null, as any other failure does.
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
            return ret;
        }

        /// <summary>
        /// Users are sorted by last and first name; each user yields rows for the user's own card,
        /// then for each stored card, and one row per access returned for that card.
        /// </summary>
        private void CreateReportBody(List<User> users, List<int> placeIds)
        {
            int row = currentWsRow;
            int cell = 0;
            foreach (User user in users.OrderBy(u => u.LastAndFirstName))
            {
                var userName = user.LastAndFirstName;
                var cards = UserCardsRepository.GetByUserId(user.Id);
                // The card built from the user record is put first, so its accesses are listed
                // before those of the stored cards.
                cards.Insert(0, user.ToUserCard());

                foreach (var userCard in cards)
                {
                    var card = userCard.CardProtected;
                    // Accesses are read as of StartDate, limited to the given places.
                    var data = AccessGroupsRepository.GetAccessesForUser(user.Id, userCard.Card, StartDate, placeIds);
                    foreach (var item in data)
                    {
                        // Group 0 means no group and leaves the cell empty; a group id that cannot
                        // be resolved is shown as its number, as are unresolved places, timetables
                        // and macros below.
                        var Group = item.AccessGroup == 0 ? string.Empty : AccessGroupsRepository.Get(item.AccessGroup)?.Name ?? item.AccessGroup.ToString();
                        var LocationName = PlacesRepository.GetPlace(item.Place)?.GetFullName() ?? item.Place.ToString();
                        var TimetableName = TimetablesRepository.Get(item.Timetable)?.Name ?? item.Timetable.ToString();
                        // With no macro (0) the access action's name is shown, otherwise the macro
                        // name.
                        var actionMacroName = item.Macro == 0 ? Access.GetActionName(item.Action) : MacrosRepository.GetMacro(item.Macro)?.Name ?? item.Macro.ToString();

                        cell = 0;
                        WriteData(card, row, cell++);
                        WriteData(userName, row, cell++);
                        WriteData(Group, row, cell++);
                        WriteData(LocationName, row, cell++);
                        WriteData(TimetableName, row, cell++);
                        WriteData(actionMacroName, row, cell++);
                        if (isPDF)
                        {
                            SetRowDataStyle(workSheet.Rows[row], columnPercentage.Length-1);
                        }
                        row++;
                    }
                }
            }
            // Store the row after the last data row so later writers continue below it.
            currentWsRow = row;
        }
        /// <summary>
        /// Writes the six translated column titles in the same order as the data cells and moves
        /// currentWsRow down one row.
        /// </summary>
        private void CreateColumnHeaders()
        {
            int row = currentWsRow;
            int cell = 0;
            WriteData(TranslationManager.Translate("mm_card", "Card", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("mm_group", "Group", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("takit_location", "Location", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("takit_timetable", "Timetable", reportLang), row, cell++);
            WriteData(TranslationManager.Translate("trace_action", "Action", reportLang), row, cell++);

            if (isPDF)
            {
                SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);
            }
            currentWsRow++;
        }
    }
}
