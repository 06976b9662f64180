/*
 * Reads and writes lunch meal-selection rows through LunchUserSelectedMealMap. Most queries join
 * newline-separated WHERE fragments that exclude rows with Deleted set, quote the Date column with
 * DBManager.IQC, and pass dates as DbMapParameter values. The two per-day count methods bypass the
 * map and run a grouped SQL query through a raw command and reader. GetLunchDataForUser combines a
 * user's rows with the period's menus into a LunchUserContainer of report entries and totals,
 * pricing each entry through GetLunchPrice with modes read from settings. The visitors region
 * lists, adds and deletes rows keyed by VisitorId instead of UserId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Managers;
using Fentevo.Application.Reports.Lunch;
using Fentevo.FentevoLib.Translations;
using static Fentevo.Application.Reports.ReportBase;

namespace Fentevo.Application.Repositories.Lunch
{
	public class LunchUserSelectedMealsRepository
	{
		/// <summary>
		/// Shared by all the static methods, but only GetLunchDataForUser writes to it, when an
		/// ORDERED row has no OrderedMenuId.
		/// </summary>
		private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(LunchUserSelectedMealsRepository), "");

		/// <summary>
		/// Returns every row that is not marked deleted, with no date, user or type filter and no
		/// parameters.
		/// </summary>
		public static List<LunchUserSelectedMeal> GetAll()
		{
			List<LunchUserSelectedMeal> Retval = new List<LunchUserSelectedMeal>();

			Retval = LunchUserSelectedMealMap.SelectAllWhere("WHERE Deleted = 0", null);

			return Retval;
        }

		/// <summary>
		/// BETWEEN includes both ends, so a row dated exactly toTime is returned. The license-gated
		/// GetLunchDataForUser overload calls this and then filters by user in memory.
		/// </summary>
		public static List<LunchUserSelectedMeal> GetAll(DateTime fromTime, DateTime toTime)
		{
            List<LunchUserSelectedMeal> Retval = new List<LunchUserSelectedMeal>();

            // Parameter names carry the DBManager.DbParamChar prefix in the SQL, while the Name
            // values below omit it; the two must match apart from that prefix.
            string whereClause = "WHERE Deleted = 0 AND " + DBManager.IQC + "Date" + DBManager.IQC + " BETWEEN " + DBManager.DbParamChar + "fromTime AND " + DBManager.DbParamChar + "toTime";

            List<DbMapParameter> parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "fromTime", ParamType = DBManager.DbDateType, Value = fromTime },
                new DbMapParameter { Name = "toTime", ParamType = DBManager.DbDateType, Value = toTime },
            };

            Retval = LunchUserSelectedMealMap.SelectAllWhere(whereClause, parameters);

            return Retval;
		}

		/// <summary>
		/// Finds one employee selection for a user, day, place and interval. The UserType filter
		/// keeps visitor rows at the same place and interval from matching. If duplicates exist,
		/// ORDER BY Id DESC puts the highest Id first.
		/// </summary>
		public static LunchUserSelectedMeal Get(int userId, DateTime forDay, int intervalId, int PlaceId)
		{
			List<string> whereBuilder = new List<string>()
			{
				"WHERE Deleted = 0",
                $"AND UserId = {userId}",
				$"AND {DBManager.IQC}Date{DBManager.IQC} =:forDay",
				$"AND PlaceId = {PlaceId}",
				$"AND IntervalId = {intervalId}",
				$"AND UserType = {(int)LunchUserSelectedMeal.LunchUserType.EMPLOYEE}",
				"ORDER BY Id DESC"
			};

			// Each fragment after the first begins with AND so the newline join forms one clause.
			// ORDER BY has to stay the last fragment.
			string whereClause = string.Join("\n", whereBuilder);

			var parameters = new List<DbMapParameter>
			{
				new DbMapParameter { Name = "forDay", ParamType = DBManager.DbDateType, Value = forDay},
			};

            LunchUserSelectedMeal Retval = LunchUserSelectedMealMap.SelectOneWhere(whereClause, parameters);

			return Retval;
        }

		/// <summary>
		/// Visitor counterpart of Get: it matches on VisitorId and has no UserType filter, so any
		/// row carrying that VisitorId qualifies.
		/// </summary>
		public static LunchUserSelectedMeal GetGuestLunch(int visitorId, DateTime forDay, int intervalId, int PlaceId)
		{
			List<string> whereBuilder = new List<string>()
			{
				"WHERE Deleted = 0",
                $"AND VisitorId = {visitorId}",
				$"AND {DBManager.IQC}Date{DBManager.IQC} =:forDay",
				$"AND PlaceId = {PlaceId}",
				$"AND IntervalId = {intervalId}",
				"ORDER BY Id DESC"
			};

			string whereClause = string.Join("\n", whereBuilder);

			var parameters = new List<DbMapParameter>
			{
				new DbMapParameter { Name = "forDay", ParamType = DBManager.DbDateType, Value = forDay},
			};

			LunchUserSelectedMeal Retval = LunchUserSelectedMealMap.SelectOneWhere(whereClause, parameters);

			return Retval;
		}

        /// <summary>
        /// An Id of 0 marks a row that has not been stored yet, so it is inserted. Any other Id
        /// goes to Update, even if no row with that Id exists.
        /// </summary>
        public static void Save(LunchUserSelectedMeal meal)
        {
			if (meal.Id == 0)
				LunchUserSelectedMealMap.Insert(meal);
			else
				LunchUserSelectedMealMap.Update(meal);
        }

		/// <summary>
		/// Returns the user's employee rows in the inclusive date range, including rows with no
		/// ordered menu. This differs from CountOrderedMenues, which requires OrderedMenuId &gt; 0.
		/// </summary>
		public static List<LunchUserSelectedMeal> GetOrderedMenues(int userId, DateTime dateFrom, DateTime dateTo)
		{
            List<string> whereBuilder = new List<string>()
            {
                "WHERE Deleted = 0",
                $"AND UserId = {userId}",
                $"AND {DBManager.IQC}Date{DBManager.IQC} BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo",
                $"AND UserType = {(int)LunchUserSelectedMeal.LunchUserType.EMPLOYEE}"
            };

            string whereClause = string.Join("\n", whereBuilder);

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom},
                new DbMapParameter { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo},
            };

            List<LunchUserSelectedMeal> Retval = LunchUserSelectedMealMap.SelectAllWhere(whereClause, parameters);

            return Retval;
        }

		/// <summary>
		/// Returns the highest-Id non-deleted row for the user, whatever its date, place or user
		/// type. Only userId is inlined, so no parameter list is passed.
		/// </summary>
		public static LunchUserSelectedMeal GetUserLastOrder(int userId)
		{
            List<string> whereBuilder = new List<string>()
            {
                "WHERE Deleted = 0",
                $"AND UserId = {userId}",
				"ORDER BY Id DESC"
            };

            string whereClause = string.Join("\n", whereBuilder);

			LunchUserSelectedMeal Retval = LunchUserSelectedMealMap.SelectOneWhere(whereClause, null);

            return Retval;
        }

		/// <summary>
		/// Returns the active orders of every user type for one place, interval and day. Rows with
		/// no ordered menu are dropped. Status &lt; CANCELED removes canceled rows and any status
		/// ranked above CANCELED. Sorting by OrderedMenuId groups rows for the same menu.
		/// </summary>
		public static List<LunchUserSelectedMeal> GetOrderedLunchesForPlace(int PlaceId, int IntervalId, DateTime date)
		{
            List<string> whereBuilder = new List<string>()
            {
                "WHERE Deleted = 0",
                $"AND {DBManager.IQC}Date{DBManager.IQC} =:fordate",
				$"AND PlaceId = {PlaceId}",
				$"AND IntervalId = {IntervalId}",
				$"AND OrderedMenuId > 0",
				$"AND Status < {(int)LunchUserSelectedMeal.LunchStatus.CANCELED}",
				"ORDER BY OrderedMenuId ASC"
            };

            string whereClause = string.Join("\n", whereBuilder);

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "fordate", ParamType = DBManager.DbDateType, Value = date},
            };

            List<LunchUserSelectedMeal> Retval = LunchUserSelectedMealMap.SelectAllWhere(whereClause, parameters);

            return Retval;
		}

        /// <summary>
        /// Returns employee rows with an ordered menu for one user, place and day. Status is not
        /// filtered, so canceled orders are included.
        /// </summary>
        public static List<LunchUserSelectedMeal> GetLunchesOnLocationForDay(int PlaceId, int UserId, DateTime date)
        {
            List<string> whereBuilder = new List<string>()
            {
                "WHERE Deleted = 0",
                $"AND {DBManager.IQC}Date{DBManager.IQC} =:fordate",
                $"AND PlaceId = {PlaceId}",
                $"AND UserId = {UserId}",
                $"AND UserType = {(int)LunchUserSelectedMeal.LunchUserType.EMPLOYEE}",
                $"AND OrderedMenuId > 0",
            };

            string whereClause = string.Join("\n", whereBuilder);

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "fordate", ParamType = DBManager.DbDateType, Value = date},
            };

            List<LunchUserSelectedMeal> Retval = LunchUserSelectedMealMap.SelectAllWhere(whereClause, parameters);

            return Retval;
        }

        /// <summary>
        /// Counts ordered rows (OrderedMenuId &gt; 0). CountServedMenues counts served rows
        /// instead, so a meal that was both ordered and served counts in both.
        /// </summary>
        public static int CountOrderedMenues(int userId, DateTime dateFrom, DateTime dateTo)
        {
            List<string> whereBuilder = new List<string>()
            {
                "WHERE Deleted = 0",
                $"AND UserId = {userId}",
                $"AND {DBManager.IQC}Date{DBManager.IQC} BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo",
                $"AND UserType = {(int)LunchUserSelectedMeal.LunchUserType.EMPLOYEE}",
                "AND OrderedMenuId > 0",
            };

            string whereClause = string.Join("\n", whereBuilder);

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom},
                new DbMapParameter { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo},
            };

            int Retval = LunchUserSelectedMealMap.Count(whereClause, parameters);

            return Retval;
        }

        /// <summary>
        /// Same filters as CountOrderedMenues, except that a row counts when an actual menu was
        /// recorded (ActualMenuId &gt; 0).
        /// </summary>
        public static int CountServedMenues(int userId, DateTime dateFrom, DateTime dateTo)
        {
            List<string> whereBuilder = new List<string>()
            {
                "WHERE Deleted = 0",
                $"AND UserId = {userId}",
                $"AND {DBManager.IQC}Date{DBManager.IQC} BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo",
                $"AND UserType = {(int)LunchUserSelectedMeal.LunchUserType.EMPLOYEE}",
                "AND ActualMenuId > 0",
            };

            string whereClause = string.Join("\n", whereBuilder);

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom},
                new DbMapParameter { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo},
            };

            int Retval = LunchUserSelectedMealMap.Count(whereClause, parameters);

            return Retval;
        }

        /// <summary>
        /// Returns one CountByDateResult per date that has at least one ordered row, in ascending
        /// date order. A day with no orders is missing from the list rather than listed with 0.
        /// Unlike CountOrderedMenues, this query has no UserType filter.
        /// </summary>
        public static List<CountByDateResult> CountOrderedMenusByDay(int userId, DateTime dateFrom, DateTime dateTo)
        {
            List<CountByDateResult> Retval = new List<CountByDateResult>();

            // The nested using blocks close the reader before the command is disposed.
            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                List<string> whereBuilder = new List<string>()
                {
                    "Select lsm." + DBManager.IQC + "Date" + DBManager.IQC + ", count(*) as Counter from lunchuserselectedmeals lsm",
                    $"where lsm.Deleted = 0 and lsm.UserId = {DBManager.DbParamChar}userId",
                    $"and lsm.{DBManager.IQC}Date{DBManager.IQC} between {DBManager.DbParamChar}dateFrom and {DBManager.DbParamChar}dateTo",
                    $"and lsm.OrderedMenuId > 0",
                    $"group by lsm.{DBManager.IQC}Date{DBManager.IQC}",
                    $"order by lsm.{DBManager.IQC}Date{DBManager.IQC}",
                };

                string sql = string.Join("\n", whereBuilder);

                dbCommand.CommandText = sql;

                dbCommand.AddParameter("userid", DbType.Int32, userId);
                dbCommand.AddParameter("dateFrom", DBManager.DbDateType, dateFrom);
                dbCommand.AddParameter("dateTo", DBManager.DbDateType, dateTo);

                using (var aReader = dbCommand.ExecuteReader())
                {
                    // If the result set is empty, HasRows is false and the loop ends at once. A
                    // NULL date becomes DateTime.MinValue and a NULL count becomes 0.
                    while (aReader.HasRows && aReader.Read())
                    {
                        CountByDateResult anEntry = new CountByDateResult
                        {
                            Date = aReader.IsDBNull(0) ? default(DateTime) : aReader.GetDateTime(0),
                            Counter = aReader.IsDBNull(1) ? default(int) : aReader.GetInt32(1),
                        };

                        Retval.Add(anEntry);
                    }
                }
            }

            return Retval;
        }

        /// <summary>
        /// Same query shape as CountOrderedMenusByDay, but it counts rows with ActualMenuId &gt; 0,
        /// so it reports served meals per day.
        /// </summary>
        public static List<CountByDateResult> CountServedMenusByDay(int userId, DateTime dateFrom, DateTime dateTo)
        {
            List<CountByDateResult> Retval = new List<CountByDateResult>();

            using (var dbCommand = DBManager.dbHelper.CreateCommand())
            {
                List<string> whereBuilder = new List<string>()
                {
                    "Select lsm." + DBManager.IQC + "Date" + DBManager.IQC + ", count(*) as Counter from lunchuserselectedmeals lsm",
                    $"where lsm.Deleted = 0 and lsm.UserId = {DBManager.DbParamChar}userId",
                    $"and lsm.{DBManager.IQC}Date{DBManager.IQC} between {DBManager.DbParamChar}dateFrom and {DBManager.DbParamChar}dateTo",
                    $"and lsm.ActualMenuId > 0",
                    $"group by lsm.{DBManager.IQC}Date{DBManager.IQC}",
                    $"order by lsm.{DBManager.IQC}Date{DBManager.IQC}",
                };

                string sql = string.Join("\n", whereBuilder);

                dbCommand.CommandText = sql;

                dbCommand.AddParameter("userId", DbType.Int32, userId);
                dbCommand.AddParameter("dateFrom", DBManager.DbDateType, dateFrom);
                dbCommand.AddParameter("dateTo", DBManager.DbDateType, dateTo);

                using (var aReader = dbCommand.ExecuteReader())
                {
                    while (aReader.HasRows && aReader.Read())
                    {
                        CountByDateResult anEntry = new CountByDateResult
                        {
                            Date = aReader.IsDBNull(0) ? default(DateTime) : aReader.GetDateTime(0),
                            Counter = aReader.IsDBNull(1) ? default(int) : aReader.GetInt32(1),
                        };

                        Retval.Add(anEntry);
                    }
                }
            }

            return Retval;
        }

        /// <summary>
        /// Matches rows where the menu is either the ordered or the served one. The parentheses
        /// split across two fragments keep Deleted = 0 applied to both branches. Without them, a
        /// deleted row with ActualMenuId equal to the menu would also match.
        /// </summary>
        public static List<LunchUserSelectedMeal> GetUserSelectedMealsForLunchMenu(int lunchMenuId)
		{
            List<string> whereBuilder = new List<string>()
            {
                "WHERE Deleted = 0",
                $"AND (OrderedMenuId = {lunchMenuId}",
                $"OR ActualMenuId = {lunchMenuId})",
                "ORDER BY Id DESC"
            };

            string whereClause = string.Join("\n", whereBuilder);

            return LunchUserSelectedMealMap.SelectAllWhere(whereClause, null);
        }

		/// <summary>
		/// Returns a list, not a flag. The list is empty when GetLunchMenu finds no menu or when no
		/// live row references the menu, so callers test Count.
		/// </summary>
		public static List<LunchUserSelectedMeal> IsLunchMenuAlreadyInUse(int lunchMenuId)
		{
            List<LunchUserSelectedMeal> LunchMenuInUse = new List<LunchUserSelectedMeal>();

			var lunchMenu = LunchMenuRepository.GetLunchMenu(lunchMenuId);

			if (lunchMenu != null)
			{
                LunchMenuInUse = GetUserSelectedMealsForLunchMenu(lunchMenuId);
			}

            return LunchMenuInUse;
        }

        /// <summary>
        /// Builds the filter from optional lists, and a null or empty list leaves that dimension
        /// unfiltered. This query has no Deleted = 0 condition. The ids are inlined as integers;
        /// for example, userIds [3, 7] adds "AND UserId IN (3,7)".
        /// </summary>
        public static List<LunchUserSelectedMeal> GetUserSelectedMenusForPeriod(List<int> userIds, DateTime startDate, DateTime endDate, List<int> placeIds, List<int> intervalIds)
        {
            List<string> whereBuilder = new List<string>()
            {
                $"WHERE {DBManager.IQC}Date{DBManager.IQC} BETWEEN {DBManager.DbParamChar}startDate AND {DBManager.DbParamChar}endDate"
            };

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "startDate", ParamType = DBManager.DbDateType, Value = startDate},
                new DbMapParameter { Name = "endDate", ParamType = DBManager.DbDateType, Value = endDate},
            };

            if (userIds != null && userIds.Count > 0)
            {
                whereBuilder.Add("AND UserId IN (" + string.Join(",", userIds) + ")");
            }
            if (placeIds != null && placeIds.Count > 0)
            {
                whereBuilder.Add("AND PlaceId IN (" + string.Join(",", placeIds) + ")");
            }
            if (intervalIds != null && intervalIds.Count > 0)
            {
                whereBuilder.Add("AND IntervalId IN (" + string.Join(",", intervalIds) + ")");
            }

            string whereClause = string.Join("\n", whereBuilder);

            return LunchUserSelectedMealMap.SelectAllWhere(whereClause, parameters);
        }

		/// <summary>
		/// Without the canteen lunch-report license, this returns an empty container. With it, the
		/// method loads all rows in the range and keeps the user's rows. It gathers menus for the
		/// range from every place flagged isLunchLocation, and a place whose menu list is null or
		/// empty contributes nothing. It then reports with UNDEFINED, so no entry is filtered out.
		/// </summary>
		public static LunchUserContainer GetLunchDataForUser(DateTime dateFrom, DateTime dateTo, int UserId, string lang)
		{
			return CodeksConfigManager.haveLicense((int)CodeksConfigManager.LicenseProducts.CODEKS_CANTEEN, (int)CodeksConfigManager.CanteenModules.LUNCH_REPORT) ? GetLunchDataForUser(GetAll(dateFrom, dateTo).Where(lusm => lusm.UserId == UserId).ToList(),
                                                                                                                                                                                      PlacesRepository.All().Where(p => p.isLunchLocation).ToList().FindAll(p => true)
                                                                                                                                                                                                        .Aggregate(new List<LunchMenu>(), (l, p) => { var menus = LunchMenuRepository.GetLunchMenus(0, p.Id, dateFrom, dateTo, false); return menus != null && menus.Count > 0 ? l.Concat(menus).ToList() : l; }),
                                                                                                                                                                                      LunchUserSelectedMeal.LunchReportStatus.UNDEFINED, lang)
																								: new LunchUserContainer();
        }

        /// <summary>
        /// Walks the meals in date order and maps each LunchStatus to a report status. For each
        /// meal it bumps a summary counter, adds the price to TotalPrice and appends an entry.
        /// TotalCount starts at meals.Count and is decremented for each skipped or filtered row.
        /// </summary>
        public static LunchUserContainer GetLunchDataForUser(List<LunchUserSelectedMeal> meals, List<LunchMenu> menus, LunchUserSelectedMeal.LunchReportStatus requestedLunchStatus, string lang)
        {
            LunchUserContainer container = new LunchUserContainer();
            container.PeriodSummary.TotalCount = meals.Count;
            // Both modes default to MIN_PREPARED_PRICE. The unordered mode prices ON_PLACE meals
            // that had no order, and the missed mode prices ORDERED (uneaten) and CANCELED meals.
            LunchPricingType priceOfUnorderedLunch = SettingsRepository.GetValue("priceOfUnorderedLunch", LunchPricingType.MIN_PREPARED_PRICE);
            LunchPricingType priceOfMissedLunch = SettingsRepository.GetValue("priceOfMissedLunch", LunchPricingType.MIN_PREPARED_PRICE);

            foreach (var meal in meals.OrderBy(m => m.Date))
            {
                var entry = new LunchUserReportEntry { meal = meal };
                var tempPeriodSummary = container.PeriodSummary;
                LunchUserSelectedMeal.LunchReportStatus entryReportStatus;
                switch (meal.Status)
                {
                    case LunchUserSelectedMeal.LunchStatus.ORDERED:
                        // An ORDERED row without a menu is logged, removed from TotalCount and
                        // skipped, so it gets no entry and adds nothing to TotalPrice.
                        if (meal.OrderedMenuId == 0)
                        {
                            log.LogMessage(Message.ERROR_CASHLESS_INCONSISTANCE, String.Empty, $"Meal id{meal.Id} has status Ordered but has no orderedMenuId");
							container.PeriodSummary.TotalCount--;
                            continue;
                        }
                        // A row still ORDERED at report time was not collected, so it counts as
                        // not eaten and is priced by the missed-lunch mode.
                        entry.notes = TranslationManager.Translate("lunch_ordered_but_did_not_eat", "Ordered, but did not eat", lang).ToUpper();
                        container.PeriodSummary.NotEaten++;
                        entry.mealPrice = GetLunchPrice(meal, menus, priceOfMissedLunch);
                        entryReportStatus = LunchUserSelectedMeal.LunchReportStatus.NOT_EATEN;
                        break;
                    // NO_LUNCH rows are removed from TotalCount and skipped without an entry.
                    case LunchUserSelectedMeal.LunchStatus.NO_LUNCH:
						container.PeriodSummary.TotalCount--;
						continue;
					case LunchUserSelectedMeal.LunchStatus.ON_PLACE:
                        if (meal.OrderedMenuId > 0)
                        {
                            // If the served menu equals the ordered one, the meal counts as
                            // normal; otherwise it counts as changed. For example, ordered 12 and
                            // served 15 gives Changed++ and the price of menu 15. If that menu is
                            // not in menus, the price is 0.
                            if (meal.OrderedMenuId == meal.ActualMenuId)
                            {
                                container.PeriodSummary.Normal++;
                                entryReportStatus = LunchUserSelectedMeal.LunchReportStatus.NORMAL_MEAL;
                            }
                            else
                            {
                                container.PeriodSummary.Changed++;
                                entryReportStatus = LunchUserSelectedMeal.LunchReportStatus.CHANGED_MEAL;
                            }
                            entry.mealPrice = menus.Where(m => m.Id == meal.ActualMenuId).Select(m => m.Price).ToArray().FirstOrDefault();
                        }
                        else
                        {
                            // The person ate without ordering, so the row is DID_NOT_PLAN and
                            // priced by the unordered-lunch mode.
                            container.PeriodSummary.NotOrdered++;
                            entry.mealPrice = GetLunchPrice(meal, menus, priceOfUnorderedLunch);
                            entryReportStatus = LunchUserSelectedMeal.LunchReportStatus.DID_NOT_PLAN;
                        }
                        break;
                    case LunchUserSelectedMeal.LunchStatus.CANCELED:
                        entryReportStatus = LunchUserSelectedMeal.LunchReportStatus.CANCELED;
                        container.PeriodSummary.Canceled++;
                        entry.notes = TranslationManager.Translate("am_permit_canceled", "Canceled", lang).ToUpper();
                        entry.mealPrice = GetLunchPrice(meal, menus, priceOfMissedLunch);
                        break;
                    // Any other status gets UNDEFINED and keeps price 0. It bumps no counter but
                    // still stays in TotalCount and gets an entry.
                    default:
                        entryReportStatus = LunchUserSelectedMeal.LunchReportStatus.UNDEFINED;
                        break;
                }

                // The price is added before the status filter below runs.
                container.PeriodSummary.TotalPrice += entry.mealPrice;

                // When a specific report status is requested, a non-matching entry is flagged
                // ignoreMeal and TotalCount is decremented. PeriodSummary is reassigned from the
                // value captured at the start of the iteration, and the entry is still added to
                // Entries.
                if(requestedLunchStatus != LunchUserSelectedMeal.LunchReportStatus.UNDEFINED)
				{
					if(requestedLunchStatus != entryReportStatus)
					{
						container.PeriodSummary = tempPeriodSummary;
						container.PeriodSummary.TotalCount--;
						entry.ignoreMeal = true;
					}
				}

				container.Entries.Add(entry);
            }

            return container;
        }

		/// <summary>
		/// Picks a price by mode. MIN_PREPARED_PRICE uses the served menu. The next four modes look
		/// at menus whose Date equals the meal's Date. Given day menus (Id 4, 6.50) and (Id 9,
		/// 5.00), LOWEST_CHEAPEST gives 6.50 (lowest Id), LAST_CHEAPEST gives 5.00 (highest Id),
		/// LOWEST_EXPENSIVE gives 5.00 and LAST_EXPENSIVE gives 6.50. No match gives 0.
		/// </summary>
		public static decimal GetLunchPrice(LunchUserSelectedMeal meal, List<LunchMenu> menus, LunchPricingType price)
		{
			decimal mealPrice = new decimal();
			switch (price)
			{
				case LunchPricingType.MIN_PREPARED_PRICE:
					mealPrice = menus.Where(m => m.Id == meal.ActualMenuId).Select(m => m.Price).ToArray().FirstOrDefault();
					break;
				case LunchPricingType.LOWEST_CHEAPEST_PRICE:
					// This is exact DateTime equality, so a menu and meal on the same day but with
					// different time parts do not match.
					mealPrice = menus.Where(m => m.Date == meal.Date).OrderBy(m => m.Id).Select(m => m.Price).FirstOrDefault();
					break;
				case LunchPricingType.LAST_CHEAPEST_PRICE:
					mealPrice = menus.Where(m => m.Date == meal.Date).OrderByDescending(m => m.Id).Select(m => m.Price).FirstOrDefault();
					break;
				case LunchPricingType.LOWEST_EXPENSIVE_PRICE:
					mealPrice = menus.Where(m => m.Date == meal.Date).OrderBy(m => m.Price).Select(m => m.Price).FirstOrDefault();
					break;
				case LunchPricingType.LAST_EXPENSIVE_PRICE:
					mealPrice = menus.Where(m => m.Date == meal.Date).OrderByDescending(m => m.Price).Select(m => m.Price).FirstOrDefault();
					break;
				case LunchPricingType.SPECIAL_DEFAULT_PRICES:
					// A meal with no served menu takes the missed special value. A served meal
					// with no order takes the unordered special value. A row that has both menus
					// stays at 0, as does any mode not listed in the switch.
					if (meal.ActualMenuId == 0)
					{
						mealPrice = SettingsRepository.GetValue("valueOfMissedSpecialLunch", 0.00M);
					}
					else if (meal.OrderedMenuId == 0)
					{
						mealPrice = SettingsRepository.GetValue("valueOfUnorderedSpecialLunch", 0.00M);
					}
					break;
			}

            return mealPrice;
		}
		#region visitors

        /// <summary>
        /// Returns all non-deleted rows for the visitor, highest Id first, across every date, place
        /// and interval.
        /// </summary>
        public static List<LunchUserSelectedMeal> GetForVisitor(int visitorId)
        {
            string whereClause = string.Join("\n", new string[]
            {
                "WHERE Deleted = 0",
                $"AND VisitorId = {visitorId}",
                "ORDER BY Id DESC"
            });
            return LunchUserSelectedMealMap.SelectAllWhere(whereClause, null);
        }

        /// <summary>
        /// Builds one ORDERED row of type VISITOR per guest meal. The time part is stripped from
        /// the date, and MealId is stored as OrderedMenuId. Each row goes to
        /// LunchGuestsRepository.AddLunchGuestMeals in a separate call, and an empty list adds
        /// nothing.
        /// </summary>
        public static void AddForVisitor(int visitorId, List<HotelReservationGuestMeal> meals)
		{
			foreach (var guestMeal in meals)
			{
				var sel = new LunchUserSelectedMeal()
				{
					Date = guestMeal.Date.Date,
					PlaceId = guestMeal.PlaceId,
					IntervalId = guestMeal.IntervalId,
					OrderedMenuId = guestMeal.MealId,
					VisitorId = visitorId,
					UserType = LunchUserSelectedMeal.LunchUserType.VISITOR,
					Status = LunchUserSelectedMeal.LunchStatus.ORDERED
				};
				LunchGuestsRepository.AddLunchGuestMeals(sel);
			}
		}

		/// <summary>
		/// Targets only the visitor's rows that are not already marked deleted, and the removal
		/// itself is left to LunchUserSelectedMealMap.DeleteAllWhere.
		/// </summary>
		public static void DeleteForVisitor(int visitorId)
		{
			string whereClause = string.Join("\n", new string[]{
				"WHERE Deleted = 0",
				"AND VisitorId = " + visitorId,
			});
            LunchUserSelectedMealMap.DeleteAllWhere(whereClause, null);
        }

        #endregion visitors
    }
}
