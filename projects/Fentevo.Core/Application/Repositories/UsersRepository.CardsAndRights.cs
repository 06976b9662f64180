/*
 * Handles users' cards and admin rights. correctUserData validates and normalizes a User before it
 * is stored. The card methods list, add, edit, remove and classify cards held both on the User
 * record itself and as extra UserCard records. Two queries read the Card3ProKeyStatus column
 * straight from the Users and UserCards tables. The rights methods sync UserRight records:
 * UpdateRights replaces a user's rights but keeps department rights for departments the user heads
 * and all flexible working hours rights. Those flexible rights are changed only through
 * UpdateChangedFlexibleWorkingHoursRights. CheckUsersNewDepartmentRights reports which headed
 * departments a proposed rights list would leave uncovered.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public partial class UsersRepository
    {
        /// <summary>
        /// Validates and normalizes a user in place and returns the same instance; a null user is
        /// returned unchanged. Throws a plain Exception when a non-empty card is not a number or
        /// when its value is one of ReservedUserCardNumbers.
        /// </summary>
        private static User correctUserData(User u)
        {
            if (u != null)
            {
                if (!string.IsNullOrEmpty(u.Card))
                {
                    ulong cardNumber;

                    // ulong.TryParse rejects text that is not an integer and any value outside the
                    // ulong range, so such cards fail here before any reserved check.
                    if (!ulong.TryParse(u.Card, out cardNumber))
                        throw new Exception("Wrong user card, can't transform to number.");

                    // The cast keeps only the low 32 bits in the default unchecked context. For
                    // example, 4294967297 becomes 1, and that truncated value is what the
                    // reserved-number check sees.
                    uint cardValue = (uint)cardNumber;

                    if (Enum.IsDefined(typeof(ReservedUserCardNumbers), cardValue))
                        throw new Exception("Reserved user card.");

                    // Rewrites the card from the parsed number, so formatting is normalized:
                    // "000123" is stored as "123".
                    u.Card = cardNumber.ToString();
                }

                if (u.PersonalId != null)
                    u.PersonalId = u.PersonalId.Trim();

                // A calendar id is kept only if a WorkObligationCalendar with that id is found.
                // Zero, negative or unknown ids are all stored as 0.
                if (u.CalendarId > 0)
                {
                    WorkObligationCalendar calendar = FentevoObjectCollection<WorkObligationCalendar>.GetIfSet(u.CalendarId);
                    if (calendar == null)
                        u.CalendarId = 0;
                }
                else
                    u.CalendarId = 0;
                // A zero reference id counts as unassigned, so a fresh one is drawn; ids that are
                // already set are never replaced.
                if (u.UserReferenceId == 0)
                    u.UserReferenceId = Managers.CodeksConfigManager.GetNewUserReferenceId();
            }
            return u;
        }

        /// <summary>
        /// Gets all available Mobile cards
        /// </summary>
        /// <returns>List of available Mobile cards</returns>
        public static List<String> GetAvailableMobileCards()
        {
            // Returns activated mobile card numbers that no UserCard flagged as MobileCard already
            // uses. The comparison trims both sides, but the returned numbers keep their original
            // spacing.
            List<string> resultCardsList = new List<string>();
            List<ActivatedMobileCard> allValidMobileCards = FentevoObjectCollection<ActivatedMobileCard>.GetAll();
            List<UserCard> allMobileCards = FentevoObjectCollection<UserCard>.GetAll().FindAll(uc => uc.MobileCard);

            foreach (var mcard in allValidMobileCards)
            {
                // Only UserCard records are compared here; the Card field on User records is not
                // consulted.
                if (!allMobileCards.Exists(uc => uc.Card.Trim() == mcard.MobileCard.Trim()))
                    resultCardsList.Add(mcard.MobileCard);
            }

            return resultCardsList;
        }

        /// <summary>
        /// Get users together with information which should be used for editing the users. The difference is that "personalId", "UserId", "Email" and "Notes" are included.
        /// </summary>
        /// <param name="departmentId">The department Id from which users should be get</param>
        /// <returns>List of users</returns>
        public static List<User> GetUsersFromDepartment(int departmentId)
        {
            // Filters the cached User collection on the department foreign key; users of child
            // departments are not included.
            List<User> result = FentevoObjectCollection<User>.GetByPropertyIfSet(User.FK_DEPARTMENT, departmentId);

            return result;
        }

        /// <summary>
        /// Get users together with information which should be used for editing the users. The difference is that "personalId", "UserId", "Email" and "Notes" are included.
        /// </summary>
        /// <param name="departmentId">The department Id from which users should be get</param>
        /// <returns>List of users</returns>
        public static List<User> GetUsersFromAllSubDepartments(int departmentId)
        {
            List<User> result = new List<User>();

            // Users are appended department by department, in the order GetAllSubDepartments
            // returns them.
            List<Department> subDepartments = DepartmentsRepository.GetAllSubDepartments(departmentId);
            foreach (var department in subDepartments)
            {
                List<User> new_users = UsersRepository.GetUsersFromDepartment(department.Id);
                result.AddRange(new_users);
            }

            return result;
        }

        /// <summary>
        /// Lists primary and extra cards, with their owners' names, whose Card3ProKeyStatus is one
        /// of the statuses switched on by the flags. Keypad codes, mobile cards, deleted entries
        /// and empty cards are left out.
        /// </summary>
        public static List<ProtocolCardStatus> GetProtocolCardStatus(bool showUndefined, bool showPending, bool showChanged, bool showCanceled, bool showError)
        {
            // Collects the enum values as integers; they are joined into the SQL IN clause below.
            // Only enum integers are concatenated into the query text, never caller strings.
            List<int> statusList = new List<int>();

            if (showUndefined)
            {
                statusList.Add((int)UserCardKeyStatus.Undefined);
            }

            if (showPending)
            {
                statusList.Add((int)UserCardKeyStatus.PendingUpdate);
            }

            if (showChanged)
            {
                statusList.Add((int)UserCardKeyStatus.Updated);
            }

            if (showCanceled)
            {
                statusList.Add((int)UserCardKeyStatus.Canceled);
            }

            if (showError)
            {
                statusList.Add((int)UserCardKeyStatus.Error);
            }

            // The first UNION branch takes each user's own card but skips popup-only card types.
            // The second branch takes extra cards joined to their owner to get names, so an extra
            // card without a matching user row is dropped. The CardType filter applies only to the
            // first branch.
            var SQL = String.Join("\n",
                "SELECT Lastname, Firstname, Card, Card3ProKeyStatus AS Status, Card3ProKeyStatusChangedAt AS ChangedAt",
                "FROM (",
                "    SELECT Deleted, Lastname, Firstname, Card, UseKeypad, MobileCard, Card3ProKeyStatus, Card3ProKeyStatusChangedAt",
                "    FROM Users",
                "    WHERE CardType NOT IN (" + (int)UserCardType.OnlyOpenPopup + ", " + (int)UserCardType.OnlyAlarmPopup + ")",
                "    UNION ALL",
                "    SELECT uc.Deleted, u.Lastname, u.Firstname, uc.Card, uc.UseKeypad, uc.MobileCard, uc.Card3ProKeyStatus, uc.Card3ProKeyStatusChangedAt",
                "    FROM Users u",
                "    JOIN UserCards uc",
                "        ON uc.UserId = u.Id",
                ") u",
                "WHERE Deleted = 0",
                "AND Card IS NOT NULL",
                "AND Card <> ''",
                "AND UseKeypad = 0",
                "AND MobileCard = 0",
                "AND Card3ProKeyStatus IN (" + String.Join(", ", statusList) + ")",
                "ORDER BY Lastname, Firstname, " + SortByLengthAndValue(String.Empty, "Card")
            );

            List<ProtocolCardStatus> result = new List<ProtocolCardStatus>();

            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = SQL;

                using (var dr = cmd.ExecuteReader())
                {
                    // Each row becomes one ProtocolCardStatus, built from the reader's current
                    // row.
                    while (dr.HasRows && dr.Read())
                    {
                        result.Add(new ProtocolCardStatus(dr));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the same set of cards as GetProtocolCardStatus, grouped by key status into one
        /// row with a column per status.
        /// </summary>
        public static ProtocolCardStatusCount GetProtocolCardStatusCount()
        {
            // The status codes 0 to 4 are written as literals here, while GetProtocolCardStatus
            // uses enum casts. The two queries agree only while UserCardKeyStatus keeps these
            // numeric values.
            var SQL = String.Join("\n",
                "SELECT SUM(CASE Card3ProKeyStatus WHEN 0 THEN 1 ELSE 0 END) AS Undefined,",
                "       SUM(CASE Card3ProKeyStatus WHEN 1 THEN 1 ELSE 0 END) AS Pending,",
                "       SUM(CASE Card3ProKeyStatus WHEN 2 THEN 1 ELSE 0 END) AS Changed,",
                "       SUM(CASE Card3ProKeyStatus WHEN 3 THEN 1 ELSE 0 END) AS Canceled,",
                "       SUM(CASE Card3ProKeyStatus WHEN 4 THEN 1 ELSE 0 END) AS Error",
                "FROM (",
                "    SELECT Deleted, Card, UseKeypad, MobileCard, Card3ProKeyStatus",
                "    FROM Users",
                "    WHERE CardType NOT IN (" + (int)UserCardType.OnlyOpenPopup + ", " + (int)UserCardType.OnlyAlarmPopup + ")",
                "    UNION ALL",
                "    SELECT Deleted, Card, UseKeypad, MobileCard, Card3ProKeyStatus",
                "    FROM UserCards",
                ") u",
                "WHERE Deleted = 0",
                "AND Card IS NOT NULL",
                "AND Card <> ''",
                "AND UseKeypad = 0",
                "AND MobileCard = 0"
            );

            // An aggregate without GROUP BY yields exactly one row, and its sums are NULL when no
            // card matches. The null result is therefore returned only if the reader produces no
            // row at all.
            ProtocolCardStatusCount result = null;

            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = SQL;

                using (var dr = cmd.ExecuteReader())
                {
                    if (dr.HasRows && dr.Read())
                    {
                        result = new ProtocolCardStatusCount(dr);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all user cards. 
        /// </summary>
        /// <returns>List of all user cards.</returns>
        public static List<UserCard> GetAllUserCards()
        {
            List<UserCard> result = FentevoObjectCollection<UserCard>.GetAll();
            return result;
        }

        /// <summary>
        /// Looks if the userCard is already present.
        /// </summary>
        /// <param name="card">The card to check</param>
        /// <returns>The bool value that shows if card is present</returns>
        public static bool IsUserCardAlreadyPresent(string card)
        {
            // Compares card numbers exactly, with no trimming, across every UserCard in the
            // collection.
            var result = FentevoObjectCollection<UserCard>.GetAll().Where(uc => uc.Card == card).ToList();
            return result.Count > 0;
        }

        /// <summary>
        /// Adds user card.
        /// </summary>
        /// <param name="userCard">The user card which should be added</param>
        /// <returns>The id of the userCard we have added</returns>
        public static int AddUserCard(UserCard userCard)
        {
            // Builds a new object instead of saving the argument, so the caller's Id and any
            // fields not copied are ignored, and a new record is always created. The assigned
            // status is derived from the card type and a fresh reference id is drawn. The holder
            // is fixed to a person with id 0.
            UserCard usercard = new UserCard();
            usercard.Card = userCard.Card;
            usercard.CardType = userCard.CardType;
            usercard.AssignedStatus = GetAssignedStatusFromType(userCard.CardType);
            usercard.Status = userCard.Status;
            usercard.UserId = userCard.UserId;
            usercard.UserReferenceId = Managers.CodeksConfigManager.GetNewUserReferenceId();
            usercard.HolderId = 0;
            usercard.HolderType = CardHolderType.Person;
            usercard.CardDescription = userCard.CardDescription;

            // Save returns the id of the stored record, which is passed back to the caller.
            int id = FentevoObjectCollection<UserCard>.Save(usercard);
            return id;
        }

        /// <summary>
        /// Only SimpleTemporary cards start as AssignedToReader; every other type gets NotAssigned.
        /// </summary>
        private static AssignedStatus GetAssignedStatusFromType(UserCardType type)
        {
            switch (type)
            {
                case UserCardType.SimpleTemporary:
                    return AssignedStatus.AssignedToReader;
            }

            return AssignedStatus.NotAssigned;
        }

        /// <summary>
        /// Edits user card.
        /// </summary>
        /// <param name="userCard">The user card which should be edited</param>
        public static void EditUserCard(UserCard userCard)
        {
            // Loads the stored card by Id and copies only type, description, lost flag and status.
            // The card number, owner, reference id and assigned status stay as they were.
            UserCard usercard = FentevoObjectCollection<UserCard>.GetIfSet(userCard.Id);
            usercard.CardType = userCard.CardType;
            usercard.CardDescription = userCard.CardDescription;
            usercard.LostCard = userCard.LostCard;
            usercard.Status = userCard.Status;
            FentevoObjectCollection<UserCard>.Save(usercard);
        }

        /// <summary>
        /// Removes user card.
        /// </summary>
        /// <param name="userCard">The user card which should be removed</param>
        public static void RemoveUserCard(UserCard userCard)
        {
            // Deletes the stored copy found by Id, then calls UpdateLastDbChangeForHardware;
            // AddUserCard and EditUserCard do not make that call.
            UserCard usercard = FentevoObjectCollection<UserCard>.GetIfSet(userCard.Id);
            FentevoObjectCollection<UserCard>.Delete(usercard);
            Managers.CodeksConfigManager.UpdateLastDbChangeForHardware();
        }

        /// <summary>
        /// Changes the type of the user card in the hardware modules.
        /// </summary>
        /// <param name="card">User card which type we want to change</param>
        /// <param name="cardType">The new card type we want to set</param>
        public static void ChangeUserCardType(string card, UserCardType cardType, AssignedStatus assignedStatus)
        {
            // Takes the first card whose number matches exactly. When none matches, nothing is
            // saved and no error is raised. The assigned status comes from the caller and is not
            // derived through GetAssignedStatusFromType.
            UserCard usercard = FentevoObjectCollection<UserCard>.GetAll().Where(usc => usc.Card == card).FirstOrDefault();
            if (usercard != null)
            {
                usercard.CardType = cardType;
                usercard.AssignedStatus = assignedStatus;
                FentevoObjectCollection<UserCard>.Save(usercard);
            }
        }

        /// <summary>
        /// Get user card for user 
        /// </summary>
        /// <param name="user">User</param>
        /// <param name="revisionDate">Revision date and time</param>
        /// <returns>User card list</returns>
        public static List<UserCard> GetCardsForUser(User user, DateTime revisionDate, bool onlyTACards)
        {
            // A user with no access collection of type UserGroup at revisionDate gets an empty
            // list, even if cards exist.
            List<AccessesCollection> ug = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, revisionDate);

            if (!ug.Any(ug => ug.Type == AccessCollectionType.UserGroup))
                return new List<UserCard>();

            // Starts from the user's active extra cards and puts the card stored on the User
            // record first, at index 0.
            List<UserCard> cards = UserCardsRepository.GetActiveByUserId(user.Id);

            if (!string.IsNullOrEmpty(user.Card))
                cards.Insert(0, user.ToUserCard());

            // With onlyTACards, only cards whose AccessGroupId is 0 are kept; this filter also
            // applies to the converted primary card.
            if (onlyTACards)
                cards = cards.FindAll(uc => uc.AccessGroupId == 0);

            return cards;
        }

        /// <summary>
        /// Get user cards for user 
        /// </summary>
        /// <param name="user">User</param>
        /// <returns>User card list</returns>
        public static List<string> GetActiveCards(User user)
        {
            // The primary card comes first, then the active extra cards. Distinct keeps the first
            // occurrence in order: primary "100" with extras "100" and "200" gives ["100", "200"].
            List<string> cards = new List<string>();

            if (!string.IsNullOrEmpty(user.Card))
                cards.Add(user.Card);

            cards.AddRange(UserCardsRepository.GetActiveByUserId(user.Id).Select(uc => uc.Card));
            cards = cards.Distinct().ToList();

            return cards;
        }

        /// <summary>
        /// Unlike GetActiveCards, this adds the user's CardProtected even when it is null or empty,
        /// takes extra cards whether active or not, and does not remove duplicates. A user with two
        /// extra cards always yields three entries.
        /// </summary>
        public static List<string> GetProtectedCards(User user)
        {
            List<string> cards = new List<string>();

            cards.Add(user.CardProtected);
            cards.AddRange(UserCardsRepository.GetByUserId(user.Id).Select(uc => uc.CardProtected));

            return cards;
        }

        /// <summary>
        /// Resolves the id type in a fixed order: reserved numbers first, then the user's own card,
        /// then active extra cards, then finger template numbers, and EMID when nothing matches.
        /// </summary>
        public static PelmeRia.UserIDType GetCardIdType(User user, string cardNumber)
        {
            PelmeRia.UserIDType cardType;

            if (TryGetReservedCardIdType(cardNumber, out cardType))
                return cardType;

            // For the user's own card, keypad wins over mobile; a card with neither flag is EMID.
            if (cardNumber == user.Card)
            {
                if (user.UseKeypad) return PelmeRia.UserIDType.LocalID_Keypad;
                if (user.MobileCard) return PelmeRia.UserIDType.MobileCard;
                return PelmeRia.UserIDType.EMID;
            }

            // An extra card that matches but has neither the keypad nor the mobile flag does not
            // return here. It falls through to the finger template check and then to EMID.
            foreach (UserCard uc in UserCardsRepository.GetActiveByUserId(user.Id))
            {
                if (uc.Card == cardNumber)
                {
                    if (uc.UseKeypad) return PelmeRia.UserIDType.LocalID_Keypad;
                    if (uc.MobileCard) return PelmeRia.UserIDType.MobileCard;
                }
            }

            foreach (FingerTemplate ft in FingerTemplatesRepository.GetByUserId(user.Id))
            {

                // Template numbers are compared as text, so a card number "55" matches template 55
                // only if it did not match a card earlier.
                if (ft.FingerTemplateNumber.ToString() == cardNumber)
                {
                    return PelmeRia.UserIDType.FP;
                }
            }

            return PelmeRia.UserIDType.EMID;
        }

        /// <summary>
        /// Returns true only for the five reserved numbers listed in the switch, and sets cardType
        /// on every path. Enum.TryParse accepts member names as well as numeric strings, and it
        /// also parses numbers that name no member. Such numbers reach the default branch and
        /// return false.
        /// </summary>
        public static bool TryGetReservedCardIdType(string cardNumber, out PelmeRia.UserIDType cardType)
        {
            ReservedUserCardNumbers card;

            if (!Enum.TryParse(cardNumber, out card))
            {
                cardType = PelmeRia.UserIDType.UserIDTypeUndefined;
                return false;
            }

            switch (card)
            {
                case ReservedUserCardNumbers.Empty:
                case ReservedUserCardNumbers.Emergency26Bit:
                case ReservedUserCardNumbers.Emergency:
                    cardType = PelmeRia.UserIDType.EMID;
                    return true;
                case ReservedUserCardNumbers.PcInputSnifferSource:
                case ReservedUserCardNumbers.CardDecoder26BitSource:
                    cardType = PelmeRia.UserIDType.FP;
                    return true;
                default:
                    cardType = PelmeRia.UserIDType.UserIDTypeUndefined;
                    return false;
            }
        }

        /// <summary>
        /// DepartmentName stays null when the user's department is not found.
        /// </summary>
        public static BasicUserInfo GetBasicUserInfoFromUser(User u)
        {
            return new BasicUserInfo()
            {
                Id = u.Id,
                Firstname = u.Firstname,
                Lastname = u.Lastname,
                Email = u.Email,
                DepartmentName = DepartmentsRepository.Get(u.DepartmentId)?.FullName,
            };
        }

        /// <summary>
        /// Saves the whole user right away, so any other pending changes on the instance are stored
        /// as well.
        /// </summary>
        public static void SetLastChangedTime(User user, DateTime dateTime)
        {
            user.LastChange = dateTime;
            FentevoObjectCollection<User>.Save(user);
        }

        /// <summary>
        /// Get user rights for user
        /// </summary>
        /// <param name="id">User identification number</param>
        /// <returns>The list of rights</returns>
        public static List<UserRight> GetRightsByUserId(int id)
        {
            // Filters the UserRight collection on the "UserId" property.
            List<UserRight> rights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", id);
            return rights;
        }

        /// <summary>
        /// Saves the userRight
        /// </summary>
        /// <param name="right">User right to save</param>
        /// <returns>The id of the userRight we saved</returns>
        public static int SaveRight(UserRight right)
        {
            // A right with the same user, object id, object type and action already counts as
            // saved. Its id is returned and nothing is written, so a differing State on the
            // argument is not stored.
            foreach (var existingRight in FentevoObjectCollection<UserRight>.GetAll().Where(r => r.UserId == right.UserId && r.ObjectId == right.ObjectId && r.ObjectType == right.ObjectType && r.Action == right.Action))
            {
                return existingRight.Id;
            }

            return FentevoObjectCollection<UserRight>.Save(right);
        }

        /// <summary>
        /// Updates the user rights (save and delete).
        /// </summary>
        /// <param name="u">User for changing rights</param>
        /// <param name="newRights">All user rights after applying changes</param>
        private static void UpdateRights(User u, List<UserRight> newRights)
        {
            // Replaces a user's stored rights with newRights. Nothing happens when newRights is
            // null or the user id is negative.
            List<String> messages = new List<String>();
            if (u.Id >= 0 && newRights != null)
            {
                // Gathers the departments the user heads or deputizes for. A department whose head
                // and deputy are the same id is already in the first list, so it is skipped to
                // avoid adding it twice.
                List<Department> departmentsHeadedByUser = FentevoObjectCollection<Department>.GetByPropertyIfSet("DepartmentHeadId", u.Id);
                List<Department> departmentsHeadedAsDeputy = FentevoObjectCollection<Department>.GetByPropertyIfSet("DepartmentHeadDeputyId", u.Id);
                foreach (Department department in departmentsHeadedAsDeputy)
                {
                    if (department.DepartmentHeadId != department.DepartmentHeadDeputyId)
                        departmentsHeadedByUser.Add(department);
                }

                List<UserRight> oldRights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", u.Id);
                List<UserRight> rightsToDelete = new List<UserRight>();
                bool delete = true;
                // Each old right is deleted unless it is a Department right whose ObjectId parses
                // to one of those departments, or a FlexibleWorkingHours right. For example, if
                // the user heads department 7, a Department right with ObjectId "7" survives.
                foreach (UserRight right in oldRights)
                {
                    delete = true;
                    if (right.ObjectType == AdminRight.ObjectTypeEnum.Department)
                    {
                        foreach (Department department in departmentsHeadedByUser)
                        {
                            int idInt;
                            if (Int32.TryParse(right.ObjectId, out idInt))
                            {
                                if (idInt == department.Id)
                                {
                                    messages.Add("DepartmentId=" + right.ObjectId);
                                    delete = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (delete)
                    {
                        // Flexible working flexibility rights are handled separatly
                        if (right.ObjectType != AdminRight.ObjectTypeEnum.FlexibleWorkingHours)
                        {
                            rightsToDelete.Add(right);
                        }
                    }
                }

                FentevoObjectCollection<UserRight>.Delete(rightsToDelete, true);

                // Reloads after the delete so the duplicate check below sees only the surviving
                // rights.
                oldRights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", u.Id);
                if (newRights != null)
                {
                    foreach (UserRight newRight in newRights)
                    {
                        bool addRight = true;
                        foreach (UserRight oldRight in oldRights)
                        {
                            // Matches on object type and object id only, not action. A new
                            // Department "7" right with a different action is therefore not added
                            // when a kept Department "7" right exists.
                            if ((newRight.ObjectType == oldRight.ObjectType) && (newRight.ObjectId == oldRight.ObjectId))
                            {
                                addRight = false;
                                break;
                            }
                        }

                        // New rights with no positive user id are bound to this user before
                        // saving; SaveRight then checks again for an exact duplicate, action
                        // included.
                        if (newRight.UserId <= 0)
                            newRight.UserId = u.Id;
                        if (addRight)
                            SaveRight(newRight);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the user rights for the changed flexible working hours rights (save and delete).
        /// </summary>
        /// <param name="u">User for changing rights</param>
        /// <param name="changedRightsForFlexibleWorkingHours">All user rights for the flexible working hours especially</param>
        private static void UpdateChangedFlexibleWorkingHoursRights(User u, List<UserRight> changedRightsForFlexibleWorkingHours)
        {
            // Applies changes to flexible working hours rights only. Nothing happens when the list
            // is null or the user id is negative.
            if (u.Id >= 0 && changedRightsForFlexibleWorkingHours != null)
            {
                List<UserRight> oldRights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", u.Id);
                List<UserRight> rightsToDelete = new List<UserRight>();
                bool delete = true;
                foreach (UserRight right in oldRights)
                {
                    // Rights are kept by default. Only a FlexibleWorkingHours right whose object
                    // id and action match an entry in the changed list is marked for deletion,
                    // whatever that entry's State.
                    delete = false;
                    if (right.ObjectType == AdminRight.ObjectTypeEnum.FlexibleWorkingHours)
                    {
                        foreach (UserRight changedRight in changedRightsForFlexibleWorkingHours)
                        {
                            if (right.ObjectId == changedRight.ObjectId && right.Action == changedRight.Action)
                            {
                                delete = true;
                                break;
                            }
                        }
                    }

                    if (delete)
                    {
                        rightsToDelete.Add(right);
                    }
                }

                FentevoObjectCollection<UserRight>.Delete(rightsToDelete, true);

                // List creation: Filtering on allowed right otherwise no action is taken
                List<UserRight> rightsToAdd = changedRightsForFlexibleWorkingHours.Where(cr => cr.State == AdminRight.StateEnum.Allowed).ToList();

                // Matched rights were removed first, and only entries with State Allowed are
                // re-added. An entry with any other state therefore just removes the right: old
                // ("3", Edit) plus a non-Allowed changed entry ("3", Edit) leaves no right.
                oldRights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", u.Id);
                foreach (UserRight newRight in rightsToAdd)
                {
                    bool addRight = true;
                    foreach (UserRight oldRight in oldRights)
                    {
                        // Unlike UpdateRights, this duplicate check also compares the action.
                        if ((newRight.ObjectType == oldRight.ObjectType) && (newRight.ObjectId == oldRight.ObjectId) && (newRight.Action == oldRight.Action))
                        {
                            addRight = false;
                            break;
                        }
                    }

                    if (newRight.UserId <= 0)
                        newRight.UserId = u.Id;
                    if (addRight)
                        SaveRight(newRight);
                }
            }
        }

        /// <summary>
        /// Checks the new user departments rights
        /// </summary>
        /// <param name="user">User to check department user rights</param>
        /// <returns>Message with result</returns>
        public static bool CheckUsersNewDepartmentRights(User user, List<UserRight> newRights, out List<String> result)
        {
            // Returns true and an empty result when newRights is null or holds a Department right
            // with ObjectId "0", the value HasRight also treats as matching any id.
            result = new List<string>();

            if (newRights == null)
                return true;

            if (newRights.Count(nr => nr.ObjectId == "0" && nr.ObjectType == AdminRight.ObjectTypeEnum.Department) > 0)
            {
                return true;
            }

            List<Department> departmentsHeadedByUser = FentevoObjectCollection<Department>.GetByPropertyIfSet("DepartmentHeadId", user.Id);
            List<Department> departmentsHeadedAsDeputy = FentevoObjectCollection<Department>.GetByPropertyIfSet("DepartmentHeadDeputyId", user.Id);
            // Builds the same list of headed departments that UpdateRights keeps rights for.
            foreach (Department department in departmentsHeadedAsDeputy)
            {
                if (department.DepartmentHeadId != department.DepartmentHeadDeputyId)
                    departmentsHeadedByUser.Add(department);
            }

            foreach (Department department in departmentsHeadedByUser)
            {
                bool delete = true;

                // A department counts as covered when any new right's ObjectId parses to its id,
                // whatever that right's ObjectType.
                foreach (UserRight newRight in newRights)
                {
                    int idInt;
                    if (Int32.TryParse(newRight.ObjectId, out idInt))
                    {
                        if (idInt == department.Id)
                        {
                            delete = false;
                            break;
                        }
                    }
                }

                // For example, a user who heads departments 4 and 9, with a new right only for
                // "4", gets ["DepartmentId=9"] and a false result.
                if (delete)
                {
                    result.Add("DepartmentId=" + department.Id);
                }
            }

            return result.Count == 0;
        }

        public static bool HasRight(int userId, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, int id)
        {
            // Needs a stored right with matching type and action whose ObjectId is the id as text
            // or "0". For id 12, either "12" or "0" grants the right.
            return FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", userId).Any(ur => ur.ObjectType == type && ur.Action == action && (ur.ObjectId == id.ToString() || ur.ObjectId == "0"));
        }

        /// <summary>
        /// Returns true as soon as a user flag grants one of the requested types. Types not covered
        /// by the switch only reach the stored-rights check.
        /// </summary>
        public static bool HasRightOnAnyDepartment(User user, params AdminRight.ObjectTypeEnum[] types)
        {
            foreach (AdminRight.ObjectTypeEnum type in types)
            {
                switch (type)
                {
                    case AdminRight.ObjectTypeEnum.Department:
                        if (user.ViewOwnTimeAndAttendance)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.OwnDepartmentTAEdit:
                        if (user.EditOwnTA)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.OwnDepartmentTAApprove:
                        if (user.ApproveOwnTA)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.OwnDepartmentAbsence:
                    case AdminRight.ObjectTypeEnum.OwnDepartmentAbsenceApprove:
                    case AdminRight.ObjectTypeEnum.OwnDepartmentAbsenceReject:
                        if (user.ProcessOwnAbsences)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.OwnDepartmentPermit:
                    case AdminRight.ObjectTypeEnum.OwnDepartmentPermitReject:
                    case AdminRight.ObjectTypeEnum.OwnDepartmentPermitApprove:
                        if (user.ProcessOwnPermits)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.OwnDepartmentOvertimeRequest:
                    case AdminRight.ObjectTypeEnum.OwnDepartmentOvertimeApprove:
                        if (user.ProcessOwnOvertimes)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.OwnDepartmentGoOnBusinessTripYearCheckLimit:
                        if (user.EditOwnYearData)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.MyStatisticsTotalTimeOnDay:
                        if (user.EditOwnUserEditableStatistics)
                            return true;
                        break;

                    case AdminRight.ObjectTypeEnum.FDAnnounceVisitor:
                        if (user.FDAnnounceVisitors)
                            return true;
                        break;

                    case AdminRight.ObjectTypeEnum.WorkplaceReservation:
                        if (user.AllowPlaceReservations)
                            return true;
                        break;
                    // AducoReader is granted by any of four own-processing flags: absences,
                    // permits, overtimes or presence.
                    case AdminRight.ObjectTypeEnum.AducoReader:
                        if (user.ProcessOwnAbsences)
                            return true;
                        if (user.ProcessOwnPermits)
                            return true;
                        if (user.ProcessOwnOvertimes)
                            return true;
                        if (user.ProcessOwnPresence)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.AducoReaderUploadRights:
                    case AdminRight.ObjectTypeEnum.AducoReaderSyncCancellationRights:
                    case AdminRight.ObjectTypeEnum.AducoReaderShowDbStatus:
                        if (user.ProcessOwnPresence)
                            return true;
                        break;
                    case AdminRight.ObjectTypeEnum.TADropDownList:
                    case AdminRight.ObjectTypeEnum.TACorrectOvertime:
                    case AdminRight.ObjectTypeEnum.TAEDrawAttendance:
                        if (user.ProcessOwnTaCorrections)
                            return true;
                        break;
                }
            }

            // Falls back to stored rights of any requested type, regardless of object id or
            // action. An empty types array returns false.
            var allUserRights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", user.Id);
            return allUserRights.Any(ur => types.Contains(ur.ObjectType));
        }
    }
}
