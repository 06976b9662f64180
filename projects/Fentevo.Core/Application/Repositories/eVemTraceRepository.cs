/*
 * Reads and writes trace records kept in the EVemTraces table, where summary traces may own detail
 * traces through MasterId. GetPaged builds a paged, filtered listing: GetColumnFilterSql turns
 * each per-column search into a WHERE fragment and adds any bound parameters to a shared list.
 * That list then serves both a count query and a page query built from one FROM/JOIN definition.
 * The write path goes through SaveTraceMessage, which fills a trace from the session and arguments
 * under a write lock and passes it to Create. The other getters are thin wrappers over
 * EVemTraceMap queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Access eVem trace log
    /// </summary>
    public class eVemTraceRepository
    {
        /// <summary>
        /// Load all eVemTraces from database
        /// </summary>
        /// <returns></returns>
        public static List<EVemTrace> GetAll()
        {
            // Returns every row, summaries and details alike, with no filtering or ordering added
            // here.
            return EVemTraceMap.SelectAll();
        }

        /// <summary>
        /// Load eVemTraces from database in paginated format
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <param name="numberOfColumns"></param>
        /// <param name="pagingParams"></param>
        /// <param name="totalAll"></param>
        /// <param name="totalFiltered"></param>
        /// <returns></returns>
        public static List<EVemTrace> GetPaged(int offset, int limit, int numberOfColumns, Dictionary<string, string> pagingParams, out int totalAll, out int totalFiltered)
        {
            // The filter list and the parameter list are filled together, so each fragment's
            // placeholders have matching entries in the parameters used by both commands below.
            List<EVemTrace> traces = new List<EVemTrace>();
            List<string> filters = new List<string>();
            List<DbMapParameter> sqlParameters = new List<DbMapParameter>();
            string sqlQueryDefinition;

            //Prepare where clause filter
            for (int idx = 0; idx < numberOfColumns; idx++)
            {
                // A column is filtered only when both its data property name and its search text
                // are present under the same index; if either key is missing, that column is
                // skipped.
                if (pagingParams.TryGetValue("mDataProp_" + idx, out string columnFilterName)
                    && pagingParams.TryGetValue("sSearch_" + idx, out string columnFilter))
                {
                    // An empty result is dropped so no stray AND is joined in. The default branch
                    // never returns empty; it returns an always-true condition instead.
                    string columnFilterSql = GetColumnFilterSql(sqlParameters, columnFilterName, columnFilter);
                    if (!string.IsNullOrEmpty(columnFilterSql)) filters.Add(columnFilterSql);
                }
            }

            //Sql object definition - used for select query and count query
            sqlQueryDefinition = string.Join("\n", new string[] {
                "FROM EVemTraces t",
                "JOIN (",
                "  SELECT filteredTraces." + DBManager.IQC + "FilteredId" + DBManager.IQC + " AS \"FilteredId\", MAX(filteredTraces." + DBManager.IQC + "Caller" + DBManager.IQC + ") AS \"Caller\" FROM (",
                "    SELECT CASE WHEN filteringTrace.MasterId IS NOT NULL AND filteringTrace.MasterId > 0 THEN filteringTrace.MasterId ELSE filteringTrace.Id END AS \"FilteredId\"," ,
                "           CASE WHEN filteringTrace.CallerType = " + ((int)ServiceCallerTypes.Admin).ToString() + " THEN " + DBManager.dbHelper.CreateConcat(new string[]{ "filterAdmin.Lastname", "' '", "filterAdmin.Name" }) + " ELSE",
                "           CASE WHEN filteringTrace.CallerType = " + ((int)ServiceCallerTypes.User).ToString() + " THEN " + DBManager.dbHelper.CreateConcat(new string[]{ "filterUser.Lastname", "' '", "filterUser.Firstname" }),
                "           END END AS \"Caller\"",
                "    FROM EVemTraces filteringTrace",
                "    LEFT JOIN Administrators filterAdmin ON filterAdmin.Id = filteringTrace.AdminId",
                "    LEFT JOIN Users filterUser ON filterUser.Id = filteringTrace.UserId",
                (filters.Count > 0 ? "   WHERE " + string.Join(" AND ", filters) : string.Empty),
                "  ) filteredTraces",
                "  GROUP BY filteredTraces." + DBManager.IQC + "FilteredId" + DBManager.IQC,
                ") filteredWithDetails ON t.Id = filteredWithDetails." + DBManager.IQC + "FilteredId" + DBManager.IQC
            });

            //Get total count of eVemTraces
            totalAll = EVemTraceMap.Count("WHERE TraceType = " + ((int)ServiceTraceTypes.Summary).ToString(), null);

            //Get count of filtered eVemTraces
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // The inner query maps each matching row to its master id, or to its own id when
                // MasterId is null or not above 0. GROUP BY then collapses these to one row per
                // root. A detail row that matches the filters therefore brings its master into the
                // listing, and this count counts those roots. MAX picks one caller name per group.
                command.CommandText = DBManager.dbHelper.PrepareWhereClause("SELECT count(*) " + sqlQueryDefinition);
                // The count and page commands each need their own DbParameter objects, so the same
                // list is copied into each command.
                if (sqlParameters != null && sqlParameters.Count > 0)
                {
                    foreach (DbMapParameter parameter in sqlParameters)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = parameter.Name;
                        param.DbType = parameter.ParamType;
                        param.Value = parameter.Value;
                        // PrepareParameter runs after Name, DbType and Value are set and may
                        // change the parameter by reference before it is added.
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }
                // totalFiltered comes from the joined, grouped query. totalAll above only counts
                // Summary rows with no filters, so the two figures use different rules.
                totalFiltered = Convert.ToInt32(command.ExecuteScalar());
            }

            //Select eVemTraces
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //Define query with limit and offset
                command.CommandText = DBManager.dbHelper.PrepareWhereClause(
                    "SELECT " + EVemTraceMap.SelectPropertiesWithAlias("t") + ", " +
                    "CASE WHEN EXISTS (SELECT * FROM EVemTraces WHERE MasterId = t.Id) THEN 1 ELSE 0 END AS \"HasDetails\", " +
                    "filteredWithDetails." + DBManager.IQC + "Caller" + DBManager.IQC + " " +
                    sqlQueryDefinition + " ORDER BY t.Time DESC, t.Id DESC"
                );
                // Ordering by Time and then Id, both descending, gives a stable order before
                // offset and limit cut the page, even when several traces share a timestamp.
                command.CommandText = DBManager.dbHelper.AddOffsetLimitClauses(command.CommandText, limit, offset);

                //Apply sql parameters
                if (sqlParameters != null && sqlParameters.Count > 0)
                {
                    // Same parameter copy as in the count command; the page query uses the same
                    // placeholders through sqlQueryDefinition.
                    foreach (DbMapParameter parameter in sqlParameters)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = parameter.Name;
                        param.DbType = parameter.ParamType;
                        param.Value = parameter.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        command.Parameters.Add(param);
                    }
                }

                // One fresh EVemTrace is built per row; the variable is only reused as a holder.
                EVemTrace traceFromReader;
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.Default))
                {
                    // Columns 0 to 11 are read by position. They must match the column order
                    // produced by SelectPropertiesWithAlias, as the trailing column-name comments
                    // show.
                    while (reader.HasRows && reader.Read())
                    {
                        traceFromReader = new EVemTrace();

                        // Each field is set only when its column is non-null, so a null column
                        // leaves the EVemTrace default in place.
                        if (!reader.IsDBNull(0)) traceFromReader.Id = reader.GetInt32(0); //EVemTrace.ID
                        if (!reader.IsDBNull(1)) traceFromReader.TraceAction = (EVemTraceAction)reader.GetInt32(1); //EVemTrace.TRACE_ACTION
                        if (!reader.IsDBNull(2)) traceFromReader.Time = reader.GetDateTime(2); //EVemTrace.TIME
                        if (!reader.IsDBNull(3)) traceFromReader.Message = reader.GetString(3); //EVemTrace.MESSAGE
                        if (!reader.IsDBNull(4)) traceFromReader.CallerType = (ServiceCallerTypes)reader.GetInt32(4); //EVemTrace.CLLR_TYPE
                        if (!reader.IsDBNull(5)) traceFromReader.ObjectId = reader.GetInt32(5); //EVemTrace.OBJT_ID
                        if (!reader.IsDBNull(6)) traceFromReader.AdminId = reader.GetInt32(6); //EVemTrace.ADMN_ID
                        if (!reader.IsDBNull(7)) traceFromReader.UserId = reader.GetInt32(7); //EVemTrace.USER_ID
                        if (!reader.IsDBNull(8)) traceFromReader.DateParamFrom = reader.GetDateTime(8); //EVemTrace.DTE_SRCH_FM
                        if (!reader.IsDBNull(9)) traceFromReader.DateParamTo = reader.GetDateTime(9); //EVemTrace.DTE_SRCH_TO
                        // TraceType is cast straight from the stored integer. An integer with no
                        // named member still becomes an enum value without error.
                        if (!reader.IsDBNull(10)) traceFromReader.TraceType = (ServiceTraceTypes)reader.GetInt32(10); //EVemTrace.TYPE
                        if (!reader.IsDBNull(11)) traceFromReader.MasterId = reader.GetInt32(11); //EVemTrace.MSTR_ID

                        //Calculated fields
                        if (!reader.IsDBNull(12)) traceFromReader.HasDetails = reader.GetInt32(12) > 0;
                        // Caller is null when the CASE matches neither the Admin nor the User
                        // caller type, or when the joined person row is missing. Such rows are
                        // shown as "SYSTEM", and the Caller filter's SYSTEM branch matches that
                        // label.
                        if (!reader.IsDBNull(13)) traceFromReader.Caller = reader.GetString(13); else traceFromReader.Caller = "SYSTEM";

                        // Rows are added in reader order, so the list keeps the descending Time/Id
                        // order from the query.
                        traces.Add(traceFromReader);
                    }
                }
            }
            // An empty list is returned when the page has no rows, for example when offset is
            // beyond totalFiltered.
            return traces;
        }

        /// <summary>
        /// Load detail traces for specified master trace
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        public static List<EVemTrace> GetDetails(int masterId)
        {
            // Both values are integers, so formatting them into the SQL text cannot change its
            // structure. A master with no details yields an empty list.
            return EVemTraceMap.SelectAllWhere("WHERE TraceType = " + ((int)ServiceTraceTypes.Detail).ToString() + " AND MasterId = " + masterId.ToString(), null);
        }

        /// <summary>
        /// Load the last eVemTrace of each eVemAction
        /// </summary>
        /// <returns></returns>
        public static List<EVemTrace> GetLastOfEachType()
        {
            // The subquery finds the latest Time for each TraceAction, and the join brings back
            // the full rows at that time. If two traces of one action share that exact Time, both
            // are returned.
            string sql = string.Join
            (
                "\n",
                new string[]
                {
                    "SELECT " + EVemTraceMap.SelectPropertiesWithAlias("t"),
                    "FROM EVemTraces t",
                    "JOIN (",
                    "   SELECT TraceAction, MAX(Time) AS Time",
                    "   FROM EVemTraces",
                    "   GROUP BY TraceAction",
                    ") lastActions ON lastActions.TraceAction = t.TraceAction AND lastActions.Time = t.Time"
                }
            );

            // No parameters are passed because the SQL has no placeholders.
            return EVemTraceMap.SelectAllCustom(sql, null);
        }

        /// <summary>
        /// Load eVemTraces for requested action and id
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static List<EVemTrace> GetForDocument(int documentId, EVemTraceAction action)
        {
            // The first branch selects traces of the given action on the given object. The second
            // adds the masters of such traces, so a detail trace for the document also brings in
            // its summary. For example, a detail with action A, object 7 and MasterId 12 returns
            // itself plus trace 12.
            string sql = string.Join
            (
                "\n",
                new string[]
                {
                    "WHERE (",
                    "  TraceAction = " + ((int)action).ToString() + " AND",
                    "  ObjectId = " + documentId.ToString(),
                    ") OR (",
                    "  Id IN (",
                    "    SELECT MasterId FROM EVemTraces WHERE ( TraceAction = " + ((int)action).ToString() + " AND ObjectId = " + documentId.ToString() + " )",
                    "  )",
                    ")"
                }
            );
            // The SQL text starts with WHERE, as SelectAllWhere is also called with a WHERE
            // fragment elsewhere in this class.
            return EVemTraceMap.SelectAllWhere(sql, null);
        }

        /// <summary>
        /// Save history into persist storage (this method is lock protected)
        /// </summary>
        /// <param name="action"></param>
        /// <param name="message"></param>
        /// <param name="objectId"></param>
        /// <param name="dateParamFrom"></param>
        /// <param name="dateParamTo"></param>
        /// <param name="sessionData"></param>
        public static int SaveTraceMessage(EVemTraceAction action, string message, int objectId, DateTime? dateParamFrom, DateTime? dateParamTo, Session sessionData)
        {
            // A plain call records a Summary trace with MasterId 0. GetPaged then treats it as its
            // own root, since MasterId is not above 0.
            return SaveTraceMessage(action, message, objectId, dateParamFrom, dateParamTo, ServiceTraceTypes.Summary, 0, sessionData);
        }

        /// <summary>
        /// Save eVemTrace into persist storage (this method is lock protected)
        /// </summary>
        /// <param name="action"></param>
        /// <param name="message"></param>
        /// <param name="objectId"></param>
        /// <param name="paramFrom"></param>
        /// <param name="paramTo"></param>
        /// <param name="traceType"></param>
        /// <param name="masterId"></param>
        /// <param name="sessionData"></param>
        public static int SaveTraceMessage(EVemTraceAction action, string message, int objectId, DateTime? paramFrom, DateTime? paramTo, ServiceTraceTypes traceType, int masterId, Session sessionData)
        {
            //This ensures that all trace inserts are made in a fifo order 
            //This means that the main thread will wait for the trace to be saved
            using (LockManager.Locker.WriteLock())
            {
                // The trace is built and inserted entirely inside the lock, so the returned Id
                // belongs to the row this call inserted.
                EVemTrace trace = new EVemTrace();

                //Determine caller type
                if (sessionData == null) {
                    // With no session the trace gets System as its caller type and no AdminId or
                    // UserId. Its caller name then reads as "SYSTEM" in the paged listing.
                    trace.CallerType = ServiceCallerTypes.System;
                } else if (sessionData.SessionType == SessionTypes.Admin && sessionData.Admin != null) {
                    // Only the matching id is set for the session type; the other id keeps its
                    // default value.
                    trace.AdminId = sessionData.Admin.Id;
                    trace.CallerType = ServiceCallerTypes.Admin;
                } else if (sessionData.SessionType == SessionTypes.User && sessionData.User != null) {
                    trace.UserId = sessionData.User.Id;
                    trace.CallerType = ServiceCallerTypes.User;
                } else {
                    // This is reached when the session's type is neither Admin nor User, or when
                    // the Admin or User object for its type is null. The exception leaves the
                    // using block, so the write lock is still released.
                    throw new Exception("eBolServices.SaveTraceMessage called with empty session! SessionType = " + sessionData.SessionType.ToString());
                }

                //Map and insert eVemTrace
                trace.TraceAction = action;
                // Message is passed through the Truncate extension with 253 before storing.
                trace.Message = message.Truncate(253);
                trace.ObjectId = objectId;
                // Missing date parameters are stored as DateTime.MinValue, not null, so date
                // filters see that value for traces saved without dates.
                trace.DateParamFrom = paramFrom ?? DateTime.MinValue;
                trace.DateParamTo = paramTo ?? DateTime.MinValue;
                trace.TraceType = traceType;
                trace.MasterId = masterId;
                // Local time is recorded. The paged Time filter compares against locally parsed
                // day boundaries.
                trace.Time = DateTime.Now;

                // Create writes the generated key back into trace.Id, which is why the id is read
                // only after this call.
                Create(trace);
                return trace.Id;
            }
        }

        /// <summary>
        /// Create new eVemTrace in persist storage
        /// </summary>
        /// <param name="trace"></param>
        private static void Create(EVemTrace trace)
        {
            // The value returned by Insert is taken as the new row's key and stored on the object
            // passed in.
            trace.Id = EVemTraceMap.Insert(trace);
        }

        /// <summary>
        /// Prepare column where clause by filter
        /// </summary>
        /// <param name="sqlParameters"></param>
        /// <param name="columnFilterName"></param>
        /// <param name="columnFilter"></param>
        /// <returns></returns>
        private static string GetColumnFilterSql(List<DbMapParameter> sqlParameters, string columnFilterName, string columnFilter)
        {
            // Every branch returns a fragment written against the filteringTrace columns or the
            // filterAdmin and filterUser joins of the inner query in GetPaged.
            string filter = string.Empty;
            switch (columnFilterName)
            {
                // A parsed day D becomes the half-open range from D to D plus one day. A value
                // with a time part starts the range at that time instead of midnight. Text that
                // does not parse adds no filter.
                case "Time":
                    if (DateTime.TryParse(columnFilter, out DateTime timeLocal))
                    {
                        // AddDays(1) gives the exclusive upper bound, so the whole day is covered
                        // without an end-of-day timestamp.
                        DateTime toDate = timeLocal.AddDays(1);
                        filter = "Time >= " + DBManager.DbParamChar + "timeFrom AND Time < " + DBManager.DbParamChar + "timeTo";
                        sqlParameters.Add(new DbMapParameter() { Name = "timeFrom", ParamType = DBManager.DbDateType, Value = timeLocal });
                        sqlParameters.Add(new DbMapParameter() { Name = "timeTo", ParamType = DBManager.DbDateType, Value = toDate });
                    }
                    break;
                // The search text is matched, ignoring case, as a substring of each enum member's
                // declared name. The integer values of the matching members are then written into
                // the IN list.
                case "TraceAction":
                    List<EVemTraceAction> traceActions = new List<EVemTraceAction>();
                    foreach (EVemTraceAction action in Enum.GetValues(typeof(EVemTraceAction)))
                    {
                        if (action.DeclaredName().ToUpper().Contains(columnFilter.ToUpper())) traceActions.Add(action);
                    }
                    // When nothing matches, "TraceAction <> TraceAction" is false for every row,
                    // so the search yields no results instead of being ignored.
                    if (traceActions.Count > 0) filter+="TraceAction IN (" + string.Join(", ", traceActions.Select(a => (int)a)) + ")";
                    else filter += "TraceAction <> TraceAction";
                    break;
                // DateParamFrom and DateParamTo are each one-sided bounds, so searching both
                // columns returns traces whose stored range lies within the two dates.
                case "DateParamFrom":
                    if (DateTime.TryParse(columnFilter, out DateTime from))
                    {
                        filter = "DateParamFrom >= " + DBManager.DbParamChar + "dateFrom";
                        sqlParameters.Add(new DbMapParameter() { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = from });
                    }
                    break;
                case "DateParamTo":
                    if (DateTime.TryParse(columnFilter, out DateTime to))
                    {
                        filter = "DateParamTo <= " + DBManager.DbParamChar + "dateTo";
                        sqlParameters.Add(new DbMapParameter() { Name = "dateTo", ParamType = DBManager.DbDateType, Value = to });
                    }
                    break;
                // The pattern and the column are both uppercased, making the LIKE ignore case. The
                // search text is bound as a parameter and wrapped in % for a contains match.
                case "Message":
                    filter += "upper(Message) LIKE " + DBManager.DbParamChar + "messageFilter";
                    sqlParameters.Add(new DbMapParameter() { Name = "messageFilter", ParamType = DbType.String, Value = "%" + columnFilter.ToUpper() + "%" });
                    break;
                // One callerFilter parameter is used for all four name columns, matching either
                // name part of an admin or of a user.
                case "Caller":
                    filter +=
                    string.Join(
                        "\n",
                        new string[] {
                            "(upper(filterAdmin.Lastname) LIKE " + DBManager.DbParamChar + "callerFilter OR",
                            "upper(filterAdmin.Name) LIKE " + DBManager.DbParamChar + "callerFilter OR",
                            "upper(filterUser.Lastname) LIKE " + DBManager.DbParamChar + "callerFilter OR",
                            "upper(filterUser.Firstname) LIKE " + DBManager.DbParamChar + @"callerFilter",
                            ("SYSTEM".Contains(columnFilter.ToUpper()) ? "OR (filterAdmin.Id IS NULL AND filterUser.Id IS NULL)" : string.Empty),
                            ")"
                        }
                    );
                    // The parameter is added once even though the fragment uses it four times. Any
                    // search text that is a substring of "SYSTEM" also matches traces with neither
                    // an admin nor a user row.
                    sqlParameters.Add(new DbMapParameter() { Name = "callerFilter", ParamType = DbType.String, Value = "%" + columnFilter.ToUpper() + "%" });
                    break;
                default:
                    // An unknown column gives the always-true "1<>0", so the fragment is never
                    // empty for such columns and does not narrow the results.
                    filter += "1<>0";
                    break;
            }
            return filter;
        }
    }
}
