/*
 * Reads and writes audit trace records. GetTrace turns its optional filters and a datatable search
 * box into SQL condition strings plus bound parameters, and ANDs them into one WHERE clause. It
 * then fetches a newest-first page through TraceMessageMap and flags rows that have detail
 * records. CreateTrace fills a TraceMessage and inserts it, while getTraceMessageDetails and
 * FindById read records back. For the id and action lists of GetTrace, null means no filter and an
 * empty list means match nothing.
 */
namespace Fentevo.Application.Repositories;

using Fentevo.Application.Services.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using FentevoLib.Definitions;
using FentevoLib.Logger;
using FentevoLib.Utils;

public class TraceRepository
{
    /// <summary>
    /// Holds one page of traces for a data table. All and Filtered carry the row-count estimate set
    /// at the end of GetTrace, not a counted total.
    /// </summary>
    public class SlicedTrace
    {
        public List<TraceMessage> Traces { get; set; } = new List<TraceMessage>();
        public int All { get; set; }
        public int Filtered { get; set; }
    }

    private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger();
    public static TraceMessage? FindById(int id)
    {
        var g = TraceMessageMap.Select(id);
        return g;
    }

    /// <summary>
    /// Filters are built in order: the datatable text filters first rewrite the service and action
    /// lists and add name, type and message conditions. The action, date, id, object-type and
    /// service conditions follow. The SimpleQuery branch can set userId and adminId to null along
    /// the way, which changes what the later id block adds.
    /// </summary>
    public static SlicedTrace GetTrace(List<int>? adminId = null, List<int>? userId = null,
      List<TraceAction>? traceAction = null, DateTime? dateFrom = null, DateTime? dateTo = null,
      List<KeyValuePair<string, List<int>>>? changedObjects = null, List<ServiceIds>? serviceIds = null, int offset = 0,
      int limit = 1000, TraceFilters? datatableFilters = null)
    {
      var slicedTrace = new SlicedTrace();
      var changed = false;
        // An id or action list that is given but empty can match nothing, so an empty page is
        // returned at once without querying. Since && binds tighter than ||, each pair is tested
        // on its own.
        if (adminId != null && adminId.Count == 0 || userId != null && userId.Count == 0 || traceAction != null && traceAction.Count == 0)
            return slicedTrace;

        // A zero limit becomes 100 and anything above 1000 is capped at 1000.
        if (limit == 0)
            limit = 100;
        if (limit > 1000)
            limit = 1000;

        var conditions = new List<string>();
        var parameters = new List<DbMapParameter>();

        if (datatableFilters != null)
        {
            if (datatableFilters.User != null)
            {
                var userIdFilters = new List<string>();
                // The name text is searched among admins unless only userId was given, and among
                // users unless only adminId was given. With neither list, both are searched and
                // the two conditions are ORed.
                if (adminId == null && userId == null || adminId != null)
                {
                    var adminIds = AdminsRepository.All().Where(a => a.LastAndFirstname.IndexOf(datatableFilters.User, StringComparison.CurrentCultureIgnoreCase) >= 0).Select(u => u.Id).ToList();
                    // A side with no name match contributes 1=0, so it adds no rows to the OR. For
                    // example, text matching admins 3 and 8 and no user gives "(AdminId IN (3, 8)
                    // OR UserId IN ... )" or, with no user match, "(AdminId IN (3, 8) OR 1=0)".
                    if (adminIds.Count > 0)
                        userIdFilters.Add($"AdminId IN ({string.Join(", ", adminIds)})");
                    else
                        userIdFilters.Add("1=0");
                }

                if (adminId == null && userId == null || userId != null)
                {
                    var usersIds = UsersRepository.GetAllUsers().Where(u => u.LastAndFirstName.IndexOf(datatableFilters.User, StringComparison.CurrentCultureIgnoreCase) >= 0).Select(u => u.Id).ToList();
                    if (usersIds.Count > 0)
                        userIdFilters.Add($"UserId IN ({string.Join(", ", usersIds)})");
                    else
                        userIdFilters.Add("1=0");
                }

                conditions.Add($"({string.Join(" OR ", userIdFilters)})");
            }

            if (datatableFilters.Service != null)
            {
                var filteredServiceIds = new List<ServiceIds>();
                // The service search keeps every ServiceIds member whose declared name contains
                // the text, ignoring case. A serviceIds list that was given is narrowed to those
                // matches; otherwise the matches replace it.
                foreach (var serviceId in Enum.GetValues(typeof(ServiceIds)).Cast<ServiceIds>().Distinct().ToList())
                {
                    if (serviceId.DeclaredName().IndexOf(datatableFilters.Service, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        filteredServiceIds.Add(serviceId);
                }

                if (serviceIds != null)
                {
                    serviceIds = serviceIds.Where(s => filteredServiceIds.Contains(s)).ToList();
                }
                else
                {
                    serviceIds = filteredServiceIds;
                }
            }

            if (datatableFilters.Action != null)
            {
                var filteredActionIds = new List<TraceAction>();
                // Actions are narrowed the same way. If no action name matches, traceAction ends
                // up empty and the action block below adds 1=0.
                foreach (var actionId in Enum.GetValues(typeof(TraceAction)).Cast<TraceAction>().Distinct().ToList())
                {
                    if (actionId.DeclaredName().IndexOf(datatableFilters.Action, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        filteredActionIds.Add(actionId);
                }

                if (traceAction != null)
                {
                    traceAction = traceAction.Where(a => filteredActionIds.Contains(a)).ToList();
                }
                else
                {
                    traceAction = filteredActionIds;
                }
            }

            if (datatableFilters.ObjectType != null)
            {
                // Object type and message searches are case-insensitive substring matches: both
                // sides are upper-cased, the text is wrapped in % wildcards and passed as a bound
                // parameter.
                var objVal =  "%" + datatableFilters.ObjectType.ToUpper() + "%";
                conditions.Add("UPPER(ObjectType) LIKE " + DBManager.DbParamChar + "objectType");
                parameters.Add(new DbMapParameter { Name = "objectType", ParamType = System.Data.DbType.String, Value = objVal });
            }

            if (datatableFilters.Message != null)
            {
                var mesVal = "%" + datatableFilters.Message.ToUpper() + "%";
                conditions.Add("UPPER(Message) LIKE " + DBManager.DbParamChar + "message");
                parameters.Add(new DbMapParameter { Name = "message", ParamType = System.Data.DbType.String, Value = mesVal });
            }
        }

    if (traceAction != null)
        {
            //Pominięcie akcji typu SimpleQuery (7) przy filtrowaniu loga, ale z zachowaniem logowania zmian na obiektach Administrator i User (te są rejestrowane z akcją typu SimpleQuery)
            if (traceAction.Contains(TraceAction.SimpleQuery))
            {
                string tmpFilterStr;
                // This stays empty when no id lists were given, so the other actions are then not
                // limited by user or admin.
                string otherActionsIdFilterStr = "";
                // With an id filter, SimpleQuery rows are matched by login rather than by id. Each
                // selected user or admin username is bound as a parameter and compared with
                // Message on User or Administrator rows. The AdminId/UserId condition is kept for
                // the other actions only; userId and adminId are then nulled, so it is not added
                // again further down for every row.
                if (userId != null || adminId != null)
                {
                    // For adminId [2] and userId [5, 9] this gives " AND (AdminId IN (2) OR UserId
                    // IN (5, 9))". A null list yields null, which is dropped before joining.
                    otherActionsIdFilterStr = " AND (" + string.Join(" OR ", new[] {
                        adminId != null ? $"AdminId IN ({String.Join(", ", adminId)})" : null,
                        userId != null ? $"UserId IN ({String.Join(", ", userId)})" : null }.Where(c => c != null)) + ")";
                    var tmpUserLogin = new List<string>();
                    var tmpAdminLogin = new List<string>();

                    if (userId != null)
                    {
                        foreach (var uid in userId)
                        {
                            // Parameter names carry a running index (userLogin0, userLogin1 and so
                            // on), so each bound username gets its own name.
                            var loginParam = $"userLogin{tmpUserLogin.Count}";
                            tmpUserLogin.Add(DBManager.DbParamChar + loginParam);
                            parameters.Add(new DbMapParameter { Name = loginParam, ParamType = System.Data.DbType.String, Value = UsersRepository.GetUser(uid).Username });
                        }

                        userId = null;
                    }

                    if (adminId != null)
                    {
                        foreach (var id in adminId)
                        {
                            var loginParam = $"adminLogin{tmpAdminLogin.Count}";
                            tmpAdminLogin.Add(DBManager.DbParamChar + loginParam);
                            // Each admin id has to exist in AdminsRepository.All(), since First
                            // throws when none matches.
                            parameters.Add(new DbMapParameter { Name = loginParam, ParamType = System.Data.DbType.String, Value = AdminsRepository.All().First(a => a.Id == id).Username });
                        }

                        adminId = null;
                    }

                    // An empty login list turns its half into 1=0, so only the other object type
                    // can match.
                    tmpFilterStr = string.Join(
                    "\n",
                    "(",
                    $"  Action = {((int)TraceAction.SimpleQuery).ToString()}",
                    "  AND (",
                    "    (",
                    "      ObjectType = 'Administrator' AND",
                    "      " + (tmpAdminLogin.Count > 0 ? $"Message IN ({string.Join(", ", tmpAdminLogin)})" : "1=0"),
                    "    ) OR (",
                    "      ObjectType = 'User' AND",
                    "      " + (tmpUserLogin.Count > 0 ? $"Message IN ({string.Join(", ", tmpUserLogin)})" : "1=0"),
                    "    )",
                    "  )",
                    ")");
                }
                else
                {
                    // Without id lists, every SimpleQuery row qualifies.
                    tmpFilterStr = $"Action = {((int)TraceAction.SimpleQuery).ToString()}";
                }

                // The remaining actions, held to the id filter, are ORed with the SimpleQuery
                // condition, so rows of either kind are returned.
                traceAction.Remove(TraceAction.SimpleQuery);

                if (traceAction.Count > 0)
                {
                    var tmpCond = $"((Action IN ({String.Join(", ", traceAction.Select(action => (int)action))}){otherActionsIdFilterStr}) OR " + tmpFilterStr + ")";
                    conditions.Add(tmpCond);
                }
                else
                {
                    conditions.Add(tmpFilterStr);
                }
            }
            else
            {
                //Normalne filtrowanie według akcji jesli SimpleQuery nie znajduje się na liście
                conditions.Add(traceAction.Count > 0 ? $"Action IN ({string.Join(", ", traceAction.Select(action => (int)action))})" : "1=0");
            }

            //Zmiana pola logu (TraceMessageDetail)
            if (traceAction.Contains(TraceAction.DataChanged))
            {
                // Asking for DataChanged later adds an EXISTS condition that requires at least one
                // detail row for every returned trace, whatever its action.
                changed = true;
            }
        }

    if (dateFrom != null)
    {
        // The lower bound is inclusive of dateFrom itself.
        conditions.Add("Time >= :dateFrom");
        parameters.Add(new DbMapParameter
        { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom });
    }

    if (dateTo != null)
    {
        // The upper bound is midnight after dateTo's day, compared with <. Any time on that day is
        // therefore included, and the time part of dateTo is ignored.
        conditions.Add("Time < :dateTo");
        parameters.Add(new DbMapParameter
        { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo.Value.Date.AddDays(1) });
    }

    // This block still sees the original lists only when the SimpleQuery branch did not clear
    // them. Admin and user ids are ORed, so a row matching either list passes.
    if (adminId != null || userId != null)
    {
        var tmp = new List<string>();
        if (adminId != null)
        {
            tmp.Add($"AdminId IN ({String.Join(", ", adminId)})");
        }

        if (userId != null)
        {
            tmp.Add($"UserId IN ({String.Join(", ", userId)})");
        }

        conditions.Add("(" + string.Join(" OR ", tmp) + ")");
    }

    if (changedObjects != null)
    {
        var tmp = new List<string>();
        foreach (var changedObject in changedObjects)
        {
            // Each object type is bound as a parameter named p_ plus its key. An empty id list
            // matches every object of that type, and all entries are ORed together.
            var pname = $"p_{changedObject.Key}";
            if (changedObject.Value.Count > 0)
                tmp.Add($"(ObjectType = :{pname} AND ObjectId IN ({String.Join(", ", changedObject.Value)}))");
            else
                tmp.Add($"ObjectType = :{pname}");
            parameters.Add(new DbMapParameter { Name = pname, ParamType = System.Data.DbType.String, Value = changedObject.Key });
        }

        conditions.Add("(" + string.Join(" OR ", tmp) + ")");
    }

    if (serviceIds != null && serviceIds.Count > 0)
    {
        var tmp = new List<string>();
        foreach (var serviceId in serviceIds)
        {
            // Services are compared as plain integers and ORed.
            tmp.Add($"ServiceId = {(int)serviceId}");
        }

        conditions.Add("(" + string.Join(" OR ", tmp) + ")");
    }

    if (changed)
    {
        conditions.Add($"EXISTS (SELECT 1 FROM tracemessagedetails WHERE tracemessagedetails.TraceMessageMasterId = tracemessages.Id)");
    }

    // All conditions are ANDed; with none at all, the select is unrestricted.
    var sqlConditions = conditions.Count > 0 ? "WHERE " + string.Join("\nAND ", conditions) : "";

    var order = " ORDER BY Id DESC";

    // Rows come back by descending Id, newest inserts first, with limit and offset choosing the
    // slice.
    var tracesQuery = TraceMessageMap.SlicedSelectAllWhere(sqlConditions + order, parameters, limit, offset);
    slicedTrace.Traces = tracesQuery;

    foreach (var tm in tracesQuery)
    {
        // The stored ObjectType is a simple class name, resolved against every loaded assembly.
        // The first type with that name wins. Only IDiffableFentevoObject types are checked for
        // details.
        var type = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == tm.ObjectType);
        // Types not found by name, or not implementing IDiffableFentevoObject, are never flagged.
        if (type != null)
        {
            if (typeof(IDiffableFentevoObject).IsAssignableFrom(type))
            {
                var details = TraceMessageDetailMap.SelectOneWhere(
                    $"WHERE EXISTS (SELECT 1 FROM tracemessagedetails WHERE tracemessagedetails.TraceMessageMasterId = {tm.Id}) ORDER BY Id", null);
                // The flag is set when some detail row refers to this trace's Id; otherwise it is
                // left as it was.
                if (details != null)
                {
                    tm.HasTraceMessageDetail = true;
                }
            }
        }
    }

            // A full page reports offset plus twice the limit, so a pager sees at least one more
            // page. For example, offset 200 and limit 100 with 100 rows gives 400. A shorter page
            // reports the number of rows it returned.
            slicedTrace.Filtered = tracesQuery.Count < limit ? tracesQuery.Count : offset + limit * 2;
            // All is given the same value as Filtered.
            slicedTrace.All = slicedTrace.Filtered;

      return slicedTrace;
    }

    /// <summary>
    /// Time is taken from the local server clock. ObjectType stores only type.Name, which GetTrace
    /// later matches by simple name. The date parameters are written only when supplied; callers
    /// that leave out the trailing arguments write a master trace with no address.
    /// </summary>
    public static void CreateTrace(
      int adminId,
      int UserId,
      ServiceCallerTypes callerType,
      ServiceIds serviceId,
      TraceAction action,
      Type type,
      int objectId,
      string Message,
      ServiceTraceTypes traceType = ServiceTraceTypes.Master,
      DateTime? dateParamFrom = null,
      DateTime? dateParamTo = null,
      string remoteIP = null,
      string referer = null
    )
    {
        var tm = new TraceMessage();
      tm.AdminId = adminId;
      tm.UserId = UserId;
      tm.CallerType = callerType;
      tm.Action = action;
      // changedObjects keys in GetTrace are compared with this simple name by equality, so they
      // have to be simple type names too.
      tm.ObjectType = type.Name;
      tm.ObjectId = objectId;
      tm.Time = DateTime.Now;
      tm.Message = Message;
      tm.ServiceId = serviceId;
      tm.RemoteAddress = remoteIP;
      tm.TraceType = traceType;
      tm.Referer = referer;

      if (dateParamFrom != null)
        tm.DateParamFrom = (DateTime)dateParamFrom;
      if (dateParamTo != null)
        tm.DateParamTo = (DateTime)dateParamTo;

      TraceMessageMap.Insert(tm);
    }

    /// <summary>
    /// Returns the detail rows of one master trace. The integer id is placed directly into the SQL,
    /// and there is no ORDER BY, so row order is left to the database.
    /// </summary>
    public static List<TraceMessageDetail> getTraceMessageDetails(int traceMessageMasterId)
    {
      return TraceMessageDetailMap.SelectAllWhere($"WHERE TraceMessageMasterId = {traceMessageMasterId}", null);
    }
}
