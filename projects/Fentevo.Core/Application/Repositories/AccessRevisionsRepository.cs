/*
 * Static data-access methods for dated access revisions, each owned by a user or a group. Each
 * method builds a WHERE fragment or a whole SQL query with named parameters and passes it to
 * AccessRevisionMap, which runs it and maps the rows. Exact, first-on-or-after and
 * last-on-or-before lookups are combined into "current" lookups, which IsCurrent then uses. Copy
 * and Delete work with AccessGroupsRepository, which holds the memberships and door accesses keyed
 * by a revision's Id. The class keeps no state, so calls can be made in any order.
 */
using Fentevo.Domain;
using Fentevo.DomainMaps;
using PelmeRia;

namespace Fentevo.Application.Repositories
{
    public class AccessRevisionsRepository
    {
        public static AccessRevision Get(int revisionId)
        {
            // Looks up by primary key only, with no date filtering.
            return AccessRevisionMap.Select(revisionId);
        }

        public static List<AccessRevision> GetAll(DateTime revisionDateFrom, DateTime revisionDateTo)
        {
            // The range is widened to whole days: the lower bound is inclusive and the upper bound
            // is exclusive.
            string sqlWhere = string.Join("\n",
                "WHERE RevisionDate >= :revisionDateFrom",
                "AND RevisionDate < :revisionDateTo");

            // Both bounds are truncated with .Date and the upper one is moved a day on. A range
            // from day 3 at 14:00 to day 5 at 09:00 becomes RevisionDate >= day 3 00:00 and < day
            // 6 00:00, so every revision on day 5 is included.
            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "revisionDateFrom", ParamType = DAL.DBManager.DbDateType, Value = revisionDateFrom.Date },
                new DAL.DbMapParameter { Name = "revisionDateTo", ParamType = DAL.DBManager.DbDateType, Value = revisionDateTo.Date.AddDays(1) },
            };

            return AccessRevisionMap.SelectAllWhere(sqlWhere, parameters);
        }

        public static List<AccessRevision> GetByGroupId(int groupId)
        {
            // Lists the group's revisions with the newest date first. Id DESC breaks ties between
            // revisions stored with the same date.
            string sqlWhere = string.Join("\n",
                "where GroupId=:groupId",
                "   ORDER BY RevisionDate DESC, Id DESC");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId }
            };

            return AccessRevisionMap.SelectAllWhere(sqlWhere, parameters);
        }

        public static AccessRevision GetByGroupId(int groupId, DateTime revisionDate)
        {
            // Matches RevisionDate exactly against the value as passed, with no .Date truncation,
            // so any time part must equal the stored value. The ORDER BY only chooses between
            // several rows on the same date.
            string sqlWhere = string.Join("\n",
                "where GroupId=:groupId and RevisionDate=:revisionDate",
                "   ORDER BY RevisionDate DESC, Id DESC");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId },
                new DAL.DbMapParameter { Name = "revisionDate", ParamType = DAL.DBManager.DbDateType, Value = revisionDate }
            };

            return AccessRevisionMap.SelectOneWhere(sqlWhere, parameters);
        }

        public static List<AccessRevision> GetByUserId(int userId)
        {
            // Same ordering as the group variant: newest first, then highest Id.
            string sqlWhere = string.Join("\n",
                "where UserId=:userId",
                "   ORDER BY RevisionDate DESC, Id DESC");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId }
            };

            return AccessRevisionMap.SelectAllWhere(sqlWhere, parameters);
        }

        public static AccessRevision GetByUserId(int userId, DateTime revisionDate)
        {
            // Exact-date lookup for a user, built the same way as the group version with the same
            // equality rule.
            string sqlWhere = string.Join("\n",
                "where UserId=:userId and RevisionDate=:revisionDate",
                "   ORDER BY RevisionDate DESC, Id DESC");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DAL.DbMapParameter { Name = "revisionDate", ParamType = DAL.DBManager.DbDateType, Value = revisionDate }
            };

            return AccessRevisionMap.SelectOneWhere(sqlWhere, parameters);
        }

        public static List<AccessRevision> GetByTimetableId(int timetableId)
        {
            // There is no ORDER BY, so rows come back in whatever order the database returns them.
            string sqlWhere = string.Join("\n",
                "where TimetableId=:timetableId");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "timetableId", ParamType = System.Data.DbType.Int32, Value = timetableId }
            };

            return AccessRevisionMap.SelectAllWhere(sqlWhere, parameters);
        }

        public static List<AccessRevision> GetByRegionId(int regionId)
        {
            // Like GetByTimetableId, this returns rows unordered.
            string sqlWhere = string.Join("\n",
                "where RegionId=:regionId");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "regionId", ParamType = System.Data.DbType.Int32, Value = regionId }
            };

            return AccessRevisionMap.SelectAllWhere(sqlWhere, parameters);
        }

        public static AccessRevision? GetFirstByGroupId(int groupId, DateTime revisionDate)
        {
            // Ascending order puts the earliest revision on or after the date first, with the
            // lowest Id winning ties. GetCurrentByGroupId uses this as its fallback.
            string sqlWhere = string.Join("\n",
                "where GroupId=:groupId and RevisionDate>=:revisionDate",
                "   ORDER BY RevisionDate, Id");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId },
                new DAL.DbMapParameter { Name = "revisionDate", ParamType = DAL.DBManager.DbDateType, Value = revisionDate }
            };

            return AccessRevisionMap.SelectOneWhere(sqlWhere, parameters);
        }

        public static AccessRevision? GetFirstByUserId(int userId, DateTime revisionDate)
        {
            // User counterpart of GetFirstByGroupId: earliest on or after the date, lowest Id
            // first among equal dates.
            string sqlWhere = string.Join("\n",
                "where UserId=:userId and RevisionDate>=:revisionDate",
                "   ORDER BY RevisionDate, Id");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DAL.DbMapParameter { Name = "revisionDate", ParamType = DAL.DBManager.DbDateType, Value = revisionDate }
            };

            return AccessRevisionMap.SelectOneWhere(sqlWhere, parameters);
        }

        public static AccessRevision? GetLastByGroupId(int groupId, DateTime revisionDate)
        {
            // Descending order puts the latest revision on or before the date first, so this finds
            // the revision in force at that moment.
            string sqlWhere = string.Join("\n",
                "where GroupId=:groupId and RevisionDate<=:revisionDate",
                "   ORDER BY RevisionDate DESC, Id DESC");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId },
                new DAL.DbMapParameter { Name = "revisionDate", ParamType = DAL.DBManager.DbDateType, Value = revisionDate }
            };

            return AccessRevisionMap.SelectOneWhere(sqlWhere, parameters);
        }

        public static AccessRevision? GetLastByUserId(int userId, DateTime revisionDate)
        {
            // User counterpart of GetLastByGroupId: latest on or before the date, highest Id first
            // among equal dates.
            string sqlWhere = string.Join("\n",
                "where UserId=:userId and RevisionDate<=:revisionDate",
                "   ORDER BY RevisionDate DESC, Id DESC");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DAL.DbMapParameter { Name = "revisionDate", ParamType = DAL.DBManager.DbDateType, Value = revisionDate }
            };

            return AccessRevisionMap.SelectOneWhere(sqlWhere, parameters);
        }

        public static AccessRevision? GetCurrentByGroupId(int groupId, DateTime revisionDate)
        {
            // Takes the revision in force at the date, or the earliest later one if none exists
            // yet. With revisions on days 10 and 20, day 15 gives day 10, day 25 gives day 20, and
            // day 5 has nothing earlier, so it falls back to day 10. Null comes back only when no
            // revision on either side qualifies.
            AccessRevision? accessRevision = GetLastByGroupId(groupId, revisionDate);
            if (accessRevision == null)
            {
                accessRevision = GetFirstByGroupId(groupId, revisionDate);
            }

            return accessRevision;
        }

        public static AccessRevision? GetCurrentByUserId(int userId, DateTime revisionDate)
        {
            // Same last-then-first fallback as GetCurrentByGroupId, keyed on the user instead.
            AccessRevision? accessRevision = GetLastByUserId(userId, revisionDate);
            if (accessRevision == null)
            {
                accessRevision = GetFirstByUserId(userId, revisionDate);
            }

            return accessRevision;
        }

        public static List<AccessRevision> GetAllForUser(int userId)
        {
            // This query unions two branches and sorts the result by date. The first branch covers
            // the user's non-deleted UserAccessGroup rows: it pairs the linked user revision with
            // the group's revisions and, for each pair, keeps whichever revision is later. Ties go
            // to the user revision. The second branch adds the user's revisions that no
            // non-deleted UserAccessGroup row points to. UNION ALL keeps rows that appear in both
            // branches.
            string sqlCustom = string.Join("\n",
                "SELECT " + AccessRevisionMap.SelectPropertiesWithAlias("r"),
                "FROM (",
                "    SELECT DISTINCT",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.Id ELSE ru.Id END AS Id,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.GroupId ELSE ru.GroupId END AS GroupId,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.UserId ELSE ru.UserId END AS UserId,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.TimetableId ELSE ru.TimetableId END AS TimetableId,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.CalendarId ELSE ru.CalendarId END AS CalendarId,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.RevisionDate ELSE ru.RevisionDate END AS RevisionDate,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.RevisionMessage ELSE ru.RevisionMessage END AS RevisionMessage,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.RegionId ELSE ru.RegionId END AS RegionId,",
                "           CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.ShiftId ELSE ru.ShiftId END AS ShiftId",
                "    FROM UserAccessGroup ug",
                "    JOIN AccessRevisions ru",
                "        ON ru.Id = ug.AccessRevisionId",
                "    JOIN AccessRevisions rg",
                "        ON rg.GroupId = ug.aid",
                "    JOIN (",
                "        SELECT ru.UserId,",
                "               rg.GroupId,",
                "               MAX(ru.RevisionDate) AS UserRevisionDate,",
                "               MAX(rg.RevisionDate) AS GroupRevisionDate",
                "        FROM UserAccessGroup ug",
                "        JOIN AccessRevisions ru",
                "            ON ru.UserId = ug.codeksuid",
                "        JOIN AccessRevisions rg",
                "            ON rg.GroupId = ug.aid",
                "        WHERE ug.Deleted = 0",
                "        AND ug.codeksuid = :userId",
                "        GROUP BY ru.UserId,",
                "                 rg.GroupId,",
                "                 CASE WHEN ru.RevisionDate < rg.RevisionDate THEN rg.RevisionDate ELSE ru.RevisionDate END",
                "    ) d",
                "        ON d.UserId = ru.UserId",
                "        AND d.GroupId = rg.GroupId",
                "        AND d.UserRevisionDate = ru.RevisionDate",
                "        AND d.GroupRevisionDate = rg.RevisionDate",
                "    WHERE ug.Deleted = 0",
                "    AND ug.codeksuid = :userId",
                "    UNION ALL",
                "    SELECT ru.Id, ru.GroupId, ru.UserId, ru.TimetableId, ru.CalendarId, ru.RevisionDate, ru.RevisionMessage, ru.RegionId, ru.ShiftId",
                "    FROM AccessRevisions ru",
                "    LEFT JOIN UserAccessGroup ug",
                "        ON ug.AccessRevisionId = ru.Id",
                "        AND ug.Deleted = 0",
                "    WHERE ru.UserId = :userId",
                "    AND ug.Id IS NULL",
                ") r",
                "ORDER BY r.RevisionDate");

            List<DAL.DbMapParameter> parameters = new() 
            { 
                new DAL.DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
            };

            return AccessRevisionMap.SelectAllCustom(sqlCustom, parameters);
        }

        /// <summary>
        /// The window starts at the revision in force at revisionDateFrom and runs to
        /// revisionDateTo inclusive. Unlike GetAll, neither bound is truncated to the day.
        /// </summary>
        public static List<AccessRevision> GetAllForUser(int userId, DateTime revisionDateFrom, DateTime revisionDateTo)
        {
            // The first branch returns the user's own revisions. With user revisions on days 1, 5
            // and 9 and a window from day 6 to day 9, the latest date on or before day 6 is day 5,
            // so days 5 and 9 come back. If the user has no revision on or before
            // revisionDateFrom, MAX gives NULL, the comparison is not true and this branch returns
            // nothing.
            string sqlCustom = string.Join("\n",
                "SELECT DISTINCT " + AccessRevisionMap.SelectPropertiesWithAlias("ru"),
                "FROM AccessRevisions ru",
                "WHERE ru.UserId = :userId",
                "AND ru.RevisionDate >= (SELECT MAX(RevisionDate) FROM AccessRevisions WHERE UserId = ru.UserId AND RevisionDate <= :revisionDateFrom)",
                "AND ru.RevisionDate <= :revisionDateTo",
                "UNION ALL",
                "SELECT DISTINCT " + AccessRevisionMap.SelectPropertiesWithAlias("rg"),
                "FROM AccessRevisions ru",
                "JOIN UserAccessGroup ug",
                "    ON ug.AccessRevisionId = ru.Id",
                "    AND ug.Deleted = 0",
                "JOIN AccessRevisions rg",
                "    ON rg.GroupId = ug.aid",
                "WHERE ru.UserId = :userId",
                "AND ru.RevisionDate >= (SELECT MAX(RevisionDate) FROM AccessRevisions WHERE UserId = ru.UserId AND RevisionDate <= :revisionDateFrom)",
                "AND ru.RevisionDate <= :revisionDateTo",
                "AND rg.RevisionDate >= (SELECT MAX(RevisionDate) FROM AccessRevisions WHERE GroupId = rg.GroupId AND RevisionDate <= :revisionDateFrom)",
                "AND rg.RevisionDate <= :revisionDateTo");

            List<DAL.DbMapParameter> parameters = new()
            {
                new DAL.DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DAL.DbMapParameter { Name = "revisionDateFrom", ParamType = DAL.DBManager.DbDateType, Value = revisionDateFrom },
                new DAL.DbMapParameter { Name = "revisionDateTo", ParamType = DAL.DBManager.DbDateType, Value = revisionDateTo },
            };

            return AccessRevisionMap.SelectAllCustom(sqlCustom, parameters);
        }

        public static void Save(AccessRevision revision)
        {
            // An Id of 0 marks a revision not yet stored, so it is inserted. Any other Id updates
            // the existing row.
            if (revision.Id == 0)
            {
                AccessRevisionMap.Insert(revision);
            }
            else
            {
                AccessRevisionMap.Update(revision);
            }
        }

        public static bool MoveByGroupId(int groupId, DateTime sourceRevisionDate, DateTime destinationRevisionDate)
        {
            // The move fails if the group has no revision on exactly the source date.
            var revision = GetByGroupId(groupId, sourceRevisionDate);
            if (revision == null)
            {
                return false;
            }

            // The move also fails if the destination date is already taken, so a group never ends
            // up with two revisions on one date through this method.
            var dest = GetByGroupId(groupId, destinationRevisionDate);
            if (dest != null)
            {
                return false;
            }

            // Only the date changes. The revision keeps its Id, so memberships and accesses keyed
            // by that Id follow it. The stored date is truncated to midnight.
            revision.RevisionDate = destinationRevisionDate.Date;
            Save(revision);
            return true;
        }

        public static bool MoveByUserId(int userId, DateTime sourceRevisionDate, DateTime destinationRevisionDate)
        {
            // User counterpart of MoveByGroupId, with the same two checks that return false: the
            // source must exist and the destination must be free.
            var revision = GetByUserId(userId, sourceRevisionDate);
            if (revision == null)
            {
                return false;
            }

            var dest = GetByUserId(userId, destinationRevisionDate);
            if (dest != null)
            {
                return false;
            }

            // The Id stays the same and the date is stored truncated to the day, as in
            // MoveByGroupId.
            revision.RevisionDate = destinationRevisionDate.Date;
            Save(revision);
            return true;
        }

        /// <summary>
        /// Gives the destination revision the source's group memberships and door accesses. Clones
        /// are re-pointed to the destination, so the source rows themselves are not modified. With
        /// placeIds, only the accesses on those places are copied.
        /// </summary>
        public static void Copy(int sourceRevisionId, int destinationRevisionId, List<int> placeIds = null)
        {
            // The memberships are copied in full. placeIds only filters accesses, not groups.
            List<UserAccessGroup> groups = [];
            foreach (var group in AccessGroupsRepository.GetUserAccessGroupsByRevisionId(sourceRevisionId))
            {
                var newGroup = group.Clone();
                newGroup.AccessRevisionId = destinationRevisionId;
                groups.Add(newGroup);
            }

            // The destination's memberships are set from the complete cloned list in one call.
            AccessGroupsRepository.UpdateUserAccessGroups(destinationRevisionId, groups);

            List<Access> accesses = [];
            // Collects the place of each copied access, in step with the accesses list. A place
            // shared by several accesses appears once per access.
            List<int> notDeletedAccessPlaces = [];
            foreach (var access in AccessGroupsRepository.GetAccesses(sourceRevisionId))
            {
                // A null placeIds copies every access. An empty list copies none, although
                // memberships are still copied.
                if (placeIds != null && !placeIds.Contains(access.Place))
                    continue;
                var newAccess = access.Clone();
                newAccess.AccessRevisionId = destinationRevisionId;
                accesses.Add(newAccess);
                notDeletedAccessPlaces.Add(newAccess.Place);
            }

            // The destination's accesses are set together with the list of places that were
            // copied.
            AccessGroupsRepository.UpdateAccesses(destinationRevisionId, accesses, notDeletedAccessPlaces);
        }

        public static void Delete(AccessRevision revision)
        {
            // Memberships and accesses keyed by the revision's Id are removed before the revision
            // row itself.
            AccessGroupsRepository.DeleteUserAccessGroups(revision.Id);
            AccessGroupsRepository.DeleteAccesses(revision.Id);
            AccessRevisionMap.Delete(revision);
        }

        public static bool IsCurrent(AccessRevision revision)
        {
            // Local time is read once, so the future check and the lookup use the same instant.
            DateTime currentDate = DateTime.Now;
            // A revision dated later than now is never current.
            if (revision.RevisionDate > currentDate)
                return false;
            
            // The user branch wins whenever UserId is positive, even if GroupId is set too. The
            // group branch is reached only when UserId is 0 or below.
            if (revision.UserId > 0)
            {
                var currentRevision = GetCurrentByUserId(revision.UserId, currentDate);
                // Compares only the day part. With revisions on days 3 and 8 and now on day 10,
                // the current revision is day 8, so the day 8 revision gives true and the day 3
                // one gives false.
                if (currentRevision.RevisionDate.Date == revision.RevisionDate.Date)
                    return true;
            }
            else if (revision.GroupId > 0)
            {
                // Group counterpart of the user check, using the same day-only comparison.
                var currentRevision = GetCurrentByGroupId(revision.GroupId, currentDate);
                if (currentRevision.RevisionDate.Date == revision.RevisionDate.Date)
                    return true;
            }
            else
                throw new FentevoExceptionBadData("Invalid revision data: UserId == 0 and GroupId == 0");

            return false;
        }
    }
}
