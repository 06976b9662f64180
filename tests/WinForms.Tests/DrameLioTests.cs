/*
 * Drives DrameLio's jobs without opening its window: importing users from CSV and Excel files,
 * adding discovered controllers with their readers and passages, giving a group's users access
 * through a passage, reading cards and printing the event report. Most of the tests call
 * BlockerRepository directly and check the results through the other repositories. The tests of
 * window handlers make the form or its object by hand, set its private fields by reflection and
 * invoke the handler with a sender they build. UsersSentTo collects the hardware data for one
 * controller and counts the users that would be sent to it, and this count is how access is
 * checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DrameLio;
using Fentevo.Application.Services;
using Fentevo.CustomComponents;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using GemBox.Spreadsheet;
using PelmeRia;
using Xunit;

namespace WinForms.Tests
{
    /// <summary>
    /// DrameLio's (Blocker's) jobs that run without its window, through BlockerRepository as the
    /// window's buttons call it.
    /// </summary>
    [Collection("Database")]
    public class DrameLioTests
    {
        private static string TempFile(string extension)
        {
            // A GUID in the name keeps the files of different tests apart; the extension tells
            // which import path the file is meant for.
            return Path.Combine(Path.GetTempPath(), "dramelio-tests-" + Guid.NewGuid().ToString("N") + extension);
        }

        private static string GroupOf(User user)
        {
            // Single throws unless the user has exactly one access collection, so each call also
            // checks that a user belongs to only one group.
            return AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, DateTime.Now).Single().Name;
        }

        [Fact]
        public void UsersAreImportedFromCsvIntoTheirGroupsWhichAreCreatedOnce()
        {
            TestDatabase.Open();
            string file = TempFile(".csv");
            // Columns are first name, last name, group and card; two rows share Office so that its
            // reuse can be checked.
            File.WriteAllText(file, "Ana,Novak,Office,1234\nMarko,Horvat,Office,5678\nIvan,Kranjc,Workshop,9012\n");

            BlockerRepository.ImportUsersFromCSV(file);

            User ana = UsersRepository.FindByCardNumber("1234");
            Assert.Equal("Ana", ana.Firstname);
            Assert.Equal("Novak", ana.Lastname);
            Assert.Equal("Office", GroupOf(ana));
            Assert.Equal("Office", GroupOf(UsersRepository.FindByCardNumber("5678")));
            Assert.Equal("Workshop", GroupOf(UsersRepository.FindByCardNumber("9012")));
            // Two Office rows still leave one collection of that name, so the group is created on
            // its first row and found again on the next.
            Assert.Single(AccessGroupsRepository.GetAccessCollectionsByName("Office"));
        }

        [Fact]
        public void ExcelImportSkipsRowsWithoutFirstNameAndLeavesAUserWithoutGroupWhenTheCellIsBlank()
        {
            TestDatabase.Open();
            string file = TempFile(".xlsx");
            var workbook = new ExcelFile();
            ExcelWorksheet sheet = workbook.Worksheets.Add("Users");
            // Row 2 has an empty first name and must be skipped; row 3 has a blank group cell and
            // must still be imported.
            object[][] rows =
            {
                new object[] { "Ana", "Novak", "Office", "1234" },
                new object[] { "", "Nobody", "Office", "3333" },
                new object[] { "Marko", "Horvat", "", "5678" },
            };
            // Cells are written from row 0, column 0, with no header row, in the same column order
            // as the CSV test.
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < 4; c++)
                    sheet.Cells[r, c].Value = rows[r][c];
            workbook.Save(file);

            BlockerRepository.ImportUsersFromExcel(file);

            Assert.Equal("Office", GroupOf(UsersRepository.FindByCardNumber("1234")));
            Assert.Null(UsersRepository.FindByCardNumber("3333"));
            User marko = UsersRepository.FindByCardNumber("5678");
            Assert.Equal("Horvat", marko.Lastname);
            // A blank group cell gives a user with no access collection at all, not one in a group
            // with an empty name.
            Assert.Empty(AccessGroupsRepository.GetAccessCollectionsByUserId(marko.Id, DateTime.Now));
        }

        /// <summary>
        /// "Find hardware" adds each controller chosen in the search: the controller with its
        /// address, and one reader for each of its reader ports, each with a passage under the
        /// root place.
        /// </summary>
        [Fact]
        public void ADiscoveredControllerIsAddedWithAReaderAndPassageForEachOfItsReaders()
        {
            TestDatabase.Open();
            // The controller is added onto this communication line, and its passages are placed
            // under the building made next.
            Communication line = HardwareRepository.AddCommunicationLine("Fentevo Blocker Communication", CommType.TcpIp, null);
            int rootId = PlacesRepository.Add(new Place("Blocker building") { Type = PlaceTypes.Building });

            // The arguments are the address, type code, version, display name, line id, root place
            // id and passage name; the test expects type code FOC1 to map to ControllerType.Focus.
            Controller controller = BlockerRepository.AddControllerAndReader("5", "FOC1", "1.0.0", "FOC1 [5]", line.Id, rootId, "Main door");

            Controller stored = HardwareRepository.GetController(controller.Id);
            Assert.Equal(ControllerType.Focus, stored.Type);
            Assert.Equal("5", stored.GetParameterValue("Address"));
            // TimeOpenFor is not passed in, so 3 is the value AddControllerAndReader sets itself.
            Assert.Equal("3", stored.GetParameterValue("TimeOpenFor"));
            // Sorted by reader number so the check does not rely on the order the readers come
            // back in; a FOC1 controller is expected to get exactly readers 1 and 2.
            List<Reader> readers = HardwareRepository.GetReaders(controller.Id).OrderBy(r => r.ReaderNumber).ToList();
            Assert.Equal(new[] { 1, 2 }, readers.Select(r => r.ReaderNumber));
            foreach (Reader reader in readers)
            {
                Place passage = PlacesRepository.GetPlace(reader.ConnectedPlaceId);
                Assert.Equal("Main door", passage.Name);
                Assert.Equal(PlaceTypes.Passage, passage.Type);
                Assert.Equal(rootId, passage.Parent);
                // The parameter name is built from the reader number: reader 2 must have Door2 set
                // to true.
                Assert.Equal("true", reader.GetParameterValue("Door" + reader.ReaderNumber));
            }
        }

        [Fact]
        public void WithoutAPassageNameEachReaderIsNamedAfterTheController()
        {
            TestDatabase.Open();
            Communication line = HardwareRepository.AddCommunicationLine("Fentevo Blocker Communication", CommType.TcpIp, null);
            int rootId = PlacesRepository.Add(new Place("Blocker building") { Type = PlaceTypes.Building });

            // With the passage name left out, each passage is named from the display name plus
            // "Reader " and the number, so "Front" with reader 2 gives "FrontReader 2".
            Controller controller = BlockerRepository.AddControllerAndReader("7", "FOC1", "1.0.0", "Front", line.Id, rootId);

            Assert.Equal(new[] { "FrontReader 1", "FrontReader 2" }, HardwareRepository.GetReaders(controller.Id).OrderBy(r => r.ReaderNumber).Select(r => PlacesRepository.GetPlace(r.ConnectedPlaceId).Name));
        }

        /// <summary>
        /// Checking a passage in a group's context menu (the window's handler, on its group list and
        /// timetable) gives the group's users access there: "Send tables" collects them for the
        /// passage's controller; unchecking takes them off again.
        /// </summary>
        [Fact]
        public void UsersOfAGroupWhosePlaceIsCheckedAreSentToTheController()
        {
            TestDatabase.Open();
            Communication line = HardwareRepository.AddCommunicationLine("Fentevo Blocker Communication", CommType.TcpIp, null);
            int rootId = PlacesRepository.Add(new Place("Blocker building") { Type = PlaceTypes.Building });
            Controller controller = BlockerRepository.AddControllerAndReader("1", "FOC1", "1.0.0", "FOC1 [1]", line.Id, rootId, "Main door");
            AccessesCollection group = AccessGroupsRepository.Add("Office", AccessCollectionType.Standard);
            BlockerRepository.AddBlockerUser("Ana", "Novak", "1234", group, false);
            BlockerRepository.AddBlockerUser("Marko", "Horvat", "5678", group, false);

            // GetUninitializedObject creates a Blocker without running its constructor, so no
            // window is built and only the fields set below hold values.
            var blocker = (Blocker)FormatterServices.GetUninitializedObject(typeof(Blocker));
            var groups = new ListViewEx();
            // The list is made a real control before the group item is added and selected, with
            // the group object in the item's Tag.
            groups.CreateControl();
            groups.Items.Add(new ListViewItem(group.Name) { Tag = group }).Selected = true;
            typeof(Blocker).GetField("lstGroups", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(blocker, groups);
            // The timetable is saved first to get an id, and the field gets a Timetable that
            // carries only that id.
            typeof(Blocker).GetField("BlockerTimetable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(blocker, new Timetable { Id = TimetablesRepository.Save(new Timetable { Name = "Blocker" }) });
            // The menu item's Tag holds the passage place of the controller's first reader, which
            // is the place the handler acts on.
            var passage = new ToolStripMenuItem { Tag = PlacesRepository.GetPlace(HardwareRepository.GetReaders(controller.Id).First().ConnectedPlaceId) };
            MethodInfo checkedChanged = typeof(Blocker).GetMethod("ToolStripMenuItem1_CheckedChanged", BindingFlags.NonPublic | BindingFlags.Instance);

            // The handler is invoked directly, not through the event, so Checked is set first and
            // the item is passed as the sender.
            passage.Checked = true;
            checkedChanged.Invoke(blocker, new object[] { passage, EventArgs.Empty });
            // Both group members count for the controller once the passage is checked, and none
            // count once it is unchecked.
            Assert.Equal(2, UsersSentTo(controller.Id));

            passage.Checked = false;
            checkedChanged.Invoke(blocker, new object[] { passage, EventArgs.Empty });
            Assert.Equal(0, UsersSentTo(controller.Id));
        }

        /// <summary>
        /// "Read cards": a card read for a user that another user already holds is refused, and
        /// reading goes on for this user.
        /// </summary>
        [Fact]
        public void AfterACardOfAnotherUserIsReadCardsAreStillRead()
        {
            TestDatabase.Open();
            BlockerRepository.AddBlockerUser("Ana", "Novak", "1234", null, false);
            User marko = BlockerRepository.AddBlockerUser("Marko", "Horvat", "5678", null, false);
            // Card 1234 already belongs to the first user, so reading it for the second user must
            // be refused.
            using (var form = new ReadCardsForm { currentUser = marko })
            {
                // The timer and the card text box are private fields, so they are reached by
                // reflection.
                var timer = (System.Windows.Forms.Timer)typeof(ReadCardsForm).GetField("timerCheckCards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                ((TextBox)typeof(ReadCardsForm).GetField("txtCard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text = "1234";
                // the timer stops when it reads a card
                timer.Enabled = false;

                // The save handler is invoked with a null sender, which it receives and does not
                // use here.
                typeof(ReadCardsForm).GetMethod("btnSave_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });

                // The timer is on again after the refusal, so the form goes on reading cards for
                // the same user.
                Assert.True(timer.Enabled);
            }
        }

        private static int UsersSentTo(int controllerId)
        {
            // The controller is loaded again, so the count reflects the rows as they are now
            // stored.
            Controller controller = HardwareRepository.GetController(controllerId);
            var setup = new HardwareDataCollector();
            // The Users dictionary is keyed by controller, and the controller object passed in the
            // list is the one used to look it up.
            setup.CollectHardwareDataForPlaces(new List<Controller> { controller }, DateTime.Now, false);
            return setup.Users[controller].Count;
        }

        /// <summary>
        /// "Print report" writes the events of the period, of the users ticked in the filter, as a
        /// PDF in the given folder and returns its name.
        /// </summary>
        [Fact]
        public void TheEventReportIsWrittenAsAPdfFile()
        {
            TestDatabase.Open();
            User ana = BlockerRepository.AddBlockerUser("Ana", "Novak", "1234", null, false);
            DateTime now = DateTime.Now;
            // Five minutes ago lies inside the one-day-either-side report period used below.
            HardwareEventsRepository.Insert(new HardwareEvent { EventTime = now.AddMinutes(-5), UserId = ana.Id, Username = "Ana", UserLastname = "Novak", UserToken = "1234", PlaceName = "Main door", EventId = 16 });
            string folder = Path.GetTempPath();

            // Only the fourth filter list holds an id, the user's, and every other filter is empty
            // or null; the return value is a file name relative to folder.
            string file = BlockerRepository.HardwareEventsReport(now.AddDays(-1), now.AddDays(1), new List<int>(), new List<int>(), new List<int>(), new List<int> { ana.Id }, new List<int>(), null, folder);

            string path = Path.Combine(folder, file);
            Assert.EndsWith(".pdf", file);
            Assert.True(File.Exists(path));
            // The first four bytes must read %PDF, the header every PDF file begins with.
            Assert.Equal("%PDF", new string(File.ReadAllBytes(path).Take(4).Select(b => (char)b).ToArray()));
        }
    }
}
