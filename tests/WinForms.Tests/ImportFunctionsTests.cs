/*
 * Calls FentevoImport's ImportFunctions the way its window does and checks what lands in the
 * database. The CSV test reads a file into rows keyed by column, maps each row onto a user
 * template and imports them with options that name the chosen columns and the name order. The
 * subunit test builds one such template by hand. The initial-data test loads the XML files from
 * the test output folder and imports holidays, statistics, timetables and intervals, links them,
 * and then checks one sample of each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Import;
using Xunit;

namespace WinForms.Tests
{
    /// <summary>
    /// FentevoImport's import functions, called as its window calls them.
    /// </summary>
    [Collection("Database")]
    public class ImportFunctionsTests
    {
        [Fact]
        public void EmployeesAreImportedFromCsvAndARowWhoseCardIsInUseIsSkipped()
        {
            TestDatabase.Open();
            // Fields are separated by semicolons; the third row reuses card 1234, so it must be
            // refused.
            string file = Path.Combine(Path.GetTempPath(), "winforms-tests-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(file, "Ana Novak;1234;Office\nMarko Horvat;5678;Office\nIvan Kranjc;1234;Workshop\n");

            var import = new ImportFunctions();
            // Each row comes back as a dictionary keyed col_0, col_1 and so on, in the file's
            // column order.
            Dictionary<string, string>[] rows = import.ReadCsvFile(file, ";");
            // the window maps each column to the field chosen in its combo box
            Dictionary<string, string>[] data = rows.Select(row =>
            {
                // A new template for each row, so the values of one row never carry over to the
                // next.
                Dictionary<string, string> user = ImportFunctions.CreateSingleUserData();
                user["Name"] = row["col_0"];
                user["Card"] = row["col_1"];
                user["Group"] = row["col_2"];
                return user;
            }).ToArray();
            // With First_Last, "Ana Novak" is split into first name Ana and last name Novak, as
            // the checks below expect.
            var options = new TAImportOptions { NamesStyle = TAImportOptions.NameOrderStyles.First_Last };
            options.SelectedColumns.AddRange(new[] { ImportFunctions.ImportColumns.Name, ImportFunctions.ImportColumns.Card, ImportFunctions.ImportColumns.Group });

            import.ImportUsersFromData(data, options);

            User ana = UsersRepository.FindByCardNumber("1234");
            Assert.Equal("Ana", ana.Firstname);
            Assert.Equal("Novak", ana.Lastname);
            Assert.Equal("Horvat", UsersRepository.FindByCardNumber("5678").Lastname);
            Assert.DoesNotContain(FentevoObjectCollection<User>.GetAll(), u => u.Lastname == "Kranjc");
            Assert.NotNull(AccessGroupsRepository.FindAccessCollectionByName("Office"));
            // Workshop appears only on the refused row, so a group is created only for a row that
            // is imported.
            Assert.Null(AccessGroupsRepository.FindAccessCollectionByName("Workshop"));
        }

        [Fact]
        public void ANewSubunitIsSavedWithTheNameGivenInTheFile()
        {
            TestDatabase.Open();
            Dictionary<string, string> user = ImportFunctions.CreateSingleUserData();
            user["Name"] = "Ana Novak";
            user["Card"] = "1234";
            user["SubunitCode"] = "S1";
            user["SubunitName"] = "Sales";
            var options = new TAImportOptions { NamesStyle = TAImportOptions.NameOrderStyles.First_Last };
            // SubunitName has to be among the selected columns for the name in the data to be
            // stored.
            options.SelectedColumns.AddRange(new[] { ImportFunctions.ImportColumns.Name, ImportFunctions.ImportColumns.Card, ImportFunctions.ImportColumns.SubunitCode, ImportFunctions.ImportColumns.SubunitName });

            new ImportFunctions().ImportUsersFromData(new[] { user }, options);

            Assert.Equal("Sales", SubunitsRepository.GetSubunitByCode("S1").Name);
        }

        /// <summary>
        /// The initial-data files that CodeksServiceManager's first run imports, in its order.
        /// </summary>
        [Fact]
        public void InitialDataFilesImportHolidaysAStatisticAndTheDefaultTimetableWithItsInterval()
        {
            TestDatabase.Open();
            // the first run imports behind the licence check, here with the T&A core product licence (the TA intervals' types)
            CodeksConfigManager.allLicenses = new List<LicenseData>
            {
                new LicenseData { aNum = FentevoApplicationNumber.CodeksTA, appType = FentevoLicenseType.Core, appName = "Codeks T&A", validTo = 1 },
            };
            var import = new ImportFunctions();

            import.ImportHolidaysFromXML(Load("CodeksInitialData_en.xml"), false);
            XmlDocument ta = Load("CodeksTAInitialData_en.xml");
            import.ImportStatisticsFromXML(ta, false, true);
            // Returns the id of the default timetable, which the checks below use to find its
            // interval link.
            int defaultTimetableId = import.ImportTimeTablesFromXML(ta, false);
            import.ImportIntervalsFromXML(ta, false);
            import.BuildLinksForElements(ta);

            // Only the month and day are checked, because a recurring holiday is matched without
            // its year.
            Assert.Contains(FentevoObjectCollection<Holiday>.GetAll(), h => h.Name == "Christmas Day" && h.Recurring && h.HolidayDate.Month == 12 && h.HolidayDate.Day == 25);
            Assert.Contains(FentevoObjectCollection<Statistic>.GetAll(), s => s.Name == "Business trip");
            Timetable timetable = FentevoObjectCollection<Timetable>.Get(defaultTimetableId);
            Assert.Equal("Working time", timetable.Name);
            Assert.Equal(480, timetable.WorkMonday);
            // The predicate overload of Single requires exactly one link for the default
            // timetable.
            TimetableInterval link = Assert.Single(TimetableIntervalMap.SelectAll(false), l => l.TimetableId == defaultTimetableId);
            Interval interval = FentevoObjectCollection<Interval>.Get(link.IntervalId);
            Assert.Equal("Entry and exit", interval.Name);
            Assert.Equal(IntervalTypes.EntryExit, interval.Type);
            Assert.True(interval.Friday);
            Assert.False(interval.Sunday);
        }

        private static XmlDocument Load(string file)
        {
            // With a null XmlResolver, loading the file resolves no external entities or DTDs.
            var doc = new XmlDocument { XmlResolver = null };
            // The files are read from the test assembly's base directory, not from the current
            // directory.
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
            return doc;
        }
    }
}
