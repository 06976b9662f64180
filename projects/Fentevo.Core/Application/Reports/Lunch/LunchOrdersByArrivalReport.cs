/*
 * Builds a spreadsheet report that counts lunch orders in a date range, grouped by place, then
 * date, then arrival time, then menu description. GenerateReport resolves the requested places,
 * intervals, users and menus into filters. It joins the matching selected meals with places, users
 * and menus into flat LunchData rows, then walks them to write headers and count rows. The Write*
 * helpers and NewRow share the cursor fields currentWsRow, coloffset and currentRowTopOffset, and
 * every write must be followed by NewRow so that the row index and accumulated height stay in
 * step. After the rows are written, column widths are set and the file is saved through the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using static Fentevo.Domain.Lunch.LunchUserSelectedMeal;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain.Lunch;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;

namespace Fentevo.Application.Reports.Lunch
{
    public class LunchOrdersByArrivalReport : ReportBase
    {
        private string reportName;
        private string reportHeaderTitle;

        private bool isPDF;

        private bool detailed;
        private bool showPrice;

        //Constants
        private const int TITLE_ROW_HEIGHT = 360;
        private const int TITLE_FONT_SIZE = 320;

        private const int DATA_ROW_HEIGHT = 320;
        private const int DATA_FONT_SIZE = 260;

        private const int EMPTY_ROW_HEIGHT = 100;

        /// <summary>
        /// Each gray packs equal red, green and blue components into one integer, for example
        /// 240*65536 + 240*256 + 240 = 15790320, and is passed to SpreadsheetColor.FromArgb.
        /// </summary>
        private const int GRAY_240 = 15790320;
        private const int GRAY_230 = 15132390;
        private const int GRAY_220 = 14474460;
        private const int GRAY_200 = 13158600;
        private const int GRAY_150 = 9868950;
        private const int GRAY_100 = 6579300;
        
        /// <summary>
        /// Share of the printable width given to the menu description column and the count column
        /// in PDF output; the two shares add up to the whole width.
        /// </summary>
        private readonly double[] columnPercentage = { 0.8, 0.2 };
        private const int numberOfColumns = 2;
        /// <summary>
        /// Passed with title text to WriteData; it stays 1 for spreadsheet output and becomes 2 for
        /// PDF output.
        /// </summary>
        private int headerPlaceColumnMerge = 1;
        /// <summary>
        /// Index of the worksheet row the next write goes to; only NewRow and the PDF branch of
        /// AddPageBreak advance it.
        /// </summary>
        private int currentWsRow;
        /// <summary>
        /// Column for the next WriteData call on the current row; count rows post-increment it from
        /// 0 to 1, and NewRow puts it back to 0.
        /// </summary>
        private int coloffset;
        /// <summary>
        /// Sum of row heights written since the last page break, used by the Write* helpers to
        /// decide whether the next block still fits.
        /// </summary>
        private int currentRowTopOffset;
        /// <summary>
        /// Threshold compared with currentRowTopOffset plus the room a new block needs; crossing it
        /// triggers AddPageBreak.
        /// </summary>
        private int maxRowTopOffset = 12630;

        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// One flattened order: the selected meal id with its place, date, schedule and the ordered
        /// menu's id and description.
        /// </summary>
        private class LunchData
        {
            public LunchData(int id, int placeId, string placeName, DateTime date, int scheduleId, int orderedId, string orderedDesc)
            {
                Id = id;
                PlaceId = placeId;
                PlaceName = placeName;
                Date = date;
                ScheduleId = scheduleId;
                OrderedId = orderedId;
                OrderedDesc = orderedDesc;
            }

            public int Id { get; set; }
            public int PlaceId { get; set; }
            public string PlaceName { get; set; }
            public DateTime Date { get; set; }
            public int ScheduleId { get; set; }
            public int OrderedId { get; set; }
            public string OrderedDesc { get; set; }
        } 

        private List<LunchSchedule> schedules = new List<LunchSchedule>();
        private string currentPlace;
        private DateTime currentDate;
        private string currentMenu = "";
        private string currentSchedule = "";
        private string currentInterval;
        private int currentMenuCount = 1;
        private int currentMenuId = 0;
        private int currentDataCount = 1;

        public LunchOrdersByArrivalReport(ReportCreatorInfo creatorInfo)
            : base(creatorInfo)
        {

        }

        List<LunchData> lunchDataUnscheduled;

        /// <summary>
        /// Returns the saved file name, or null when anything in building or saving throws; each
        /// failure is logged first.
        /// </summary>
        public string GenerateReport(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> placesIntervals, int identifier, List<int> identifierValues, bool includeSubDepartmentData, int distributers, bool detailedView, FileFormat OutputFormat, LunchUserSelectedMeal.LunchUserReportUsers userTypeFilter)
        {
            reportName = detailedView ? "OrdersByArrivalReportDetailed" : "OrdersByArrivalReport";
            Log(Message.Info, reportName, "Generate start");
            // Truncating both ends to midnight makes the range cover whole days before it is
            // passed to the meal repository.
            dateFrom = dateFrom.Date;
            dateTo = dateTo.Date;
            string reportPath = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("lunch_orders_report_arrival", "Orders report by arrival", reportLang);
            try
            {
                //Worksheet
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.Name = reportName;

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("lunch_orders_report_arrival", "Orders report by arrival", reportLang);

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                if (isPDF)
                {
                    workSheet.Cells.Style.Font.Name = "Arial";
                }

                // PDF output restarts the page-height cursor and makes the title rows use the
                // wider value of headerPlaceColumnMerge.
                if (OutputFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    currentRowTopOffset = 0;
                    coloffset = 0;
                    headerPlaceColumnMerge = 2;
                }

                CreateHeader(dateFrom, dateTo);
                CreateFooter();
                workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 0);

                //Get list of all places
                List<int> placeIds = placesIntervals.Keys.ToList();

                // Names are looked up for every requested place so that headers can still be
                // written when no orders match.
                Dictionary<int, string> placeNames = new Dictionary<int, string>();

                foreach (int id in placeIds)
                {
                    placeNames.Add(id, PlacesRepository.GetPlace(id).Name);
                }

                //Get list of all intervals
                List<int> intervalIds = new List<int>();
                // Intervals from all places are merged into one list with duplicates removed; the
                // filter does not tie an interval to its place.
                foreach (List<int> intervals in placesIntervals.Values)
                {
                    foreach (int int_id in intervals)
                    {
                        if (!intervalIds.Contains(int_id))
                        {
                            intervalIds.Add(int_id);
                        }
                    }
                }

                //Get list of all users from selected identifier
                List<int> userIds = new List<int>();
                // 0 takes every user, 1 takes the given user ids, 2 takes users of the given
                // departments, optionally with sub-departments, and 3 takes members of the given
                // user lists. Any other value leaves the list empty, so no order passes the
                // filter.
                switch (identifier)
                {
                    case 0:
                        userIds = UsersRepository.GetAllUsers().Select(u => u.Id).ToList();
                        break;
                    case 1:
                        userIds = identifierValues;
                        break;
                    case 2:
                        if (includeSubDepartmentData)
                            userIds = identifierValues.SelectMany(id => UsersRepository.GetUsersFromAllSubDepartments(id)).Select(u => u.Id).Distinct().ToList();
                        else
                            userIds = identifierValues.SelectMany(id => UsersRepository.GetUsersFromDepartment(id)).Select(u => u.Id).Distinct().ToList();
                        break;
                    case 3:
                        foreach (int userListId in identifierValues)
                        {
                            foreach (int user_id in UserListsRepository.Get(userListId, true).UsersId)
                            {
                                if (!userIds.Contains(user_id))
                                {
                                    userIds.Add(user_id);
                                }
                            }
                        }
                        break;
                }

                // OnlyEmployers keeps users who do not pay for lunch, and OnlyNonEmployeers keeps
                // those who do. Ids whose user lookup returns null are dropped. Other filter
                // values leave the list as it is.
                if (userTypeFilter == LunchUserReportUsers.OnlyEmployers || userTypeFilter == LunchUserReportUsers.OnlyNonEmployeers)
                {
                    List<int> filteredUserIds = new List<int>();
                    foreach (int userId in userIds)
                    {
                        var user = UsersRepository.GetUser(userId);
                        if (user != null)
                        {
                            switch (userTypeFilter)
                            {
                                case LunchUserReportUsers.OnlyEmployers:
                                    if (!user.PaysForLunch)
                                    {
                                        filteredUserIds.Add(user.Id);
                                    }
                                    break;
                                case LunchUserReportUsers.OnlyNonEmployeers:
                                    if (user.PaysForLunch)
                                    {
                                        filteredUserIds.Add(user.Id);
                                    }
                                    break;
                            }
                        }
                    }
                    userIds = filteredUserIds;
                }

                schedules = LunchSchedulesRepository.GetAllSchedules();
                List<int> allMenuIds = LunchMenuRepository.GetLunchMenus(distributers).Select(m => m.Id).ToList();

                // An order is kept only if its menu, place, interval and user all belong to the
                // sets built above.
                List<LunchUserSelectedMeal> list = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo).Where(usm => allMenuIds.Contains(usm.OrderedMenuId) &&
                    placeIds.Contains(usm.PlaceId) &&
                    intervalIds.Contains(usm.IntervalId) &&
                    userIds.Contains(usm.UserId)).ToList();

                
                // Inner joins drop any order whose place, user or menu is not found. The sort by
                // place name, date, schedule id and menu description fixes the order the loops
                // below write in.
                List<LunchData> lunchData = list.Join(
                PlacesRepository.All(),
                allselected => allselected.PlaceId,
                places => places.Id,
                (allselected, places) => new
                {
                    allselected,
                    places
                }
                ).Join(
                UsersRepository.GetAllUsers().Where(u => userIds.Contains(u.Id)),
                a => a.allselected.UserId,
                users => users.Id,
                (a, users) => new
                {
                    a,
                    users
                }
                ).Join(
                LunchMenuRepository.GetLunchMenus(distributers),
                a => a.a.allselected.OrderedMenuId,
                menus => menus.Id,
                (a, menus) => new
                {
                    a,
                    menus
                }
                )
                .OrderBy(a => a.a.a.places.Name)
                .ThenBy(a => a.a.a.allselected.Date)
                .ThenBy(a => a.a.a.allselected.ScheduleId)
                .ThenBy(a => a.menus.LunchDesc)
                .Select(a => new LunchData(
                    a.a.a.allselected.Id,
                    a.a.a.places.Id,
                    a.a.a.places.Name,
                    a.a.a.allselected.Date,
                    a.a.a.allselected.ScheduleId,
                    a.menus.Id,
                    a.menus.LunchDesc
                    )).ToList();

                // KeyValuePair compares both id and name, so each distinct place appears once, in
                // the sorted order of its first order.
                List<KeyValuePair<int, string>> places = lunchData.Select(pl => new KeyValuePair<int, string>(pl.PlaceId, pl.PlaceName)).Distinct().ToList();
                // With no matching orders, each requested place header is still written with
                // nothing beneath it, so the report is never blank.
                if (places.Count == 0)
                {
                    foreach (int placeId in placeIds)
                    {
                        currentPlace = placeNames[placeId];
                        WritePlace();
                    }
                }
                else
                {
                    foreach (KeyValuePair<int, string> place in places)
                    {
                        currentPlace = place.Value;
                        WritePlace();

                        // Distinct keeps the first-seen order, so dates follow the earlier sort by
                        // date.
                        List<DateTime> dates = lunchData.Where(ld => ld.PlaceName == place.Value).Select(ld => ld.Date).Distinct().ToList();
                        foreach (DateTime date in dates)
                        {
                            currentDate = date;
                            WriteDate();

                            List<LunchData> lunchDataInfo = lunchData.Where(ld => ld.PlaceName == place.Value && ld.Date == date).OrderByDescending(ld => ld.ScheduleId).ToList();

                            //Places that have only schedules
                            List<int> schedulesOfDate = lunchDataInfo.Select(ld => ld.ScheduleId).Distinct().ToList();
                            // The location's schedules sorted by minutes set the printed order of
                            // arrival times. Only schedules that have orders on this date get a
                            // section, so orders with a schedule id that is neither 0 nor one of
                            // these get no section.
                            List<LunchSchedule> listOfSchedules = LunchSchedulesRepository.GetSchedulesForLocation(place.Key).OrderBy(l => l.Minutes).ToList();

                            foreach (LunchSchedule ls in listOfSchedules)
                            {
                                if (schedulesOfDate.Contains(ls.Id))
                                {
                                    currentSchedule = FormatTime(ls.Minutes);
                                    WriteSchedule();

                                    // Counts are grouped by description text, not by menu id, so
                                    // two menus with the same description share one row.
                                    List<string> menuOrderSummaryForSchedule = lunchDataInfo.Where(ldapod => ldapod.ScheduleId == ls.Id).Select(ldapod => ldapod.OrderedDesc).Distinct().ToList();

                                    // Restarting at 1 makes the first count row of each schedule
                                    // white and the next one gray, per SetTableDataStyle.
                                    currentDataCount = 1;
                                    foreach (string ld in menuOrderSummaryForSchedule)
                                    {
                                        int count = lunchDataInfo.Where(ldapod => ldapod.ScheduleId == ls.Id && ldapod.OrderedDesc == ld).Count();

                                        // The description goes to column 0; the post-increment
                                        // moves coloffset to 1 for the count.
                                        WriteData(ld, currentWsRow, coloffset++);
                                        WriteData(count, currentWsRow, coloffset);

                                        SetTableDataStyle(workSheet.Rows[currentWsRow], currentDataCount++);
                                        NewRow();
                                    }

                                    // The extra NewRow leaves an empty row between schedule
                                    // blocks.
                                    NewRow();
                                }
                            }

                            // Schedule id 0 marks orders with no set arrival time; they are listed
                            // after all timed schedules under a translated label.
                            if (schedulesOfDate.Contains(0))
                            {
                                currentSchedule = TranslationManager.Translate("sch_unsch_arrival", "Unscheduled arrival", reportLang);
                                WriteSchedule();

                                List<string> menu1 = lunchDataInfo.Where(ldapod => ldapod.ScheduleId == 0).Select(ldapod => ldapod.OrderedDesc).Distinct().ToList();
                                currentDataCount = 1;
                                foreach (string ld in menu1)
                                {
                                    int cnt = lunchDataInfo.Where(ldapod => ldapod.ScheduleId == 0 && ldapod.OrderedDesc == ld).Count();
                                    WriteData(ld, currentWsRow, coloffset++);
                                    WriteData(cnt, currentWsRow, coloffset);

                                    SetTableDataStyle(workSheet.Rows[currentWsRow], currentDataCount++);
                                    NewRow();
                                }

                                NewRow();
                            }
                        }
                    }

                }

                if (isPDF)
                {
                    // Page width minus both margins, converted from millimetres to points. For
                    // example, 190 mm gives about 538.6 pt, split into about 430.9 pt and 107.7 pt
                    // by columnPercentage.
                    double width = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Millimeter, LengthUnit.Point);
                    width = width - LengthUnitConverter.Convert(workSheet.PrintOptions.LeftMargin + workSheet.PrintOptions.RightMargin, LengthUnit.Millimeter, LengthUnit.Point);

                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].SetWidth(width * columnPercentage[i], LengthUnit.Point);
                    }

                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;

                    workSheet.Cells.Style.ShrinkToFit = true;
                }
                else
                {
                    // Spreadsheet output sizes the two columns to their content instead of to page
                    // percentages.
                    for (int i = 0; i < numberOfColumns; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                    }
                }

                // The name joins the report name, the current year and month without zero padding,
                // the UTC time in milliseconds, and the format enum's name as the extension.
                reportPath = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat;
                // The inner catch returns null on a save failure with its own log message,
                // separately from the generation errors caught below.
                try
                {
                    Save(reportPath, OutputFormat);
                    Log(Message.Info, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.Error, reportName, $"Error saving report: {ex.Message}", ex);
                    return null;
                }

            }
            catch (Exception ex)
            {
                Log(Message.Error, reportName, ex.Message, ex);
                return null;
            }
            return reportPath;
        }

        

        /// <summary>
        /// Starts a place section with its title row; in PDF output it also adds a thin spacer row
        /// below the title.
        /// </summary>
        private void WritePlace()
        {
            if (isPDF)
            {
                // Reserves room for the place, date and schedule titles plus two or four data
                // rows. For example, with detailed false it needs 360*3 + 320*4 = 2360, so a break
                // happens once the offset exceeds 10270.
                if (currentRowTopOffset + TITLE_ROW_HEIGHT * 3 + DATA_ROW_HEIGHT * (detailed ? 2 : 4) > maxRowTopOffset)
                {
                    AddPageBreak();
                }
                WriteData(currentPlace, currentWsRow, 0, headerPlaceColumnMerge);
                // The styled range is one row across two columns, matching the two report columns.
                var titleCell = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 2, 1).Style;
                titleCell.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromArgb(GRAY_100), LineStyle.Thin);
                titleCell.FillPattern.SetSolid(SpreadsheetColor.FromArgb(GRAY_150));
                titleCell.Font.Size = TITLE_FONT_SIZE;
                titleCell.Font.Weight = ExcelFont.BoldWeight;
                workSheet.Rows[currentWsRow].SetHeight(TITLE_ROW_HEIGHT, LengthUnit.Twip);
                NewRow();
                // The spacer row gets its height here; the NewRow after the if/else then moves
                // past it.
                workSheet.Rows[currentWsRow].SetHeight(EMPTY_ROW_HEIGHT, LengthUnit.Twip);
            }
            else
            {
                WriteData(currentPlace, currentWsRow, 0, headerPlaceColumnMerge);
            }
            NewRow();
        }

        /// <summary>
        /// Writes the translated date title. The page-fit check runs for both formats, but only PDF
        /// output gets a real break from AddPageBreak.
        /// </summary>
        private void WriteDate()
        {
            // Needs 360*2 + 320*4 = 2000 with detailed false, so a break comes once the offset
            // exceeds 10630.
            if (currentRowTopOffset + TITLE_ROW_HEIGHT * 2 + DATA_ROW_HEIGHT * (detailed ? 2 : 4) > maxRowTopOffset)
            {
                AddPageBreak();
            }
            WriteData($"{TranslationManager.Translate("mm_date", "Date", reportLang)}: {currentDate.ToShortDateString()}", currentWsRow, 0, headerPlaceColumnMerge);
            if (isPDF)
            {
                var titleCell = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 2, 1).Style;
                titleCell.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromArgb(GRAY_150), LineStyle.Thin);
                titleCell.FillPattern.SetSolid(SpreadsheetColor.FromArgb(GRAY_200));
                titleCell.Font.Size = TITLE_FONT_SIZE;
                titleCell.Font.Weight = ExcelFont.BoldWeight;
                workSheet.Rows[currentWsRow].SetHeight(TITLE_ROW_HEIGHT, LengthUnit.Twip);
            }
            NewRow();
        }

        /// <summary>
        /// Writes the arrival title, using currentSchedule as either a formatted time or the
        /// unscheduled label.
        /// </summary>
        private void WriteSchedule()
        {
            if (currentRowTopOffset + TITLE_ROW_HEIGHT * 2 + DATA_ROW_HEIGHT * (detailed ? 2 : 4) > maxRowTopOffset)
            {
                AddPageBreak();
            }
            WriteData($"{TranslationManager.Translate("am_stat_ta_arrival", "Arrival", reportLang)}: {currentSchedule}", currentWsRow, 0, headerPlaceColumnMerge);
            if (isPDF)
            {
                var titleCell = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 2, 1).Style;
                titleCell.FillPattern.SetSolid(SpreadsheetColor.FromArgb(GRAY_220));
                titleCell.Font.Size = TITLE_FONT_SIZE;
                titleCell.Font.Weight = ExcelFont.BoldWeight;
                workSheet.Rows[currentWsRow].SetHeight(TITLE_ROW_HEIGHT, LengthUnit.Twip);
            }
            NewRow();
        }

        /// <summary>
        /// Odd indexes get white and even indexes get GRAY_240, so 1, 2, 3 give white, gray, white.
        /// Each row also gets the data font size and row height.
        /// </summary>
        private static void SetTableDataStyle(ExcelRow row, int colorIndex)
        {
            if (colorIndex % 2 == 0)
                row.Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(GRAY_240));
            else
                row.Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(255, 255, 255));
            row.Style.Font.Size = DATA_FONT_SIZE;
            row.SetHeight(DATA_ROW_HEIGHT, LengthUnit.Twip);
            row.Style.VerticalAlignment = VerticalAlignmentStyle.Center;

        }
        /// <summary>
        /// Spreadsheet output only resets the height cursor and inserts no break. PDF output pads
        /// the current row to 0.3 inch, moves past it, and breaks before the next row.
        /// </summary>
        private void AddPageBreak()
        {
            if (!isPDF)
            {
                currentRowTopOffset = 0;
            }
            else
            {
                // The row index advances here without NewRow, so this padding is not added to
                // currentRowTopOffset, which is reset just below anyway.
                workSheet.Rows[currentWsRow++].SetHeight(0.3, LengthUnit.Inch);
                base.AddPageBreak(currentWsRow);
                currentRowTopOffset = 0;
            }
        }

        /// <summary>
        /// Formats minutes after midnight as hours and minutes with two digits each; 545 gives
        /// "09:05" and 1500 gives "25:00".
        /// </summary>
        private string FormatTime(int minutes)
        {
            return $"{(minutes / 60).ToString("D2")}:{(minutes % 60).ToString("D2")}";
        }

        private void NewRow()
        {
            // The height is read back from the row, so any height set on it before this call is
            // included in the running total.
            currentRowTopOffset += workSheet.Rows[currentWsRow].Height;
            coloffset = 0;
            currentWsRow++;
        }
    }
}
