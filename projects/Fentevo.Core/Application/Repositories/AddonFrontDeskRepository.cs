/*
 * Reads and updates front-desk data: visitors now in the building, frequent visitors, users by
 * card type, and visitor announcements, which are stored as hotel reservations. Some queries are
 * assembled here as SQL text with named parameters and run through DBManager.dbHelper commands.
 * Others are passed as WHERE clauses to map classes such as ActiveVisitorMap, VisitorMap and
 * UserMap. Announcement methods first load reservations from HotelReservationRepository, then
 * attach guests and user names to each reservation in memory. CheckAndSendAnnouncementReminders
 * relies on buildAndSaveMail to mail recipients grouped by language and to record who was mailed
 * on the reservation, and it saves the reservation itself afterwards. The paged lookups read their
 * filter and sort settings from a dictionary of keys such as iColumns, sSearch_N, mDataProp_N and
 * iSortCol_0.
 */
using System;
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.FentevoLib.Translations;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories.TA;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Holds only static methods; the logger below is the sole static field, and no other state is
    /// kept between calls.
    /// </summary>
    public class AddonFrontDeskRepository {

        /// <summary>
        /// Shared logger, written to by buildAndSaveMail and by the two query-timing messages in
        /// GetAccompanyingUsers.
        /// </summary>
        static Fentevo.FentevoLib.Logger.IMessageLog log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Returns visitors whose PresentStatus is 1, ordered by last name and then first name. The
        /// list can be narrowed by card numbers, by department ids and by a single VisitorId. With
        /// loadCardUserAndDepartment set, the query also returns the card owner's display name and
        /// a department name, which are read by ordinal after the mapped columns. Called with no
        /// arguments, it returns every present visitor.
        /// </summary>
        public static List<ActiveVisitor> GetActiveVisitors(
                List<string> cards = null, List<int> departments = null, bool loadCardUserAndDepartment = false, 
                string language = null, int? visitorId = null) {

            // An empty department list means no department is allowed, so nothing can match and
            // the query is skipped. Without loadCardUserAndDepartment the departments argument is
            // ignored entirely, because the Departments join that the filter needs is never added.
            if (loadCardUserAndDepartment && departments != null && departments.Count == 0)
            {
                return new List<ActiveVisitor>();
            }
            var parameters = new List<DbMapParameter>();

            // SelectPropertiesWithAlias yields the mapped ActiveVisitor columns prefixed with
            // "av.". The two extra columns appended below follow them, so their reader ordinals
            // depend on how many columns the map selects.
            string select = "SELECT " + ActiveVisitorMap.SelectPropertiesWithAlias("av");
            if (loadCardUserAndDepartment)
            {
                // Builds CardUserName from the card owner. When a card user exists and has a last
                // name, the result is "Lastname Firstname" (for example 'X' and 'Y' give 'X Y');
                // otherwise it is just the first name. The result is NULL when no user owns the
                // card. On MariaDB only the IS NOT NULL test is applied to the last name, so an
                // empty last name still takes the concatenation branch there.
                select += string.Join("\n", new []
                {
                    ",",
                    "CASE WHEN card_user.Id IS NOT NULL THEN",
                    "    CASE WHEN card_user.Lastname IS NOT NULL" + (DBManager.ConfiguredDbType != SupportedDatabases.MariaDb ? " AND card_user.Lastname <> ''" : "") + " THEN",
                    "        " + DBManager.dbHelper.CreateConcat("card_user.Lastname", "' '", "card_user.Firstname"),
                    "    ELSE",
                    "        card_user.Firstname",
                    "    END",
                    "ELSE",
                    "    NULL",
                    "END AS CardUserName,",
                    "d.Name AS DepartmentName"
                });
            }

            // The base table is always ActiveVisitors, aliased av; every later clause refers to
            // that alias.
            string from = "\nFROM ActiveVisitors av";

            if (loadCardUserAndDepartment)
            {
                // All joins are LEFT JOINs, so visitors without a reservation, card user or
                // department still appear. The department is chosen in order: the reservation
                // owner's department, then, for FrontDeskGuestReplacement visitors, the department
                // of the user whose id is in av.VisitorId, and otherwise the department of the
                // card's user.
                from += "\n" + string.Join("\n", new []
                {
                    "LEFT JOIN HotelReservations hr ON av.GuestGroupResevationId = hr.Id",
                    "LEFT JOIN Users reservation_user ON reservation_user.Id = hr.ForUserId",
                    "LEFT JOIN Users replacement_user ON replacement_user.Id = av.VisitorId",
                    "LEFT JOIN UserCards uc ON av.Card = uc.Card AND uc.Deleted = 0",
                    "LEFT JOIN Users card_user ON card_user.Card = av.Card AND card_user.Deleted = 0",
                    "LEFT JOIN Departments d ON (CASE WHEN reservation_user.Id IS NOT NULL THEN reservation_user.DepartmentId WHEN av.VisitorType = " + (int)ActiveVisitorType.FrontDeskGuestReplacement + " THEN replacement_user.DepartmentId ELSE card_user.DepartmentId END) = d.Id"
                });
            }

            // Every clause added below is appended with " and", so this condition must stay first.
            string where = "\nWHERE av.PresentStatus = 1";

            if (cards != null && cards.Count > 0)
            {
                // Only cards that are non-empty and parse as an unsigned 64-bit integer are kept.
                // For example, ["123", "", "ab12"] leaves ["123"].
                List<string> filteredCards = new List<string>();
                foreach (var card in cards)
                {
                    if (!string.IsNullOrEmpty(card) && ulong.TryParse(card, out _))
                    {
                        filteredCards.Add(card);
                    }
                }

                // If a card filter was requested but every entry was rejected, an empty list is
                // returned rather than running the query without a card filter.
                if (filteredCards.Count == 0)
                {
                    return new List<ActiveVisitor>();
                }

                where += " and av.Card in (";
                // Produces "av.Card in (<p>card1, <p>card2, ...)", where <p> is
                // DBManager.DbParamChar. Parameter names are numbered from 1 and match the
                // DbMapParameter names added alongside them.
                bool first = true;
                int card_index = 1;
                foreach (var card in filteredCards)
                {
                    if (!first) {
                        where += ", ";
                    }
                    where += $"{DBManager.DbParamChar}card{card_index}";
                    parameters.Add(new DbMapParameter { Name = $"card{card_index}", ParamType = DbType.String, Value = card });
                    card_index++;

                    if (first)
                        first = false;
                }
                where += ")";
            }

            // The department is wrapped in coalesce, so a visitor with no resolved department
            // counts as department 0 and is included only when 0 is in the list. This filter needs
            // the Departments join, which is why it is guarded by loadCardUserAndDepartment.
            if (loadCardUserAndDepartment && departments != null && departments.Count > 0)
            {
                where += " and coalesce(d.Id, 0) in (";
                bool firstDepartment = true;
                // Parameters are named Id1, Id2, ... so they cannot clash with the card1, card2,
                // ... parameters added above.
                int id_index = 1;
                foreach (var departmentId in departments)
                {
                    if (!firstDepartment)
                    {
                        where += ", ";
                    }
                    where += $"{DBManager.DbParamChar}Id{id_index}";
                    parameters.Add(new DbMapParameter { Name = $"Id{id_index}", ParamType = DbType.Int32, Value = departmentId });
                    id_index++;

                    if (firstDepartment)
                        firstDepartment = false;

                }
                where += ")";
            }

            // visitorId is an int, so it is written into the SQL as a literal instead of a
            // parameter.
            if (visitorId.HasValue)
            {
                where += " and av.VisitorId = " + visitorId;
            }

            // Name ordering is applied in SQL; the reader loop keeps the rows in that order.
            var orderBy = $"\nORDER BY av.Lastname, av.Firstname";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // The pieces must be joined in this order, since each one starts with the newline
                // or keyword the next clause expects.
                command.CommandText = select + from + where + orderBy;

                foreach (var par in parameters)
                {
                    var param = command.CreateParameter();
                    param.ParameterName = par.Name;
                    param.DbType = par.ParamType;
                    param.Value = par.Value;
                    // Each parameter is passed through dbHelper.PrepareParameter before it is
                    // added, after its name, type and value have been set.
                    DBManager.dbHelper.PrepareParameter(ref param);
                    command.Parameters.Add(param);
                }

                // The translation is looked up once per call and then used for every row whose
                // card has no matching user.
                string noCardText = TranslationManager.Translate("am_fd_no_card", "No card", language);

                List<ActiveVisitor> activeVisitors = new List<ActiveVisitor>();
                using (var reader = command.ExecuteReader(CommandBehavior.Default))
                {
                    // A result with no rows skips the loop, so the method returns an empty list
                    // rather than null.
                    while (reader.HasRows && reader.Read())
                    {
                        var activeVisitor = ActiveVisitorMap.MapFromReader(reader);
                        if (loadCardUserAndDepartment) {
                            // Ordinals 29 and 30 are the CardUserName and DepartmentName columns
                            // added above. This assumes ActiveVisitorMap selects exactly 29
                            // columns (0 to 28), so adding a mapped column would shift these
                            // positions. A missing department becomes an empty string.
                            activeVisitor.CardUserName = reader.IsDBNull(29) ? noCardText : reader.GetString(29);
                            activeVisitor.CardUserDepartment = reader.IsDBNull(30) ? string.Empty : reader.GetString(30);
                        }
                        activeVisitors.Add(activeVisitor);
                    }
                }
                return activeVisitors;
            }
        }

        /// <summary>
        /// Gets visitors who has VisitorType.FrontDeskCompanyGuest and is for the front desk
        /// Results can be filtered by lastname and first name
        /// Results are ordered by lastname, first name
        /// </summary>
        /// <param name="searchLastname">searchLastname</param>
        /// <param name="searchFirstname">searchFirstname</param>
        /// <returns>List of Visitor-s, empty list or null</returns>
        public static List<Visitor> GetFrequentVisitors(string searchLastname, string searchFirstname)
        {
            // Only visitors flagged IsFrontDeskVisitor are returned. Name filters are exact
            // equality matches, not pattern matches.
            string whereClause = @"WHERE IsFrontDeskVisitor = 1";
            List<DbMapParameter> parameters = new List<DbMapParameter>();

            // A null or empty last name adds no condition; the first-name check below works the
            // same way. With both empty, every front-desk visitor is returned.
            if (searchLastname != null && searchLastname != string.Empty)
            {
                whereClause += " and Lastname = :lastname";
                parameters.Add(new DbMapParameter()
                {
                    Name = "lastname",
                    ParamType = System.Data.DbType.String,
                    Value = searchLastname
                });
            }
            if (searchFirstname != null && searchFirstname != string.Empty)
            {
                whereClause += " and Firstname = :firstname";
                parameters.Add(new DbMapParameter()
                {
                    Name = "firstname",
                    ParamType = System.Data.DbType.String,
                    Value = searchFirstname
                });
            }
            // ORDER BY is appended to the WHERE text, because SelectAllWhere receives the clause
            // as one string.
            whereClause += " ORDER BY Lastname, Firstname";
            return VisitorMap.SelectAllWhere(whereClause, parameters);
        }

        /// <summary>
        /// Returns non-deleted users with the given card type, ordered by Card. Unlike
        /// GetActiveVisitors, a null or empty department list adds no department condition at all.
        /// </summary>
        public static List<User> GetUsersByCardType(UserCardType cardType, List<int> departments = null)
        {
            string whereClause = @"WHERE Deleted = 0 and CardType = :cardType";
            List<DbMapParameter> parameters = new List<DbMapParameter>
            {
                new DbMapParameter()
                {
                    Name = "cardType",
                    ParamType = System.Data.DbType.Int32,
                    Value = cardType
                }
            };
            if (departments != null && departments.Count > 0)
            {
                // Department ids are ints, so they are joined straight into the IN list; for
                // example [3, 7] gives "DepartmentId IN (3, 7)".
                whereClause += " and DepartmentId IN (" + string.Join(", ", departments) + ")";
            }
            whereClause += " ORDER BY Card";
            return UserMap.SelectAllWhere(whereClause, parameters);
        }

        /// <summary>
        /// Sets visitor's timeleave and present status and saves changes
        /// </summary>
        /// <param name="av">Active visitor, not null</param>
        /// <param name="timeLeave">New time leave</param>
        public static void VisitorLeave(ActiveVisitor av, DateTime timeLeave)
        {
            // A null visitor is ignored without error. Otherwise the visitor is marked as gone,
            // stamped with the local time as LastChange, and saved at once.
            if (av != null)
            {
                av.TimeOut = timeLeave;
                av.PresentStatus = false;
                av.LastChange = DateTime.Now;
                ActiveVisitorMap.Update(av);
            }
        }

        /// <summary>
        /// Searches for visitor's data with given id
        /// </summary>
        /// <param name="visitorId">Id of visitor we're looking for, not negative int</param>
        /// <returns>ActiveVisitor for visitorId, null or empty list</returns>
        public static List<ActiveVisitor> GetVisitor(int visitorId)
        {
            // Matches the ActiveVisitors row Id, not VisitorId, and only rows still present. The
            // result is a list ordered by arrival time.
            string whereClause = @"WHERE Id = :visitorId and PresentStatus = 1 ORDER BY TimeIn";
            List<DbMapParameter> parameters = new List<DbMapParameter>
            {
                new DbMapParameter()
                {
                    Name = "visitorId",
                    ParamType = System.Data.DbType.Int32,
                    Value = visitorId
                }
            };
            return ActiveVisitorMap.SelectAllWhere(whereClause, parameters);
        }

        /// <summary>
        /// Gets ActiveVisitor with given card and PresentStatus = 1
        /// </summary>
        /// <param name="card">Card number, not null</param>
        /// <returns>ActiveVisitor or null</returns>
        public static ActiveVisitor GetPresentVisitor(string card)
        {
            // If several present rows share the card, ORDER BY Id DESC puts the one with the
            // highest Id first for SelectOneWhere.
            string whereClause = @"WHERE Card = :card and PresentStatus = 1 ORDER BY Id DESC";
            List<DbMapParameter> parameters = new List<DbMapParameter>
            {
                new DbMapParameter()
                {
                    Name = "card",
                    ParamType = System.Data.DbType.String,
                    Value = card
                }
            };
            return ActiveVisitorMap.SelectOneWhere(whereClause, parameters);
        }

        /// <summary>
        /// Gets visitors who are present (are in building)
        /// </summary>
        /// <returns>List of ActiveVisitor-s, empty list or ActiveVisitor</returns>
        public static List<ActiveVisitor> GetPresentVisitors()
        {
            // No ORDER BY is given, so the order of the rows is left to the database.
            string whereClause = @"WHERE PresentStatus = 1";

            return ActiveVisitorMap.SelectAllWhere(whereClause);
        }

        /// <summary>
        /// Reads ActiveVisitor from database
        /// </summary>
        /// <param name="visitorId">Id of visitor to read, not null</param>
        /// <returns>ActiveVisitor</returns>
        public static ActiveVisitor GetActiveVisitor(int visitorId)
        {
            // Loads the visitor by primary key, then fills its additional cards and services from
            // their own tables by ActiveVisitorId. When the visitor is not found, null is returned
            // and no further queries run.
            ActiveVisitor av = ActiveVisitorMap.Select(visitorId);
            if (av != null)
            {
                av.GuestAddititonalCards = ActiveVisitorsAdditionalCardsMap.SelectAllWhere("WHERE ActiveVisitorId = " + av.Id);
                av.GuestAdditionalServices = ActiveVisitorServiceMap.SelectAllWhere("WHERE ActiveVisitorId = " + av.Id);
            }
            return av;
        }

        /// <summary>
        /// Saves changes made on ActiveVisitor
        /// NOTICE: LastChange must be set before this call
        /// </summary>
        /// <param name="visitor">ActiveVisitor instance with changed data, not null</param>
        public static void UpdateActiveVisitor(ActiveVisitor visitor)
        {
            // Saves the object as given; LastChange is not touched here, which is why the summary
            // asks callers to set it first.
            ActiveVisitorMap.Update(visitor);
        }

        /// <summary>
        /// Gets active visitors matching selected filters, sorts and returns them sliced as given by Offset and Limit
        /// </summary>
        /// <param name="Offset">Skip that many entries in results</param>
        /// <param name="Limit">Get that many entries, 0 means all</param>
        /// <param name="iSortingCols">Number of sorting columns</param>
        /// <param name="aResults">Returned slice</param>
        /// <param name="filteredCount">Total count of results matching filter</param>
        public static void FindActiveVisitors(int Offset, int Limit, int iSortingCols, string sSearch, bool bRegex, Dictionary<string, string> pagingParams, out ActiveVisitor[] aResults, ref int filteredCount)
        {
            // A Limit of 0 or less becomes 10000, so a value is always passed to the sliced
            // select.
            if (!(Limit > 0)) Limit = 10000; // 0 is All, we limit it to 10000 to be able to use limit clause and conform to DBMS
            List<DbMapParameter> parameters = new List<DbMapParameter>();


            // Every query is bounded by TimeIn between fromTime and toTime. Without the fromtime
            // and totime keys these default to DateTime.MinValue and DateTime.MaxValue, which
            // places no effective bound.
            string where = $"WHERE TimeIn between {DBManager.DbParamChar}fromTime and {DBManager.DbParamChar}toTime";

            DateTime fromTime = DateTime.MinValue;
            DateTime toTime = DateTime.MaxValue;

            if (pagingParams.ContainsKey("fromtime"))
            {
                // DateTime.Parse throws when the value is not a date, so callers must send
                // parseable values for these keys.
                fromTime = DateTime.Parse(pagingParams["fromtime"]);
            }
            if (pagingParams.ContainsKey("totime"))
            {
                toTime = DateTime.Parse(pagingParams["totime"]);
            }

            parameters.Add(new DbMapParameter { Name = "fromTime", ParamType = DBManager.DbDateType, Value = fromTime });
            parameters.Add(new DbMapParameter { Name = "toTime", ParamType = DBManager.DbDateType, Value = toTime });

            // Whitelist of column names. Column filters (outside TimeIn and AccessGroupName) and
            // sorting are written into the SQL only when their column appears here.
            string[] sortableVisitorColumns = { "Id", "VisitorId", "Lastname", "Firstname", "Picture", "DocumentNumber", "Document",
                "Address", "City", "PostCode", "Country", "BirthDate", "visittoid", "visitto", "Company", "Comments", "Card", "TimeIn", "TimeOut",
                "AccessGroup", "PresentStatus", "VisitorType", "AccessGroupName" };

            // The iColumns key is read without a check, so it must always be present; it sets how
            // many sSearch_N and mDataProp_N pairs are examined.
            var columnCount = Convert.ToInt16(pagingParams["iColumns"]);

            for (int col = 0; col < columnCount; col++)
            {
                if (pagingParams.ContainsKey("sSearch_" + col))
                {
                    var search = pagingParams["sSearch_" + col];
                    // Each mDataProp_N key is read without a check once sSearch_N exists, so the
                    // two keys must come in pairs.
                    var columnName = pagingParams["mDataProp_" + col];

                    switch (columnName)
                    {
                        // A TimeIn search keeps only the date part and matches rows whose TimeIn
                        // or TimeOut is at or after that midnight. For example, a search parsed as
                        // 14:30 on some day filters from 00:00 of that day. Unparseable text adds
                        // no condition.
                        case "TimeIn":
                            DateTime tiplus1;
                            if (DateTime.TryParse(search, out tiplus1))
                            {
                                where += " and (TimeIn >= :timeIn or TimeOut >= :timeIn)";
                                parameters.Add(new DbMapParameter { Name = "timeIn", ParamType = DBManager.DbDateType, Value = tiplus1.Date });
                            }
                            break;
                        // The TimeOut search moves to midnight after the searched day. Rows whose
                        // TimeIn or TimeOut is before that moment match, so the whole searched day
                        // is included.
                        case "TimeOut":
                            DateTime toplus1;
                            if (DateTime.TryParse(search, out toplus1))
                            {
                                where += " and (TimeIn <= :timeOut or TimeOut <= :timeOut)";
                                parameters.Add(new DbMapParameter { Name = "timeOut", ParamType = DBManager.DbDateType, Value = toplus1.Date.AddDays(1) });
                            }
                            break;
                        // The text is matched case-insensitively anywhere in the access group
                        // names held by FentevoObjectCollection<AccessesCollection>, and the
                        // matching ids are written into an IN list. When no group matches, "1 = 0"
                        // makes the query return nothing instead of dropping the filter.
                        case "AccessGroupName":
                            if (!string.IsNullOrEmpty(search))
                            {
                                int[] groups = FentevoObjectCollection<AccessesCollection>.GetAll().Where(g => g.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).Select(g => g.Id).ToArray();
                                where = where + (groups.Length > 0 ? " and AccessGroup IN (" + string.Join(",", groups) + ")" : " and 1 = 0");
                                break;
                            }
                            else break;
                        default:
                            // A whitelisted column gets a LIKE filter with the search wrapped in
                            // %, so "ab" becomes "%ab%". Each parameter name carries the column
                            // index so that filters on different columns stay distinct.
                            if (!string.IsNullOrEmpty(search) && sortableVisitorColumns.Contains(columnName))
                            {
                                var columnFilter = "%" + search + "%";
                                where = where + " and " + columnName + " LIKE " + DBManager.DbParamChar + "columnFilter" + col;
                                parameters.Add(new DbMapParameter { Name = "columnFilter" + col, ParamType = DbType.String, Value = columnFilter });
                            }
                            break;
                    }
                }
            }

            // The count uses the same filters but is captured before ORDER BY is added. Both
            // queries share the same parameter list.
            string countWhere = where;

            if (iSortingCols > 0)
            {
                // Only the first sort column is used. iSortCol_0 gives a column index, and that
                // index is mapped to a name through mDataProp_.
                var sortingCol = pagingParams["iSortCol_0"];
                var sortingColName = pagingParams["mDataProp_" + sortingCol.ToString()];

                var sortingDir = pagingParams["sSortDir_0"].Equals("asc");
                // A sort column outside the whitelist adds no ORDER BY at all, leaving row order
                // to the database. AccessGroupName sorts by the AccessGroup id, not by the group's
                // name.
                if (sortableVisitorColumns.Contains(sortingColName))
                {
                    if (sortingColName == "AccessGroupName")
                    {
                        sortingColName = "AccessGroup";
                    }
                    where = where + " ORDER BY " + sortingColName + " " + (sortingDir ? "ASC" : "DESC");
                }
            }
            else
            {
                where += " ORDER BY TimeIn DESC";
            }

            // The sliced select applies Limit and Offset in the database. The separate Count below
            // gives the total number of filtered rows across all pages.
            aResults = ActiveVisitorMap.SlicedSelectAllWhere(where, parameters, Limit,Offset).ToArray();

            filteredCount = ActiveVisitorMap.Count(countWhere, parameters);
        }

        public static List<Place> GetFrontDeskLocations()
        {
            // All places are loaded first and then filtered in memory by IsFrontDeskLocation.
            return PlacesRepository.All().Where(p => p.IsFrontDeskLocation).ToList(); ;
        }

        /// <summary>
        /// Gets hotel reservations where user is either requester or selected person. Can confirm announces if
        /// user has the right for it. Finds names for users in guest list or users visiting
        /// </summary>
        public static List<HotelReservation> GetVisitorAnnouncesForUser(User u, DateTime minDate)
        {
            List<HotelReservation> allReservations = new List<HotelReservation>();
            // Loads every reservation from minDate onward with no upper bound. The filtering for
            // this user happens in memory afterwards.
            allReservations = HotelReservationRepository.GetHotelReservations(minDate, DateTime.MaxValue);

            // These are the users for whom u is department manager with the front-desk
            // visit-announce right. They widen the visible set and grant the confirm rights below.
            List<User> canConfirmFor = UsersRepository.GetUsersForDepartmentManager(u.Id, false, AdminRight.ObjectTypeEnum.addon_frontDeskVisitAnnounce);
            // A reservation is kept when u is its ForUser, when u requested it, or when its
            // ForUser is one of the managed users.
            allReservations = allReservations.Where(hr => hr.ForUserId == u.Id || hr.RequestedBy == u.Id || canConfirmFor.Select(usr => usr.Id).Contains(hr.ForUserId)).ToList();
            foreach (HotelReservation hr in allReservations)
            {
                // Guests are loaded separately for each reservation, which costs one query per
                // reservation and one user lookup per guest that is linked to a user.
                hr.ReservationGuest = HotelReservationRepository.GetReservationGuests(hr.Id);

                User reqUser;
                // Only guests linked to a user (UserId > 0) get their names refreshed from Users.
                // Guests with no user link keep their stored names.
                foreach (HotelReservationGuest hrg in hr.ReservationGuest.Where(rg => rg.UserId > 0))
                {
                    reqUser = UsersRepository.GetUser(hrg.UserId);
                    if (reqUser != null)
                    {
                        hrg.Firstname = reqUser.Firstname;
                        hrg.Lastname = reqUser.Lastname;
                    }
                }

                // The ForUser names are filled only when the user still exists; otherwise the
                // names stay as loaded.
                if (hr.ForUserId > 0)
                {
                    reqUser = UsersRepository.GetUser(hr.ForUserId);
                    if (reqUser != null)
                    {
                        hr.ForUserFirstname = reqUser.Firstname;
                        hr.ForUserLastname = reqUser.Lastname;
                    }
                }

                // Pending: the ForUser may edit, and may also confirm only with
                // FDProccessOwnVisitorAnnounces set; managed users' reservations are both editable
                // and confirmable. Approved: owners and managers may edit only. Any other status
                // clears both flags. A reservation kept only because u requested it gets neither
                // flag set here.
                if (hr.Status == ReservationStatus.Pending)
                {
                    if (hr.ForUserId == u.Id)
                    {
                        hr.CanEdit = true;
                        if (u.FDProccessOwnVisitorAnnounces)
                        {
                            hr.CanConfirm = true;
                        }
                    }
                    else if (canConfirmFor.Select(fu => fu.Id).Contains(hr.ForUserId))
                    {
                        hr.CanConfirm = true;
                        hr.CanEdit = true;
                    }
                }
                else if (hr.Status == ReservationStatus.Approved)
                {
                    if (canConfirmFor.Select(ccf => ccf.Id).Contains(hr.ForUserId) || hr.ForUserId == u.Id)
                    {
                        hr.CanEdit = true;
                    }
                }
                else
                {
                    hr.CanConfirm = false;
                    hr.CanEdit = false;
                }
            }
            return allReservations;
        }

        /// <summary>
        /// Gets confirmed and current hotel reservations which have a place
        /// </summary>
        /// <param name="fromTime">Provided datetime is beginning of datetime range</param>
        /// <param name="toTime">Provided datetime is end of datetime range</param>
        /// <param name="placeIds">Returns IDs of places where the announcements will be</param>
        /// <returns>Hotel reservations inside provided date range which appear on the dashboard</returns>
        public static List<HotelReservation> GetConfirmedVisitorAnnounces(DateTime fromTime, DateTime toTime, List<int> placeIds)
        {
            List<HotelReservation> allReservations = new List<HotelReservation>();
            // Only these statuses count as confirmed for display; Pending, Canceled and Rejected
            // are excluded.
            List<ReservationStatus> allowedStatuses = new List<ReservationStatus> { ReservationStatus.Approved, ReservationStatus.Current, ReservationStatus.Absent, ReservationStatus.Missing, ReservationStatus.Postponed };
            allReservations = HotelReservationRepository.GetHotelReservations(fromTime, toTime);
            // placeIds must not be null. A reservation is kept only when its PlaceId is in the
            // list, so an empty list returns nothing.
            allReservations = allReservations.Where(hr => allowedStatuses.Contains(hr.Status) && placeIds.Contains(hr.PlaceId)).ToList();
            foreach (HotelReservation hr in allReservations)
            {
                // Fills guests and names the same way GetVisitorAnnouncesForUser does, but sets no
                // edit or confirm flags.
                hr.ReservationGuest = HotelReservationRepository.GetReservationGuests(hr.Id);

                User reqUser;
                foreach (HotelReservationGuest hrg in hr.ReservationGuest.Where(rg => rg.UserId > 0))
                {
                    reqUser = UsersRepository.GetUser(hrg.UserId);
                    if (reqUser != null)
                    {
                        hrg.Firstname = reqUser.Firstname;
                        hrg.Lastname = reqUser.Lastname;
                    }
                }

                if (hr.ForUserId > 0)
                {
                    reqUser = UsersRepository.GetUser(hr.ForUserId);
                    if (reqUser != null)
                    {
                        hr.ForUserFirstname = reqUser.Firstname;
                        hr.ForUserLastname = reqUser.Lastname;
                    }
                }
            }
            return allReservations;
        }

        /// <summary>
        /// Finds all announcements with a status of pending.
        /// Those which were sent once, will be resent based on configured first time resend maximum.
        /// Those which were sent more than once, will be sent based on other configured time.
        /// The notification email recipients are changed when the reminder is sent multiple times.
        /// </summary>
        public static void CheckAndSendAnnouncementReminders()
        {
            // Pending announcements are loaded from one month before today onward. The two
            // configuration values below are resend intervals in minutes.
            DateTime announceDateFrom = DateTime.Today.AddMonths(-1);
            int announcementResendDefault = CodeksConfigManager.FrontDeskResendAnnounce;
            int announcementResendHigher = CodeksConfigManager.FrontDeskSendHigher;
            List<HotelReservation> allReservations = HotelReservationRepository.GetHotelReservations(announceDateFrom, DateTime.MaxValue);
            foreach (HotelReservation hr in allReservations.Where(an => an.Status == ReservationStatus.Pending))
            {
                // After the first send (SendCounter 1), the reminder goes back to the normal
                // recipients once FrontDeskResendAnnounce minutes have passed, with the requester
                // passed as the action user.
                if (hr.SendCounter == 1)
                {
                    if ((DateTime.Now - hr.LastSendingTime).TotalMinutes > announcementResendDefault)
                    {
                        // buildAndSaveMail reads ReservationGuest, so the guests must be loaded
                        // before each call.
                        hr.ReservationGuest = HotelReservationRepository.GetReservationGuests(hr.Id);
                        if (buildAndSaveMail(hr, hr.RequestedBy))
                        {
                            hr.LastSendingTime = DateTime.Now;
                            hr.SendCounter++;
                            // The counter and send time advance whenever buildAndSaveMail returns
                            // true. That includes the cases where mailing is switched off or no
                            // recipients exist, because those paths also return true.
                            HotelReservationMap.Update(hr);
                        }
                    }
                }
                else
                {
                    // Any other counter value, including 0, uses the FrontDeskSendHigher interval
                    // and escalates up the department tree of the reservation's ForUser.
                    if ((DateTime.Now - hr.LastSendingTime).TotalMinutes > announcementResendHigher)
                    {
                        hr.ReservationGuest = HotelReservationRepository.GetReservationGuests(hr.Id);
                        User u = UsersRepository.GetUser(hr.ForUserId);
                        if (u != null)
                        {
                            Department dep = DepartmentsRepository.Get(u.DepartmentId);
                            if (dep == null)
                            {
                                // A ForUser without a department is skipped, and the reservation
                                // is not updated.
                                continue;
                            }
                                
                            bool forward = true;
                            // The loop climbs SendCounter - 1 levels. For example, a counter of 3
                            // goes from the user's department to its parent and then to the
                            // grandparent. Reaching a department with ParentId 0 before the climb
                            // ends cancels the mail, and with a counter of 0 or 1 the user's own
                            // department is used.
                            for (int i = 1; i < hr.SendCounter; i++)
                            {
                                if (dep.ParentId == 0)
                                {
                                    forward = false;
                                    break;
                                }
                                dep = DepartmentsRepository.Get(dep.ParentId);
                            }
                             
                            // Passing 0 as the action user and a department id switches
                            // buildAndSaveMail to notify users with the right on that department
                            // and its head. Update then also saves the Recipients text set during
                            // the call.
                            if (forward && buildAndSaveMail(hr, 0, dep.Id))
                            {
                                hr.LastSendingTime = DateTime.Now;
                                hr.SendCounter++;
                                HotelReservationMap.Update(hr);
                            }
                        }
                    }
                }
            }
        }

        public static List<GroupVisitReason> GetGroupVisitReasons()
        {
            // A new list is built on each call, so callers may change it freely. Ids run from 0 to
            // 8, each paired with a translation keyword, and Id 0 carries the am_fd_choose
            // keyword.
            List<GroupVisitReason> reasons = new List<GroupVisitReason>
            {
                new GroupVisitReason
                {
                    Id = 0,
                    Keyword = "am_fd_choose"
                },
                new GroupVisitReason
                {
                    Id = 1,
                    Keyword = "am_fd_client_visit"
                },
                new GroupVisitReason
                {
                    Id = 2,
                    Keyword = "am_fd_supplier_visit"
                },
                new GroupVisitReason
                {
                    Id = 3,
                    Keyword = "am_fd_service_maintenance"
                },
                new GroupVisitReason
                {
                    Id = 4,
                    Keyword = "am_fd_job_interview"
                },
                new GroupVisitReason
                {
                    Id = 5,
                    Keyword = "am_fd_educator"
                },
                new GroupVisitReason
                {
                    Id = 6,
                    Keyword = "am_fd_internal_company_visit"
                },
                new GroupVisitReason
                {
                    Id = 7,
                    Keyword = "am_fd_tour_of_company"
                },
                new GroupVisitReason
                {
                    Id = 8,
                    Keyword = "mm_other"
                }
            };
            return reasons;
        }

        /// <summary>
        /// Mails the announcement to recipients grouped by language and records the distinct
        /// recipient addresses in hr.Recipients without saving them. Every path in this method
        /// returns true, including when mailing is switched off, the ForUser is missing or no
        /// recipients exist. hr.ReservationGuest must already be loaded.
        /// </summary>
        public static bool buildAndSaveMail(HotelReservation hr, int actionUserId, int departmentToBeNotified = 0, bool isAnnounceEdit = false)
        {
            // With mail_send_on_request off, nothing is sent and Recipients is left unchanged.
            if (!SettingsRepository.GetValue("mail_send_on_request", true)) return true;

            User u = UsersRepository.GetUserIfSet(hr.ForUserId);
            if (u == null)
            {
                log.LogMessage(Fentevo.FentevoLib.Logger.Message.GenericError, "AddonFrontDeskService.buildAndSendMail: User [" + hr.ForUserId + "] does not exist. VisitorAnnounceId=" + hr.Id);
                return true;
            }

            // Pending announcements go to holders of the confirm right; all other statuses go to
            // holders of the general announcement right.
            var right = hr.Status == ReservationStatus.Pending ? AdminRight.ObjectTypeEnum.addon_frontDeskVisitAnnounceConfirm : AdminRight.ObjectTypeEnum.addon_frontdesk_announcement;
            
            List<User> recipientsUsers = new List<User>();

            // A department of 0 means the normal recipients for the ForUser's department, as
            // chosen by GetRecipients with the action user and the ForUser id.
            if (departmentToBeNotified == 0)
            {
                recipientsUsers = UsersRepository.GetRecipients(right, u.DepartmentId, actionUserId, u.Id);
            }
            else
            {
                // When escalating, recipients are the users holding the right on the target
                // department, plus that department's head when one is set.
                recipientsUsers = UsersRepository.GetUsersWithDepartmentRight(right, departmentToBeNotified);
                var dep = DepartmentsRepository.Get(departmentToBeNotified);
                if (dep.DepartmentHeadId != 0)
                {
                    var depHeadUser = UsersRepository.GetUser(dep.DepartmentHeadId);

                    // List.Contains compares with User.Equals, so whether the head is recognised
                    // as already present depends on how User defines equality.
                    if (!recipientsUsers.Contains(depHeadUser))
                    {
                        recipientsUsers.Add(depHeadUser);
                    }
                }
            }
            // No recipients means nothing is sent; the problem is logged and Recipients stays
            // unchanged.
            if (recipientsUsers.Count == 0)
            {
                log.LogMessage(Fentevo.FentevoLib.Logger.Message.GenericError, "AddonFrontDeskService.buildAndSendMail: No email recipients for " + u.LastAndFirstName + " [" + u.Id + "]. VisitorAnnounce=" + hr.Id);
                return true;
            }

            // One mail is sent per distinct recipient Language, so each group gets subject and
            // body text translated into its own language.
            foreach (IGrouping<string, User> group in recipientsUsers.GroupBy(u => u.Language))
            {
                string languageCode = group.Key;
                string subject;
                if (isAnnounceEdit)
                {
                    subject = TranslationManager.Translate("am_fd_guest_announcement_change", "Guest announcement change", languageCode) + " (" + u.LastAndFirstName + ")";
                }
                else
                {
                    subject = TranslationManager.Translate("am_fd_visitor_announce", "Visitor announce", languageCode) + " (" + u.LastAndFirstName + ")";
                }
                // The body is HTML: names and the comment are HTML-encoded and the lines are
                // separated with <br>.
                StringBuilder body = new StringBuilder(TranslationManager.Translate("mm_user", "user", languageCode) + " " + System.Net.WebUtility.HtmlEncode(u.LastAndFirstName) + ".<br>");

                // The times use the "g" format of the current thread culture, not the recipients'
                // language.
                string part = TranslationManager.Translate("mm_from", "from", languageCode) + " " + hr.TimeIn.ToString("g") + " " + TranslationManager.Translate("mm_to", "to", languageCode) + " " + hr.TimeOut.ToString("g") + "<br>";
                body.Append(part);

                // The group name shown in the mail is taken from hr.Firstname.
                part = TranslationManager.Translate("mm_group_name", "", languageCode) + ": " + System.Net.WebUtility.HtmlEncode(hr.Firstname) + "<br>";
                body.Append(part);

                // Guests are split by UserId: 0 means an outside guest and greater than 0 means an
                // internal user, and each kind is listed on its own line when present.
                List<HotelReservationGuest> nonUserGuests = hr.ReservationGuest.Where(rg => rg.UserId == 0).ToList();
                List<HotelReservationGuest> userGuests = hr.ReservationGuest.Where(rg => rg.UserId > 0).ToList();

                if (nonUserGuests.Count > 0)
                {
                    part = TranslationManager.Translate("lunch_guests", "Guests", languageCode) + ": " + string.Join(", ", nonUserGuests.Select(rg => System.Net.WebUtility.HtmlEncode(rg.LastAndFirstName)).ToArray()) + "<br>";
                    body.Append(part);
                }

                if (userGuests.Count > 0)
                {
                    part = TranslationManager.Translate("mm_users", "Uporabniki", languageCode) + ": " + string.Join(", ", userGuests.Select(rg => System.Net.WebUtility.HtmlEncode(rg.LastAndFirstName)).ToArray()) + "<br>";
                    body.Append(part);
                }

                string status = "";
                // Statuses not listed here, such as Current, Absent or Missing, leave the status
                // text empty. Postponed is shown with the ta_end translation.
                switch (hr.Status)
                {
                    case ReservationStatus.Pending:
                        status = TranslationManager.Translate("am_permit_pending", "Pending", languageCode);
                        break;
                    case ReservationStatus.Approved:
                        status = TranslationManager.Translate("am_permit_approved", "Approved", languageCode);
                        break;
                    case ReservationStatus.Postponed:
                        status = TranslationManager.Translate("ta_end", "End", languageCode);
                        break;
                    case ReservationStatus.Canceled:
                        status = TranslationManager.Translate("am_permit_canceled", "Canceled", languageCode);
                        break;
                    case ReservationStatus.Rejected:
                        status = TranslationManager.Translate("am_permit_rejected", "Rejected", languageCode);
                        break;
                }
                part = TranslationManager.Translate("am_stat_status", "Status", languageCode) + ": " + status + "<br>";
                body.Append(part);

                if (hr.Comment != "")
                {
                    part = TranslationManager.Translate("am_permit_comment", "Comment", languageCode) + ": " + System.Net.WebUtility.HtmlEncode(hr.Comment) + "<br>";
                    body.Append(part);
                }

                // The link to the announcement edit page is left out when mail_do_not_send_links
                // is set.
                if (!SettingsRepository.GetValue("mail_do_not_send_links", false))
                {
                    part = "<a href=\"" + TASettings.ServerURL + "/addons/frontdesk/frontdesk_edit_process_announcement.html?id=" + hr.Id + "\">" + TranslationManager.Translate("am_fd_show_visitor_announces", "Show visitor announces", languageCode) + "</a><br><br>";
                    body.Append(part);
                }

                part = TranslationManager.Translate("csm_this_is_an_automated_message", "This is an automated message, please do not reply to it.", languageCode);
                body.Append(part);

                log.LogMessage(Fentevo.FentevoLib.Logger.Message.GenericError, "AddonFrontDeskService.buildAndSendMail: Sending email for " + u.LastAndFirstName + " [" + u.Id + "]. AnnounceId=" + hr.Id);
                // The sender name is read from a per-language setting and is empty when that
                // setting is missing.
                var senderName = SettingsRepository.GetValue("FrontDeskMailSenderName_" + languageCode, string.Empty);
                // Each language group receives one mail addressed to all of that group's emails,
                // with the HTML body built above.
                MailManager.Send(senderName, group.Select(u => u.Email), subject, body.ToString(), true);
            }

            // Recipients lists each distinct email once, sorted and joined with ", ". The caller
            // must save hr for the value to persist.
            hr.Recipients = string.Join(", ", recipientsUsers.Select(u => u.Email).Distinct().OrderBy(m => m).ToList());
            return true;
        }

        /// <summary>
        /// Pages non-deleted users whose card type is UserWithoutCard, along with their department
        /// name, limited to allowedDepartments. The SQL query returns every matching row; offset
        /// and limit are applied in memory afterwards, and filteredCount receives the distinct
        /// number of matching users.
        /// </summary>
        public static void GetAccompanyingUsers(int Offset, int Limit, int iSortingCols, string sSearch, bool bRegex, List<int> allowedDepartments, Dictionary<string, string> pagingParams, out MinimalUser[] aResults, ref int filteredCount)
        {
            // As in FindActiveVisitors, a Limit of 0 or less becomes 10000.
            if (!(Limit > 0)) Limit = 10000; // 0 is All, we limit it to 10000 to be able to use limit clause and conform to DBMS

            // These indexes 0 to 2 are what mDataProp values map to for filtering and ordering;
            // the value 4 stands for the department column.
            string[] sOrderableColumns = { "a.Lastname", "a.Firstname", "b.FullName"};

            string select = "Select a.Id as \"Id\", a.Lastname as \"Lastname\", a.Firstname as \"Firstname\", b.FullName as \"DepartmentName\"";

            // The LEFT JOIN keeps users whose department is missing or deleted; their
            // DepartmentName is then null.
            string from = string.Join("\n", new[] {
                " FROM Users a",
                "LEFT JOIN Departments b",
                $"ON b.Id = a.DepartmentId",
                "AND b.Deleted = 0"
            });

            string where = string.Join("\n", new[] {
                $" where a.Deleted = {DBManager.DbParamChar}deleted",
                $" and a.CardType={DBManager.DbParamChar}cardType",
            });
            var parameters = new List<DbMapParameter>
                {
                    new DbMapParameter { Name = "deleted", ParamType = DBManager.DbBoolType, Value =  false },
                    new DbMapParameter { Name = "cardType", ParamType = DbType.Int32, Value = UserCardType.UserWithoutCard },
                };

            List<int> departments = new List<int>();

            // Only search keys sSearch_0 to sSearch_2 are examined, and each one's mDataProp_
            // value decides which column it filters.
            for (int i = 0; i < sOrderableColumns.Length; i++)
            {
                if (pagingParams.ContainsKey("sSearch_" + i))
                {
                    // With the prefix "%", the search "ab" becomes "%ab%" and matches anywhere.
                    // With an empty prefix it becomes "ab%" and matches only at the start.
                    string columnFilter = SettingsRepository.UsersTableFilteringPrefix + pagingParams["sSearch_" + i] + "%"; // +"%": search only start of wors columnhs
                    // j must be 4 or a valid index into sOrderableColumns (0 to 2); other values
                    // fail when the column is looked up.
                    var j = Convert.ToInt16(pagingParams["mDataProp_" + i]);
                    if (j == 4)
                    {
                        
                        Department[] columnDepartments;
                        // The leading character of the built pattern decides the match mode:
                        // anywhere in FullName, or only at its start.
                        if (columnFilter[0] == '%')
                            columnDepartments = FentevoObjectCollection<Department>.GetAll().Where(d => d.FullName.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) > -1).ToArray();
                        else
                            // Matches the beginning
                            columnDepartments = FentevoObjectCollection<Department>.GetAll().Where(d => d.FullName.IndexOf(columnFilter.Replace("%", ""), StringComparison.OrdinalIgnoreCase) == 0).ToArray();
                        
                        foreach (var department in columnDepartments)
                        {
                            // Each matching department brings in all of its sub-departments, so
                            // searching a parent department includes users of its child
                            // departments.
                            departments.AddRange(DepartmentsRepository.GetAllSubDepartments(department).Select(d => d.Id));
                        }

                        // Intersecting narrows allowedDepartments to the matched departments.
                        // Because this also drops a 0 entry, a department search always restricts
                        // results even for a caller who had access to every department.
                        allowedDepartments = allowedDepartments.Intersect(departments).ToList();
                    }
                    else
                    {
                            // Because in Oracle `lower` hurt performance badly (full table scan).
                        if (CodeksConfigManager.ConfiguredDatabaseType != SupportedDatabases.Oracle)
                        {
                                where = where + " and lower(" + sOrderableColumns[j] + ") like "
                                    + DBManager.DbParamChar + "filter" + i;
                                parameters.Add(new DbMapParameter { Name = "filter" + i, ParamType = DbType.String, Value = columnFilter.ToLower() });
                        }
                        else
                        {
                            where = where + " and " + sOrderableColumns[j] + " like "
                                + DBManager.DbParamChar + "filter" + i;
                            parameters.Add(new DbMapParameter { Name = "filter" + i, ParamType = DbType.String, Value = columnFilter });
                        }
                    }
                }
                

                
            }
            // A 0 in allowedDepartments means no department restriction. Otherwise the ids are
            // written into an IN list, and an empty list becomes "1 = 0" so that nothing matches.
            if (!allowedDepartments.Contains(0))
            {
                where += " and (";
                if (allowedDepartments.Count > 0)
                {
                    where += "a.DepartmentId in (";
                    for (int i = 0; i < allowedDepartments.Count; i++)
                    {
                        where = where + " " + allowedDepartments[i];
                        if (i < allowedDepartments.Count - 1)
                        {
                            where += ",";
                        }
                    }
                    where += ")";
                }
                else
                {
                    where += " 1 = 0";
                }
                where += ")";
            }


            // Without a sort request the order is last name and then first name, ascending, and
            // sortingCol stays "0" for the in-memory sort.
            string orderBy = " ORDER BY ";
            string sortingCol = "0";
            string sortingDir = "asc";
            //Order

            if (iSortingCols > 0)
            {
                // The loop runs exactly once, so only the first sort column is honoured.
                for (int i = 0; i < 1; i++)
                {
                    int col = Convert.ToInt16(pagingParams["iSortCol_" + i]);
                    sortingCol = pagingParams["mDataProp_" + col];
                    sortingDir = pagingParams["sSortDir_" + i].Equals("asc") ? "ASC" : "DESC";

                    // mDataProp value "1" sorts by first name and then last name. Value "4" sorts
                    // by department, then last name, then first name. Anything else sorts by last
                    // name and then first name.
                    switch (sortingCol)
                    {
                        case "1":
                            orderBy = orderBy + sOrderableColumns[1] + " " + sortingDir;
                            orderBy = orderBy + ", " + sOrderableColumns[0] + " " + sortingDir;
                            break;
                        case "4":
                            orderBy = orderBy + sOrderableColumns[2] + " " + sortingDir;
                            orderBy = orderBy + ", " + sOrderableColumns[0] + " " + sortingDir;
                            orderBy = orderBy + ", " + sOrderableColumns[1] + " " + sortingDir;
                            break;
                        default:
                            orderBy = orderBy + sOrderableColumns[0] + " " + sortingDir;
                            orderBy = orderBy + ", " + sOrderableColumns[1] + " " + sortingDir;
                            break;
                    }
                }
            }
            else
            {
                orderBy = orderBy + sOrderableColumns[0] + " " + sortingDir;
                orderBy = orderBy + ", " + sOrderableColumns[1] + " " + sortingDir;
            }

            List<MinimalUser> users = new List<MinimalUser>();


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // No LIMIT is applied in SQL; every matching row is read and sliced later by
                // PagedUsersSortAndLimit.
                command.CommandText = select + from + where + orderBy;

                foreach (var par in parameters)
                {
                    var param = command.CreateParameter();
                    param.ParameterName = par.Name;
                    param.DbType = par.ParamType;
                    param.Value = par.Value;
                    command.Parameters.Add(param);
                }
                using (var reader = command.ExecuteReader())
                {
                    // Columns are read by ordinal in the order of the select list, and NULLs
                    // become 0 or null.
                    while (reader.HasRows && reader.Read())
                    {
                        users.Add(
                            new MinimalUser
                            {
                                Id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
                                Lastname = reader.IsDBNull(1) ? null : reader.GetString(1),
                                Firstname = reader.IsDBNull(2) ? null : reader.GetString(2),
                                DepartmentName = reader.IsDBNull(3) ? null : reader.GetString(3)
                            });
                    }
                }
                log.LogMessage(Fentevo.FentevoLib.Logger.Message.QueryExecuted, "query executed", "", "PagedGetUsers", null, 10);

                // The same command and parameters are reused for the count. COUNT(DISTINCT a.Id)
                // ensures each user is counted once even if the join repeats rows.
                command.CommandText = "SELECT COUNT(DISTINCT a.Id) " + from + where;
                using (var reader = command.ExecuteReader())
                {
                    // If the count query returns no row, filteredCount keeps the value the caller
                    // passed in.
                    if (reader.HasRows && reader.Read()) filteredCount = reader.GetInt32(0);
                }
                log.LogMessage(Fentevo.FentevoLib.Logger.Message.QueryExecuted, "count executed", "", "PagedGetUsers", null, 10);
            }

            // The rows are already ordered by SQL. This call re-sorts them only on Oracle and then
            // applies offset and limit.
            aResults = PagedUsersSortAndLimit(users, sortingCol, sortingDir, Offset, Limit);
        }

        /// <summary>
        /// On Oracle, re-sorts the rows in memory by the column code in sortingCol; other databases
        /// keep the SQL order. Unknown codes keep the current order. Afterwards the requested page
        /// is cut from the list.
        /// </summary>
        private static MinimalUser[] PagedUsersSortAndLimit(List<MinimalUser> users, string sortingCol, string sortDir, int offset, int limit)
        {
            if (CodeksConfigManager.ConfiguredDatabaseType == SupportedDatabases.Oracle)
            {
                // 0: "u.Lastname", 1: "u.Firstname", 2: "u.PersonalId", 3: "u.card",(5) 4: "d.FullName",(6) 5: "dSub.FullName",(7) "6: gname)", 7: "ga.Name",(9) 8: "u.Email",(10) 9: "u.TimeRegistrationStartDate",(11) 10: "u.Pin",(12) 
                //   11: "u.Username",(14) 12: "u.Calendar",(16) "13: u.ExternalId",(19) "14: u.ExportId",(20) 15: "u.CustomField1",(21) 16: "u.CustomField2",(22)  17: "u.CustomField3"
                // Items from java script table
                switch (sortingCol)
                {
                    case "0":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.Lastname).ToList();
                        else
                            users = users.OrderByDescending(x => x.Lastname).ToList();
                        break;
                    case "1":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.Firstname).ToList();
                        else
                            users = users.OrderByDescending(x => x.Firstname).ToList();
                        break;
                    // Sorting by length first and then by value orders digit strings numerically,
                    // so "9" comes before "10"; a null value counts as length 0.
                    case "2":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => (x.PersonalId ?? string.Empty).Length).ThenBy(x => x.PersonalId).ToList();
                        else
                            users = users.OrderByDescending(x => (x.PersonalId ?? string.Empty).Length).ThenByDescending(x => x.PersonalId).ToList();
                        break;
                    case "3":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => (x.Card ?? string.Empty).Length).ThenBy(x => x.Card).ToList();
                        else
                            users = users.OrderByDescending(x => (x.Card ?? string.Empty).Length).ThenByDescending(x => x.Card).ToList();
                        break;
                    case "4":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.DepartmentName).ToList();
                        else
                            users = users.OrderByDescending(x => x.DepartmentName).ToList();
                        break;
                    case "5":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.SubunitName).ToList();
                        else
                            users = users.OrderByDescending(x => x.SubunitName).ToList();
                        break;

                    // Codes 6 and 7 both sort by GroupName.
                    case "6":
                    case "7":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.GroupName).ToList();
                        else
                            users = users.OrderByDescending(x => x.GroupName).ToList();
                        break;

                    case "8":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.Email).ToList();
                        else
                            users = users.OrderByDescending(x => x.Email).ToList();
                        break;
                    case "9":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.TimeRegistrationStartDate).ToList();
                        else
                            users = users.OrderByDescending(x => x.TimeRegistrationStartDate).ToList();
                        break;
                    case "10":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.PIN).ToList();
                        else
                            users = users.OrderByDescending(x => x.PIN).ToList();
                        break;
                    case "11":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.Username).ToList();
                        else
                            users = users.OrderByDescending(x => x.Username).ToList();
                        break;
                    case "12":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.Calendar).ToList();
                        else
                            users = users.OrderByDescending(x => x.Calendar).ToList();
                        break;
                    case "13":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.ExternalID).ToList();
                        else
                            users = users.OrderByDescending(x => x.ExternalID).ToList();
                        break;
                    case "14":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.ExportID).ToList();
                        else
                            users = users.OrderByDescending(x => x.ExportID).ToList();
                        break;
                    case "15":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.CustomField1).ToList();
                        else
                            users = users.OrderByDescending(x => x.CustomField1).ToList();
                        break;
                    case "16":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.CustomField2).ToList();
                        else
                            users = users.OrderByDescending(x => x.CustomField2).ToList();
                        break;
                    case "17":
                        if (sortDir.ToUpper() == "ASC")
                            users = users.OrderBy(x => x.CustomField3).ToList();
                        else
                            users = users.OrderByDescending(x => x.CustomField3).ToList();
                        break;
                }
            }


            // A non-positive limit, or one larger than the list, becomes the whole list. For
            // example, with 25 users, offset 20 and limit 10, the second check cuts the limit to 5
            // and rows 20 to 24 are returned. The offset must not exceed the number of users, or
            // GetRange throws.
            if (limit <= 0|| limit > users.Count)
            {
                limit = users.Count;
            }
            if (offset + limit > users.Count)
            {
                limit = users.Count - offset;
            }
            return users.GetRange(offset, limit).ToArray();
        }


        /// <summary>
        /// Loads every present visitor with no filters and marks those whose TimeOut is earlier
        /// than now as no longer present, saving each one separately. Only PresentStatus is
        /// changed; TimeOut and LastChange keep their values.
        /// </summary>
        public static void CheckOutExpiredVisitors(DateTime now)
        {
            var activeVisitors = GetActiveVisitors();
            foreach (var visitor in activeVisitors)
            {
                // A visitor whose TimeOut equals now exactly is still treated as present.
                if (visitor.TimeOut < now)
                {
                    visitor.PresentStatus = false;
                    ActiveVisitorMap.Update(visitor);
                }
            }
        }
    }
}
