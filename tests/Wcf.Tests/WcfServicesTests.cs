/*
 * Drives the loopback services that the shared WcfHost opens, over HTTP, the way clients of the
 * WCF layer do. Each test gets a client with a fresh session, either from the host's administrator
 * login or from EmployeeClient's employee login. It then posts XML through PostXml, or JSON and
 * raw bytes through Post, and checks the status in the reply. Some tests then read the
 * repositories in this process to confirm what was stored. xUnit builds the fixture once for the
 * "wcf" collection, so every test works against the same database, and rows one test leaves stay
 * visible to the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Transactions;
using System.Xml.Linq;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using GemBox.Spreadsheet;
using Xunit;
using static Wcf.Tests.WcfHost;

namespace Wcf.Tests
{
    /// <summary>
    /// The jobs only the WCF layer offers, through the services TorlaTia opens: places, access groups and the users'
    /// records, cards, passwords and details, the finger template upload, the ANPR camera events and a controller on its line.
    /// </summary>
    [Collection("wcf")]
    public class WcfServicesTests
    {
        /// <summary>
        /// The single collection fixture shared by every test here; it holds the started services,
        /// and its AdminClient logs in anew each time it is called.
        /// </summary>
        private readonly WcfHost host;

        /// <summary>
        /// xUnit passes in the one WcfHost of the "wcf" collection; nothing is reset per test, so
        /// names used here are kept distinct per test.
        /// </summary>
        public WcfServicesTests(WcfHost host)
        {
            this.host = host;
        }

        [Fact]
        public void PlaceIsCreatedRenamedAndRemoved()
        {
            HttpClient client = host.AdminClient();

            XElement created = PostXml(client, "/access/places/create", new XElement("places_request",
                new XElement("name", "Wcf building"), new XElement("type", "Building"), new XElement("parentid", 0)));
            Assert.Equal("0", (string)created.Element("status"));
            // The id from the create reply is the only handle the later update and remove calls
            // use; casting a missing id element throws, which fails the test.
            int id = (int)created.Element("id");
            Assert.True(id > 0);

            XElement updated = PostXml(client, "/access/places/update", new XElement("places_request",
                new XElement("id", id), new XElement("name", "Wcf hall"), new XElement("type", "Building")));
            Assert.Equal("0", (string)updated.Element("status"));
            XElement read = PostXml(client, "/access/places/read", new XElement("places_request"));
            // The read reply lists every place in the database as item elements, so the match goes
            // by id and name rather than by position.
            Assert.Contains(read.Elements("item"), p => (int)p.Attribute("id") == id && (string)p.Attribute("name") == "Wcf hall");

            XElement removed = PostXml(client, "/access/places/remove", new XElement("places_request", new XElement("id", id)));
            Assert.Equal("0", (string)removed.Element("status"));
            read = PostXml(client, "/access/places/read", new XElement("places_request"));
            // After removal the id no longer appears in the read list at all, unlike a deleted
            // user, which stays listed.
            Assert.DoesNotContain(read.Elements("item"), p => (int)p.Attribute("id") == id);
        }

        [Fact]
        public void AccessGroupIsCreatedOnceUnderItsNameAndDeleted()
        {
            HttpClient client = host.AdminClient();
            // The same request element is posted twice below, so the second create carries exactly
            // the same name and type as the first.
            XElement group = new XElement("access_request", new XElement("name", "Wcf group"), new XElement("accesscollectiontype", "AccessControl"));

            XElement created = PostXml(client, "/access/access/creategroup", group);
            Assert.Equal("0", (string)created.Element("status"));
            int id = (int)created.Element("id");
            // readgroups lists every group as an accessgroup element with a name attribute.
            XElement groups = PostXml(client, "/access/access/readgroups", new XElement("access_request"));
            Assert.Contains(groups.Elements("accessgroup"), g => (string)g.Attribute("name") == "Wcf group");

            // a second group of the same name is refused (AccessService: GroupAlreadyExists)
            XElement again = PostXml(client, "/access/access/creategroup", group);
            Assert.Equal("2", (string)again.Element("status"));

            // The id comes from the first create; the refused second create returned no group to
            // delete.
            XElement deleted = PostXml(client, "/access/access/deletegroup", new XElement("access_request", new XElement("id", id)));
            Assert.Equal("0", (string)deleted.Element("status"));
            groups = PostXml(client, "/access/access/readgroups", new XElement("access_request"));
            // Checking by name also shows that the refused create left no second group of that
            // name behind.
            Assert.DoesNotContain(groups.Elements("accessgroup"), g => (string)g.Attribute("name") == "Wcf group");
        }

        [Fact]
        public void AVisitorCardIsGivenAFrontDeskVisitorGroup()
        {
            HttpClient client = host.AdminClient();
            // Both ids are read straight from the replies without a status check, so a failed
            // create surfaces as a failed cast of a missing id element.
            int group = (int)PostXml(client, "/access/access/creategroup", new XElement("access_request",
                new XElement("name", "Wcf visitors"), new XElement("accesscollectiontype", "FrontDeskVisitors"))).Element("id");
            int card = (int)PostXml(client, "/access/users/add", UserRequest(new XElement("user",
                new XAttribute("name", "Visitor"), new XAttribute("lastname", "Card 7"), new XAttribute("cardtype", "FrontDeskVisitorCard")))).Element("id");

            // setgroup true with the group and user ids attaches the FrontDeskVisitors group to
            // the visitor card.
            XElement set = PostXml(client, "/access/users/setusersgroup", new XElement("UsersServiceRequest",
                new XElement("group", group), new XElement("userid", card), new XElement("setgroup", true)));

            Assert.Equal("0", (string)set.Element("status"));
            XElement read = PostXml(client, "/access/users/get", new XElement("UsersServiceRequest", new XElement("user", new XAttribute("id", card))));
            // Single fails when the card carries no access group or more than one, so this pins
            // exactly one group, the one just created.
            Assert.Equal(group, (int)read.Elements("item").Single().Elements("accessGroup").Single().Attribute("id"));
        }

        [Fact]
        public void UserIsAddedReadUpdatedAndDeleted()
        {
            HttpClient client = host.AdminClient();

            XElement added = PostXml(client, "/access/users/add", UserRequest(new XElement("user",
                new XAttribute("name", "Ana"), new XAttribute("lastname", "Novak"), new XAttribute("cardtype", "Card"))));
            Assert.Equal("0", (string)added.Element("status"));
            int id = (int)added.Element("id");

            // The update repeats the id and every attribute; the last name uses a non-ASCII
            // letter, so the get below also checks that the UTF-8 body Post sends comes back
            // unchanged.
            XElement updated = PostXml(client, "/access/users/update", UserRequest(new XElement("user",
                new XAttribute("id", id), new XAttribute("name", "Ana"), new XAttribute("lastname", "Kovač"), new XAttribute("cardtype", "Card"))));
            Assert.Equal("0", (string)updated.Element("status"));
            XElement read = PostXml(client, "/access/users/get", new XElement("UsersServiceRequest", new XElement("user", new XAttribute("id", id))));
            Assert.Equal("Kovač", (string)read.Elements("item").Single().Attribute("lastname"));

            // Delete takes the id as an attribute on the request root, while get nests it in a
            // user element.
            XElement deleted = PostXml(client, "/access/users/delete", new XElement("UsersServiceRequest", new XAttribute("id", id)));
            Assert.Equal("0", (string)deleted.Element("status"));
            // a deleted user stays, marked deleted
            read = PostXml(client, "/access/users/get", new XElement("UsersServiceRequest", new XElement("user", new XAttribute("id", id))));
            // The deleted attribute is compared as the text "true".
            Assert.Equal("true", (string)read.Elements("item").Single().Attribute("deleted"));
        }

        [Fact]
        public void UserWithoutFirstNameIsRefused()
        {
            HttpClient client = host.AdminClient();

            // Only the first name is empty, with last name and card type set, so the refusal comes
            // from the first-name check alone.
            XElement added = PostXml(client, "/access/users/add", UserRequest(new XElement("user",
                new XAttribute("name", ""), new XAttribute("lastname", "Novak"), new XAttribute("cardtype", "Card"))));

            // UsersServiceResponseStatus.FirstNameIsEmpty
            Assert.Equal("6", (string)added.Element("status"));
        }

        [Fact]
        public void UserAllowedToLogInIsAddedWithoutAnEmail()
        {
            HttpClient client = host.AdminClient();

            // The user gets a username, a password and login rights but no email attribute at all,
            // and the add still succeeds.
            XElement added = PostXml(client, "/access/users/add", UserRequest(new XElement("user",
                new XAttribute("name", "Maks"), new XAttribute("lastname", "Novak"), new XAttribute("cardtype", "Card"),
                new XAttribute("username", "maks"), new XAttribute("password", "secret"), new XAttribute("isloginallowed", "true"))));

            Assert.Equal("0", (string)added.Element("status"));
        }

        [Fact]
        public void UserCardIsAddedAndPasswordChangedByTheUser()
        {
            HttpClient admin = host.AdminClient();
            XElement added = PostXml(admin, "/access/users/add", UserRequest(new XElement("user",
                new XAttribute("name", "Eva"), new XAttribute("lastname", "Horvat"), new XAttribute("cardtype", "Card"),
                new XAttribute("username", "eva"), new XAttribute("password", "first"), new XAttribute("isloginallowed", "true"), new XAttribute("email", ""))));
            Assert.Equal("0", (string)added.Element("status"));
            int id = (int)added.Element("id");

            // The card request names the user twice, once on the root and once on the usercard
            // element; the card number is sent as text.
            XElement card = PostXml(admin, "/access/users/addusercard", new XElement("UsersServiceRequest", new XAttribute("id", id),
                new XElement("usercard", new XAttribute("userid", id), new XAttribute("card", "12345"))));
            Assert.Equal("0", (string)card.Element("status"));
            // getallusercards returns the user's cards as UserCards elements with a card
            // attribute.
            XElement cards = PostXml(admin, "/access/users/getallusercards", new XElement("UsersServiceRequest", new XAttribute("id", id)));
            Assert.Contains(cards.Elements("UserCards"), c => (string)c.Attribute("card") == "12345");

            // the employee logs in with the password the administrator gave and sets another one
            HttpClient user = new HttpClient { BaseAddress = admin.BaseAddress };
            // /addons/userlogin is the employee login, separate from the administrators'
            // /access/login, but it returns the sessionid the same way.
            XElement login = PostXml(user, "/addons/userlogin", new XElement("jam_user_login_request", new XElement("username", "eva"), new XElement("password", "first")));
            Assert.Equal("0", (string)login.Element("status"));
            user.DefaultRequestHeaders.Add("sessionid", (string)login.Element("sessionid"));
            // The request names no user: the password changed is that of the session's user, and
            // the current password is sent along with the new one.
            XElement changed = PostXml(user, "/access/users/setuserpassword", new XElement("UsersServiceRequest",
                new XAttribute("currentpassword", "first"), new XAttribute("newpassword", "second")));
            Assert.Equal("0", (string)changed.Element("status"));

            // Each login check uses a new client with no session header, so nothing from the
            // earlier sessions carries over.
            XElement oldLogin = PostXml(new HttpClient { BaseAddress = admin.BaseAddress }, "/addons/userlogin",
                new XElement("jam_user_login_request", new XElement("username", "eva"), new XElement("password", "first")));
            // Any non-zero status passes here; the exact refusal code is not pinned.
            Assert.NotEqual("0", (string)oldLogin.Element("status"));
            XElement newLogin = PostXml(new HttpClient { BaseAddress = admin.BaseAddress }, "/addons/userlogin",
                new XElement("jam_user_login_request", new XElement("username", "eva"), new XElement("password", "second")));
            Assert.Equal("0", (string)newLogin.Element("status"));
        }

        [Fact]
        public void UserDetailsAreSavedAndRead()
        {
            HttpClient client = host.AdminClient();
            XElement added = PostXml(client, "/access/users/add", UserRequest(new XElement("user",
                new XAttribute("name", "Iva"), new XAttribute("lastname", "Zupan"), new XAttribute("cardtype", "Card"))));
            int id = (int)added.Element("id");

            // A JSON operation, so Post is used instead of PostXml; UserId appears both at the
            // root and inside UserDetails.
            string saved = Post(client, "/Access/Users/SaveUserDetails",
                "{\"UserId\":" + id + ",\"UserDetails\":{\"UserId\":" + id + ",\"PermanentResidence\":\"Glavna 1\"}}", "application/json").Content.ReadAsStringAsync().Result;
            // The reply is checked as raw text, so this relies on the serializer writing
            // "Status":0 with no spaces.
            Assert.Contains("\"Status\":0", saved);
            // The get takes only the UserId, and its reply must contain the saved residence text.
            string details = Post(client, "/Access/Users/GetUserDetails", "{\"UserId\":" + id + "}", "application/json").Content.ReadAsStringAsync().Result;
            Assert.Contains("Glavna 1", details);
        }

        [Fact]
        public void FingerTemplateIsUploadedOncePerFinger()
        {
            HttpClient client = host.AdminClient();
            XElement added = PostXml(client, "/access/users/add", UserRequest(new XElement("user",
                new XAttribute("name", "Tim"), new XAttribute("lastname", "Kos"), new XAttribute("cardtype", "Card"))));
            int id = (int)added.Element("id");
            // One body is posted three times: the same user, template, finger and template type
            // each time.
            string upload = "{\"userId\":" + id + ",\"template\":\"AAECAwQF\",\"fingerName\":1,\"templateType\":1}";

            string first = Post(client, "/json/UploadFingerTemplate", upload, "application/json").Content.ReadAsStringAsync().Result;
            Assert.Contains("\"Status\":0", first);
            // The second upload repeats the same finger for the same user, and any status but 0
            // passes.
            string second = Post(client, "/json/UploadFingerTemplate", upload, "application/json").Content.ReadAsStringAsync().Result;
            Assert.DoesNotContain("\"Status\":0", second);

            // Replace swaps only the userId, keeping the same finger, for an id no test creates;
            // the expected reply is status -5.
            string unknown = Post(client, "/json/UploadFingerTemplate", upload.Replace("\"userId\":" + id, "\"userId\":999999"), "application/json").Content.ReadAsStringAsync().Result;
            Assert.Contains("\"Status\":-5", unknown);
        }

        [Fact]
        public void AV7ControllerIsAddedToAV7Line()
        {
            HttpClient client = host.AdminClient();
            XElement line = PostXml(client, "/access/hardware/addcommline", new XElement("hardware_request",
                new XElement("restartFENVIRO", false), new XElement("name", "Wcf V7 line"), new XElement("type", "TcpIp"),
                new XElement("keyword", "Host"), new XElement("keyword", "Port"), new XElement("keyword", "Protocol"),
                new XElement("value", "127.0.0.1"), new XElement("value", "10007"), new XElement("value", "V7")));
            Assert.Equal("0", (string)line.Element("status"));

            // The id element carries the line's id, so the controller is added under that line,
            // with keyword Address paired to value 1.
            XElement added = PostXml(client, "/access/hardware/addcontroller", new XElement("hardware_request",
                new XElement("restartFENVIRO", false), new XElement("id", (int)line.Element("id")), new XElement("name", "Wcf door"),
                new XElement("type", "Focus7"), new XElement("keyword", "Address"), new XElement("value", "1")));

            Assert.Equal("0", (string)added.Element("status"));
            // The controller is read in this process from FentevoObjectCollection, and its Parent
            // must be the line's id.
            Assert.Equal((int)line.Element("id"), FentevoObjectCollection<Controller>.Get((int)added.Element("id")).Parent);
        }

        [Fact]
        public void AnprEventOfAPlaceWithoutCameraIsTakenAndDropped()
        {
            // the camera gets an empty 200 whatever becomes of the event (the service logs what it cannot use);
            // the task-returning operation has finished by then
            HttpResponseMessage response = Post(new HttpClient { BaseAddress = new System.Uri(BaseAddress) }, "/anpr/NOCAMERA/RegisterEvent",
                "{\"plate\":\"LJ-123\"}", "application/octet-stream");

            // The post goes out without a session header, and the path names a place with no
            // camera; only the 200 and the empty body are checked.
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("", response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// An administrator who is no superhero neither overwrites another administrator's user list nor creates one in
        /// its name: a new list is its own.
        /// </summary>
        [Fact]
        public void AnAdministratorSavesNoUserListOfAnotherOwner()
        {
            HttpClient admin = host.AdminClient();
            // The administrator's id is read straight from the domain, so the lists below can name
            // it as their owner.
            int owner = FentevoObjectCollection<Administrator>.GetAll().Single(a => a.Username == "admin").Id;
            // updateadd with no id creates a list; the reply's userlist element carries the new
            // id.
            int list = (int)PostXml(admin, "/access/userlist/updateadd", new XElement("userlist_request", new XElement("userlist",
                new XAttribute("name", "Wcf gate staff"), new XAttribute("owner", owner)))).Element("userlist").Attribute("id");
            // A second administrator is created, and its id is kept to compare with the owner of
            // the list it makes.
            int lina = (int)PostXml(admin, "/access/admins/create", new XElement("admins_request", new XElement("admin",
                new XAttribute("username", "wcflina"), new XAttribute("password", "secret")))).Element("id");
            HttpClient client = new HttpClient { BaseAddress = admin.BaseAddress };
            XElement login = PostXml(client, "/access/login", new XElement("login_request", new XElement("username", "wcflina"), new XElement("password", "secret")));
            client.DefaultRequestHeaders.Add("sessionid", (string)login.Element("sessionid"));

            // An update of the first administrator's list by the second; its reply is not checked,
            // only what is stored afterwards.
            PostXml(client, "/access/userlist/updateadd", new XElement("userlist_request", new XElement("userlist",
                new XAttribute("id", list), new XAttribute("name", "Lina's staff"), new XAttribute("owner", owner))));
            // A new list that names the first administrator as owner, posted by the second.
            PostXml(client, "/access/userlist/updateadd", new XElement("userlist_request", new XElement("userlist",
                new XAttribute("name", "Wcf Lina's list"), new XAttribute("owner", owner))));

            // The stored name is still the original, so the second administrator's update did not
            // apply.
            Assert.Equal("Wcf gate staff", Fentevo.Application.Repositories.UserListsRepository.Get(list).Name);
            // The new list's stored owner is the administrator who posted it, not the owner the
            // request named.
            Assert.Equal(lina, Fentevo.Application.Repositories.UserListsRepository.GetAllLists().Single(l => l.Name == "Wcf Lina's list").Owner);
        }

        [Fact]
        public void CallWithoutSessionIsRefused()
        {
            // No session header is sent, and Post is used because PostXml would fail on the
            // unsuccessful status itself.
            HttpResponseMessage response = Post(new HttpClient { BaseAddress = new System.Uri(BaseAddress) }, "/access/places/read", "<places_request/>", "application/xml");

            Assert.False(response.IsSuccessStatusCode);
            // The refusal names the missing session in its body.
            Assert.Contains("Invalid session", response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// An employee, who has no administrator's time and attendance rights, posts an overtime or a leave document and
        /// is refused. (Mono's web endpoint loses a raw body that the message inspector logs, as it does at the debug
        /// level, so the log runs at the info level here.)
        /// </summary>
        [Fact]
        public void AnEmployeeImportsNoTADocument()
        {
            // An ordinary employee session; the log level is lowered right after, for the reason
            // the summary gives.
            HttpClient client = EmployeeClient("lea");
            ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root.Level = log4net.Core.Level.Info;
            ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).RaiseConfigurationChanged(EventArgs.Empty);
            // A small workbook built in memory: PersonalId as the header in A1, 4712 in A2 and
            // 7:30 in D2.
            ExcelFile workbook = new ExcelFile();
            ExcelWorksheet sheet = workbook.Worksheets.Add("Overtime");
            sheet.Cells[0, 0].Value = "PersonalId";
            sheet.Cells[1, 0].Value = "4712";
            sheet.Cells[1, 3].Value = "7:30";
            MemoryStream file = new MemoryStream();
            // Saved as xlsx into a MemoryStream, whose bytes are reused for both posts.
            workbook.Save(file, new XlsxSaveOptions());

            // Both import operations get the same workbook, and each must be refused the same way.
            foreach (string document in new[] { "ImportTADataDocument", "ImportTALeaveDocument" })
            {
                // A new content object is built for each post from the same bytes, sent as
                // octet-stream.
                ByteArrayContent body = new ByteArrayContent(file.ToArray());
                body.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // ForDate goes in the query string; the reply is read as raw text.
                string response = client.PostAsync("/TA/Import/" + document + "?ForDate=2026-03-01", body).Result.Content.ReadAsStringAsync().Result;

                // Each reply must carry status -2.
                Assert.Contains("\"Status\":-2", response);
            }
        }

        /// <summary>
        /// A front desk manager of one department edits no announce made for an employee of another, whatever target
        /// employee the update names. (The test thread carries a transaction of the host's start, so the data it writes
        /// itself is written outside it.)
        /// </summary>
        [Fact]
        public void AManagerEditsNoAnnounceOfAnotherDepartment()
        {
            int department;
            // The announce runs from tomorrow for two hours, with reason group 1; its ids are set
            // inside the scope below.
            HotelReservation announce = new HotelReservation { Firstname = "Suppliers", GroupReasonId = 1, TimeIn = DateTime.Today.AddDays(1), TimeOut = DateTime.Today.AddDays(1).AddHours(2) };
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                // The department is created outside the ambient transaction, so the service's own
                // connection can see it.
                department = DepartmentsRepository.Add("Front", "F", 0, 0, 0, DepartmentType.Sector, 0, false, false, 0);
                User other = new User { Firstname = "Ivo", Lastname = "Horvat" };
                FentevoObjectCollection<User>.Save(other);
                // The announce is requested by and made for an employee with no department, not
                // the manager's.
                announce.RequestedBy = announce.ForUserId = other.Id;
                HotelReservationMap.Insert(announce);
            }
            // The manager is an employee placed in the new department through the extra department
            // attribute.
            HttpClient manager = EmployeeClient("mara", new XAttribute("department", department));
            // The manager's user id is looked up by username, to grant the right below and to name
            // her as the target in the update.
            int mara = UsersRepository.GetAllUsers().Single(u => u.Username == "mara").Id;
            // Grants the manager a FrontDeskNew Edit right scoped to her department's id, given as
            // text.
            using (new TransactionScope(TransactionScopeOption.Suppress))
                FentevoObjectCollection<UserRight>.Save(new UserRight { UserId = mara, ObjectType = AdminRight.ObjectTypeEnum.FrontDeskNew, Action = AdminRight.ActionsEnum.Edit, ObjectId = department.ToString() });

            // The update names the other employee's announce, a new first name and the manager
            // herself as the target.
            XElement updated = PostXml(manager, "/addons/frontdesk/updatevisitorarrivalannounce", new XElement("AddonFrontDeskVisitorAnnounceRequest",
                new XElement("AnnounceData", new XAttribute("Id", announce.Id), new XAttribute("Firstname", "Guests"), new XAttribute("GroupReasonId", 1), new XAttribute("ForUserId", mara))));

            // The expected reply is status -4.
            Assert.Equal("-4", (string)updated.Element("status"));
            // The stored first name is read outside the transaction and must still be the
            // original.
            using (new TransactionScope(TransactionScopeOption.Suppress))
                Assert.Equal("Suppliers", HotelReservationRepository.GetHotelReservationById(announce.Id).Firstname);
        }

        /// <summary>
        /// An employee, who has no administrator's rights on intervals, reorders no timetable's intervals.
        /// </summary>
        [Fact]
        public void AnEmployeeReordersNoTimetableIntervals()
        {
            HttpClient client = EmployeeClient("tine");
            int timetable;
            // The timetable and its two access intervals are written outside the ambient
            // transaction.
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                timetable = TimetablesRepository.Save(new Timetable(Timetable.TimetableType.AC) { Name = "Wcf shifts" });
                TimetablesRepository.CreateInterval(timetable, new Interval { Type = IntervalTypes.Access, Name = "Morning" }, true);
                TimetablesRepository.CreateInterval(timetable, new Interval { Type = IntervalTypes.Access, Name = "Evening" }, true);
            }
            // The interval ids in their current order, for comparison after the request.
            var order = TimetablesRepository.GetIntervalsForTimetable(timetable).Select(ti => ti.IntervalId).ToList();

            // Positions run from order.Count down: with two intervals the first gets 2 and the
            // second gets 1, reversing the order.
            XElement reply = PostXml(client, "/access/timetables/setintervalsposition", new XElement("interval_position_request_response",
                new XElement("intervalsintimetable", new XElement("timetableid", timetable), order.Select((interval, i) => new XElement("intervalsposition",
                    new XAttribute("timetableid", timetable), new XAttribute("intervalid", interval), new XAttribute("position", order.Count - i))))));

            // The order read back must equal the order before the request.
            Assert.Equal(order, TimetablesRepository.GetIntervalsForTimetable(timetable).Select(ti => ti.IntervalId));
            // The reply carries no intervalsintimetable element.
            Assert.Empty(reply.Elements("intervalsintimetable"));
        }

        /// <summary>
        /// A client logged in as a new employee, added by the administrator with login allowed, the password secret and
        /// the attributes given; an employee has no rights of an administrator.
        /// </summary>
        private HttpClient EmployeeClient(string username, params XAttribute[] attributes)
        {
            // Each call logs the administrator in anew to add the employee; the extra attributes
            // end up on the same user element.
            XElement added = PostXml(host.AdminClient(), "/access/users/add", UserRequest(new XElement("user", new XAttribute("name", username),
                new XAttribute("lastname", "Employee"), new XAttribute("cardtype", "Card"), new XAttribute("username", username),
                new XAttribute("password", "secret"), new XAttribute("isloginallowed", "true"), attributes)));
            Assert.Equal("0", (string)added.Element("status"));
            // A separate client, so the employee's session header is the only one it sends.
            HttpClient client = new HttpClient { BaseAddress = new Uri(BaseAddress) };
            // Employees log in through /addons/userlogin, not the administrators' /access/login.
            XElement login = PostXml(client, "/addons/userlogin", new XElement("jam_user_login_request", new XElement("username", username), new XElement("password", "secret")));
            Assert.Equal("0", (string)login.Element("status"));
            client.DefaultRequestHeaders.Add("sessionid", (string)login.Element("sessionid"));
            return client;
        }

        private static XElement UserRequest(XElement user)
        {
            // Wraps a user element in the UsersServiceRequest root, the shape that add and update
            // take here.
            return new XElement("UsersServiceRequest", user);
        }
    }
}
