/*
 * Loads one page of users for a data grid by building a single SQL statement from four string
 * pieces, running it, and shaping the rows for the front end. The select list, the FROM/JOIN
 * template, the WHERE clause and the ORDER BY clause are each built from the flags and per-column
 * search keys in pagingParams, while every user-supplied value goes into a shared DbMapParameter
 * list that is bound just before execution. All matching rows are read into memory and handed,
 * with the chosen sort field and direction, to PagedUsersSortAndLimit, whose output becomes the
 * page and the filtered count. Each returned row then gets a CSS row class from the full User
 * object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories
{
    public partial class UsersRepository
    {
        /// <summary>
		/// dizanje liste usera sa paging-om iz baze
		/// </summary>
		/// <param name="Offset">integer koji predstavlja redni broj objekta od koga pocinje paging</param>
		/// <param name="Limit">nazivnik stranice koji predstavlja maximalni broj elemenara po stranici u pagingu</param>
		/// <param name="iSortingCols">broj kolona za sortiranje</param>
		/// <param name="sSearch">needed for JS DataGrid - not used here</param>
		/// <param name="bRegex">needed for JS DataGrid - not used here</param>
		/// <param name="pagingParams">dictionary sa svim parametrima iz front-enda, ukljucujuci searchCol_0-searchCol_n, sortCol_0-sortCol_n itd.</param>
		/// <param name="allowedDepartments">lista id-eva odeljenja dozvoljenih za ovog usera</param>
		/// <param name="executingUser">id korisnika koji je pokrenuo metodu</param>
		/// <param name="aResults">lista usera koja ulazi u rezultat</param>
		/// <param name="filteredCount">izlazni parametar: broj ukupno pronadjenih objekata (ne samo trenutno prosledjenih)</param>
		public static void PagedGetUsers(Int32 Offset, Int32 Limit, Int32 iSortingCols, String sSearch, bool bRegex, Dictionary<string, string> pagingParams, List<int> allowedDepartments, int executingUser, out MinimalUser[] aResults, ref int filteredCount, bool getUserStatusData = false)
		{
			// Entry and exit log calls bracket the whole method with the same method name.
			log.LogMessage(Message.MethodEntry, "IN", "", "PagedGetUsers", null, 10);
			// Maps a numeric grid column index (the parsed mDataProp value) to the SQL expression
			// used for LIKE filtering. The order is not the select order: index 3 is the card, 4
			// the department and 18 the registration plate, matching the special cases in the
			// search loop below.
			string[] columnSqlBindings = new string[]
			{
				"a.Lastname", 
				"a.Firstname", 
				"a.PersonalId", 
				"a.Card",
				"b.Name",
				"b.Name",
				"c.aid",
				"d.Name",
				"a.Email",
				"a.TAStartDate",
				"a.Pin",
				"a.Username",
				"e.WoName",
				"a.ExternalId",
				"a.ExportId",
				"a.CustomField1",
				"a.CustomField2",
				"a.CustomField3",
				"a.VehicleRegistrationPlate",
			};
			// Reader positions 0 to 18 depend on this exact order of aliases, so adding or moving
			// a column here means changing the reader indices in the read loop too.
			var columnsStr = @"select a.Id as ""Id"", " +
				@"a.Lastname as ""Lastname"", " +
				@"a.Firstname as ""Firstname"", " +
				@"c.aid as ""GroupId"", " +
				@"a.PersonalId as ""PersonalId"", " +
				@"a.Card as ""Card"", " +
				@"b.FullName as ""DepartmentName"", " +
				@"d.Name as ""GroupName"", " +
				@"a.Email as ""Email"", " +
				@"a.TAStartDate as ""TimeRegistrationStartDate"", " +
				@"a.Pin as ""PIN"", " +
				@"a.Username as ""Username"", " +
				@"e.WoName as ""Calendar"", " +
				@"a.ExternalId as ""ExternalID"", " +
				@"a.ExportId as ""ExportID"", " +
				@"a.CustomField1 as ""CustomField1"", " +
				@"a.CustomField2 as ""CustomField2"", " +
				@"a.CustomField3 as ""CustomField3"", " +
				@"a.VehicleRegistrationPlate as ""VehicleRegistrationPlate""";

            // Positions 19 and 20. A user has extra personal accesses when the per-user subquery g
            // produced a row; HasTimetable is 1 when either the user's group (f) or the user's own
            // accesses (g) include an enabled time-attendance place.
            columnsStr += ", CASE WHEN g.UserId IS NULL THEN 0 ELSE 1 END AS \"HasAdditionalAccesses\"";
            columnsStr += ", CASE WHEN f.HasTimetable = 1 OR g.HasTimetable = 1 THEN 1 ELSE 0 END AS \"HasTimetable\"";
            // The status columns become positions 21 to 24 and are only read back when the same
            // flag is set, so the select list and the reader must stay in step.
            if (getUserStatusData)
            {
                columnsStr += ", userStatus.IsPresent as \"IsPresent\", userStatus.IsInHouse as \"IsInHouse\", userStatus.InTime as \"InTime\"";
                // Picks the status statistic by precedence: the statistic of the current interval,
                // else the statistic stored on the status itself, else the statistic of today's
                // master worktime.
                columnsStr += ", CASE WHEN intervalStat.Id IS NOT NULL THEN intervalStat.Id ELSE";
                columnsStr += "    CASE WHEN taStatusStat.Id IS NOT NULL THEN taStatusStat.Id ELSE";
                columnsStr += "      wt.StatId";
                columnsStr += "  END END as \"TAUserStatusStatistic\" ";
            }

            // Each MAX(RevisionDate) subquery picks the newest access revision not later than
            // revisionDate: rows with GroupId = 0 are per-user revisions, rows with UserId = 0 are
            // per-group revisions. c is the user's current group assignment, matched on the card
            // number too, with two NULL cards treated as equal; f and g flag time-attendance
            // accesses per group and per user.
            var whereClauseTemplate = @"FROM Users a
LEFT JOIN Departments b
    ON b.Id = a.DepartmentId
    AND b.Deleted = 0
LEFT JOIN (
    SELECT DISTINCT ug.*
    FROM UserAccessGroup ug
    JOIN AccessRevisions r
        ON r.Id = ug.AccessRevisionId
        AND r.GroupId = 0
        AND r.UserId = ug.codeksuid
    JOIN (
        SELECT UserId,
               MAX(RevisionDate) AS RevisionDate
        FROM AccessRevisions
        WHERE GroupId = 0
        AND RevisionDate <= " + DBManager.DbParamChar + "revisionDate" + @"
        GROUP BY UserId
    ) d
        ON d.UserId = r.UserId
        AND d.RevisionDate = r.RevisionDate
    WHERE ug.Deleted = 0
) c
    ON c.codeksuid = a.Id
    AND (c.CardNumber = a.Card OR (c.CardNumber IS NULL AND a.Card IS NULL))
LEFT JOIN AccessesCollections d
    ON d.Id = c.aid
    AND d.Deleted = 0
LEFT JOIN WorkObligationCalendars e
    ON e.Id = a.CalendarId
    AND e.Deleted = 0
LEFT JOIN (
    SELECT
        a.AccessGroup,
        MAX(CASE WHEN a.DisableAccess = 0 AND p.isTimeAttendance = 1 THEN 1 ELSE 0 END) AS HasTimetable
    FROM Accesses a
    JOIN AccessRevisions r
        ON r.Id = a.AccessRevisionId
        AND r.GroupId = a.AccessGroup
        AND r.UserId = 0
    JOIN (
        SELECT GroupId,
               MAX(RevisionDate) AS RevisionDate
        FROM AccessRevisions
        WHERE UserId = 0
        AND RevisionDate <= " + DBManager.DbParamChar + "revisionDate" + @"
        GROUP BY GroupId
    ) d
        ON d.GroupId = r.GroupId
        AND d.RevisionDate = r.RevisionDate
    JOIN Places p
        ON p.Id = a.Place
    WHERE a.Deleted = 0
    GROUP BY a.AccessGroup
) f
    ON f.AccessGroup = c.aid
LEFT JOIN (
    SELECT
        a.UserId,
        MAX(CASE WHEN a.DisableAccess = 0 AND p.isTimeAttendance = 1 THEN 1 ELSE 0 END) AS HasTimetable
    FROM Accesses a
    JOIN AccessRevisions r
        ON r.Id = a.AccessRevisionId
        AND r.GroupId = 0
        AND r.UserId = a.UserId
    JOIN (
        SELECT UserId,
               MAX(RevisionDate) AS RevisionDate
        FROM AccessRevisions
        WHERE GroupId = 0
        AND RevisionDate <= " + DBManager.DbParamChar + "revisionDate" + @"
        GROUP BY UserId
    ) d
        ON d.UserId = r.UserId
        AND d.RevisionDate = r.RevisionDate
    JOIN Places p
        ON p.Id = a.Place
    WHERE a.Deleted = 0
    GROUP BY a.UserId
) g
    ON g.UserId = a.Id
";
            // One revisionDate value (the current time) feeds all three revision subqueries, so
            // every join sees the same point in time.
            List<DbMapParameter> parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = DateTime.Now },
            };
            
            // These joins supply the aliases userStatus, intervalStat, taStatusStat and wt used by
            // the status columns and by some sort cases; without them those names do not exist in
            // the query.
            if (getUserStatusData)
            {
                // Only the master worktime row starting today is joined, using todayParam;
                // identifiers are wrapped in DBManager.IQC on both sides.
                whereClauseTemplate += @"LEFT JOIN Worktimes wt
    ON wt.UserId = a.Id AND wt.startDay = " + DBManager.DbParamChar + "todayParam AND wt.master = 1" +
@"
LEFT JOIN TAUserStatuses userStatus
    ON userStatus.userId = a.Id
    AND userStatus.Deleted = 0
    AND userStatus.isTemp = 0
LEFT JOIN Intervals userStatusInterval
    ON userStatus." + DBManager.IQC + @"Interval" + DBManager.IQC + @" = userStatusInterval.Id
LEFT JOIN " + DBManager.IQC + @"Statistics" + DBManager.IQC + @" intervalStat
    ON userStatusInterval.StatisticId = intervalStat.Id
LEFT JOIN " + DBManager.IQC + @"Statistics" + DBManager.IQC + @" taStatusStat
    ON userStatus.StatisticId = taStatusStat.Id
LEFT JOIN " + DBManager.IQC + @"Statistics" + DBManager.IQC + @" worktimeStat
    ON wt.StatId = worktimeStat.Id
";

                parameters.Add(new DbMapParameter { Name = "todayParam", ParamType = DBManager.DbDateType, Value = DateTime.Today });
            }

            // Every filter below is appended with a leading " and ", so this base condition must
            // come first; its parameter is added a few lines further down.
            String query_whereClause = @"where a.Deleted = "+ DBManager.DbParamChar + "deleted";

			// Flags in pagingParams only count when present and exactly equal to the string
			// "true".
			if (pagingParams.ContainsKey("onlytausers") && pagingParams["onlytausers"] == "true")
			{
				query_whereClause += @" and a.IsTimeAttendance = "+ DBManager.DbParamChar + "IsTimeAttendance";
				parameters.Add(new DbMapParameter { Name = "IsTimeAttendance", ParamType = DBManager.DbBoolType, Value = true });
			}
			parameters.Add(new DbMapParameter { Name = "deleted", ParamType = DBManager.DbBoolType, Value = false });

            if (pagingParams.ContainsKey("excludeBlockedUsers") && pagingParams["excludeBlockedUsers"] == "true")
            {
                query_whereClause += @" and a.Blocked = " + DBManager.DbParamChar + "IsUserBlocked";
                parameters.Add(new DbMapParameter { Name = "IsUserBlocked", ParamType = DBManager.DbBoolType, Value = false });
            }

			// Collects the card types the grid asked to show; when none are requested no card type
			// condition is added at all.
			List<UserCardType> include_cardTypes = new List<UserCardType>();

			if (pagingParams.ContainsKey("showUserCards") && pagingParams["showUserCards"] == "true")
			{
				include_cardTypes.Add(UserCardType.Default);
			}
			if (pagingParams.ContainsKey("showFrontDeskVisitorCards") && pagingParams["showFrontDeskVisitorCards"] == "true")
			{
				include_cardTypes.Add(UserCardType.FrontdeskVisitor);
			}
			if (pagingParams.ContainsKey("showFrontDeskReplacementCards") && pagingParams["showFrontDeskReplacementCards"] == "true")
			{
				include_cardTypes.Add(UserCardType.FrontdeskReplacement);
			}
			if (pagingParams.ContainsKey("showFrontDeskSystemCards") && pagingParams["showFrontDeskSystemCards"] == "true")
			{
                include_cardTypes.Add(UserCardType.FrontDeskAccess);
				include_cardTypes.Add(UserCardType.FrontDeskNoAccess);
            }
			if (pagingParams.ContainsKey("showKeyManagerKeyTag") && pagingParams["showKeyManagerKeyTag"] == "true")
			{
				include_cardTypes.Add(UserCardType.KeyManager);
			}
			if (pagingParams.ContainsKey("showHotelGuestCards") && pagingParams["showHotelGuestCards"] == "true")
			{
				include_cardTypes.Add(UserCardType.HotelGuest);
			}
			if (pagingParams.ContainsKey("showVehicleRegPlate") && pagingParams["showVehicleRegPlate"] == "true")
			{
				include_cardTypes.Add(UserCardType.VehicleRegPlate);
			}

			bool showMasterCardsFilter = pagingParams.ContainsKey("showMasterCards");

			// Builds " AND ( (a.CardType = Default ...) OR a.CardType IN (...) ) ". Default cards
			// get their own group so the AC/TA switches only affect them; the other types share
			// one IN list. Enum values are written as integers straight into the SQL.
			if (include_cardTypes.Count > 0)
			{
				// showAcUsers = "false" keeps only time-attendance users, showTaUsers = "false"
				// keeps only the others; if both are "false" both conditions apply and no
				// default-card user can match.
				bool filter_AC = pagingParams.ContainsKey("showAcUsers") && pagingParams["showAcUsers"] == "false";
				bool filter_TA = pagingParams.ContainsKey("showTaUsers") && pagingParams["showTaUsers"] == "false";
				query_whereClause = query_whereClause + " AND (";

				if (include_cardTypes.Contains(UserCardType.Default))
				{
					query_whereClause = query_whereClause + " ( ";
					query_whereClause = query_whereClause + " a.CardType = " + ((Int32)UserCardType.Default).ToString();
					if (filter_AC)
					{
						query_whereClause += " AND a.IsTimeAttendance = 1";
					}
					if (filter_TA)
					{
						query_whereClause += " AND a.IsTimeAttendance = 0";
					}
					query_whereClause += " ) ";
					// Default is removed so the IN list below holds only the other types, and " OR
					// " is only written if such types remain, keeping the parentheses valid.
					include_cardTypes.Remove(UserCardType.Default);
					if (include_cardTypes.Count > 0)
						query_whereClause += " OR ";
				}

				if (include_cardTypes.Count > 0)
				{
					var cardTypesCommaSewparated = String.Join(",", include_cardTypes.Select(cardType => ((int)cardType)));
					query_whereClause = query_whereClause + " a.CardType IN (" + cardTypesCommaSewparated + ")";
				}
				query_whereClause = query_whereClause + " ) ";

				// Master handling differs by branch: with card types selected, "false" removes
				// master cards; with none selected, "true" restricts the list to master cards. Any
				// other value adds nothing.
				if (showMasterCardsFilter)
				{
					if (pagingParams["showMasterCards"] == "false")
					{
						query_whereClause = query_whereClause + " AND a.Master = " + 0;
					}
				}
			}
			else
			{
				if (showMasterCardsFilter)
				{
					if (pagingParams["showMasterCards"] == "true")
					{
						query_whereClause = query_whereClause + " AND a.Master = " + 1;
					}
				}
			}

			// execUser is loaded only for a positive id. execUserValid starts true and is cleared
			// only by the department search below, which decides whether the executing user's own
			// row may still be shown.
			User execUser = null;
			bool execUserValid = true;
			if (executingUser > 0)
			{
				execUser = UsersRepository.GetUser(executingUser);
			}

			List<int> departmentIds = new List<int>();
			List<string> multiSearchFilterQueries = new List<string>();
			List<DbMapParameter> multiSearchLikeParameters = new List<DbMapParameter>();

			// Walks the 19 grid column slots; sSearch_i carries a text filter and mDataProp_i
			// tells which data column slot i shows. When sSearch_i is present, mDataProp_i is read
			// without a presence check.
			for (int i = 0; i < columnSqlBindings.Length; i++)
			{
				if (pagingParams.ContainsKey("sSearch_" + i.ToString()))
				{
					string columnIndex = pagingParams["mDataProp_" + i.ToString()];
					string columnFilter = pagingParams["sSearch_" + i.ToString()];
					int parsedColumnIndex;


					// A numeric column id selects a column from columnSqlBindings; any other id is
					// treated as an extension column and turned into SQL by GetColumnFilterSql.
					if (int.TryParse(columnIndex, out parsedColumnIndex))
					{
						// The configured prefix decides the match mode: when the resulting pattern
						// starts with '%' it is a contains match, otherwise a starts-with match.
						// For example a '%' prefix and the text "ana" give "%ana%".
						columnFilter = SettingsRepository.UsersTableFilteringPrefix + columnFilter + "%";

						// The department filter adds no SQL of its own. Matching departments are
						// found in memory by FullName, expanded to all their sub-departments, and
						// intersected with allowedDepartments, which the department block further
						// down turns into SQL.
						if (parsedColumnIndex == 4) //department
						{
							Department[] departments;
							if (columnFilter[0] == '%')
								departments = FentevoObjectCollection<Department>.GetAll().Where(d => d.FullName.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) > -1).ToArray();
							else
								departments = FentevoObjectCollection<Department>.GetAll().Where(d => d.FullName.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) == 0).ToArray();
							foreach (var department in departments)
							{
								departmentIds.AddRange(DepartmentsRepository.GetAllSubDepartments(department).Select(d => d.Id));
							}

							// Intersection removes a 0 entry unless a matched department has id 0,
							// so a user allowed everything still gets narrowed to the searched
							// departments.
							allowedDepartments = allowedDepartments.Intersect(departmentIds).ToList();
							// If the executing user's own department fell out of the list, the
							// user's row may still be shown through the " or a.Id = executingUser"
							// path only if their own department matches the same text; otherwise
							// execUserValid is cleared and that path is dropped.
							if (allowedDepartments != null && execUser != null && execUser.DepartmentId > 0 && !allowedDepartments.Contains(execUser.DepartmentId))
							{
								Department specialCaseExecUserDepartment = null;

								if (columnFilter[0] == '%')
									specialCaseExecUserDepartment = FentevoObjectCollection<Department>.GetAll().Where(ed => ed.Id == execUser.DepartmentId && ed.FullName.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) > -1).FirstOrDefault();
								else
									specialCaseExecUserDepartment = FentevoObjectCollection<Department>.GetAll().Where(d => d.Id == execUser.DepartmentId && d.FullName.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();

								if (specialCaseExecUserDepartment == null)
								{
									execUserValid = false;
								}
							}
						}
						else if (parsedColumnIndex == 3 || parsedColumnIndex == 18) //card - vehicle registration plate
						{
							// For card and plate searches, matching UserCard records are found in
							// memory, so users whose extra cards match are included alongside
							// users whose own column matches.
							List<UserCard> filteredCards;
							if (columnFilter[0] == '%')
								filteredCards = parsedColumnIndex == 3 ? FentevoObjectCollection<UserCard>.GetAll().Where(c => c.Card?.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) > -1).ToList() : FentevoObjectCollection<UserCard>.GetAll().Where(c => c.VehicleRegistrationPlate?.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) > -1).ToList();
							else
								filteredCards = parsedColumnIndex == 3 ? FentevoObjectCollection<UserCard>.GetAll().Where(c => c.Card?.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) == 0).ToList() : FentevoObjectCollection<UserCard>.GetAll().Where(c => c.VehicleRegistrationPlate?.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) == 0).ToList();

							var uids = new List<string>();
							foreach (var card in filteredCards)
							{
								uids.Add(card.UserId.ToString());
							}
							// Outside Oracle both the column and the pattern are lower-cased for a
							// case-insensitive LIKE; the Oracle branch compares the column with
							// the pattern as given.
							if (CodeksConfigManager.ConfiguredDatabaseType != SupportedDatabases.Oracle)
							{
								// The id list is only written when it has entries, since "a.Id in
								// ()" is not valid SQL. Ids come from integers, so they are
								// concatenated directly.
								if (uids.Count > 0)
								{
									query_whereClause += " and (lower(" + columnSqlBindings[parsedColumnIndex] + ") like " + DBManager.DbParamChar + "filter" + i.ToString() + " or a.Id in (" + String.Join(",", uids) + "))";
								}
								else
								{
									query_whereClause += " and lower(" + columnSqlBindings[parsedColumnIndex] + ") like " + DBManager.DbParamChar + "filter" + i.ToString();
								}
								// Parameter names use the loop index, e.g. filter3, so several
								// column filters never collide.
								parameters.Add(new DbMapParameter { Name = "filter" + i.ToString(), ParamType = DbType.String, Value = columnFilter.ToLower() });
							}
							else
							{
								if (uids.Count > 0)
								{
									query_whereClause += " and (" + columnSqlBindings[parsedColumnIndex] + " like " + DBManager.DbParamChar + "filter" + i.ToString() + " or a.Id in (" + String.Join(",", uids) + "))";
								}
								else
								{
									query_whereClause += " and " + columnSqlBindings[parsedColumnIndex] + " like " + DBManager.DbParamChar + "filter" + i.ToString();
								}
								parameters.Add(new DbMapParameter { Name = "filter" + i.ToString(), ParamType = DbType.String, Value = columnFilter });
							}
						}
						else
						{
							if (CodeksConfigManager.ConfiguredDatabaseType != SupportedDatabases.Oracle)
							{
								query_whereClause += " and lower(" + columnSqlBindings[parsedColumnIndex] + ") like " + DBManager.DbParamChar + "filter" + i.ToString();
								parameters.Add(new DbMapParameter { Name = "filter" + i.ToString(), ParamType = DbType.String, Value = columnFilter.ToLower() });
							}
							else
							{
								query_whereClause += " and " + columnSqlBindings[parsedColumnIndex] + " like " + DBManager.DbParamChar + "filter" + i.ToString();
								parameters.Add(new DbMapParameter { Name = "filter" + i.ToString(), ParamType = DbType.String, Value = columnFilter });
							}
						}
					}
					else
					{
						//ovde su expanzije
						query_whereClause += " AND " + GetColumnFilterSql(parameters, columnIndex, columnFilter);
					}
				}
				// Multi-search fragments are collected separately and later joined with OR, so a
				// row must match at least one of them rather than all.
				if (pagingParams.ContainsKey("sSearchMulti_" + i.ToString()))
				{
					var columnIndex = pagingParams["mDataProp_" + i.ToString()];
					var columnFilter = pagingParams["sSearchMulti_" + i.ToString()];
					multiSearchFilterQueries.Add(GetColumnFilterSql(multiSearchLikeParameters, columnIndex, columnFilter));
				}
			}

			// Their parameters are added only when at least one fragment exists, keeping the
			// parameter list consistent with the SQL text.
			if (multiSearchFilterQueries.Count > 0)
			{
				query_whereClause += $" AND ({string.Join(" OR ", multiSearchFilterQueries)})";
				parameters.AddRange(multiSearchLikeParameters);
			}

			// showDepartments and showGroups take an id, look the object up and filter by its
			// exact name; a non-numeric id or an unknown object silently adds no filter.
			if (pagingParams.ContainsKey("showDepartments"))
			{
				int deptFilter;
				if (
							int.TryParse(pagingParams["showDepartments"],
								out deptFilter))
				{
					var dept = DepartmentsRepository.Get(deptFilter);
					if (dept != null)
					{
						query_whereClause += @" and b.Fullname = " + DBManager.DbParamChar + ("showDepartments").ToString();
						parameters.Add(new DbMapParameter { Name = "showDepartments", ParamType = DbType.String, Value = dept.FullName });
					}
				}
			}
			if (pagingParams.ContainsKey("showGroups"))
			{
				int grpFilter;
				if (
							int.TryParse(pagingParams["showGroups"],
								out grpFilter))
				{
					var grp = AccessGroupsRepository.Get(grpFilter);
					if (grp != null)
					{
						query_whereClause += @" and d.Name = " + DBManager.DbParamChar + ("showGroups").ToString();
						parameters.Add(new DbMapParameter { Name = "showGroups", ParamType = DbType.String, Value = grp.Name });
					}
				}
			}

			// Uslov filtriranja da su svi useri arocirani sa prethodnom listom (:UserListId)
			if (pagingParams.ContainsKey("filterByListId") && !string.IsNullOrEmpty(pagingParams["filterByListId"]))
			{
				// Restricts the result to non-deleted members of the given user list.
				// Convert.ToInt32 throws on a non-numeric list id.
				query_whereClause += @" and a.Id in (select UserId from UserListMembers where Deleted = 0 and UserListId = " + DBManager.DbParamChar + "UserListId) ";
				parameters.Add(new DbMapParameter { Name = "UserListId", ParamType = DbType.Int32, Value = Convert.ToInt32(pagingParams["filterByListId"]) });
			}

			// Keys customField0 to customField2 map to columns CustomField1 to CustomField3; e.g.
			// customField0 = "abc" adds "a.CustomField1 like '%abc%'".
			for (int i = 0; i < 3; i++)
			{
				string customFieldName = "customField" + i.ToString();
				if (pagingParams.ContainsKey(customFieldName))
				{
					query_whereClause += " and a.CustomField" + (i + 1) + " like " + DBManager.DbParamChar + customFieldName;
					parameters.Add(new DbMapParameter { Name = customFieldName, ParamType = DbType.String, Value = "%" + pagingParams[customFieldName] + "%" });
				}
			}
			// The Exact variants compare with equality instead of a contains pattern; both kinds
			// can be applied to the same column at once.
			for (int i = 0; i < 3; i++)
			{
				string customFieldName = "customField" + i.ToString() + "Exact";
				if (pagingParams.ContainsKey(customFieldName))
				{
					query_whereClause += " and a.CustomField" + (i + 1) + " = " + DBManager.DbParamChar + customFieldName;
					parameters.Add(new DbMapParameter { Name = customFieldName, ParamType = DbType.String, Value = pagingParams[customFieldName] });
				}
			}
			// A 0 in allowedDepartments means no department restriction. Otherwise, for
			// departments [3, 7] and a valid executing user 12, this yields " and (a.DepartmentId
			// in ( 3, 7) or  a.Id = :executingUser )", so users always see their own row.
			if (!allowedDepartments.Contains(0))
			{
				query_whereClause += " and (";

				if (allowedDepartments.Count > 0)
				{
					query_whereClause += "a.DepartmentId in (";

					for (int i = 0; i < allowedDepartments.Count; i++)
					{
						query_whereClause = query_whereClause + " " + allowedDepartments[i].ToString();
						if (i < allowedDepartments.Count - 1)
						{
							query_whereClause += ",";
						}
					}

					query_whereClause += ")";
					if (executingUser > 0 & execUserValid)
					{
						query_whereClause += " or ";
					}
				}
				if (executingUser > 0 & execUserValid)
				{
					query_whereClause += " a.Id = " + DBManager.DbParamChar + "executingUser ";
					parameters.Add(new DbMapParameter { Name = "executingUser", ParamType = DbType.Int32, Value = executingUser });
				}
				// With no departments and no usable executing user, " 1 = 0" keeps the parentheses
				// valid and makes the query return nothing.
				if (allowedDepartments.Count <= 0 && (executingUser <= 0 || !execUserValid))
				{
					query_whereClause += " 1 = 0";
				}
				query_whereClause += ")";
			}

			// A single selected id narrows the result further but still within all filters above;
			// a non-numeric value makes Convert.ToInt32 throw.
			if (pagingParams.ContainsKey("singleSelectedUser"))
			{
				//WHERE sa jednim ID-em
				query_whereClause += " and a.Id = " + DBManager.DbParamChar + "singleSelectedUser";
				parameters.Add(new DbMapParameter { Name = "singleSelectedUser", ParamType = DbType.Int32, Value = Convert.ToInt32(pagingParams["singleSelectedUser"]) });
			}
			if (pagingParams.ContainsKey("OnlyCrmUsers") && pagingParams["OnlyCrmUsers"] == "true")
			{
				query_whereClause += " AND a.CRMFullAccess = 1";
			}
			// sField and sSortOrder keep their defaults "0" and "asc" when no sort is requested,
			// and both are passed on to PagedUsersSortAndLimit as well as used here.
			String query_orderByClause = String.Empty;
			string sField = "0";//ime po odredjnonoj proprti <MyObject>.[field] po kom je sort
			string sSortOrder = "asc";//sort order (asc|desc)
			if (iSortingCols > 0)
			{
				// Only the first sort column is honoured; the mDataProp of the sorted grid column
				// picks the switch case.
				for (int i = 0; i < 1; i++)
				{
					String s = pagingParams["iSortCol_" + i.ToString()];
					sField = pagingParams["mDataProp_" + s.ToString()];
					sSortOrder = pagingParams["sSortDir_" + i.ToString()].Equals("asc") ? "ASC" : "DESC";

					switch (sField)
					{
						case "1":
							query_orderByClause = query_orderByClause + "a.Firstname " + sSortOrder;
							query_orderByClause = query_orderByClause + ", a.Lastname " + sSortOrder;
							break;
						case "2":
							// PersonalId and Card get their ORDER BY fragment from
							// SortByLengthAndValue instead of a plain column sort.
							query_orderByClause += SortByLengthAndValue(sSortOrder, "a.PersonalId");
							break;
						case "3":
							query_orderByClause += SortByLengthAndValue(sSortOrder, "a.Card");
							break;
						case "4":
							query_orderByClause = query_orderByClause + "b.FullName " + sSortOrder;
							query_orderByClause = query_orderByClause + ", a.Lastname " + sSortOrder;
							query_orderByClause = query_orderByClause + ", a.Firstname " + sSortOrder;
							break;
						// Leaving the clause empty here makes the default name order apply below.
						case "5":
							//ne mozes da sortiras po kljucevima u ovoj metodi jer za svakog korisnika moze postojati vise kljuceva
							break;
						case "6":
						case "7":
							query_orderByClause = query_orderByClause + "d.Name " + sSortOrder;
							query_orderByClause = query_orderByClause + ", a.Lastname " + sSortOrder;
							query_orderByClause = query_orderByClause + ", a.Firstname " + sSortOrder;
							break;
						case "8":
							query_orderByClause = query_orderByClause + "a.Email " + sSortOrder;
							break;
						case "9":
							query_orderByClause = query_orderByClause + "a.TAStartDate " + sSortOrder;
							break;
						case "10":
							query_orderByClause = query_orderByClause + "a.Pin " + sSortOrder;
							break;
						case "11":
							query_orderByClause = query_orderByClause + "a.Username " + sSortOrder;
							break;
						case "12":
							query_orderByClause = query_orderByClause + "e.WoName " + sSortOrder;
							break;
						case "13":
							query_orderByClause = query_orderByClause + "a.ExternalId " + sSortOrder;
							break;
						case "14":
							query_orderByClause = query_orderByClause + "a.ExportId " + sSortOrder;
							break;
						case "15":
							query_orderByClause = query_orderByClause + "a.CustomField1 " + sSortOrder;
							break;
						case "16":
							query_orderByClause = query_orderByClause + "a.CustomField2 " + sSortOrder;
							break;
						case "17":
							query_orderByClause = query_orderByClause + "a.CustomField3 " + sSortOrder;
							break;
						case "18":
							query_orderByClause = query_orderByClause + "a.VehicleRegistrationPlate " + sSortOrder;
							break;
						// LastIntervalTime, DayStatisticName, IsPresent and IsInHouse use names
						// and todayParam that exist only when getUserStatusData added the status
						// columns and joins.
						case "LastIntervalTime":
                            query_orderByClause = query_orderByClause + "InTime " + sSortOrder;
                            break;
                        // Mirrors the TAUserStatusStatistic precedence but sorts by statistic
                        // description, looking up today's master worktime statistic with a
                        // subquery.
                        case "DayStatisticName":
                            query_orderByClause += "CASE WHEN intervalStat.Id IS NOT NULL THEN intervalStat.Description ELSE";
                            query_orderByClause += "  CASE WHEN taStatusStat.Id IS NOT NULL THEN taStatusStat.Description ELSE";
                            query_orderByClause += "    (SELECT Description FROM " + DBManager.IQC + "Statistics" + DBManager.IQC + " notPresentStat WHERE notPresentStat.Id = (";
                            query_orderByClause += "      SELECT StatId FROM Worktimes WHERE UserId = a.Id AND startDay = " + DBManager.DbParamChar + "todayParam AND master = 1";
                            query_orderByClause += "    ))";
                            query_orderByClause += "END END " + sSortOrder;
                            break;
                        case "IsPresent":
                            query_orderByClause = query_orderByClause + "IsPresent " + sSortOrder;
                            break;
                        case "IsInHouse":
                            query_orderByClause = query_orderByClause + "IsInHouse " + sSortOrder;
                            break;
                        default:
							query_orderByClause = query_orderByClause + "a.Lastname " + sSortOrder;
							query_orderByClause = query_orderByClause + ", a.Firstname " + sSortOrder;
							break;
					}
				}
			}
			// Tie-breakers are appended so equal sort values always fall back to last name, first
			// name and finally c.Id; the Contains checks avoid repeating a name column the main
			// sort already uses.
			if (String.IsNullOrEmpty(query_orderByClause))
			{
				query_orderByClause = " ORDER BY a.Lastname ASC, a.Firstname ASC, c.Id ASC";
			}
			else
			{
				query_orderByClause = " ORDER BY " + query_orderByClause;
				if (!query_orderByClause.Contains("a.Lastname")) query_orderByClause += ", a.Lastname asc";
				if (!query_orderByClause.Contains("a.Firstname")) query_orderByClause += ", a.Firstname asc";
				query_orderByClause += ", c.Id asc";
			}
			List<MinimalUser> all = new List<MinimalUser>();

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				// The pieces must be joined in this order: select list, FROM/JOIN template, WHERE,
				// ORDER BY.
				command.CommandText = columnsStr + whereClauseTemplate + query_whereClause + query_orderByClause;

				foreach (DbMapParameter item in parameters)
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = item.Name;
					parameter.DbType = item.ParamType;
					parameter.Value = item.Value;
					command.Parameters.Add(parameter);
				}

				using (DbDataReader reader = command.ExecuteReader())
				{
					// All matching rows are read, not just one page; the page is cut afterwards in
					// memory.
					while (reader.HasRows && reader.Read())
					{
						// NULL integers become 0, NULL strings null and NULL dates
						// default(DateTime). The two CASE flags go through Convert.ToBoolean so
						// any numeric type the provider returns is accepted.
						MinimalUser user = new MinimalUser
						{
							Id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
							Lastname = reader.IsDBNull(1) ? null : reader.GetString(1),
							Firstname = reader.IsDBNull(2) ? null : reader.GetString(2),
							GroupId = reader.IsDBNull(3) ? 0 : reader.GetInt32(3),
							PersonalId = reader.IsDBNull(4) ? null : reader.GetString(4),
							Card = reader.IsDBNull(5) ? null : reader.GetString(5),
							DepartmentName = reader.IsDBNull(6) ? null : reader.GetString(6),
							GroupName = reader.IsDBNull(7) ? null : reader.GetString(7),
							Email = reader.IsDBNull(8) ? null : reader.GetString(8),
							TimeRegistrationStartDate = reader.IsDBNull(9) ? default(DateTime) : reader.GetDateTime(9),
							PIN = reader.IsDBNull(10) ? null : reader.GetString(10),
							Username = reader.IsDBNull(11) ? null : reader.GetString(11),
							Calendar = reader.IsDBNull(12) ? null : reader.GetString(12),
							ExternalID = reader.IsDBNull(13) ? null : reader.GetString(13),
							ExportID = reader.IsDBNull(14) ? null : reader.GetString(14),
							CustomField1 = reader.IsDBNull(15) ? null : reader.GetString(15),
							CustomField2 = reader.IsDBNull(16) ? null : reader.GetString(16),
							CustomField3 = reader.IsDBNull(17) ? null : reader.GetString(17),
							VehicleRegistrationPlate = reader.IsDBNull(18) ? null : reader.GetString(18),
							HasAdditionalAccesses = !reader.IsDBNull(19) && Convert.ToBoolean(reader.GetValue(19)),
							HasTimetable = !reader.IsDBNull(20) && Convert.ToBoolean(reader.GetValue(20)),
						};
						// Positions 21 to 24 exist only when the status columns were selected, so
						// they are read under the same flag.
						if (getUserStatusData)
						{
							user.IsPresent = !reader.IsDBNull(21) && Convert.ToBoolean(reader.GetValue(21));
							user.IsInHouse = !reader.IsDBNull(22) && Convert.ToBoolean(reader.GetValue(22));
							user.InTime = reader.IsDBNull(23) ? default(DateTime) : reader.GetDateTime(23);
							user.TAStatusStatisticId = reader.IsDBNull(24) ? 0 : reader.GetInt32(24);
						}
						all.Add(user);
					}
				}
			}

			int adjusted_filteredCount;
			// The page comes from the in-memory list; the out count it returns replaces the
			// caller's filteredCount.
			aResults = PagedUsersSortAndLimit(all, sField, sSortOrder, Offset, Limit, out adjusted_filteredCount);
			filteredCount = adjusted_filteredCount;

			foreach (var item in aResults)
			{
				// Row classes need fields not in the query, so each user on the page is also
				// fetched as a full User object.
				var fullUserObject = FentevoObjectCollection<User>.Get(Convert.ToInt32(item.Id));
				item.DT_RowClass = String.Empty;
				// With withoutcolorclasses only the additional-access marker is set. Otherwise the
				// first matching rule wins: a time-attendance user without a timetable, then an
				// expired card, then the card type class.
				if (pagingParams.ContainsKey("withoutcolorclasses") && pagingParams["withoutcolorclasses"] == "true")
				{
					if (item.HasAdditionalAccesses)
					{
						item.DT_RowClass = "hasAdditionalAccesses";
					}
				}
				else if (fullUserObject.IsTimeAttendance && !item.HasTimetable)
				{
					item.DT_RowClass = "withouttimetable";
				}
				else if (fullUserObject.ValidTill < DateTime.Today && fullUserObject.ValidTill != DateTime.MinValue)
				{
					item.DT_RowClass = "unactivecard";
				}
				else
				{
					// Card types without a case here keep an empty base class, so only the
					// followed or blocked suffixes can appear for them.
					switch (fullUserObject.CardType)
					{
						case UserCardType.Default:
							item.DT_RowClass = fullUserObject.IsTimeAttendance ? "taUser" : "acUser";
							break;
						case UserCardType.FrontdeskVisitor:
							item.DT_RowClass = "fdVisitor";
							break;
						case UserCardType.FrontdeskReplacement:
							item.DT_RowClass = "fdReplacement";
							break;
						case UserCardType.KeyManager:
							item.DT_RowClass = "kmKeyTag";
							break;
						case UserCardType.FrontDeskNoAccess:
							item.DT_RowClass = "fdNoAccess";
							break;
						case UserCardType.FrontDeskAccess:
							item.DT_RowClass = "fdAccess";
							break;
					}
					// The followed and blocked markers are appended with a leading space so they
					// combine with the card type class, e.g. "taUser followedUser blockedUser".
					if (fullUserObject.Follow)
					{
						item.DT_RowClass += " followedUser";
					}
					if (fullUserObject.Blocked)
					{
						item.DT_RowClass += " blockedUser";
					}
				}
			}
			log.LogMessage(Message.MethodEntry, "OUT", "", "PagedGetUsers", null, 10);
		}
    }
}
