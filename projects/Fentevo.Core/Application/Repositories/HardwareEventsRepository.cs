/*
 * Reads, filters and edits hardware events by building SQL WHERE and ORDER BY text and passing it
 * to HardwareEventMap. The class holds no state, so calls need no particular order. Time bounds
 * and free-text search values are bound as DbMapParameter values. Numeric id lists are written
 * into the SQL text. The group-aware FindEvents turns access groups into user ids and then calls
 * the main FindEvents overload. UsersFirstLastEvent loads raw events once and pairs each user's
 * first and last event of every day in memory. The final methods wrap single-row select, insert,
 * update and delete.
 */
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.DTO;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Holds only constants and static methods. Every database read and write goes through
    /// HardwareEventMap, except the user, reader, group and setting lookups made through the other
    /// repositories.
    /// </summary>
    public class HardwareEventsRepository
    {
        /// <summary>
        /// The event numbers the extended key manager processor reads under these names: those of
        /// the same branches of the FIFO key manager processor (card pass with a button, key out,
        /// key inserted, and the two refusals that show a text on the reader).
        /// </summary>
        public const int BUTTON_WITH_PASS = EventProcessors.EventTypes.EventCardPass;
        public const int KEY_OUT = EventProcessors.EventTypes.EventSlotOutputFreed;
        public const int KEY_INSERTED = EventProcessors.EventTypes.EventSlotKeyInserted;
        public const int PASS = EventProcessors.EventTypes.EventCardNoAccess;
        public const int PASSWORD = EventProcessors.EventTypes.EventCardInvalidKeyReader;

        /// <summary>
        /// Returns selected HardwareEvent
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public static HardwareEvent Get(int Id)
        {
            // Passes the id straight to the map. Unlike Select further down, it does not reject
            // ids of zero or below before querying.
            return HardwareEventMap.Select(Id);
        }


        /// <summary>
        /// Returns last X newest events
        /// </summary>
        /// <param name="nbrOfEvents"></param>
        /// <returns></returns>
        public static List<HardwareEvent> GetLastXEvents(int nbrOfEvents)
        {
            // A count of zero or below returns an empty list at once, without querying the
            // database.
            if (nbrOfEvents <= 0)
                return new List<HardwareEvent>();

            // There is no WHERE clause, only ordering. Rows come highest Id first, which is
            // insertion order and not EventTime order.
            string strWhere = "ORDER BY Id DESC";

            // The arguments after the SQL are the parameters (none are needed here), the limit and
            // the offset, so this returns at most nbrOfEvents rows from the top.
            List<HardwareEvent> hardwareEvents = HardwareEventMap.SlicedSelectAllWhere(strWhere, null, nbrOfEvents, 0);
            return hardwareEvents;
        }

        /// <summary>
        /// Returns unconfirmed events with a place priority above zero from the last daysBack days,
        /// leaving out alarm and alarm panel sources. A null id list means no restriction; an empty
        /// list means nothing can match.
        /// </summary>
        public static List<HardwareEvent> GetPriorityEvents(int daysBack, List<int> placeIds, List<int> controllerIds)
        {
            // `?.Count == 0` is true only for a non-null empty list. For null the expression is a
            // null int?, which is not equal to 0, so a null list passes through to the
            // unrestricted path.
            if (placeIds?.Count == 0)
            {
                return new List<HardwareEvent>();
            }

            if (controllerIds?.Count == 0)
            {
                return new List<HardwareEvent>();
            }

            // The upper bound is one minute past now and the query uses a strict `<`. With
            // daysBack 7 at 10:00, the window runs from 10:01 seven days ago up to, but not
            // including, 10:01 today.
            DateTime toTime = DateTime.Now.AddMinutes(1);
            DateTime fromTime = toTime.AddDays(-daysBack);

            // Each later fragment starts with "\n" and the list is also joined with "\n", so the
            // conditions end up separated by blank lines, which SQL treats as whitespace.
            List<string> SQL_where = new()
            {
                $@"WHERE EventTime >= {DBManager.DbParamChar}fromtime AND EventTime < {DBManager.DbParamChar}totime",
                $"\nAND EventPriorityAtPlaceId > 0",
                $"\nAND Confirmed = 0",
                $"\nAND EventSource NOT IN ({(int)EventSource.Alarm}, {(int)EventSource.AlarmPanel})"
            };

            // Parameter names are written here without a prefix. DBManager.DbParamChar is put in
            // front of them only inside the SQL text.
            List<DbMapParameter> dbParamValues = new()
            {
                new DbMapParameter
                {
                    Name = "fromtime",
                    ParamType = DBManager.DbDateType,
                    Value = fromTime
                },
                new DbMapParameter()
                {
                    Name = "totime",
                    ParamType = DBManager.DbDateType,
                    Value = toTime
                }
            };

            // The ids are integers joined straight into the text, so they need no quoting. This
            // clause is skipped for null, which the guards above leave as the only other case.
            if (placeIds != null)
            {
                SQL_where.Add($"\nAND PlaceId IN ({string.Join(", ", placeIds)})");
            }

            if (controllerIds != null)
            {
                SQL_where.Add($"\nAND ControllerId IN ({string.Join(", ", controllerIds)})");
            }

            string strWhere = string.Join("\n", SQL_where);

            // SelectAllWhere applies no limit, so every matching row in the window is loaded.
            List<HardwareEvent> hardwareEvents = HardwareEventMap.SelectAllWhere(strWhere, dbParamValues);
            return hardwareEvents;
        }

        /// <summary>
        /// Returns the newest nbrOfEvents events, leaving out alarm sources, event ids listed in
        /// EventNumbers.IgnoredInMonitor, and users returned by GetHiddenUsers. The null and empty
        /// list rules for placeIds and controllerIds are the same as in GetPriorityEvents.
        /// </summary>
        public static List<HardwareEvent> GetLastXEvents(int nbrOfEvents, List<int> placeIds, List<int> controllerIds)
        {
            if (nbrOfEvents <= 0)
                return new List<HardwareEvent>();

            if (placeIds?.Count == 0)
                return new List<HardwareEvent>();

            if (controllerIds?.Count == 0)
                return new List<HardwareEvent>();

            // With the "d" format an int prints as its plain decimal digits, so the enum values
            // appear as bare numbers in the IN list.
            string strWhere = "WHERE EventSource NOT IN (" +
                ((int)EventSource.Alarm).ToString("d") + ", " +
                ((int)EventSource.AlarmPanel).ToString("d") +
                ")";

            if (placeIds != null)
                strWhere += "\nAND PlaceId IN (" + string.Join(", ", placeIds) + ")";
            if (controllerIds != null)
                strWhere += "\nAND ControllerId IN (" + string.Join(", ", controllerIds) + ")";

            // Each optional IN clause is added only when its list is non-empty, because "IN ()" is
            // not valid SQL.
            if (EventNumbers.IgnoredInMonitor.Count > 0)
                strWhere += "\nAND EventId NOT IN (" + string.Join(", ", EventNumbers.IgnoredInMonitor) + ")";

            // The hidden-user list is read on every call, so a change to it shows up on the next
            // call.
            List<User> usersDisabledOnRealtimeMonitor = UsersRepository.GetHiddenUsers();

            if (usersDisabledOnRealtimeMonitor.Count > 0)
                strWhere += "\nAND UserId NOT IN (" + string.Join(", ", usersDisabledOnRealtimeMonitor.Select(u => u.Id)) + ")";

            // ORDER BY must be the last part of the string, because the map receives WHERE and
            // ordering as one text.
            strWhere += $"\nORDER BY Id DESC";

            List<HardwareEvent> hardwareEvents = HardwareEventMap.SlicedSelectAllWhere(strWhere, null, nbrOfEvents, 0);
            return hardwareEvents;
        }

        /// <summary>
        /// Events of the users in the given access groups (no group: no restriction), as the event
        /// report asks for them; with onlyWithPersonalDetails only the events that name a user.
        /// </summary>
        public static List<HardwareEvent> FindEvents(DateTime fromTime, DateTime toTime, List<int> places, List<int> groupIds, List<int> EventTypes,
            List<int> UserIds, List<int> ReaderIds, List<int> ControllerIds, ref int filteredCount, int BetweenFromTime, int BetweenToTime,
            bool sortDescending, List<string> UserTokens, bool withoutIgnoredTAEvents = false, bool onlyWithPersonalDetails = false,
            int Offset = 0, int Limit = 500000, List<int> ReaderNumbers = null, string parameters = "")
        {
            // Group ids are turned into member user ids from UserAccessGroupMap, skipping deleted
            // memberships. Duplicates are removed with Distinct.
            if (groupIds != null && groupIds.Count > 0)
            {
                var groupUserIds = UserAccessGroupMap.SelectAll(false)
                    .Where(g => !g.Deleted && groupIds.Contains(g.Aid)).Select(g => g.Uid).Distinct().ToList();
                // With no user filter, the group members become the filter; otherwise only users
                // in both lists stay. Example: UserIds {1,2,3} and group users {2,5} give {2}. An
                // empty result, as with groups that have no members, reaches the main overload as
                // an empty list, which then matches no events.
                UserIds = UserIds == null || UserIds.Count == 0 ? groupUserIds : UserIds.Intersect(groupUserIds).ToList();
            }
            // parameterLanguage and findOnlyPriorityEvents are not passed on, so the inner call
            // searches event names with an empty language and does not restrict to priority
            // events.
            var events = FindEvents(fromTime, toTime, places, EventTypes, UserIds, ReaderIds, ControllerIds, ref filteredCount,
                BetweenFromTime, BetweenToTime, sortDescending, UserTokens, withoutIgnoredTAEvents, Offset, Limit, ReaderNumbers, parameters);
            // The UserId filter runs after the database paging. A page can therefore hold fewer
            // than Limit events, and filteredCount, set by the inner call, still counts events
            // without a user.
            return onlyWithPersonalDetails ? events.Where(e => e.UserId > 0).ToList() : events;
        }

        /// <summary>
        /// Returns filtered, sorted and sliced events
        /// </summary>
        /// <param name="fromTime"></param>
        /// <param name="toTime"></param>
        /// <param name="places"></param>
        /// <param name="EventTypes"></param>
        /// <param name="UserIds"></param>
        /// <param name="ReaderIds">contains Ids from Placestructure of readers and not number of reader</param>
        /// <param name="ControllerIds"></param>
        /// <param name="UserTokens"></param>
        /// <returns></returns>
        public static List<HardwareEvent> FindEvents(
            DateTime fromTime,
            DateTime toTime,
            List<int> places,
            List<int> EventTypes,
            List<int> UserIds,
            List<int> ReaderIds,
            List<int> ControllerIds,
            ref int filteredCount,
            int BetweenFromTime,
            int BetweenToTime,
            bool sortDescending = true,
            List<string> UserTokens = null,
            bool withoutIgnoredTAEvents = false,
            int Offset = 0,
            int Limit = 500000,
            List<int> ReaderNumbers = null,
            string parameters = "",
            string parameterLanguage = "",
            bool findOnlyPriorityEvents = false)
        {
            // A Limit of 0 is read as "use the default" and becomes 500000, the same value as the
            // parameter default.
            if (Limit == 0)
            {
                Limit = 500000;
            }

            List<HardwareEvent> hardwareEvents = new();
            // A non-null empty place list returns an empty list before any query runs, leaving
            // filteredCount unchanged. A null list means all places.
            if (places is not null && places.Count == 0)
                return hardwareEvents;

            // Year 1 is default(DateTime) and means "unset". A missing end becomes now; a missing
            // start becomes 100 days before the end, which by then is already filled in.
            if (toTime.Year == 1) toTime = DateTime.Now;
            if (fromTime.Year == 1) fromTime = toTime.AddDays(-100);

            // A date-only end is moved to midnight of the next day, so the strict `<` still keeps
            // every event of that last day. An end filled in from DateTime.Now normally has a time
            // part and is left as it is.
            if (DateTimeUtils.IsTimePartZero(toTime))
            {
                toTime = toTime.AddDays(1);
            }

            var SQL_where = new List<string>
            {
                $@"WHERE EventTime >= {DBManager.DbParamChar}fromtime AND EventTime < {DBManager.DbParamChar}totime"
            };

            List<DbMapParameter> DbParams = new()
            {
                new DbMapParameter
                {
                    Name = "fromtime",
                    ParamType = DBManager.DbDateType,
                    Value = fromTime
                },
                new DbMapParameter()
                {
                    Name = "totime",
                    ParamType = DBManager.DbDateType,
                    Value = toTime
                }
            };

            // The time-of-day window is given in minutes since midnight and applies only when both
            // bounds are above zero. Midnight (0) therefore cannot serve as a bound.
            if (BetweenFromTime > 0 && BetweenToTime > 0)
            {
                var timeFromHoursPart = BetweenFromTime / 60;
                var timeFromMinutesPart = BetweenFromTime % 60;
                var timeToHoursPart = BetweenToTime / 60;
                var timeToMinutesPart = BetweenToTime % 60;

                // Splits minutes into hours and minutes and zero-pads both parts. Example: 450
                // becomes 7 hours and 30 minutes, giving "07:30"; 1080 gives "18:00".
                var timeFrom = (timeFromHoursPart <= 9 ? "0" + timeFromHoursPart : "" + timeFromHoursPart) + ":" + (timeFromMinutesPart <= 9 ? "0" + timeFromMinutesPart : "" + timeFromMinutesPart);
                var timeTo = (timeToHoursPart <= 9 ? "0" + timeToHoursPart : "" + timeToHoursPart) + ":" + (timeToMinutesPart <= 9 ? "0" + timeToMinutesPart : "" + timeToMinutesPart);

                string columnName;

                // Each database needs its own expression to pull the time of day out of EventTime.
                // MSSQL and any unlisted database type share the CAST form.
                switch (CodeksConfigManager.ConfiguredDatabaseType)
                {
                    case Fentevo.FentevoLib.Definitions.SupportedDatabases.MYSQL:
                        columnName = " cast(EventTime as time)";
                        break;
                    case Fentevo.FentevoLib.Definitions.SupportedDatabases.ORACLE:
                        columnName = "TO_CHAR(EventTime, 'HH24:MI')";
                        break;
                    case Fentevo.FentevoLib.Definitions.SupportedDatabases.SQLite:
                        columnName = "time(EventTime)";
                        break;
                    case Fentevo.FentevoLib.Definitions.SupportedDatabases.MSSQL:
                    default:
                        columnName = "CAST(EventTime AS time)";
                        break;
                }

                List<string> sqlSubstring = new();
                // A start later than the end means the window crosses midnight. Example: 1320 to
                // 360 gives time > '22:00' OR time < '06:00'. These comparisons are strict, while
                // the normal case uses inclusive BETWEEN.
                if (BetweenFromTime > BetweenToTime)
                {
                    sqlSubstring.Add("(" + columnName + " > '" + timeFrom + "' OR " + columnName + " <'" + timeTo + "')");
                }
                else
                {
                    sqlSubstring.Add("(" + columnName + " BETWEEN '" + timeFrom + "' AND '" + timeTo + "')");
                }

                // The list only ever holds one entry, so the join just adds the "AND " prefix in
                // front of it.
                SQL_where.Add("AND " + string.Join(" OR ", sqlSubstring));
            }


            // columns gives the column for search keys sSearch_0 to sSearch_3. columns2 maps the
            // sort index in iSortCol_0 to a column name. Keys 4 to 7 are handled one by one below.
            string[] columns = ["UserLastname", "Username", "UserTokenProtected", "PlaceName"];
            string[] columns2 = ["UserLastname", "Username", "UserTokenProtected", "PlaceName", "EventTime", "EventId", "Button", "Notes"];

            // Splits the parameter string into a dictionary keyed by parameter name. Only keys
            // that are present add conditions, so an empty string adds no search and no custom
            // sort.
            var dic_parameters = JUtils.SplitStringParameter(parameters);
            for (int i = 0; i < columns.Length; i++)
            {
                // The match ignores case because both the column and the value are upper-cased.
                // Wrapping the value in % makes it a substring match. Each value is bound under a
                // name that carries its index.
                if (dic_parameters.ContainsKey("sSearch_" + i))
                {
                    string name = "userTableColumnsFilterUpper_" + i;
                    string value = "%" + dic_parameters["sSearch_" + i].ToUpper() + "%";
                    SQL_where.Add("AND UPPER(" + columns[i] + ") LIKE " + DBManager.DbParamChar + name);
                    DbParams.Add(new DbMapParameter { Name = name, ParamType = System.Data.DbType.String, Value = value });
                }
            }

            // EventTime
            if (dic_parameters.ContainsKey("sSearch_4"))
            {
                try
                {
                    // The value must start with year, month and day separated by '-'. Anything
                    // after a 'T' in the day part is dropped. Missing parts or non-numeric parts
                    // throw, and the catch passes the exception on unchanged.
                    string eventTimeFilter = (dic_parameters["sSearch_4"]);
                    var year = eventTimeFilter.Split('-')[0];
                    var month = eventTimeFilter.Split('-')[1];
                    var day = eventTimeFilter.Split('-')[2].Split('T')[0];
                    DateTime from = new(int.Parse(year), int.Parse(month), int.Parse(day));
                    // The filter covers one calendar day. BETWEEN is inclusive, so an event
                    // stamped exactly at the next midnight also matches.
                    DateTime to = from.AddDays(1);

                    SQL_where.Add($@"AND EventTime BETWEEN {DBManager.DbParamChar}eventTimeFilterFrom AND {DBManager.DbParamChar}eventTimeFilterTo");
                    DbParams.Add(new DbMapParameter { Name = "eventTimeFilterFrom", ParamType = DBManager.DbDateType, Value = from });
                    DbParams.Add(new DbMapParameter { Name = "eventTimeFilterTo", ParamType = DBManager.DbDateType, Value = to });
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // EventName
            if (dic_parameters.ContainsKey("sSearch_5"))
            {
                // The search text is compared with the translated name of every event type in
                // parameterLanguage, ignoring case, as a substring. Types without a translation
                // keyword are skipped.
                List<EventType> eventTypeLibrary = EventTypesRepository.GetAll();
                Stack<int> searchedEventKeys = new();

                foreach (EventType eventType in eventTypeLibrary)
                {
                    if (eventType.TranslationKeyword is null)
                    {
                        continue;
                    }

                    if (FentevoLib.Translations.TranslationManager.Translate(eventType.TranslationKeyword, "", parameterLanguage).ToLower().Contains(dic_parameters["sSearch_5"].ToLower()))
                    {
                        searchedEventKeys.Push(eventType.Code);
                    }
                }

                // When no event name matches, no condition is added, so this search then does not
                // narrow the result at all.
                if (searchedEventKeys.Count > 0)
                {
                    string e = "(";

                    // The first code is popped so the OR chain has no leading "OR". Stack order
                    // reverses the library order, which does not change the result.
                    e += ("EventId=" + searchedEventKeys.Pop());
                    foreach (int key in searchedEventKeys)
                    {
                        e += " OR EventId=" + key.ToString();
                    }

                    e += ")";

                    SQL_where.Add("AND " + e);
                }
            }

            // Button
            if (dic_parameters.ContainsKey("sSearch_6"))
            {
                // A button search that is not an integer returns an empty list before querying,
                // leaving filteredCount unchanged.
                if (int.TryParse(dic_parameters["sSearch_6"], out int key))
                {
                    SQL_where.Add("AND Button = " + key);
                }
                else
                {
                    return new List<HardwareEvent>();
                }
            }

            // Notes
            if (dic_parameters.ContainsKey("sSearch_7"))
            {
                string value = "%" + dic_parameters["sSearch_7"].ToUpper() + "%";
                SQL_where.Add("AND UPPER(Notes) LIKE " + DBManager.DbParamChar + "notesFilter");
                DbParams.Add(new DbMapParameter { Name = "notesFilter", ParamType = System.Data.DbType.String, Value = value });
            }

            if (places != null)
            {
                // The empty-list case already returned at the top, so a list reaching this point
                // is non-empty and produces the IN clause.
                string strPlaces = "AND 1=0";
                if (places.Count > 0)
                    strPlaces = "AND PlaceId IN (" + string.Join(",", places) + ")";
                SQL_where.Add(strPlaces);
            }

            if (UserTokens != null && UserTokens.Count > 0)
            {
                // Every token is bound as its own parameter: userTokens0, userTokens1, and so on.
                // The token strings never go into the SQL text.
                SQL_where.Add($"AND UserToken IN ({string.Join(", ", UserTokens.Select((t, i) => $"{DBManager.DbParamChar}userTokens{i}"))})");
                DbParams.AddRange(UserTokens.Select((t, i) => new DbMapParameter { Name = "userTokens" + i, ParamType = System.Data.DbType.String, Value = t }));
            }
            if (EventTypes != null && EventTypes.Count > 0)
            {
                SQL_where.Add("AND EventId IN (" + string.Join(",", EventTypes) + ")");
            }
            // An empty but non-null list gets -1 added, so "IN (-1)" matches no events instead of
            // producing an invalid "IN ()". The -1 is added to the caller's list object itself.
            if (UserIds != null)
            {
                if (UserIds.Count == 0)
                {
                    UserIds.Add(-1);
                }

                SQL_where.Add("AND UserId IN (" + string.Join(", ", UserIds) + ")");
            }
            if (ControllerIds != null && ControllerIds.Count > 0)
            {
                SQL_where.Add("AND ControllerId IN (" + string.Join(", ", ControllerIds) + ")");
            }
            if (withoutIgnoredTAEvents)
            {
                SQL_where.Add("AND IgnoreInTA <> 1");
            }
            // ReaderIds are place-structure ids, and each one is looked up to get its reader
            // number. Explicit ReaderNumbers are then added. Example: ReaderIds {10}, where reader
            // 10 has number 2, plus ReaderNumbers {3}, gives "Reader IN (2, 3)".
            if (ReaderIds != null && ReaderIds.Count > 0)
            {
                List<int> rIds = new();
                foreach (var id in ReaderIds)
                {
                    rIds.Add(HardwareRepository.GetReaderById(id).ReaderNumber);
                }

                if (ReaderNumbers != null && ReaderNumbers.Count > 0)
                {
                    rIds.AddRange(ReaderNumbers);
                }

                SQL_where.Add("AND Reader IN (" + string.Join(", ", rIds) + ")");
            }
            else if (ReaderNumbers != null && ReaderNumbers.Count > 0)
            {
                SQL_where.Add("AND Reader IN (" + string.Join(", ", ReaderNumbers) + ")");
            }

            if (findOnlyPriorityEvents)
            {
                // This keeps any non-zero place priority, unlike GetPriorityEvents, which keeps
                // only values above zero.
                SQL_where.Add($"AND EventPriorityAtPlaceId <> 0");
            }

            List<string> SQL_order = new();
            if (dic_parameters.ContainsKey("iSortCol_0"))
            {
                // The sort index must parse as an integer from 0 to 7, and sSortDir_0 must be
                // present whenever iSortCol_0 is; otherwise these lines throw. Any direction other
                // than "asc" sorts descending.
                int iCol = int.Parse(dic_parameters["iSortCol_0"]);
                string col = columns2[iCol];
                bool asc = dic_parameters["sSortDir_0"].Equals("asc");
                // Sorting on EventTime only flips sortDescending, so EventTime does not appear
                // twice in the ORDER BY.
                if (col == "EventTime")
                {
                    sortDescending = !asc;
                }
                else
                {
                    if (asc)
                    {
                        SQL_order.Add(col + " ASC");
                    }
                    else
                    {
                        SQL_order.Add(col + " DESC");
                    }
                }
            }

            // EventTime is always the last sort key. It is the only key by default and the
            // tiebreaker after a chosen column.
            if (sortDescending)
            {
                SQL_order.Add("EventTime DESC");
            }
            else
            {
                SQL_order.Add("EventTime ASC");
            }

            string SQL_order2 = " ORDER BY " + string.Join(", ", SQL_order);

            string strWhere = string.Join("\n", SQL_where);

            // Applies Limit and Offset to the ordered rows. The count below reuses the same WHERE
            // text and parameters without ordering, so filteredCount is the total number of
            // matches, not the page size.
            hardwareEvents = HardwareEventMap.SlicedSelectAllWhere(strWhere + SQL_order2, DbParams, Limit, Offset);
            filteredCount = HardwareEventMap.Count(strWhere, DbParams);

            return hardwareEvents;
        }

        public static void UsersFirstLastEvent(DateTime fromTime, DateTime toTime, List<int> UserIds, List<int> PlaceIds, bool usePaging, out List<FirstLastEvent> firstLastEvents,
            int betweentimefrom, int betweentimeto, int Offset = 0, int Limit = 10000)
        {
            // The result is always a fresh list, so a caller gets an empty list rather than null
            // when nothing matches.
            firstLastEvents = new List<FirstLastEvent>();
            var userIdsWereNull = false;
            // A null user list means every user in FentevoObjectCollection<User>. In that case the
            // query gets no UserId clause, and the users list is used only to group the events.
            if (UserIds == null)
            {
                UserIds = new List<int>();
                foreach (var user in FentevoObjectCollection<User>.GetAll())
                {
                    UserIds.Add(user.Id);
                }

                userIdsWereNull = true;
            }

            // The list is never null at this point. An empty list skips everything and leaves the
            // output empty.
            if (UserIds != null && UserIds.Count > 0)
            {
                if (toTime.Year == 1) toTime = DateTime.Now;
                if (fromTime.Year == 1) fromTime = toTime.AddDays(-100);
                // The range is widened to whole days: from midnight of fromTime to midnight after
                // toTime. The lower bound is a strict '>', so an event stamped exactly at the
                // first midnight is left out.
                fromTime = fromTime.Date;
                toTime = toTime.AddDays(1).Date;

                string strWhere = "WHERE EventTime > :fromtime AND EventTime < :totime";

                List<DbMapParameter> DbParams = new List<DbMapParameter>
                {
                    new DbMapParameter
                    {
                        Name = "fromtime",
                        ParamType = DBManager.DbDateType,
                        Value = fromTime
                    },
                    new DbMapParameter()
                    {
                        Name = "totime",
                        ParamType = DBManager.DbDateType,
                        Value = toTime
                    }
                };

                if (!userIdsWereNull)
                {
                    strWhere += " AND UserId IN (" + string.Join(", ", UserIds) + ")";
                }

                // A place list containing 0, like a null list, means no place restriction.
                if (PlaceIds is not null && !PlaceIds.Contains(0))
                    strWhere += " AND PlaceId IN (" + string.Join(", ", PlaceIds) + ")";
                // The grouping loop below depends on this order: events arrive newest first.
                strWhere += " ORDER BY EventTime DESC";
                var events = HardwareEventMap.SelectAllWhere(strWhere, DbParams);

                Dictionary<int, List<HardwareEvent>> hardwareEventsFirst = new();
                Dictionary<int, List<HardwareEvent>> hardwareEventsLast = new();
                List<User> users = new();
                // Buckets are made only for users GetIfSet returns, so events of any other UserId
                // are skipped. A duplicate id in UserIds makes Dictionary.Add throw.
                foreach (var uId in UserIds)
                {
                    var user = FentevoObjectCollection<User>.GetIfSet(uId);
                    if (user != null)
                    {
                        users.Add(user);
                        hardwareEventsFirst.Add(user.Id, new List<HardwareEvent>());
                        hardwareEventsLast.Add(user.Id, new List<HardwareEvent>());
                    }
                }

                // Because events arrive newest first, the last entry of the first list is replaced
                // by each earlier event of the same day, and an older day starts a new entry. The
                // last list keeps the first event seen on each day. Example: Tue 17:00, Tue 08:00,
                // Mon 16:00 give first list [Tue 08:00, Mon 16:00] and last list [Tue 17:00, Mon
                // 16:00].
                foreach (var oneEvent in events)
                {
                    if (oneEvent.User != null)
                    {
                        if (hardwareEventsFirst.ContainsKey(oneEvent.UserId) && hardwareEventsLast.ContainsKey(oneEvent.UserId))
                        {
                            if (hardwareEventsFirst[oneEvent.UserId].Count > 0)
                            {
                                var firstEvent = hardwareEventsFirst[oneEvent.UserId][hardwareEventsFirst[oneEvent.UserId].Count - 1];

                                if (firstEvent.EventTime.Date == oneEvent.EventTime.Date && firstEvent.EventTime > oneEvent.EventTime)
                                    hardwareEventsFirst[oneEvent.UserId][hardwareEventsFirst[oneEvent.UserId].Count - 1] = oneEvent;
                                else if (firstEvent.EventTime.Date > oneEvent.EventTime.Date)
                                    hardwareEventsFirst[oneEvent.UserId].Add(oneEvent);
                            }
                            else
                                hardwareEventsFirst[oneEvent.UserId].Add(oneEvent);

                            if (hardwareEventsLast[oneEvent.UserId].Count > 0)
                            {
                                var lastEvent = hardwareEventsLast[oneEvent.UserId][hardwareEventsLast[oneEvent.UserId].Count - 1];

                                if (lastEvent.EventTime.Date > oneEvent.EventTime.Date)
                                    hardwareEventsLast[oneEvent.UserId].Add(oneEvent);
                            }
                            else
                                hardwareEventsLast[oneEvent.UserId].Add(oneEvent);
                        }
                    }
                }

                foreach (var user in users)
                {
                    if (hardwareEventsFirst.ContainsKey(user.Id) && hardwareEventsFirst[user.Id].Count > 0 &&
                        hardwareEventsLast.ContainsKey(user.Id) && hardwareEventsLast[user.Id].Count > 0)
                    {
                        // Both lists add an entry on the same day changes, so their lengths match
                        // and index i refers to the same day in both. The empty HardwareEvent
                        // fallbacks only apply if that stops holding.
                        var length = Math.Max(hardwareEventsFirst[user.Id].Count, hardwareEventsLast[user.Id].Count);

                        for (int i = 0; i < length; i++)
                        {
                            FirstLastEvent fle = new FirstLastEvent();
                            if (i < hardwareEventsFirst[user.Id].Count)
                                fle.FirstEvent = hardwareEventsFirst[user.Id][i];
                            else
                                fle.FirstEvent = new HardwareEvent { EventTime = new() };

                            if (i < hardwareEventsLast[user.Id].Count)
                                fle.LastEvent = hardwareEventsLast[user.Id][i];
                            else
                                fle.LastEvent = new HardwareEvent { EventTime = new() };

                            // When a day has a single event, the same instance sits in both lists,
                            // and LastEvent is cleared to show there is no separate last event.
                            // Example: only Mon 16:00 gives FirstEvent Mon 16:00 and LastEvent
                            // null.
                            if (fle.LastEvent == fle.FirstEvent)
                            {
                                fle.LastEvent = null;
                            }

                            firstLastEvents.Add(fle);
                        }
                    }
                }

                // Days are filtered on the time of their first event only, using minutes since
                // midnight with inclusive bounds. Example: from 1020 to 360 (17:00 to 06:00) keeps
                // a day whose first event is 05:30 and drops one starting at 12:00. A bound of 0
                // counts as unset.
                if (betweentimefrom > 0 || betweentimeto > 0)
                {
                    List<FirstLastEvent> newFirstLastEvents = new List<FirstLastEvent>();
                    TimeSpan timeFrom = new TimeSpan(betweentimefrom / 60, betweentimefrom % 60, 0);
                    TimeSpan timeTo = new TimeSpan(betweentimeto / 60, betweentimeto % 60, 0);

                    HardwareEvent theEvent = null;
                    if (betweentimefrom > 0 && betweentimeto > 0)
                    {
                        if (betweentimefrom > betweentimeto)
                        { // range crosses midnight, e.g. 17:00 - 06:00
                            foreach (var firstLastEvent in firstLastEvents)
                            {
                                theEvent = null;
                                if (firstLastEvent.FirstEvent != null && (firstLastEvent.FirstEvent.EventTime.TimeOfDay >= timeFrom || firstLastEvent.FirstEvent.EventTime.TimeOfDay <= timeTo))
                                {
                                    theEvent = firstLastEvent.FirstEvent;
                                }

                                if (theEvent != null)
                                {
                                    newFirstLastEvents.Add(firstLastEvent);
                                }
                            }
                        }
                        else
                        {
                            foreach (var firstLastEvent in firstLastEvents)
                            {
                                theEvent = null;
                                if (firstLastEvent.FirstEvent != null && (firstLastEvent.FirstEvent.EventTime.TimeOfDay >= timeFrom && firstLastEvent.FirstEvent.EventTime.TimeOfDay <= timeTo))
                                {
                                    theEvent = firstLastEvent.FirstEvent;
                                }

                                if (theEvent != null)
                                {
                                    newFirstLastEvents.Add(firstLastEvent);
                                }
                            }
                        }
                    }
                    else if (betweentimefrom > 0) // od
                    {
                        foreach (var firstLastEvent in firstLastEvents)
                        {
                            theEvent = null;
                            if (firstLastEvent.FirstEvent != null && (firstLastEvent.FirstEvent.EventTime.TimeOfDay >= timeFrom))
                            {
                                theEvent = firstLastEvent.FirstEvent;
                            }

                            if (theEvent != null)
                            {
                                newFirstLastEvents.Add(firstLastEvent);
                            }
                        }
                    }
                    else if (betweentimeto > 0) // do
                    {
                        foreach (var firstLastEvent in firstLastEvents)
                        {
                            theEvent = null;
                            if (firstLastEvent.FirstEvent != null && (firstLastEvent.FirstEvent.EventTime.TimeOfDay <= timeTo))
                            {
                                theEvent = firstLastEvent.FirstEvent;
                            }

                            if (theEvent != null)
                            {
                                newFirstLastEvents.Add(firstLastEvent);
                            }
                        }
                    }

                    firstLastEvents = newFirstLastEvents;
                }

                // Days of all users are merged and sorted by first-event time, newest first.
                // FirstEvent is set on every entry built above.
                firstLastEvents = firstLastEvents.OrderByDescending(fle => fle.FirstEvent.EventTime).ToList();

                // Paging happens in memory after every matching row has been loaded. A negative
                // offset or a limit of zero or below returns the whole list, and an offset past
                // the end returns an empty list.
                if (usePaging)
                {
                    if (Offset >= 0 && Limit > 0)
                    {
                        if (Offset < firstLastEvents.Count)
                        {
                            if (Offset + Limit <= firstLastEvents.Count)
                                firstLastEvents = firstLastEvents.Skip(Offset).Take(Limit).ToList();
                            else
                                firstLastEvents = firstLastEvents.Skip(Offset).ToList();
                        }
                        else
                            firstLastEvents.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Finds the user's most recent event with an EventId in EventNumbers.TAEvents at or before
        /// eventTime. Buttons listed in ignoredKeyCodes are left out, and Id breaks ties between
        /// events of the same time. Any exception from the select is swallowed and returned as
        /// null.
        /// </summary>
        public static HardwareEvent GetLastTAEvent(int userId, DateTime eventTime, params int[] ignoredKeyCodes)
        {
            string SQL_order = "ORDER BY EventTime DESC, Id DESC";

            // userId is an integer written straight into the text; only the time is bound as a
            // parameter.
            string SQL_where = "WHERE UserId = " + userId + " " +
                $"AND EventTime <= {DBManager.DbParamChar}eventtime " +
                "AND EventId IN (" + string.Join(", ", EventNumbers.TAEvents) + ")";

            List<DbMapParameter> DbParams = new List<DbMapParameter>
            {
                new DbMapParameter
                {
                    Name = "eventtime",
                    ParamType = DBManager.DbDateType,
                    Value = eventTime
                }
            };

            // With no ignored codes the Button clause is left out, because an empty IN list would
            // be invalid SQL.
            if (ignoredKeyCodes.Length > 0)
            {
                SQL_where += " AND Button NOT IN (" + string.Join(", ", ignoredKeyCodes) + ")";
            }

            HardwareEvent hardwareEvent;

            try
            {
                hardwareEvent = HardwareEventMap.SelectOneWhere(SQL_where + " " + SQL_order, DbParams);
            }
            catch
            {
                hardwareEvent = null;
            }

            return hardwareEvent;
        }

        /// <summary>
        /// Returns all events of one visitor. When the setting LimitVisitorEventsPeriod is above
        /// zero, only events of that many past days are returned. Example: 30 keeps events from
        /// midnight 30 days before today onward. A missing setting reads as 0, meaning no limit.
        /// </summary>
        public static List<HardwareEvent> GetVisitorEvents(int visitorId)
        {
            string SQL_where = "WHERE VisitorId = :visitorId";

            List<DbMapParameter> DbParams = new List<DbMapParameter>
            {
                new DbMapParameter
                {
                    Name = "visitorId",
                    ParamType = System.Data.DbType.Int32,
                    Value = visitorId
                }
            };

            var limit = SettingsRepository.GetValue("LimitVisitorEventsPeriod", 0);
            if (limit > 0)
            {
                var fromDate = DateTime.Today;
                fromDate = fromDate.AddDays(-limit);

                SQL_where += " and EventTime >= :fromDate";
                DbParams.Add(new DbMapParameter
                {
                    Name = "fromDate",
                    ParamType = DBManager.DbDateType,
                    Value = fromDate
                });
            }

            return HardwareEventMap.SelectAllWhere(SQL_where, DbParams);
        }

        public static List<HardwareEvent> GetKeyManagerStatusAndLastUserActionEvents(List<int> keyManagerIds, DateTime forDateTime)
        {
            // The first half finds, for each controller and reader, the latest Key_Available or
            // Key_Unavailable event that names a user. The second half finds the latest status
            // event of any kind, with or without a user. Both join back to full rows on
            // controller, reader and time, so events sharing that latest time all return. UNION
            // merges a row found by both halves. A null keyManagerIds means all controllers.
            string sql = $@"SELECT {HardwareEventMap.SelectPropertiesWithAlias("he")}
FROM (
  SELECT
    ControllerId,
    Reader,
    MAX(EventTime) as EventTime
  FROM
    HardwareEvents
  WHERE
    EventId IN ({EventNumbers.Key_Available}, {EventNumbers.Key_Unavailable}) AND EventTime <= :forDateTime
    AND UserId IS NOT NULL
    AND UserId > 0
  GROUP BY
    ControllerId,
    Reader
) lastEvents
LEFT JOIN HardwareEvents he ON lastEvents.ControllerId = he.ControllerId
AND lastEvents.Reader = he.Reader
AND lastEvents.EventTIme = he.EventTime
{(keyManagerIds != null ? $"WHERE he.ControllerId IN ({string.Join(", ", keyManagerIds)})" : "")}
UNION
SELECT {HardwareEventMap.SelectPropertiesWithAlias("he")}
FROM (
  SELECT
    ControllerId,
    Reader,
    MAX(EventTime) as EventTime
  FROM
    HardwareEvents
  WHERE
    EventId IN ({EventNumbers.KMUnauthorizedPullOut}, {EventNumbers.Key_Available}, {EventNumbers.Key_Unavailable}, {EventNumbers.KMKeyInPLC}, {EventNumbers.KMKeyOutPLC}, {EventNumbers.KMStatusKeyIn}, {EventNumbers.KMStatusKeyOut})
    AND EventTime <= :forDateTime
  GROUP BY
    ControllerId,
    Reader
) lastEvents
LEFT JOIN HardwareEvents he ON lastEvents.ControllerId = he.ControllerId
AND lastEvents.Reader = he.Reader
AND lastEvents.EventTIme = he.EventTime
{(keyManagerIds != null ? $"WHERE he.ControllerId IN ({string.Join(", ", keyManagerIds)})" : "")}";

            var dbParams = new List<DbMapParameter> {
                new()
                {
                    Name = "forDateTime",
                    ParamType = DBManager.DbDateType,
                    Value = forDateTime
                }
            };

            return HardwareEventMap.SelectAllCustom(sql, dbParams);
        }

        /// <summary>
        /// Returns up to maxResults events that have a user and an Id above id, in ascending Id
        /// order. Passing the largest Id of one batch as id fetches the next batch. An empty
        /// filterKeyCodes array adds no Button clause.
        /// </summary>
        public static List<HardwareEvent> GetTheRestOfUserEvents(int id, int maxResults, int[] filterKeyCodes)
        {
            string SQL_order = $" ORDER BY Id ASC";
            string SQL_where = $"WHERE Id > {id} AND UserId > 0";

            if (filterKeyCodes.Length > 0)
                SQL_where += " AND Button NOT IN (" + string.Join(", ", filterKeyCodes) + ")";

            var theRestOfEvents = HardwareEventMap.SlicedSelectAllWhere(SQL_where + SQL_order, null, maxResults, 0);
            return theRestOfEvents;
        }

        /// <summary>
        /// The events a smart hub asks for: each filter of the request that is set (a controller,
        /// a place, an event id, a time bound) narrows the result; newest first.
        /// </summary>
        public static List<HardwareEvent> GetSmartHubHardwareEvents(DownloadHardwareEventsRequest request)
        {
            // Each filter stays off while it holds its unset value: 0 for the ids,
            // EventId.Undefined, or DateTime.MinValue. With no filters set, the WHERE is dropped
            // and all events are returned. Both time bounds are inclusive.
            var where = new List<string>();
            var dbParams = new List<DbMapParameter>();
            if (request.ControllerId > 0)
            {
                where.Add($"ControllerId = {DBManager.DbParamChar}controllerId");
                dbParams.Add(DBManager.MakeDbMapParameter("controllerId", System.Data.DbType.Int32, request.ControllerId));
            }
            if (request.PlaceId > 0)
            {
                where.Add($"PlaceId = {DBManager.DbParamChar}placeId");
                dbParams.Add(DBManager.MakeDbMapParameter("placeId", System.Data.DbType.Int32, request.PlaceId));
            }
            if (request.EventId != EventId.Undefined)
            {
                where.Add($"EventId = {DBManager.DbParamChar}eventId");
                dbParams.Add(DBManager.MakeDbMapParameter("eventId", System.Data.DbType.Int32, (int)request.EventId));
            }
            if (request.EventTimeFrom != DateTime.MinValue)
            {
                where.Add($"EventTime >= {DBManager.DbParamChar}fromTime");
                dbParams.Add(DBManager.MakeDbMapParameter("fromTime", DBManager.DbDateType, request.EventTimeFrom));
            }
            if (request.EventTimeTo != DateTime.MinValue)
            {
                where.Add($"EventTime <= {DBManager.DbParamChar}toTime");
                dbParams.Add(DBManager.MakeDbMapParameter("toTime", DBManager.DbDateType, request.EventTimeTo));
            }

            string SQL_where = (where.Count > 0 ? "WHERE " + string.Join(" AND ", where) : "") + " ORDER BY EventTime DESC, Id DESC";
            return HardwareEventMap.SelectAllWhere(SQL_where, dbParams);
        }

        /// <summary>
        /// Returns the latest Counters_Were_Reset event within the inclusive range, with Id
        /// breaking ties between events of the same time.
        /// </summary>
        public static HardwareEvent GetLastResetCounters(DateTime fromTime, DateTime toTime)
        {
            string SQL_where = $@"WHERE EventId = {EventNumbers.Counters_Were_Reset}
AND EventTime BETWEEN {DBManager.DbParamChar}fromTime AND {DBManager.DbParamChar}toTime
ORDER BY EventTime DESC, Id DESC";

            var dbParams = new List<DbMapParameter>
            {
                DBManager.MakeDbMapParameter("fromTime", DBManager.DbDateType, fromTime),
                DBManager.MakeDbMapParameter("toTime", DBManager.DbDateType, toTime)
            };

            var hardwareEvent = HardwareEventMap.SelectOneWhere(SQL_where, dbParams);
            return hardwareEvent;
        }

        /// <summary>
        /// Returns affected rows number, 0 if value was not changed
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int IgnoreInTA(int id, bool value)
        {
            // A missing event, or an id of zero or below (Select returns null for those), gives 0.
            // An unchanged value also gives 0 without writing, so 0 alone does not tell the two
            // cases apart.
            var hardwareEvent = Select(id);
            if (hardwareEvent == null)
                return 0;
            if (hardwareEvent.IgnoreInTA == value)
                return 0;
            hardwareEvent.IgnoreInTA = value;
            return Update(hardwareEvent);
        }

        /// <summary>
        /// Returns instance of HardwareEvent
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static HardwareEvent Select(int id)
        {
            // Ids of zero or below return null without querying the database.
            if (id <= 0)
                return null;
            return HardwareEventMap.Select(id);
        }

        /// <summary>
        /// Returns Id
        /// </summary>
        /// <param name="hardwareEvent"></param>
        /// <returns></returns>
        public static int Insert(HardwareEvent hardwareEvent)
        {
            return HardwareEventMap.Insert(hardwareEvent);
        }

        /// <summary>
        /// Returns affected rows number
        /// </summary>
        /// <param name="hardwareEvent"></param>
        /// <returns></returns>
        public static int Update(HardwareEvent hardwareEvent)
        {
            return HardwareEventMap.Update(hardwareEvent);
        }

        /// <summary>
        /// Returns affected rows number
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int Delete(int id)
        {
            HardwareEvent hardwareEvent = Select(id);
            if (hardwareEvent == null)
                return 0;
            // Only events whose source is EventSource.API are deleted. Any other source returns 0,
            // the same as a missing event.
            if (hardwareEvent.EventSource != EventSource.API)
                return 0;
            return HardwareEventMap.Delete(hardwareEvent);
        }
    }
}
