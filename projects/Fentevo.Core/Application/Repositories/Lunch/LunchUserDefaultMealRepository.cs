/*
 * Manages per-user default lunch meals and uses them to place lunch orders automatically. Reads
 * and writes go through LunchUserDefaultMealMap with WHERE clauses whose placeholders are built
 * from DBManager.DbParamChar and bound by name from a DbMapParameter list.
 * UpdateLunchUserDefaultMeals syncs a submitted list with the stored rows, and AddDefaultMenuEntry
 * skips rows that repeat an existing user, interval and place. ExecuteAutomaticLunchOrdering walks
 * each day of a configurable window for users flagged for automatic ordering. For each default
 * that matches that day's menu and has no selection yet, it saves an ORDERED selection.
 */
using Fentevo.Domain.Lunch;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories.Lunch
{
    public class LunchUserDefaultMealRepository
    {
        public static List<LunchUserDefaultMeal> GetDefaultMealsForUser(int userId)
        {
            // The placeholder name after DbParamChar must equal the DbMapParameter Name, here
            // "userId", or the value is not bound to it.
            string whereClause = "WHERE UserId = " + DBManager.DbParamChar + "userId";
            List<DbMapParameter> argList = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "userId", ParamType = DbType.Int32, Value = userId }
            };

            List<LunchUserDefaultMeal> resultList = LunchUserDefaultMealMap.SelectAllWhere(whereClause, argList);

            return resultList;
        }

        /// <summary>
        /// Only user, interval and place are compared, so a second default for the same slot with a
        /// different MenuSequenceNumber or ScheduleId still counts as a duplicate.
        /// </summary>
        public static bool IsDuplicateDefaultMenuEntry(LunchUserDefaultMeal meal)
        {
            List<string> command = new List<string>
            {
                "WHERE UserId = " + DBManager.DbParamChar + "userId",
                "AND IntervalId = " + DBManager.DbParamChar + "intervalId",
                "AND PlaceId = " + DBManager.DbParamChar + "placeId"
            };
            // Joining with newlines turns the three conditions into a single WHERE clause.
            string whereClause = string.Join("\n", command);
            List<DbMapParameter> argList = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "userId", ParamType = DbType.Int32, Value = meal.UserId },
                new DbMapParameter() { Name = "intervalId", ParamType = DbType.Int32, Value = meal.IntervalId },
                new DbMapParameter() { Name = "placeId", ParamType = DbType.Int32, Value = meal.PlaceId }
            };

            List<LunchUserDefaultMeal> exitingEntries = LunchUserDefaultMealMap.SelectAllWhere(whereClause, argList);
            if(exitingEntries != null && exitingEntries.Count > 0)
                return true;

            return false;
        }

        public static int AddDefaultMenuEntry(LunchUserDefaultMeal meal)
        {
            // A duplicate returns 0 without inserting; otherwise the result of Insert is returned.
            if (IsDuplicateDefaultMenuEntry(meal))
                return 0;

            return LunchUserDefaultMealMap.Insert(meal);
        }

        public static void RemoveDefaultEntry(LunchUserDefaultMeal meal)
        {
            LunchUserDefaultMealMap.Delete(meal);
        }

        /// <summary>
        /// Stored entries whose Id is missing from meals are deleted, and entries with Id 0 are
        /// inserted. Entries with a non-zero Id that appear in both lists are left as stored, so
        /// changes to their fields are not saved. Deletion runs before insertion so that a new
        /// entry for a freed slot is not rejected as a duplicate of the row being removed.
        /// </summary>
        public static void UpdateLunchUserDefaultMeals(int UserId, List<LunchUserDefaultMeal> meals)
        {
            List<LunchUserDefaultMeal> currentDefaultMeals = GetDefaultMealsForUser(UserId);
            List<int> currmealsIdList = currentDefaultMeals.Select(cm => cm.Id).ToList();
            List<int> newMealsIdList = meals.Select(m => m.Id).ToList();

            foreach (LunchUserDefaultMeal meal in currentDefaultMeals)
            {
                if(!newMealsIdList.Contains(meal.Id))
                {
                    RemoveDefaultEntry(meal);
                }
            }

            foreach(LunchUserDefaultMeal meal in meals.Where(m => m.Id == 0))
            {
                AddDefaultMenuEntry(meal);
            }

        }

        public static void ExecuteAutomaticLunchOrdering()
        {
            DateTime sd = DateTime.Today;
            int automaticLunchOrderPeriod;
            // If the value does not parse, TryParse leaves 0 and only today is processed. A value
            // of 14 gives ed = today + 14, and the inclusive loop covers 15 days.
            int.TryParse(SettingsRepository.GetSetting("automaticLunchOrderPeriod", "14").Value, out automaticLunchOrderPeriod);

            DateTime ed = sd.AddDays(automaticLunchOrderPeriod);

            List<User> autoOrderUsers = UsersRepository.GetAllUsers().Where(u => u.AutomaticLunchOrdering).ToList();
            List<int> userIdList = autoOrderUsers.Select(alu => alu.Id).ToList();

            // Menus and selections for the whole window are loaded once and then filtered in
            // memory per user and per day.
            List<LunchMenu> lunchMenus = LunchMenuRepository.GetLunchMenus(0, 0, sd, ed, false);
            List<LunchUserSelectedMeal> allUserSelectedMeals = LunchUserSelectedMealsRepository.GetUserSelectedMenusForPeriod(userIdList, sd, ed, null, null);

            foreach (int UserId in userIdList)
            {
                List<LunchUserDefaultMeal> defMeals = GetDefaultMealsForUser(UserId);
                if (defMeals == null || defMeals.Count == 0)
                    continue;
                List<LunchUserSelectedMeal> userSelMeals = allUserSelectedMeals.Where(m => m.UserId == UserId).ToList();

//For all of the upcoming dats
                for (DateTime d = sd.Date; d<= ed; d= d.AddDays(1))
                {
                    // Dates are matched by exact DateTime equality against d, which is always at
                    // midnight.
                    List<LunchUserSelectedMeal> dayUserSelMeals = userSelMeals.Where(um => um.Date == d).ToList();
                    List<LunchMenu> dayLunchMenus = lunchMenus.Where(mfp => mfp.Date == d).ToList();
                    if (dayLunchMenus == null || dayLunchMenus.Count == 0)
                        continue;
                    foreach (LunchUserDefaultMeal ludm in defMeals)
                    {
                        // A slot that already has any selection for this place and interval is
                        // skipped, whichever menu that selection uses.
                        if(dayUserSelMeals.Where(dm => dm.PlaceId == ludm.PlaceId && dm.IntervalId == ludm.IntervalId).ToList().Count > 0)
                            continue;

                        // The menu must also match the default's MenuSequenceNumber; if none
                        // matches, nothing is ordered for that slot on that day.
                        LunchMenu matchingLunchMenus = dayLunchMenus.FirstOrDefault(mfp => mfp.PlaceId == ludm.PlaceId && mfp.IntervalId == ludm.IntervalId && mfp.MenuSequenceNumber == ludm.MenuSequenceNumber);
                        if (matchingLunchMenus != null)
                        {
                            LunchUserSelectedMeal defMeal = new LunchUserSelectedMeal()
                            {
                                Deleted = false,
                                Date = d,
                                UserId = UserId,
                                IntervalId = ludm.IntervalId,
                                PlaceId = ludm.PlaceId,
                                ScheduleId = ludm.ScheduleId,
                                OrderedMenuId = matchingLunchMenus.Id,
                                ActualMenuId = 0,
                                VisitorId = 0,
                                Status = LunchUserSelectedMeal.LunchStatus.ORDERED,
                                UserType = LunchUserSelectedMeal.LunchUserType.EMPLOYEE,
                                ChangeType = LunchUserSelectedMeal.LunchUserChangeType.ORDER
                            };
                            LunchUserSelectedMealsRepository.Save(defMeal);
                            // Adding the new order to the day's list stops a later default for the
                            // same place and interval from ordering a second time that day.
                            dayUserSelMeals.Add(defMeal);
                        }
                    }

                }

            }
            // One trace entry is written after all users are processed, with both dates formatted
            // as dd.MM.yyyy.
            SystemTraceRepository.SaveTraceMessage(SystemTraceAction.AUTOMATIC_LUNCH_ORDERING, "Automatic Lunch ordering for period from " + sd.ToString("dd.MM.yyyy") + " to " + ed.ToString("dd.MM.yyyy"));
        }
    }
}
