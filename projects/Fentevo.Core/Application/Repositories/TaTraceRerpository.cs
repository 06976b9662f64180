/*
 * Writes and reads the time-and-attendance edit history, which is kept in two tables. Add inserts
 * the master row first, because the id it returns links each detail row to its master, and then
 * inserts one detail row per changed property. GetByUsers does the reverse: it maps each matching
 * master row back to a TAChangeInfo and loads its details with a separate query per trace. The two
 * methods share no state; TaTraceMasterId is the only link between the tables.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// History of time-and-attendance edits: one TaTrace row per change and one TaTraceDetail row
    /// per changed property.
    /// </summary>
    public class TaTraceRerpository
    {
        /// <summary>Stores the change with its details and returns the trace id.</summary>
        public static int Add(TAChangeInfo info)
        {
            // An unset ActionTime (DateTime.MinValue, the default of a DateTime) is replaced by
            // the local current time, so callers may leave it out.
            var trace = new TaTrace
            {
                EditorAdminId = info.EditorAdmin,
                EditorUserId = info.EditorUser,
                CallerType = info.CallerType,
                ActionTime = info.ActionTime == DateTime.MinValue ? DateTime.Now : info.ActionTime,
                ChangeAction = info.ChangeAction,
                RemoteAddress = info.RemoteAddress,
                UserId = info.UserId,
                DateFrom = info.DateFrom,
                DateTo = info.DateTo,
                Notes = info.Notes,
            };
            // The master must be inserted before the details, because the id it returns becomes
            // TaTraceMasterId on every detail row.
            int id = TaTraceMap.Insert(trace);
            // A null Details list counts as empty, so a change without details stores only its
            // master row.
            foreach (var detail in info.Details ?? new List<TaChangeInfoDetail>())
            {
                TaTraceDetailMap.Insert(new TaTraceDetail
                {
                    TaTraceMasterId = id,
                    ChangedProperty = detail.ChangedProperty,
                    OldValue = detail.OldValue,
                    NewValue = detail.NewValue,
                });
            }
            return id;
        }

        /// <summary>The changes of these users whose period overlaps [from, to], newest first.</summary>
        public static List<TAChangeInfo> GetByUsers(List<int> userIds, DateTime from, DateTime to)
        {
            var result = new List<TAChangeInfo>();
            // With no ids there is nothing to put in the IN list, so no query runs and an empty
            // list is returned.
            if (userIds == null || userIds.Count == 0) return result;

            // The int ids are joined into the IN list, so ids 3 and 7 give "UserId IN (3,7)",
            // while both dates are bound as parameters. A trace matches when its DateFrom..DateTo
            // touches from..to at any point: a trace of days 1–10 matches a query of days 10–20.
            var traces = TaTraceMap.SelectAllWhere("WHERE UserId IN (" + string.Join(",", userIds.Select(id => id.ToString())) + ") AND DateFrom <= :dateTo AND DateTo >= :dateFrom ORDER BY ActionTime DESC",
                new List<DbMapParameter>
                {
                    new DbMapParameter { Name = "dateTo", ParamType = DbType.DateTime, Value = to },
                    new DbMapParameter { Name = "dateFrom", ParamType = DbType.DateTime, Value = from },
                });
            foreach (var trace in traces)
            {
                var info = new TAChangeInfo
                {
                    ChangeAction = trace.ChangeAction,
                    Notes = trace.Notes,
                    EditorAdmin = trace.EditorAdminId,
                    EditorUser = trace.EditorUserId,
                    CallerType = trace.CallerType,
                    ActionTime = trace.ActionTime,
                    RemoteAddress = trace.RemoteAddress,
                    UserId = trace.UserId,
                    DateFrom = trace.DateFrom,
                    DateTo = trace.DateTo,
                };
                // Details are read with one query per trace, keyed by the trace's Id; that Id is
                // not copied into the returned TAChangeInfo.
                info.Details = TaTraceDetailMap.SelectAllWhere("WHERE TaTraceMasterId = :id",
                        new List<DbMapParameter> { new DbMapParameter { Name = "id", ParamType = DbType.Int32, Value = trace.Id } })
                    .Select(d => new TaChangeInfoDetail { ChangedProperty = d.ChangedProperty, OldValue = d.OldValue, NewValue = d.NewValue })
                    .ToList();
                result.Add(info);
            }
            return result;
        }
    }
}
