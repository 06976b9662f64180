/*
 * Builds the lunch usage report through ReportBase. It narrows all selected meals of the period to
 * the chosen places, intervals and users, then groups them by user. For each user it asks
 * LunchUserSelectedMealsRepository.GetLunchDataForUser for counts and entries, checked against the
 * menus of those places. GetUserIds resolves users from the identifier, and IsReported filters
 * them by whether they pay for lunch. currentWsRow is the row cursor every write uses; the file is
 * saved in the requested format, and any exception yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using static Fentevo.Domain.Lunch.LunchUserSelectedMeal;

namespace Fentevo.Application.Reports.Lunch
{
    /// <summary>
    /// The lunch usage report: per user, the meals of the period at the chosen places and
    /// intervals, counted by how each went (LunchUserSelectedMealsRepository.GetLunchDataForUser)
    /// with the price charged; the detailed view lists each meal.
    /// </summary>
    public class LunchUserReport : ReportBase
    {
        private const string reportName = "LunchUserReport";
        private int currentWsRow;

        /// <summary>
        /// GenerateReport adds no worksheet itself; it writes to workSheet as it stands after this
        /// base constructor, which receives reportName.
        /// </summary>
        public LunchUserReport(ReportCreatorInfo creatorInfo) : base(creatorInfo, reportName)
        {
        }

        /// <summary>
        /// identifier selects the users as the other lunch reports do: 0 all, 1 the given ids, 2 the
        /// given departments (with their sub-departments when asked), 3 the given user lists.
        /// Returns the report's file name in the generated reports folder, null on failure.
        /// </summary>
        public string GenerateReport(DateTime dateFrom, DateTime dateTo, Dictionary<int, List<int>> placesIntervals, int identifier, List<int> identifierValues, bool includeSubDepartmentData, int distributers, bool detailedView, FileFormat OutputFormat, LunchReportStatus lunchStatus, LunchUserReportUsers userTypeFilter)
        {
            Log(Message.Info, reportName, "Generate start");
            // Times are dropped, so both ends are passed on as whole days.
            dateFrom = dateFrom.Date;
            dateTo = dateTo.Date;
            try
            {
                CreateHeader(workSheet, dateFrom, dateTo);
                CreateFooter(workSheet);

                List<int> placeIds = placesIntervals.Keys.ToList();
                // Interval ids of all places are pooled into one set. A meal is kept when its
                // place is among the keys and its interval is in that set.
                HashSet<int> intervalIds = placesIntervals.Values.SelectMany(i => i).ToHashSet();
                // A null identifierValues counts as empty, so identifiers 1 to 3 then select no
                // users.
                HashSet<int> userIds = GetUserIds(identifier, identifierValues ?? new List<int>(), includeSubDepartmentData);
                // A place whose menu lookup returns null adds no menus instead of failing.
                List<LunchMenu> menus = placeIds.SelectMany(p => LunchMenuRepository.GetLunchMenus(distributers, p, dateFrom, dateTo, false) ?? new List<LunchMenu>()).ToList();

                // This dictionary's keys decide which users get rows: a user with no meal left
                // after filtering never appears.
                Dictionary<int, List<LunchUserSelectedMeal>> mealsByUser = LunchUserSelectedMealsRepository.GetAll(dateFrom, dateTo)
                    .Where(m => placeIds.Contains(m.PlaceId) && intervalIds.Contains(m.IntervalId) && userIds.Contains(m.UserId))
                    .GroupBy(m => m.UserId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // Keys and default labels are paired by index, and their order also fixes the
                // column order of each summary row.
                string[] columns = { "ta_user", "lunch_normal", "lunch_changed", "lunch_not_ordered", "lunch_not_eaten", "am_permit_canceled", "lunch_price" };
                string[] defaults = { "User", "Normal", "Changed", "Not ordered", "Not eaten", "Canceled", "Price" };
                for (int i = 0; i < columns.Length; i++)
                    WriteData(TranslationManager.Translate(columns[i], defaults[i], reportLang), currentWsRow, i);
                SetTableHeaderStyle(workSheet.Rows[currentWsRow], columns.Length);
                currentWsRow++;

                // Ids whose user does not load are skipped; the rest are sorted by last name, then
                // first name.
                foreach (User user in mealsByUser.Keys.Select(id => UsersRepository.GetUser(id)).Where(u => u != null && IsReported(u, userTypeFilter)).OrderBy(u => u.Lastname).ThenBy(u => u.Firstname))
                {
                    LunchUserContainer data = LunchUserSelectedMealsRepository.GetLunchDataForUser(mealsByUser[user.Id], menus, lunchStatus, reportLang);
                    List<LunchUserReportEntry> entries = data.Entries.Where(e => !e.ignoreMeal).ToList();
                    // A user whose entries are all ignored gets no row, not even a zero one.
                    if (entries.Count == 0)
                        continue;

                    LunchData sum = data.PeriodSummary;
                    // The counts come from the period summary, while Price sums mealPrice over the
                    // kept entries only.
                    object[] row = { user.Lastname + " " + user.Firstname, sum.Normal, sum.Changed, sum.NotOrdered, sum.NotEaten, sum.Canceled, entries.Sum(e => e.mealPrice) };
                    for (int i = 0; i < row.Length; i++)
                        WriteData(row[i], currentWsRow, i);
                    SetTableDataStyle(workSheet.Rows[currentWsRow]);
                    currentWsRow++;

                    if (detailedView)
                    {
                        foreach (LunchUserReportEntry entry in entries)
                        {
                            WriteData(entry.meal.Date.ToShortDateString(), currentWsRow, 0);
                            // The actual menu wins when its id is positive; otherwise the ordered
                            // one is used. For example, actual 0 and ordered 7 look up menu 7. A
                            // menu not among the loaded ones prints an empty description.
                            WriteData(menus.FirstOrDefault(m => m.Id == (entry.meal.ActualMenuId > 0 ? entry.meal.ActualMenuId : entry.meal.OrderedMenuId))?.LunchDesc ?? string.Empty, currentWsRow, 1, 4);
                            WriteData(entry.notes ?? string.Empty, currentWsRow, 5);
                            WriteData(entry.mealPrice, currentWsRow, 6);
                            currentWsRow++;
                        }
                    }
                }

                for (int i = 0; i < columns.Length; i++)
                    workSheet.Columns[i].AutoFit();

                // The extension is OutputFormat's string form, the same value passed to Save.
                string reportPath = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat;
                Save(reportPath, OutputFormat);
                Log(Message.Info, reportName, "Generation successfully finished");
                return reportPath;
            }
            catch (Exception ex)
            {
                Log(Message.Error, reportName, ex.Message, ex);
                return null;
            }
        }

        private static HashSet<int> GetUserIds(int identifier, List<int> identifierValues, bool includeSubDepartmentData)
        {
            switch (identifier)
            {
                case 0:
                    return UsersRepository.GetAllUsers().Select(u => u.Id).ToHashSet();
                case 1:
                    return identifierValues.ToHashSet();
                case 2:
                    // With includeSubDepartmentData each department contributes the users of all
                    // its sub-departments, otherwise only its own users. A user found under two
                    // departments is kept once by the set.
                    return identifierValues.SelectMany(id => includeSubDepartmentData ? UsersRepository.GetUsersFromAllSubDepartments(id) : UsersRepository.GetUsersFromDepartment(id)).Select(u => u.Id).ToHashSet();
                case 3:
                    // Each list contributes its UsersId, and ids repeated across lists collapse in
                    // the set.
                    return identifierValues.SelectMany(id => UserListsRepository.Get(id, true).UsersId).ToHashSet();
                default:
                    // Any other identifier selects no users, so the report has only its header
                    // row.
                    return new HashSet<int>();
            }
        }

        /// <summary>
        /// Users who do not pay for their lunch (employees) or who do (the others), as the filter
        /// asks.
        /// </summary>
        private static bool IsReported(User user, LunchUserReportUsers userTypeFilter)
        {
            switch (userTypeFilter)
            {
                case LunchUserReportUsers.OnlyNormal:
                case LunchUserReportUsers.OnlyEmployers:
                case LunchUserReportUsers.GUEST_ONLY:
                    return !user.PaysForLunch;
                case LunchUserReportUsers.OnlySelfPayed:
                case LunchUserReportUsers.OnlyNonEmployeers:
                case LunchUserReportUsers.PAY_ONLY:
                    return user.PaysForLunch;
                // Any other filter value reports every user.
                default:
                    return true;
            }
        }
    }
}
