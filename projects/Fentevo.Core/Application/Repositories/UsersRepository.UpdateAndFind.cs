/*
 * Updates and looks up user records kept in FentevoObjectCollection<User>. Update is the main
 * write path. It merges the incoming user into the stored one and saves it. It then applies card
 * deletions and additions, syncs the calendar on the current access revision, rebuilds access
 * groups through UpdateGroups and updates rights. Last, it marks a database change for hardware.
 * The Find and Get methods resolve users from card numbers, ids, usernames, email, plates or MQTT
 * ids, several falling back from the main card to UserCard rows. GetPresentUsers assembles raw SQL
 * over each user's latest passage event, and Login matches a username or card against directory or
 * stored credentials.
 */
using Fentevo.Domain;
using Fentevo.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;
using System.Data;
using Fentevo.FentevoLib.Utils;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.Application.Services.Authentication.LDAP;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using System.Data.Common;
using Fentevo.FentevoLib.Translations;
using PelmeRia;

namespace Fentevo.Application.Repositories
{
    public partial class UsersRepository
    {
        // This command updates an existing user (matched using Id) and any changes
        // made to access groups are applied to the main card number - use UpdateGroups method for changing access
        // groups of additional cards, or the UserData extensions to use this method...
        // Comparison is made within this method to check whether the user groups have changed because otherwise
        // there's no way of knowing (we don't get any event)
        public static void Update(User u, List<int> accessGroupIds = null, List<int> deletedCardIds = null, List<UserCard> cards = null, List<UserRight> newRights = null, DateTime? revisionDate = null, bool updateRevision = true, List<UserRight> changedRightsForFlexibleWorkingHours = null)
        {
            // Stored instance for this Id, or null when none is loaded. It supplies the real card
            // number and reference id, and later becomes the object that is saved.
            var orig = FentevoObjectCollection<User>.GetIfSet(u.Id);
            if (orig != null)
            {
                // Copy card no if it is the same but protected
                if (!string.IsNullOrEmpty(u.Card) && (u.Card == u.CardProtected) && u.Card.Replace("*", "") == "")
                    u.Card = Convert.ToUInt64(orig.Card).ToString();
          
                // copy the old reference id so it is not forgotten/overridden …
                u.UserReferenceId = orig.UserReferenceId;
            }

           
            // correctUserData may hand back a different instance, so u is reassigned before any of
            // its fields are read below.
            u = correctUserData(u);
        
            // Use latest revision - usually now, but passed in revisionDate could override

            DateTime rev = DateTime.Now;
            // rev decides which access revision and which group rows are read and written further
            // down, both here and in UpdateGroups.
            if (revisionDate != null)
            {
                rev = revisionDate.Value;
            }

            // Record existing groups so we can see if they've been changed
            if (accessGroupIds == null)
            {
                // With no group list passed, the main card's groups at rev are read. If any row is
                // bound to a card number other than the (possibly new) main card, their ids are
                // passed on so UpdateGroups rebuilds them under the new card. Example: the card
                // changes from 100 to 200 with groups 3 and 5, so accessGroupIds becomes [3, 5].
                // If every row already matches, the list stays null and UpdateGroups leaves the
                // stored groups alone.
                var currentGroups = AccessGroupsRepository.GetUserAccessGroupsForMainCard(orig.Id, rev);
                if (currentGroups.Any(g => g.CardNumber != u.Card))
                {
                    accessGroupIds = currentGroups.Select(g => g.Aid).ToList();
                }
            }

            // Set on u before CopyToUser so the timestamp is carried into orig, which is what gets
            // saved.
            u.LastChange = DateTime.Now;

            log.LogMessage(Message.USER, "Updating user:" + u.Id.ToString() + " " + u.LastAndFirstName);
            // orig is passed by ref and receives u's values, and orig rather than u is what is
            // saved. Later steps keep reading from u.
            u.CopyToUser(false, ref orig);

            FentevoObjectCollection<User>.Save(orig);

            // Card deletions run before the incoming cards are saved. Both steps are skipped for a
            // null or empty list.
            if (deletedCardIds != null && deletedCardIds.Count > 0)
            {
                UserCardsRepository.Delete(u.Id, deletedCardIds);
            }

            if (cards != null && cards.Count > 0)
            {
                UserCardsRepository.Save(u.Id, cards);
            }

            // Only the CalendarId of the revision current at rev is synced, and it is saved only
            // when the value actually differs.
            if (updateRevision)
            {
                // update calendar id on current revision
                AccessRevision rx = AccessRevisionsRepository.GetCurrentByUserId(u.Id, rev);
                if (rx != null && rx.CalendarId != u.CalendarId)
                {
                    rx.CalendarId = u.CalendarId;
                    AccessRevisionsRepository.Save(rx);
                }
            }

            // Groups are rebuilt after cards are saved because UpdateGroups reads the user's cards
            // back from UserCardsRepository. With a null list it only ensures that a revision
            // exists.
            UpdateGroups(u, accessGroupIds, rev);
            UpdateChangedFlexibleWorkingHoursRights(u, changedRightsForFlexibleWorkingHours);
            UpdateRights(u, newRights);
            // Runs after every user, card, group and right write so hardware sees one change
            // marker for the whole update.
            CodeksConfigManager.UpdateLastDbChangeForHardware();
        }

        /// <summary>
        /// Sets the value and saves the given instance directly, without the merge, revision or
        /// group handling that Update performs.
        /// </summary>
        public static void UpdateDynamicAccess(User u, int da)
        {
            u.DynamicAccess = da;
            FentevoObjectCollection<User>.Save(u);
        }

        /// <summary>
        /// Returns true only when the event was copied onto the user and saved. It returns false
        /// for a null user or event, and for an event older than the stored one.
        /// </summary>
        public static bool UpdateLastEvent(User user, HardwareEvent hardwareEvent)
        {
            if (user == null) return false;
            if (hardwareEvent == null) return false;
            // This preempts db triggers in distributor data sources....
            if (user.LastEventTime > hardwareEvent.EventTime) return false;

            user.LastEventId = hardwareEvent.Id;
            user.LastEventType = hardwareEvent.EventId;
            user.LastEventPlaceId = hardwareEvent.PlaceId;
            user.LastEventTime = hardwareEvent.EventTime;
            FentevoObjectCollection<User>.Save(user);
            return true;
        }

        /// <summary>
        /// Builds the full set of UserAccessGroup rows for the main card and every additional card.
        /// It ensures the user has a current revision and writes the rows only when groupIds is not
        /// null.
        /// </summary>
        public static void UpdateGroups(User user, List<int> groupIds, DateTime revisionDate)
        {
            List<int> ids = new List<int>();

            if (groupIds != null)
            {
                // Non-positive ids are dropped and duplicates removed, so [0, 3, 3, -1, 5] becomes
                // [3, 5].
                ids.AddRange(groupIds.Where(gid => gid > 0).Distinct());
            }

            List<UserAccessGroup> uags = new List<UserAccessGroup>();

            foreach (int gid in ids)
            {
                // The main card gets one row per group, tagged with user.Card.
                uags.Add(new UserAccessGroup { Uid = user.Id, Aid = gid, CardNumber = user.Card });
            }

            List<UserCard> cards = UserCardsRepository.GetByUserId(user.Id);

            foreach (UserCard uc in cards)
            {
                // A card row without a number gets no group rows at all.
                if (String.IsNullOrEmpty(uc.Card))
                {
                    continue;
                }

                // An AccessGroupId of 0 makes the additional card inherit every main-card group.
                // Any other value gives it only that single group. With ids [3, 5], a card with
                // group 0 yields rows 3 and 5, while a card with group 7 yields only row 7.
                if (uc.AccessGroupId == 0)
                {
                    foreach (int gid in ids)
                    {
                        uags.Add(new UserAccessGroup { Uid = user.Id, Aid = gid, CardNumber = uc.Card });
                    }
                }
                else
                {
                    uags.Add(new UserAccessGroup { Uid = user.Id, Aid = uc.AccessGroupId, CardNumber = uc.Card });
                }
            }

            AccessRevision existing = AccessRevisionsRepository.GetCurrentByUserId(user.Id, revisionDate);

            // A user with no revision at the date gets an initial one with GroupId 0, zeroed
            // timetable, region and shift, and the user's calendar. Its message is translated into
            // the default language.
            if (existing == null)
            {
                existing = new AccessRevision
                {
                    GroupId = 0,
                    UserId = user.Id,
                    TimetableId = 0,
                    CalendarId = user.CalendarId,
                    RegionId = 0,
                    ShiftId = 0,
                    RevisionDate = AccessRevision.InitialRevisionDate,
                    RevisionMessage = TranslationManager.Translate("ac_initial_revision", "Initial revision", CodeksConfigManager.codeksDefaultLanguage)
                };

                // Saved before the rows are linked, so that existing.Id is available for a newly
                // created revision.
                AccessRevisionsRepository.Save(existing);
            }
                
            if (groupIds != null)
            {
                // Only update user access groups if they are provided, otherwise we will destroy the current state
                foreach (UserAccessGroup uag in uags)
                {
                    // Every rebuilt row is attached to the current revision, and
                    // UpdateUserAccessGroups then receives the whole set for that revision id.
                    uag.AccessRevisionId = existing.Id;
                }
                AccessGroupsRepository.UpdateUserAccessGroups(existing.Id, uags);
            
            }

        }

        /// <summary>
        /// Looks up the main card by its truncated value first, then the additional cards. It
        /// returns null when neither holds that value.
        /// </summary>
        public static string GetFullCardNumber(uint truncated)
        {
            var user = FentevoObjectCollection<User>.GetOneByPropertyIfSet("CardTruncated", truncated);
            var card = user?.Card;

            if (card is null)
            {
                var userCard = FentevoObjectCollection<UserCard>.GetOneByPropertyIfSet("CardTruncated", truncated);
                card = userCard?.Card;
            }
                

            return card;
        }

        /// <summary>
        /// Scans the five-digit range in ascending order and returns the first number held by
        /// neither a main card nor an additional card. Each step runs two lookups, so a nearly full
        /// range costs up to 90,000 iterations. An exception is thrown when every number is taken.
        /// </summary>
        public static string GetUnusedSystemCardNumber()
        {
            const int startId = 10_000;  // 5 digits - forced in code
            const int endId = 99_999;    // 5 digits - forced in code

            for (int i = startId; i <= endId; i++)
            {
                var cardNumber = i.ToString();
                // FindByCardNumber returns null for numbers that TryGetReservedCardIdType
                // recognises, so for those only the UserCard lookup below decides.
                var u = FindByCardNumber(cardNumber);
                if (u != null)
                    continue;

                var uc = UserCardsRepository.GetFirstByCard(cardNumber);
                if (uc != null)
                    continue;

                return cardNumber;
            }
            throw new FentevoExceptionBadData("Unable to find unused system card number");
        }

        /// <summary>
        /// Returns null for null or empty input and for reserved card ids. Otherwise it tries the
        /// main card, then resolves the owner of a matching additional card through GetUser.
        /// </summary>
        public static User FindByCardNumber(string card)
        {
            if (string.IsNullOrEmpty(card))
                return null;

            User user = null;
            if (TryGetReservedCardIdType(card, out var _))
                return user;

            user = FindByMainCardNumber(card);

            if (user is null)
            {
                var userCard = FentevoObjectCollection<UserCard>.GetOneByPropertyIfSet("Card", card);
                if (userCard != null)
                    user = GetUser(userCard.UserId);
            }

            return user;
        }

        public static User FindByMainCardNumber(string card)
        {
            // Matches only the main card field, never additional UserCard rows.
            var user = FentevoObjectCollection<User>.GetOneByPropertyIfSet("Card", card);
            return user;
        }

        public static User FindByReferenceId(int? refId)
        {
            // A null refId is passed through to the property lookup unchanged.
            var user = FentevoObjectCollection<User>.GetOneByPropertyIfSet("UserReferenceId", refId);
            return user;
        }

        /// <summary>
        /// Linear scan over all loaded users with an exact, case-sensitive comparison. The first
        /// match wins.
        /// </summary>
        public static User FindByPersonalId(string pid)
        {
            if (pid == null || pid == "")
                return null;

            else
            {
                foreach (var user in FentevoObjectCollection<User>.GetAll())
                {
                    if (user.PersonalId == pid)
                        return user;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns null, with an empty unknownIds, for a null or empty list. Otherwise each id
        /// matched on the chosen column is removed from the caller's own list. An unsupported
        /// column type matches nothing and leaves every id unknown. Each list entry adds its first
        /// matching user, so a repeated id adds that user again.
        /// </summary>
        public static List<User> GetUserListFromIdList(List<string> idList, SettingsRepository.UserDataColumns userIdType, out List<string> unknownIds)
        {
            var users = new List<User>();
            unknownIds = new List<string>();

            if (idList == null || idList.Count == 0)
            {
                return null;
            }
            else
            {

                List<User> dbUsers = FentevoObjectCollection<User>.GetAll();

                if (userIdType == SettingsRepository.UserDataColumns.PersonalID)
                {
                    for (int i = 0; i < idList.Count; ++i)
                    {
                        string wIdx = idList[i];
                        foreach (User u in dbUsers)
                        {
                            if (wIdx == u.PersonalId)
                            {
                                users.Add(u);
                                // After RemoveAt the next id shifts into slot i, and the decrement
                                // keeps it from being skipped. For ["a", "b"], matching "a" at i =
                                // 0 leaves ["b"] with i = -1, and the loop's increment then reads
                                // "b" at 0.
                                idList.RemoveAt(i);
                                i -= 1;
                                break;
                            }
                        }
                    }
                }
                else if (userIdType == SettingsRepository.UserDataColumns.ExternalID)
                {
                    for (int i = 0; i < idList.Count; ++i)
                    {
                        string wIdx = idList[i];
                        foreach (User u in dbUsers)
                        {
                            if (wIdx == u.ExternalId)
                            {
                                users.Add(u);
                                idList.RemoveAt(i);
                                i -= 1;
                                break;
                            }
                        }
                    }
                }
                else if (userIdType == SettingsRepository.UserDataColumns.ExportID)
                {
                    for (int i = 0; i < idList.Count; ++i)
                    {
                        string wIdx = idList[i];
                        foreach (User u in dbUsers)
                        {
                            if (wIdx == u.ExportId)
                            {
                                users.Add(u);
                                idList.RemoveAt(i);
                                i -= 1;
                                break;
                            }
                        }
                    }
                }

                // unknownIds is the same list object the caller passed in, now holding only the
                // ids that matched nobody.
                unknownIds = idList;

                return users;
            }

        }

        public static User FindByExternalId(string externalId)
        {
            if (string.IsNullOrEmpty(externalId))
            {
                return null;
            }

            // Exact, case-sensitive match. The first loaded user with the id wins.
            return FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.ExternalId == externalId);
        }

        /// <summary>
        /// Only users allowed to log in can match, and the comparison is exact and case-sensitive,
        /// unlike the one in Login.
        /// </summary>
        public static User FindByUsername(string Username)
        {
            if (Username == null || Username == "")
                return null;

            foreach (var user in FentevoObjectCollection<User>.GetAll())
            {
                if (user.IsLoginAllowed && user.Username == Username)
                    return user;
            }

            return null;
        }

        public static User FindByEmail(string mail)
        {
            // Matching is ordinal and ignores case. Users without an email are skipped, and a null
            // mail matches nobody.
            var user = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.Email != null && u.Email.Equals(mail, StringComparison.OrdinalIgnoreCase));

            return user;
        }

        public static User FindByVehicleRegistrationPlate(string vehicleRegistrationPlate)
        {
            // Main plate fields are compared with EqualsLicencePlate. Failing that, the owner of a
            // matching UserCard is loaded with Get rather than GetIfSet.
            var user = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.VehicleRegistrationPlate != null && u.VehicleRegistrationPlate.EqualsLicencePlate(vehicleRegistrationPlate));

            if (user is null)
            {
                var userCard = UserCardsRepository.FindByVehicleRegistrationPlate(vehicleRegistrationPlate);
                if (userCard != null)
                    user = FentevoObjectCollection<User>.Get(userCard.UserId);
            }

            return user;
        }

        public static User FindByMqttId(string mqttId)
        {
            // MQTT ids are only looked up on UserCard rows, never on the user record itself.
            var userCard = UserCardsRepository.FindByMqttId(mqttId);
            if (userCard != null)
                return FentevoObjectCollection<User>.Get(userCard.UserId);

            return null;
        }


        /// <summary>
        /// Returns each user whose latest in or out passage event within the window, and not before
        /// the last counter reset, puts them in a place. Results are ordered by name and personal
        /// id. A null filter list means no filtering.
        /// </summary>
        public static List<PresentUser> GetPresentUsers(DateTime fromTime, DateTime toTime, List<int> placeIds = null, List<int> departmentIds = null)
        {
            var placeIdsSpecified = placeIds != null;
            var departmentIdsSpecified = departmentIds != null;

            // A reversed time range or an explicitly empty filter list yields an empty result
            // without querying.
            if (fromTime > toTime)
            {
                return new List<PresentUser>();
            }

            if (placeIdsSpecified && placeIds.Count == 0)
            {
                return new List<PresentUser>();
            }

            if (departmentIdsSpecified && departmentIds.Count == 0)
            {
                return new List<PresentUser>();
            }

            List<int> inPlaceEventIds;
            List<int> outsidePlaceEventIds;

            // The configured mode decides which event ids mean entering or leaving. Standard mode
            // uses granted and open-lock passes as entering and denied passes as leaving.
            // Anti-passback mode uses its own in and out events. Any other mode throws.
            switch (CodeksConfigManager.presentInRoomMode)
            {
                case CodeksConfigManager.PresentInRoomModes.Standard:
                    inPlaceEventIds = new List<int>
                    {
                        (int)E_EventId.EVENT_PASS_GRANTED,
                        (int)E_EventId.EVENT_PASS_OPENLOCK
                    };

                    outsidePlaceEventIds = new List<int>
                    {
                        (int)E_EventId.EVENT_PASS_DENIED
                    };
                    break;
                case CodeksConfigManager.PresentInRoomModes.AntiPassback:
                    inPlaceEventIds = new List<int>
                    {
                        (int)E_EventId.EVENT_PASS_APB_IN
                    };

                    outsidePlaceEventIds = new List<int>
                    {
                        (int)E_EventId.EVENT_PASS_APB_OUT
                    };
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(CodeksConfigManager.presentInRoomMode), CodeksConfigManager.presentInRoomMode, "Present in room mode is not supported!");
            }

            var inPlaceOutPlaceEvents = inPlaceEventIds.Concat(outsidePlaceEventIds).ToList();

            // The last counter reset inside the window moves the lower bound. Without one,
            // fromTime is used, so events before a reset never count.
            var resetTime = HardwareEventsRepository.GetLastResetCounters(fromTime, toTime)?.EventTime ?? fromTime;

            // When an active visitor holds the user's card at toTime, the visitor's names replace
            // the user's in the result.
            var sql = string.Join("\n", new[]
            {
                "SELECT *",
                "FROM (",
                "    SELECT DISTINCT",
                "        u.Id,",
                "        u.CardType,",
                "        CASE WHEN av.Id IS NULL THEN u.Lastname ELSE av.Lastname END AS Lastname,",
                "        CASE WHEN av.Id IS NULL THEN u.Firstname ELSE av.Firstname END AS Firstname,",
                "        u.PersonalId,",
                "        d.Name AS DepartmentName,",
                "        he.UserTokenProtected,",
                "        he.EventTime,"
            });

            // Hierarchical mode derives the place: a PassageToPlaceId of -1 gives 0, a positive
            // one gives that place, an entering event gives the reader place's parent, and a
            // leaving event gives its grandparent. Anything else gives 0.
            if (CodeksConfigManager.AdvancedHierarchicalAPBMode)
            {
                sql = string.Join("\n", new[]
                {
                    sql,
                    "        CASE",
                    "            WHEN p.PassageToPlaceId = -1 THEN 0",
                    "            WHEN p.PassageToPlaceId > 0 THEN p.PassageToPlaceId",
                    $"            WHEN he.EventId IN ({string.Join(", ", inPlaceEventIds)}) THEN p.Parent",
                    $"            WHEN he.EventId IN ({string.Join(", ", outsidePlaceEventIds)}) THEN p.Grandparent",
                    "            ELSE 0",
                    "        END AS PlaceId"
                });
            }
            else
            {
                // Standard derivation: an entering event at a place with a parent gives that
                // parent, and every other case gives 0.
                sql = string.Join("\n", new[]
                {
                    sql,
                    "        CASE",
                    $"            WHEN p.Parent > 0 AND he.EventId IN ({string.Join(", ", inPlaceEventIds)}) THEN p.Parent",
                    "            ELSE 0",
                    "        END AS PlaceId"
                });
            }

            // The hel subquery finds each user's latest matching event time, and he is joined back
            // on that time. Two events at the same instant can therefore produce two rows, which
            // DISTINCT only merges when they are identical.
            sql = string.Join("\n", new[]
            {
                sql,
                "    FROM Users u",
                "    LEFT JOIN Departments d",
                "        ON d.Id = u.DepartmentId",
                "        AND d.Deleted = 0",
                "    LEFT JOIN ActiveVisitors av",
                "        ON av.Card = u.Card",
                $"        AND {DBManager.DbParamChar}toTime BETWEEN av.TimeIn AND av.TimeOut",
                "    JOIN (",
                "        SELECT UserId, MAX(EventTime) AS EventTime",
                "        FROM HardwareEvents",
                $"        WHERE EventId IN ({string.Join(", ", inPlaceOutPlaceEvents)})",
                $"        AND EventTime BETWEEN {DBManager.DbParamChar}fromTime AND {DBManager.DbParamChar}toTime",
                "        GROUP BY UserId",
                "    ) hel",
                "        ON hel.UserId = u.Id",
                "    JOIN HardwareEvents he",
                "        ON he.UserId = u.Id",
                $"        AND he.EventId IN ({string.Join(", ", inPlaceOutPlaceEvents)})",
                "        AND he.EventTime = hel.EventTime"
            });

            // The derived table gives top-level places 0 for Parent and Grandparent. Child places
            // get their parent, and a grandparent only when that parent itself has one.
            if (CodeksConfigManager.AdvancedHierarchicalAPBMode)
            {
                sql = string.Join("\n", new[]
                {
                    sql,
                    "    JOIN (",
                    "        SELECT",
                    "            pp.Id,",
                    "            pp.PassageToPlaceId,",
                    "            0 AS Parent,",
                    "            0 AS Grandparent",
                    "        FROM Places pp",
                    "        WHERE pp.Deleted = 0",
                    "        AND pp.Parent <= 0",
                    "        UNION ALL",
                    "        SELECT",
                    "            pp.Id,",
                    "            pp.PassageToPlaceId,",
                    "            pp.Parent,",
                    "            CASE WHEN pg.Parent > 0 THEN pg.Parent ELSE 0 END AS Grandparent",
                    "        FROM Places pp",
                    "        JOIN Places pg",
                    "            ON pg.Id = pp.Parent",
                    "            AND pg.Deleted = 0",
                    "        WHERE pp.Deleted = 0",
                    "        AND pp.Parent > 0",
                    "    ) p",
                    "        ON p.Id = he.PlaceId"
                });
            }
            else
            {
                sql = string.Join("\n", new[]
                {
                    sql,
                    "    JOIN Places p",
                    "        ON p.Id = he.PlaceId",
                    "        AND p.Deleted = 0"
                });
            }

            // Event and filter ids are integers written into the SQL text, while times go in as
            // parameters. The place filter sits on the outer query so it compares the computed
            // PlaceId.
            sql = string.Join("\n", new[]
            {
                sql,
                "    WHERE u.Deleted = 0",
                departmentIdsSpecified ? "    AND u.DepartmentId IN (" + string.Join(", ", departmentIds) + ")" : string.Empty,
                $"    AND he.EventTime >= {DBManager.DbParamChar}resetTime",
                ") pu",
                placeIdsSpecified ? "WHERE pu.PlaceId IN (" + string.Join(", ", placeIds) + ")" : string.Empty,
                "ORDER BY pu.Lastname, pu.Firstname, pu.PersonalId"
            });
            List<PresentUser> users = new List<PresentUser>();

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.AddParameter("fromTime", DBManager.DbDateType, fromTime);
                cmd.AddParameter("toTime", DBManager.DbDateType, toTime);
                cmd.AddParameter("resetTime", DBManager.DbDateType, resetTime);
                using (DbDataReader r = cmd.ExecuteReader())
                {
                    // Each row becomes one PresentUser built straight from the reader.
                    while (r.HasRows && r.Read())
                    {
                        users.Add(new PresentUser(r));
                    }
                }
            }

            return users;
        }

        /// <summary>
        /// Walks all users and returns the first one whose name or card branch succeeds. It returns
        /// null when username is null or nothing matches.
        /// </summary>
        public static User Login(string username, string password, bool allowUserCardLogin, string clientId, string serverId)
        {
            if (username == null) return null;

            var users = FentevoObjectCollection<User>.GetAll();

            foreach (var user in users)
            {
                // SessionManager.UserLogin gives no session to a user without IsLoginAllowed, so
                // neither the name nor the card branch returns one.
                if (!user.IsLoginAllowed) continue;
                // Usernames are compared case-insensitively by uppercasing both sides.
                if (!string.IsNullOrEmpty(user.Username) && user.Username.ToUpper() == username.ToUpper())
                {
                    // With directory authentication on, the password is checked against the
                    // configured domain. Success returns at once, and failure is logged with
                    // whatever provider details exist.
                    if (CodeksConfigManager.isADAuthentication)
                    {
                        LdapAuthenticationService ah = new LdapAuthenticationService(CodeksConfigManager.ADDomain, CodeksConfigManager.isADAuthenticationOverSSL);

                        // Validate login credentials with AD
                        var authResult = ah.ValidateCredentials(username, password);

                        // Return found user if login successful
                        if (authResult.IsAuthenticated)
                        {
                            return user;
                        }

                        // Login was unsuccessful
                        string message = $"ActiveDirectory authentication failed: FailureReason = {authResult.FailureReason}";

                        var adDetails = authResult?.ProviderDetails;

                        if (adDetails != null)
                        {
                            message += $", LdapResultCode = {adDetails.LdapResultCode}";

                            if (adDetails.AdSubCode != null)
                            {
                                message += ", AdSubCode = " + adDetails.AdSubCode;
                            }

                            if (!string.IsNullOrEmpty(adDetails.ServerErrorMessage))
                            {
                                message += ", ServerErrorMessage = " + adDetails.ServerErrorMessage;
                            }
                        }

                        log.LogMessage(Message.WARNING, message, "User.Login", null);

                        // If fallback is disabled immediately admit defeat
                        if (!CodeksConfigManager.isADFallbackEnabled)
                        {
                            return null;
                        }

                        log.LogMessage(Message.WARNING, "Trying fallback authentication", "User.Login", null);
                        // otherwise continue the login attempt with DB-stored credentials
                    }

                    // Database credentials use one of two hash schemes. When clientId and serverId
                    // are given, the sent value must equal SHA256(clientId + serverId + stored
                    // hash). Otherwise SHA256(SystemGUID + username + password) must equal the
                    // stored hash.
                    if (!string.IsNullOrEmpty(password))
                    {
                        if (!string.IsNullOrEmpty(user.Password))
                        {
                            if (!string.IsNullOrEmpty(clientId) && !string.IsNullOrEmpty(serverId))
                            {
                                // Sending the value derived from the system GUID and username only
                                // logs a warning. The normal comparison below still decides the
                                // result.
                                var defaultPassword = Hashing.SHA256Hash(clientId + serverId + Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + user.Username));
                                if (password == defaultPassword)
                                {
                                    log.LogMessage(Message.WARNING, "Missing password on login", "User.Login", null);
                                }

                                var wStr = Hashing.SHA256Hash(clientId + serverId + user.Password);
                                if (wStr == password)
                                    return user;
                                
                            }
                            else
                            {
                                // The hash is built from the typed username, not user.Username, so
                                // its letter case affects the result even though the name match
                                // above ignores case.
                                var wStr = Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + username + password);
                                if (wStr == user.Password)
                                    return user;
                            }
                        }
                        else
                        {
                            log.LogMessage(Message.WARNING, "User has no password set", "User.Login", null);
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.WARNING, "Missing password on login", "User.Login", null);
                    }
                }
                else if (!string.IsNullOrEmpty(user.Username) 
                            && user.Card != null 
                            && !string.IsNullOrEmpty(user.Card)
                            && SettingsRepository.GetValue("ta_enable_user_card_login", false)
                            && allowUserCardLogin)
                {
                    // Card login treats the typed username as a card number, checking the main
                    // card and then the active additional cards. It only applies when the setting
                    // and allowUserCardLogin are both on, and only to users that have a username
                    // and a main card.
                    if (user.Card == username)
                        return user;
                    var additionalCards = UserCardsRepository.GetActiveByUserId(user.Id);
                    foreach(UserCard uc in additionalCards)
                    {
                        if (uc.Card == username)
                            return user;
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// A right whose ObjectId is "0" covers all departments. User ids are deduplicated, and
        /// users not loaded in the collection are skipped.
        /// </summary>
        public static List<User> GetUsersWithDepartmentRight(AdminRight.ObjectTypeEnum right, int departmentId)
        {
            List<User> users = new List<User>();
            foreach (int uid in FentevoObjectCollection<UserRight>.GetAll().Where(r => r.ObjectType == right && (r.ObjectId == "0" || r.ObjectId == departmentId.ToString())).Select(r => r.UserId).Distinct())
            {
                User user = FentevoObjectCollection<User>.GetIfSet(uid);
                if (user != null)
                {
                    users.Add(user);
                }
            }
            return users.ToList();
        }

        public static List<User> GetUsersForDepartmentManager(int managerId, bool addManager, AdminRight.ObjectTypeEnum right)
        {
            List<User> users = new List<User>();
            // Only the manager's rights of the requested type are considered.
            List<UserRight> manRights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", managerId).Where(r => r.ObjectType == right).ToList();
            if (manRights.Any(ur => ur.ObjectId == "0"))
            {
                // manager right applies to all
                users.AddRange(FentevoObjectCollection<User>.GetAll());
            }
            else
            {
                foreach (UserRight r in manRights)
                {
                    // Non-numeric ObjectIds are skipped. Each numeric one adds every user in that
                    // department.
                    if(int.TryParse(r.ObjectId, out int did))
                    { 
                        users.AddRange(FentevoObjectCollection<User>.GetByPropertyIfSet("DepartmentId", did));
                    }
                }
            }
            if (addManager)
            {
                // The manager is added with Get. Distinct below then drops repeats according to
                // User's equality.
                users.Add(FentevoObjectCollection<User>.Get(managerId));
            }
            return users.Distinct().ToList();
        }

        /// <summary>
        /// For each non-deleted user, finds the latest GroupId 0 access revision dated at or before
        /// revisionDate. It returns those users that have a UserAccessGroup row for groupId under
        /// that revision.
        /// </summary>
        public static List<User> GetUsersForGroup(int groupId, DateTime revisionDate)
        {
            string sql = string.Join("\n", new[]
            {
                $"SELECT DISTINCT {UserMap.SelectPropertiesWithAlias("u")}",
                "FROM Users u",
                "JOIN UserAccessGroup ug",
                "    ON ug.codeksuid = u.Id",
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
                "WHERE u.Deleted = 0",
                $"AND ug.aid = :groupId"
            });

            // Both values are passed as typed parameters matching the named placeholders in the
            // query.
            List<DbMapParameter> dbParamList = new List<DbMapParameter>()
            {
                new DbMapParameter()
                {
                    Name = "groupId",
                    ParamType = DbType.Int32,
                    Value = groupId
                },
                new DbMapParameter()
                {
                    Name = "revisionDate",
                    ParamType = DBManager.DbDateType,
                    Value = revisionDate,
                },
            };

            List<User> users = UserMap.SelectAllCustom(sql, dbParamList);
            return users;
        }
    }
}
