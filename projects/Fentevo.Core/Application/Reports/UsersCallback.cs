/*
 * Fills named regions of a Siberix report template with data. The report engine calls the
 * OnInjector overloads with a region name, and the group overload builds a grid for each known
 * report name: user list, present users, hardware dry run, users on a door or controller, user
 * accesses and group accesses. Callers set the public filter properties (UserIds, FilterByListId,
 * Passages, UsersList, DoorName) before the report runs, and the grid builders read them as shared
 * state. Grids, headers and cells are created through ReportBase helpers, and column captions are
 * translated with reportLang. The text overload writes titles, OnMergeCode answers merge fields,
 * and ResolvePath maps asset names into an Assets folder under the working directory.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Siberix.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using Siberix.Report.Document;
using Siberix.Report.Grid;
using Siberix.Report.Text;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.DomainMapper;
using Fentevo.Application.Reports;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Translations;
using PelmeRia.Manager;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Implements ICallback so the report engine can ask it for content by region name, and derives
    /// from ReportBase for the grid helpers and the report language.
    /// </summary>
    public class UsersCallback : ReportBase, ICallback
    {

        public FentevoLib.Utils.OperationProgress.OnProgress OnProgress;

        public UsersCallback() : base() { }

        /// <summary>
        /// Passes the language code on to ReportBase, where it is read as reportLang by every
        /// TranslationManager.Translate call below.
        /// </summary>
        public UsersCallback(string reportLang) : base(reportLang)
        {
            
        }

        public List<int> GroupIds
        {
            get;
            set;
        }

        /// <summary>
        /// Explicit user selection for the Users and UserAccesses reports. Both read its Count
        /// without a null check, so it must be set before those reports run. It is overwritten with
        /// list members when FilterByListId is used.
        /// </summary>
        public List<int> UserIds
        {
            get;
            set;
        }
        /// <summary>
        /// Users printed by the UsersOnDoor report, each row paired with DoorName.
        /// </summary>
        public List<User> UsersList
        {
            get;
            set;
        }
        public string DoorName
        {
            get;
            set;
        }
        public List<Services.CollectedUser> HardwareUsers
        {
            get;
            set;
        }
        public List<Controller> Controllers
        {
            get;
            set;
        }

        /// <summary>
        /// Place ids used as a filter. PresentUsers uses only the first entry, SendTablesDryRun and
        /// UsersOnController pass the list to hardware code, and UserAccesses passes it to the
        /// access query. GroupAccesses keeps only accesses on listed places unless the list is
        /// empty.
        /// </summary>
        public List<int> Passages
        {
            get;
            set;
        }

        /// <summary>
        /// A value greater than zero selects users through UserListMember entries when UserIds is
        /// empty; zero or a negative value means no list filter.
        /// </summary>
        public int FilterByListId { get; set; }

        /// <summary>
        /// Canvas regions receive no content from this callback.
        /// </summary>
        public void OnInjector(string name, ICanvas canvas)
        {

        }

        /// <summary>
        /// Site regions receive no content from this callback.
        /// </summary>
        public void OnInjector(string name, ISite site)
        {

        }

        /// <summary>
        /// Builds the grid for the region named by name by testing it against each known report
        /// name in turn; a null, empty or unknown name leaves the group untouched.
        /// </summary>
        public void OnInjector(string name, IGroup group)
        {
            if (string.IsNullOrEmpty(name))
                return;

            // License flags are read once per call and decide which optional columns the Users
            // grid shows.
            bool licenseHirsch = CodeksConfigManager.haveLicense(5, 0);
            bool licenseTakeIt = CodeksConfigManager.haveLicense(6, 0);
            bool licenseTrace = CodeksConfigManager.haveLicense(4, 0);
            // One timestamp is shared by every query in this call, so all rows are evaluated at
            // the same moment.
            DateTime timenow = DateTime.Now;

            if (name.Equals("Users"))
            {
                IGrid grid = null;
                if (licenseHirsch)
                {
                    // With licenseHirsch the grid has 9 columns: Card, External ID, User,
                    // Department, Group, Personal ID, TA, Valid till and Signature. Each width
                    // array here sums to 100.
                    grid = CreateGrid(group, 9, new int[] { 14, 12, 14, 12, 12, 13, 4, 9, 10 });
                }
                else if (licenseTakeIt)
                {
                    // With licenseTakeIt and no licenseHirsch, the grid gets 8 columns and leaves
                    // out Valid till.
                    grid = CreateGrid(group, 8, new int[] { 16, 12, 18, 12, 12, 14, 4, 12 });
                }
                else
                {
                    // With none of the three licenses, the grid has 6 columns: Card, User,
                    // Department, Group, Personal ID and Signature.
                    grid = CreateGrid(group, 6, new int[] { 20, 20, 20, 14, 14, 12 });
                }

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_card", "Card", reportLang));
                // Optional header cells use the same license conditions as the matching data cells
                // in each row, so headers and data keep the same column order.
                if (licenseHirsch | licenseTakeIt)
                {
                    AddCellToHeader(headerRow, TranslationManager.Translate("takit_externalid", "External ID", reportLang));
                }
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_user", "User", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_department", "Department", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_group", "Group", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang));
                if (licenseHirsch | licenseTakeIt)
                {
                    AddCellToHeader(headerRow, TranslationManager.Translate("mm_ta", "TA", reportLang));
                }
                if (licenseHirsch | licenseTrace)
                {
                    AddCellToHeader(headerRow, TranslationManager.Translate("mm_valid_till", "Valid till", reportLang));
                }
                AddCellToHeader(headerRow, TranslationManager.Translate("report_signature", "Signature", reportLang));

                List<User> userItems = new List<User>();

                // Users come from one of three sources in priority order: explicit UserIds, then
                // members of list FilterByListId, otherwise every user. For example, with UserIds
                // empty and FilterByListId 7, the report shows the users whose UserListMember
                // entries have UserListId 7.
                if (UserIds.Count > 0)
                {
                    userItems.AddRange((from id in UserIds select FentevoObjectCollection<User>.Get(id)));
                }
                else if (FilterByListId > 0)
                {
                    // This overwrites the UserIds property. A later UserAccesses call on the same
                    // instance then takes the first branch with these ids, as long as the list was
                    // not empty.
                    UserIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList();
                    userItems.AddRange(from id in UserIds select FentevoObjectCollection<User>.Get(id));
                }
                else
                {
                    userItems.AddRange(FentevoObjectCollection<User>.GetAll());
                }
                int i = 0;
                // Rows are sorted by LastAndFirstName, and i counts the data rows and is passed
                // with each cell.
                foreach (User UserItem in userItems.OrderBy(u => u.LastAndFirstName))
                {
                    headerRow = grid.AddRow();

                    // The user's own CardProtected value comes first, followed by the Card value
                    // of each extra UserCard. They are joined with commas, so a main card plus two
                    // extra cards gives three comma-separated entries.
                    List<string> cards = new List<string>() { UserItem.CardProtected };
                    cards.AddRange(UserCardsRepository.GetByUserId(UserItem.Id).Select(uc => uc.Card));
                    string cardscombined = string.Join(", ", cards);

                    // A null ExternalId prints as an empty cell; otherwise its ToString text is
                    // shown.
                    string user_externlaid = UserItem.ExternalId == null ? "" : UserItem.ExternalId.ToString();
                    // The Group column lists the names of the access collections assigned to the
                    // user at timenow, separated by commas.
                    string user_accesses = string.Join(", ", AccessGroupsRepository.GetAccessCollectionsByUserId(UserItem.Id, timenow).Select(g => g.Name));
                    string user_timeatt;
                    // The TA column shows a translated Yes or No taken from IsTimeAttendance.
                    if (UserItem.IsTimeAttendance)
                    {
                        user_timeatt = TranslationManager.Translate("takit_yes", "Yes", reportLang);
                    }
                    else
                    {
                        user_timeatt = TranslationManager.Translate("takit_no", "No", reportLang);
                    }
                    // DateTime.MinValue means no expiry date and prints as an empty cell.
                    string user_validtill = UserItem.ValidTill == DateTime.MinValue ? "" : UserItem.ValidTill.ToShortDateString();

                    AddCellToRow(headerRow, i, cardscombined);
                    if (licenseHirsch | licenseTakeIt)
                    {
                        AddCellToRow(headerRow, i, user_externlaid);
                    }
                    AddCellToRow(headerRow, i, UserItem.LastAndFirstName);
                    AddCellToRow(headerRow, i, UserItem.DepartmentName);
                    AddCellToRow(headerRow, i, user_accesses);
                    AddCellToRow(headerRow, i, UserItem.PersonalId);
                    if (licenseHirsch | licenseTakeIt)
                    {
                        AddCellToRow(headerRow, i, user_timeatt);
                    }
                    if (licenseHirsch | licenseTrace)
                    {
                        AddCellToRow(headerRow, i, user_validtill);
                    }
                    // The Signature cell is always written empty.
                    AddCellToRow(headerRow, i, "");
                    i++;
                }
            }

            // Lists present users, optionally limited to the first passage and its child places.
            if (name.Equals("PresentUsers"))
            {
                IGrid grid = CreateGrid(group, 3, new int[] { 24, 12, 64 });

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_user", "User", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_card", "Card", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("takit_place", "Location", reportLang));

                List<int> places = new List<int>();

                // Only Passages[0] is used. If that place is not found, or has no presence
                // configuration, places stays empty and an empty list goes to GetPresentUsers.
                if (Passages != null && Passages.Count > 0)
                {
                    int passageid = Passages[0];
                    Place place = PlacesRepository.GetPlace(passageid);

                    if (place != null)
                    {
                        if (PlacesRepository.CheckPresenceConfigured(place))
                        {
                            // The filter holds the chosen place's id followed by the ids of the
                            // places GetAllPlaceChildren returns for it.
                            List<Place> childrenplaces = PlacesRepository.GetAllPlaceChildren(place);

                            places.Add(place.Id);
                            places.AddRange(childrenplaces.Select(p => p.Id));
                        }
                    }
                }

                List<PresentUser> usersPresence = UsersRepository.GetPresentUsers(timenow, places, null);

                // rowIndex advances for every presence entry, including entries whose place is not
                // found and which get no row. The index passed to AddCellToRow can therefore skip
                // values.
                for (int rowIndex = 0, numRows = usersPresence.Count; rowIndex < numRows; rowIndex++)
                {
                    PresentUser user = usersPresence[rowIndex];

                    Place place = FentevoObjectCollection<Place>.Get(user.PlaceId);
                    if (place != null)
                    {
                        // The location cell holds the place's full name, then a carriage return,
                        // then the event's short date and short time.
                        string location = place.GetFullName() + "\r" + user.EventTime.ToShortDateString() + " " + user.EventTime.ToShortTimeString();

                        headerRow = grid.AddRow();
                        AddCellToRow(headerRow, rowIndex, user.LastAndFirstName);
                        AddCellToRow(headerRow, rowIndex, user.UserTokenProtected);
                        AddCellToRow(headerRow, rowIndex, location);
                    }
                }
            }

            // Lays out the operation list returned by SendUsersForPlacesDryRun. Each controller
            // gets a row, followed by nested rows for its users and their reader intervals, its
            // automatic functions and its macros.
            if (name.Equals("SendTablesDryRun"))
            {
                IGrid grid = CreateGrid(group, 3, new int[] { 15, 15, 70 });

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, "Controller [Id]");
                AddCellToHeader(headerRow, "User / Macro");
                AddCellToHeader(headerRow, "Accesses");

                List<FentevoOperationBase> jopset = HardwareManager.Instance.SendUsersForPlacesDryRun(Passages, "");

                // currRow starts at -1 and is incremented before each AddRow. The first row gets
                // index 0, and the index keeps counting across all nested rows of all controllers.
                int currRow = -1;

                // Each item of the returned list is cast to FentevoOperationSetData by the
                // foreach.
                foreach (FentevoOperationSetData jop in jopset)
                {
                    // The controller is looked up by the operation's ControllerId, and its name
                    // and id fill the first column.
                    Controller ctrl = FentevoObjectCollection<Controller>.Get(jop.ControllerId);

                    currRow++;
                    headerRow = grid.AddRow();

                    AddCellToRow(headerRow, currRow, ctrl.Name + " [" + ctrl.Id.ToString() + "]");
                    AddCellToRow(headerRow, currRow, "");
                    AddCellToRow(headerRow, currRow, "");

                    // Each user gets a row with name and id, then the card id on a second line.
                    // One row follows for each of the user's interval entries.
                    foreach (PelmeRiaUser user in jop.Users)
                    {
                        currRow++;
                        headerRow = grid.AddRow();

                        AddCellToRow(headerRow, currRow, "");
                        AddCellToRow(headerRow, currRow, user.Name + " [" + user.Id.ToString() + "]" + "\r" + user.CardID);
                        AddCellToRow(headerRow, currRow, "");

                        foreach (PelmeRiaUserTimeInterval lastRestriction in user.Intervals)
                        {
                            currRow++;

                            headerRow = grid.AddRow();

                            AddCellToRow(headerRow, currRow, "");
                            AddCellToRow(headerRow, currRow, "");


                            Reader reader = HardwareRepository.GetReaderOnController(ctrl.Id, lastRestriction.Reader);
                            // A ConnectedPlace of 0 means the reader has no attached place, and
                            // place is set to null.
                            Place place = reader.ConnectedPlace == 0 ? null : FentevoObjectCollection<Place>.Get(reader.ConnectedPlace);
                            // jop.Intervals is keyed by a five-part tuple. This lookup builds the
                            // key from the entry's TimeInterval, its Function three times, and
                            // OutputsOverride.
                            PelmeRiaTimeInterval hrti = jop.Intervals[Tuple.Create(lastRestriction.TimeInterval, lastRestriction.Function, lastRestriction.Function, lastRestriction.Function, lastRestriction.OutputsOverride)];
                            Interval ti = FentevoObjectCollection<Interval>.Get(hrti.ReferenceId);

                            // The cell text reads as reader name, reader number in brackets, a
                            // dash, the place full name, the interval name, and then the macro or
                            // action.
                            string mac = reader.Name + " [" + reader.ReaderNumber.ToString() + "] - " + place.GetFullName() + " > " + ti.Name + " > ";


                            // Macro numbers are 1-based indexes into jop.Macros, so Macro 1 reads
                            // jop.Macros[0]. A Macro of 0 means a plain action, named by
                            // Access.GetActionName.
                            if (lastRestriction.Macro > 0)
                            {
                                PelmeRiaMacro fenviro = jop.Macros[lastRestriction.Macro - 1];
                                Macro macro = FentevoObjectCollection<Macro>.Get(fenviro.ReferenceId);

                                mac += macro.Name + " [" + lastRestriction.Macro.ToString() + "]";

                            }
                            else mac += Access.GetActionName(lastRestriction.Function);

                            AddCellToRow(headerRow, currRow, mac);

                        }
                    }

                    // Each automatic function gets a row whose last cell starts with the reader
                    // and place. One line follows per interval key, giving the interval name and
                    // the function's action name.
                    foreach (PelmeRiaAutomaticFunction haf in jop.AutomaticFunctions)
                    {
                        currRow++;

                        headerRow = grid.AddRow();

                        AddCellToRow(headerRow, currRow, "");
                        AddCellToRow(headerRow, currRow, "Automatic function");

                        string f = "";
                        Reader reader = HardwareRepository.GetReaderOnController(ctrl.Id, haf.Reader);
                        Place place = reader.ConnectedPlace == 0 ? null : FentevoObjectCollection<Place>.Get(reader.ConnectedPlace);

                        f += reader.Name + " [" + reader.ReaderNumber.ToString() + "] - " + place.GetFullName() + " > ";

                        // Each key is looked up in the same jop.Intervals map used for the user
                        // interval rows.
                        foreach (Tuple<int, int, int, int, int> key in haf.Intervals)
                        {
                            PelmeRiaTimeInterval hrti = jop.Intervals[key];
                            Interval ti = FentevoObjectCollection<Interval>.Get(hrti.ReferenceId);

                            f += "\r" + ti.Name + " > " + Access.GetActionName(haf.Function);
                        }

                        AddCellToRow(headerRow, currRow, f);

                    }

                    // currMacro numbers the macros from 1 in list order, matching the 1-based
                    // Macro values printed in the user interval rows.
                    int currMacro = 1;

                    foreach (PelmeRiaMacro fenviro in jop.Macros)
                    {
                        currRow++;

                        headerRow = grid.AddRow();

                        AddCellToRow(headerRow, currRow, "");
                        AddCellToRow(headerRow, currRow, "Macro");

                        string c = "";
                        Macro macro = FentevoObjectCollection<Macro>.Get(fenviro.ReferenceId);
                        c += macro.Name + " [" + currMacro.ToString() + "]";

                        AddCellToRow(headerRow, currRow, c);

                        currMacro++;
                    }
                }
            }

            // Prints UsersList with DoorName repeated on each row; the header labels are fixed
            // strings and are not translated.
            if (name.Equals("UsersOnDoor"))
            {
                IGrid grid = CreateGrid(group, 6, new int[] { 10, 20, 20, 15, 15, 15 });

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, "Vrata");
                AddCellToHeader(headerRow, "Id");
                AddCellToHeader(headerRow, "Ime");
                AddCellToHeader(headerRow, "Priimek");
                AddCellToHeader(headerRow, "Oddelek");
                AddCellToHeader(headerRow, "Kartica");
                // countUser is the row index passed with each cell of a user row.
                int countUser = 0;
                foreach (User UserItem in UsersList)
                {
                    headerRow = grid.AddRow();

                    AddCellToRow(headerRow, countUser, DoorName);
                    AddCellToRow(headerRow, countUser, UserItem.Id.ToString());
                    AddCellToRow(headerRow, countUser, UserItem.Firstname);
                    AddCellToRow(headerRow, countUser, UserItem.Lastname);
                    AddCellToRow(headerRow, countUser, UserItem.Card);
                    countUser++;
                }
            }
            // Collects hardware data for Passages at the current time and prints one row per
            // controller user. Multi-valued columns are stacked on separate lines with carriage
            // returns.
            if (name.Equals("UsersOnController"))
            {
                IGrid grid = CreateGrid(group, 7, new int[] { 10, 20, 20, 15, 15, 15, 5 });

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, "Kontroler");
                AddCellToHeader(headerRow, "Uporabnik");
                AddCellToHeader(headerRow, "Oddelek");
                AddCellToHeader(headerRow, "Čitalec");
                AddCellToHeader(headerRow, "Prehod");
                AddCellToHeader(headerRow, "Urnik");
                AddCellToHeader(headerRow, "Naloga");

                HardwareDataCollector hrdc = new HardwareDataCollector();

                int row = 0;
                // CollectHardwareDataForPlaces has to run before the loop reads hrdc.Users,
                // because the controllers are taken from its keys.
                hrdc.CollectHardwareDataForPlaces(Passages, DateTime.Now, false);
                foreach (Controller ctrl in hrdc.Users.Keys)
                {
                    // Users() runs on the ControllerData before ControllerUsers() reads the user
                    // list for this controller.
                    ControllerData cd = new ControllerData(ctrl);

                    cd.Users();
                    List<ControllerUser> list = cd.ControllerUsers();
                    foreach (ControllerUser cu in list)
                    {
                        string access_doors = "";
                        string access_readers = "";
                        string access_actions = "";
                        string access_timetables = "";
                        // Each value is followed by a carriage return. A user with doors A and B
                        // gets "A\rB\r", and the cell shows them on separate lines.
                        foreach (string door in cu.Doors)
                        {
                            access_doors += door + "\r";
                        }
                        foreach (string reader in cu.Readers)
                        {
                            access_readers += reader + "\r";
                        }
                        foreach (string action in cu.Actions)
                        {
                            access_actions += action + "\r";
                        }
                        foreach (string timetable in cu.Timetables)
                        {
                            access_timetables += timetable + "\r";
                        }

                        headerRow = grid.AddRow();

                        AddCellToRow(headerRow, row, ctrl.Name);
                        AddCellToRow(headerRow, row, cu.User);
                        AddCellToRow(headerRow, row, cu.Department);
                        // Readers fill the fourth column and doors the fifth, following the header
                        // order above.
                        AddCellToRow(headerRow, row, access_readers);
                        AddCellToRow(headerRow, row, access_doors);
                        AddCellToRow(headerRow, row, access_timetables);
                        AddCellToRow(headerRow, row, access_actions);


                        row++;
                        // ctrl.Name is cleared after each user row, so the controller column is
                        // empty on that controller's later rows. The assignment changes the
                        // Controller object taken from hrdc.Users.Keys.
                        ctrl.Name = "";
                    }
                    // An empty row follows each controller's users.
                    headerRow = grid.AddRow();
                }
            }
            // Prints one row per access, for each card of each selected user. Names are resolved
            // from their ids, and the raw id is shown when a lookup fails.
            if (name.Equals("UserAccesses"))
            {
                IGrid grid;
                grid = grid = CreateGrid(group, 6, new int[] { 10, 18, 12, 40, 12, 8 });

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_card", "Card", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_user", "User", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_group", "Group", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("takit_place", "Location", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("takit_timetable", "Timetable", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("trace_action", "Action", reportLang));
                int rowIndex = 0;
                List<User> userItems = new List<User>();

                // Users are selected in the same three-way order as in the Users report.
                if (UserIds.Count > 0)
                {
                    userItems.AddRange((from id in UserIds select FentevoObjectCollection<User>.Get(id)));
                }
                else if (FilterByListId > 0)
                {
                    UserIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == FilterByListId).Select(ulm => ulm.UserId).ToList();
                    userItems.AddRange((from id in UserIds select FentevoObjectCollection<User>.Get(id)));
                }
                else
                {
                    userItems.AddRange(FentevoObjectCollection<User>.GetAll());
                }
                rowIndex = 0;

                foreach (User UserItem in userItems.OrderBy(u => u.LastAndFirstName))
                {
                    string username = UserItem.LastAndFirstName;
                    List<UserCard> cards = UserCardsRepository.GetByUserId(UserItem.Id);
                    // The user's own card, from ToUserCard, is put first, ahead of the extra cards
                    // returned by UserCardsRepository.
                    cards.Insert(0, UserItem.ToUserCard());
                    foreach (UserCard card in cards)
                    {
                        string cardprotected = card.CardProtected;
                        // Accesses are queried per card at timenow and restricted by Passages.
                        List<Access> accesses = AccessGroupsRepository.GetAccessesForUser(UserItem.Id, card.Card, timenow, Passages, false);
                        foreach (Access access in accesses)
                        {
                            string groupname;
                            // AccessGroup 0 means the access is not tied to a group, and the cell
                            // stays empty. A group id that does not resolve prints as the number,
                            // so a missing group 12 shows "12".
                            if (access.AccessGroup != 0)
                            {
                                AccessesCollection g = AccessGroupsRepository.Get(access.AccessGroup);
                                groupname = g?.Name ?? access.AccessGroup.ToString();
                            }
                            else
                                groupname = string.Empty;
                            // Place, timetable and macro lookups each fall back to the raw id as
                            // text when the lookup returns null.
                            Place p = PlacesRepository.GetPlace(access.Place);
                            string placename = p?.GetFullName() ?? access.Place.ToString();
                            Timetable t = TimetablesRepository.Get(access.Timetable);
                            string timetablename = t?.Name ?? access.Timetable.ToString();

                            string actionname;
                            // Macro 0 means a plain action named by Access.GetActionName; any
                            // other value shows the macro's name.
                            if (access.Macro == 0) actionname = Access.GetActionName(access.Action);
                            else
                            {
                                Macro macro = MacrosRepository.GetMacro(access.Macro);
                                actionname = macro?.Name ?? access.Macro.ToString();
                            }

                            headerRow = grid.AddRow();

                            AddCellToRow(headerRow, rowIndex, cardprotected);
                            AddCellToRow(headerRow, rowIndex, username);
                            AddCellToRow(headerRow, rowIndex, groupname);
                            AddCellToRow(headerRow, rowIndex, placename);
                            AddCellToRow(headerRow, rowIndex, timetablename);
                            AddCellToRow(headerRow, rowIndex, actionname);

                            rowIndex++;
                        }
                    }
                }
            }
            // Prints one row per access collection that still has at least one access after the
            // Passages filter, with collections sorted by name.
            if (name.Equals("GroupAccesses"))
            {
                IGrid grid = CreateGrid(group, 2, new int[] { 20, 80 });

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, TranslationManager.Translate("mm_group", "Group", reportLang));
                AddCellToHeader(headerRow, TranslationManager.Translate("takit_place", "Location", reportLang) + " > " + TranslationManager.Translate("takit_timetable", "Timetable", reportLang) + " > " + TranslationManager.Translate("trace_action", "Action", reportLang) );

                List<AccessesCollection> grouplist = FentevoObjectCollection<AccessesCollection>.GetAll();
                // string.Compare uses culture-sensitive ordering, and a null name sorts before any
                // non-null one.
                grouplist.Sort(delegate (AccessesCollection x, AccessesCollection y) {
                    return (string.Compare(x.Name, y.Name));
                });
                int rowIndex = 0;
                foreach (AccessesCollection group1 in grouplist)
                {
                    List<Access> accesses = AccessGroupsRepository.GetAccessesForGroup(group1.Id, timenow, null);
                    string placess = "";
                    foreach (Access access in accesses)
                    {
                        // An empty Passages list keeps every access; otherwise only accesses on
                        // listed places remain. Passages must be non-null here because its Count
                        // is read directly.
                        if (Passages.Count > 0 && !Passages.Contains(access.Place)) continue;
                        // Each access is formatted by ToString(true, false), and the lines are
                        // separated by carriage returns.
                        placess += access.ToString(true, false) + "\r";
                    }
                    // A collection with no remaining accesses gets no row and does not advance
                    // rowIndex.
                    if (placess == "")
                    {
                        continue;
                    }
                    headerRow = grid.AddRow();
                    AddCellToRow(headerRow, rowIndex, group1.Name);
                    AddCellToRow(headerRow, rowIndex, placess);
                    rowIndex++;
                }
            }
            // Prints every user from UsersRepository.GetAllUsers under fixed, untranslated
            // headers; the groups, doors and timetable cells are written as empty strings.
            if (name.Equals("DetailGroupAccess"))
            {
                IGrid grid = CreateGrid(group, 6, new int[] { 20, 20, 20, 15, 15, 10 });

                IHeader header = CreateHeader(grid);
                IRow headerRow = header.AddRow();
                AddCellToHeader(headerRow, "Ime");
                AddCellToHeader(headerRow, "Priimek");
                AddCellToHeader(headerRow, "Oddelek");
                AddCellToHeader(headerRow, "Vrata");
                AddCellToHeader(headerRow, "Urnik");
                AddCellToHeader(headerRow, "Naloga");

                int rowIndex = 0;
                List<User> users = UsersRepository.GetAllUsers();
                foreach (User user in users)
                {
                    string groups = "";
                    string doors = "";
                    string timetables = "";
                    headerRow = grid.AddRow();

                    AddCellToRow(headerRow, rowIndex, user.Lastname);
                    AddCellToRow(headerRow, rowIndex, user.Firstname);
                    AddCellToRow(headerRow, rowIndex, groups);
                    AddCellToRow(headerRow, rowIndex, doors);
                    AddCellToRow(headerRow, rowIndex, timetables);
                    rowIndex++;
                }
            }
        }

        /// <summary>
        /// Writes text into named text regions: translated titles use reportLang, ContactEmail adds
        /// a fixed linked text, and unknown or empty names add nothing.
        /// </summary>
        public void OnInjector(string name, Siberix.Report.Text.IText text, Siberix.Report.Text.Style style, Siberix.Report.Text.Hyperlink hyperlink)
        {
            if (string.IsNullOrEmpty(name))
                return;
            // ContactEmail builds its own mailto hyperlink and style use rather than using the
            // passed hyperlink argument.
            if (name.Equals("ContactEmail"))
                text.AddContent("contact@domain.com", style, new Hyperlink("mailto:contact@domain.com"));

            if (name.Equals("UsersTitle"))
            {
                text.AddContent(TranslationManager.Translate("report_users", "User report", reportLang));
            }
            if (name.Equals("UserAccessesTitle"))
            {
                text.AddContent(TranslationManager.Translate("report_user_accesses", "User access rights", reportLang));
            }
            if (name.Equals("GroupAccessesTitle"))
            {
                text.AddContent(TranslationManager.Translate("report_group_accesses", "Group access rights", reportLang));
            }
            if (name.Equals("PresentUsersTitle"))
            {
                text.AddContent(TranslationManager.Translate("report_present_users", "Present users", reportLang));
            }
        }


        /// <summary>
        /// Returns the value for a merge field: null for a null or empty name, a fixed label for
        /// ShipToAddress, and an empty string for any other name.
        /// </summary>
        public string OnMergeCode(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            if (name.Equals("ShipToAddress"))
                return "Contact address";
            else
                return "";
        }

        /// <summary>
        /// Concatenates the current working directory, "//Assets//" and path without checking that
        /// the file exists, so "logo.png" becomes the working directory followed by
        /// "//Assets//logo.png".
        /// </summary>
        public string ResolvePath(string path)
        {
            var validate = System.Environment.CurrentDirectory + "//Assets//" + path;
            return validate;
        }
    }
}
