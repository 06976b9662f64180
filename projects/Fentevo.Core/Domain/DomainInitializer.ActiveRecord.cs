/*
 * Starts the ActiveRecord persistence layer and then checks, seeds and upgrades the stored data in
 * place. The constructor does the work in a fixed order. It initializes ActiveRecord once per
 * process and extends the schema. It then sets the default language and reads license data. Next
 * it runs the level-gated data migrations in CheckDatabase, restores the user reference counter,
 * and creates any missing required rows. Last, it clears broken links between intervals, readers,
 * places and timetables. The static fields carry state between these steps, so DefaultLanguage and
 * allLicenses must be set before the helpers that translate names or test licenses run. Stored
 * settings act as a key-value store through GetSetting, which also inserts missing keys, and
 * SetSetting; the DatabaseCheckerLevel setting records how far the migrations have got.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain.Utils;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework.Config;
using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Criterion;
using log4net;
using Fentevo.Domain.TA;

namespace Fentevo.Domain
{
    /// <summary>
    /// Constructing an instance runs the whole startup sequence. The instance keeps only the
    /// configuration source it was given; everything the steps share lives in static fields, so
    /// constructing a second instance in the same process runs every check again against the same
    /// static state.
    /// </summary>
    public class DomainInitializer
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(DomainInitializer));

        //last reference id generated. Used when creating reference id for user or card
        static int lastUserReferenceId = 0;

        /// <summary>
        /// Language used to translate the names and messages of rows created here: required
        /// intervals, statistics and access revision messages. It is null until the constructor
        /// sets it from its argument or "en", and then replaces it with the stored DefaultLanguage
        /// setting when one exists.
        /// </summary>
        static string DefaultLanguage = null;

        /// <summary>
        /// Serials that the constructor parses from all non-deleted settings before CheckDatabase
        /// runs. CreateAccessRevisions reads this list. If that public method is called before any
        /// constructor has run, the field is still null and LINQ's Any throws
        /// ArgumentNullException.
        /// </summary>
        static List<LicenseData> allLicenses = null;

        /// <summary>
        /// Increments the static counter and writes the new value to the LastUserReferenceId
        /// setting before returning it, so a value handed out is still known after a restart.
        /// Example: with the counter at 41, the setting becomes "42" and 42 is returned.
        /// </summary>
        public static int GetNewUserReferenceId()
        {
            lastUserReferenceId++;

            SetSetting("LastUserReferenceId", lastUserReferenceId.ToString());
            return lastUserReferenceId;
        }

        /// <summary>
        /// Configuration source passed to the constructor. When it is null, the constructor reads a
        /// Database.config file next to the executing assembly instead.
        /// </summary>
        IConfigurationSource activeDbConfig = null;

        /// <summary>
        /// initLanguage is used only when no DefaultLanguage setting is stored yet, because the
        /// stored value replaces it a few steps later. Any exception from any step is logged,
        /// written to the console and rethrown, so a failing step, including the two migrations in
        /// CheckDatabase that rethrow, makes construction fail.
        /// </summary>
        public DomainInitializer(IConfigurationSource dbConfig = null, string initLanguage = null)
        {
            activeDbConfig = dbConfig;

            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                // IsInitialized keeps Initialize from being called a second time in the same
                // process. On later constructions the dbConfig argument is ignored and the mapping
                // set up the first time is reused.
                if (ActiveRecordStarter.IsInitialized)
                {
                    log.Info("ActiveRecord already initialized");
                }
                else
                {
                    if (activeDbConfig == null)
                    {
                        // The config file is looked up in the folder of the executing assembly,
                        // not in the current working directory.
                        string currentPath = Path.GetDirectoryName(assembly.Location);
                        string confPath = JDirectory.SafePathCombine(currentPath, "Database.config");
                        ActiveRecordStarter.Initialize(assembly, new XmlConfigurationSource(confPath));
                    }
                    else
                    {
                        ActiveRecordStarter.Initialize(assembly, activeDbConfig);
                    }
                }

                // Guards the steps below: each of them reads or writes through
                // ActiveRecordMediator, which needs a started ActiveRecord.
                if (!ActiveRecordStarter.IsInitialized) throw new Exception("ActiveRecord Not initialized!");

                Console.WriteLine("initialized!");

                bool applySoftwareUpdates = true; //if true software updates will be applied to database
                // When this is false, the department check and the interval, reader, place and
                // timetable passes at the end of the constructor are skipped.
                bool sysIntervalChecker = true;

                //do update here
                if (applySoftwareUpdates)
                {
                    // UpdateSchema runs inside a SessionScope. The SQLite trigger below is created
                    // through a separate session taken from the session factory holder, not
                    // through this scope.
                    using (new SessionScope())
                    {
                        //updates the database by addind tables and columns
                        //does not remove columns or tables
                        ActiveRecordStarter.UpdateSchema(); 

                        // The trigger uses SQLite syntax (CREATE TRIGGER IF NOT EXISTS with
                        // RAISE), so it is created only when the configured database is SQLite.
                        if (DomainConfig.GetConfiguredDatabase() == SupportedDatabases.SQLite)
                        {
                            var sessionFactory = ActiveRecordMediator.GetSessionFactoryHolder();
                            var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase));
                            try
                            {
                                // Before each insert into worktimes, the trigger checks rows with
                                // NEW.master=1. If a row with the same UserId and startDay already
                                // has master=1, it aborts the insert, so a second master row for a
                                // user and day is refused. Rows with any other master value are
                                // not checked, and updates are not covered. Because of IF NOT
                                // EXISTS, running this on every start is harmless.
                                var sqlCreate = tempSession.CreateSQLQuery("CREATE TRIGGER IF NOT EXISTS worktimes_UniqueStartDayMaster BEFORE INSERT ON worktimes BEGIN" +
                                    @"
                                        SELECT CASE
                                            WHEN NEW.master=1 THEN
                                            (SELECT CASE
                                                WHEN ((SELECT w.Id FROM worktimes w WHERE w.UserId=NEW.UserId and w.startDay=NEW.startDay and w.master=1) IS NOT NULL)
                                                    THEN RAISE(ABORT, 'StartDay already in database.')
                                                END)
                                            END;
                                        END;
                                    ");
                                sqlCreate.ExecuteUpdate();
                            }
                            catch (Exception ex)
                            {
                                // A failure to create the trigger is written to the console only;
                                // startup goes on without it.
                                Console.WriteLine("DomainInitializer Error creating (SQLite) worktimes_UniqueStartDayMaster trigger" + ex.ToString());
                            }
                            finally
                            {
                                // The temporary session is handed back to the factory holder
                                // whether or not the statement succeeded.
                                sessionFactory.ReleaseSession(tempSession);
                            }
                        }
                    }
                }

                //check database (read licenses, update, move)

                //sets the default language or provided language (needed for database check because it creates translated system intervals and other objects)
                if (initLanguage != null) DefaultLanguage = initLanguage;
                else DefaultLanguage = "en";

                //read default language for system
                DefaultLanguage = GetSetting("DefaultLanguage", DefaultLanguage);

                //read all license data
                List<pair> lics = ActiveRecordMediator<Setting>.FindAllByProperty("Deleted", false)
                    .Select(setting => new pair() { key = setting.Key, value = setting.Value }).ToList();
                // Every non-deleted setting becomes a key/value pair for the license check. The
                // resulting list must be in place before CheckDatabase, whose access-revision
                // migration decides from it whether access revisions are enabled.
                allLicenses = new Check().GetAllSerials(lics, true);

                // This runs after DefaultLanguage and allLicenses are set, because its migrations
                // translate revision messages with the first and test licenses with the second.
                CheckDatabase();

                // This read comes after CheckDatabase, so it sees any value that
                // GetNewUserReferenceId persisted while the reference-id migration numbered users
                // and cards. When the key is missing it is stored as "0".
                string strLastUserReferenceId = GetSetting("LastUserReferenceId", "0");
                // Convert.ToInt32 throws FormatException on a stored value that is not numeric.
                // The outer catch logs and rethrows it, so startup fails.
                lastUserReferenceId = Convert.ToInt32(strLastUserReferenceId);

                // CheckGUID comes before CheckAdministrator, whose default password hash is built
                // from the SystemGUID setting. Both read the same stored value, so the hash
                // matches the GUID that later logins use.
                CheckGUID();
                CheckAdministrator();
                CheckEventTypes();
                // Creates any of the four required macros (master, fire and the two tamper macros)
                // that has no non-deleted row yet.
                CheckRequiredIntervals();
                CheckRegions();
                CheckTAIntervals();
                CheckRequiredStatistics();
                CheckKeypadButtons();

                // The passes below clear inconsistent references left in the data. Each correction
                // is saved immediately and reported on the console.
                if (sysIntervalChecker)
                {
                    // Gives departments without nested-set bounds their own root position after
                    // the highest existing bound; see CheckDepartments.
                    CheckDepartments();

                    Console.WriteLine("Checking Intervals...");
                    // Loads every interval through FentevoObjectCollection to set missing auto
                    // modifiers. Intervals whose AutoFrom and AutoTo are both 0 are left
                    // unchanged.
                    List<Interval> intervals = FentevoObjectCollection<Interval>.GetAll();
                    foreach (Interval interval in intervals)
                    {
                        if (FentevoObjectCollection<Timetable>.GetIfSet(interval.Parent) == null)
                        {
                        }

                        // A nonzero automatic start time with no modifier gets UseDefinedTime.
                        // Example: AutoFrom 480 with NotSet is saved as UseDefinedTime, while
                        // AutoFrom 0 with NotSet stays as it is.
                        if (interval.AutoFromModifier == AutoFromModifierType.NotSet && interval.AutoFrom != 0)
                        {
                            interval.AutoFromModifier = AutoFromModifierType.UseDefinedTime;
                            FentevoObjectCollection<Interval>.Save(interval);
                            Console.WriteLine("Set property AutoFromModifier to UseDefinedTime for interval id=" + interval.Id);
                        }

                        // Applies the same rule to the end time. An interval that needs both
                        // changes is saved twice, once per branch.
                        if (interval.AutoToModifier == AutoToModifierType.NotSet && interval.AutoTo != 0)
                        {
                            interval.AutoToModifier = AutoToModifierType.UseDefinedTime;
                            FentevoObjectCollection<Interval>.Save(interval);
                            Console.WriteLine("Set property AutoToModifierType to UseDefinedTime for interval id=" + interval.Id);
                        }
                    }

                    Console.WriteLine("Checking Readers...");
                    // Readers and places each point at the other through ConnectedPlace and
                    // ConnectedReader. This pass starts from readers and the next one starts from
                    // places, so a link that dangles or points only one way is cleared whichever
                    // side holds it.
                    List<Reader> readers = FentevoObjectCollection<Reader>.GetAll();
                    string[] types = Enum.GetNames(typeof(PelmeRia.ReaderType));
                    foreach (Reader reader in readers)
                    {
                        // A ConnectedPlace of 0 means the reader has no place, so no check is
                        // needed.
                        if (reader.ConnectedPlace != 0)
                        {
                            Place place = FentevoObjectCollection<Place>.GetIfSet(reader.ConnectedPlace);
                            if (place == null)
                            {
                                Console.WriteLine("Reader " + reader.Name + " has invalid Place " + reader.ConnectedPlace);
                                // The referenced place does not exist, so only the reader's link
                                // is reset; there is no place row to change.
                                reader.ConnectedPlace = 0;
                                FentevoObjectCollection<Reader>.Save(reader);
                            }
                            else
                            {
                                // Example: reader 7 points at place 3, but place 3 points at
                                // reader 9. Reader 7 and place 3 are both set to 0 and saved;
                                // reader 9 is handled when the loop reaches it.
                                if (place.ConnectedReader != reader.Id)
                                {
                                    Console.WriteLine("Reader " + reader.Name + " and Place mismatch" + place.Name);
                                    reader.ConnectedPlace = 0;
                                    place.ConnectedReader = 0;
                                    FentevoObjectCollection<Reader>.Save(reader);
                                    FentevoObjectCollection<Place>.Save(place);
                                }
                            }
                        }
                    }

                    Console.WriteLine("Checking Places...");
                    // Mirror of the reader pass: it clears place links to readers that are missing
                    // or that point at another place.
                    List<Place> places = FentevoObjectCollection<Place>.GetAll();
                    foreach (Place place in places)
                    {
                        if (place.ConnectedReader != 0)
                        {
                            Reader reader = FentevoObjectCollection<Reader>.GetIfSet(place.ConnectedReader);
                            if (reader == null)
                            {
                                // The reader id does not exist, so only the place is cleared and
                                // saved.
                                Console.WriteLine("Place " + place.Name + " has invalid Reader " + place.ConnectedReader);
                                place.ConnectedReader = 0;
                                FentevoObjectCollection<Place>.Save(place);
                            }
                            else
                            {
                                // The reader exists but is linked elsewhere, so both ends are
                                // cleared, as in the reader pass.
                                if (reader.ConnectedPlace != place.Id)
                                {
                                    Console.WriteLine("Reader " + reader.Name + " and Place mismatch" + place.Name);
                                    reader.ConnectedPlace = 0;
                                    place.ConnectedReader = 0;
                                    FentevoObjectCollection<Reader>.Save(reader);
                                    FentevoObjectCollection<Place>.Save(place);
                                }
                            }
                        }
                    }

                    Console.WriteLine("Checking TimetablesIntervals...");
                    // TimetableInterval rows are read and updated through this raw NHibernate
                    // session, not through FentevoObjectCollection. That is why the collection's
                    // cache is cleared after the loop.
                    ISession tmpSessionReader = ActiveRecordMediator.GetSessionFactoryHolder().CreateSession(typeof(ActiveRecordBase));
                    List<Timetable> timetables = FentevoObjectCollection<Timetable>.GetAll();
                    foreach (Timetable timetable in timetables)
                    {
                        // Loads all interval slots of one timetable, deleted or not, because the
                        // criteria filter only on TimetableId.
                        List<TimetableInterval> tiCol = (List<TimetableInterval>)tmpSessionReader.CreateCriteria<TimetableInterval>()
                                .Add(Restrictions.Eq("TimetableId", timetable.Id))
                                .List<TimetableInterval>();

                        // maxPos starts at the highest position in use, so each moved slot goes to
                        // a number that no row in this timetable holds yet.
                        int maxPos = 0;
                        int cnt = tiCol.Count;
                        for (int i = 0; i < cnt; i++) { if (tiCol[i].Position > maxPos) maxPos = tiCol[i].Position; }
                        // Every pair (i, j) with equal positions moves the later one to a new
                        // maximum. The in-memory positions are not updated, so one row can be
                        // moved more than once. Example: positions 1,2,2,2 give maxPos 2. Pair
                        // (1,2) moves index 2 to 3, pair (1,3) moves index 3 to 4, and pair (2,3)
                        // still compares 2 with 2 and moves index 3 to 5. The result is 1,2,3,5:
                        // unique, with a gap.
                        for (int i = 0; i < cnt; i++)
                        {
                            for (int j = i + 1; j < cnt; j++)
                            {
                                if (tiCol[i].Position == tiCol[j].Position)
                                {
                                    Console.WriteLine("Timetable " + timetable.Name + " position " + tiCol[j].Position + " is used in intervals" + tiCol[i].IntervalId + " and " + tiCol[j].IntervalId);
                                    maxPos++;

                                    // The row is addressed by TimetableId and IntervalId, because
                                    // the slot has no separate key in this statement.
                                    ISQLQuery query = tmpSessionReader.CreateSQLQuery("UPDATE TimetableIntervals SET Position = :newpos WHERE TimetableId = :tid and IntervalId = :iid");
                                    query.SetParameter("tid", timetable.Id);
                                    query.SetParameter("iid", tiCol[j].IntervalId);
                                    query.SetParameter("newpos", maxPos);
                                    query.ExecuteUpdate();
                                }
                            }
                        }
                    }

                    // The TimetableInterval cache is cleared because positions were changed with
                    // raw SQL behind FentevoObjectCollection, and cached copies would still hold
                    // the old values.
                    FentevoObjectCollection<TimetableInterval>.ClearAll();
                }
            }
            catch (Exception ex)
            {
                // Logs the failure with its stack trace on both the logger and the console, then
                // rethrows so the caller sees that initialization failed.
                log.Error("DomainInitializer Error", ex);
                Console.WriteLine(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the value of the first Setting whose Key matches, whether deleted or not. When
        /// none exists, it inserts a new Setting holding defaultValue and returns that, so each
        /// call leaves the key stored. Example: GetSetting("DatabaseCheckerLevel", "32") on a table
        /// without that key stores "32" and returns "32".
        /// </summary>
        static string GetSetting(string key, string defaultValue)
        {
            string value = defaultValue;

            Setting[] found = (Setting[])ActiveRecordMediator<Setting>.FindAllByProperty("Key", key);
            if (found.Length > 0)
            {
                value = found[0].Value;
            }
            else
            {
                Setting setting = new Setting();
                setting.Key = key;
                setting.Value = defaultValue;
                ActiveRecordMediator<Setting>.Create(setting);
            }

            return value;
        }

        /// <summary>
        /// Overwrites the value of the first Setting with this key, or inserts one when there is
        /// none. Any further rows with the same key are left unchanged. The value passed in is
        /// returned as it is.
        /// </summary>
        static string SetSetting(string key, string value)
        {
            Setting[] found = (Setting[])ActiveRecordMediator<Setting>.FindAllByProperty("Key", key);
            if (found.Length > 0)
            {
                Setting setting = found[0];
                setting.Key = key;
                setting.Value = value;
                ActiveRecordMediator<Setting>.Save(setting);
            }
            else
            {
                Setting setting = new Setting();
                setting.Key = key;
                setting.Value = value;
                ActiveRecordMediator<Setting>.Create(setting);
            }

            return value;
        }

        /// <summary>
        /// Runs the data migrations, each gated by the stored DatabaseCheckerLevel. A block written
        /// as level &lt;= N runs for every stored level up to N, so a database at level 5 runs the
        /// blocks for 5, 6, 7 and so on through 31 in order, and one at 32 runs none. Most blocks
        /// catch, log and continue, so one failure does not stop the rest. The blocks for levels 29
        /// and 30 rethrow and end startup. The level is written at 1, 28, 30, 31 and 32, and
        /// finally set to 32 once all blocks have run.
        /// </summary>
        static void CheckDatabase()
        {
            Console.WriteLine("Checking database...");
            log.Info("Checking database...");

            var sessionFactory = ActiveRecordMediator.GetSessionFactoryHolder();

            // The NHibernate configuration registered for ActiveRecordBase holds the dialect class
            // name, which decides which SQL variant each block sends.
            IDictionary<string, string> props = sessionFactory.GetConfiguration(typeof(ActiveRecordBase)).Properties;

            string dialect; //"NHibernate.Dialect.SQLiteDialect" or "NHibernate.Dialect.MsSql2005Dialect"
            // TryGetValue leaves dialect null when the key is missing. That case takes the final
            // else branch and only logs an error, so no migration runs.
            props.TryGetValue("dialect", out dialect);

            if (!string.IsNullOrEmpty(dialect))
            {
                // A missing DatabaseCheckerLevel is created as 32. A database that has never
                // stored a level is therefore treated as current and runs no migration.
                int currentDatabaseLevel = Convert.ToInt32(GetSetting("DatabaseCheckerLevel", (32).ToString()));

                // Later blocks compare against this value read once at the start, not the value
                // stored during this pass. A database at level 0 therefore goes through every
                // block even though level 1 is written early.
                if (currentDatabaseLevel < 32)
                {
                    // This session exists only for the level-1 step; later blocks open their own
                    // sessions or scopes.
                    using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                    {
                        //do 'booleanization'. Since NHibernate does not store booleans as '0' and '1', but true and false, 
                        //this code is to convert all values to '0' and boolean, in case it is boolean it is left untouched, 
                        //also if SQLite database checker level is 0 update to level 1
                        //do the "booleanization" only for SQLite since NHibernate's mapping.xml do not map bool to 0 and 1 for MSSQL 
                        if (currentDatabaseLevel <= 1 && dialect.Contains("SQLite"))
                        {
                            log.Info("Updating Boolean fields in database");
                            Console.WriteLine("Fixing boolean fields for table HardwareEvents column IgnoreInTA...");
                            // This Contains("SQLite") test is case-sensitive, unlike the
                            // upper-cased checks in later blocks. Any IgnoreInTA value that is
                            // neither 0, 1 nor NULL is set to false.
                            FixBooleanFields(tempSession, "HardwareEvents", "IgnoreInTA", false);

                            // The level is stored as 1 right after the boolean update. Later
                            // blocks in this pass still run because they test the level read at
                            // the start.
                            SetSetting("DatabaseCheckerLevel", (1).ToString());
                            log.Info("Updated database to level 1");
                        }
                    }

                    if (currentDatabaseLevel <= 2)
                    {
                        // SQLite is left out of the column widening; only the three dialects
                        // tested below get an ALTER statement.
                        if (!dialect.Contains("SQLite"))
                        {
                            try
                            {
                                using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                                {
                                    // Widens Departments.FullName to 512 characters using each
                                    // dialect's own ALTER syntax. Oracle needs the quoted
                                    // upper-case names and NVARCHAR2, while MySQL uses MODIFY.
                                    if (dialect.ToUpper().Contains("MSSQL"))
                                    {
                                        var sqlCreate = tempSession.CreateSQLQuery("alter table Departments alter column FullName Nvarchar(512)");
                                        sqlCreate.ExecuteUpdate();
                                    }
                                    if (dialect.ToUpper().Contains("ORACLE"))
                                    {
                                        var sqlCreate = tempSession.CreateSQLQuery("alter table \"DEPARTMENTS\" modify (\"FULLNAME\" NVARCHAR2(512) )");
                                        sqlCreate.ExecuteUpdate();
                                    }

                                    if (dialect.ToUpper().Contains("MYSQL"))
                                    {
                                        var sqlCreate = tempSession.CreateSQLQuery("alter table departments modify FullName VARCHAR(512)");
                                        sqlCreate.ExecuteUpdate();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed ALTER is logged and swallowed, so the remaining blocks
                                // still run.
                                log.Error("DomainInitializer.CheckDatabase Error updating Departments.FullName", ex);
                            }
                        }
                    }

                    if (currentDatabaseLevel <= 3)
                    {
                        try
                        {
                            DomainConfig.GetConfiguredDatabase();

                            using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // Sets CountOnlyOnce on the statistics whose Alias is 1 to 6. The
                                // table name is wrapped on both sides with DomainConfig.IQC, as in
                                // the other statements on Statistics.
                                var sqlCreate = tempSession.CreateSQLQuery($"UPDATE {DomainConfig.IQC}Statistics{DomainConfig.IQC} SET CountOnlyOnce = :CountOnlyOnce WHERE Alias IN (1, 2, 3, 4, 5, 6)");
                                sqlCreate.SetParameter("CountOnlyOnce", true);
                                sqlCreate.ExecuteUpdate();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase Error updating Statistics.CountOnlyOnce", ex);
                        }
                    }

                    // Runs only for MSSQL dialects.
                    if (currentDatabaseLevel <= 4 && dialect.ToUpper().Contains("MSSQL"))
                    {
                        try
                        {
                            DomainConfig.GetConfiguredDatabase();

                            using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                ISQLQuery sqlCreate = tempSession.CreateSQLQuery($"SELECT * FROM {DomainConfig.IQC}Statistics{DomainConfig.IQC} WHERE ShowInMenus = :ShowInMenus");
                                sqlCreate.SetParameter("ShowInMenus", true);
                                // Switches ShowInMenus on for all statistics only when no
                                // statistic has it set. A database where at least one statistic
                                // already shows in menus keeps its values.
                                if (sqlCreate.List().Count == 0)
                                {
                                    sqlCreate = tempSession.CreateSQLQuery($"UPDATE {DomainConfig.IQC}Statistics{DomainConfig.IQC} SET ShowInMenus = :ShowInMenus");
                                    sqlCreate.SetParameter("ShowInMenus", true);
                                    sqlCreate.ExecuteUpdate();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase Error updating Statistics.ShowInMenus", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 5)
                    {
                        // AdminRights no longer supported, check installed upgrades for adding rights on departments
                        try
                        {
                            // Rights, users and departments are loaded once as lists. The loop
                            // below works on these in-memory copies and removes each deleted
                            // Worktime right from the list as well.
                            List<UserRight> rights = ActiveRecordMediator<UserRight>.FindAllByProperty("Deleted", false).ToList();
                            List<User> users = ActiveRecordMediator<User>.FindAllByProperty("Deleted", false).ToList();
                            List<Department> departments = ActiveRecordMediator<Department>.FindAllByProperty("Deleted", false).ToList();
                            Setting ignore_present = ActiveRecordMediator<Setting>.FindAllByProperty("Deleted", false).Where(s => s.Key == "ignore_present").FirstOrDefault();
                            // Notification rights for department heads are added unless a
                            // non-deleted ignore_present setting holds exactly "false". Example:
                            // no such setting, or the value "true", gives followSettings true.
                            bool followSettings = ignore_present == null || ignore_present.Value != "false";
                            // Adds one unsaved Department to the list. Its Id is compared with
                            // right ObjectIds just like the stored departments, so users holding a
                            // department right on that id get the same rights added.
                            departments.Add(new Department()); // For deputy heads

                            foreach (User user in users)
                            {
                                log.Info($"DomainInitializer.CheckDatabase: Updating UserRights for {user.LastAndFirstName} [{user.Id}]...");

                                // A Worktime right on ObjectId "0" marks the users who receive
                                // worktime and year-data rights per department below. The right
                                // itself is deleted from the database and from the list.
                                UserRight rightOnZero = rights.FirstOrDefault(r => r.UserId == user.Id && r.ObjectId == "0"
                                    && r.ObjectType == AdminRight.ObjectTypeEnum.Worktime);
                                bool found = rightOnZero != null;
                                if (found)
                                {
                                    rights.Remove(rightOnZero);
                                    ActiveRecordMediator<UserRight>.Delete(rightOnZero);
                                }

                                // Only departments on which the user already holds a Department
                                // right get new rights. Example: a user with Department rights on
                                // departments 4 and 9 gets the six absence and permit rights on 4
                                // and on 9, and nothing on the others.
                                foreach (Department department in departments.Where(d => rights.Any(r => r.UserId == user.Id
                                    && r.ObjectId == d.Id.ToString() && r.ObjectType == AdminRight.ObjectTypeEnum.Department)))
                                {
                                    // AddUserRight creates a right only when the loaded list has
                                    // no right with the same user, department and type, so rights
                                    // that already exist are not duplicated.
                                    AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.AbsenceReceive);
                                    AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.AbsenceProcess);
                                    AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.AbsenceRequest);
                                    AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.PermitReceive);
                                    AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.PermitProcess);
                                    AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.PermitRequest);

                                    // The four notification rights are added only for the
                                    // department the user heads, and only when followSettings is
                                    // true.
                                    if (followSettings && department.DepartmentHeadId == user.Id)
                                    {
                                        AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.AbsenceRequestNotification);
                                        AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.AbsenceProcessNotification);
                                        AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.PermitRequestNotification);
                                        AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.PermitProcessNotification);
                                    }

                                    // found is true only when the user had the Worktime right on
                                    // "0" that was deleted above.
                                    if (found)
                                    {
                                        AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.Worktime);
                                        AddUserRight(rights, user.Id, department.Id, AdminRight.ObjectTypeEnum.YearData);

                                        // The own-edit flags are set on the user for the
                                        // department with id 0 and for the user's own department;
                                        // other departments receive only the rights.
                                        if (department.Id == 0 || department.Id == user.DepartmentId)
                                        {
                                            user.EditOwnTA = true;
                                            user.EditOwnYearData = true;
                                            user.ProcessOwnAbsences = true;
                                            user.ProcessOwnPermits = true;

                                            ActiveRecordMediator<User>.Save(user);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating UserRights.", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 6)
                    {
                        // Make sure TotalLeave is set for current year interval
                        try
                        {
                            // Loads time-attendance users, deleted ones included, because the
                            // query filters only on IsTimeAttendance.
                            List<User> taUsers = ActiveRecordMediator<User>.FindAllByProperty("IsTimeAttendance", true).ToList();

                            foreach (User user in taUsers)
                            {
                                int startYear = user.TAStartDate.Year;

                                // Looks for the yearly row (Month 0) for the year in which the
                                // user's time attendance started whose TotalLeave is still 0.
                                UserSaldo currentYear = ActiveRecordMediator<UserSaldo>.FindOne(
                                    Restrictions.Eq("UserId", user.Id),
                                    Restrictions.Eq("TotalLeave", 0),
                                    Restrictions.Eq("ForYear", startYear),
                                    Restrictions.Eq("Month", 0)
                                    );

                                if (currentYear != null)
                                {
                                    if (currentYear.TotalLeave == 0)
                                    {
                                        // TotalLeave takes the yearly Leave value. Example: Leave
                                        // 20 with TotalLeave 0 is saved with TotalLeave 20.
                                        currentYear.TotalLeave = currentYear.Leave;
                                        ActiveRecordMediator<UserSaldo>.Save(currentYear);
                                        log.Info($"DomainInitializer.CheckDatabase: New TotalLeave set to {currentYear.TotalLeave} for user {user.Username}");
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating TotalLeave.", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 7 && dialect.ToUpper().Contains("MSSQL"))
                    {
                        try
                        {
                            using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // Changes ScheduleDate to datetime2 on MSSQL only.
                                var sql = tempSession.CreateSQLQuery("alter table AutomaticReports alter column ScheduleDate datetime2");
                                sql.ExecuteUpdate();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating AutomaticReport.ScheduleDate", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 9)
                    {
                        try
                        {
                            using (var session = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // Copies first and last names into HardwareEvents. Events without
                                // a visitor (VisitorId 0) take the names from Users; events with a
                                // visitor take them from ActiveVisitors. Each dialect gets its own
                                // UPDATE form for the join.
                                if (dialect.ToUpper().Contains("SQLITE"))
                                {
                                    // Correlated subqueries set Username and UserLastname from the
                                    // matching user. An event whose UserId has no user gets NULL
                                    // in both columns.
                                    var sql = session
                                        .CreateSQLQuery("Update HardwareEvents SET Username=(Select u.Firstname From Users u Where u.Id=HardwareEvents.UserId), UserLastname=(Select u.Lastname From Users u Where u.Id=HardwareEvents.UserId) WHERE UserId > 0 AND VisitorId = 0");
                                    sql.ExecuteUpdate();
                                    sql = session
                                        .CreateSQLQuery("Update HardwareEvents SET Username=(Select v.Firstname From ActiveVisitors v Where v.Id=HardwareEvents.VisitorId), UserLastname=(Select v.Lastname From ActiveVisitors v Where v.Id=HardwareEvents.VisitorId) WHERE UserId > 0 AND VisitorId > 0");
                                    sql.ExecuteUpdate();
                                }

                                if (dialect.ToUpper().Contains("MSSQL"))
                                {
                                    // MSSQL's UPDATE … FROM joins HardwareEvents with Users, so
                                    // only events with a matching user are changed.
                                    var sql = session
                                        .CreateSQLQuery("Update he SET he.Username=u.Firstname, he.UserLastname=u.Lastname FROM HardwareEvents he, Users u WHERE he.UserId=u.Id AND he.VisitorId = 0");
                                    sql.ExecuteUpdate();
                                    sql = session
                                        .CreateSQLQuery("Update he SET he.Username=v.Firstname, he.UserLastname=v.Lastname FROM HardwareEvents he, ActiveVisitors v WHERE he.VisitorId=v.Id AND he.VisitorId > 0");
                                    sql.ExecuteUpdate();
                                }


                                if (dialect.ToUpper().Contains("ORACLE"))
                                {
                                    var sql = session
                                        .CreateSQLQuery("Update HARDWAREEVENTS he SET Username=(Select u.Firstname From Users u Where u.Id=he.UserId), UserLastname=(Select u.Lastname From Users u Where u.Id=he.UserId) WHERE he.UserId > 0 AND he.VisitorId = 0");
                                    sql.ExecuteUpdate();
                                    sql = session
                                        .CreateSQLQuery("Update HARDWAREEVENTS he SET Username=(Select v.Firstname From ActiveVisitors v Where v.Id=he.VisitorId), UserLastname=(Select v.Lastname From ActiveVisitors v Where v.Id=he.VisitorId) WHERE he.UserId > 0 AND he.VisitorId > 0");
                                    sql.ExecuteUpdate();
                                }

                                // MySQL's multi-table UPDATE joins in the same way as the MSSQL
                                // form.
                                if (dialect.ToUpper().Contains("MYSQL"))
                                {
                                    var sql = session
                                        .CreateSQLQuery("Update HardwareEvents he, Users u SET he.Username=u.Firstname, he.UserLastname=u.Lastname WHERE he.UserId=u.Id AND he.VisitorId = 0");
                                    sql.ExecuteUpdate();
                                    sql = session
                                        .CreateSQLQuery("Update HardwareEvents he, ActiveVisitors v SET he.Username=v.Firstname, he.UserLastname=v.Lastname WHERE he.VisitorId=v.Id AND he.VisitorId > 0");
                                    sql.ExecuteUpdate();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating Hardware Events Usernames", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 10)
                    {
                        // Splits time-attendance groups; that method catches and logs its own
                        // errors, so this block needs no try.
                        SplitSingleGroupToMultiple();
                    }

                    if (currentDatabaseLevel <= 11)
                    {
                        try
                        {
                            // FindAll has no Deleted filter, so deleted visitors are marked as
                            // front-desk visitors too.
                            var visitors = ActiveRecordMediator<Visitor>.FindAll().ToList();

                            foreach (var visitor in visitors)
                            {

                                visitor.IsFrontDeskVisitor = true;
                                ActiveRecordMediator<Visitor>.Save(visitor);

                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating Visitors for FrontDesk", ex);
                        }
                    }


                    if (currentDatabaseLevel <= 12 && dialect.ToUpper().Contains("MSSQL"))
                    {
                        try
                        {
                            using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                ISQLQuery sqlCreate = tempSession.CreateSQLQuery("SELECT * FROM Users WHERE ViewOwnTimeAndAttendance = :ViewOwnTimeAndAttendance");
                                sqlCreate.SetParameter("ViewOwnTimeAndAttendance", true);
                                // Turns ViewOwnTimeAndAttendance on for time-attendance users only
                                // when no user has it set yet; databases where some users already
                                // have it are left unchanged.
                                if (sqlCreate.List().Count == 0)
                                {
                                    sqlCreate = tempSession.CreateSQLQuery("UPDATE Users SET ViewOwnTimeAndAttendance = :ViewOwnTimeAndAttendance WHERE IsTimeAttendance = :IsTimeAttendance");
                                    sqlCreate.SetParameter("ViewOwnTimeAndAttendance", true);
                                    sqlCreate.SetParameter("IsTimeAttendance", true);
                                    sqlCreate.ExecuteUpdate();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase Error updating Users.ViewOwnTimeAndAttendance", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 13)
                    {
                        try
                        {
                            using (var session = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                if (dialect.ToUpper().Contains("ORACLE"))
                                {
                                }
                                
                                else if (dialect.ToUpper().Contains("MYSQL"))
                                {
                                    // For MySQL and MSSQL, a HibernateException from the DROP is
                                    // taken to mean the column is not there, and is logged at info
                                    // level.
                                    try
                                    {
                                        log.Info("DomainInitializer.CheckDatabase: Dropping column reservationMinimalIntervalCount from table Places");
                                        var sql = session.CreateSQLQuery("ALTER TABLE Places DROP reservationMinimalIntervalCount");
                                        sql.ExecuteUpdate();
                                        log.Info("DomainInitializer.CheckDatabase: Column reservationMinimalIntervalCount dropped");
                                    }
                                    catch (HibernateException)
                                    {
                                        log.Info("DomainInitializer.CheckDatabase: No need to drop reservationMinimalIntervalCount (does not exist)");
                                    }
                                }

                                else if (dialect.ToUpper().Contains("MSSQL"))
                                {
                                    try
                                    {
                                        log.Info("DomainInitializer.CheckDatabase: Dropping column reservationMinimalIntervalCount from table Places");
                                        var sql = session.CreateSQLQuery("ALTER TABLE Places DROP COLUMN reservationMinimalIntervalCount");
                                        sql.ExecuteUpdate();
                                        log.Info("DomainInitializer.CheckDatabase: Column reservationMinimalIntervalCount dropped");
                                    }
                                    catch (HibernateException)
                                    {
                                        log.Info("DomainInitializer.CheckDatabase: No need to drop reservationMinimalIntervalCount (does not exist)");
                                    }
                                }
                                else if (dialect.ToUpper().Contains("SQLITE"))
                                {
                                    // The SQLite path rebuilds Places inside one transaction. If
                                    // the old column is not found, nothing is written and the
                                    // transaction is disposed without Commit.
                                    using (ITransaction tr = session.BeginTransaction())
                                    {
                                        log.Info("DomainInitializer.CheckDatabase: Checking if table Places has Columns reservationMinimalIntervalCount (needs to be removed)");
                                        // Searches the stored CREATE statements in sqlite_master
                                        // for the old column name; any match means the rebuild is
                                        // needed.
                                        var sql = session.CreateSQLQuery("SELECT * FROM sqlite_master WHERE sql LIKE '%reservationMinimalIntervalCount%'");
                                        sql.ExecuteUpdate();

                                        if (sql.List().Count > 0)
                                        {
                                            log.Info("DomainInitializer.CheckDatabase: Column reservationMinimalIntervalCount found. Changing it to reservationMinIntervalCount");
                                            // The backup copy lists reservationMinIntervalCount,
                                            // the new column name, which UpdateSchema in the
                                            // constructor has already added to Places.
                                            sql = session.CreateSQLQuery("CREATE TEMPORARY TABLE places_backup(Id, Deleted, Name, Type, ConnectedReader, CameraUrl, Parent, AutoOpen, isTimeAttendance, Position, LocationTag, removeOnExit, isLunchLocation, isReservationLocation, reservationIntervalDuration, reservationMinTimeBefore, reservationMaxTimeBefore, reservationAction, reservationMinIntervalCount)");
                                            sql.ExecuteUpdate();

                                            // Copies every Places row into the temporary table
                                            // before Places is dropped and created again.
                                            sql = session.CreateSQLQuery("INSERT INTO places_backup SELECT Id, Deleted, Name, Type, ConnectedReader, CameraUrl, Parent, AutoOpen, isTimeAttendance, Position, LocationTag, removeOnExit, isLunchLocation, isReservationLocation, reservationIntervalDuration, reservationMinTimeBefore, reservationMaxTimeBefore, reservationAction, reservationMinIntervalCount FROM Places");
                                            sql.ExecuteUpdate();

                                            sql = session.CreateSQLQuery("DROP TABLE Places");
                                            sql.ExecuteUpdate();

                                            // The new Places table lists its columns in a
                                            // different order from the backup, with Parent and
                                            // AutoOpen last. The INSERT below names its columns
                                            // positionally to match this order.
                                            sql = session.CreateSQLQuery(@"CREATE TABLE Places (
                                                                                Id                              integer PRIMARY KEY AUTOINCREMENT,
                                                                                Deleted                         BOOL    DEFAULT 0,
                                                                                Name                            TEXT,
                                                                                Type                            INT,
                                                                                ConnectedReader                 INT,
                                                                                CameraUrl                       TEXT,
                                                                                isTimeAttendance                BOOL    DEFAULT 0,
                                                                                Position                        INT,
                                                                                LocationTag                     TEXT,
                                                                                removeOnExit                    BOOL,
                                                                                isLunchLocation                 BOOL    DEFAULT 0,
                                                                                isReservationLocation           BOOL    DEFAULT 0,
                                                                                reservationIntervalDuration     INT,
                                                                                reservationMinTimeBefore        INT,
                                                                                reservationMaxTimeBefore        INT,
                                                                                reservationAction               INT,
                                                                                reservationMinIntervalCount     INT,
                                                                                Parent                          INT,
                                                                                AutoOpen                        INT,
                                                                                CONSTRAINT FK2415AA0EB04C0B7E FOREIGN KEY (
                                                                                    Parent
                                                                                )
                                                                                REFERENCES Places,
                                                                                CONSTRAINT FK2415AA0EAADF87FF FOREIGN KEY (
                                                                                    AutoOpen
                                                                                )
                                                                                REFERENCES Timetables
                                                                            )
                                                                        ");
                                            sql.ExecuteUpdate();

                                            // Rows come back with all reservation columns set to 0
                                            // and isReservationLocation set to false, so
                                            // reservation settings are reset during the rebuild.
                                            sql = session.CreateSQLQuery("INSERT INTO Places SELECT Id, Deleted, Name, Type, ConnectedReader, CameraUrl, isTimeAttendance, Position, LocationTag, removeOnExit, isLunchLocation, :isReservationLocation, 0, 0, 0, 0, 0, Parent, AutoOpen FROM places_backup");
                                            sql.SetParameter("isReservationLocation", false);
                                            sql.ExecuteUpdate();

                                            sql = session.CreateSQLQuery("DROP TABLE places_backup");
                                            sql.ExecuteUpdate();

                                            // Commits the rebuild before UpdateSchema runs.
                                            tr.Commit();
                                            log.Info("DomainInitializer.CheckDatabase: Column reservationMinimalIntervalCount changed to reservationMinIntervalCount");

                                            log.Info("DomainInitializer.CheckDatabase: Updating schema in case new columns were added");
                                            // Lets ActiveRecord add any mapped column that the
                                            // hand-written CREATE TABLE does not declare.
                                            ActiveRecordStarter.UpdateSchema();
                                            log.Info("DomainInitializer.CheckDatabase: Schema updated");
                                        }
                                    }
                                }
                                // On every dialect, all places end up with isReservationLocation
                                // false, whether or not the column was renamed.
                                log.Info("DomainInitializer.CheckDatabase: Setting all Places isReservationLocation to false");
                                var sqlCreate = session.CreateSQLQuery("UPDATE Places SET isReservationLocation = :isReservationLocation");
                                sqlCreate.SetParameter("isReservationLocation", false);
                                sqlCreate.ExecuteUpdate();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error removing reservationMinimalIntervalCount", ex);
                        }

                    }

                    if (currentDatabaseLevel <= 15)
                    {
                        // Delete access of users with frontdesk card types and give users of frontdesk visitor groups the frontdesk access card type.
                        try
                        {

                            // Runs inside one SessionScope so the soft deletes and card-type
                            // changes share a session.
                            using (new SessionScope())
                            {
                                // Selects non-deleted users whose card type is one of the three
                                // front-desk types. All their accesses and access-group
                                // memberships are soft-deleted below.
                                User[] allUsers = ActiveRecordMediator<User>.FindAll(Restrictions.Eq("Deleted", false), Restrictions.In("CardType", new object[] { UserCardType.FrontDeskVisitorCard, UserCardType.FrontDeskReplacementCard, UserCardType.FrontDeskNoAccess }));

                                // Find users with frontdesk card types.
                                foreach (User user in allUsers)
                                {
                                    // Find all user access IDs.
                                    Access[] accesses = ActiveRecordMediator<Access>.FindAll(Restrictions.Eq("Deleted", false), Restrictions.Eq("UserId", user.Id));
                                    // Delete all users access IDs.
                                    foreach (Access access in accesses)
                                    {
                                        access.Deleted = true;
                                        ActiveRecordMediator<Access>.Save(access);
                                        log.Info($"DomainInitializer.CheckDatabase: Deleted Access Id={access.Id}.");
                                    }

                                    // Find all user access groups.
                                    UserAccessGroup[] accessGroups = ActiveRecordMediator<UserAccessGroup>.FindAll(Restrictions.Eq("Deleted", false), Restrictions.Eq(UserAccessGroup.FK_USER, user.Id));
                                    // Delete all user access groups.
                                    foreach (UserAccessGroup accessGroup in accessGroups)
                                    {
                                        accessGroup.Deleted = true;
                                        ActiveRecordMediator<UserAccessGroup>.Save(accessGroup);
                                        log.Info($"DomainInitializer.CheckDatabase: Deleted UserAccessGroup Id={accessGroup.Id}.");
                                    }
                                }

                                // Find all frontdesk visitor groups. We need all of them or we don't know which users to synchronize.
                                AccessesCollection[] groups = ActiveRecordMediator<AccessesCollection>.FindAll(Restrictions.Eq("Deleted", false), Restrictions.Eq("Type", AccessCollectionType.FrontDeskVisitors));
                                // Then every member of a non-deleted front-desk visitor group gets
                                // the FrontDeskAccess card type. Members whose user row is missing
                                // are logged and skipped.
                                foreach (AccessesCollection group in groups)
                                {
                                    // Find all user memberships of the frontdesk visitor group.
                                    UserAccessGroup[] userGroups = ActiveRecordMediator<UserAccessGroup>.FindAll(Restrictions.Eq("Deleted", false), Restrictions.Eq(UserAccessGroup.FK_ACCESS_COLLECTION, group.Id));
                                    foreach (UserAccessGroup userGroup in userGroups)
                                    {
                                        // FindByPrimaryKey with false returns null for a missing
                                        // row instead of throwing, so the null check below handles
                                        // that case.
                                        User user = ActiveRecordMediator<User>.FindByPrimaryKey(userGroup.Uid, false);
                                        if ( user == null )
                                        {
                                            log.Info($"DomainInitializer.CheckDatabase: Skipped UserAccessGroup Id={userGroup.Id}, User Id={userGroup.Uid} does not exist.");
                                        }
                                        else
                                        {
                                            // User already has the frontdesk access card type, skip it.
                                            if (user.CardType == UserCardType.FrontDeskAccess) continue;

                                            // We found user, remember card type it had.
                                            UserCardType oldCardType = user.CardType;

                                            // Lets change user card type to FrontDesk card type.
                                            user.CardType = UserCardType.FrontDeskAccess;
                                            // Saves only users whose card type changed; users that
                                            // already had FrontDeskAccess are skipped before this
                                            // point.
                                            ActiveRecordMediator<User>.Save(user);

                                            log.Info($"DomainInitializer.CheckDatabase: Changed User {user.LastAndFirstName} [{user.Id}] CardType from {oldCardType} to {user.CardType}.");
                                        }
                                        
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating FrontDesk users and groups.", ex);
                        }

                    }

                    if (currentDatabaseLevel <= 16)
                    {
                        try
                        {
                            // Make sure everyone is recalculated from now on.
                            int curYear = DateTime.Today.Year > 2017 ? DateTime.Today.Year : 2017;
                            // Recalculation starts on 1 January of the current year, and the year
                            // is never earlier than the one written in the code. Example: in year
                            // Y, a user who started in March of Y gets RecalculateDate set to that
                            // start date, while one who started earlier gets 1 January of Y.
                            DateTime start = new DateTime(curYear, 1, 1);
                            // Only users with IsTimeAttendance set are scheduled.
                            List<User> allUsers = FentevoObjectCollection<User>.GetAll().Where(u => u.IsTimeAttendance).ToList();
                            foreach (User user in allUsers)
                            {
                                RecalcSchedule recalc = new RecalcSchedule();
                                recalc.UserId = user.Id;
                                // Already this year user started working
                                if (user.TAStartDate > start) recalc.RecalculateDate = user.TAStartDate;
                                else recalc.RecalculateDate = start;
                                // RecalculateAt is the same 1 January for every user, so all the
                                // new schedules are due at once.
                                recalc.RecalculateAt = start;

                                FentevoObjectCollection<RecalcSchedule>.Save(recalc);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error while scheduling recalculations.", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 17)
                    {
                        try
                        {
                            DomainConfig.GetConfiguredDatabase();

                            using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // Derives the two new flags from NotCountInWorkObligation. A
                                // statistic with 1 gets CountInTimeCut 0 and CountInStandby 1; any
                                // other value gives CountInTimeCut 1 and CountInStandby equal to
                                // that value.
                                var sqlCreate = tempSession.CreateSQLQuery($"UPDATE {DomainConfig.IQC}Statistics{DomainConfig.IQC} SET CountInTimeCut = CASE WHEN NotCountInWorkObligation = 1 THEN 0 ELSE 1 END, CountInStandby = NotCountInWorkObligation");
                                sqlCreate.ExecuteUpdate();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase Error updating Statistics.CountInTimeCut and Statistics.CountInStandby", ex);
                        }
                    }
                    if (currentDatabaseLevel <= 18)
                    {
                        try
                        {
                            using (var session = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // SQLite and MSSQL use DROP INDEX IF EXISTS, so a missing index is
                                // skipped.
                                if (dialect.ToUpper().Contains("SQLITE"))
                                {
                                    var sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_ShiftScheduleUsers_ShiftScheduleId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_ShiftScheduleUsers_IntervalId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_LeaveAnnounces_ThirdAddresseeId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_WorkObligationHistories_UserId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_WorkObligationHistories_startDay");
                                    sql.ExecuteUpdate();
                                }
                                if (dialect.ToUpper().Contains("MSSQL"))
                                {
                                    var sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_ShiftScheduleUsers_ShiftScheduleId ON ShiftScheduleUsers");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_ShiftScheduleUsers_IntervalId ON ShiftScheduleUsers");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_LeaveAnnounces_ThirdAddresseeId ON LeaveAnnounces");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_WorkObligationHistories_UserId ON WorkObligationHistories ");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IF EXISTS IX_WorkObligationHistories_startDay ON WorkObligationHistories");
                                    sql.ExecuteUpdate();
                                }
                                // Oracle and MySQL drop without IF EXISTS. A missing index throws,
                                // and because the whole block shares one try, the remaining drops
                                // are skipped and the error is logged.
                                if (dialect.ToUpper().Contains("ORACLE"))
                                {
                                    var sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_ShiftScheduleUsers_ShiftScheduleId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_ShiftScheduleUsers_IntervalId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_LeaveAnnounces_ThirdAddresseeId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_WorkObligationHistories_UserId");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_WorkObligationHistories_startDay");
                                    sql.ExecuteUpdate();
                                }
                                if (dialect.ToUpper().Contains("MYSQL"))
                                {
                                    var sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_ShiftScheduleUsers_ShiftScheduleId ON ShiftScheduleUsers");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_ShiftScheduleUsers_IntervalId ON ShiftScheduleUsers");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_LeaveAnnounces_ThirdAddresseeId ON LeaveAnnounces");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_WorkObligationHistories_UserId ON WorkObligationHistories");
                                    sql.ExecuteUpdate();

                                    sql = session
                                        .CreateSQLQuery(@"DROP INDEX IX_WorkObligationHistories_startDay ON WorkObligationHistories");
                                    sql.ExecuteUpdate();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating long index names", ex);
                        }
                    }
                    if (currentDatabaseLevel <= 19)
                    {
                        try
                        {
                            // Only MSSQL databases get this change.
                            if (dialect.ToUpper().Contains("MSSQL"))
                            {

                                // Loads every UserSaldo and keeps the yearly rows (Month 0) in
                                // memory, including deleted rows.
                                var saldos = ActiveRecordMediator<UserSaldo>.FindAll()
                                    .Where(us => us.Month == 0).ToList();

                                foreach (var saldo in saldos)
                                {

                                    // Every yearly row gets MonthlyPlus -1.
                                    saldo.MonthlyPlus = -1;
                                    ActiveRecordMediator<UserSaldo>.Save(saldo);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating MonthlyPlus values.", ex);
                        }
                    }
                    if (currentDatabaseLevel <= 20)
                    {
                        try
                        {
                            log.Debug("DomainInitializer.CheckDatabase: Updating statistics.");

                            using (var session = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // Resets StatHoursCounter and isConfirmable to 0 on all
                                // statistics.
                                ISQLQuery sqlCreate = session.CreateSQLQuery($"UPDATE {DomainConfig.IQC}Statistics{DomainConfig.IQC} SET StatHoursCounter=0, isConfirmable=0");
                                sqlCreate.ExecuteUpdate();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating statistics.", ex);
                        }
                    }
                    if (currentDatabaseLevel <= 21 && dialect.ToUpper().Contains("MSSQL"))
                    {
                        try
                        {
                            using (var session = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // Changes the three date columns of PlaceReservations to datetime2
                                // on MSSQL, one ALTER each.
                                ISQLQuery sqlCreate = session
                                    .CreateSQLQuery("alter table PlaceReservations alter column reservationStart datetime2");
                                sqlCreate.ExecuteUpdate();

                                sqlCreate = session
                                    .CreateSQLQuery("alter table PlaceReservations alter column reservationEnd datetime2");
                                sqlCreate.ExecuteUpdate();

                                sqlCreate = session
                                    .CreateSQLQuery("alter table PlaceReservations alter column reservedOn datetime2");
                                sqlCreate.ExecuteUpdate();
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating AutomaticReport.ScheduleDate", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 22)
                    {
                        try
                        {
                            log.Debug("DomainInitializer.CheckDatabase: creating UserReferenceId for users.");
                            // Every user, deleted or not, gets a fresh reference id, followed by
                            // every card. Example: with the counter at 0, three users get 1, 2 and
                            // 3 and two cards get 4 and 5, leaving LastUserReferenceId at "5".
                            var users = ActiveRecordMediator<User>.FindAll().ToList();
                            foreach (var user in users)
                            {
                                // The counter continues from the static field. On the first
                                // construction in a process that field is still 0 here, because
                                // the constructor reads the stored value only after CheckDatabase.
                                user.UserReferenceId = GetNewUserReferenceId();
                                ActiveRecordMediator<User>.Save(user);
                            }

                            log.Debug("DomainInitializer.CheckDatabase: creating UserReferenceId for user cards.");
                            var cards = ActiveRecordMediator<UserCard>.FindAll().ToList();
                            foreach (var card in cards)
                            {
                                card.UserReferenceId = GetNewUserReferenceId();
                                ActiveRecordMediator<UserCard>.Save(card);
                            }

                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating TotalLeave.", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 23)
                    {
                        try
                        {
                            // Collect new revision data for access
                            CreateAccessRevisions();
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating access revisions.", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 24)
                    {
                        try
                        {
                            // Sets the type of finger templates whose type is Unknown, using the
                            // controllers and readers in the system.
                            using (new SessionScope())
                            {
                                log.Debug("DomainInitializer.CheckDatabase: Gathering finger template data...");
                                var templates = ActiveRecordMediator<FingerTemplate>.FindAllByProperty("Deleted", false);

                                // Without non-deleted templates there is nothing to set, and
                                // controllers are not even loaded.
                                if (templates.Length > 0)
                                {
                                    log.Debug("DomainInitializer.CheckDatabase: Gathering finger controller data...");
                                    var controllers = ActiveRecordMediator<Controller>.FindAllByProperty("Deleted", false);

                                    // Rule: with no EncodaDesktop controller the type is BioMini.
                                    // With EncodaDesktop and no Codex, Legacy or EnigmaPro
                                    // controller and no Codex or Encoda fingerprint reader, the
                                    // type is Codex. Any such mix leaves it Unknown and nothing is
                                    // changed.
                                    var type = PelmeRia.FingerTemplateType.Unknown;

                                    if (controllers.Any(c => c.Type == PelmeRia.ControllerType.EncodaDesktop))
                                    {
                                        var readers = ActiveRecordMediator<Reader>.FindAllByProperty("Deleted", false);

                                        if (controllers.Any(c => c.Type == PelmeRia.ControllerType.Codex || c.Type == PelmeRia.ControllerType.Legacy || c.Type == PelmeRia.ControllerType.EnigmaPro)
                                            || readers.Any(r => r.Type == PelmeRia.ReaderType.CodexFingerprint)
                                            || readers.Any(r => r.Type == PelmeRia.ReaderType.EncodaFingerprint))
                                        {
                                            log.Debug("DomainInitializer.CheckDatabase: System contains multiple controllers with mismatching finger template types. " +
                                                "Skipping finger template type update process...");
                                            type = PelmeRia.FingerTemplateType.Unknown;
                                        }
                                        else
                                            type = PelmeRia.FingerTemplateType.Codex;
                                    }
                                    else
                                        type = PelmeRia.FingerTemplateType.BioMini;

                                    if (type != PelmeRia.FingerTemplateType.Unknown)
                                    {
                                        log.Debug($"DomainInitializer.CheckDatabase: Updating finger template types to {type}...");
                                        foreach (var template in templates)
                                        {
                                            // Only templates still marked Unknown are changed;
                                            // templates that already have a type keep it.
                                            if (template.TemplateType != PelmeRia.FingerTemplateType.Unknown)
                                                continue;

                                            if (template.TemplateType == type)
                                                continue;

                                            template.TemplateType = type;
                                            ActiveRecordMediator<FingerTemplate>.Save(template);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating finger template types.", ex);
                        }
                    }
                    
                    if (currentDatabaseLevel <= 25)
                    {
                        // v10.2.11
                        // Fix for templates on users that were deleted.
                        try
                        {
                            using (new SessionScope())
                            {
                                // Find deleted users.
                                User[] deleted = ActiveRecordMediator<User>.FindAllByProperty("Deleted", true);
                                // Marks the templates, template locations and template activities
                                // of deleted users as deleted, using Update on each row.
                                if (deleted.Length > 0)
                                {
                                    log.Debug("DomainInitializer.CheckDatabase: Marking templates of deleted users");
                                    foreach (User user in deleted)
                                    {
                                        // Find all templates.
                                        FingerTemplate[] templates = ActiveRecordMediator<FingerTemplate>.FindAllByProperty("UserId", user.Id);
                                        // Mark all fingerprints as deleted.
                                        foreach (FingerTemplate template in templates)
                                        {
                                            template.Deleted = true;
                                            ActiveRecordMediator<FingerTemplate>.Update(template);
                                        }

                                        // Find all template locations.
                                        FingerTemplateLocation[] locations = ActiveRecordMediator<FingerTemplateLocation>.FindAllByProperty("UserId", user.Id);
                                        // Mark all template locations as deleted.
                                        foreach (FingerTemplateLocation location in locations)
                                        {
                                            location.Deleted = true;
                                            ActiveRecordMediator<FingerTemplateLocation>.Update(location);
                                        }

                                        // Find all template activities.
                                        FingerTemplateActivity[] activities = ActiveRecordMediator<FingerTemplateActivity>.FindAllByProperty("UserId", user.Id);
                                        // Mark all template activities as deleted.
                                        foreach (FingerTemplateActivity activity in activities)
                                        {
                                            activity.Deleted = true;
                                            ActiveRecordMediator<FingerTemplateActivity>.Update(activity);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error marking  .", ex);
                        }

                    }

                    if (currentDatabaseLevel <= 26)
                    {
                        // v10.2.12 no longer optional.
                        try
                        {
                            using (new SessionScope())
                            {
                                // Set new setting.
                                Setting[] revSetting = ActiveRecordMediator<Setting>.FindAllByProperty("Key", "EnableAccessRevisions");
                                // The setting is created as "true" only when no row for the key
                                // exists. A value already written, for example by the
                                // access-revision step, is kept.
                                if (revSetting.Length == 0)
                                {
                                    SetSetting("EnableAccessRevisions", "true");
                                    log.Debug("DomainInitializer.CheckDatabase: Enabled access revisions.");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating setting EnableAccessRevisions.", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 27)
                    {
                        try
                        {
                            // OnDispose.Commit commits the hashing when the scope ends normally.
                            using (new TransactionScope(OnDispose.Commit))
                            {
                                // Ensure there is a guid to use.
                                CheckGUID();
                                // Get the guid from the database.
                                string guid = GetSetting("SystemGUID", Guid.NewGuid().ToString());
                                // Get all users.
                                List<User> users = FentevoObjectCollection<User>.GetAll().Where(u => !string.IsNullOrEmpty(u.Username) && !string.IsNullOrEmpty(u.Password)).ToList();
                                // Each non-empty password becomes SHA256Hash of the system GUID,
                                // the username and the stored password joined in that order.
                                // Example: GUID g, username u1 and password pw give the stored
                                // value SHA256Hash("g" + "u1" + "pw"). Users or administrators
                                // with an empty username or password are left as they are.
                                foreach (User user in users)
                                {
                                    // Hash existing passwords and save them again.
                                    user.Password = Hashing.SHA256Hash(guid + user.Username + user.Password);
                                    FentevoObjectCollection<User>.Save(user);
                                }

                                // Get all admins.
                                List<Administrator> administrators = FentevoObjectCollection<Administrator>.GetAll().Where(a => !string.IsNullOrEmpty(a.Username) && !string.IsNullOrEmpty(a.Password)).ToList();
                                // Administrators get the same hash, built from the GUID, their
                                // username and their stored password.
                                foreach (Administrator administrator in administrators)
                                {
                                    // Hash existing passwords and save them again.
                                    administrator.Password = Hashing.SHA256Hash(guid + administrator.Username + administrator.Password);
                                    FentevoObjectCollection<Administrator>.Save(administrator);
                                }
                            }

                            // Level 28 is written right after the hashing. A later block that
                            // rethrows would otherwise leave an older level stored and this step
                            // would run again, hashing the stored hashes a second time.
                            log.Info("Updated database to level " + 28);
                            SetSetting("DatabaseCheckerLevel", (28).ToString());
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating users.", ex);
                        }
                    }

                    if (currentDatabaseLevel <= 28)
                    {
                        try
                        {
                            using (ISession session = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                // Drops the two AccessRevisions and UserAccessGroup indexes. As in
                                // the level-18 block, only SQLite and MSSQL use IF EXISTS.
                                if (dialect.ToUpper().Contains("SQLITE"))
                                {
                                    var sql = session.CreateSQLQuery("DROP INDEX IF EXISTS IX_AccessRevisions_RevisionDate");
                                    sql.ExecuteUpdate();

                                    sql = session.CreateSQLQuery("DROP INDEX IF EXISTS IX_UserAccessGroup_AccessRevisionId");
                                    sql.ExecuteUpdate();
                                }
                                if (dialect.ToUpper().Contains("MSSQL"))
                                {
                                    var sql = session.CreateSQLQuery("DROP INDEX IF EXISTS IX_AccessRevisions_RevisionDate ON AccessRevisions");
                                    sql.ExecuteUpdate();

                                    sql = session.CreateSQLQuery("DROP INDEX IF EXISTS IX_UserAccessGroup_AccessRevisionId ON UserAccessGroup");
                                    sql.ExecuteUpdate();
                                }
                                if (dialect.ToUpper().Contains("ORACLE"))
                                {
                                    var sql = session.CreateSQLQuery("DROP INDEX IX_AccessRevisions_RevisionDate");
                                    sql.ExecuteUpdate();

                                    sql = session.CreateSQLQuery("DROP INDEX IX_UserAccessGroup_AccessRevisionId");
                                    sql.ExecuteUpdate();
                                }
                                if (dialect.ToUpper().Contains("MYSQL"))
                                {
                                    var sql = session.CreateSQLQuery("DROP INDEX IX_AccessRevisions_RevisionDate ON AccessRevisions");
                                    sql.ExecuteUpdate();

                                    sql = session.CreateSQLQuery("DROP INDEX IX_UserAccessGroup_AccessRevisionId ON UserAccessGroup");
                                    sql.ExecuteUpdate();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating long index names", ex);
                        }
                    }
                    
                    if (currentDatabaseLevel <= 29)
                    {
                        try
                        {
                            using (ISession session = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
                            {
                                var sql = session.CreateSQLQuery("SELECT * FROM Conditions");
                                sql.ExecuteUpdate();
                                // The row count decides whether Conditions may be dropped; a table
                                // that still has rows stops the step.
                                int cntConditions = sql.List().Count;
                                if ( cntConditions == 0 )
                                {
                                    sql = session.CreateSQLQuery("DROP TABLE Conditions");
                                    sql.ExecuteUpdate();
                                    // UpdateSchema adds the tables the mappings define, so a
                                    // Conditions table is created again if one is still mapped.
                                    ActiveRecordStarter.UpdateSchema();
                                }
                                else
                                {
                                    // A non-empty Conditions table stops startup: the catch below
                                    // logs and rethrows, and the level stays unchanged.
                                    throw new Exception("Table Conditions can not be deleted because it is not empty (count=" + cntConditions + "). Contact Fentevo support.");
                                }
                            }
                            // Level 30 is stored only after the table was dropped.
                            log.Info("Updated database to level " + 30);
                            SetSetting("DatabaseCheckerLevel", (30).ToString());
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error deleting table Conditions. Please contact Fentevo support.", ex);
                            throw;
                        }
                    }

                    if (currentDatabaseLevel <= 30)
                    {
                        try
                        {
                            // FlushAction.Manual keeps changes in the session until Flush is
                            // called. The inner TransactionScope rolls back on dispose unless
                            // VoteCommit is reached, so the keypad changes and the level-31
                            // setting are stored together or not at all.
                            using (SessionScope session = new SessionScope(FlushAction.Manual))
                            {
                                using (TransactionScope transaction = new TransactionScope(TransactionMode.Inherits, OnDispose.Rollback))
                                {
                                    foreach (Controller controller in FentevoObjectCollection<Controller>.GetAll())
                                    {
                                        // Only Modus, Legacy, Enigma and Vin controllers are
                                        // considered.
                                        if (controller.Type != PelmeRia.ControllerType.Modus && controller.Type != PelmeRia.ControllerType.Legacy 
                                            && controller.Type != PelmeRia.ControllerType.Enigma && controller.Type != PelmeRia.ControllerType.Vin)
                                        {
                                            continue;
                                        }

                                        // A controller without a KeypadModel parameter is skipped,
                                        // and so is one that already has KeypadLevelOnReset, so
                                        // rerunning the step changes nothing twice.
                                        List<ControllerParameter> parameters = FentevoObjectCollection<ControllerParameter>.GetByProperty("Parent", controller.Id);
                                        ControllerParameter keypadType = parameters.FirstOrDefault(p => p.Keyword == "KeypadModel");
                                        if ( keypadType == null ) continue;

                                        ControllerParameter parametar = parameters.FirstOrDefault(p => p.Keyword == "KeypadLevelOnReset");
                                        if (parametar != null) continue;

                                        // The new KeypadLevelOnReset parameter is saved only in
                                        // the switch cases below that assign a value; other keypad
                                        // models leave it unsaved.
                                        parametar = new ControllerParameter();
                                        parametar.Parent = controller.Id;
                                        parametar.Keyword = "KeypadLevelOnReset";

                                        switch (controller.Type)
                                        {
                                            case PelmeRia.ControllerType.Modus:
                                                // Modus mapping: model "0" gives level "0" and model
                                                // "1" gives level "1". Model "3" becomes model "1"
                                                // with level "0", and model "4" becomes model "0"
                                                // with level "1". Other values are left unchanged.
                                                switch (keypadType.Value)
                                                {
                                                    case "0":
                                                        parametar.Value = "0";
                                                        FentevoObjectCollection<ControllerParameter>.Save(parametar);
                                                        break;

                                                    case "1":
                                                        parametar.Value = "1";
                                                        FentevoObjectCollection<ControllerParameter>.Save(parametar);
                                                        break;

                                                    case "3":
                                                        keypadType.Value = "1";
                                                        FentevoObjectCollection<ControllerParameter>.Save(keypadType);
                                                        parametar.Value = "0";
                                                        FentevoObjectCollection<ControllerParameter>.Save(parametar);
                                                        break;

                                                    case "4":
                                                        keypadType.Value = "0";
                                                        FentevoObjectCollection<ControllerParameter>.Save(keypadType);
                                                        parametar.Value = "1";
                                                        FentevoObjectCollection<ControllerParameter>.Save(parametar);
                                                        break;

                                                    default:
                                                        break;
                                                }
                                                break;
                                            case PelmeRia.ControllerType.Legacy:
                                            case PelmeRia.ControllerType.Enigma:
                                            case PelmeRia.ControllerType.Vin:
                                                // Legacy, Enigma and Vin mapping: model "0" becomes
                                                // model "1" with level "1", and model "1" gets level
                                                // "0". Other values are left unchanged.
                                                switch (keypadType.Value)
                                                {
                                                    case "0":
                                                        keypadType.Value = "1";
                                                        FentevoObjectCollection<ControllerParameter>.Save(keypadType);
                                                        parametar.Value = "1";
                                                        FentevoObjectCollection<ControllerParameter>.Save(parametar);
                                                        break;

                                                    case "1":
                                                        parametar.Value = "0";
                                                        FentevoObjectCollection<ControllerParameter>.Save(parametar);
                                                        break;

                                                    default:
                                                        break;
                                                }
                                                break;

                                            default:
                                                break;
                                        }
                                        log.Error("DomainInitializer.CheckDatabase: Keypad settings for controller " + controller.Name + " [" + controller.Id + "] updated.");
                                    }

                                    // Flushes the controller parameters, writes level 31 inside
                                    // the same scope, and flushes again before voting commit.
                                    session.Flush();
                                    log.Info("Updated database to level " + 31);
                                    SetSetting("DatabaseCheckerLevel", (31).ToString());
                                    session.Flush();
                                    transaction.VoteCommit();
                                }   
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating controller keypad settings.", ex);
                            // Rethrows, so a failure here rolls back the parameters and the level
                            // together and stops startup.
                            throw;
                        }
                    }

                    if (currentDatabaseLevel <= 31)
                    {
                        try
                        {
                            using (new TransactionScope(OnDispose.Commit))
                            {
                                // Reset old cards to new values.
                                log.Debug("DomainInitializer.CheckDatabase: Updateing user cards due to new properties");
                                // Every card, deleted or not, is reset to an ordinary user card
                                // held by its own user, with an empty description and Secondary
                                // assigned status.
                                var cards = ActiveRecordMediator<UserCard>.FindAll().ToList();
                                foreach (var card in cards)
                                {
                                    card.CardType = UserCardType.UserCard;
                                    card.CardDescription = string.Empty;
                                    // HolderId copies UserId, so each card stays with the user it
                                    // already belonged to.
                                    card.HolderId = card.UserId;
                                    card.HolderType = CardHolderType.User;
                                    card.AssignedStatus = AssignedStatus.Secondary;
                                    ActiveRecordMediator<UserCard>.Save(card);
                                }
                            }

                            // Level 32 is written after the card reset commits. A failure is
                            // logged only, and level 32 is then written again below.
                            log.Info("Updated database to level " + 32);
                            SetSetting("DatabaseCheckerLevel", (32).ToString());
                        }
                        catch (Exception ex)
                        {
                            log.Error("DomainInitializer.CheckDatabase: Error updating UserCards properties.", ex);
                        }
                    }

                    // Runs after all blocks whatever their outcome, so the stored level ends at 32
                    // unless a rethrowing block stopped the pass.
                    log.Info("Updated database to level " + 32);
                    SetSetting("DatabaseCheckerLevel", (32).ToString());
                }
                else log.Info("Database already on level " + currentDatabaseLevel);
            }
            else log.Error("Undefined database dialect, can't check database.");
        }

        /// <summary>
        /// Builds access revision history. Each group and user without a revision gets an initial
        /// revision on a fixed creation date, and existing access and membership rows are stamped
        /// with it. Users with work obligation history also get a revision per history day and a
        /// backup revision dated today, with cloned rows. Needs allLicenses to be loaded first.
        /// </summary>
        public static void CreateAccessRevisions()
        {
            // Runs in one SessionScope that is flushed at the end. Each revision's Id is read
            // right after Create and stamped onto rows, so Create must assign it at that point.
            using (SessionScope session = new SessionScope())
            {
                // Fixed revision date of creation.
                DateTime creationDate = new DateTime(2012, 1, 1);
                // Backup revisions are dated today, so they fall after all the history-day
                // revisions.
                DateTime backupDate = DateTime.Today;

                // Fix current language messages.
                string initialMessage = TranslationManager.Translate("ac_initial_revision", "Initial revision", DefaultLanguage);
                // Messages are translated once into DefaultLanguage and stored in the revisions as
                // plain text.
                string backupMessage = TranslationManager.Translate("ac_snapshot_prior_to_upgrade", "Snapshot prior to upgrade", DefaultLanguage);
                string groupUpdateMessage = TranslationManager.Translate("ac_user_group_change", "User group change", DefaultLanguage);
                string taEndMessage = TranslationManager.Translate("ta_time_attendance_end", "Time attendance end", DefaultLanguage);

                // EnableAccessRevisions is written on each run from the licenses: "true" when a
                // license with aNum 5 is present, otherwise "false".
                if (allLicenses.Any(l => l.aNum == 5))
                {
                    SetSetting("EnableAccessRevisions", "true");
                    log.Debug("DomainInitializer.CheckDatabase: Enabled access revisions.");
                }
                else
                {
                    SetSetting("EnableAccessRevisions", "false");
                    log.Debug("DomainInitializer.CheckDatabase: Disabled access revisions.");
                }

                log.Debug($"DomainInitializer.CheckDatabase: Gathering access revision data for {backupDate}...");
                AccessesCollection[] allGroups = ActiveRecordMediator<AccessesCollection>.FindAllByProperty("Deleted", false);
                UserAccessGroup[] allUserGroups = ActiveRecordMediator<UserAccessGroup>.FindAllByProperty("Deleted", false);
                Access[] allAccesses =ActiveRecordMediator<Access>.FindAllByProperty("Deleted", false);
                User[] allUsers = ActiveRecordMediator<User>.FindAllByProperty("Deleted", false);
                // Cards and work obligation histories are loaded without a Deleted filter; groups,
                // memberships, accesses and users are limited to non-deleted rows.
                UserCard[] allCards = ActiveRecordMediator<UserCard>.FindAll();
                Fentevo.Domain.TA.WorkObligationHistory[] allWOHistory = ActiveRecordMediator<Fentevo.Domain.TA.WorkObligationHistory>.FindAll();

                // Find exist revisions for users and groups.
                AccessRevision[] allRevisions = ActiveRecordMediator<AccessRevision>.FindAll();
                // A user or group that already has any revision is skipped, so running this again
                // adds nothing for them. Group revisions carry UserId 0 and user revisions carry
                // GroupId 0.
                HashSet<int> revisionedUserIds = new HashSet<int>(allRevisions.Select(r => r.UserId));
                HashSet<int> revisionedGroupIds = new HashSet<int>(allRevisions.Select(r => r.GroupId));

                log.Debug($"DomainInitializer.CheckDatabase: Creating access revisions...");

                // Create revisions for all visitor groups.
                foreach (AccessesCollection group in allGroups.Where(
                    g => !revisionedGroupIds.Contains(g.Id)))
                {
                    log.Debug($"DomainInitializer.CheckDatabase: Creating access revision for group {group.Name} [{group.Id}]...");

                    // Only time-attendance groups carry their TimetableId into the revision; other
                    // group types store 0.
                    int taTimetableId = 0;
                    if (group.Type == AccessCollectionType.TimeAttendance) taTimetableId = group.TimetableId;

                    // Create revision for group at creation date.
                    AccessRevision revision = new AccessRevision()
                    {
                        GroupId = group.Id, UserId = 0,
                        TimetableId = taTimetableId, CalendarId = 0, RegionId = 0,
                        RevisionDate = creationDate, RevisionMessage = initialMessage
                    };
                    // The initial group revision takes the fixed creation date and the initial
                    // message.
                    ActiveRecordMediator<AccessRevision>.Create(revision);

                    // Save all access IDs with new revision id.
                    foreach (Access access in allAccesses.Where(a => a.AccessGroup == group.Id))
                    {
                        // Existing access rows of the group are moved onto the initial revision in
                        // place, not copied.
                        access.AccessRevisionId = revision.Id;
                        ActiveRecordMediator<Access>.Save(access);
                    }
                }

                // Create revisions for all user data.
                foreach (User user in allUsers.Where(u => !revisionedUserIds.Contains(u.Id)))
                {
                    log.Debug($"DomainInitializer.CheckDatabase: Creating access revision for user {user.LastAndFirstName} [{user.Id}]...");

                    // Create revision for user at creation date.
                    AccessRevision revision = new AccessRevision()
                    {
                        GroupId = 0, UserId = user.Id,
                        TimetableId = 0, CalendarId = user.CalendarId, RegionId = 0,
                        RevisionDate = creationDate, RevisionMessage = initialMessage
                    };
                    // The initial user revision keeps the user's current CalendarId.
                    ActiveRecordMediator<AccessRevision>.Create(revision);

                    // Save all access IDs with new revision id.
                    Access[] accesses = allAccesses.Where(a => a.UserId == user.Id).ToArray();
                    // The user's own access rows are stamped with the initial revision.
                    foreach (Access access in accesses)
                    {
                        access.AccessRevisionId = revision.Id;
                        ActiveRecordMediator<Access>.Save(access);
                    }

                    // Save user group access data with the revision.
                    UserAccessGroup[] userGroups = allUserGroups.Where(g => g.Uid == user.Id).ToArray();
                    foreach (UserAccessGroup userGroup in userGroups)
                    {
                        // Each membership records the user's main card number along with the
                        // revision it belongs to.
                        userGroup.CardNumber = user.Card;
                        userGroup.AccessRevisionId = revision.Id;
                        ActiveRecordMediator<UserAccessGroup>.Save(userGroup);
                    }

                    // Save additional cards access data with the revision.
                    UserCard[] cards = allCards.Where(c => c.UserId == user.Id).ToArray();
                    // Additional cards get their own membership rows. A card with AccessGroupId 0
                    // gets one row per main-card group, and any other card gets a row for its own
                    // group.
                    foreach (UserCard card in cards)
                    {
                        // Use main card group when not set on additional card (atavism, practically never).
                        if (card.AccessGroupId == 0)
                        {
                            foreach (UserAccessGroup userGroup in userGroups)
                            {
                                AddUserAccessGroup(user.Id, userGroup.Aid, card.Card, revision.Id);
                            }
                        }
                        else
                        {
                            AddUserAccessGroup(user.Id, card.AccessGroupId, card.Card, revision.Id);
                        }
                    }

                    // Only users with work obligation history get dated revisions and a backup
                    // revision; for the others the initial revision is all.
                    if (allWOHistory.Any(h => h.UserId == user.Id))
                    {
                        // Now recreate user data for all WorkObligation end point (or start for first).
                        int taGroupId = 0;
                        // Entries are sorted by Id, grouped by startDay, and the days are
                        // processed in date order, so LastOrDefault inside a day picks the entry
                        // with the highest Id of each type.
                        foreach (var day in allWOHistory.Where(h => h.UserId == user.Id).OrderBy(h => h.Id).GroupBy(h => h.startDay).OrderBy(h => h.Key))
                        {
                            // taGroupId is declared outside the day loop, so a group carries over
                            // to later days until a time-attendance end resets it.
                            var lastGroup = day.LastOrDefault(h => h.Type == WOHistoryType.Group);
                            var lastCalendar = day.LastOrDefault(h => h.Type == WOHistoryType.Calendar);
                            var lastTimetable = day.LastOrDefault(h => h.Type == WOHistoryType.TimeAttendanceEnd);

                            // taCalendarId starts at 0 on each day and is set only by a calendar
                            // entry recorded after both the day's end and group entries.
                            int taCalendarId = 0;
                            if (lastTimetable != null) taGroupId = 0;

                            // A group entry counts only when it has a higher Id than the day's
                            // time-attendance end. Example: end Id 13 and group Id 14 with WOId 6
                            // give taGroupId 6; end Id 15 and group Id 14 leave it 0.
                            if (lastGroup != null && (lastTimetable == null || lastTimetable.Id < lastGroup.Id)) taGroupId = lastGroup.WOId;
                            if (lastCalendar != null && (lastTimetable == null || lastTimetable.Id < lastCalendar.Id) && (lastGroup == null || lastGroup.Id < lastCalendar.Id) ) taCalendarId = lastCalendar.WOId;

                            string message;
                            // The message shows whether the user is in a group after this day. A
                            // day with only a calendar entry still carries the previous group and
                            // gets the group-change message.
                            if (taGroupId > 0)
                            {
                                message = groupUpdateMessage;
                            }
                            else
                            {
                                message = taEndMessage;
                            }

                            // Create revision on date.
                            AccessRevision dayRevision = new AccessRevision()
                            {
                                GroupId = 0, UserId = user.Id,
                                TimetableId = 0, CalendarId = taCalendarId, RegionId = 0,
                                RevisionDate = day.Key.Date, RevisionMessage = message
                            };
                            ActiveRecordMediator<AccessRevision>.Create(dayRevision);

                            // Save user group with the revision.
                            if (taGroupId > 0)
                            {
                                // While a group is active on this day, the main card gets a
                                // membership and so does each additional card, using the card's
                                // own group or the day's group when its group is 0.
                                AddUserAccessGroup(user.Id, taGroupId, user.Card, dayRevision.Id);
                                foreach (UserCard card in cards)
                                {
                                    int taCardId = card.AccessGroupId;
                                    if (taCardId == 0) taCardId = taGroupId;
                                    AddUserAccessGroup(user.Id, taCardId, card.Card, dayRevision.Id);
                                } 
                            }
                        }

                        // Create revision for user at backup date (after group updates).
                        AccessRevision backup = new AccessRevision()
                        {
                            GroupId = 0, UserId = user.Id,
                            TimetableId = 0, CalendarId = user.CalendarId, RegionId = 0,
                            RevisionDate = backupDate, RevisionMessage = backupMessage
                        };
                        // The backup revision captures the user's current state on today's date,
                        // after all history days.
                        ActiveRecordMediator<AccessRevision>.Create(backup);

                        // Save all access IDs with new revision id.
                        foreach (Access access in accesses)
                        {
                            // The backup revision gets clones of the access and membership rows;
                            // the originals stay on the initial revision.
                            Access clone = access.Clone();
                            clone.AccessRevisionId = backup.Id;

                            ActiveRecordMediator<Access>.Save(clone);
                        }

                        // Save user group access data with the revision.
                        foreach (UserAccessGroup userGroup in userGroups)
                        {
                            UserAccessGroup clone = userGroup.Clone();
                            clone.CardNumber = user.Card;
                            clone.AccessRevisionId = backup.Id;

                            ActiveRecordMediator<UserAccessGroup>.Save(clone);
                        }

                        // Save additional cards access data with the revision.
                        foreach (UserCard card in cards)
                        {
                            // Use main card group when not set on additional card (atavism, practically never).
                            if (card.AccessGroupId == 0)
                            {
                                foreach (UserAccessGroup userGroup in userGroups)
                                {
                                    AddUserAccessGroup(user.Id, userGroup.Aid, card.Card, backup.Id);
                                }
                            }
                            else
                            {
                                AddUserAccessGroup(user.Id, card.AccessGroupId, card.Card, backup.Id);
                            }
                        }
                    }
                }

                // Writes all pending changes before the scope closes.
                session.Flush();
            }
        }

        /// <summary>
        /// Splits each non-deleted time-attendance group into new groups by device type. Key
        /// manager, key cabinet and TCOO places go to a KM group, IOCompact places to an RC group,
        /// and all others to an AC group. Memberships and additional cards are then moved to the
        /// new groups. Errors are logged and swallowed.
        /// </summary>
        public static void SplitSingleGroupToMultiple()
        {
            try
            {
               // noConditions is true when any work obligation history row exists. In that case
               // the original groups are kept, even once all their accesses have moved.
               using (SessionScope session = new SessionScope())
                {
                    // Before conditions exist there can be no worktime histories. This true when only upgading to 10.2.11 skipping the 10.2.10 is done.
                    bool noConditions = ActiveRecordMediator<Fentevo.Domain.TA.WorkObligationHistory>.Count() > 0;

                    // Find all groups, deleted too.
                    List<AccessesCollection> allGroups = ActiveRecordMediator<AccessesCollection>.FindAll().ToList();
                    // Find all accesses, nodeleted.
                    List<Access> allAccesses = ActiveRecordMediator<Access>.FindAll(Restrictions.Eq("Deleted", false)).ToList();
                    // Places.
                    List<Place> allPlaces = ActiveRecordMediator<Place>.FindAll().ToList();
                    // Dictionary by old group id, and new group for all newly created groups.
                    Dictionary<int, List<AccessesCollection>> newGroups = new Dictionary<int, List<AccessesCollection>>();

                    // Split up groups.
                    foreach (AccessesCollection group in allGroups.Where(g => !g.Deleted && g.Type == AccessCollectionType.TimeAttendance))
                    {
                        log.Info($"DomainInitializer.CheckDatabase: Splitting up group [{group.Id}] {group.Name}...");

                        // The three new groups are created lazily, the first time an access needs
                        // one. A group without such accesses creates none.
                        AccessesCollection accessControlGroup = null;
                        AccessesCollection keyManagerGroup = null;
                        AccessesCollection relayControllerGroup = null;
                        List<AccessesCollection> newSplitGroups = new List<AccessesCollection>();

                        // Walks the group's non-deleted accesses. Accesses whose place is missing,
                        // deleted or a time-attendance place stay in the original group.
                        foreach (Access access in allAccesses.Where(a => a.AccessGroup == group.Id))
                        {
                            Place place = allPlaces.FirstOrDefault(p => p.Id == access.Place);
                            if ( place == null )
                            {
                                log.Warn($"DomainInitializer.CheckDatabase: Access id={access.Id}, location id={access.Place} does not exist.");
                                continue;
                            }

                            if (place.Deleted)
                            {
                                log.Warn($"DomainInitializer.CheckDatabase: Access id={access.Id}, location [{place.Id}] {place.Name} is deleted.");
                                continue;
                            }

                            if (place.isTimeAttendance) continue;

                            // GetControllerType returns Undefined for any broken link, and
                            // Undefined falls to the default branch, so such places go to the AC
                            // group.
                            switch (GetControllerType(place))
                            {
                                case PelmeRia.ControllerType.KeyManager:
                                case PelmeRia.ControllerType.KeyCabinet:
                                case PelmeRia.ControllerType.TCOO:
                                    // Example: group "Staff" with a key-cabinet place and two
                                    // doors gets "Staff KM" holding the first access and "Staff
                                    // AC" holding the two doors.
                                    if (keyManagerGroup == null)
                                    {
                                        keyManagerGroup = new AccessesCollection();
                                        keyManagerGroup.Type = AccessCollectionType.KeyManager;
                                        keyManagerGroup.Name = group.Name + " KM";
                                        ActiveRecordMediator<AccessesCollection>.Create(keyManagerGroup);
                                        newSplitGroups.Add(keyManagerGroup);
                                    }
                                    access.AccessGroup = keyManagerGroup.Id;
                                    break;

                                case PelmeRia.ControllerType.IOCompact:
                                    if (relayControllerGroup == null)
                                    {
                                        relayControllerGroup = new AccessesCollection();
                                        relayControllerGroup.Type = AccessCollectionType.RelayController;
                                        relayControllerGroup.Name = group.Name + " RC";
                                        ActiveRecordMediator<AccessesCollection>.Create(relayControllerGroup);
                                        newSplitGroups.Add(relayControllerGroup);
                                    }
                                    access.AccessGroup = relayControllerGroup.Id;
                                    break;

                                default:
                                    if (accessControlGroup == null)
                                    {
                                        accessControlGroup = new AccessesCollection();
                                        accessControlGroup.Type = AccessCollectionType.AccessControl;
                                        accessControlGroup.Name = group.Name + " AC";
                                        ActiveRecordMediator<AccessesCollection>.Create(accessControlGroup);
                                        newSplitGroups.Add(accessControlGroup);
                                    }
                                    access.AccessGroup = accessControlGroup.Id;
                                    break;

                            }

                            log.Info($"DomainInitializer.CheckDatabase: Saving access id={access.Id} for group [{group.Id}] {group.Name} on location [{place.Id}] {place.Name}...");
                            // The access's new group is also changed in the in-memory list, so the
                            // Any test below sees only accesses that stayed in the original group.
                            ActiveRecordMediator<Access>.Save(access);
                        }

                        if (newSplitGroups.Count > 0)
                        {
                            // The original group is soft-deleted only when no work obligation
                            // history exists and none of its accesses stayed. Example: a group
                            // with one access on a time-attendance place keeps that access and is
                            // not deleted.
                            if (!noConditions && !allAccesses.Any(a => a.AccessGroup == group.Id))
                            {
                                log.Info($"DomainInitializer.CheckDatabase: Deleting group [{group.Id}] {group.Name}...");

                                group.Deleted = true;
                                ActiveRecordMediator<AccessesCollection>.Save(group);
                            }

                            // The new groups are stored under the original group's id, ordered by
                            // Type. A card later takes the first one in that order.
                            newGroups.Add(group.Id, newSplitGroups.OrderBy(g => g.Type).ToList());
                            log.Info($"DomainInitializer.CheckDatabase: Split up group [{group.Id}] {group.Name} to {String.Join(", ", newSplitGroups.Select(g => "[" + g.Id + "] " + g.Name))}.");
                        }
                    }

                    List<User> allUsers = ActiveRecordMediator<User>.FindAll(Restrictions.Eq("Deleted", false)).ToList();
                    List<UserAccessGroup> allUserGroups = ActiveRecordMediator<UserAccessGroup>.FindAll(Restrictions.Eq("Deleted", false)).ToList();
                    // Only non-deleted cards with a group of their own (AccessGroupId above 0) are
                    // loaded.
                    List<UserCard> allUserCards = ActiveRecordMediator<UserCard>.FindAll(Restrictions.Eq("Deleted", false), Restrictions.Gt("AccessGroupId", 0)).ToList();

                    foreach (User user in allUsers)
                    {
                        // The user's memberships are taken from the list loaded before any change
                        // in this loop.
                        List<UserAccessGroup> userGroups = allUserGroups.FindAll(g => g.Uid == user.Id);

                        foreach (UserAccessGroup userGroup in userGroups)
                        {
                            // A membership of a missing group is soft-deleted and skipped.
                            AccessesCollection group = allGroups.FirstOrDefault(g => g.Id == userGroup.Aid);
                            if ( group == null )
                            {
                                log.Warn($"DomainInitializer.CheckDatabase: Removing user [{user.Id}] {user.LastAndFirstName} from group id={userGroup.Aid}, group does not exist...");

                                userGroup.Deleted = true;
                                ActiveRecordMediator<UserAccessGroup>.Save(userGroup);
                                continue;
                            }

                            // A membership of a deleted group is soft-deleted but not skipped. A
                            // group deleted just above is the same object as in allGroups, so its
                            // members still reach the next step and are added to the new groups.
                            if ( group.Deleted )
                            {
                                log.Warn($"DomainInitializer.CheckDatabase: Removing user [{user.Id}] {user.LastAndFirstName} from group [{group.Id}] {group.Name}, group is deleted...");

                                userGroup.Deleted = true;
                                ActiveRecordMediator<UserAccessGroup>.Save(userGroup);
                            }

                            // Split up groups, add user to the splits.
                            List<AccessesCollection> toAdd;
                            // Each new group gets a membership copied from the old one, with the
                            // same card number and revision.
                            if( newGroups.TryGetValue(group.Id, out toAdd) )
                            {
                                foreach( AccessesCollection addGroup in toAdd )
                                {
                                    log.Info($"DomainInitializer.CheckDatabase: Adding user [{user.Id}] {user.LastAndFirstName} to group [{addGroup.Id}] {addGroup.Name}...");

                                    UserAccessGroup newUserGroup = new UserAccessGroup();
                                    newUserGroup.Uid = user.Id;
                                    newUserGroup.Aid = addGroup.Id;
                                    newUserGroup.CardNumber = userGroup.CardNumber;
                                    newUserGroup.AccessRevisionId = userGroup.AccessRevisionId;

                                    ActiveRecordMediator<UserAccessGroup>.Create(newUserGroup);
                                }
                            }
                        }

                        // Split up user cards as well.
                        foreach (UserCard userCard in allUserCards.Where(c => c.UserId == user.Id))
                        {
                            // A card whose group equals the user's only main-card group has its
                            // group cleared, since the main card already covers that group.
                            if( userCard.AccessGroupId > 0 && userGroups.Count == 1 && userGroups.First().Aid == userCard.AccessGroupId )
                            {
                                log.Warn($"DomainInitializer.CheckDatabase: Removing user [{user.Id}] {user.LastAndFirstName} from group id={userCard.AccessGroupId} for card {userCard.Card}, group is already set on main card...");
                                userCard.AccessGroupId = 0;

                                ActiveRecordMediator<UserCard>.Save(userCard);
                                continue;
                            }

                            // A card group that no longer exists is cleared.
                            AccessesCollection group = allGroups.FirstOrDefault(g => g.Id == userCard.AccessGroupId);
                            if ( group == null )
                            {
                                log.Warn($"DomainInitializer.CheckDatabase: Removing user [{user.Id}] {user.LastAndFirstName} from group id={userCard.AccessGroupId} for card {userCard.Card}, group does not exist...");

                                userCard.AccessGroupId = 0;

                                ActiveRecordMediator<UserCard>.Save(userCard);
                                continue;
                            }

                            // A deleted card group is cleared but not skipped, so a card on a
                            // split group still moves to a new group below.
                            if( group.Deleted )
                            {
                                log.Warn($"DomainInitializer.CheckDatabase: Removing user [{user.Id}] {user.LastAndFirstName} from group [{group.Id}] {group.Name} for card {userCard.Card}, group is deleted...");
                                userCard.AccessGroupId = 0;

                                ActiveRecordMediator<UserCard>.Save(userCard);
                            }

                            List<AccessesCollection> toAdd;
                            if(newGroups.TryGetValue(group.Id, out toAdd) )
                            {
                                // The card takes the first new group in Type order. The list is
                                // never empty, because a key is added only when at least one group
                                // was created.
                                AccessesCollection addGroup = toAdd.FirstOrDefault();
                                log.Info($"DomainInitializer.CheckDatabase: Adding user [{user.Id}] {user.LastAndFirstName} to group [{addGroup.Id}] {addGroup.Name} for card {userCard.Card}...");
                                userCard.AccessGroupId = addGroup.Id;

                                ActiveRecordMediator<UserCard>.Save(userCard);
                            }
                        }
                    }

                    session.Flush();
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the split and is only logged. Rows saved before the failure are
                // kept, and the level check continues.
                log.Error("DomainInitializer.CheckDatabase: Error updating user groups.", ex);
            }
        }


        /// <summary>
        /// Creates a Write right for the user and department unless the passed list already has one
        /// of that type. The new right is not added to the list, so duplicates are caught only
        /// against rights that were in the list when it was passed.
        /// </summary>
        private static void AddUserRight(List<UserRight> rights, int userId, int departmentId, AdminRight.ObjectTypeEnum type)
        {
            if (rights.Any(r => r.UserId == userId && r.ObjectId == departmentId.ToString() && r.ObjectType == type))
            {
                return;
            }

            UserRight right = new UserRight();
            right.UserId = userId;
            right.ObjectId = departmentId.ToString();
            right.ObjectType = type;
            right.Action = AdminRight.ActionsEnum.Write;

            ActiveRecordMediator<UserRight>.Create(right);
        }

        /// <summary>
        /// Creates a membership row linking a user, a group, a card number and a revision. The
        /// caller decides which card and revision apply.
        /// </summary>
        private static void AddUserAccessGroup(int userId, int groupId, string cardNumber, int revisionId)
        {
            UserAccessGroup group = new UserAccessGroup();

            group.Uid = userId;
            group.Aid = groupId;
            group.CardNumber = cardNumber;
            group.AccessRevisionId = revisionId;

            ActiveRecordMediator<UserAccessGroup>.Save(group);
        }

        /// <summary>
        /// Sets every non-NULL value of the column that is neither 0 nor 1 to defaultValue.
        /// Example: a stored value of 'True' becomes false when defaultValue is false. The table
        /// and column names are joined into the SQL text as given, so callers pass fixed names.
        /// </summary>
        private static void FixBooleanFields(ISession session, string table, string column, bool? defaultValue)
        {
            ISQLQuery sqlCreate = session.CreateSQLQuery("UPDATE " + table + " SET " + column + " = :defaultValue WHERE " + column + " NOT IN (0, 1) AND " + column + " IS NOT NULL");
            sqlCreate.SetParameter("defaultValue", defaultValue);
            sqlCreate.ExecuteUpdate();
        }

        /// <summary>
        /// Follows place → reader → controller → communication and returns the controller's type. A
        /// missing or deleted link at any step is logged as a warning and returns Undefined.
        /// </summary>
        private static PelmeRia.ControllerType GetControllerType(Place place)
        {
            if (place.ConnectedReader == 0)
            {
                log.Warn($"DomainInitializer.CheckDatabase: Location [{place.Id}] {place.Name} is not connected to a reader.");
                return PelmeRia.ControllerType.Undefined;
            }

            Reader reader = ActiveRecordMediator<Reader>.FindByPrimaryKey(place.ConnectedReader, false);
            if (reader == null)
            {
                log.Warn($"DomainInitializer.CheckDatabase: Locations [{place.Id}] {place.Name} connected reader id={place.ConnectedReader} does not exist.");
                return PelmeRia.ControllerType.Undefined;
            }
            if (reader.Deleted)
            {
                log.Warn($"DomainInitializer.CheckDatabase: Locations [{place.Id}] {place.Name} connected reader [{reader.Id}] {reader.Name} is deleted.");
                return PelmeRia.ControllerType.Undefined;
            }

            // The controller is found through the reader's Parent, and the communication through
            // the controller's Parent.
            Controller controller = ActiveRecordMediator<Controller>.FindByPrimaryKey(reader.Parent, false);
            if (controller == null)
            {
                log.Warn($"DomainInitializer.CheckDatabase: Readers [{reader.Id}] {reader.Name} parent controller id={reader.Parent} does not exist.");
                return PelmeRia.ControllerType.Undefined;
            }
            if (controller.Deleted)
            {
                log.Warn($"DomainInitializer.CheckDatabase: Readers [{reader.Id}] {reader.Name} parent controller [{controller.Id}] {controller.Name} is deleted.");
                return PelmeRia.ControllerType.Undefined;
            }

            Communication communication = ActiveRecordMediator<Communication>.FindByPrimaryKey(controller.Parent, false);
            if (communication == null)
            {
                log.Warn($"DomainInitializer.CheckDatabase: Controllers [{controller.Id}] {controller.Name} parent communication id={controller.Parent} does not exist.");
                return PelmeRia.ControllerType.Undefined;
            }
            if (communication.Deleted)
            {
                log.Warn($"DomainInitializer.CheckDatabase: Controllers [{controller.Id}] {controller.Name} parent communication [{communication.Id}] {communication.Name} is deleted.");
                return PelmeRia.ControllerType.Undefined;
            }

            return controller.Type;
        }

        /// <summary>
        /// Makes sure a SystemGUID setting exists. The new GUID is stored only when the key is
        /// missing; otherwise it is discarded and the stored one is left in place.
        /// </summary>
        static void CheckGUID()
        {
            string guid = System.Guid.NewGuid().ToString();
            string dbGuid = GetSetting("SystemGUID", guid);
        }

        /// <summary>
        /// With no administrators, creates a default administrator with the SuperHero flag. With
        /// exactly one, gives that one the flag. With two or more, nothing is changed.
        /// </summary>
        static void CheckAdministrator()
        {
            Administrator[] admins = ActiveRecordMediator<Administrator>.FindAll();
            if (admins.Length == 0)
            {
                Administrator admin = new Administrator();
                admin.Lastname = "Admin";
                admin.Name = "Admin";
                admin.Username = "admin";

                // The stored password is SHA256Hash of the system GUID followed by a fixed string,
                // matching the GUID-prefixed hashing used for passwords in the level-27 migration.
                admin.Password = Hashing.SHA256Hash(GetSetting("SystemGUID", Guid.NewGuid().ToString()) + "adminadmin");
                admin.Language = DefaultLanguage;

                admin.SuperHero = true;
                admin.Created = DateTime.Now;
                admin.LastLogin = DateTime.Now;

                ActiveRecordMediator<Administrator>.Create(admin);
                log.Info("Default admin created!");
                Console.WriteLine("Default admin created!");
            }
            else if (admins.Length == 1)
            {
                // The single administrator is saved and flushed only when the flag actually
                // changes.
                if (!admins[0].SuperHero)
                {
                    admins[0].SuperHero = true;
                    ActiveRecordMediator.SaveAndFlush(admins[0]);
                }
            }
        }

        /// <summary>
        /// Adds or updates the fixed list of event types by Code. Codes missing from the list are
        /// not removed.
        /// </summary>
        static void CheckEventTypes()
        {
            log.Info("Checking event types table...");

            // The constructor overloads take different argument counts; the flags they pass are
            // stored as given, and only TranslationKeyword and Append are compared for rows that
            // already exist.
            CheckEventType(new EventType("Entry", 1, false, "mm_entry"));
            CheckEventType(new EventType("Exit", 2, false, "mm_exit"));
            CheckEventType(new EventType("Pass", 3, false, "takit_pass"));
            CheckEventType(new EventType("Automatic function on", 4, true, "csm_automatic_function_on"));
            CheckEventType(new EventType("Automatic function off", 5, true, "csm_automatic_function_off"));
            CheckEventType(new EventType("Power off", 6, true, "csm_pwr_off"));
            CheckEventType(new EventType("Power on", 7, true, "csm_pwr_on"));
            CheckEventType(new EventType("Card removed", 8, true, "csm_card_removed"));
            CheckEventType(new EventType("Wrong 3pro card", 9, true, "csm_crd_unprot"));
            CheckEventType(new EventType("Error", 13, true, "mm_error"));
            CheckEventType(new EventType("Path Error", 14, true, "csm_path_error"));
            CheckEventType(new EventType("CardX", 16, true, "txt_cardx"));
            CheckEventType(new EventType("Break", 17, true, "mm_break_in"));
            CheckEventType(new EventType("Empty event flash write", 18, false, "csm_evEmpEvent"));
            CheckEventType(new EventType("Tamper", 19, true, "csm_tamper"));
            CheckEventType(new EventType("Reset", 20, true, "csm_reset"));

            CheckEventType(new EventType("DC on", 22, true, "csm_dc_on"));
            CheckEventType(new EventType("DC off", 23, true, "csm_dc_off"));
            CheckEventType(new EventType("BAT off", 24, true, "csm_bat_off"));

            // This and the code 42 entry pass a fifth string that is stored as Append.
            CheckEventType(new EventType("Link", 25, false, "csm_link", "csm_link"));

            CheckEventType(new EventType("Push button", 27, true, "csm_sensor"));
            CheckEventType(new EventType("Global APB entry", 28, false, "csm_global_apb_entry"));
            CheckEventType(new EventType("Global APB exit", 29, false, "csm_global_apb_exit"));

            CheckEventType(new EventType("Communication break", 32, false, "csm_comm_break"));
            CheckEventType(new EventType("Paper Low", 33, true, "csm_paper_low"));
            CheckEventType(new EventType("Printer Error", 34, true, "csm_printer_error"));
            CheckEventType(new EventType("Fire", 35, true, "csm_fire"));
            CheckEventType(new EventType("Overload", 36, true, "csm_overload"));
            CheckEventType(new EventType("Blocked", 37, true, "csm_blocked"));
            CheckEventType(new EventType("Wrong card identification type", 38, true, "csm_wrong_card_ident"));
            CheckEventType(new EventType("Counter is 0 - no pass", 40, true, "csm_counter_0_no_pass"));
            CheckEventType(new EventType("Expired", 41, true, "csm_event_type_expired"));

            CheckEventType(new EventType("Value variable to low", 42, false, "csm_value_variable_low", " (42)"));

            CheckEventType(new EventType("Lost", 43, true, "csm_lost"));
            CheckEventType(new EventType("Exit after allowed time on entry", 44, true, "csm_evExitError"));
            CheckEventType(new EventType("Firmware write error", 45, true, "csm_evWriteFlash"));
            CheckEventType(new EventType("dxb event defined in card", 46, false, "csm_evDxb"));
            CheckEventType(new EventType("Break end", 47, true, "csm_brake_in_end"));

            CheckEventType(new EventType("Key manager unauthorized pull out", 48, false, "csm_unauthorised_pullout"));

            CheckEventType(new EventType("Brake in end", 49, true, "csm_brake_in_end"));
            CheckEventType(new EventType("Drawer opened", 50, false, "csm_drawer_opened"));
            CheckEventType(new EventType("Drawer closed", 51, false, "csm_drawer_closed"));
            CheckEventType(new EventType("Key inserted", 52, false, "csm_key_inserted"));
            CheckEventType(new EventType("Key out", 53, false, "csm_key_out"));
            CheckEventType(new EventType("Key in", 54, false, "csm_key_in_plc"));
            CheckEventType(new EventType("Key out", 55, false, "csm_key_out_plc"));
            CheckEventType(new EventType("Status: Key in", 56, false, "csm_status_key_in"));
            CheckEventType(new EventType("Status: Key out", 57, false, "csm_status_key_out"));
            CheckEventType(new EventType("Doorswitch on", 58, false, "csm_evDsOn"));
            CheckEventType(new EventType("Doorswitch off", 59, false, "csm_evDsOff"));
            CheckEventType(new EventType("No exit registration", 60, true, "csm_evNoExitReg"));
            CheckEventType(new EventType("Com 9 wrong roll", 61, true, "csm_evV9attack"));
            CheckEventType(new EventType("Card inserted", 62, true, "csm_card_inserted"));


            // The entries from here on use the six-argument constructor, with two flags and an
            // empty Append.
            CheckEventType(new EventType("3PRO key on card changed", 64, false, false, "csm_3pro_key_on_card_changed", ""));
            CheckEventType(new EventType("3PRO key on card change failed", 65, false, false, "csm_3pro_key_on_card_change_failed", ""));

            CheckEventType(new EventType("Offline command executed", 70, false, false, "csm_offline_command_executed", ""));
            CheckEventType(new EventType("Offline command dequeued", 71, false, false, "csm_offline_command_dequeued", ""));
            CheckEventType(new EventType("Offline command error", 72, false, false, "csm_offline_command_error", ""));

            //svi mogu imati okinut sab, a oni koji IMAJU ugaseno nemogu nikad imati okinut sab.
            CheckEventType(new EventType("Temperature", 80, true, "csm_temperature"));
            // Codes 80 to 82 are added with the four-argument constructor like the first entries.
            CheckEventType(new EventType("Voltage", 81, true, "csm_voltage"));
            CheckEventType(new EventType("Current", 82, true, "csm_current"));

            // Internetski portal events.
            CheckEventType(new EventType("Door opened (100)", 100, false, false, "csm_door_opened_100", ""));
            // Codes 100 to 108 also use the six-argument form.
            CheckEventType(new EventType("Door closed (101)", 101, false, false, "csm_door_closed_101", ""));
            CheckEventType(new EventType("Manual open (102)", 102, true, false, "csm_manual_open_102", ""));
            CheckEventType(new EventType("Manual lock (103)", 103, true, false, "csm_manual_lock_103", ""));
            CheckEventType(new EventType("Manual unlock (104)", 104, true, false, "csm_manual_unlock_104", ""));
            CheckEventType(new EventType("Manual toggle (105)", 105, true, false, "csm_manual_toggle_105", ""));
            CheckEventType(new EventType("Manual enable (106)", 106, true, false, "csm_manual_enable_106", ""));
            CheckEventType(new EventType("Manual disable (107)", 107, true, false, "csm_manual_disable_107", ""));
            CheckEventType(new EventType("Manual unblock (108)", 108, true, false, "csm_manual_unblock_108", ""));

        }

        /// <summary>
        /// Looks an event type up by Code. If one exists, only its TranslationKeyword and Append
        /// are brought in line and saved when either differs. If none exists, the passed object is
        /// inserted as a new row.
        /// </summary>
        static void CheckEventType(EventType eventType)
        {
            EventType[] found = ActiveRecordMediator<EventType>.FindAllByProperty("Code", eventType.Code);
            if (found.Length > 0)
            {
                // Only the first row with the code is compared; name and flags of existing rows
                // are not changed.
                EventType curEvent = found[0];
                //update event if translationKeyword has changed
                if (curEvent.TranslationKeyword != eventType.TranslationKeyword || curEvent.Append != eventType.Append)
                {
                    curEvent.TranslationKeyword = eventType.TranslationKeyword;
                    curEvent.Append = eventType.Append;
                    ActiveRecordMediator<EventType>.Save(curEvent);
                }
            }
            else ActiveRecordMediator<EventType>.Create(eventType);
        }

        /// <summary>
        /// Gives departments whose rgt is 0 their own root slot in the nested set, after the
        /// highest rgt in use. Departments that already have bounds are untouched.
        /// </summary>
        static void CheckDepartments()
        {
            var sessionFactory = ActiveRecordMediator.GetSessionFactoryHolder();

            using (var tempSession = sessionFactory.CreateSession(typeof(ActiveRecordBase)))
            {
                // Sorting by rgt descending puts departments with bounds first and those with rgt
                // 0 at the end.
                List<Department> departments = (List<Department>)tempSession.CreateCriteria<Department>()
                    .AddOrder(Order.Desc("rgt"))
                    .List<Department>();

                int startValue = 0;

                if (departments != null)
                {
                    int cnt = 0;

                    // The highest rgt is where the new slots start.
                    if (departments.Count > 0) startValue = departments[0].rgt;

                    // Counts the leading departments with a nonzero rgt; the loop stops at the
                    // first 0.
                    foreach (Department dep in departments)
                    {
                        if (dep.rgt == 0) break;
                        else cnt++;
                    }

                    //imamo departmane ciji je start value 0, operiši ih
                    for (int i = cnt; i < departments.Count; i++)
                    {
                        // Example: rgt values 10, 6, 0, 0 give startValue 10 and cnt 2. The third
                        // department gets lft 11 and rgt 12, and the fourth gets lft 13 and rgt
                        // 14, each with ParentId 0.
                        Department department = departments[i];
                        department.ParentId = 0;
                        department.lft = ++startValue;
                        department.rgt = ++startValue;

                        ActiveRecordMediator<Department>.Save(department);
                    }
                }
 
            }
        }

        /// <summary>
        /// The master macro is checked first, because the fire and Populus tamper macros look it up
        /// and store their ids in its inputs.
        /// </summary>
        static void CheckRequiredIntervals()
        {
            log.Info("Checking default Macros");

            if (!CheckIfMacroExists(PelmeRia.MacroType.Master))
            {
                log.Info("Master Macro not present.");
                CreateStarterMacro();
            }

            if (!CheckIfMacroExists(PelmeRia.MacroType.Fire))
            {
                log.Info("Fire Macro not present.");
                CreateFireMacro();
            }

            if (!CheckIfMacroExists(PelmeRia.MacroType.TamperREX))
            {
                log.Info("Tamper REX Macro not present.");
                CreateRexTamperMacro();
            }

            if (!CheckIfMacroExists(PelmeRia.MacroType.TamperPopulus))
            {
                log.Info("Tamper Populus Macro not present.");
                CreatePopulusTamperMacro();
            }

        }

        /// <summary>
        /// Creates the visible master macro with no event or outputs set.
        /// </summary>
        static void CreateStarterMacro()
        {
            Macro macro = new Macro();

            macro.Type = PelmeRia.MacroType.Master;
            macro.Name = "T & F start macro";
            macro.Description = "T & F start macro";
            macro.Show = true;

            ActiveRecordMediator<Macro>.Create(macro);
        }

        /// <summary>
        /// EventId 35 is the Fire event code registered in CheckEventTypes. The macro is hidden and
        /// its four outputs take the value set in code.
        /// </summary>
        static void CreateFireMacro()
        {
            Macro fire = new Macro();

            fire.Type = PelmeRia.MacroType.Fire;
            fire.Name = "Fire";
            fire.Description = "Fire";
            fire.EventId = 35;
            fire.Show = false;
            fire.Output0 = 65533;
            fire.Output1 = 65533;
            fire.Output2 = 65533;
            fire.Output3 = 65533;

            ActiveRecordMediator<Macro>.Create(fire);

            // Fetches the first non-deleted master macro and wires input 8 to the new fire macro
            // with condition 1. This needs a master macro to exist, which CheckRequiredIntervals
            // ensures by checking it first.
            Macro master = GetMasterMacro();

            master.Input8Condition = 1;
            master.Input8Macro = fire.Id;

            ActiveRecordMediator<Macro>.Save(master);
        }

        /// <summary>
        /// EventId 19 is the Tamper event code. This hidden macro sets output 4 and is wired to
        /// input 9 of the master macro.
        /// </summary>
        static void CreatePopulusTamperMacro()
        {
            Macro tamperPopulus = new Macro();

            tamperPopulus.Type = PelmeRia.MacroType.TamperPopulus;
            tamperPopulus.Name = "Tamper B";
            tamperPopulus.Description = "Tamper B";
            tamperPopulus.EventId = 19;
            tamperPopulus.Show = false;
            tamperPopulus.Output4 = 3000;

            ActiveRecordMediator<Macro>.Create(tamperPopulus);

            Macro master = GetMasterMacro();

            master.Input9Condition = 1;
            master.Input9Macro = tamperPopulus.Id;

            ActiveRecordMediator<Macro>.Save(master);
        }

        /// <summary>
        /// Uses the same tamper event with output 1 and is shown. It is not wired into the master
        /// macro.
        /// </summary>
        static void CreateRexTamperMacro()
        {
            Macro tamperRex = new Macro();

            tamperRex.Type = PelmeRia.MacroType.TamperREX;
            tamperRex.Name = "Tamper A";
            tamperRex.Description = "Tamper A";
            tamperRex.EventId = 19;
            tamperRex.Show = true;
            tamperRex.Output1 = 3000;

            ActiveRecordMediator<Macro>.Create(tamperRex);
        }

        /// <summary>
        /// Tests for a non-deleted macro of the given type; deleted macros do not count.
        /// </summary>
        static bool CheckIfMacroExists(PelmeRia.MacroType type)
        {
            ICriterion[] crit = new ICriterion[] {
                Restrictions.Eq("Deleted", false),
                Restrictions.Eq("Type", type)
            };

            bool exists = ActiveRecordMediator<Macro>.Exists(crit);
            return exists;
        }

        /// <summary>
        /// Returns the first non-deleted master macro, or null if none exists.
        /// </summary>
        static Macro GetMasterMacro()
        {
            ICriterion[] crit = new ICriterion[] { 
                Restrictions.Eq("Deleted", false),
                Restrictions.Eq("Type", PelmeRia.MacroType.Master)
            };

            return ActiveRecordMediator<Macro>.FindFirst(crit);
        }

        /// <summary>
        /// Seeds time zones, then countries with regions. Any stored time zone ends the method
        /// before countries are looked at, and any stored country, region or region holiday stops
        /// the country seeding.
        /// </summary>
        static void CheckRegions()
        {
            log.Info("Checking Regions...");

            int cnt = ActiveRecordMediator<TimeZone>.Count();

            if (cnt > 0) return;

            // Offsets are in minutes, matching the hour offsets in the names. Example: "CET/CEST
            // (+1/+2)" has offset 60, DST delta 60 and DST start time 120.
            CreateTimeZone("WET/WEST (+0/+1)", "WET", 0, 60, 60);
             
            CreateTimeZone("CET/CEST (+1/+2)", "CET", 60, 60, 120); 

            CreateTimeZone("EET/EEST (+2/+3)", "EET", 120, 60, 180);

            // This zone passes delta 0 and start time 0, so its DST end time is also 0.
            CreateTimeZone("FET (+3)", "FET", 180, 0, 0);
             


            cnt = ActiveRecordMediator<Country>.Count();
            if (cnt > 0) return;

            cnt = ActiveRecordMediator<Region>.Count();
            if (cnt > 0) return;

            cnt = ActiveRecordMediator<RegionHoliday>.Count();
            if (cnt > 0) return;

            // Every country gets a region with its own name and an empty code from CreateCountry.
            CreateCountry("Shqipëria", "AL");
            CreateCountry("Andorra", "AD");
            CreateCountry("Österreich", "AT");
            CreateCountry("Bielaruś", "BY");
            CreateCountry("Belgium", "BE");

            // Bosnia and Herzegovina also gets three regions with codes, besides its default one.
            Country bih = CreateCountry("Bosna i Hercegovina", "BA");
            CreateRegion(bih.Id, "Federacija Bosna i Hercegovina", "BIH");
            CreateRegion(bih.Id, "Republika Srpska", "SRP");
            CreateRegion(bih.Id, "Brčko distrikt", "BRC");

            CreateCountry("Bǎlgarija", "BG");
            CreateCountry("Canada", "CA");
            CreateCountry("Hrvatska", "HR");
            CreateCountry("Kýpros", "CY");
            CreateCountry("Česko", "CZ");
            CreateCountry("Danmark", "DK");
            CreateCountry("Eesti", "EE");
            CreateCountry("Suomi", "FI");
            CreateCountry("France", "FR");
            CreateCountry("Deutschland", "DE");
            CreateCountry("Ellás", "GR");
            CreateCountry("Magyarország", "HU");
            CreateCountry("Ísland", "IS");
            CreateCountry("Ireland", "IE");
            CreateCountry("Italia", "IT");
            CreateCountry("Latvija", "LV");
            CreateCountry("Liechtenstein", "LI");
            CreateCountry("Lietuva", "LT");
            CreateCountry("Luxembourg", "LU");
            CreateCountry("Makedonija", "MK");
            CreateCountry("Malta", "MT");
            CreateCountry("Moldova", "MD");
            CreateCountry("Monaco", "MC");
            CreateCountry("Crna Gora", "ME");
            CreateCountry("Nederland", "NL");
            CreateCountry("Norge", "NO");
            CreateCountry("Polska", "PL");
            CreateCountry("Portugal", "PT");
            CreateCountry("România", "RO");
            CreateCountry("Rossija", "RU");
            CreateCountry("San Marino", "SM");
            CreateCountry("Srbija", "RS");
            CreateCountry("Slovensko", "SK");
            CreateCountry("Slovenija", "SI");
            CreateCountry("España", "ES");
            CreateCountry("Sverige", "SE");
            CreateCountry("Switzerland", "CH");
            CreateCountry("Türkiye", "TR");
            CreateCountry("Ukraina", "UA");
            CreateCountry("United Kingdom", "GB");
            CreateCountry("United States of America", "US");
        }

        /// <summary>
        /// Inserts the country, then a default region with the same name, and returns the country
        /// so callers can add more regions.
        /// </summary>
        static Country CreateCountry(string name, string code)
        {
            Country country = new Country();
            country.Name = name;
            country.Code = code;
            ActiveRecordMediator<Country>.Create(country);
            CreateRegion(country.Id, name, string.Empty);

            return country;
        }

        /// <summary>
        /// Inserts one region under the given country id and returns it.
        /// </summary>
        static Region CreateRegion(int countryId, string name, string code)
        {
            Region r = new Region();

            r.CountryId = countryId;
            r.Name = name;
            r.Code = code;

            ActiveRecordMediator<Region>.Create(r);

            return r;
        }

        /// <summary>
        /// Every zone gets the same DST rule fields (start month 3, end month 10, week 5, day 0).
        /// Only the offset, delta and start time vary.
        /// </summary>
        static TimeZone CreateTimeZone(string name, string code, int utcOffset, int dstDelta, int dstTime)
        {
            TimeZone tz = new TimeZone();

            tz.Name = name;
            tz.Code = code;
            tz.UTCOffset = utcOffset;
            tz.DSTDelta = dstDelta;
            tz.DSTStartMonth = 3;
            tz.DSTStartWeek = 5;
            tz.DSTStartDay = 0;
            tz.DSTStartTime = dstTime;
            tz.DSTEndMonth = 10;
            tz.DSTEndWeek = 5;
            tz.DSTEndDay = 0;
            // The DST end time is the start time plus the delta. Example: CET gives 120 + 60 =
            // 180; FET gives 0 + 0 = 0.
            tz.DSTEndTime = dstTime + dstDelta;
                        
            ActiveRecordMediator<TimeZone>.Create(tz);

            return tz;
        }

        /// <summary>
        /// Creates each of the six system interval types that has no non-deleted interval yet, with
        /// names translated into DefaultLanguage.
        /// </summary>
        static void CheckTAIntervals()
        {
            log.Info("Checking required TA intervals...");

            if (!CheckRequiredInterval(IntervalTypes.SysError))
            {
                var sysError = CreateRequiredInterval(IntervalTypes.SysError, TranslatedStrings.Error);
                ActiveRecordMediator<Interval>.Create(sysError);
            }

            if (!CheckRequiredInterval(IntervalTypes.SysEntryExit))
            {
                var sysEntyExit = CreateRequiredInterval(IntervalTypes.SysEntryExit, TranslatedStrings.EntryExit);
                ActiveRecordMediator<Interval>.Create(sysEntyExit);
            }

            if (!CheckRequiredInterval(IntervalTypes.SysPrivate))
            {
                var sysPrivate = CreateRequiredInterval(IntervalTypes.SysPrivate, TranslatedStrings.Late);
                ActiveRecordMediator<Interval>.Create(sysPrivate);
            }

            if (!CheckRequiredInterval(IntervalTypes.SysOvertime))
            {
                var sysOvertime = CreateRequiredInterval(IntervalTypes.SysOvertime, TranslatedStrings.Overtime);
                ActiveRecordMediator<Interval>.Create(sysOvertime);
            }

            if (!CheckRequiredInterval(IntervalTypes.Undefined))
            {
                var undefined = CreateRequiredInterval(IntervalTypes.Undefined, TranslatedStrings.Undefined);
                ActiveRecordMediator<Interval>.Create(undefined);
            }

            if (!CheckRequiredInterval(IntervalTypes.SysLunchUndefined))
            {
                var lunchUndefined = CreateRequiredInterval(IntervalTypes.SysLunchUndefined, TranslatedStrings.LunchUndefined);
                ActiveRecordMediator<Interval>.Create(lunchUndefined);
            }
        }

        /// <summary>
        /// Tests for a non-deleted interval whose IntervalTypeId equals the enum value.
        /// </summary>
        static bool CheckRequiredInterval(IntervalTypes type)
        {
            ICriterion[] crit = new ICriterion[] {
                Restrictions.Eq("Deleted", false),
                Restrictions.Eq("IntervalTypeId", (int)type)
            };

            return ActiveRecordMediator<Interval>.Exists(crit);
        }

        /// <summary>
        /// Builds but does not save a system interval covering the whole day on every weekday and
        /// holidays. If building fails, it logs the error and returns null.
        /// </summary>
        static Interval CreateRequiredInterval(IntervalTypes type, TranslationKeyword nameKey)
        {
            try
            {
                log.Info("Create required time interval: " + nameKey.englishText 
                    + " Lang= " + DefaultLanguage + " Localized name = " + nameKey.Translate(DefaultLanguage) );
                
                // StartMin 0 and StopMin 1439 (1440 − 1) span minute 0 to the last minute of a
                // 24-hour day.
                Interval interval = new Interval()
                {
                    Type = type,
                    StartMin = 0,
                    StopMin = 1440-1,
                    system = true,
                    Name = nameKey.Translate(DefaultLanguage),
                    Memo = nameKey.Translate(DefaultLanguage),
                    Monday = true,
                    Tuesday = true,
                    Wednesday = true,
                    Thursday = true,
                    Friday = true,
                    Saturday = true,
                    Sunday = true,
                    Holiday = true
                };

                return interval;
            }
            catch (Exception ex)
            {
                log.Error("DomainInitializer Error: Create required Interval error:", ex);
                Console.WriteLine(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Creates each required statistic that has no non-deleted row with its alias. Some get
        /// CountOnlyOnce, CountInTimeCut, Overwrite or standby flags set on top of the defaults.
        /// </summary>
        static void CheckRequiredStatistics()
        {
            log.Info("Checking required TA statistics...");

            if (!CheckStatistic(StatAliasType.WorkTime_0001))
            {
                var statWorktime = CreateRequiredStatistic(StatAliasType.WorkTime_0001, "0001", TranslatedStrings.WorkTime, StatCalcType.WORK_HOURS_YES, "checkmark.png", "53AF37", true);
                statWorktime.CountOnlyOnce = true;
                statWorktime.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statWorktime);
            }

            if (!CheckStatistic(StatAliasType.NotPresent_E000))
            {
                var statNotPresent = CreateRequiredStatistic(StatAliasType.NotPresent_E000, "E000", TranslatedStrings.NotPresent, StatCalcType.WORK_HOURS_NO, "attention.png", "E86C75", true);
                statNotPresent.CountOnlyOnce = true;
                statNotPresent.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statNotPresent);
            }

            if (!CheckStatistic(StatAliasType.OnlyEntry_E001))
            {
                var statOnlyEntry = CreateRequiredStatistic(StatAliasType.OnlyEntry_E001, "E001", TranslatedStrings.OnlyEntry, StatCalcType.WORK_HOURS_NO, "onlyentry.png", "BEDDBA", true);
                statOnlyEntry.CountOnlyOnce = true;
                statOnlyEntry.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statOnlyEntry);
            }

            if (!CheckStatistic(StatAliasType.NoReturn_0003))
            {
                var statNoReturn = CreateRequiredStatistic(StatAliasType.NoReturn_0003, "0003", TranslatedStrings.NoReturn, StatCalcType.WORK_HOURS_YES, "noreturn.png", "E86C75", true);
                statNoReturn.CountOnlyOnce = true;
                statNoReturn.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statNoReturn);
            }

            if (!CheckStatistic(StatAliasType.Weekend))
            {
                var statWeekend = CreateRequiredStatistic(StatAliasType.Weekend, "----", TranslatedStrings.Weekend, StatCalcType.WORK_HOURS_YES, "weekend.png", "EEEEEE", true);
                statWeekend.CountOnlyOnce = true;
                statWeekend.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statWeekend);
            }

            if (!CheckStatistic(StatAliasType.Holiday_PR))
            {
                // The short names for holiday, leave, old leave and late are translated into
                // DefaultLanguage; the others use fixed codes.
                var statHoliday = CreateRequiredStatistic(StatAliasType.Holiday_PR, TranslationManager.Translate("dis_holl", "Hol" , DefaultLanguage ), TranslatedStrings.Holiday, StatCalcType.WORK_HOURS_MUST_PLUS, "holiday.png", "BEDDBA", true);
                // Holiday and leave statistics have Overwrite turned off, while the default from
                // CreateRequiredStatistic is on.
                statHoliday.Overwrite = false;
                statHoliday.CountOnlyOnce = true;
                statHoliday.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statHoliday);
            }

            if (!CheckStatistic(StatAliasType.Leave))
            {
                var statLeave = CreateRequiredStatistic(StatAliasType.Leave, TranslationManager.Translate("dis_leav", "Leav", DefaultLanguage), TranslatedStrings.Leave, StatCalcType.WORK_HOURS_HOLIDAY, "leave.png", "BEDDBA", true);
                statLeave.Overwrite = false;
                statLeave.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statLeave);
            }

            if (!CheckStatistic(StatAliasType.OldLeave))
            {
                var statLeave = CreateRequiredStatistic(StatAliasType.OldLeave, TranslationManager.Translate("dis_olea", "OldL", DefaultLanguage), TranslatedStrings.OldLeave, StatCalcType.WORK_HOURS_OLD_HOLIDAY, "oldleave.png", "BEDDBA", true);
                statLeave.Overwrite = false;
                statLeave.CountInTimeCut = true;
                ActiveRecordMediator<Statistic>.Create(statLeave);
            }

            if (!CheckStatistic(StatAliasType.SysPrivate))
            {
                // The late statistic counts real hours, is left out of the work obligation and
                // counts in standby.
                var statPrivate = CreateRequiredStatistic(StatAliasType.SysPrivate, TranslationManager.Translate("dis_lat", "Lat", DefaultLanguage ), TranslatedStrings.Late, StatCalcType.WORK_HOURS_YES, "late.png", "E86C75", true);
                statPrivate.HourCountMode = StatHoursCountType.Real;
                statPrivate.NotCountInWorkObligation = true;
                statPrivate.CountInStandby = true;
                ActiveRecordMediator<Statistic>.Create(statPrivate);
            }

            if (!CheckStatistic(StatAliasType.Error_E002))
            {
                var statError = CreateRequiredStatistic(StatAliasType.Error_E002, "E002", TranslatedStrings.Error, StatCalcType.WORK_HOURS_NO, "attention.png", "E86C75", true);
                statError.Overwrite = false;
                ActiveRecordMediator<Statistic>.Create(statError);
            }

            if (!CheckStatistic(StatAliasType.OnlyExit_E003))
            {
                var statError = CreateRequiredStatistic(StatAliasType.OnlyExit_E003, "E003", TranslatedStrings.OnlyExit, StatCalcType.WORK_HOURS_NO, "onlyentry.png", "E86C75", true);
                statError.Overwrite = false;
                ActiveRecordMediator<Statistic>.Create(statError);
            }
        }

        /// <summary>
        /// Tests for a non-deleted statistic with the alias.
        /// </summary>
        static bool CheckStatistic(StatAliasType sat)
        {
            ICriterion[] crit = new ICriterion[] {
                Restrictions.Eq("Alias", sat),
                Restrictions.Eq("Deleted", false)
            };

            return ActiveRecordMediator<Statistic>.Exists(crit);
        }

        /// <summary>
        /// Builds an unsaved statistic. Its counting flags come from the StatCalcSettings that
        /// StatCalcSettingsList returns for the calculation type, and the display flags default to
        /// shown, overwrite on and export off.
        /// </summary>
        static Statistic CreateRequiredStatistic(StatAliasType alias, string name, TranslationKeyword descriptionKey, StatCalcType sct, string iconName, string color, bool isSystem)
        {
            StatCalcSettings s = new StatCalcSettings();
            StatCalcSettingsList l = new StatCalcSettingsList();
            // GetSettingsByType fills the settings object through ref; the values below are copied
            // from it.
            l.GetSettingsByType(sct, ref s);

            log.Info("Create required statistic: " + descriptionKey.englishText);

            Statistic stat = new Statistic()
            {
                Alias = alias,
                Name = name,
                Description = descriptionKey.Translate(DefaultLanguage),
                StatCalcMode = sct,
                CountDrive = s.CountDrive,
                CountLeave = s.CountLeave,
                CountLunch = s.CountLunch,
                CountOldLeave = s.CountOldLeave,
                CountStatistic = s.CountStatistic,
                HourCountMode = s.SumMode,
                IsSumMinus = s.SumMinus,
                IsSaldoMinus = s.SaldoMinus,
                IconName = iconName,
                Color = color,
                isSystem = isSystem,
                Overwrite = true,
                ShowInOverview = true,
                ShowInMenus = true,
                Export = false,
                Print = 1,
            };

            return stat;
        }

        /// <summary>
        /// Creates keypad buttons for interval button numbers 1 to 128 that have no non-deleted
        /// KeypadButton yet.
        /// </summary>
        static void CheckKeypadButtons()
        {
            ICriterion[] criteria = new ICriterion[] {
                Restrictions.Eq("Deleted", false),
                Restrictions.Between("KeyCode", 1, 128),
            };

            KeypadButton[] buttons = ActiveRecordMediator<KeypadButton>.FindAll(criteria);
            // Key codes already used by non-deleted buttons in range 1 to 128; Distinct removes
            // repeats.
            int[] useIds = buttons.Select(button => button.KeyCode).Distinct().ToArray();

            // Selects non-deleted intervals whose Button is in range 1 to 128 and not in the used
            // list.
            criteria = new ICriterion[] {
                Restrictions.Eq("Deleted", false),
                Restrictions.Between("Button", 1, 128),
                Restrictions.Not(Restrictions.In("Button", useIds)),
            };

            // Groups the intervals by button number and keeps the last of each group. Example:
            // buttons 1 and 2 exist, and intervals have Button 2, 3 and 3; one button 3 is created
            // with the memo of the last interval that has 3.
            foreach (var button in ActiveRecordMediator<Interval>.FindAll(criteria).GroupBy(i => i.Button).Select(i => i.Last()))
            {
                ActiveRecordMediator<KeypadButton>.Save(new KeypadButton(button.Button, button.Memo));
            }
        }
    }
}
