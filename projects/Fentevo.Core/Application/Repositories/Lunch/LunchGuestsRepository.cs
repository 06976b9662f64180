/*
 * Reads and writes lunch-guest data: meal selections marked as guest type, and visitor rows
 * flagged as lunch guests. Each query is a WHERE string built here and passed to the select
 * methods of LunchUserSelectedMealMap or VisitorMap, with dates bound as named parameters. Every
 * reader excludes rows whose Deleted flag is set. OrderLunchesForGuests ties these together. It
 * loads a visitor's confirmed guest meals and checks every requested meal against its location's
 * ordering limit. Only when all of them pass does it create the visitor if needed and then insert
 * or update one meal row per day.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories.Lunch
{
    public class LunchGuestsRepository
    {
        public static List<LunchUserSelectedMeal> GetGuestMeals(int UserId, DateTime visitDate) 
        {
            List<LunchUserSelectedMeal> res = new List<LunchUserSelectedMeal>();

            string sWhere = "WHERE Deleted = 0";
            // A UserId of zero or less drops the user filter, so guest meals of every user for
            // that date are returned.
            if (UserId > 0)
            {
                sWhere += " AND UserId = "+UserId;
            }
            // IQC quotes the Date column name. The placeholder is written with a literal colon and
            // is bound by name to the visitDate parameter below.
            sWhere += " AND " + DBManager.IQC + "Date" + DBManager.IQC + " =:visitDate";
            sWhere += " AND UserType = "+(int)LunchUserSelectedMeal.LunchUserType.Guest;

            List<DbMapParameter> sPrms = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "visitDate", ParamType = DBManager.DbDateType, Value = visitDate }
            };

            res = LunchUserSelectedMealMap.SelectAllWhere(sWhere, sPrms);

            return res;
        }

        public static List<LunchUserSelectedMeal> GetGuestOrderedMenues(int VisitorId, DateTime dateFrom, DateTime dateTo) 
        {
            // The lines are joined with newlines into one clause. BETWEEN includes both ends, so a
            // Monday-to-Friday range returns meals on Monday and on Friday as well.
            string sWhere = string.Join("\n", new string[] { 
                "WHERE Deleted = 0",
                "AND VisitorId = "+VisitorId,
                "AND " + DBManager.IQC + "Date" + DBManager.IQC + " BETWEEN " + DBManager.DbParamChar + "dateFrom AND " + DBManager.DbParamChar + "dateTo",
                "AND UserType = "+(int)LunchUserSelectedMeal.LunchUserType.Guest,
            });

            List<DbMapParameter> sPrms = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom },
                new DbMapParameter() { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo }
            };

            var res = LunchUserSelectedMealMap.SelectAllWhere(sWhere, sPrms);
            return res;
        }

        public static List<LunchUserSelectedMeal> GetGuestMealsForLocation(DateTime visitDate, int PlaceId) 
        {
            List<LunchUserSelectedMeal> res = new List<LunchUserSelectedMeal>();
            // Only confirmed guest meals at one place for one date are returned; no user or
            // visitor filter applies.
            string whereString = string.Join("\n", new string[] {
                "WHERE Deleted = 0",
                "AND PlaceId = "+PlaceId,
                "AND " + DBManager.IQC + "Date" + DBManager.IQC + " =:visitDate",
                "AND UserType = "+(int)LunchUserSelectedMeal.LunchUserType.Guest,
                "AND Status = "+(int)LunchUserSelectedMeal.LunchStatus.Confirmed
            });

            List<DbMapParameter> prms = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "visitDate", ParamType = DBManager.DbDateType, Value = visitDate }
            };

            res = LunchUserSelectedMealMap.SelectAllWhere(whereString, prms);

            return res;
        }

        public static List<LunchUserSelectedMeal> GeGuestMealsByVisitorId(int VisitorId)
        {
            List<LunchUserSelectedMeal> res = new List<LunchUserSelectedMeal>();
            // There is no date filter, so every confirmed guest meal of the visitor across all
            // days is returned. OrderLunchesForGuests uses this as its set of existing lunches.
            // The parameter list is null because the clause has no placeholders.
            string whereString = string.Join("\n", new string[] {
                "WHERE Deleted = 0",
                "AND VisitorId = "+VisitorId,
                "AND UserType = "+(int)LunchUserSelectedMeal.LunchUserType.Guest,
                "AND Status = "+(int)LunchUserSelectedMeal.LunchStatus.Confirmed
            });

            res = LunchUserSelectedMealMap.SelectAllWhere(whereString, null);
            return res;
        }

        public static List<Visitor> GetUserGuests(int UserId, DateTime visitDate) 
        {
            List<Visitor> res = new List<Visitor>();

            string sWhere = "WHERE Deleted = 0";
            if (UserId > 0)
            {
                // The value is matched against the visitoid column, which OrderLunchesForGuests
                // fills with the host user's id.
                sWhere += " AND visitoid = " + UserId;
            }
            sWhere += " AND IsLunchGuestVisitor = 1";
            res = VisitorMap.SelectAllWhere(sWhere, null);
            return res;
        }

        /// <summary>
        ///  по специфичному сценарию тип на посетителя IsLunchGuestVisitor е = 1 когато е гост и 0 когато е посетител от рецепцията
        ///  резервиращия си обяд е задължените е IsLunchGuestVisitor = 1 но може да има и такива посетители от рецепцията, които желаят да поръчват храна
        ///  в техен случай IsLunchGuestVisitor = 0
        /// </summary>
        public static List<Visitor> GetUserGuestsForLocation()
        {
            List<Visitor> res = new List<Visitor>();

            // Returns lunch-guest visitors of every host; only the deleted flag and the guest flag
            // filter the rows.
            string sWhere = "WHERE Deleted = 0 AND IsLunchGuestVisitor = 1";

            res = VisitorMap.SelectAllWhere(sWhere, null);
            return res;
        }

        public static List<LunchUserSelectedMeal> GetOrderedGuests(int userId, DateTime date) 
        {
            List<LunchUserSelectedMeal> res = new List<LunchUserSelectedMeal>();
            return res;
        }

        public static void AddLunchGuest(Visitor v) 
        {
            VisitorMap.Insert(v);
        }

        public static void AddLunchGuestMeals(LunchUserSelectedMeal meal) 
        {
            LunchUserSelectedMealMap.Insert(meal);
        }

        public static void UpdateLunchGuest(Visitor v) 
        {
            VisitorMap.Update(v);
        }

        public static void UpdateGuestMeal(LunchUserSelectedMeal m) 
        {
            LunchUserSelectedMealMap.Update(m);
        }

        public static void DeleteLunchGuest(Visitor v) 
        {
            // Removal goes through the generic FentevoObjectCollection rather than VisitorMap.
            FentevoObjectCollection<Visitor>.Delete(v);
        }

        public static void DeleteGuestMeal(LunchUserSelectedMeal m) 
        {
            FentevoObjectCollection<LunchUserSelectedMeal>.Delete(m);
        }

        public static Visitor GetVisitorById(int visitorId) 
        {
            Visitor res = VisitorMap.Select(visitorId);
            // A soft-deleted visitor is reported as null, the same as a missing one.
            if (res != null && res.Deleted)
                res = null;
            return res;
        }

        public static LunchUserSelectedMeal GetVisitorMealForDay(int visitorId, DateTime day) 
        {
            LunchUserSelectedMeal res = null;
            // This looks at any non-deleted meal of the visitor on that day, whatever its type or
            // status. The ordering puts the highest Id first for SelectOneWhere.
            var whereString = "WHERE Deleted = 0 AND VisitorId = " + visitorId + " AND " +
                DBManager.IQC + "Date" + DBManager.IQC + " =:day ORDER BY Id DESC";

            List<DbMapParameter> prms = new List<DbMapParameter>()
                    {
                        new DbMapParameter() { Name = "day", ParamType = DBManager.DbDateType, Value = day }
                    };

            res = LunchUserSelectedMealMap.SelectOneWhere(whereString, prms);
            return res;
        }

        /// <summary>
        /// Returns true without doing anything when hrg is null or has no selected meals. v is
        /// passed by ref so that a visitor created here is handed back to the caller.
        /// </summary>
        public static bool OrderLunchesForGuests(HotelReservationGuest hrg, int HostUserId,ref Visitor v)
        {
            if (hrg != null && hrg.SelectedMeals != null && hrg.SelectedMeals.Count > 0)
            {
                var existingLunches = new List<LunchUserSelectedMeal>();
                if (v != null)
                {
                    existingLunches = GeGuestMealsByVisitorId(v.Id);
                }

                foreach(var guestMeal in hrg.SelectedMeals)
                {
                    // Matching here needs the exact Date, place and interval. Skipping a meal only
                    // bypasses the limit check; the second loop still finds that day's row and
                    // writes the same values again.
                    var existingLunch = existingLunches.FirstOrDefault(gm => 
                        gm.Date == guestMeal.Date &&
                        gm.PlaceId == guestMeal.PlaceId &&
                        gm.IntervalId == guestMeal.IntervalId
                    );

                    if(existingLunch != null)
                    {
                        // Когато гостт е поръчал вече този елеменн, не трябва да се прави щретка към същия. Поръчка се пропуска.
                        if (existingLunch.OrderedMenuId == guestMeal.MealId)
                        {
                            continue;
                        }

                    }

                    // limit is the cutoff time for ordering at this place and interval.
                    var limit = LunchLocationRepository.GetLunchOrderingLimit(guestMeal.PlaceId, guestMeal.IntervalId);
                    DateTime today = DateTime.Today;
                    // Same-day case: the current clock time is added to the meal date and compared
                    // with the limit. For example, a meal today at 00:00 with the time now 11:30
                    // gives 11:30 today; with a limit of 10:00 today, the order is rejected. This
                    // branch is taken only when the meal date equals today exactly, with no time
                    // part.
                    if (limit.Date == today && today == guestMeal.Date)
                    {
                        DateTime visitDateAdd = guestMeal.Date;
                        DateTime visitDateWithTimeNow = visitDateAdd.AddMinutes(DateTime.Now.TimeOfDay.TotalMinutes);
                        if (visitDateWithTimeNow > limit)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Otherwise the meal date itself must not fall before the limit. With a
                        // limit of tomorrow 10:00, a meal dated tomorrow at 00:00 is rejected,
                        // while a meal dated the day after is accepted.
                        if (guestMeal.Date < limit)
                        {
                            return false;
                        }
                    }
                }

                // Writes start only after every requested meal has passed its limit check, so a
                // rejection leaves all rows unchanged.
                foreach(var guestMeal in hrg.SelectedMeals)
                {
                    // The visitor is created at most once, on the first iteration. It is made a
                    // front-desk lunch guest of the host, and after that v is non-null and reused.
                    if(v == null)
                    {
                         v = new Visitor();
                        v.Firstname = hrg.Firstname;
                        v.Lastname = hrg.Lastname;
                        v.Company = hrg.Company;
                        v.IsLunchGuestVisitor = true;
                        v.IsFrontDeskVisitor = true;
                        v.visitoid = HostUserId;
                        AddLunchGuest(v);
                    }


                    // Matching here uses only the calendar day. A request for a different place or
                    // interval on an already-ordered day therefore overwrites that day's row
                    // instead of adding a second one.
                    var guestLunch = existingLunches.FirstOrDefault(gm => gm.Date.Date == guestMeal.Date.Date);

                    if (guestLunch != null)
                    {
                        guestLunch.PlaceId = guestMeal.PlaceId;
                        guestLunch.IntervalId = guestMeal.IntervalId;
                        guestLunch.OrderedMenuId = guestMeal.MealId;
                        LunchUserSelectedMealMap.Update(guestLunch);
                    }
                    else
                    {
                        // New rows get ScheduleId 0, the host's id as UserId, and confirmed guest
                        // status. This lets GeGuestMealsByVisitorId and GetGuestMealsForLocation
                        // find them.
                        guestLunch = new LunchUserSelectedMeal();
                        guestLunch.Date = guestMeal.Date;
                        guestLunch.PlaceId = guestMeal.PlaceId;
                        guestLunch.IntervalId = guestMeal.IntervalId;
                        guestLunch.ScheduleId = 0;
                        guestLunch.OrderedMenuId = guestMeal.MealId;
                        guestLunch.UserId = v.visitoid;
                        guestLunch.VisitorId = v.Id;
                        guestLunch.UserType = LunchUserSelectedMeal.LunchUserType.Guest;
                        guestLunch.Status = LunchUserSelectedMeal.LunchStatus.Confirmed;
                        AddLunchGuestMeals(guestLunch);
                    }
                }                
            }

            return true;
        }
    }
}
