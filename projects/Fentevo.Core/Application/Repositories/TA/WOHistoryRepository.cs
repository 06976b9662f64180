/*
 * Reads, rewrites and deletes per-user work obligation history rows through
 * WorkObligationHistoryMap, with every public method gated, directly or through the method it
 * calls, on the TaWorkObligations license; without it they return an empty list or array, null, -1
 * or do nothing. Day lookups bound on calendar days: GetForUserOnDate takes rows starting within
 * the given day, and GetFirstForUserOnDate takes the latest row starting on or before it. The
 * group and calendar id lookups build on GetFirstForUserOnDate, while the delete and start-moving
 * operations build on GetForUserOnDate. Inserts and updates pass through
 * isWorkObligationHistoryOK, which checks WOId against the table the row's Type points to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories.TA
{
    public class WOHistoryRepository
    {
        /// <summary>
        /// Returns every row ordered by startDay ascending, or an empty list when unlicensed.
        /// </summary>
        static public List<WorkObligationHistory> GetAll()
        {
            List<WorkObligationHistory> res = new List<WorkObligationHistory>();
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                res = WorkObligationHistoryMap.SelectAllWhere("ORDER BY startDay ASC");
            }
            return res;
        }

        /// <summary>
        /// Returns null when unlicensed; otherwise it returns whatever Select yields for the id.
        /// </summary>
        static public WorkObligationHistory Get(int id)
        {
            WorkObligationHistory res = null;
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                res = WorkObligationHistoryMap.Select(id);
            }
            return res;
        }

        /// <summary>
        /// The user's rows, oldest startDay first.
        /// </summary>
        static public List<WorkObligationHistory> GetWoHistoryForUser(int userId)
        {
            List<WorkObligationHistory> res = new List<WorkObligationHistory>();
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                string query = @"WHERE UserId = " + userId + " ORDER BY startDay ASC";
                res = WorkObligationHistoryMap.SelectAllWhere(query);
            }
            return res;
        }

        /// <summary>Vraca prvi WOHistori zapis za datum prije i (negdje u) datumu ciji WO je u types kolekciji</summary>
        static public WorkObligationHistory GetFirstForUserOnDate(int userId, DateTime date, WOHistoryType[] types = null)
        {
            WorkObligationHistory res = null;
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                // A null types argument means A, D and K.
                if (types == null) { types = new WOHistoryType[] { WOHistoryType.A, WOHistoryType.D, WOHistoryType.K }; }

                // Ordering by startDay and then Id descending makes the first row the latest one
                // before the bound, with the higher Id winning when two rows share a startDay.
                string query = @"WHERE UserId = " + userId + "\n" +
                    "AND startDay < " + DBManager.DbParamChar + "date" + "\n" +
                    "AND Type IN (" + string.Join(", ", types.Select(t => (int)t)) + ")" + "\n" +
                    "ORDER BY startDay DESC, Id DESC";

                List<DbMapParameter> parameters = new List<DbMapParameter>()
                {
                    new DbMapParameter {
                        // The bound is midnight after the given day, so any start on that day
                        // qualifies: for a date at 14:30 on day N, the bound is 00:00 on day N+1,
                        // a row starting at 09:00 on day N matches, and one starting on day N+1
                        // does not.
                        Name = "date",
                        ParamType = DBManager.DbDateType,
                        Value = date.Date.AddDays(1)
                    }
                };
                // SelectOneWhere takes the first row of the ordered result.
                res = WorkObligationHistoryMap.SelectOneWhere(query, parameters);
            }
            return res;
        }

        static public Nullable<int> GetGroupIdForUserOnDate(int userId, DateTime date)
        {
            Nullable<int> res = null;
            // Only A and K rows are queried, so a newer D row cannot hide the latest A row.
            WorkObligationHistory woh = GetFirstForUserOnDate(userId, date, new WOHistoryType[] { WOHistoryType.A, WOHistoryType.K });
            if (woh != null)
            {
                // An A row yields its WOId and a K row yields 0. For example, if the latest A row
                // has WOId 7, the result is 7, and if a K row follows it, the result is 0. Null
                // means no such row was found or there is no license.
                switch (woh.Type)
                {
                    case WOHistoryType.A:
                        res = woh.WOId;
                        break;
                    case WOHistoryType.K:
                        res = 0;
                        break;
                }
            }
            return res;
        }

        static public Nullable<int> GetCalendarIdForUserOnDate(int userId, DateTime date)
        {
            Nullable<int> res = null;
            // All three types are queried, so when the newest row is an A row no case matches and
            // the result is null. D yields its WOId and K yields 0.
            WorkObligationHistory woh = GetFirstForUserOnDate(userId, date, new WOHistoryType[] { WOHistoryType.A, WOHistoryType.D, WOHistoryType.K });
            if (woh != null)
            {
                switch (woh.Type)
                {
                    case WOHistoryType.D:
                        res = woh.WOId;
                        break;
                    case WOHistoryType.K:
                        res = 0;
                        break;
                }
            }
            return res;
        }

        static public WorkObligationHistory[] GetForUserOnDate(int userId, DateTime date, WOHistoryType[] types = null)
        {
            // Stays empty when unlicensed.
            WorkObligationHistory[] result = new WorkObligationHistory[0];

            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                // The two parameters form the range from the day's midnight up to, but not
                // including, the next midnight.
                List<string> strings = new List<string>() {
                    "WHERE UserId = " + userId,
                    "AND startDay >= " + DBManager.DbParamChar + "startDate",
                    "AND startDay < " + DBManager.DbParamChar + "endDate",
                };
                List<DbMapParameter> @params = new List<DbMapParameter>() {
                    new DbMapParameter() {
                        Name = "startDate",
                        ParamType = DBManager.DbDateType,
                        Value = date.Date,
                    },
                    new DbMapParameter() {
                        Name = "endDate",
                        ParamType = DBManager.DbDateType,
                        Value = date.Date.AddDays(1),
                    },
                };
                // A null types argument adds no Type filter here, unlike GetFirstForUserOnDate,
                // which defaults to three types.
                if (types != null)
                {
                    strings.Add("AND Type IN (" + string.Join(", ", types.Select(t => (int)t)) + ")");
                }
                string query = string.Join("\n", strings);
                result = WorkObligationHistoryMap.SelectAllWhere(query, @params).ToArray();
            }

            return result;
        }

        static public int UpdateTimeAttendanceStart(int userId, DateTime date, DateTime value)
        {
            int count = 0;

            // When the target day differs from date, entries already on it are removed first, so
            // moving the rows for date onto value does not leave two sets on the same day.
            if (value.Date != date.Date)
                count -= DeleteForUserOnDate(userId, value);

            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                // No types are passed, so rows of every type starting on that day are moved.
                WorkObligationHistory[] rows = GetForUserOnDate(userId, date);
                foreach (WorkObligationHistory row in rows)
                {
                    // value.Date drops the time part, so moved rows start at midnight of the
                    // target day, and this also happens when value falls on the same day as date.
                    row.startDay = value.Date;
                    WorkObligationHistoryMap.Update(row);
                }
            }

            return count;
        }

        /// <summary>
        /// Collects the ids of the matching rows for the day and removes them with one
        /// DeleteAllWhere call using an IN list.
        /// </summary>
        static public int DeleteForUserOnDate(int userId, DateTime date, WOHistoryType[] types = null)
        {
            int result = 0;
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                IEnumerable<int> rows = GetForUserOnDate(userId, date, types).Select(h => h.Id);
                // Skipping the delete when no ids are found avoids sending an IN clause with an
                // empty list.
                if (rows.Any())
                    WorkObligationHistoryMap.DeleteAllWhere("WHERE Id IN (" + string.Join(", ", rows) + ")");
            }
            return result;
        }

        /// <summary>
        /// Removes only the K rows starting on the given day.
        /// </summary>
        static public int DeleteTimeAttendanceEnd(int userId, DateTime date)
        {
            return DeleteForUserOnDate(userId, date, new WOHistoryType[] { WOHistoryType.K });
        }

        /// <summary>
        /// The row is loaded first and Delete is called only when it exists.
        /// </summary>
        static public void DeleteWoHistoryById(int woHistoryId)
        {
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                WorkObligationHistory woh = WorkObligationHistoryMap.Select(woHistoryId);

                if (woh != null)
                {
                    WorkObligationHistoryMap.Delete(woh);
                }
            }
        }

        static public void DeleteWoHistoryForUser(int userId, List<int> ids = null)
        {
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                // A null list and an empty list are treated the same: both select every row for
                // the user, so passing an empty list deletes all of that user's history.
                if (ids == null || ids.Count == 0)
                {
                    ids = WorkObligationHistoryMap.SelectAllWhere("WHERE userId = " + userId).Select(h => h.Id).ToList();
                }
                // Re-checked because the user may have no rows.
                if (ids.Count > 0)
                    WorkObligationHistoryMap.DeleteAllWhere("WHERE Id IN (" + string.Join(", ", ids) + ")");
            }
        }

        /// <summary>
        /// Returns -1 without a license. If validation fails, Id is forced to 0, so the result is
        /// 0. Otherwise the result is the Id the object holds after Insert.
        /// </summary>
        static public int CreateWoHistory(WorkObligationHistory woHistory)
        {
            int result = -1;
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                if (isWorkObligationHistoryOK(woHistory))
                    WorkObligationHistoryMap.Insert(woHistory);
                else
                    woHistory.Id = 0;
                result = woHistory.Id;
            }
            return result;
        }

        static public List<WorkObligationHistory> UpdateWoHistory(List<WorkObligationHistory> woHistoryList)
        {
            if (Managers.CodeksConfigManager.haveLicense((int)CodeksLicensingIndex.TaWorkObligations))
            {
                WorkObligationHistory woh;

                List<WorkObligationHistory> resultList = new List<WorkObligationHistory>();
                int updateCount = 0;
                int woHistoryCount;

                // A null list yields an empty list rather than an exception.
                if (woHistoryList == null)
                    return resultList;

                woHistoryCount = woHistoryList.Count;
                if (woHistoryCount > 0)
                {
                    for (int i = 0; i < woHistoryCount; i++)
                    {
                        // Each entry is matched to its stored row by Id, and only UserId,
                        // startDay, Type and WOId are copied over. Other stored fields keep their
                        // database values.
                        woh = WorkObligationHistoryMap.Select(woHistoryList[i].Id);
                        if (woh != null)
                        {
                            woh.UserId = woHistoryList[i].UserId;
                            woh.startDay = woHistoryList[i].startDay;
                            woh.Type = woHistoryList[i].Type;
                            woh.WOId = woHistoryList[i].WOId;

                            // Entries whose Id is not found or whose copied values fail validation
                            // are skipped without error, so the returned list holds only the rows
                            // actually updated.
                            if (isWorkObligationHistoryOK(woh))
                            {
                                updateCount++;
                                WorkObligationHistoryMap.Update(woh);
                                resultList.Add(woh);
                            }
                        }
                    }
                }

                return resultList;
            }
            else
            {
                return new List<WorkObligationHistory>();
            }
        }

        // UTILS

        static private bool isWorkObligationHistoryOK(WorkObligationHistory woHistory)
        {
            bool result = false;
            AccessesCollection[] employeeGroups;

            // D requires a WorkObligationCalendar with Id equal to WOId. A requires a matching
            // AccessesCollection. K is always accepted. Any other Type value leaves the result
            // false.
            switch (woHistory.Type)
            {
                case WOHistoryType.D:
                    result = WorkObligationCalendarMap.Count("WHERE Id = " + woHistory.WOId) > 0;
                    break;

                case WOHistoryType.A:
                    employeeGroups = AccessesCollectionMap.SelectAllWhere("WHERE Id = " + woHistory.WOId).ToArray();
                    result = false;
                    // The loop sets true on the first element it sees, so the result is true
                    // exactly when the select returned at least one group.
                    foreach (AccessesCollection employeeGroup in employeeGroups)
                    {
                        result = true;
                        break;
                    }
                    break;

                case WOHistoryType.K:
                    result = true;
                    break;
            }

            return result;
        }
    }
}
