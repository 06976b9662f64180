/*
 * Marks controllers for places that have live accesses tied to given timetables, as of a revision
 * date. One SQL query picks, for each group and user, the newest access revision dated at or
 * before that date, then returns the distinct places of non-deleted, enabled accesses. If no
 * timetable id is given, the filter is left out and all timetables count. Each place id is loaded
 * through PlacesRepository, and places not found are dropped.
 */
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.Application.Services.ChangedControllerMarkers;

public class TimetablesControllerMarker : ControllerMarkerBase, IChangedControllerMarker
{
    private IMessageLog log = MessageLogFactory.GetMessageLogger();
    private DateTime _revisonDate;
    private string _timetableIds = string.Empty;

    /// <summary>
    /// An id of zero or below leaves the filter empty, which widens the query to all timetables.
    /// </summary>
    public TimetablesControllerMarker(int timetavbleId, DateTime revisonDate)
    {
        log.LogMessage(Message.Trace, "IN");
        if(timetavbleId > 0)
            _timetableIds = timetavbleId.ToString();
        _revisonDate = revisonDate;
        CollectAffectedControllers();
    }
    public TimetablesControllerMarker(List<int> timetavbleIds, DateTime revisonDate)
    {
        log.LogMessage(Message.Trace, "IN");
        if (timetavbleIds?.Count > 0)
            _timetableIds = string.Join(",", timetavbleIds);
        _revisonDate = revisonDate;
        CollectAffectedControllers();
    }
    public override void CollectAffectedControllers()
    {
        log.LogMessage(Message.Trace, "IN");        
        List<Place> places = GetTimetablePlaces();
        CollectControllersByPlace(places);
    }
    private List<Place> GetTimetablePlaces()
    {
        // The inner subquery finds each group's and user's latest RevisionDate not after
        // :revisionDate. The join then keeps only accesses from that exact revision.
        var query = String.Join("\n", new string[]
        {
        "SELECT DISTINCT a.Place",
        "FROM Accesses a",
        "JOIN AccessRevisions r",
        "    ON r.Id = a.AccessRevisionId",
        "    AND r.GroupId = a.AccessGroup",
        "    AND r.UserId = a.UserId",
        "JOIN (",
        "    SELECT GroupId,",
        "           UserId,",
        "           MAX(RevisionDate) AS RevisionDate",
        "    FROM AccessRevisions",
        "    WHERE RevisionDate <= :revisionDate",
        "    GROUP BY GroupId, UserId",
        ") d",
        "    ON d.GroupId = r.GroupId",
        "    AND d.UserId = r.UserId",
        "    AND d.RevisionDate = r.RevisionDate",
        "WHERE a.Deleted = 0",
        "AND a.DisableAccess = 0"
        });
        if(!string.IsNullOrEmpty(_timetableIds))
            query += $" AND a.Timetable IN ({_timetableIds})";

        query = DBManager.dbHelper.PrepareWhereClause(query);

        var paramList = new List<DbMapParameter>()
        {
            new DbMapParameter()
            {
                Name = "revisionDate",
                ParamType = DBManager.DbDateType,
                Value = _revisonDate
            }
        };

        List<Place> result = new();
        using (var cmd = DBManager.dbHelper.CreateCommand())
        {
            cmd.CommandText = query;
            foreach (DbMapParameter p in paramList)
            {
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = p.Name;
                parameter.DbType = p.ParamType;
                parameter.Value = p.Value;
                // Each parameter goes through the database helper before it is added to the
                // command.
                DBManager.dbHelper.PrepareParameter(ref parameter);
                cmd.Parameters.Add(parameter);
            }

            using (var reader = cmd.ExecuteReader())
            {
                while (reader.HasRows && reader.Read())
                {
                    // Null place ids are skipped, and DISTINCT keeps each place id to one row.
                    if (!reader.IsDBNull(0))
                    {
                        int placeId = reader.GetInt32(0);
                        var place = PlacesRepository.GetPlace(placeId);
                        if (place != null) result.Add(place);
                    }
                }
            }
        }

        return result;
    }
}
