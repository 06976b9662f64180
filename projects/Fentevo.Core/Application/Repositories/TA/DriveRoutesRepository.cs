/*
 * Reads and writes users' drive routes (DriveRouteSet headers) and their legs (DriveRouteData
 * rows) through DriveRouteSetMap and DriveRouteDataMap. Each query is a WHERE clause whose
 * placeholders carry the DBManager.DbParamChar prefix, paired with a DbMapParameter list whose
 * names match those placeholders. All six route-header queries sort by ValidFrom, then
 * RouteStatus, then Id, all descending. The "valid on day" lookups return one route and the "for
 * user" lookups return all matching routes. UpdateUserDriveRoute merges an edited route and its
 * full leg list into what is stored. RemoveDriveRouteAndData deletes a route's legs before the
 * route itself.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using System.Data;
using System.Linq;

namespace Fentevo.Application.Repositories.TA
{
    public class DriveRoutesRepository
    {
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Loads one route header by primary key. UpdateUserDriveRoute uses a null result here to
        /// choose between updating and inserting.
        /// </summary>
        public static DriveRouteSet? GetDriveRoute(int id)
        {
            var driveRouteSet = DriveRouteSetMap.Select(id);
            return driveRouteSet;
        }

        /// <summary>
        /// The route of any type that took effect most recently on or before the date (the one the
        /// time attendance counts drives by), or null if none has started yet.
        /// </summary>
        public static DriveRouteSet? GetDriveRouteValidOnDay(int userId, DateTime date)
        {
            // ValidFrom <= forDate keeps routes that start on the date itself. The sort decides
            // which row is meant: latest ValidFrom first, then higher RouteStatus, then higher Id.
            // For example, of two routes both valid from 1 March with statuses 1 and 2, the
            // status-2 route comes first.
            var whereClause =
$@"Where UserId={DBManager.DbParamChar}userId
AND ValidFrom <={DBManager.DbParamChar}forDate
ORDER BY ValidFrom DESC, RouteStatus DESC, Id DESC";

            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name=$"userId", ParamType=DbType.Int32, Value=userId },
                new DbMapParameter{ Name=$"forDate", ParamType=DBManager.DbDateType, Value=date },
            };

            return DriveRouteSetMap.SelectOneWhere(whereClause, param);
        }

        /// <summary>
        /// Every route of the user, of any type and status, newest ValidFrom first.
        /// </summary>
        public static List<DriveRouteSet> GetDriveRoutesForUser(int userId)
        {
            // There is no date condition, so routes whose ValidFrom lies in the future are
            // included too.
            var whereClause =
$@"Where UserId={DBManager.DbParamChar}userId
ORDER BY ValidFrom DESC, RouteStatus DESC, Id DESC";

            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name=$"userId", ParamType=DbType.Int32, Value=userId },
            };

            return DriveRouteSetMap.SelectAllWhere(whereClause, param);
        }

        /// <summary>
        /// Same lookup narrowed to one RouteType. The enum goes to the database as an Int32, so the
        /// column is compared with the enum's integer value.
        /// </summary>
        public static DriveRouteSet? GetDriveRouteValidOnDay(int userId, DateTime date, DriveRouteTypes routeType)
        {
            var whereClause =
$@"Where UserId={DBManager.DbParamChar}userId
AND ValidFrom <={DBManager.DbParamChar}forDate
AND RouteType = {DBManager.DbParamChar}routeType
ORDER BY ValidFrom DESC, RouteStatus DESC, Id DESC";

            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name=$"userId", ParamType=DbType.Int32, Value=userId },
                new DbMapParameter{ Name=$"forDate", ParamType=DBManager.DbDateType, Value=date },
                new DbMapParameter{ Name="routeType", ParamType=DbType.Int32, Value = routeType},
            };

            var driveRoute = DriveRouteSetMap.SelectOneWhere(whereClause, param);

            return driveRoute;
        }

        public static DriveRouteSet? GetDriveRouteValidOnDay(int userId, DateTime date, DriveRouteTypes routeType, DriveRouteStatuses routeStatus)
        {
            // RouteStatus is fixed by the filter, so among rows with the same ValidFrom the higher
            // Id decides.
            var whereClause =
$@"Where UserId={DBManager.DbParamChar}userId
AND ValidFrom <={DBManager.DbParamChar}forDate
AND RouteType = {DBManager.DbParamChar}routeType
AND RouteStatus = {DBManager.DbParamChar}routeStatus
ORDER BY ValidFrom DESC, RouteStatus DESC, Id DESC";

            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name=$"userId", ParamType=DbType.Int32, Value=userId },
                new DbMapParameter{ Name=$"forDate", ParamType=DBManager.DbDateType, Value=date },
                new DbMapParameter{ Name="routeType", ParamType=DbType.Int32, Value = routeType},
                new DbMapParameter{ Name="routeStatus", ParamType=DbType.Int32, Value = routeStatus},
            };

            var driveRoute = DriveRouteSetMap.SelectOneWhere(whereClause, param);

            return driveRoute;
        }

        public static List<DriveRouteSet> GetDriveRoutesForUser(int userId, DriveRouteTypes routeType)
        {
            // Lists every route of one type, of any status and any ValidFrom, newest first.
            var whereClause =
$@"Where UserId={DBManager.DbParamChar}userId
AND RouteType = {DBManager.DbParamChar}routeType
ORDER BY ValidFrom DESC, RouteStatus DESC, Id DESC";

            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name=$"userId", ParamType=DbType.Int32, Value=userId },
                new DbMapParameter{ Name="routeType", ParamType=DbType.Int32, Value = routeType},
            };

            var driveRoutes = DriveRouteSetMap.SelectAllWhere(whereClause, param);

            return driveRoutes;
        }

        public static List<DriveRouteSet> GetDriveRoutesForUser(int userId, DriveRouteTypes routeType, DriveRouteStatuses routeStatus)
        {
            var whereClause =
$@"Where UserId={DBManager.DbParamChar}userId
AND RouteType = {DBManager.DbParamChar}routeType
AND RouteStatus = {DBManager.DbParamChar}routeStatus
ORDER BY ValidFrom DESC, RouteStatus DESC, Id DESC";

            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name=$"userId", ParamType=DbType.Int32, Value=userId },
                new DbMapParameter{ Name="routeType", ParamType=DbType.Int32, Value = routeType},
                new DbMapParameter{ Name="routeStatus", ParamType=DbType.Int32, Value = routeStatus},
            };

            var driveRoutes = DriveRouteSetMap.SelectAllWhere(whereClause, param);

            return driveRoutes;
        }

        public static List<DriveRouteData> GetDriveRouteDataForRoute(int driveRouteId)
        {
            // Returns the legs of one route by DriveRouteId, with no ORDER BY.
            var whereClause =
$@"Where DriveRouteId={DBManager.DbParamChar}driveRouteId";
            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name="driveRouteId", ParamType=DbType.Int32, Value=driveRouteId },
            };

            var driveRouteData = DriveRouteDataMap.SelectAllWhere(whereClause, param);

            return driveRouteData;
        }

        /// <summary>
        /// Does nothing when route is null or its UserId is 0. Otherwise it updates the stored
        /// route with route.Id, or inserts route and all of data when no such route exists. data is
        /// treated as the complete leg list, so any stored leg whose Id is missing from it is
        /// deleted.
        /// </summary>
        public static void UpdateUserDriveRoute(DriveRouteSet route, List<DriveRouteData> data)
        {
            if (route != null && route.UserId != 0)
            {
                var existing = GetDriveRoute(route.Id);
                if (existing != null)
                {
                    // Only Name, RouteStatus and UsesPublicTransport are copied. ValidFrom,
                    // RouteType and UserId of the stored route stay as they were.
                    existing.Name = route.Name;
                    existing.RouteStatus = route.RouteStatus;
                    existing.UsesPublicTransport = route.UsesPublicTransport;
                    DriveRouteSetMap.Update(existing);
                    var toDelete = new List<DriveRouteData>();
                    // Both lists are built before any insert below. Legs added in the loop are
                    // therefore not in existingData and cannot reach the delete pass. Example:
                    // stored legs 5, 6, 7 and incoming legs 5, 7 and one with Id 0 give two
                    // updates, one insert and the deletion of 6.
                    var dataToUpdate = data.Where(d => d.Id > 0).Select(d => d.Id).ToList();
                    var existingData = GetDriveRouteDataForRoute(existing.Id);
                    var existingDataIds = existingData.Select(ed => ed.Id).ToList();
                    foreach (var entry in data)
                    {
                        if (entry.Id == 0)
                        {
                            entry.DriveRouteId = existing.Id;
                            DriveRouteDataMap.Insert(entry);
                        }
                        else
                        {
                            // An incoming positive Id that is not a stored leg of this route is
                            // skipped, not inserted.
                            var existingEntry = existingData.FirstOrDefault(ed => ed.Id == entry.Id);
                            if (existingEntry != null)
                            {
                                existingEntry.FromPassageId = entry.FromPassageId;
                                existingEntry.FromName = entry.FromName;
                                existingEntry.DestinationPassageId = entry.DestinationPassageId;
                                existingEntry.DestinationName = entry.DestinationName;
                                existingEntry.Distance = entry.Distance;
                                existingEntry.IsDefault = entry.IsDefault;
                                existingEntry.IsByPublicTransport = entry.IsByPublicTransport;
                                DriveRouteDataMap.Update(existingEntry);
                            }
                        }
                    }

                    // Any stored leg whose Id is not among the incoming positive Ids is queued for
                    // deletion.
                    foreach (var exDataEntry in existingData)
                    {
                        if (!dataToUpdate.Contains(exDataEntry.Id))
                        {
                            toDelete.Add(exDataEntry);
                        }
                    }

                    foreach (var deleted in toDelete)
                    {
                        DriveRouteDataMap.Delete(deleted);
                    }
                }
                else
                {
                    // The new route's id from Insert becomes the DriveRouteId of every leg, and
                    // each leg is inserted whatever Id it carries.
                    var id = DriveRouteSetMap.Insert(route);

                    foreach (var entry in data)
                    {
                        entry.DriveRouteId = id;
                        DriveRouteDataMap.Insert(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every route header of the user through DriveRouteSetMap only and returns the
        /// count DeleteAllWhere reports. Unlike RemoveDriveRouteAndData, it issues no deletes for
        /// DriveRouteData.
        /// </summary>
        public static int DeleteAllUsersDriveRoutes(int userId)
        {
            var whereClause =
$@"Where UserId={DBManager.DbParamChar}userId";

            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name="userId", ParamType=DbType.Int32, Value=userId },
            };

            var numDeleted = DriveRouteSetMap.DeleteAllWhere(whereClause, param);

            return numDeleted;
        }

        public static void RemoveDriveRoute(DriveRouteSet route)
        {
            DriveRouteSetMap.Delete(route);
        }
        public static void RemoveDriveRouteData(DriveRouteData routeData)
        {
            DriveRouteDataMap.Delete(routeData);
        }

        /// <summary>
        /// Deletes the legs first and the header last, so no leg row is left referring to a route
        /// id that was already removed.
        /// </summary>
        public static void RemoveDriveRouteAndData(DriveRouteSet route)
        {
            var routeData = GetDriveRouteDataForRoute(route.Id);
            foreach (var data in routeData) 
            {
                RemoveDriveRouteData(data);  
            }
            RemoveDriveRoute(route);
        }
    }
}
