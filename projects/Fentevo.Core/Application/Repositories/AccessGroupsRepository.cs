/*
 * Manages access groups (AccessesCollection records), their per-place access rows (Access) and the
 * links between users and groups (UserAccessGroup), all versioned through AccessRevisions rows.
 * Each revision is owned by a group or by a user, and most date-based reads treat as current, for
 * each (GroupId, UserId) pair, the revision with the greatest RevisionDate not after the given
 * date, then join accesses or memberships to it. Add creates a group together with its initial
 * revision, and Update and Delete maintain the group record and its dependent rows. UpdateAccesses
 * and UpdateUserAccessGroups check that a batch belongs to one revision and one owner before they
 * write it. Every member is static, and the only shared state is the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Every member is static. Callers use the class directly and never create an instance, and
    /// nothing is cached between calls apart from the logger.
    /// </summary>
    public class AccessGroupsRepository
    {
        /// <summary>
        /// Shared logger for this type. It receives LOG_IN traces and DEVICE_PARAMETER_ERROR
        /// messages from the methods below.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(AccessGroupsRepository));

        /// <summary>
        /// Creates a group and its first revision. An empty name after trimming returns a new
        /// unsaved AccessesCollection. A name already used by a group of the same Type throws.
        /// Otherwise the group is saved and an initial revision owned by the group is saved with it
        /// (GroupId = new group's Id, UserId 0). The revision carries timetableId when that
        /// timetable exists and 0 otherwise.
        /// </summary>
        public static AccessesCollection Add(string name, AccessCollectionType accessType = AccessCollectionType.standard, int keypadId = 0, int timetableId = 0)
        {
            log.LogMessage(Message.LOG_IN, "");

            var accessesCollection = new AccessesCollection();
            // Trimming happens before the empty check, so a name made only of spaces ends up empty
            // and is rejected. A null name makes Trim throw NullReferenceException before any
            // validation runs.
            accessesCollection.Name = name.Trim();
            accessesCollection.Type = accessType;
            // Keypad assignment is evaluated only when this license check passes. Without the
            // license, KeypadId keeps whatever value the new object was constructed with.
            if (CodeksConfigManager.haveLicense(LicenseType.eVemLocal, Module.ACCESS_CONTROL))
            {
                ScrKeypad keypad = ScreenKeypadsRepository.Get(keypadId);
                // A keypad is kept only when ScreenKeypadsRepository.Get returns an object whose
                // DisplayRes casts to 255. For example, keypadId 7 with DisplayRes 255 stores 7,
                // while any other DisplayRes or a null result stores 0.
                accessesCollection.KeypadId = (keypad != null) && (int)keypad.DisplayRes == 255 ? keypadId : 0; // if keypad is used for any purpose, we cannot use it here
            }

            var valid = true;
            if (accessesCollection.Name == "")
            {
                valid = false;
                log.LogMessage(Message.DEVICE_PARAMETER_ERROR, "Attempt to add group with empty name");
            }

            if (valid)
            {
                // Uniqueness is checked in memory against every stored group, on both Name and
                // Type. The same name is therefore allowed for different types. String == is
                // ordinal and case-sensitive, so "Office" and "office" of the same Type both pass.
                var existingaccessesCollections = FentevoObjectCollection<AccessesCollection>.GetAll();
                foreach (var existingAccessesGroup in existingaccessesCollections)
                {
                    if (existingAccessesGroup.Name == accessesCollection.Name && existingAccessesGroup.Type == accessesCollection.Type)
                    {
                        valid = false;
                        var msg = "Unable to add group, group name '" + accessesCollection.Name + "' already exists in database";
                        log.LogMessage(Message.DEVICE_PARAMETER_ERROR, msg);
                        // A duplicate ends the call with an exception that carries the logged
                        // message, while an empty name returns an empty object. Callers must
                        // handle both outcomes.
                        throw new Exception(msg);
                    }
                }
            }

            if (valid)
            {
                // The revision below reads accessesCollection.Id after this Save, so the group
                // must be saved before the revision is built.
                FentevoObjectCollection<AccessesCollection>.Save(accessesCollection);

                // An unknown timetable id does not abort the add. For example, timetableId 42 with
                // no matching timetable gives a revision with TimetableId 0, and a null
                // TimetablesRepository result does the same.
                var timetable = TimetablesRepository.Get(timetableId);
                if (timetable == null)
                    timetableId = 0;
                // GroupId set with UserId 0 marks the revision as group-owned, which is the shape
                // UpdateAccesses requires (exactly one owner id nonzero). RevisionDate is
                // AccessRevision.InitialRevisionDate. The MAX(RevisionDate) <= date lookups
                // therefore choose this revision for any date at or after that value until a newer
                // revision exists.
                var revision = new AccessRevision
                {
                    GroupId = accessesCollection.Id,
                    UserId = 0,
                    TimetableId = timetableId,
                    CalendarId = 0,
                    RegionId = 0,
                    ShiftId = 0,
                    RevisionDate = AccessRevision.InitialRevisionDate,
                    RevisionMessage = TranslationManager.Translate("ac_initial_revision", "Initial revision", CodeksConfigManager.codeksDefaultLanguage)
                };
                // The revision message is translated into
                // CodeksConfigManager.codeksDefaultLanguage, falling back to the English text
                // passed to Translate.
                AccessRevisionsRepository.Save(revision);

                log.LogMessage(Message.LOG_IN, "Group name '" + accessesCollection.Name + "' added to database with initial revision");
            }
            else
                accessesCollection = new AccessesCollection();
            // On success this is the saved group. After an empty-name rejection it is a fresh
            // AccessesCollection that was never saved.
            return accessesCollection;
        }

        /// <summary>
        /// Returns every stored group. With sort set, the list is re-created ordered by Name using
        /// the default string comparer. Otherwise the list keeps whatever order GetAll produced.
        /// </summary>
        public static List<AccessesCollection> Read(bool sort = false)
        {
            var acCollec = FentevoObjectCollection<AccessesCollection>.GetAll();
            if (sort)
                acCollec = acCollec.OrderBy(x => x.Name).ToList();
            return acCollec;
        }

        /// <summary>
        /// Loads one group through FentevoObjectCollection.Get. Get further down uses GetIfSet
        /// instead, so the two lookups go through different collection calls.
        /// </summary>
        public static AccessesCollection GetAccessCollection(int id)
        {
            return FentevoObjectCollection<AccessesCollection>.Get(id);
        }

        /// <summary>
        /// Returns the first group in GetAll order whose Name equals name exactly, whatever its
        /// Type, or null when none matches. Uniqueness is enforced only per (Name, Type), so
        /// several groups can share a name. GetAccessCollectionsByName returns all of them.
        /// </summary>
        public static AccessesCollection FindAccessCollectionByName(string name)
        {
            foreach (AccessesCollection ac in FentevoObjectCollection<AccessesCollection>.GetAll())
            {
                if (ac.Name == name)
                {
                    return ac;
                }
            }

            return null;
        }

        /// <summary>
        /// Renames or retypes group id and reassigns its keypad, using the same checks as Add.
        /// Unlike Add, a duplicate name returns a new empty AccessesCollection instead of throwing,
        /// and an empty name is not logged. After the group is saved, revision revisionId may get
        /// its TimetableId replaced. regionId only acts as an existence guard and is never written.
        /// </summary>
        public static AccessesCollection Update(int id, string name, AccessCollectionType accessType = AccessCollectionType.standard, int keypadId = 0, int timetableId = 0, int regionId = 0, int revisionId = 0)
        {
            var accessesCollection = FentevoObjectCollection<AccessesCollection>.Get(id);
            // The loaded object is modified before validation. A rejected update returns a
            // different, empty object, and nothing is saved.
            accessesCollection.Name = name.Trim();
            accessesCollection.Type = accessType;
            if (CodeksConfigManager.haveLicense(LicenseType.eVemLocal, Module.ACCESS_CONTROL))
            {
                ScrKeypad keypad = ScreenKeypadsRepository.Get(keypadId);
                accessesCollection.KeypadId = (keypad != null) && (int)keypad.DisplayRes == 255 ? keypadId : 0; // if keypad is used for any purpose, we cannot use it here
            }

            var valid = true;

            if (accessesCollection.Name == "")
                valid = false;
            if (valid)
            {
                var existingAccessesCollections = FentevoObjectCollection<AccessesCollection>.GetAll();
                foreach (var existingaccessesCollection in existingAccessesCollections)
                {
                    // The Id comparison lets a group keep its own name. For example, saving group
                    // 5 named "A" as "A" passes, while renaming it to "B" fails when group 7 of
                    // the same Type is already called "B".
                    if (existingaccessesCollection.Name == accessesCollection.Name && existingaccessesCollection.Type == accessesCollection.Type &&
                        existingaccessesCollection.Id != accessesCollection.Id)
                    {
                        valid = false;
                        break;
                    }
                }
            }

            if (valid)
            {
                // The group is saved before any revision checks. Every early return below still
                // hands back the saved group, even when the timetable was not written.
                FentevoObjectCollection<AccessesCollection>.Save(accessesCollection);
                // A timetableId of 0 skips the lookup and is written as 0, which clears the
                // revision's timetable. A nonzero id that is not found returns before the revision
                // is touched.
                if (timetableId != 0)
                {
                    var timetable = TimetablesRepository.Get(timetableId);
                    if (timetable == null)
                        return accessesCollection;
                }
                // A nonzero regionId that cannot be found stops the method here, leaving the
                // revision's timetable unchanged.
                if (regionId != 0)
                {
                    var region = RegionsRepository.Get(regionId);
                    if (region == null)
                        return accessesCollection;
                }
                // revisionId defaults to 0. When AccessRevisionsRepository.Get yields null, no
                // timetable is written.
                var revision = AccessRevisionsRepository.Get(revisionId);
                if (revision == null)
                    return accessesCollection;
                revision.TimetableId = timetableId;
                AccessRevisionsRepository.Save(revision);
            }
            else
                accessesCollection = new AccessesCollection();
            return accessesCollection;
        }

        /// <summary>
        /// Removes group id first, then every Access and UserAccessGroup row whose
        /// access-collection foreign key equals id. The group's AccessRevisions rows are not
        /// touched here. The Console line writes progress to standard output, not to the logger.
        /// </summary>
        public static void Delete(int id)
        {
            Console.WriteLine("Removing group " + id);
            var accessCollection = FentevoObjectCollection<AccessesCollection>.Get(id);
            FentevoObjectCollection<AccessesCollection>.Delete(accessCollection);

            // The id is concatenated into the WHERE text as an integer, once for each table.
            AccessMap.DeleteAllWhere("where " + Access.FK_ACCESS_COLLECTION + " = " + id);
            UserAccessGroupMap.DeleteAllWhere("where " + UserAccessGroup.FK_ACCESS_COLLECTION + " = " + id);
        }

        /// <summary>
        /// Adds or replaces a single access by routing it through UpdateAccesses, with the place
        /// list limited to access.PlaceId. Any stored access of the same revision at that place is
        /// overwritten, extra duplicates there are deleted, and other places are left alone.
        /// Returns access.Id as it stands after that call.
        /// </summary>
        public static int AddAccess(Access access)
        {
            var accesslist = new List<Access>() { access };
            var placelist = new List<int>() { access.PlaceId };
            UpdateAccesses(access.AccessRevisionId, accesslist, placelist);
            return access.Id;
        }

        public static Access GetAccess(int accessId)
        {
            return AccessMap.Select(accessId);
        }

        /// <summary>
        /// Passes an empty place list, which the overload below reads as "no place filter". The
        /// date-based overloads treat an empty list as "no results".
        /// </summary>
        public static List<Access> GetAccesses(int revisionId) => GetAccesses(revisionId, new List<int>());

        /// <summary>
        /// Builds a filter on the revision foreign key, adding a place IN list only when placeIds
        /// is not empty. For example, revision 12 with places [3, 4] appends " and &lt;FK_PLACE&gt;
        /// in (3, 4)". No Deleted filter is applied, so soft-deleted rows are returned as well.
        /// </summary>
        public static List<Access> GetAccesses(int revisionId, List<int> placeIds)
        {
            var whereClause = "where " + Access.FK_ACCESS_REVISION + " = " + revisionId;
            if (placeIds.Count > 0)
            {
                whereClause += " and " + Access.FK_PLACE + " in (" + string.Join(", ", placeIds) + ")";
            }
            return AccessMap.SelectAllWhere(whereClause);
        }
        /// <summary>
        /// Single-place form of the date-based lookup. It wraps placeId in a one-element list, so
        /// place filtering is always applied.
        /// </summary>
        public static List<Access> GetAccesses(DateTime revisionDate, int placeId, bool disabledAccesses) => GetAccesses(revisionDate, new List<int>() { placeId }, disabledAccesses);

        /// <summary>
        /// Returns the accesses attached to the current revision of every group and user owner at
        /// revisionDate. A null placeIds means all places, and an empty list returns nothing
        /// without querying. Disabled accesses are excluded unless disabledAccesses is true, and
        /// deleted accesses are always excluded.
        /// </summary>
        public static List<Access> GetAccesses(DateTime revisionDate, List<int> placeIds = null, bool disabledAccesses = false)
        {
            bool hasPlaceIds = placeIds != null;
            if (hasPlaceIds && placeIds.Count == 0) // nie ma potrzeby blokować innych obszarów na podstawie braku przypisanych grup dla tego urządzenia
            {
                return new List<Access>();
            }

            // pobierz aktualne zestawy uprawnień dla wszystkich grup/indywidualnych użytkowników

            string sql = string.Join("\n", new string[]
            {
                "SELECT " + AccessMap.SelectPropertiesWithAlias("a"),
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
                disabledAccesses ? string.Empty : "AND a.DisableAccess = 0",
                hasPlaceIds ? "AND a.Place IN (" + string.Join(", ", placeIds) + ")" : string.Empty,
            });
            // In the assembled query, derived table d picks, for each (GroupId, UserId) pair, the
            // greatest RevisionDate not after :revisionDate, and r must match it. With revisions
            // at T1 < T2, a date between them keeps only T1's accesses, and a date at or after T2
            // keeps only T2's. Conditional lines that are left out become empty lines in the text.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            // Only the date is bound as a parameter, typed with DBManager.DbDateType. Place ids
            // are inlined as integers in the IN list.
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return AccessMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Unlike GetAccesses(int, List), this filter excludes soft-deleted rows, and it never
        /// filters by place.
        /// </summary>
        public static List<Access> GetAccessesByRevisionId(int revisionId)
        {
            var whereClause = $"WHERE Deleted = 0 AND {Access.FK_ACCESS_REVISION} = {revisionId}";
            return AccessMap.SelectAllWhere(whereClause);
        }

        /// <summary>
        /// First access of groupId at placeId under the group's current revision, or null when the
        /// group has none there.
        /// </summary>
        public static Access GetAccessForGroup(int groupId, DateTime revisionDate, int placeId)
        {
            return GetAccessesForGroup(groupId, revisionDate, new List<int>() { placeId }).FirstOrDefault();
        }

        /// <summary>
        /// Same revision resolution as GetAccesses by date, but restricted to accesses owned by
        /// groupId and always excluding disabled ones. groupId 0 returns an empty list at once. A
        /// null placeIds means all places, and an empty list means none.
        /// </summary>
        public static List<Access> GetAccessesForGroup(int groupId, DateTime revisionDate, List<int> placeIds = null)
        {
            if (groupId == 0)
            {
                return new List<Access>();
            }
            bool hasPlaceIds = placeIds != null;
            if (hasPlaceIds && placeIds.Count == 0) // nie ma potrzeby blokować innych obszarów na podstawie braku przypisanych grup dla tego urządzenia
            {
                return new List<Access>();
            }

            // pobierz aktualne zestawy uprawnień dla grupy

            string sql = string.Join("\n", new string[]
            {
                "SELECT " + AccessMap.SelectPropertiesWithAlias("a"),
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
                "AND a.DisableAccess = 0",
                "AND a.AccessGroup = :groupId",
                hasPlaceIds ? "AND a.Place IN (" + string.Join(", ", placeIds) + ")" : string.Empty,
            });
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            // groupId is bound as Int32 and revisionDate with DBManager.DbDateType. Both names
            // must match the :groupId and :revisionDate markers in the text.
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return AccessMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Returns the effective access of the user at one place, or null when there is none.
        /// GetAccessesForUser keeps at most one access per place, so FirstOrDefault simply unwraps
        /// that single entry.
        /// </summary>
        public static Access GetAccessForUser(int userId, string cardNumber, DateTime revisionDate, int placeId)
        {
            return GetAccessesForUser(userId, cardNumber, revisionDate, new List<int>() { placeId }).FirstOrDefault();
        }

        /// <summary>
        /// Single-date form of the time-attendance lookup. The same date serves as both the start
        /// and the end of the range.
        /// </summary>
        public static List<Access> GetAccessesForUserTA(int userId, DateTime revisionDate)
        {
            return GetAccessesForUserTA(userId, revisionDate, revisionDate);
        }

        /// <summary>
        /// Collects time-attendance accesses over a range. The revision window starts at the latest
        /// revision at or before revisionDateFrom and runs through revisionDateTo inclusive. With
        /// user revisions at T1 &lt; T2 &lt; T3, a From between T1 and T2 and a To between T2 and
        /// T3 include T1 and T2. If no revision exists at or before From, the MAX subquery yields
        /// NULL and that branch returns nothing.
        /// </summary>
        public static List<Access> GetAccessesForUserTA(int userId, DateTime revisionDateFrom, DateTime revisionDateTo)
        {
            // Each UNION ALL branch applies DISTINCT, but rows repeated across branches are kept.
            // One branch is the user's own accesses, and the other is accesses of groups linked
            // through the user's UserAccessGroup rows, with the group revisions filtered by the
            // same window. Only non-deleted places with isTimeAttendance = 1 and Cycle or Custom
            // timetables count.
            var accessFields = AccessMap.SelectPropertiesWithAlias("a");

            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + accessFields,
                "FROM AccessRevisions ru",
                "JOIN Accesses a",
                "    ON a.AccessRevisionId = ru.Id",
                "    AND a.Deleted = 0",
                "JOIN Places p",
                "    ON p.Id = a.Place",
                "    AND p.Deleted = 0",
                "    AND p.isTimeAttendance = 1",
                "JOIN Timetables t",
                "    ON t.Id = a.Timetable",
                "    AND t.Deleted = 0",
                "    AND t.Type IN (" + ((int)Timetable.TimetableType.Cycle).ToString("d") + ", " + ((int)Timetable.TimetableType.Custom).ToString("d") + ")",
                "WHERE ru.UserId = :userId",
                "AND ru.RevisionDate >= (SELECT MAX(RevisionDate) FROM AccessRevisions WHERE UserId = ru.UserId AND RevisionDate <= :revisionDateFrom)",
                "AND ru.RevisionDate <= :revisionDateTo",
                "UNION ALL",
                "SELECT DISTINCT " + accessFields,
                "FROM AccessRevisions ru",
                "JOIN UserAccessGroup ug",
                "    ON ug.AccessRevisionId = ru.Id",
                "    AND ug.Deleted = 0",
                "JOIN AccessRevisions rg",
                "    ON rg.GroupId = ug.aid",
                "JOIN Accesses a",
                "    ON a.AccessRevisionId = rg.Id",
                "    AND a.Deleted = 0",
                "JOIN Places p",
                "    ON p.Id = a.Place",
                "    AND p.Deleted = 0",
                "    AND p.isTimeAttendance = 1",
                "JOIN Timetables t",
                "    ON t.Id = a.Timetable",
                "    AND t.Deleted = 0",
                "    AND t.Type IN (" + ((int)Timetable.TimetableType.Cycle).ToString("d") + ", " + ((int)Timetable.TimetableType.Custom).ToString("d") + ")",
                "WHERE ru.UserId = :userId",
                "AND ru.RevisionDate >= (SELECT MAX(RevisionDate) FROM AccessRevisions WHERE UserId = ru.UserId AND RevisionDate <= :revisionDateFrom)",
                "AND ru.RevisionDate <= :revisionDateTo",
                "AND rg.RevisionDate >= (SELECT MAX(RevisionDate) FROM AccessRevisions WHERE GroupId = rg.GroupId AND RevisionDate <= :revisionDateFrom)",
                "AND rg.RevisionDate <= :revisionDateTo",
            });

            // revisionDateFrom is referenced in both MAX subqueries and revisionDateTo in both
            // upper bounds. This query is not passed through PrepareWhereClause.
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DbMapParameter { Name = "revisionDateFrom", ParamType = DBManager.DbDateType, Value = revisionDateFrom },
                new DbMapParameter { Name = "revisionDateTo", ParamType = DBManager.DbDateType, Value = revisionDateTo },
            };
            return AccessMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Resolves a user's effective accesses at revisionDate. Group accesses come through
        /// UserAccessGroup rows, where the user's revision and the group's revision must both be
        /// current. Accesses owned directly by the user's current revision form a second branch
        /// tagged UGId 0. An unknown user or an empty placeIds returns an empty list, and a null
        /// placeIds means all places.
        /// </summary>
        public static List<Access> GetAccessesForUser(int userId, string cardNumber, DateTime revisionDate, List<int> placeIds = null, bool disabledAccesses = false)
        {
            var user = UsersRepository.GetUser(userId);
            if (user == null)
            {
                log.LogMessage(Message.LOG_IN, $"User (Id = {userId}) doesn't exist");
                return new List<Access>();
            }

            // When both cardNumber and user.Card are null, this counts as the main card. A null or
            // whitespace cardNumber turns off card filtering entirely, through isSearchingByCard.
            bool isMainCard = cardNumber == user.Card;
            bool isSearchingByCard = !string.IsNullOrWhiteSpace(cardNumber);
            bool shouldSearchByORUserGroups = true;
            bool hasPlaceIds = placeIds != null;
            if (hasPlaceIds && (placeIds.Count == 0)) // nie ma potrzeby blokować innych obszarów na podstawie braku przypisanych grup dla tego urządzenia
            {
                log.LogMessage(Message.LOG_IN, "Parameter placeIds has no places, so accesses cannot exist");
                return new List<Access>();
            }
            string strPlaceIds = hasPlaceIds ? string.Join(", ", placeIds) : string.Empty;

            // An additional card (not the user's main card) found among the user's cards decides
            // shouldSearchByORUserGroups from its AccessGroupId. A card that is not found leaves
            // the flag true.
            if (isSearchingByCard && !isMainCard)
            {
                var userCard = UserCardsRepository.GetByUserId(userId).Find(uc => uc.Card == cardNumber);
                if (userCard != null)
                {
                    shouldSearchByORUserGroups = userCard.AccessGroupId > 0;
                }
            }

            string sqlAccesses = string.Join("\n", new string[]
            {
                "SELECT " + AccessMap.SelectPropertiesWithAlias("a") + ",",
                "       ug.Id AS UGId",
                "FROM Accesses a",
                "JOIN UserAccessGroup ug",
                "    ON ug.aid = a.AccessGroup",
                "JOIN AccessRevisions ru",
                "    ON ru.Id = ug.AccessRevisionId",
                "JOIN AccessRevisions rg",
                "    ON rg.Id = a.AccessRevisionId",
                "JOIN (",
                "    SELECT GroupId,",
                "           UserId,",
                "           MAX(RevisionDate) AS RevisionDate",
                "    FROM AccessRevisions",
                "    WHERE RevisionDate <= :revisionDate",
                "    GROUP BY GroupId, UserId",
                ") du",
                "    ON du.GroupId = ru.GroupId",
                "    AND du.UserId = ru.UserId",
                "    AND du.RevisionDate = ru.RevisionDate",
                "JOIN (",
                "    SELECT GroupId,",
                "           UserId,",
                "           MAX(RevisionDate) AS RevisionDate",
                "    FROM AccessRevisions",
                "    WHERE RevisionDate <= :revisionDate",
                "    GROUP BY GroupId, UserId",
                ") dg",
                "    ON dg.GroupId = rg.GroupId",
                "    AND dg.UserId = rg.UserId",
                "    AND dg.RevisionDate = rg.RevisionDate",
                "WHERE a.Deleted = 0",
                hasPlaceIds ? "AND a.Place IN (" + strPlaceIds + ")" : string.Empty,
                "AND ug.Deleted = 0",
                "AND ug.codeksuid = :userId",
                isSearchingByCard ? "AND ug.CardNumber = :cardNumber" : string.Empty,
            });

            // The direct-user branch is skipped only for an additional card whose groups apply,
            // when disabledAccesses is false and isAdditionalCardsUserPermissions is off. For
            // example, the main card includes it, a card with AccessGroupId 0 includes it, and a
            // card with AccessGroupId 3 skips it. Turning the config flag on always includes it.
            if (!(!disabledAccesses && isSearchingByCard && !isMainCard && shouldSearchByORUserGroups) || CodeksConfigManager.isAdditionalCardsUserPermissions)
            {
                sqlAccesses = string.Join("\n", new string[]
                {
                    sqlAccesses,
                    "UNION ALL",
                    "SELECT " + AccessMap.SelectPropertiesWithAlias("a") + ",",
                    "       0 AS UGId",
                    "FROM Accesses a",
                    "JOIN AccessRevisions ru",
                    "    ON ru.Id = a.AccessRevisionId",
                    "JOIN (",
                    "    SELECT GroupId,",
                    "           UserId,",
                    "           MAX(RevisionDate) AS RevisionDate",
                    "    FROM AccessRevisions",
                    "    WHERE RevisionDate <= :revisionDate",
                    "    GROUP BY GroupId, UserId",
                    ") du",
                    "    ON du.GroupId = ru.GroupId",
                    "    AND du.UserId = ru.UserId",
                    "    AND du.RevisionDate = ru.RevisionDate",
                    "WHERE a.Deleted = 0",
                    "AND a.UserId = :userId",
                    hasPlaceIds ? "AND a.Place IN (" + strPlaceIds + ")" : string.Empty,
                });
            }
            // The ORDER BY applies to the whole union. Direct accesses (UGId 0) therefore sort
            // ahead of group-derived ones, and group rows follow in membership insert order.
            sqlAccesses += "\nORDER BY UGId";
            sqlAccesses = DBManager.dbHelper.PrepareWhereClause(sqlAccesses);

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            // cardNumber is bound only when the card filter line was added, so the parameter list
            // always matches the markers in the text.
            if (isSearchingByCard)
                parameters.Add(new DbMapParameter { Name = "cardNumber", ParamType = System.Data.DbType.String, Value = cardNumber });

            // Enumerable.GroupBy keeps groups in first-seen order and First takes the earliest
            // row, so the UGId ordering decides which access wins per place. Disabled entries are
            // dropped only after this choice. A disabled direct access therefore hides an enabled
            // group access at the same place.
            var accessList = AccessMap.SelectAllCustom(sqlAccesses, parameters)
                // remove duplicate access definitions for same place, prefer direct UserId access
                .GroupBy(a => a.Place)
                .Select(g => g.First())
                .Where(a => disabledAccesses || !a.DisableAccess)
                .ToList();

            log.LogMessage(Message.LOG_IN, $"{accessList.Count} accesses found for userId: {userId}");
            // When nothing matches, the parameters and the full SQL are logged to help reproduce
            // the query.
            if (accessList.Count == 0)
            {
                log.LogMessage(Message.LOG_IN, $"Query parameters - revisionDate: {revisionDate}, userId: {userId}, cardNumber: {cardNumber}");
                log.LogMessage(Message.LOG_IN, "Query: " + Environment.NewLine + sqlAccesses);
            }

            return accessList;
        }

        /// <summary>
        /// Writes a single access straight through AccessMap.Update, without the consistency checks
        /// or duplicate handling of UpdateAccesses.
        /// </summary>
        public static void UpdateAccess(Access access)
        {
            AccessMap.Update(access);
        }

        /// <summary>
        /// Reconciles the accesses stored for revisionId, limited to placeIds, with the given list.
        /// Places in the list are inserted or updated, duplicates are removed, and places in scope
        /// that are missing from the list are deleted. An empty placeIds does nothing. An empty
        /// accesses list skips validation and deletes every stored access in those places.
        /// </summary>
        public static void UpdateAccesses(int revisionId, List<Access> accesses, List<int> placeIds)
        {
            if (placeIds.Count == 0) // nie ma potrzeby blokować innych obszarów na podstawie braku przypisanych grup dla tego urządzenia
            {
                return;
            }

            var firstAccess = accesses.FirstOrDefault();
            if (firstAccess != null)
            {
                // zestaw uprawnień musi mieć przypisaną dokładnie jedną grupę lub jednego użytkownika
                int groupId = firstAccess.AccessGroup;
                int userId = firstAccess.UserId;
                // The first access fixes the owner, and every access must match it. Each must also
                // carry revisionId and a place inside placeIds. For example, group 4 with user 0
                // passes, while 0/0 or 4/9 throw before any write.
                if ((groupId == 0 && userId == 0) || (groupId != 0 && userId != 0) || accesses.Any(a => a.AccessRevisionId != revisionId || a.AccessGroup != groupId || a.UserId != userId || !placeIds.Contains(a.Place)))
                {
                    throw new ApplicationException("Inconsistent specified accesses!");
                }
            }

            // The stored rows are loaded once, before any write, through the place-filtered
            // lookup, which does not exclude soft-deleted rows.
            var oldAccesses = GetAccesses(revisionId, placeIds);

            foreach (var access in accesses)
            {
                // aktualizuj w IO tylko te rekordy, których wartość zmieniła się względem bazy
                List<Access> dbAccesses = oldAccesses.FindAll(a => a.Place == access.Place);
                if (dbAccesses.Count == 0)
                {
                    AccessMap.Insert(access);
                }
                else
                {
                    // The first stored row for the place is updated from the new access via Copy.
                    // Any other rows at that place are deleted. For example, two stored rows at
                    // place 1 leave one updated row.
                    AccessMap.Update(dbAccesses.First().Copy(access));
                    foreach (Access extaccess in dbAccesses.Skip(1)) // remaining duplicate items
                    {
                        AccessMap.Delete(extaccess);
                    }
                }
            }

            // remove access definitions that no longer exists
            List<int> accessesToRemove = oldAccesses.Select(a => a.Place).Except(accesses.Select(a => a.Place)).ToList();
            DeleteAccesses(revisionId, accessesToRemove);
        }

        /// <summary>
        /// Deletes one access row directly through AccessMap.Delete, without touching other rows of
        /// the same revision.
        /// </summary>
        public static void DeleteAccess(Access access)
        {
            AccessMap.Delete(access);
        }

        /// <summary>
        /// Deletes every access of the revision, whatever its place. The place-list overload
        /// instead treats an empty list as "delete nothing".
        /// </summary>
        public static void DeleteAccesses(int revisionId)
        {
            AccessMap.DeleteAllWhere(" where " + Access.FK_ACCESS_REVISION + " = " + revisionId);
        }

        public static void DeleteAccesses(int revisionId, List<int> placeIds)
        {
            if (placeIds.Count == 0) // nie ma potrzeby blokować innych obszarów na podstawie braku przypisanych grup dla tego urządzenia
            {
                return;
            }

            // Place ids are joined without spaces into the IN list. For example, revision 8 with
            // places [2, 5] gives "... = 8 AND <FK_PLACE> IN (2,5)".
            AccessMap.DeleteAllWhere("where " + Access.FK_ACCESS_REVISION + " = " + revisionId + $" AND {Access.FK_PLACE} IN (" + string.Join(",", placeIds) + ")");
        }

        /// <summary>
        /// Loads a group through GetIfSet, unlike GetAccessCollection, which calls Get.
        /// </summary>
        public static AccessesCollection Get(int groupId)
        {
            return FentevoObjectCollection<AccessesCollection>.GetIfSet(groupId);
        }

        /// <summary>
        /// Returns the groups linked to one revision by non-deleted UserAccessGroup rows, without
        /// checking whether that revision is current. Grouping on every group column collapses
        /// several links to the same group (for example, one link per card) into one row.
        /// MIN(ug.Id) then orders groups by their earliest link.
        /// </summary>
        public static List<AccessesCollection> GetAccessCollectionsByRevisionId(int revisionId)
        {
            var accessCollectionFields = AccessesCollectionMap.SelectPropertiesWithAlias("g");

            string sql = string.Join("\n", new string[]
            {
                "SELECT " + accessCollectionFields,
                "FROM AccessesCollections g",
                "JOIN UserAccessGroup ug",
                "    ON ug.aid = g.Id",
                "WHERE g.Deleted = 0",
                "AND ug.Deleted = 0",
                "AND ug.AccessRevisionId = :revisionId",
                "GROUP BY " + accessCollectionFields,
                "ORDER BY MIN(ug.Id)", // preserve insert order of user groups
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "revisionId", ParamType = System.Data.DbType.Int32, Value = revisionId },
            };
            return AccessesCollectionMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Non-deleted accesses that use the timetable, across all revisions and owners, current or
        /// not.
        /// </summary>
        public static List<Access> GetAccessesByTimetableId(int timetableId)
        {
            var whereClause = $"WHERE Deleted = 0 AND {Access.FK_TIMETABLE}={timetableId}";
            return AccessMap.SelectAllWhere(whereClause);
        }

        /// <summary>
        /// Returns the groups that have a group-owned access (UserId 0) at placeId in their current
        /// revision and at least one member link in a user's current revision. Disabled accesses
        /// still count here. A group without any member link is left out because the
        /// UserAccessGroup join is an inner join.
        /// </summary>
        public static List<AccessesCollection> GetAccessCollectionsByPlaceId(int placeId, DateTime revisionDate)
        {
            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + AccessesCollectionMap.SelectPropertiesWithAlias("g"),
                "FROM AccessesCollections g",
                "JOIN UserAccessGroup ug",
                "    ON ug.aid = g.Id",
                "JOIN Accesses a",
                "    ON a.AccessGroup = g.Id",
                "    AND a.UserId = 0",
                "JOIN AccessRevisions ru",
                "    ON ru.Id = ug.AccessRevisionId",
                "JOIN AccessRevisions rg",
                "    ON rg.Id = a.AccessRevisionId",
                "JOIN (",
                "    SELECT GroupId,",
                "           UserId,",
                "           MAX(RevisionDate) AS RevisionDate",
                "    FROM AccessRevisions",
                "    WHERE RevisionDate <= :revisionDate",
                "    GROUP BY GroupId, UserId",
                ") du",
                "    ON du.GroupId = ru.GroupId",
                "    AND du.UserId = ru.UserId",
                "    AND du.RevisionDate = ru.RevisionDate",
                "JOIN (",
                "    SELECT GroupId,",
                "           UserId,",
                "           MAX(RevisionDate) AS RevisionDate",
                "    FROM AccessRevisions",
                "    WHERE RevisionDate <= :revisionDate",
                "    GROUP BY GroupId, UserId",
                ") dg",
                "    ON dg.GroupId = rg.GroupId",
                "    AND dg.UserId = rg.UserId",
                "    AND dg.RevisionDate = rg.RevisionDate",
                "WHERE g.Deleted = 0",
                "AND a.Deleted = 0",
                "AND a.Place = :placeId",
                "ORDER BY g.Name",
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "placeId", ParamType = System.Data.DbType.Int32, Value = placeId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return AccessesCollectionMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Passes a null card, which the internal query reads as "no card filter", so links for
        /// every card are returned.
        /// </summary>
        public static List<AccessesCollection> GetAccessCollectionsByUserId(int userId, DateTime revisionDate)
        {
            return InternalGetAccessCollectionsByUserId(userId, null, revisionDate);
        }

        /// <summary>
        /// Maps a null card to an empty string, so a card filter is always applied. A zero-length
        /// card also matches links whose CardNumber is NULL.
        /// </summary>
        public static List<AccessesCollection> GetAccessCollectionsByUserId(int userId, string cardNumber, DateTime revisionDate)
        {
            string card = cardNumber ?? string.Empty;
            return InternalGetAccessCollectionsByUserId(userId, card, revisionDate);
        }

        /// <summary>
        /// Joins each membership to its own user's current revision. r.GroupId = 0 and r.UserId =
        /// ug.codeksuid require a user-owned revision of that same user. Deleted groups and deleted
        /// links are excluded, and groups come back in the order of their earliest link.
        /// </summary>
        private static List<AccessesCollection> InternalGetAccessCollectionsByUserId(int userId, string cardNumber, DateTime revisionDate)
        {
            bool isSearchingByCard = cardNumber != null;

            var accessCollectionFields = AccessesCollectionMap.SelectPropertiesWithAlias("g");

            string sql = string.Join("\n", new string[]
            {
                "SELECT " + accessCollectionFields,
                "FROM AccessesCollections g",
                "JOIN UserAccessGroup ug",
                "    ON ug.aid = g.Id",
                "JOIN AccessRevisions r",
                "    ON r.Id = ug.AccessRevisionId",
                "    AND r.GroupId = 0",
                "    AND r.UserId = ug.codeksuid",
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
                "WHERE g.Deleted = 0",
                "AND ug.Deleted = 0",
                "AND ug.codeksuid = :userId",
                isSearchingByCard ? "AND (ug.CardNumber = :cardNumber" + (cardNumber.Length == 0 ? " OR ug.CardNumber IS NULL" : "") + ")": string.Empty,
                "GROUP BY " + accessCollectionFields,
                "ORDER BY MIN(ug.Id)", // preserve insert order of user groups
            });

            // cardNumber is bound only when isSearchingByCard, that is, when the caller passed a
            // non-null card, so the parameter list matches the SQL.
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            if (isSearchingByCard)
                parameters.Add(new DbMapParameter { Name = "cardNumber", ParamType = System.Data.DbType.String, Value = cardNumber });
            return AccessesCollectionMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Filters all stored groups in memory by Type. Deleted-state handling is left to GetAll.
        /// </summary>
        public static List<AccessesCollection> GetAccessCollectionsByType(AccessCollectionType type)
        {
            return FentevoObjectCollection<AccessesCollection>.GetAll().FindAll(g => g.Type == type);
        }

        /// <summary>
        /// All membership rows of one revision ordered by Id, including soft-deleted rows, because
        /// no Deleted filter is applied.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroupsByRevisionId(int revisionId)
        {
            return UserAccessGroupMap.SelectAllWhere(
                "where " + UserAccessGroup.FK_ACCESS_REVISION + " = " + revisionId + " ORDER BY Id" // preserve insert order
            );
        }

        /// <summary>
        /// Returns membership rows that sit in a user's current revision and point to a group whose
        /// current revision has an enabled, non-deleted access at any of placeIds. A null or empty
        /// placeIds returns an empty list without querying.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroups(DateTime revisionDate, List<int> placeIds)
        {
            if (placeIds == null || placeIds.Count == 0)
                return new List<UserAccessGroup>();

            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + UserAccessGroupMap.SelectPropertiesWithAlias("ug"),
                "FROM UserAccessGroup ug",
                "JOIN Accesses a",
                "    ON a.AccessGroup = ug.aid",
                "JOIN AccessRevisions rg",
                "    ON rg.Id = a.AccessRevisionId",
                "JOIN (",
                "    SELECT GroupId,",
                "           UserId,",
                "           MAX(RevisionDate) AS RevisionDate",
                "    FROM AccessRevisions",
                "    WHERE RevisionDate <= :revisionDate",
                "    GROUP BY GroupId, UserId",
                ") dg",
                "    ON dg.GroupId = rg.GroupId",
                "    AND dg.UserId = rg.UserId",
                "    AND dg.RevisionDate = rg.RevisionDate",
                "JOIN AccessRevisions r",
                "    ON r.Id = ug.AccessRevisionId",
                "    AND r.GroupId = 0",
                "    AND r.UserId = ug.codeksuid",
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
                "WHERE ug.Deleted = 0",
                "AND a.Deleted = 0",
                "AND a.DisableAccess = 0",
                "AND a.Place IN (" + string.Join(", ", placeIds) + ")",
                "ORDER BY ug.Id", // preserve insert order of user groups
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return UserAccessGroupMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Non-deleted memberships pointing to groupId that belong to each member user's current
        /// revision at revisionDate.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroupsByGroupId(int groupId, DateTime revisionDate)
        {
            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + UserAccessGroupMap.SelectPropertiesWithAlias("ug"),
                "FROM UserAccessGroup ug",
                "JOIN AccessRevisions r",
                "    ON r.Id = ug.AccessRevisionId",
                "    AND r.GroupId = 0",
                "    AND r.UserId = ug.codeksuid",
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
                "WHERE ug.Deleted = 0",
                "AND ug.aid = :groupId",
                "ORDER BY ug.Id", // preserve insert order of user groups
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
                new DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId },
            };
            return UserAccessGroupMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Combines the memberships current at revisionDateFrom with those in user revisions
        /// strictly between the two dates. With revisions T1 &lt; T2 &lt; T3 and From between T1
        /// and T2, a To after T3 yields T1, T2 and T3. A To equal to T3 leaves T3 out. The outer
        /// DISTINCT removes rows that appear in both halves.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroupsByGroupId(int groupId, DateTime revisionDateFrom, DateTime revisionDateTo)
        {
            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + UserAccessGroupMap.SelectPropertiesWithAlias("ug"),
                "FROM (",
                "   SELECT ug.* " ,
                "   FROM UserAccessGroup ug",
                "   JOIN AccessRevisions r",
                "       ON r.Id = ug.AccessRevisionId",
                "       AND r.GroupId = 0",
                "       AND r.UserId = ug.codeksuid",
                "   JOIN (",
                "       SELECT GroupId,",
                "              UserId,",
                "              MAX(RevisionDate) AS RevisionDate",
                "       FROM AccessRevisions",
                "       WHERE RevisionDate <= :revisionDateFrom",
                "       GROUP BY GroupId, UserId",
                "   ) d",
                "       ON d.GroupId = r.GroupId",
                "       AND d.UserId = r.UserId",
                "       AND d.RevisionDate = r.RevisionDate",
                "   WHERE ug.Deleted = 0",
                "   AND ug.aid = :groupId",
                "   UNION ALL",
                "   SELECT ug.* " ,
                "   FROM UserAccessGroup ug",
                "   JOIN AccessRevisions r",
                "       ON r.Id = ug.AccessRevisionId",
                "       AND r.GroupId = 0",
                "       AND r.UserId = ug.codeksuid",
                "       AND r.RevisionDate > :revisionDateFrom",
                "       AND r.RevisionDate < :revisionDateTo",
                "   WHERE ug.Deleted = 0",
                "   AND ug.aid = :groupId",
                ") ug",
                "ORDER BY ug.Id", // preserve insert order of user groups
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "revisionDateFrom", ParamType = DBManager.DbDateType, Value = revisionDateFrom },
                new DbMapParameter { Name = "revisionDateTo", ParamType = DBManager.DbDateType, Value = revisionDateTo },
                new DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId },
            };
            return UserAccessGroupMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Returns the user's non-deleted memberships from the latest revision at or before
        /// revisionDateFrom through revisionDateTo inclusive. The query has no ORDER BY, so row
        /// order is whatever the database returns. No revision at or before From produces a NULL
        /// bound and an empty result.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroupsByUserId(int userId, DateTime revisionDateFrom, DateTime revisionDateTo)
        {
            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + UserAccessGroupMap.SelectPropertiesWithAlias("ug"),
                "FROM AccessRevisions ru",
                "JOIN UserAccessGroup ug",
                "    ON ug.AccessRevisionId = ru.Id",
                "    AND ug.Deleted = 0",
                "WHERE ru.UserId = :userId",
                "AND ru.RevisionDate >= (SELECT MAX(RevisionDate) FROM AccessRevisions WHERE UserId = ru.UserId AND RevisionDate <= :revisionDateFrom)",
                "AND ru.RevisionDate <= :revisionDateTo",
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DbMapParameter { Name = "revisionDateFrom", ParamType = DBManager.DbDateType, Value = revisionDateFrom },
                new DbMapParameter { Name = "revisionDateTo", ParamType = DBManager.DbDateType, Value = revisionDateTo },
            };
            return UserAccessGroupMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Non-deleted memberships in the user's current revision at revisionDate, in insert order.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroupsByUserId(int userId, DateTime revisionDate)
        {
            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + UserAccessGroupMap.SelectPropertiesWithAlias("ug"),
                "FROM UserAccessGroup ug",
                "JOIN AccessRevisions r",
                "    ON r.Id = ug.AccessRevisionId",
                "    AND r.GroupId = 0",
                "    AND r.UserId = ug.codeksuid",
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
                "WHERE ug.Deleted = 0",
                "AND ug.codeksuid = :userId",
                "ORDER BY ug.Id", // preserve insert order of user groups
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return UserAccessGroupMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// The SQL text begins at the alias ug rather than with a full SELECT, and it is handed to
        /// UserAccessGroupMap.Count unchanged. Membership is true when at least one non-deleted row
        /// links the user to groupId in the user's current revision.
        /// </summary>
        public static bool IsUserMemberOfAccessGroup(int userId, int groupId, DateTime revisionDate)
        {
            string sql = string.Join("\n", new string[]
            {
                " ug",
                "JOIN AccessRevisions r",
                "    ON r.Id = ug.AccessRevisionId",
                "    AND r.GroupId = 0",
                "    AND r.UserId = ug.codeksuid",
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
                "WHERE ug.Deleted = 0",
                "AND ug.codeksuid = :userId",
                "AND ug.aid = :groupId",
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DbMapParameter { Name = "groupId", ParamType = System.Data.DbType.Int32, Value = groupId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return UserAccessGroupMap.Count(sql, parameters) > 0;
        }

        /// <summary>
        /// Returns memberships in current user revisions for groups whose current group-owned
        /// access covers placeId. Disabled accesses are included, and only deleted accesses and
        /// deleted links are excluded.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroupsByPlaceId(int placeId, DateTime revisionDate)
        {
            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + UserAccessGroupMap.SelectPropertiesWithAlias("ug"),
                "FROM UserAccessGroup ug",
                "JOIN Accesses a",
                "    ON a.AccessGroup = ug.aid",
                "    AND a.UserId = 0",
                "JOIN AccessRevisions ru",
                "    ON ru.Id = ug.AccessRevisionId",
                "JOIN AccessRevisions rg",
                "    ON rg.Id = a.AccessRevisionId",
                "JOIN (",
                "    SELECT GroupId,",
                "           UserId,",
                "           MAX(RevisionDate) AS RevisionDate",
                "    FROM AccessRevisions",
                "    WHERE RevisionDate <= :revisionDate",
                "    GROUP BY GroupId, UserId",
                ") du",
                "    ON du.GroupId = ru.GroupId",
                "    AND du.UserId = ru.UserId",
                "    AND du.RevisionDate = ru.RevisionDate",
                "JOIN (",
                "    SELECT GroupId,",
                "           UserId,",
                "           MAX(RevisionDate) AS RevisionDate",
                "    FROM AccessRevisions",
                "    WHERE RevisionDate <= :revisionDate",
                "    GROUP BY GroupId, UserId",
                ") dg",
                "    ON dg.GroupId = rg.GroupId",
                "    AND dg.UserId = rg.UserId",
                "    AND dg.RevisionDate = rg.RevisionDate",
                "WHERE ug.Deleted = 0",
                "AND a.Deleted = 0",
                "AND a.Place = :placeId",
                "ORDER BY ug.Id", // preserve insert order of user groups
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "placeId", ParamType = System.Data.DbType.Int32, Value = placeId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return UserAccessGroupMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Keeps only links whose CardNumber equals the user's Card. The explicit IS NULL pair is
        /// needed because NULL = NULL is not true in SQL, so a user without a card still matches
        /// links without a card.
        /// </summary>
        public static List<UserAccessGroup> GetUserAccessGroupsForMainCard(int userId, DateTime revisionDate)
        {
            string sql = string.Join("\n", new string[]
            {
                "SELECT DISTINCT " + UserAccessGroupMap.SelectPropertiesWithAlias("ug"),
                "FROM UserAccessGroup ug",
                "JOIN Users u",
                "    ON u.Id = ug.codeksuid",
                "    AND (u.Card = ug.CardNumber OR (u.Card IS NULL AND ug.CardNumber IS NULL))",
                "JOIN AccessRevisions r",
                "    ON r.Id = ug.AccessRevisionId",
                "    AND r.GroupId = 0",
                "    AND r.UserId = ug.codeksuid",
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
                "WHERE ug.Deleted = 0",
                "AND ug.codeksuid = :userId",
                "ORDER BY ug.Id", // preserve insert order of user groups
            });

            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = System.Data.DbType.Int32, Value = userId },
                new DbMapParameter { Name = "revisionDate", ParamType = DBManager.DbDateType, Value = revisionDate },
            };
            return UserAccessGroupMap.SelectAllCustom(sql, parameters);
        }

        /// <summary>
        /// Replaces the memberships of revisionId with userGroups. Every row must carry revisionId
        /// and all rows must share one Uid, otherwise the method throws before any write. When the
        /// stored rows already match in order, nothing is written. Otherwise all rows of the
        /// revision are deleted and the list is inserted in its given order.
        /// </summary>
        public static void UpdateUserAccessGroups(int revisionId, List<UserAccessGroup> userGroups)
        {
            if (userGroups.Any(a => a.AccessRevisionId != revisionId))
            {
                throw new ApplicationException("Inconsistent revision id for specified groups!");
            }

            var firstUserGroup = userGroups.FirstOrDefault();
            if (firstUserGroup != null)
            {
                // zestaw grup musi mieć ten sam identyfikator użytkownika
                if (userGroups.Any(a => a.Uid != firstUserGroup.Uid))
                {
                    throw new ApplicationException("Inconsistent user id for specified groups!");
                }
            }

            var dbUserGroups = GetUserAccessGroupsByRevisionId(revisionId).OrderBy(ug => ug.Id).ToList();
            // The comparison is positional. Reordering the same groups therefore still triggers
            // the delete and re-insert, which keeps the Id-based insert order equal to the list
            // order.
            if (AreUserAccessGroupsEqual(userGroups, dbUserGroups))
            {
                return;
            }

            DeleteUserAccessGroups(revisionId); // remove all groups and re-insert new

            foreach (UserAccessGroup userGroup in userGroups)
            {
                UserAccessGroupMap.Insert(userGroup);
            }
        }

        /// <summary>
        /// Equal only when both lists have the same count and each index pairs the same Aid and
        /// CardNumber. Ids, Uid and revision are ignored. For example, [g1/c1, g2/null] and
        /// [g2/null, g1/c1] are unequal. Two null CardNumbers compare as equal.
        /// </summary>
        public static bool AreUserAccessGroupsEqual(List<UserAccessGroup> userGroupsA, List<UserAccessGroup> userGroupsB)
        {
            if (userGroupsA.Count != userGroupsB.Count)
            {
                return false;
            }
            for (int i = 0; i < userGroupsA.Count; i++)
            {
                UserAccessGroup ugA = userGroupsA[i];
                UserAccessGroup ugB = userGroupsB[i];
                if (ugA.Aid != ugB.Aid || ugA.CardNumber != ugB.CardNumber)
                {
                    return false;
                }
            }
            return true;
        }

        public static void DeleteUserAccessGroups(int revisionId)
        {
            // Removes every membership row of the revision, including soft-deleted ones, because
            // the filter is on the revision key alone.
            UserAccessGroupMap.DeleteAllWhere("where " + UserAccessGroup.FK_ACCESS_REVISION + " = " + revisionId);
        }

        public static void DeleteUserAccessGroups(List<int> userGroupIds)
        {
            // An empty id list returns at once, so no IN () clause is ever produced.
            if (userGroupIds.Count == 0)
            {
                return;
            }

            UserAccessGroupMap.DeleteAllWhere("where Id IN (" + string.Join(",", userGroupIds) + ")");
        }

        /// <summary>
        /// Exact, case-sensitive name match across all types, returning every group that shares the
        /// name.
        /// </summary>
        public static List<AccessesCollection> GetAccessCollectionsByName(string GroupName)
        {
            return FentevoObjectCollection<AccessesCollection>.GetAll().Where(ac => ac.Name == GroupName).ToList();
        }

        /// <summary>
        /// True when the timetable of the user's current revision is a time-attendance one, or when
        /// that holds for the current revision of any group linked to that user revision. Group ids
        /// are de-duplicated, so a group linked for several cards is checked once. The links come
        /// from GetUserAccessGroupsByRevisionId, which applies no Deleted filter.
        /// </summary>
        public static bool UserHasDefaultTimetable(int userId, DateTime revisionDate)
        {
            var rev = AccessRevisionsRepository.GetCurrentByUserId(userId, revisionDate);
            if (TimetablesRepository.IsTimeAttendance(rev.TimetableId))
            {
                return true;
            }

            var userGroups = GetUserAccessGroupsByRevisionId(rev.Id);
            foreach (int aid in userGroups.Select(uag => uag.Aid).Distinct())
            {
                var gRev = AccessRevisionsRepository.GetCurrentByGroupId(aid, revisionDate);
                if (TimetablesRepository.IsTimeAttendance(gRev.TimetableId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
