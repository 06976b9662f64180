/*
 * Builds a lunch report as a spreadsheet, saved as PDF or another FileFormat. For each place,
 * department and user in a date range, it counts the meals with status OK that users had selected,
 * with breakdowns by interval and subtotals. GenerateReport loads intervals, users and meals and
 * narrows the meals by the chosen identifier. It then walks places, root-department groups,
 * departments and users, and the Write and Print helpers put text at currentWsRow and coloffset
 * and advance them through NewRow. currentRowTopOffset tracks the height used on the current page:
 * hasSpaceFor checks it against maxRowTopOffset, and AddPageBreak resets it, after which the
 * headers are repeated. When a user or department ends up with no meals, the rows already written
 * for it are removed and any page break added for it is undone.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using static Fentevo.Domain.Lunch.LunchUserSelectedMeal;

namespace Fentevo.Application.Reports.Lunch
{
    /// <summary>
    /// The Write, Print and Set helpers all read and change the shared cursor fields currentWsRow,
    /// coloffset and currentRowTopOffset, so they only give a correct layout when called in the
    /// order GenerateReport and PrintUser use.
    /// </summary>
    public class LunchUnorderedMealsReport : ReportBase
    {
        #region Fields:
        /// <summary>
        /// Used as the worksheet name, the log source and the prefix of the saved file name;
        /// GenerateReport prepends "Detailed" to it when the detailed view is requested.
        /// </summary>
        private string reportName = "UnorderedMealReport";
        /// <summary>
        /// Column where the next WriteData call starts; each writer adds its merge width after
        /// writing, and NewRow resets it to the indent, which is 0 for every call here.
        /// </summary>
        private int coloffset;
        /// <summary>
        /// Page height used just before the last AddPageBreak, so the emptied-user paths in
        /// PrintUser can restore it when they undo that break.
        /// </summary>
        private int previusRowTopOffset;
        /// <summary>
        /// Sum of the heights of the rows written since the last page break; NewRow adds to it and
        /// AddPageBreak sets it back to 0.
        /// </summary>
        private int currentRowTopOffset;
        /// <summary>
        /// Height budget of one page; hasSpaceFor allows a block only if currentRowTopOffset plus
        /// its height stays strictly below this value.
        /// </summary>
        private int maxRowTopOffset = 12630;
        /// <summary>
        /// Column spans of the header, summation and data cells; each is 1 outside PDF, so every
        /// value takes one cell, and GenerateReport widens them for PDF.
        /// </summary>
        private int headerPlaceColumnMerge = 1;
        private int headerDepartmentColumnMerge = 1;
        private int summationDepartmentColumnMerge = 1;
        private int summationPlaceColumnMerge = 1;
        private int headerUserSummationMerge = 1;
        private int dataUserColumnMerge = 1;
        private int dataDepartmentColumnMerge = 1;
        private int dataPersonalIdColumnMerge = 1;
        private int dataDateColumnMerge = 1;
        private int dataLunchColumnMerge = 1;
        private int dataNotesColumnMerge = 1;
        private int dataColumnMerge = 1;
        /// <summary>
        /// Index of the most recently added page break, or -1 when there is none; AddPageBreak
        /// increments it and RemovePageBreak removes that index and then decrements it.
        /// </summary>
        private int pageBreakIndex = -1;
        /// <summary>
        /// Set when WriteDepartment had to start a new page; GenerateReport reads it when it drops
        /// a department with no meals, and clears it when the department prints a summation.
        /// </summary>
        private bool pageBreakAddedDepartment = false;
        #endregion

        #region Constants:
        /// <summary>
        /// GemBox measures font sizes and row heights in twentieths of a point, so a font size of
        /// 320 is 16 points and a row height of 360 is 18 points.
        /// </summary>
        private const int TITLE_ROW_HEIGHT = 360;
        private const int TITLE_FONT_SIZE = 320;
        private const int DATA_ROW_HEIGHT = 320;
        private const int DATA_FONT_SIZE = 240;
        private const int PLACE_SUMMATION_ROW_HEIGHT = 400;
        private const int PLACE_SUMMATION_FONT_SIZE = 340;

        private const int ROOT_DEPARTMENT_SUMMATION_ROW_HEIGHT = 360;
        private const int ROOT_DEPARTMENT_SUMMATION_FONT_SIZE = 280;
        /// <summary>
        /// Width of the row range that the Set...Style helpers format, so column index 8 is the
        /// last styled column.
        /// </summary>
        private const int numberOfColumns = 9;
        private const int LIGHTER_GRAY = 0xE6E6E6;
        private const int LIGHT_GRAY = 0xC8C8C8;
        private const int DARK_GRAY = 0x646464;
        #endregion

        /// <summary>
        /// Zero-based index of the worksheet row that the next write goes to.
        /// </summary>
        private int currentWsRow;

        /// <summary>
        /// True only when the output format is PDF; it switches to the wider merges and turns on
        /// the Set...Style calls.
        /// </summary>
        private bool isPDF;

        /// <summary>
        /// The current place, department and user titles are kept in fields so the headers can be
        /// written again after a page break in the middle of a block.
        /// </summary>
        private string currentPlace;
        private string currentDepartment;
        private string currentUser;

        private List<LunchMenu> menus;
        private List<Interval> intervals;
        /// <summary>
        /// Maps an interval Id to its Interval; PrintUser uses it to name each interval's breakdown
        /// row.
        /// </summary>
        private Dictionary<int, Interval> IntervalDict;

        private string reportHeaderTitle;

        /// <summary>
        /// When set, a Personal ID column is added, but only in the non-detailed view; each writer
        /// that places the total checks the same pair of flags.
        /// </summary>
        private bool showPersonalId = false;
        private bool showDetailedView = false;
        public LunchUnorderedMealsReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }

        /// <summary>
        /// PlacesIntervals maps each place Id to the interval Ids counted at that place. identifier
        /// picks how meals are narrowed, and identifierValues holds the Ids used by that choice.
        /// The method returns the file name it passed to Save. Any exception is logged and
        /// rethrown.
        /// </summary>
        public string GenerateReport(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> PlacesIntervals, int identifier, List<int> identifierValues, bool includeSubDepartmentData, int distributers, bool detailedView, FileFormat OutputFormat, LunchUserSelectedMeal.LunchUserReportUsers userTypeFilter)
        {
            reportName = (detailedView ? "Detailed" + reportName : reportName);
            Log(Message.CodeGeneration, reportName, "Generate start");
            // Drops the time of day from both bounds before they are passed to the meal
            // repository.
            dateFrom = dateFrom.Date;
            dateTo = dateTo.Date;
            showDetailedView = detailedView;

            string path = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("lunch_unordered_report", "Unordered lunch report", reportLang);
            // Personal IDs are shown only when the setting's value is exactly "false"; with the
            // default "true", or with any other value, they are hidden.
            showPersonalId = (SettingsRepository.GetSetting("NoPersonalIdOnReport", "true").Value == "false");
            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.Name = reportName;

                // PDF format doesn't work so well so we need to align the data a bit differently

                if (OutputFormat.Equals(FileFormat.PDF))
                {
                    // Starts the page-height count from 0 so the first page has the full
                    // maxRowTopOffset budget.
                    isPDF = true;
                    currentRowTopOffset = 0;

                    // With these PDF spans a user row puts the user in columns 0–1, the department
                    // in 2–3 and the total in column 4. With personal IDs, the ID goes in 4–5 and
                    // the total moves to column 6. The style helpers align those columns to the
                    // right.
                    headerPlaceColumnMerge = 9;
                    headerDepartmentColumnMerge = 6;
                    summationDepartmentColumnMerge = 4;
                    headerUserSummationMerge = 4;
                    summationPlaceColumnMerge = 3;

                    dataUserColumnMerge = 2;
                    dataDepartmentColumnMerge = 2;
                    dataPersonalIdColumnMerge = 2;
                    dataDateColumnMerge = 2;
                    dataLunchColumnMerge = 2;
                    dataNotesColumnMerge = 2;

                    dataColumnMerge = 1;
                }

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("lunch_unordered_report", "Unordered lunch report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Author] = CodeksConfigManager.CompanyName;

                // The font and shrink-to-fit settings for the whole sheet are applied only to PDF
                // output.
                if (isPDF)
                {
                    workSheet.Cells.Style.Font.Name = "Arial";
                    workSheet.Cells.Style.ShrinkToFit = isPDF;
                }

                CreateHeader(dateFrom, dateTo);
                CreateFooter();

                // Marks worksheet row 0 as the print title row of the sheet.
                workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 0);
                menus = LunchMenuRepository.GetLunchMenus(distributers);

                // Get intervals
                intervals = new List<Interval>();
                // IntervalDict is filled from the intervals of every lunch timetable, so PrintUser
                // can only name intervals that belong to one of them.
                IntervalDict = new Dictionary<int, Interval>();

                var timetables = LunchLocationRepository.GetLunchTimetables();
                foreach (Timetable timetable in timetables)
                {
                    IEnumerable<int> intervalIds = TimetablesRepository.GetIntervalsForTimetable(timetable.Id).Select(t => t.IntervalId);
                    foreach (var id in intervalIds)
                    {
                        intervals.Add(TimetablesRepository.GetInterval(id));
                    }
                }
                // Distinct relies on Interval's equality. Each remaining Id must be unique,
                // because Dictionary.Add throws ArgumentException on a repeated key.
                intervals = intervals.Distinct().ToList();
                foreach (Interval interval in intervals)
                {
                    IntervalDict.Add(interval.Id, interval);
                }

                var users = UsersRepository.GetAllUsers();
                // Filter by pays or not.
                if (userTypeFilter == LunchUserSelectedMeal.LunchUserReportUsers.PAY_ONLY || userTypeFilter == LunchUserSelectedMeal.LunchUserReportUsers.GUEST_ONLY)
                {
                    // Only PAY_ONLY and GUEST_ONLY narrow the user list; any other userTypeFilter
                    // keeps every user. ReportUserIds is then the allowed set in each identifier
                    // case below.
                    var tmp = new List<User>();
                    foreach (User user in users)
                    {
                        if (userTypeFilter == LunchUserSelectedMeal.LunchUserReportUsers.PAY_ONLY && !user.PaysForLunch)
                        {
                            tmp.Add(user);
                        }
                        else if (userTypeFilter == LunchUserSelectedMeal.LunchUserReportUsers.GUEST_ONLY && user.PaysForLunch)
                        {
                            tmp.Add(user);
                        }
                    }

                    users = tmp;
                }
                // Distinct User Ids.
                var ReportUserIds = users.Select(ru => ru.Id).Distinct().ToList();

                // Stays empty for an identifier outside 0 to 3, which leads to a report with no
                // place blocks.
                List<LunchUserSelectedMeal> mealsInModule = new List<LunchUserSelectedMeal>();
                // Filter by type:
                // 0 - Place/PlaceGroup
                // 1 - User
                // 2 - Department
                // 3 - UserList
                switch (identifier)
                {
                    // Place case: keeps meals at any place key of PlacesIntervals that belong to
                    // an allowed user; intervals are checked later, per place.
                    case 0:
                        mealsInModule = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                            .Where(m => PlacesIntervals.Keys.Contains(m.PlaceId) && ReportUserIds.Contains(m.UserId)).ToList();
                        break;
                    case 1:
                        // User case: keeps meals of the listed users that are also allowed and at
                        // one of the chosen places.
                        mealsInModule = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                            .Where(m => identifierValues.Contains(m.UserId) && ReportUserIds.Contains(m.UserId) && PlacesIntervals.Keys.Contains(m.PlaceId)).ToList();
                        break;
                    case 2:
                        // Replaces the department Ids with the deduplicated Ids that
                        // GetAllSubDepartments returns for each listed department. The meals are
                        // then matched through their user's DepartmentId.
                        if (includeSubDepartmentData)
                        {
                            // add all sub departments
                            identifierValues = identifierValues.SelectMany((int id) => DepartmentsRepository.GetAllSubDepartments(id)).Select(d => d.Id).Distinct().ToList();
                        }

                        // The department and user-list cases do not filter by place here; the
                        // per-place filter in the loop below drops meals at other places.
                        mealsInModule = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo).Join(
                            UsersRepository.GetAllUsers(),
                            meal => meal.UserId,
                            users => users.Id,
                            (meal, users) => new
                            {
                                meal,
                                users
                            }).Where(a => identifierValues.Contains(a.users.DepartmentId) && ReportUserIds.Contains(a.meal.UserId)).Select(a => a.meal).ToList();
                        break;
                    case 3:
                        // User-list case: keeps meals whose user is a member of any listed user
                        // list and is in the allowed set.
                        mealsInModule = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo).Join(
                            UsersRepository.GetAllUsers(),
                            meal => meal.UserId,
                            users => users.Id,
                            (meal, users) => new
                            {
                                meal,
                                users
                            }).Where(a => UserListsRepository.GetAll().Where(ul => identifierValues.Contains(ul.UserListId)).Select(ul => ul.UserId).Contains(a.users.Id) && ReportUserIds.Contains(a.meal.UserId)).Select(a => a.meal).ToList();
                        break;
                    default:
                        if (isPDF)
                        {
                            WriteData("");
                        }

                        // An unknown identifier clears PlacesIntervals, so no place is selected
                        // and only empty values get written.
                        PlacesIntervals = new Dictionary<int, List<int>>();
                        mealsInModule = new List<LunchUserSelectedMeal>();
                        break;
                }


                // Only places that are keys of PlacesIntervals are reported, sorted by full name.
                List<Place> places = PlacesRepository.All().Where(p => PlacesIntervals.Keys.Contains(p.Id)).OrderBy(p => p.GetFullName()).ToList();
                if (places.Count == 0)
                {
                    // With no places, a single empty value is written at the cursor and the place
                    // loop does nothing.
                    WriteData("");
                }

                foreach (Place place in places)
                {
                    // Counts only meals at this place whose interval is in the place's allowed
                    // list and whose status is OK.
                    List<LunchUserSelectedMeal> mealsAtPlace = mealsInModule.Where(m => m.PlaceId == place.Id && PlacesIntervals[place.Id].Contains(m.IntervalId) && m.Status == LunchUserSelectedMeal.LunchStatus.OK).ToList();
                    currentPlace = place.GetFullName();
                    WritePlace(detailedView);

                    LunchData placeTotal = default(LunchData);

                    IEnumerable<int> userIds = mealsAtPlace.Select(m => m.UserId).Distinct();
                    // users2 holds only the users with at least one counted meal at this place, so
                    // departments without such users never appear.
                    List<User> users2 = UsersRepository.GetAllUsers().Where(u => userIds.Contains(u.Id)).ToList();
                    int[] depIds = users2.Select(u => u.DepartmentId).Distinct().ToArray();
                    // Maps each department of those users to the Id of its root department.
                    // Lookups by Department key depend on Department's equality.
                    Dictionary<Department, int> departmentRootMapping = new Dictionary<Department, int>();
                    foreach (var item in depIds)
                    {
                        Department userDepartment = DepartmentsRepository.Get(item);
                        if (userDepartment == null)
                        {
                            // A user whose department can't be loaded is grouped under a
                            // placeholder with the user's department Id and empty names. It maps
                            // to root 0 without a root lookup.
                            userDepartment = new Department();
                            userDepartment.Id = item;
                            userDepartment.Name = "";
                            userDepartment.FullName = "";
                            departmentRootMapping.Add(userDepartment, 0);
                            continue;
                        }

                        if (!departmentRootMapping.Keys.Contains(userDepartment))
                        {
                            // A department with Id 0 is mapped to root 0 without asking the
                            // repository for a root node.
                            if (userDepartment.Id == 0)
                            {
                                departmentRootMapping.Add(userDepartment, 0);
                                continue;
                            }

                            int id = DepartmentsRepository.GetDepartmentRootNode(item).Id;
                            departmentRootMapping.Add(userDepartment, id);
                        }
                    }

                    // A TotalCount of -1 means no root group has started yet. The first department
                    // sets it to 0. Each later change of root prints the previous group's subtotal
                    // if it is above 0 and then starts the new total at 0.
                    LunchData rootDepartmentTotal = default(LunchData);
                    rootDepartmentTotal.TotalCount = -1;
                    string currentRootDepartmentName = "";
                    int lastRootDepartmentId = -1;
                    // Departments are visited in FullName order, and a root subtotal covers each
                    // consecutive run of departments that share a root Id.
                    foreach (Department department in departmentRootMapping.Keys.OrderBy(d => d.FullName))
                    {
                        coloffset = 0;
                        // Remembers where this department's rows start so they can be removed if
                        // it ends up with no meals.
                        int lastWsRow = currentWsRow;
                        List<User> users3 = users2.Where(u => u.DepartmentId == department.Id).OrderBy(u => u.LastAndFirstName).ToList();
                        if (users3.Count == 0)
                        {
                            // Skipped before any root tracking, so a department with no matching
                            // users writes nothing and does not change the root group.
                            continue;
                        }

                        if (lastRootDepartmentId != departmentRootMapping[department])
                        {
                            lastRootDepartmentId = departmentRootMapping[department];
                            if (rootDepartmentTotal.TotalCount == -1)
                            {
                                rootDepartmentTotal.TotalCount = 0;
                            }
                            else
                            {
                                if (rootDepartmentTotal.TotalCount > 0)
                                {
                                    // PrintDepartmentSummation leaves the cursor on the next row,
                                    // so the row index is stepped back to style the subtotal row
                                    // just written and then restored.
                                    PrintDepartmentSummation(currentRootDepartmentName, rootDepartmentTotal);
                                    currentWsRow--;
                                    SetRootDepartmentSummationStyle();
                                    currentWsRow++;
                                }
                                rootDepartmentTotal = default(LunchData);
                            }
                            // Looks up the root department by its Id to get the subtotal label; a
                            // null result gives an empty label.
                            Department rootDepartment = DepartmentsRepository.GetDepartmentRootNode(departmentRootMapping[department]);
                            currentRootDepartmentName = rootDepartment != null ? rootDepartment.FullName : "";
                        }

                        LunchData departmentTotal = default(LunchData);

                        currentDepartment = TranslationManager.Translate("mm_department", "Department", reportLang) + ": " + department.FullName;
                        // Saved so the page offset can be restored if WriteDepartment starts a
                        // page and the department is later dropped.
                        int prevOffset = currentRowTopOffset;
                        WriteDepartment(detailedView);
                        if (!detailedView)
                        {
                            // In the non-detailed view the column header row follows the
                            // department title; the detailed view writes its own headers for each
                            // user in PrintUser.
                            WriteUserDataHeader();
                        }

                        foreach (User user in users3)
                        {
                            // Only the fields the report prints are copied; PersonalId stays unset
                            // unless personal IDs are shown.
                            MinimalUser tmpUser = new MinimalUser(user.Id, user.Firstname, user.Lastname);
                            tmpUser.DepartmentName = department.Name ?? string.Empty;
                            if (showPersonalId)
                            {
                                tmpUser.PersonalId = user.PersonalId;
                            }
                            PrintUser(tmpUser, detailedView, mealsAtPlace, ref departmentTotal, LunchUserSelectedMeal.LunchUserType.NORMAL, -1);
                        }
                        // Rolls the department's meal count into both the root-group total and the
                        // place total.
                        rootDepartmentTotal.TotalCount += departmentTotal.TotalCount;
                        placeTotal.TotalCount += departmentTotal.TotalCount;
                        if (departmentTotal.TotalCount > 0)
                        {
                            pageBreakAddedDepartment = false;
                            PrintDepartmentSummation(currentDepartment, departmentTotal);
                        }
                        else if (currentWsRow - lastWsRow - 1 >= 0)
                        {
                            workSheet.Rows.Remove(lastWsRow, currentWsRow - lastWsRow);
                            for (int i = lastWsRow; i < currentWsRow; i++)
                            {
                                // Subtracts the heights of the rows in the removed range from the
                                // page offset.
                                currentRowTopOffset -= workSheet.Rows[i].Height;
                            }

                            currentWsRow = lastWsRow;
                            if (pageBreakAddedDepartment)
                            {
                                RemovePageBreak();
                                currentRowTopOffset = prevOffset;
                            }
                        }
                    }

                    // Prints the subtotal of the last root group of the place, which the loop
                    // above never closes.
                    if (rootDepartmentTotal.TotalCount > 0)
                    {
                        PrintDepartmentSummation(currentRootDepartmentName, rootDepartmentTotal);
                        currentWsRow--;
                        SetRootDepartmentSummationStyle();
                        currentWsRow++;
                    }

                    // The place total row uses the same columns as department subtotals. Outside
                    // PDF, the label is in column 0 and an extra step puts the count in column 2,
                    // or 3 with personal IDs. In PDF, a 3-column label puts a 2-column count in
                    // columns 3–4.
                    if (placeTotal.TotalCount > 0)
                    {
                        WriteData(currentPlace, currentWsRow, coloffset, summationPlaceColumnMerge);
                        coloffset += summationPlaceColumnMerge;
                        if (isPDF)
                        {
                            SetPlaceSummationStyle();
                        }

                        if (!isPDF)
                        {
                            coloffset++;
                        }

                        if (!showDetailedView && showPersonalId)
                        {
                            coloffset += dataPersonalIdColumnMerge;
                        }
                        WriteData(placeTotal.TotalCount, currentWsRow, coloffset, isPDF ? dataColumnMerge + 1 : dataColumnMerge);
                        coloffset += isPDF ? dataColumnMerge + 1 : dataColumnMerge;
                        if (isPDF)
                        {
                            workSheet.Cells[currentWsRow, 4].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                        }

                        NewRow();
                    }

                    // Leaves one empty row after every place block, even when the place had no
                    // meals.
                    NewRow();
                }

                // The file name is reportName, year, unpadded month, UTC milliseconds and the
                // FileFormat enum name as extension, joined with underscores and a final dot.
                path = string.Concat(new string[]
                {
                    this.reportName,
                    "_",
                    DateTime.Now.Year.ToString(),
                    "_",
                    DateTime.Now.Month.ToString(),
                    "_",
                    DateTimeUtils.GetUTCTimeInMiliseconds().ToString(),
                    ".",
                    OutputFormat.ToString()
                });
                // A save failure is logged here and then logged again by the outer catch before it
                // reaches the caller.
                try
                {
                    Save(path, OutputFormat);
                    Log(Message.CodeGeneration, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.Error, reportName, "Error saving report: " + ex.Message, ex);
                    throw;
                }

            }
            catch (Exception ex)
            {
                Log(Message.Error, reportName, ex.Message, ex);
                throw;
            }

            Log(Message.CodeGeneration, reportName, "Generate succesfull");
            // Reached only when generation and saving succeeded.
            return path;
        }

        private void NewRow()
        {
            NewRow(0);
        }

        /// <summary>
        /// Adds the height of the row being left to the page offset before moving down, so the
        /// offset always covers the rows above the cursor.
        /// </summary>
        private void NewRow(int indent)
        {
            currentRowTopOffset += workSheet.Rows[currentWsRow].Height;
            currentWsRow++;
            coloffset = indent;
        }

        /// <summary>
        /// In PDF, the current row is shrunk to 0.3 mm and skipped, and the break is placed before
        /// the row that follows. In other formats no break is inserted, and only the page offsets
        /// are reset.
        /// </summary>
        private void AddPageBreak()
        {
            if (isPDF)
            {
                workSheet.Rows[currentWsRow++].SetHeight(0.3, LengthUnit.Millimeter);
                base.AddPageBreak(currentWsRow);
                pageBreakIndex++;
            }
            previusRowTopOffset = currentRowTopOffset;
            currentRowTopOffset = 0;
        }

        /// <summary>
        /// Removes the most recent break, matching the last AddPageBreak; in formats other than PDF
        /// there is nothing to remove.
        /// </summary>
        private void RemovePageBreak()
        {
            if (isPDF)
            {
                base.RemovePageBreak(pageBreakIndex--);
            }
        }

        /// <summary>
        /// Writes one user's rows and adds their meal count to departmentTotal through ref. A user
        /// with no meals leaves the sheet and cursor as they were before the call. A visitorId of
        /// -1 counts every visitor's meals.
        /// </summary>
        private void PrintUser(MinimalUser user, bool detailedView, List<LunchUserSelectedMeal> mealsAtPlace, ref LunchData departmentTotal, LunchUserSelectedMeal.LunchUserType userType, int visitorId)
        {
            // Despite its name, this holds a row index, the row where this user's block starts.
            int startingRowTopOffset = currentWsRow;
            bool page_break = false;

            // Needs room for two 320-high data rows. Detailed view reserves 1000 more, so at an
            // offset of 11000 it needs 1640 and 12640 fails the 12630 limit.
            if (!hasSpaceFor(640 + (detailedView ? 1000 : 0)))
            {
                // A new page repeats the place, department and column header rows before the
                // user's rows.
                AddPageBreak();

                WritePlace(detailedView);
                WriteDepartment(detailedView);
                WriteUserDataHeader();

                page_break = true;
            }

            // Detailed view writes a user title row, with a guest suffix for visitors, and a
            // Date/Shift header. CalculateUserData then writes one row per meal below them.
            if (detailedView)
            {
                currentUser = TranslationManager.Translate("mm_user", "User", reportLang) + ": " + user.Lastname + " " + user.Firstname;
                WriteData(currentUser + (userType == LunchUserSelectedMeal.LunchUserType.VISITOR ? " (" + TranslationManager.Translate("lunch_guest", "Guest", reportLang) + ")" : string.Empty), currentWsRow, coloffset, headerDepartmentColumnMerge);
                if (isPDF)
                {
                    SetUserHeaderStyle(true);
                }

                workSheet.Cells[currentWsRow, 0].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;

                coloffset += headerDepartmentColumnMerge;
                NewRow();

                WriteDetailedDataHeader();
            }

            // In detailed view this call also writes the meal detail rows and may start new pages
            // itself.
            LunchData lunchData = CalculateUserData(mealsAtPlace, user, userType, visitorId, detailedView);
            if (detailedView)
            {
                if (lunchData.TotalCount > 0)
                {
                    WriteUserSummationHeader();
                }
                else
                {
                    // No meal rows were written, so the last two rows are the user title and the
                    // Date/Shift header. Their heights come off the page offset and both are
                    // removed. If this call started a page, the three repeated header rows before
                    // them go as well and the break is undone.
                    currentRowTopOffset -= workSheet.Rows[currentWsRow - 1].Height;
                    currentRowTopOffset -= workSheet.Rows[currentWsRow - 2].Height;
                    workSheet.Rows.Remove(currentWsRow - 1);
                    workSheet.Rows.Remove(currentWsRow - 2);
                    if (page_break)
                    {
                        workSheet.Rows.Remove(currentWsRow - 3);
                        workSheet.Rows.Remove(currentWsRow - 4);
                        workSheet.Rows.Remove(currentWsRow - 5);
                        RemovePageBreak();
                        currentRowTopOffset = previusRowTopOffset;
                    }
                    currentWsRow = startingRowTopOffset;
                    return;
                }
            }

            // Added before the check, so a user with 0 meals adds nothing but still runs through
            // the same path.
            departmentTotal.TotalCount += lunchData.TotalCount;
            if (lunchData.TotalCount > 0)
            {
                // The user row uses the same column spans as WriteUserDataHeader, so each value
                // sits under its header.
                WriteData(user.Lastname + " " + user.Firstname, currentWsRow, coloffset, dataUserColumnMerge);
                coloffset += dataUserColumnMerge;
                WriteData(user.DepartmentName, currentWsRow, coloffset, dataDepartmentColumnMerge);
                coloffset += dataDepartmentColumnMerge;
                if (!detailedView && showPersonalId)
                {
                    WriteData(user.PersonalId, currentWsRow, coloffset, dataPersonalIdColumnMerge);
                    coloffset += dataPersonalIdColumnMerge;
                }
                WriteData(lunchData.TotalCount, currentWsRow, coloffset, dataColumnMerge);
                coloffset += dataColumnMerge;
                if (isPDF)
                {
                    SetUserDataStyle();
                }

                NewRow();

                // Writing menus:
                foreach (var kp in lunchData.IntervalMenus)
                {
                    if (kp.Value > 0)
                    {
                        coloffset = 0;

                        // Every interval Id among the counted meals has to be in IntervalDict; the
                        // indexer throws KeyNotFoundException otherwise.
                        var interval = IntervalDict[kp.Key];
                        WriteData(interval.Name, currentWsRow, coloffset, dataUserColumnMerge + dataDepartmentColumnMerge);
                        coloffset += dataUserColumnMerge + dataDepartmentColumnMerge;
                        if (!detailedView && showPersonalId)
                        {
                            coloffset += dataPersonalIdColumnMerge;
                        }
                        WriteData(kp.Value, currentWsRow, coloffset);
                        NewRow();
                    }
                }
                if (isPDF)
                {
                    // Draws the bottom border on the last row written, which closes the user's
                    // block.
                    SetUserIntervalSummaryStyle();
                }

                return;
            }

            // With no meals in non-detailed view, the only rows written are those repeated by a
            // page break. Every row written since this user started is removed.
            if (page_break)
            {
                workSheet.Rows.Remove(startingRowTopOffset, currentWsRow - startingRowTopOffset);

                RemovePageBreak();
                currentRowTopOffset = previusRowTopOffset;
            }

            // Moves the cursor back to where this user started, so the next user writes over the
            // same position.
            currentWsRow = startingRowTopOffset;
        }

        /// <summary>
        /// Writes a label and a total on one row, for department and root-department subtotals
        /// alike. A negative total, the -1 sentinel for a root group not yet started, writes
        /// nothing.
        /// </summary>
        private void PrintDepartmentSummation(string name, LunchData data)
        {
            if (data.TotalCount < 0)
            {
                return;
            }

            WriteData(name, currentWsRow, coloffset, summationDepartmentColumnMerge);
            coloffset += summationDepartmentColumnMerge;
            if (isPDF)
            {
                SetDepartmentSummationStyle();
            }

            // Outside PDF the label takes one column, so one column is skipped to put the total
            // under the Total header; for example, label in column 0 and total in column 2.
            if (!isPDF)
            {
                coloffset++;
            }

            if (!showDetailedView && showPersonalId)
            {
                coloffset += dataPersonalIdColumnMerge;
            }
            WriteData(data.TotalCount, currentWsRow, coloffset, dataColumnMerge);
            coloffset += dataColumnMerge;
            if (isPDF)
            {
                // In PDF a 4-column label puts the total in column 4, which is aligned to the
                // right.
                workSheet.Cells[currentWsRow, 4].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            }

            NewRow();
        }

        private void WriteDetailedDataHeader()
        {
            // The Date and Shift headers match the columns CalculateUserData writes for each meal
            // row.
            WriteData(TranslationManager.Translate("mm_date", "Date", reportLang), currentWsRow, coloffset, dataDateColumnMerge);
            coloffset += dataDateColumnMerge;
            WriteData(TranslationManager.Translate("ta_shift", "Shift", reportLang), currentWsRow, coloffset, dataLunchColumnMerge);
            coloffset += dataLunchColumnMerge;
            if (isPDF)
            {
                SetDataHeaderStyle();
            }

            NewRow();
        }

        /// <summary>
        /// Repeats the detailed user title after a page break inside CalculateUserData; unlike
        /// PrintUser, it adds no guest suffix.
        /// </summary>
        private void WriteUser()
        {
            WriteData(currentUser, currentWsRow, coloffset, headerDepartmentColumnMerge);
            if (isPDF)
            {
                SetDetailedUserHeaderStyle(true);
            }

            coloffset += headerDepartmentColumnMerge;
            NewRow();
        }

        private void WriteDepartment(bool detailed)
        {
            // Needs room for the department title and two data rows, or twice that in detailed
            // view. That is 360 + 640 = 1000 non-detailed and 720 + 1280 = 2000 detailed.
            if (!hasSpaceFor(TITLE_ROW_HEIGHT * (detailed ? 2 : 1) + DATA_ROW_HEIGHT * (detailed ? 4 : 2)))
            {
                AddPageBreak();
                pageBreakAddedDepartment = true;
                // After the break, the place title is written again above the department title so
                // the new page names its place.
                WriteData(currentPlace, currentWsRow, coloffset, headerPlaceColumnMerge);
                if (isPDF)
                {
                    SetPlaceHeaderStyle();
                }
                currentWsRow++;
            }

            WriteData(currentDepartment, currentWsRow, coloffset, headerDepartmentColumnMerge);
            if (isPDF)
            {
                SetDepartmentHeaderStyle();
            }

            coloffset += headerDepartmentColumnMerge;
            NewRow();
        }

        private void WritePlace(bool detailed)
        {
            // Needs room for the place title plus the rows that follow it: 2 × 360 + 2 × 320 =
            // 1360 non-detailed, or 3 × 360 + 4 × 320 = 2360 detailed.
            if (!hasSpaceFor(TITLE_ROW_HEIGHT * (detailed ? 3 : 2) + DATA_ROW_HEIGHT * (detailed ? 4 : 2)))
            {
                AddPageBreak();
            }

            WriteData(currentPlace, currentWsRow, coloffset, headerPlaceColumnMerge);
            if (isPDF)
            {
                SetPlaceHeaderStyle();
            }

            coloffset += headerPlaceColumnMerge;
            NewRow();
        }

        private void WriteUserDataHeader()
        {
            // The header columns follow the same spans and the same Personal ID condition as the
            // user rows in PrintUser.
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), currentWsRow, coloffset, dataUserColumnMerge);
            coloffset += dataUserColumnMerge;
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), currentWsRow, coloffset, dataDepartmentColumnMerge);
            coloffset += dataDepartmentColumnMerge;
            if (!showDetailedView && showPersonalId)
            {
                WriteData(TranslationManager.Translate("csm_personalid", "Personal ID", reportLang), currentWsRow, coloffset, dataPersonalIdColumnMerge);
                coloffset += dataPersonalIdColumnMerge;
            }
            WriteData(TranslationManager.Translate("ta_total", "Total", reportLang), currentWsRow, coloffset, dataColumnMerge);
            coloffset += dataColumnMerge;
            if (isPDF)
            {
                SetUserDataStyle();
                workSheet.Rows[currentWsRow].Style.Font.Weight = ExcelFont.BoldWeight;
            }

            NewRow();
        }

        private void WriteUserSummationHeader()
        {
            // Outside PDF the single-cell label is followed by one skipped column, so "Total"
            // lands in column 2; in PDF the 4-column label puts it in column 4.
            WriteData(TranslationManager.Translate("lunch_user_total", "User total", reportLang), currentWsRow, coloffset, headerUserSummationMerge);
            coloffset += headerUserSummationMerge;
            if (headerUserSummationMerge < 2)
            {
                coloffset++;
            }

            WriteData(TranslationManager.Translate("ta_total", "Total", reportLang), currentWsRow, coloffset, dataColumnMerge);
            coloffset += dataColumnMerge;
            if (isPDF)
            {
                SetDataHeaderStyle();
                workSheet.Rows[currentWsRow].Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromName(ColorName.BlueViolet), LineStyle.Thin);
                workSheet.Cells[currentWsRow, 4].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            }
            NewRow();
        }

        /// <summary>
        /// Counts the user's meals of the given user type, and only the given visitor's meals when
        /// visitorId is 0 or more. With print set, it also writes one Date/Shift row per meal.
        /// </summary>
        private LunchData CalculateUserData(List<LunchUserSelectedMeal> meals, MinimalUser user, LunchUserType userType, int visitorId = -1, bool print = false)
        {
            meals = meals.Where(m => m.UserId == user.Id && m.UserType == userType).ToList();
            // only count meals created by specific visitor.
            if (userType == LunchUserType.VISITOR && visitorId >= 0)
            {
                meals = meals.Where(m => m.VisitorId == visitorId).ToList();
            }

            LunchData lunchData = default(LunchData);
            lunchData.IntervalMenus = new Dictionary<int, int>();
            lunchData.TotalCount = meals.Count;
            // Start fill up dictionary
            {
                if (meals.Count > 0)
                {
                    // Only positive interval Ids get a breakdown entry, while TotalCount counts
                    // every meal. For example, interval Ids 3, 3 and 0 give TotalCount 3 and
                    // IntervalMenus {3: 2}.
                    var keyList = meals.Where(m => (m.IntervalId > 0)).Select(m => m.IntervalId).Distinct().ToList();
                    keyList.ForEach((key) => lunchData.IntervalMenus.Add(key, 0));
                }
            }

            // Detail rows are written in meal date order; each meal also adds 1 to its interval's
            // count when that interval has an entry.
            foreach (var mo in meals.OrderBy(m => m.Date)) // Order by date
            {
                if (lunchData.IntervalMenus.ContainsKey(mo.IntervalId))
                {
                    var count = lunchData.IntervalMenus[mo.IntervalId];
                    lunchData.IntervalMenus[mo.IntervalId] = count + 1;
                }

                if (print)
                {
                    // A page break before a detail row repeats the place, department, user and
                    // Date/Shift headers.
                    if (!hasSpaceFor(DATA_ROW_HEIGHT))
                    {
                        AddPageBreak();
                        WritePlace(true);
                        WriteDepartment(true);
                        WriteUser();
                        WriteDetailedDataHeader();
                    }

                    WriteData(mo.Date.ToShortDateString(), currentWsRow, coloffset, dataDateColumnMerge);
                    coloffset += dataDateColumnMerge;
                    // The shift name comes from the repository for each row rather than from
                    // IntervalDict.
                    var name = TimetablesRepository.GetInterval(mo.IntervalId).Name;
                    WriteData(name, currentWsRow, coloffset, dataLunchColumnMerge);
                    coloffset += dataLunchColumnMerge;

                    if (isPDF)
                    {
                        SetLunchDetailDataStyle();
                    }

                    NewRow();
                }
            }

            return lunchData;
        }

        private void SetPlaceHeaderStyle()
        {
            // Styles all numberOfColumns cells of the current row, with a dark outline, light gray
            // fill, bold title font and title row height.
            CellStyle placeHeaderStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;

            placeHeaderStyle.Borders.SetBorders(
                MultipleBorders.Outside | MultipleBorders.Bottom,
                SpreadsheetColor.FromArgb(DARK_GRAY),
                LineStyle.Thin
            );

            placeHeaderStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
            placeHeaderStyle.Font.Weight = ExcelFont.BoldWeight;
            placeHeaderStyle.Font.Size = TITLE_FONT_SIZE;
            workSheet.Rows[currentWsRow].Height = TITLE_ROW_HEIGHT;
        }

        private void SetDepartmentHeaderStyle()
        {
            CellStyle departmentHeaderStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;
            departmentHeaderStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
            departmentHeaderStyle.Font.Weight = ExcelFont.BoldWeight;
            departmentHeaderStyle.Font.Size = TITLE_FONT_SIZE;
            workSheet.Rows[currentWsRow].Height = TITLE_ROW_HEIGHT;
        }

        private void SetDetailedUserHeaderStyle(bool detailed = false)
        {
            // Gray fill only when detailed is true; this is the header style used after a page
            // break in the detailed user block.
            CellStyle userHeaderStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;
            if (detailed)
            {
                userHeaderStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
            }
            userHeaderStyle.Font.Weight = ExcelFont.BoldWeight;
            userHeaderStyle.Font.Size = TITLE_FONT_SIZE;
            workSheet.Rows[currentWsRow].Height = TITLE_ROW_HEIGHT;
        }

        private void SetUserHeaderStyle(bool detailed = false)
        {
            // Same as SetDetailedUserHeaderStyle, except that column 4 is also aligned to the
            // right.
            CellStyle userHeaderStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;
            if (detailed)
            {
                userHeaderStyle.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
            }
            userHeaderStyle.Font.Weight = ExcelFont.BoldWeight;
            userHeaderStyle.Font.Size = TITLE_FONT_SIZE;
            workSheet.Rows[currentWsRow].Height = TITLE_ROW_HEIGHT;
            workSheet.Cells[currentWsRow, 4].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
        }

        private void SetDataHeaderStyle()
        {
            CellStyle dataHeaderStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;

            dataHeaderStyle.Borders.SetBorders(
                MultipleBorders.Bottom,
                SpreadsheetColor.FromName(ColorName.Black),
                LineStyle.Thin
            );
            dataHeaderStyle.Font.Weight = ExcelFont.BoldWeight;
            dataHeaderStyle.Font.Size = DATA_FONT_SIZE;

            workSheet.Rows[currentWsRow].Height = DATA_ROW_HEIGHT;

            // Aligns the last column and the one dataNotesColumnMerge columns before it to the
            // right; in PDF these are columns 8 and 6.
            workSheet.Cells[currentWsRow, numberOfColumns - 1].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            workSheet.Cells[currentWsRow, numberOfColumns - 1 - dataNotesColumnMerge].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            workSheet.Rows[currentWsRow].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
        }

        private void SetUserDataStyle()
        {
            CellStyle userDataStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;

            userDataStyle.Borders.SetBorders(
                MultipleBorders.Bottom,
                SpreadsheetColor.FromName(ColorName.DimGray),
                LineStyle.Thin
            );
            userDataStyle.Font.Size = DATA_FONT_SIZE;

            workSheet.Rows[currentWsRow].Height = DATA_ROW_HEIGHT;
            // The right-aligned cell is the total's column: 4 in PDF, or 6 when personal IDs are
            // shown.
            int alignedCell = 4;
            if (!showDetailedView && showPersonalId)
            {
                alignedCell += 2;
            }
            workSheet.Cells[currentWsRow, alignedCell].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
        }

        private void SetUserIntervalSummaryStyle()
        {
            // Targets the row above the cursor, because PrintUser calls this after NewRow has
            // already moved past the last breakdown row.
            CellStyle userMenuSummaryStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow - 1, 0, numberOfColumns, 1).Style;
            userMenuSummaryStyle.Borders.SetBorders(
                MultipleBorders.Bottom,
                SpreadsheetColor.FromName(ColorName.DimGray),
                LineStyle.Thin
            );
        }

        private void SetDepartmentSummationStyle()
        {
            CellStyle departmentSummationStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;

            departmentSummationStyle.Borders.SetBorders(
                MultipleBorders.Top,
                SpreadsheetColor.FromName(ColorName.DarkGray),
                LineStyle.Thin
            );

            departmentSummationStyle.Font.Weight = ExcelFont.BoldWeight;
            departmentSummationStyle.Font.Size = DATA_FONT_SIZE;

            workSheet.Rows[currentWsRow].Height = DATA_ROW_HEIGHT;
        }

        private void SetRootDepartmentSummationStyle()
        {
            // A heavier font and taller row than department subtotals set root-group subtotals
            // apart.
            CellStyle rootDepartmentSummationStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;

            rootDepartmentSummationStyle.Borders.SetBorders(
                MultipleBorders.Top,
                SpreadsheetColor.FromName(ColorName.DarkGray),
                LineStyle.Thin
            );

            rootDepartmentSummationStyle.Font.Weight = ExcelFont.BoldWeight;
            rootDepartmentSummationStyle.Font.Size = ROOT_DEPARTMENT_SUMMATION_FONT_SIZE;

            workSheet.Rows[currentWsRow].Height = ROOT_DEPARTMENT_SUMMATION_ROW_HEIGHT;
        }

        private void SetPlaceSummationStyle()
        {
            // Uses a medium top border, thicker than the thin borders of department and root
            // subtotals.
            CellStyle placeSummationStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;

            placeSummationStyle.Borders.SetBorders(
                MultipleBorders.Top,
                SpreadsheetColor.FromName(ColorName.DarkGray),
                LineStyle.Medium
            );

            placeSummationStyle.Font.Weight = ExcelFont.BoldWeight;
            placeSummationStyle.Font.Size = PLACE_SUMMATION_FONT_SIZE;

            workSheet.Rows[currentWsRow].Height = PLACE_SUMMATION_ROW_HEIGHT;
        }

        private void SetLunchDetailDataStyle()
        {
            CellStyle lunchDetailDataStyle = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;

            // Detail rows use a smaller font with shrinking turned off, except in column 7; column
            // 8 is aligned to the right.
            lunchDetailDataStyle.Font.Size = 200;
            lunchDetailDataStyle.ShrinkToFit = false;
            workSheet.Cells[currentWsRow, 7].Style.ShrinkToFit = true;
            workSheet.Cells[currentWsRow, 8].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;

        }

        private bool hasSpaceFor(int neededHeight)
        {
            // The comparison is strict: at an offset of 12310, a 320-high row gives exactly 12630
            // and does not fit.
            return currentRowTopOffset + neededHeight < maxRowTopOffset;
        }

        /// <summary>
        /// A value type. PrintUser gets departmentTotal by ref so the caller's total changes. A
        /// default instance has a null IntervalMenus, which only CalculateUserData fills.
        /// </summary>
        struct LunchData
        {
            public int TotalCount { get; set; }
            public Dictionary<int, int> IntervalMenus { get; set; }
        }
    }
}
