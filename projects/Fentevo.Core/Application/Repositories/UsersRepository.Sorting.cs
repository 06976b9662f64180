/*
 * Sorts, merges and pages lists of minimal user rows, and builds length-then-value ORDER BY
 * fragments for each supported database. PagedUsersSortAndLimit sorts in memory only when SQLite
 * is configured; otherwise it keeps the incoming order. It then collapses rows that share a user
 * Id into one user and cuts out the requested page. SortByLengthAndValue yields the SQL form of
 * the same length-then-value ordering used for personal ids and cards in memory. GetTAUsers is
 * separate: it pages time-attendance users ordered by name.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Models;
using Fentevo.Application.Reports;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Fentevo.Application.Repositories
{
    public partial class UsersRepository
    {
        #region Minimal users

        /// <summary>
        /// The input may hold several rows per user, one per group membership. groupedUsersCount
        /// receives the number of distinct users before paging, so callers get the total and the
        /// page from one call.
        /// </summary>
        private static MinimalUser[] PagedUsersSortAndLimit(List<MinimalUser> users, string sortingCol, string sortDir, int offset, int limit, out int groupedUsersCount)
        {
            // Only the SQLite path sorts here; for any other configured database the rows keep the
            // order they arrived in.
            if (CodeksConfigManager.ConfiguredDatabaseType == SupportedDatabases.SQLite)
            {
                // sortingCol is either a column index as text or a named column; an unknown value
                // leaves the order unchanged. Direction is matched case-insensitively against
                // "ASC", and every other value sorts descending.
                switch (sortingCol)
                {
                    case "0":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.Lastname).ToList(); else users = users.OrderByDescending(x => x.Lastname).ToList();
                        break;
                    case "1":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.Firstname).ToList(); else users = users.OrderByDescending(x => x.Firstname).ToList();
                        break;
                    case "2":
                        // Ordering by length first makes number-like strings sort naturally: "9"
                        // (length 1) comes before "10" (length 2), where plain string order would
                        // put "10" first. A null id counts as length 0, so nulls lead in ascending
                        // order.
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => (x.PersonalId ?? string.Empty).Length).ThenBy(x => x.PersonalId).ToList(); else users = users.OrderByDescending(x => (x.PersonalId ?? string.Empty).Length).ThenByDescending(x => x.PersonalId).ToList();
                        break;
                    case "3":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => (x.Card ?? string.Empty).Length).ThenBy(x => x.Card).ToList(); else users = users.OrderByDescending(x => (x.Card ?? string.Empty).Length).ThenByDescending(x => x.Card).ToList();
                        break;
                    case "4":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.DepartmentName).ToList(); else users = users.OrderByDescending(x => x.DepartmentName).ToList();
                        break;
                    case "5":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.SubunitName).ToList(); else users = users.OrderByDescending(x => x.SubunitName).ToList();
                        break;
                    case "6":
                    // Indexes 6 and 7 both sort by GroupName.
                    case "7":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.GroupName).ToList(); else users = users.OrderByDescending(x => x.GroupName).ToList();
                        break;
                    case "8":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.Email).ToList(); else users = users.OrderByDescending(x => x.Email).ToList();
                        break;
                    case "9":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.TimeRegistrationStartDate).ToList(); else users = users.OrderByDescending(x => x.TimeRegistrationStartDate).ToList();
                        break;
                    case "10":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.PIN).ToList(); else users = users.OrderByDescending(x => x.PIN).ToList();
                        break;
                    case "11":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.Username).ToList(); else users = users.OrderByDescending(x => x.Username).ToList();
                        break;
                    case "12":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.Calendar).ToList(); else users = users.OrderByDescending(x => x.Calendar).ToList();
                        break;
                    case "13":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.ExternalID).ToList(); else users = users.OrderByDescending(x => x.ExternalID).ToList();
                        break;
                    case "14":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.ExportID).ToList(); else users = users.OrderByDescending(x => x.ExportID).ToList();
                        break;
                    case "15":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.CustomField1).ToList(); else users = users.OrderByDescending(x => x.CustomField1).ToList();
                        break;
                    case "16":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.CustomField2).ToList(); else users = users.OrderByDescending(x => x.CustomField2).ToList();
                        break;
                    case "17":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.CustomField3).ToList(); else users = users.OrderByDescending(x => x.CustomField3).ToList();
                        break;
                    case "18":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.VehicleRegistrationPlate).ToList(); else users = users.OrderByDescending(x => x.VehicleRegistrationPlate).ToList();
                        break;
                    case "LastIntervalTime":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.InTime).ToList(); else users = users.OrderByDescending(x => x.InTime).ToList();
                        break;
                    case "DayStatisticName":
                        // The key is a repository lookup per user. A statistic that is not found
                        // gives a null description, which the default string ordering puts first
                        // when ascending.
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => StatisticsRepository.GetById(x.TAStatusStatisticId)?.Description).ToList(); else users = users.OrderByDescending(x => StatisticsRepository.GetById(x.TAStatusStatisticId)?.Description).ToList();
                        break;
                    case "IsPresent":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.IsPresent).ToList(); else users = users.OrderByDescending(x => x.IsPresent).ToList();
                        break;
                    case "IsInHouse":
                        if (sortDir.ToUpper() == "ASC") users = users.OrderBy(x => x.IsInHouse).ToList(); else users = users.OrderByDescending(x => x.IsInHouse).ToList();
                        break;
                }
            }

            List<MinimalUser> uUsers = new List<MinimalUser>();
            MinimalUser tmpU;
            // GroupBy yields groups in the order each Id first appears, so the sort above survives
            // the merge. With rows sorted by GroupName, a user's position follows their
            // first-sorted group.
            foreach (IGrouping<int, MinimalUser> group in users.GroupBy(u => u.Id))
            {
                // The first row of the group supplies every single-valued field. Group ids and
                // names are gathered as distinct values from all rows, and the two Has* flags are
                // true when any row has them set.
                tmpU = group.First();
                uUsers.Add(new MinimalUser
                {
                    Id = group.Key,
                    Lastname = tmpU.Lastname,
                    Firstname = tmpU.Firstname,
                    PersonalId = tmpU.PersonalId,
                    Card = tmpU.Card,
                    DepartmentName = tmpU.DepartmentName,
                    SubunitName = tmpU.SubunitName,
                    GroupIds = group.Select(u => u.GroupId).Distinct().ToList(),
                    GroupNames = group.Select(u => u.GroupName).Distinct().ToList(),
                    DT_RowClass = tmpU.DT_RowClass,
                    Email = tmpU.Email,
                    TimeRegistrationStartDate = tmpU.TimeRegistrationStartDate,
                    PIN = tmpU.PIN,
                    Username = tmpU.Username,
                    Calendar = tmpU.Calendar,
                    ExternalID = tmpU.ExternalID,
                    ExportID = tmpU.ExportID,
                    CustomField1 = tmpU.CustomField1,
                    CustomField2 = tmpU.CustomField2,
                    CustomField3 = tmpU.CustomField3,
                    VehicleRegistrationPlate = tmpU.VehicleRegistrationPlate,
                    HasAdditionalAccesses = group.Any(u => u.HasAdditionalAccesses),
                    HasTimetable = group.Any(u => u.HasTimetable),
                    PaysForLunch = tmpU.PaysForLunch,
                    IsPresent = tmpU.IsPresent,
                    IsInHouse = tmpU.IsInHouse,
                    InTime = tmpU.InTime,
                    TAStatusStatisticId = tmpU.TAStatusStatisticId
                });
            }

            // A zero or negative limit, or one larger than the list, means "everything".
            if (limit <= 0 || limit > uUsers.Count)
            {
                limit = uUsers.Count;
            }

            // Shrinks the page so it ends at the last user. Example: 25 users, offset 20, limit 10
            // gives a limit of 5 and a GetRange of users 20–24.
            if (offset + limit > uUsers.Count)
            {
                limit = uUsers.Count - offset;
            }

            // The count is taken after merging, so it counts users rather than membership rows.
            groupedUsersCount = uUsers.Count;
            MinimalUser[] results = uUsers.GetRange(offset, limit).ToArray();

            return results;
        }

        /// <summary>
        /// Returns an ORDER BY fragment that sorts by string length and then by value, using each
        /// dialect's length function. Both arguments are inserted verbatim. For MSSQL with sorting
        /// "DESC" and column "Card" it returns "len(Card) DESC, Card DESC " with a trailing space.
        /// An unsupported database yields an empty string.
        /// </summary>
        public static string SortByLengthAndValue(string sorting, string column)
        {
            switch (CodeksConfigManager.ConfiguredDatabaseType)
            {
                case SupportedDatabases.MSSQL:
                    return $"len({column}) {sorting}, {column} {sorting} ";
                case SupportedDatabases.SQLite:
                    return $"length({column}) {sorting}, {column} {sorting} ";
                case SupportedDatabases.Oracle:
                    return $"LENGTH({column}) {sorting}, {column} {sorting} ";
                case SupportedDatabases.PostgreSQL:
                    return $"CHAR_LENGTH({column}) {sorting}, {column} {sorting} ";
                default:
                    return "";
            }
        }

        #endregion

        /// <summary>
        /// A limit of 0 means no limit and becomes Int32.MaxValue. Users are ordered by last name
        /// and then first name before Skip and Take, so consecutive offsets give consistent pages.
        /// </summary>
        public static List<User> GetTAUsers(int offset = 0, int limit = 0)
        {
            if (limit == 0)
            {
                limit = Int32.MaxValue;
            }

            // Only users whose IsTimeAttendance property is true are read, and the whole ordered
            // set is built in memory before the page is taken.
            var results = FentevoObjectCollection<User>.GetByPropertyIfSet("IsTimeAttendance", true)
                        .OrderBy(u => u.Lastname)
                        .ThenBy(u => u.Firstname)
                        .Skip(offset)
                        .Take(limit)
                        .ToList();

            return results;
        }
    }
}
