/*
 * Reads and writes lunch menus through LunchMenuMap, building WHERE clauses in which a zero id,
 * DateTime.MinValue or an empty string switches that filter off. GetLunchMenus is the shared
 * query. The sequence helpers call it for one supplier, place and date, then narrow the result in
 * memory by interval, place and menu group. ShownLunchDates and ShowLunchDay decide which days a
 * location offers lunch, using the location's intervals and the holiday calendar. Every write goes
 * straight to the map with no checks, so callers run IsDuplicateMenuEntry or
 * CheckIfMenuSequenceInUse themselves before inserting or updating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.DAL;
using System.Data;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories.Lunch
{
    public class LunchMenuRepository
    {
        /// <summary>
        /// Shared logger; in this class only ShownLunchDates writes to it.
        /// </summary>
        static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(LunchMenuRepository));

        /// <summary>
        /// Passes place 0 and MinValue dates, so only the supplier rule in the full overload
        /// narrows the result.
        /// </summary>
        public static List<LunchMenu> GetLunchMenus(int suplierId)
        {
            return GetLunchMenus(suplierId, 0, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// The supplier id is looked up as an Administrator. With no match in an admin session the
        /// result is empty. The SupplierId filter is added only for a found, non-SuperHero admin
        /// with a positive id, so a SuperHero, or an unmatched id outside an admin session, gets
        /// every supplier's menus. Example: id 5 for an ordinary admin and place 3 gives "WHERE
        /// Deleted = 0 AND SupplierId = 5 AND PlaceId = 3".
        /// </summary>
        public static List<LunchMenu> GetLunchMenus(int suplierId, int placeId, DateTime dateFrom,
                                                    DateTime dateTo, bool isAdminSession = false)
        {
            List<LunchMenu> menus = new List<LunchMenu>();
            Administrator admin = FentevoObjectCollection<Administrator>.Get(suplierId);
            if (admin == null && isAdminSession)
                return menus;

            string whereClause = "WHERE Deleted = 0";
            if (admin != null && !admin.SuperHero)
            {
                if (suplierId > 0)
                    whereClause += " AND SupplierId = " + suplierId;
            }

            if (placeId > 0)
                whereClause += " AND PlaceId = " + placeId;

            List<DbMapParameter> parameters = new List<DbMapParameter>();
            // Both dates set gives BETWEEN, which includes both ends. Passing the same date twice,
            // as the sequence helpers do, selects that single day. A dateTo on its own is ignored.
            if (dateFrom != DateTime.MinValue && dateTo != DateTime.MinValue)
            {
                whereClause += " AND " + DBManager.IQC + "Date" + DBManager.IQC + " BETWEEN " + DBManager.DbParamChar + "dateFrom AND " + DBManager.DbParamChar + "dateTo";
                parameters.Add(new DbMapParameter
                {
                    Name = "dateFrom",
                    ParamType = DBManager.DbDateType,
                    Value = dateFrom
                });

                parameters.Add(new DbMapParameter
                {
                    Name = "dateTo",
                    ParamType = DBManager.DbDateType,
                    Value = dateTo
                });
            }
            else if (dateFrom != DateTime.MinValue)
            {
                // With only dateFrom set, the range is open-ended upward.
                whereClause += " AND " + DBManager.IQC + "Date" + DBManager.IQC + " >=" + DBManager.DbParamChar + "dateFrom";
                parameters.Add(new DbMapParameter
                {
                    Name = "dateFrom",
                    ParamType = DBManager.DbDateType,
                    Value = dateFrom
                });
            }

            menus = LunchMenuMap.SelectAllWhere(whereClause, parameters);
            // Sorting happens in memory by Date, then Title, whatever order the map returns.
            menus = menus.OrderBy(r => r.Date)
                         .ThenBy(r => r.Title)
                         .ToList<LunchMenu>();

            return menus;
        }

        /// <summary>
        /// Null or empty input returns a new empty list without querying. This query has no Deleted
        /// filter, so soft-deleted menus are returned as well.
        /// </summary>
        public static List<LunchMenu> GetMenusByIds(List<int> lunchMenuIds)
        {
            if (lunchMenuIds == null || lunchMenuIds.Count == 0)
                return new List<LunchMenu>();

            string whereClause = String.Empty;
            List<DbMapParameter> parameters = new List<DbMapParameter>();
            // One id is bound as a parameter. Several are joined into the text, so [3, 7] gives
            // "Where Id IN (3, 7)" with an empty parameter list.
            if (lunchMenuIds.Count == 1)
            {
                whereClause = "Where Id = " + DBManager.DbParamChar + "lunchMenuId";
                parameters.Add(new DbMapParameter
                {
                    Name = "lunchMenuId",
                    ParamType = DbType.Int32,
                    Value = lunchMenuIds[0]
                });
            }
            else
                whereClause = "Where Id IN (" + String.Join(", ", lunchMenuIds) + ")";
            List<LunchMenu> menus = LunchMenuMap.SelectAllWhere(whereClause, parameters);
            return menus;
        }

        public static LunchMenu GetLunchMenu(int id)
        {
            LunchMenu menu = LunchMenuMap.Select(id);
            return menu;
        }

        public static void AddLunchMenu(LunchMenu menu)
        {
            LunchMenuMap.Insert(menu);
        }

        public static void RemoveMenu(LunchMenu menu)
        {
            LunchMenuMap.Delete(menu);
        }

        public static void UpdateMenu(LunchMenu edited)
        {
            LunchMenuMap.Update(edited);
        }

        //Dohvaca skup datuma za prikaz u step 2.
        //Generira skup od 7 datuma pocevsi od startDate.
        public static List<DateTime> ShownLunchDates(DateTime startDate, int placeId)
        {
            // With placeId 0 this gives seven consecutive days from startDate. Otherwise it keeps
            // the first seven days that ShowLunchDay accepts, so the span can exceed a week. The
            // loop ends only after seven days are accepted; if the location's intervals enable no
            // weekday, the result is empty.
            log.LogMessage(Message.IN, "IN startDate = " + startDate.ToString("s"));
            List<DateTime> result = new List<DateTime>();
            DateTime tempDate = startDate;
            if (placeId == 0)
            {
                for (int i = 0; i < 7; i++)
                {
                    result.Add(tempDate);
                    tempDate = tempDate.AddDays(1);
                }

                return result;
            }


            List<Interval> intervals = LunchLocationRepository.GetIntervalsForLocation(placeId);
            if (!intervals.Any(iv => iv.Monday || iv.Tuesday || iv.Wednesday || iv.Thursday || iv.Friday || iv.Saturday || iv.Sunday))
                return result;
            int i2 = 0;
            while (i2 < 7)
            {
                if (ShowLunchDay(tempDate, intervals))
                {
                    i2++;
                    result.Add(tempDate);

                }

                // Logged for every date examined, including ones ShowLunchDay rejects.
                log.LogMessage(Message.IN, "Showing date = " + tempDate.ToString("s"));
                tempDate = tempDate.AddDays(1);
            }

            return result;
        }

        /// <summary>
        /// Walks the intervals in order and returns true at the first one that enables the date's
        /// weekday and passes the holiday rule. An empty list returns false.
        /// </summary>
        public static bool ShowLunchDay(DateTime date, List<Interval> intervals)
        {
            foreach (Interval i in intervals)
            {
                switch (date.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        if (i.Monday && isHolidayAndAllowed(i, date))
                            return true;
                        break;
                    case DayOfWeek.Tuesday:
                        if (i.Tuesday && isHolidayAndAllowed(i, date))
                            return true;
                        break;
                    case DayOfWeek.Wednesday:
                        if (i.Wednesday && isHolidayAndAllowed(i, date))
                            return true;
                        break;
                    case DayOfWeek.Thursday:
                        if (i.Thursday && isHolidayAndAllowed(i, date))
                            return true;
                        break;
                    case DayOfWeek.Friday:
                        if (i.Friday && isHolidayAndAllowed(i, date))
                            return true;
                        break;
                    case DayOfWeek.Saturday:
                        if (i.Saturday && isHolidayAndAllowed(i, date))
                            return true;
                        break;
                    case DayOfWeek.Sunday:
                        if (i.Sunday && isHolidayAndAllowed(i, date))
                            return true;
                        break;
                    default:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Despite the name, every non-holiday date passes. The only false case is a date that
        /// HolidayRepository reports as a holiday (queried with 0) when the interval's Holiday flag
        /// is off. Example: a holiday Monday fails for an interval with Monday=true and
        /// Holiday=false, but ShowLunchDay can still accept it through another interval that has
        /// Holiday=true.
        /// </summary>
        public static bool isHolidayAndAllowed(Interval i, DateTime d)
        {
            if (HolidayRepository.IsHoliday(d, 0) && !i.Holiday)
                return false;
            return true;
        }

        //-----
        // check functions
        //-----

        public static LunchMenu GetLunchMenuByData(int PlaceId, int IntervalId, DateTime date, int DistributorId,
            string menuTitle, string menuDescription)
        {
            // Every value is bound as a parameter, and each zero, MinValue, null or empty argument
            // drops its condition. DistributorId is compared with the SupplierId column, and the
            // date must match exactly. Example: place 4, title "Soup" and everything else empty
            // gives Deleted, PlaceId and Title conditions only.
            List<DbMapParameter> parameters = new List<DbMapParameter>();
            string whereClause = "WHERE Deleted = " + DBManager.DbParamChar + "deleted";
            parameters.Add(new DbMapParameter
            {
                Name = "deleted",
                ParamType = DbType.Boolean,
                Value = false
            });

            if (PlaceId > 0)
            {
                whereClause = whereClause + " AND PlaceId = " + DBManager.DbParamChar + "placeId";
                parameters.Add(new DbMapParameter
                {
                    Name = "placeId",
                    ParamType = DbType.Int32,
                    Value = PlaceId
                });
            }
            if (IntervalId > 0)
            {
                whereClause = whereClause + " AND IntervalId = " + DBManager.DbParamChar + "intervalId";
                parameters.Add(new DbMapParameter
                {
                    Name = "intervalId",
                    ParamType = DbType.Int32,
                    Value = IntervalId
                });
            }
            if (date != DateTime.MinValue)
            {
                whereClause = whereClause + " AND " + DBManager.IQC + "Date" + DBManager.IQC + " = " + DBManager.DbParamChar + "fordate";
                parameters.Add(new DbMapParameter
                {
                    Name = "fordate",
                    ParamType = DBManager.DbDateType,
                    Value = date
                });
            }
            if (DistributorId > 0)
            {
                whereClause = whereClause + " AND SupplierId = " + DBManager.DbParamChar + "distributorId";
                parameters.Add(new DbMapParameter
                {
                    Name = "distributorId",
                    ParamType = DbType.Int32,
                    Value = DistributorId
                });
            }
            if (!String.IsNullOrEmpty(menuTitle))
            {
                whereClause = whereClause + " AND Title = " + DBManager.DbParamChar + "menuTitle";
                parameters.Add(new DbMapParameter
                {
                    Name = "menuTitle",
                    ParamType = DbType.String,
                    Value = menuTitle
                });
            }
            if (!String.IsNullOrEmpty(menuDescription))
            {
                whereClause = whereClause + " AND LunchDesc = " + DBManager.DbParamChar + "menuDescription";
                parameters.Add(new DbMapParameter
                {
                    Name = "menuDescription",
                    ParamType = DbType.String,
                    Value = menuDescription
                });
            }
            List<LunchMenu> meals = LunchMenuMap.SelectAllWhere(whereClause, parameters);
            // Returns the first row in the map's order, since nothing is sorted here, or null when
            // there is no match.
            if (meals != null && meals.Count > 0)
                return meals.First();
            return null;
        }

        /// <summary>
        /// Matches on all six fields through GetLunchMenuByData, so an empty title or description,
        /// or a zero id, widens the match. No Id is excluded, so a stored menu checked unchanged
        /// finds itself.
        /// </summary>
        public static bool IsDuplicateMenuEntry(LunchMenu meal)
        {
            LunchMenu mealfound = GetLunchMenuByData(meal.PlaceId, meal.IntervalId, meal.Date, meal.SupplierId, meal.Title, meal.LunchDesc);
            if (mealfound != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads menus for the meal's supplier, place and date, then keeps those in the same
        /// interval, place and menu group that carry the same sequence number. A meal with Id 0 or
        /// less (insert) conflicts with any match. A meal with a positive Id and exactly one match
        /// conflicts only when that match is a different menu. Example: Id 12 with sequence 3,
        /// where the only match is Id 12, gives false; where it is Id 9, gives true.
        /// </summary>
        public static bool CheckIfMenuSequenceInUse(LunchMenu meal)
        {
            List<LunchMenu> menus = GetLunchMenus(meal.SupplierId, meal.PlaceId, meal.Date, meal.Date, false);
            if (menus.Count > 0)
            {
                List<LunchMenu> intervalMenus = menus.Where(m => m.IntervalId == meal.IntervalId && m.PlaceId == meal.PlaceId && m.MenuGroupId == meal.MenuGroupId).ToList();
                if (intervalMenus != null && intervalMenus.Where(dm => dm.MenuSequenceNumber == meal.MenuSequenceNumber).ToList().Count > 0)
                {
                    //Postoji barem jedan obrok sa traženim brojem, provjeriti da li je on iste vrste
                    intervalMenus = intervalMenus.Where(dm => dm.MenuSequenceNumber == meal.MenuSequenceNumber).ToList();
                    // For a positive Id with two or more matches, the else branch also returns
                    // true.
                    if (intervalMenus.Count > 0)
                    {
                        //ok znaci postoji barem jedan, sa istim brojem

                        if (meal.Id > 0 && intervalMenus.Count == 1)
                        {
                            //znaci da je u update modu, provjera da se ne trefimo sam u sebe
                            if (intervalMenus[0].Id != meal.Id)
                            {
                                //nije prebacio preko sebe da se i dalje pojavljuje
                                return true;
                            }
                        }
                        else
                        {
                            //znaci da je u insert modu, imamo onda slucaj da pokusava'nesta' '' ubaciti
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Renumbers the other menus in the same interval, place and group whose sequence is at or
        /// above the meal's, in ascending order starting at meal sequence + 1, and saves each one
        /// with UpdateMenu. Example: meal at 2 with others at 2, 3, 7 gives 3, 4, 5, so gaps above
        /// the meal close up.
        /// </summary>
        public static void AdjustMealSequenceForMeals(LunchMenu meal)
        {
            List<LunchMenu> menus = GetLunchMenus(meal.SupplierId, meal.PlaceId, meal.Date, meal.Date, false);
            List<LunchMenu> intervalMenus = menus.Where(m => m.IntervalId == meal.IntervalId && m.PlaceId == meal.PlaceId && m.MenuSequenceNumber >= meal.MenuSequenceNumber && m.MenuGroupId == meal.MenuGroupId && m.Id != meal.Id).ToList();
            if (intervalMenus.Count > 0)
            {
                int newmealsequence = meal.MenuSequenceNumber + 1;
                foreach (LunchMenu dm in intervalMenus.OrderBy(dm => dm.MenuSequenceNumber))
                {
                    dm.MenuSequenceNumber = newmealsequence++;
                    UpdateMenu(dm);
                }
            }
        }

        /// <summary>
        /// Takes the highest sequence at or above the meal's own within its interval, place and
        /// group, and adds 1. The meal itself is not excluded. It returns 1 when nothing sits at or
        /// above that number, even if lower numbers are taken. Example: others at 1, 2, 4 give 5
        /// for meal sequence 2 but 1 for meal sequence 5.
        /// </summary>
        public static int GetNextFreeMealSequence(LunchMenu meal)
        {
            List<LunchMenu> menus = GetLunchMenus(meal.SupplierId, meal.PlaceId, meal.Date, meal.Date, false);
            List<LunchMenu> intervalMenus = menus.Where(m => m.IntervalId == meal.IntervalId && m.PlaceId == meal.PlaceId && m.MenuSequenceNumber >= meal.MenuSequenceNumber && m.MenuGroupId == meal.MenuGroupId).ToList();
            if (intervalMenus.Count > 0)
            {
                int newmealsequence = intervalMenus.Max(dm => dm.MenuSequenceNumber);
                return newmealsequence + 1;
            }
            return 1;
        }
    }
}
