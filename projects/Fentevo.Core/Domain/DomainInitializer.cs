/*
 * Runs application start-up against the database and seeds or repairs the data the rest of the
 * program expects. The constructor finds the database config, reads an optional database key from
 * a key file and initialises DBManager. It then loads the cached collections; the mobile build
 * stops there. On the desktop path it validates settings, fixes the default language and reads
 * licences into the static allLicenses list, then calls a fixed sequence of Check steps that
 * insert missing rows and repair broken links. Finally it reloads the collections. The static
 * fields DefaultLanguage, databaseEncryptionKey and allLicenses are shared by every helper, so
 * those helpers give meaningful results only after the constructor has filled them. The public
 * static migration methods use the same setting and mapping helpers.
 */
using Fentevo.DAL;
using Fentevo.Application.Services.DataTypes;
using Fentevo.CustomCryptoKeys;
using Fentevo.Domain.Shared;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.eVem;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using PelmeRia;

namespace Fentevo.Domain
{
    public partial class DomainInitializer
    {
        /// <summary>
        /// One static logger, named after the declaring type found by reflection, is shared by the
        /// constructor and every static helper in the class.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by the constructor. On the mobile path it is "en". On the desktop path it comes from
        /// initLanguage or "en", and is then replaced by the stored DefaultLanguage setting. Every
        /// translated name, statistic description and revision message in this class is produced in
        /// this language.
        /// </summary>
        static string DefaultLanguage;
        /// <summary>
        /// Starts as an empty array and is replaced only when the key file holds a key of type
        /// DatabaseKey. Whatever it holds is passed to DBManager.Init on both the mobile and the
        /// desktop path.
        /// </summary>
        static byte[] databaseEncryptionKey = [];

        /// <summary>
        /// Filled once per constructor run from the serials that Check().GetAllSerials returns.
        /// HaveLicense, CreateAccessRevisions and the LCD settings step read it. Code in this file
        /// only adds entries to it.
        /// </summary>
        private static List<Fentevo.Application.Services.DataTypes.LicenseDataObject> allLicenses = new List<Fentevo.Application.Services.DataTypes.LicenseDataObject>();

        /// <summary>
        /// recalculateDailySums is used only by CheckDatabase. isMobile selects the SQLite mobile
        /// engine and skips every step after the collections are loaded. initLanguage is only a
        /// fallback, because a stored DefaultLanguage setting wins over it.
        /// </summary>
        public DomainInitializer(string dbConfigfile, string encryptionFilename, string initLanguage, bool isMobile, Action<DateTime> recalculateDailySums)
        {
            // Paired with the OUT message at the end. The OUT message is not written when an
            // exception leaves the constructor.
            log.Debug("DomainInitializer IN");

            try
            {
                // The assembly that declares Domain.User is used twice: its folder gives the
                // default config location, and the assembly itself is passed to DBManager.Init.
                Assembly dalAss = Assembly.GetAssembly(typeof(Domain.User));

                // dbConfigfile - za celotno aplikacijo
                if (string.IsNullOrWhiteSpace(dbConfigfile))
                {
                    // A null, empty or whitespace-only dbConfigfile falls back to Database.config
                    // in the same folder as that assembly. JDirectory.SafePathCombine builds the
                    // full path.
                    string path = System.IO.Path.GetDirectoryName(dalAss.Location);
                    dbConfigfile = JDirectory.SafePathCombine(path, "Database.config");
                }

                // content of encryption file - za celotno aplikacijo
                if (!string.IsNullOrEmpty(encryptionFilename))
                {
                    // The key file is read only when a name is given. A null or empty key list
                    // leaves databaseEncryptionKey as the empty array.
                    List<FentevoCryptoKey> keys = KeysHandling.GetAllKeys(encryptionFilename);
                    if ((keys != null) && (keys.Count > 0))
                    {
                        // Only the first key of type DatabaseKey is used. Any other keys in the
                        // file are ignored here.
                        FentevoCryptoKey key = keys.FirstOrDefault(delegate (FentevoCryptoKey k) { return k.Type == KeyTypes.DatabaseKey; });
                        if (key != null)
                        {
                            // The key bytes are stored in the static field, so a later
                            // construction in the same process keeps this key unless its key file
                            // also supplies one.
                            databaseEncryptionKey = key.keyData;
                        }
                    }
                }


                //uspostavim databasa
                if (isMobile)
                {
                    // The mobile build uses the SQLite mobile engine and always uses English.
                    try { DBManager.Init(dbConfigfile, dalAss, databaseEncryptionKey, SupportedDatabases.SQLiteMobile); DefaultLanguage = "en"; }
                    catch (Exception) { throw; }
                }
                else
                {
                    // The desktop call passes no database kind, unlike the mobile call.
                    // CheckTrigger later reads the configured kind from
                    // DBManager.ConfiguredDbType.
                    DBManager.Init(dbConfigfile, dalAss, databaseEncryptionKey);
                }

                // The longer command timeout covers the checks and migrations below and is
                // reverted at the end of a successful run.
                DBManager.dbHelper.ExtendCommandTimeout();

                //incijaliziram kolekcije za hitrejsi dostop
                DbCollectionsInitializer.Init();

                // For Android and iOS Mobile app we don't need the rest of these SQLLite operations
                if (isMobile)
                    return;

                // The clock is read once, so CheckSettings, CheckDatabase and CheckTAUserStatuses
                // all compare against the same moment. For example, the LastCheckSettings value
                // written by CheckSettings equals the now that CheckTAUserStatuses uses for its
                // recalculation date.
                DateTime now = DateTime.Now;

                //preverim, ce manjkaja triggerji za unique index se ne podpira
                CheckTrigger();

                //preverim settingse, da se prepricam, da sem to ze naredil
                CheckSettings(now);

                // Only null selects the "en" fallback. Any non-null initLanguage is taken as
                // given, but both cases are only defaults for the stored setting read below.
                if (initLanguage != null)
                {
                    DefaultLanguage = initLanguage;
                }
                else
                {
                    // With initLanguage null and no DefaultLanguage setting stored, GetSetting
                    // below inserts "en" as the setting, so later starts read it from the
                    // database.
                    DefaultLanguage = "en";
                }

                //preberem jezik in ga uporabim za naslednje zadeve
                DefaultLanguage = GetSetting("DefaultLanguage", DefaultLanguage);

                //potrebuje da lahko checka license
                List<Setting> settings = SettingMap.SelectAll(false);
                // The licence check receives the settings as key/value pairs. This is the list
                // after CheckSettings has written LastCheckSettings and after DefaultLanguage has
                // possibly been seeded.
                List<pair> saveSettings = settings.Select(delegate (Setting s) { return new pair() { key = s.Key, value = s.Value }; }).ToList();

                // Licences are read from the settings, so this must follow CheckSettings and must
                // come before any step that checks licences.
                List<LicenseData> allSerials = new Check().GetAllSerials(saveSettings, true);
                // Each serial is copied field by field into a LicenseDataObject. Later code only
                // filters this list and never calls back into Check.
                foreach (LicenseData license in allSerials)
                {
                        // The object is built with its fully qualified type name, the same type
                        // that the allLicenses field holds.
                        LicenseDataObject l = new Fentevo.Application.Services.DataTypes.LicenseDataObject
                        {
                            Serial = license.serial,
                            SerialData = license.serialData,
                            ApplicationNumber = license.aNum,
                            ApplicationVersion = license.aVersion,
                            ApplicationName = license.appName,
                            ApplicationType = license.appType,
                            URL = license.url,
                            DatabaseNumber = license.dbNum,
                            LicenseNumber = license.lNum,
                            ValidTo = license.validTo,
                            ExpirationDate = license.expirationDate,
                            FirstActivation = license.firstActivation,
                            ItemsLimit = license.itemsLimit,
                            CanActivate = license.canActivate,
                            IsActivated = license.isActivated,
                            ActivationDateDifferentHardware = license.activationDateDifferentHardware,
                            IsCore = license.IsCore,
                            IsV10 = license.IsV10, // Fentevo 10.0
                            IsValid = license.IsValid
                        };
                        // Licences are appended, and nothing here checks whether an equal serial
                        // is already in the list.
                        allLicenses.Add(l);
                }

                //preverim bazo
                CheckDatabase(now, recalculateDailySums);

                //GUID
                CheckGUID();
                //Superadmin gesla
                CheckAdministrator();
                //Unikatna id-ja za uporabnike.
                CheckUserReferenceIds();
                //Tipi dogodkov
                CheckEventTypes();
                //Macros
                CheckRequiredMacros();
                // Macros come before regions and statistics. The fire and tamper macros need the
                // master macro, which is created first inside CheckRequiredMacros.
                CheckRegions();
                //User statuses
                CheckTAUserStatuses(now);

                //Time intervals
                CheckTAIntervals();
                //Required Statistics
                CheckRequiredStatistics();
                //Check Interval Statistics
                CheckIntervalStatistics();
                //Keypad buttons
                CheckKeypadButtons();
                //Departments
                CheckDepartments();
                //Check Intervals
                CheckIntervals();
                //Check Readers
                CheckReaders();
                //Check Places
                CheckPlaces();
                //Check TimetableIntervals
                CheckTimetableIntervals();
                // LCD line settings are seeded only when an application 5 or 6 licence is present.
                if (allLicenses.Any(l => l.ApplicationNumber == 5 || l.ApplicationNumber == 6)) {
                    // Lanserver or Scheduler
                    CheckLcdLineContentSettings();
                }

                // Reloads the cached collections so they include rows added or fixed above.
                DbCollectionsInitializer.Init();
                // Reached only when every step above succeeded, so the extended timeout applies to
                // the whole start-up sequence, including the second collections load.
                DBManager.dbHelper.RevertCommandTimeout();
            }
            catch (Exception exc)
            {
                // The full exception goes both to the log and to the console, which shows the
                // error when no log appender is configured.
                log.Error("DomainInitializer Error", exc);
                System.Console.WriteLine(exc.ToString());
                // Any failure is logged and rethrown, so startup fails. The command timeout is not
                // reverted on this path.
                throw;
            }

            // Written only on the desktop success path. The mobile path returns earlier without
            // this message.
            log.Debug("DomainInitializer OUT");
        }

        /// <summary>
        /// The shortest overload has no object, so it records object id 0 with trace type
        /// ServiceInternal and master id 0.
        /// </summary>
        private static int SaveTraceMessage(LogLevels logLevel, string message, Exception exception = null)
        {
            return SaveTraceMessage(logLevel, message, 0, exception);
        }
        /// <summary>
        /// An object id without a master still uses ServiceInternal and master id 0.
        /// </summary>
        private static int SaveTraceMessage(LogLevels logLevel, string message, int objectId, Exception exception = null)
        {
            return SaveTraceMessage(logLevel, message, objectId, ServiceTraceTypes.ServiceInternal, 0, exception);
        }
        /// <summary>
        /// Passing a master id switches the trace type to ObjectRelated. CheckTAUserStatuses uses
        /// this form to attach each deleted status to one summary trace.
        /// </summary>
        private static int SaveTraceMessage(LogLevels logLevel, string message, int objectId, int masterId, Exception exception = null)
        {
            return SaveTraceMessage(logLevel, message, objectId, ServiceTraceTypes.ObjectRelated, masterId, exception);
        }

        /// <summary>
        /// Every overload ends here. The message is logged at the requested level and also stored
        /// as a SystemTrace row.
        /// </summary>
        private static int SaveTraceMessage(LogLevels logLevel, string message, int objectId, ServiceTraceTypes traceType, int masterId, Exception exception)
        {
            // The log level only affects the log4net call. The stored trace always carries the
            // action SystemFailure, whatever the level.
            Log(logLevel, message, exception);
            // Time is read from the clock here, not passed in, so each trace row has its own
            // timestamp.
            var systemTrace = new SystemTrace
            {
                TraceAction = SystemTraceAction.SystemFailure,
                Time = DateTime.Now,
                Message = message,
                ObjectId = objectId,
                TraceType = traceType,
                MasterId = masterId
            };
            // The value returned by SystemTraceMap.Insert is passed back, and callers use it as
            // the master id for follow-up traces.
            return SystemTraceMap.Insert(systemTrace);
        }

        /// <summary>
        /// Creates an administrator notification for a message code and returns the insert result,
        /// or 0 when an open notification already exists.
        /// </summary>
        private static int Notify(NotificationMessages messageCode)
        {
            // An unconfirmed notification with the same code suppresses a new one, so repeated
            // starts create at most one open notification per code.
            List<Notification> notifications = NotificationMap.SelectAllWhere("WHERE Confirmed = 0 AND MessageCode = " + ((int)messageCode).ToString(), null);
            if (notifications.Count > 0)
            {
                return 0;
            }

            // Logged only when a notification is actually created, not when it is suppressed.
            Log(LogLevels.Info, "Creating notification: " + messageCode.ToString());

            // Recipient is always Administrator. Confirmed is not set here, so the duplicate check
            // above depends on how new rows store that column.
            var notification = new Notification
            {
                RecipientType = ServiceCallerTypes.Administrator,
                TimeGenerated = DateTime.Now,
                MessageCode = messageCode
            };
            // The caller gets the insert result. The callers in this file ignore it.
            return NotificationMap.Insert(notification);
        }

        /// <summary>
        /// Maps the application's LogLevels onto log4net methods. Any level not listed, including
        /// an unknown value, falls through to Debug.
        /// </summary>
        private static void Log(LogLevels logLevel, string message, Exception exception = null)
        {
            // The exception is passed to every log4net call even when it is null, so the same path
            // serves calls with and without an exception.
            switch (logLevel)
            {
                case LogLevels.Fatal:
                    log.Fatal(message, exception);
                    break;
                case LogLevels.Error:
                    log.Error(message, exception);
                    break;
                case LogLevels.Warning:
                    log.Warn(message, exception);
                    break;
                case LogLevels.Info:
                    log.Info(message, exception);
                    break;
                default:
                    log.Debug(message, exception);
                    break;
            }
        }

        /// <summary>
        /// Reads the value of the newest live setting row for a key, or null when no live row
        /// exists. The key column is codekskey and is bound as a parameter.
        /// </summary>
        static string GetSetting(string key)
        {
            List<DbMapParameter> parameters = new List<DbMapParameter>
            {
                new DbMapParameter() { Name = "codekskey", ParamType = DbType.String, Value = key }
            };

            // With several live rows for a key, the highest Id wins.
            Setting setting = SettingMap.SelectOneWhere("where codekskey=:codekskey AND Deleted = 0 ORDER BY Id DESC", parameters);

            // A row that exists but has a null Value also yields null, so the caller cannot tell
            // that case from a missing row.
            return (setting == null) ? null : setting.Value;
        }

        /// <summary>
        /// Returns the stored value, or inserts the default and returns it. Callers use it both to
        /// read configuration and to seed keys, as CheckGUID and the LCD line step do.
        /// </summary>
        static string GetSetting(string key, string defaultValue)
        {
            // value stays equal to defaultValue. It is only returned on the insert path, because
            // the found value is returned directly.
            string value = defaultValue;
            // A missing key is inserted with the default, so this read also seeds the setting.
            string the_Setting = GetSetting(key);

            if (the_Setting != null)
            {
                return the_Setting;
            }

            // A seeded setting gets an empty ExtendedValue, whereas SetSetting leaves
            // ExtendedValue untouched when it inserts.
            Setting s = new Setting
            {
                Key = key,
                Value = defaultValue,
                ExtendedValue = ""
            };

            // The insert is not guarded against a concurrent insert of the same key. CheckSettings
            // aborts start-up if duplicate keys ever appear.
            SettingMap.Insert(s);
            return value;
        }

        /// <summary>
        /// Writes a value to the newest live row for the key, or inserts a new row when none
        /// exists. The returned string is the value written in both cases.
        /// </summary>
        static string SetSetting(string key, string value)
        {
            List<DbMapParameter> parameters = new List<DbMapParameter>();
            parameters.Add(new DbMapParameter() { Name = "codekskey", ParamType = DbType.String, Value = key });

            // Uses the same query as GetSetting, so reads and writes always address the same row
            // when a key has several live rows.
            Setting setting = SettingMap.SelectOneWhere("where codekskey=:codekskey AND Deleted = 0 ORDER BY Id DESC", parameters);

            if (setting == null)
            {
                // A new setting only gets Key and Value. ExtendedValue keeps whatever default the
                // Setting type gives it.
                setting = new Setting();

                setting.Key = key;
                setting.Value = value;

                SettingMap.Insert(setting);

                return value;
            }

            // Only Value changes on an existing row. Other columns, such as ExtendedValue, are
            // left as they are.
            setting.Value = value;
            SettingMap.Update(setting);
            return setting.Value;
        }

        /// <summary>
        /// Removes every row whose key matches and returns the result of DeleteAllWhere.
        /// </summary>
        static int DeleteSetting(string key)
        {
            List<DbMapParameter> parameters = new List<DbMapParameter>();
            parameters.Add(new DbMapParameter() { Name = "codekskey", ParamType = DbType.String, Value = key });

            // Deleted-flag rows are removed as well, because the filter is on the key only.
            return SettingMap.DeleteAllWhere("WHERE codekskey = :codekskey", parameters);
        }

        /// <summary>
        /// Answers whether a usable licence exists for an application number. It reads only
        /// allLicenses, so it returns false for every number until the constructor has filled that
        /// list.
        /// </summary>
        static bool HaveLicense(int aNum, int itemsLimit = 0)
        {
            bool ret = allLicenses.Any(delegate (LicenseDataObject d)
            {
                // Only valid v10 licences with application version 2 or higher count, and each
                // must also pass the item limit check. A limit of 0 is passed by default.
                return d.IsV10 && d.IsValid && d.ApplicationVersion >= 2 && d.ApplicationNumber == aNum && d.CheckItemsLimit(itemsLimit);
            });

            // For example, with one licence of ApplicationNumber 5, version 2, IsV10 and IsValid
            // both true and an item limit that passes, HaveLicense(5) is true. The same licence
            // with version 1 gives false.
            return ret;
        }

        /// <summary>
        /// Builds the access revision history. Each group and user without a revision gets an
        /// initial revision, and existing accesses and memberships are moved onto it. Users with
        /// work obligation history also get one revision per history day and a snapshot dated
        /// today. No transaction is opened here, so each insert and update commits on its own
        /// terms.
        /// </summary>
        public static void CreateAccessRevisions(DateTime now)
        {
            // Today's date stamps the snapshot revisions. The initial revisions use
            // AccessRevision.InitialRevisionDate instead.
            DateTime today = DateTime.Today;
            // The three messages are translated once into DefaultLanguage before any revision is
            // written. The end-of-attendance message is translated inside the day loop instead.
            string initialRevisionMessage = TranslationManager.Translate("ac_initial_revision", "Initial revision", DefaultLanguage);
            string snapshotMessage = TranslationManager.Translate("ac_snapshot_prior_to_upgrade", "Snapshot prior to upgrade", DefaultLanguage);
            string userGroupChangeMessage = TranslationManager.Translate("ac_user_group_change", "User group change", DefaultLanguage);

            // Revisions are enabled only with an application 5 licence. The setting is rewritten
            // on every call either way.
            bool editAccess = allLicenses.Any(l => l.ApplicationNumber == 5);
            if(editAccess)
            {
                SetSetting("EnableAccessRevisions", "true");
                log.Debug("Enabled access revisions.");
            }
            else
            {
                SetSetting("EnableAccessRevisions", "false");
                log.Debug("Disabled access revisions.");
            }

            log.Debug($"Gathering access revision data for {today.ToString()}...");
            // Every table is loaded once up front. All matching below is done in memory against
            // these lists, so rows inserted during the run are not in them.
            List<AccessesCollection> accessGroups = AccessesCollectionMap.SelectAll(false);
            List<UserAccessGroup> userAccessGroups = UserAccessGroupMap.SelectAll(false);
            List<Access> accesses = AccessMap.SelectAll(false);
            List<User> users = UserMap.SelectAll(false);
            List<UserCard> userCards = UserCardMap.SelectAll(false);
            List<WorkObligationHistory> workObligationHistories = WorkObligationHistoryMap.SelectAll();
            // Existing revisions decide who is skipped. Group revisions carry UserId 0 and user
            // revisions carry GroupId 0, and both sets are built from every revision row.
            List<AccessRevision> revisions = AccessRevisionMap.SelectAll();
            HashSet<int> revisionedUserIds = new HashSet<int>(revisions.Select(r => r.UserId));
            HashSet<int> revisionedGroupIds = new HashSet<int>(revisions.Select(r => r.GroupId));
            log.Debug("Creating access revisions...");

            // Groups and users that already have any revision are skipped, so a repeated call adds
            // nothing for them.
            foreach (AccessesCollection group in accessGroups.Where(g => !revisionedGroupIds.Contains(g.Id)))
            {
                log.Debug($"Creating access revision for group {group.Name} [{group.Id.ToString()}]...");

                // Non-standard groups get timetable 0 in their initial revision.
                int timetableId = 0;
                // Only standard groups carry a timetable into the initial revision. Other types
                // get 0.
                if (group.Type == AccessCollectionType.Standard)
                {
                    timetableId = group.TimetableId;
                }

                // A group revision has UserId 0 and only carries the group id and the optional
                // timetable. Calendar, region and shift are all 0.
                AccessRevision newRevision = new AccessRevision
                {
                    GroupId = group.Id,
                    UserId = 0,
                    TimetableId = timetableId,
                    CalendarId = 0,
                    RegionId = 0,
                    ShiftId = 0,
                    RevisionDate = AccessRevision.InitialRevisionDate,
                    RevisionMessage = initialRevisionMessage
                };
                // The group's existing accesses are relinked through newRevision.Id as it stands
                // after the insert.
                AccessRevisionMap.Insert(newRevision);

                // The access rows are updated in place, not copied, so they now belong to the
                // initial revision of their group.
                foreach (Access access in accesses.Where(a => a.AccessGroup == group.Id))
                {
                    access.AccessRevisionId = newRevision.Id;
                    AccessMap.Update(access);
                }
            }


            // Users are handled independently of groups, so a user whose groups already had
            // revisions still gets an initial user revision.
            foreach (User user in users.Where(u => !revisionedUserIds.Contains(u.Id)))
            {
                log.Debug($"Creating access revision for user {user.LastAndFirstName} [{user.Id.ToString()}]...");

                // A user revision copies the user's calendar, while group, timetable, region and
                // shift stay 0.
                AccessRevision newRevision = new AccessRevision
                {
                    GroupId = 0,
                    UserId = user.Id,
                    TimetableId = 0,
                    CalendarId = user.CalendarId,
                    RegionId = 0,
                    ShiftId = 0,
                    RevisionDate = AccessRevision.InitialRevisionDate,
                    RevisionMessage = initialRevisionMessage
                };
                // The user's direct accesses, group rows and extra cards below are all tied to
                // this revision's id.
                AccessRevisionMap.Insert(newRevision);

                // The array is kept because the snapshot step later clones the same accesses.
                var userAccesses = accesses.Where(a => (a.UserId == user.Id)).ToArray();
                foreach (Access access in userAccesses)
                {
                    access.AccessRevisionId = newRevision.Id;
                    AccessMap.Update(access);
                }

                // The user's existing group rows are rewritten in place and reused by the card and
                // snapshot steps.
                var userGroups = userAccessGroups.Where(g => g.Uid == user.Id).ToArray();
                foreach (UserAccessGroup userGroup in userGroups)
                {
                    // Main-card group rows take the user's current card number.
                    userGroup.CardNumber = user.Card;
                    userGroup.AccessRevisionId = newRevision.Id;
                    UserAccessGroupMap.Update(userGroup);
                }

                // Extra cards never change their own row here. They only produce new
                // UserAccessGroup rows through AddUserAccessGroup.
                var otherCards = userCards.Where(c => c.UserId == user.Id).ToArray();
                foreach (UserCard userCard in otherCards)
                {
                    // A card without its own group inherits every main group of the user.
                    if(userCard.AccessGroupId == 0)
                    {
                        foreach(var userGroup in userGroups)
                        {
                            // For example, a user in groups 3 and 7 with an extra card whose
                            // AccessGroupId is 0 gets two new rows for that card, one for group 3
                            // and one for group 7.
                            AddUserAccessGroup(user.Id, userGroup.Aid, userCard.Card, newRevision.Id);
                        }
                    } else {
                        // A card with its own group gets exactly one row for that group, whatever
                        // main groups the user has.
                        AddUserAccessGroup(user.Id, userCard.AccessGroupId, userCard.Card, newRevision.Id);
                    }
                }

                // Users without any history get only the initial revision, with no day revisions
                // and no snapshot.
                if(workObligationHistories.Any(h => h.UserId == user.Id))
                {
                    // The histories are grouped per start day in ascending day order. Inside each
                    // day they keep ascending Id order, so LastOrDefault below picks the newest
                    // entry of each type for that day. One revision is written per distinct start
                    // day.
                    var orderedHistories = workObligationHistories.Where(h => h.UserId == user.Id).OrderBy(h => h.Id).GroupBy(h => h.startDay).OrderBy(h => h.Key);
                    // lastWoId is carried across days, so a day with no UserPast or UserFuture
                    // entry keeps the group from the previous day.
                    var lastWoId = 0;
                    // Worked example. Day 1 holds Past (Id 3, WOId 7) and day 2 holds Now (Id 5,
                    // WOId 9): day 1 gives group 7 with calendar 0, and day 2 keeps group 7 with
                    // calendar 9. A day 3 holding only Future (Id 8) resets the group to 0, giving
                    // calendar 0, the end message and no group rows.
                    foreach (var historiesPerDay in orderedHistories)
                    {
                        // Each of the three lookups takes the entry with the highest Id of that
                        // type for the day, because the group keeps ascending Id order.
                        var lastUserNow = historiesPerDay.LastOrDefault(h => h.Type == WOHistoryType.UserNow);
                        var lastUserPast = historiesPerDay.LastOrDefault(h => h.Type == WOHistoryType.UserPast);
                        var lastUserFuture = historiesPerDay.LastOrDefault(h => h.Type == WOHistoryType.UserFuture);
                        // The calendar is decided afresh for every day and is not carried over,
                        // unlike lastWoId.
                        var newRevisionCalendarId = 0;

                        // A UserFuture entry on the day resets the carried group to 0. The
                        // UserPast check below can still set it again if its Id is newer. For
                        // example, Past (Id 10, WOId 4) followed by Future (Id 12) leaves 0, while
                        // Future (Id 12) followed by Past (Id 15, WOId 4) leaves 4.
                        if (lastUserFuture != null)
                        {
                            // The reset happens before the Past check, so an older Future entry
                            // cannot override a newer Past entry on the same day.
                            lastWoId = 0;
                        }

                        if (lastUserPast != null && (lastUserFuture == null || lastUserFuture.Id < lastUserPast.Id))
                        {
                            // WOId of the UserPast entry is the group carried into this and later
                            // days.
                            lastWoId = lastUserPast.WOId;
                        }

                        // UserNow sets the revision calendar only when it is newer than both the
                        // day's UserPast and UserFuture entries. Otherwise the calendar stays 0.
                        if (lastUserNow != null && (lastUserFuture == null || lastUserFuture.Id < lastUserNow.Id) && (lastUserPast == null || lastUserPast.Id < lastUserNow.Id))
                        {
                            // WOId of the UserNow entry becomes the calendar of this day's
                            // revision only.
                            newRevisionCalendarId = lastUserNow.WOId;
                        }

                        // The message depends only on the carried group, not on the calendar
                        // chosen for the day.
                        string messageForRevision;
                        // A carried group of 0 means the user has no group from this day on, so
                        // the revision is labelled as the end of time attendance instead of a
                        // group change.
                        if (lastWoId > 0)
                        {
                            messageForRevision = userGroupChangeMessage;
                        }
                        else
                        {
                            // Translated on each such day rather than once, using the current
                            // DefaultLanguage.
                            messageForRevision = TranslationManager.Translate("ta_time_attendance_end", "Time attendance end", DefaultLanguage);
                        }

                        // Like the initial user revision, only the user and calendar are set, and
                        // the revision is dated at the start of the history day.
                        AccessRevision historyRevision = new AccessRevision
                        {
                            GroupId = 0,
                            UserId = user.Id,
                            TimetableId = 0,
                            CalendarId = newRevisionCalendarId,
                            RegionId = 0,
                            ShiftId = 0,
                            RevisionDate = historiesPerDay.Key.Date,
                            RevisionMessage = messageForRevision
                        };
                        // The revision is written even when the carried group is 0, so each day
                        // still appears in the history.
                        AccessRevisionMap.Insert(historyRevision);
                        // Group rows are written only while a group is carried. Days after a reset
                        // keep only the bare revision row.
                        if (lastWoId > 0)
                        {
                            //Insert user group stats
                            AddUserAccessGroup(user.Id, lastWoId, user.Card, historyRevision.Id);
                            // Cards with their own group keep it. Cards with group 0 follow the
                            // group carried for the day, the same way they follow the main card.
                            foreach (var card in otherCards)
                            {
                                // Each card's group is worked out per day, because lastWoId can
                                // change from one day to the next.
                                int groupId = card.AccessGroupId;
                                if (card.AccessGroupId == 0)
                                {
                                    groupId = lastWoId;
                                }

                                // The main card's row was added just before, so every card of the
                                // user has a row for this day.
                                AddUserAccessGroup(user.Id, groupId, card.Card, historyRevision.Id);
                            }
                        }
                    }
                    
                    //Insert userGroups and userCards from the current user access information
                    AccessRevision snapshotRevision = new AccessRevision
                    {
                        GroupId = 0,
                        UserId = user.Id,
                        TimetableId = 0,
                        CalendarId = user.CalendarId,
                        RegionId = 0,
                        ShiftId = 0,
                        RevisionDate = today,
                        RevisionMessage = snapshotMessage
                    };
                    // The snapshot records the user's access state as it was loaded at the start
                    // of this method, under today's date.
                    AccessRevisionMap.Insert(snapshotRevision);
                    foreach (Access access in userAccesses)
                    {
                        // Accesses are cloned and inserted as new rows. The originals stay linked
                        // to the initial revision.
                        Access newAccess = access.Clone();
                        newAccess.AccessRevisionId = snapshotRevision.Id;
                        AccessMap.Insert(newAccess);
                    }
                    foreach (UserAccessGroup userGroup in userGroups)
                    {
                        // Group rows are also cloned. The clone takes the user's current main card
                        // number, like the in-place rewrite earlier.
                        UserAccessGroup newGroup = userGroup.Clone();
                        newGroup.CardNumber = user.Card;
                        newGroup.AccessRevisionId = snapshotRevision.Id;
                        UserAccessGroupMap.Insert(newGroup);
                    }
                    // Extra cards follow the same rule as in the initial revision: group 0 means
                    // every main group, otherwise the card's own group.
                    foreach (UserCard card in otherCards)
                    {
                        if (card.AccessGroupId == 0)
                        {
                            foreach (var group in userGroups)
                            {
                                AddUserAccessGroup(user.Id, group.Aid, card.Card, snapshotRevision.Id);
                            }
                        }
                        else
                        {
                            AddUserAccessGroup(user.Id, card.AccessGroupId, card.Card, snapshotRevision.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Migrates database level 11. Each live standard group is split by controller type into
        /// new groups, memberships and card groups move to the new groups, and DatabaseCheckerLevel
        /// is raised. Everything runs in one transaction at the given isolation level.
        /// </summary>
        public static void SplitSingleGroupToMultiple(IsolationLevel isolationLevel)
        {
            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction(isolationLevel))
            {
                try
                {
                    // Any work obligation history at all keeps every original group from being
                    // deleted.
                    bool haveWorkObligationHistory = WorkObligationHistoryMap.Count(string.Empty, null) > 0;
                    // Groups are loaded with the flag set to true, and Deleted is tested
                    // explicitly both in the split loop and in the member loop.
                    List<AccessesCollection> groups = AccessesCollectionMap.SelectAll(true);
                    List<Access> allAccesses = AccessMap.SelectAll(false);
                    List<Place> allPlaces = PlaceMap.SelectAll(true);

                    // Maps an old group id to its new groups. Only groups that produced at least
                    // one new group are added, and the member and card steps use it.
                    Dictionary<int, List<AccessesCollection>> groupsByOldGroup = new Dictionary<int, List<AccessesCollection>>();

                    // Only live groups of type Standard are split. Other group types keep their
                    // accesses and members unchanged.
                    foreach (AccessesCollection group in groups.Where(g => !g.Deleted && g.Type == AccessCollectionType.Standard))
                    {
                        log.Info($"Splitting up group [{group.Id.ToString()}] {group.Name}...");
                        // The three targets are reset per group, so every old group gets its own
                        // KM, RC and AC groups.
                        AccessesCollection groupAc = null;
                        AccessesCollection groupKm = null;
                        AccessesCollection groupRc = null;

                        List<AccessesCollection> splitUpGroups = new List<AccessesCollection>();
                        // Each access moves to one new group chosen by the controller type of its
                        // place. A new group is created only the first time a type is met, so a
                        // group yields at most three new groups: KM, RC and AC.
                        foreach (Access access in allAccesses.Where(a => a.AccessGroup == group.Id))
                        {
                            // Places are matched in memory, including deleted ones, which is why a
                            // deleted place is detected and skipped below.
                            Place place = allPlaces.FirstOrDefault(p => p.Id == access.Place);
                            if (place == null)
                            {
                                log.Warn($"Access id={access.Id.ToString()}, location id={access.Place.ToString()} does not exist.");
                                continue;
                            }

                            if (place.Deleted)
                            {
                                log.Warn($"Access id={access.Id.ToString()}, location [{place.Id.ToString()}] {place.Name} is deleted.");
                                continue;
                            }

                            // Time-attendance places are not split. Their accesses keep the
                            // original group, which also prevents the original group from being
                            // deleted.
                            if (place.isTimeAttendance)
                            {
                                continue;
                            }

                            // Worked example. For a group "Main" with one access on a Populus
                            // place and one on a place whose chain is incomplete, the Populus
                            // access moves to "Main RC" and the other to "Main AC". No KM group is
                            // created.
                            switch (GetControllerType(place))
                            {
                                case ControllerType.Warmon:
                                case ControllerType.V9Populus:
                                case ControllerType.DotNetFTE:
                                    if (groupKm == null)
                                    {
                                        groupKm = new AccessesCollection();
                                        groupKm.Type = AccessCollectionType.Elevator;
                                        groupKm.Name = group.Name + " KM";
                                        AccessesCollectionMap.Insert(groupKm);
                                        splitUpGroups.Add(groupKm);
                                    }
                                    // The in-memory access now points to the new group, which the
                                    // deletion check below relies on.
                                    access.AccessGroup = groupKm.Id;
                                    break;
                                // Only Populus goes to the remote-control group. V9Populus is
                                // handled by the elevator branch above.
                                case ControllerType.Populus:
                                    if (groupRc == null)
                                    {
                                        groupRc = new AccessesCollection();
                                        groupRc.Type = AccessCollectionType.RemoteControl;
                                        groupRc.Name = group.Name + " RC";
                                        AccessesCollectionMap.Insert(groupRc);
                                        splitUpGroups.Add(groupRc);
                                    }
                                    access.AccessGroup = groupRc.Id;
                                    break;
                                // Every other type goes to the access group, including None from
                                // an incomplete place chain.
                                default:
                                    if (groupAc == null)
                                    {
                                        groupAc = new AccessesCollection();
                                        groupAc.Type = AccessCollectionType.Access;
                                        groupAc.Name = group.Name + " AC";
                                        AccessesCollectionMap.Insert(groupAc);
                                        splitUpGroups.Add(groupAc);
                                    }
                                    access.AccessGroup = groupAc.Id;
                                    break;
                            }

                            log.Info($"Saving access id={access.Id.ToString()} for group [{group.Id.ToString()}] {group.Name} on location [{place.Id.ToString()}] {place.Name}...");
                            // Each moved access is saved at once inside the transaction, so a
                            // later failure rolls these updates back too.
                            AccessMap.Update(access);
                        }

                        // A group with no movable access is left untouched and gets no entry in
                        // the map, so its members and cards are not remapped.
                        if (splitUpGroups.Count > 0)
                        {
                            // allAccesses was changed in memory by the loop above, so this finds
                            // only the accesses that were skipped: missing or deleted place, or
                            // time-attendance place. If any remain, or any work obligation history
                            // exists, the old group is kept.
                            if (!haveWorkObligationHistory && !allAccesses.Any(a => a.AccessGroup == group.Id))
                            {
                                log.Info($"Deleting group [{group.Id.ToString()}] {group.Name}...");
                                // The flag is set on the object held in groups, so the member loop
                                // below already sees the group as deleted in this run.
                                group.Deleted = true;
                                AccessesCollectionMap.Update(group);
                            }
                            
                            // The split groups are ordered by type. A secondary card then receives
                            // the first of them, which is the lowest type value, not necessarily
                            // the group its accesses went to.
                            groupsByOldGroup.Add(group.Id, splitUpGroups.OrderBy(g => g.Type).ToList());
                            log.Info($"Split up group [{group.Id.ToString()}] {group.Name} to {string.Join(", ", splitUpGroups.Select(g => $"[{g.Id.ToString()}] {g.Name}"))}.");
                        }
                    }

                    // Users and memberships are loaded after the split, but the rows inserted in
                    // the member loop below are not in these lists.
                    List<User> allUsers = UserMap.SelectAll(false);
                    List<UserAccessGroup> allUserGroups = UserAccessGroupMap.SelectAll(false);
                    // Only live cards with a group are considered. Cards with group 0 are
                    // untouched.
                    List<UserCard> allUserCards = UserCardMap.SelectAllWhere("WHERE Deleted = 0 AND AccessGroupId > 0", null);
                    foreach (User user in allUsers)
                    {
                        // Memberships are processed per user so that the card check below can see
                        // how many main groups the user has.
                        List<UserAccessGroup> userGroups = allUserGroups.FindAll(g => g.Uid == user.Id);
                        foreach(UserAccessGroup userGroup in userGroups)
                        {
                            // Looked up in the groups loaded before the split, so only the old
                            // groups are found here. Memberships that point to an unknown id are
                            // marked deleted.
                            AccessesCollection group = groups.FirstOrDefault(g => g.Id == userGroup.Aid);
                            if (group == null)
                            {
                                log.Warn($"Removing user [{user.Id.ToString()}] {user.LastAndFirstName} from group id={userGroup.Aid.ToString()}, group does not exist...");
                                userGroup.Deleted = true;
                                UserAccessGroupMap.Update(userGroup);
                                continue;
                            }
                            
                            // A deleted group is still looked up in the split map below. Its
                            // members are marked deleted but also get rows in the new groups if
                            // the group was split in this run.
                            if (group.Deleted)
                            {
                                log.Warn($"Removing user [{user.Id.ToString()}] {user.LastAndFirstName} from group [{group.Id.ToString()}] {group.Name}, group is deleted...");
                                userGroup.Deleted = true;
                                UserAccessGroupMap.Update(userGroup);
                            }

                            List<AccessesCollection> splitUpGroups;
                            // Every split group gets a copy of the membership. It keeps the card
                            // number and revision id of the old row, and the old row itself stays
                            // unless the group was deleted.
                            if (groupsByOldGroup.TryGetValue(group.Id, out splitUpGroups))
                            {
                                foreach (AccessesCollection splitUpGroup in splitUpGroups)
                                {
                                    log.Info($"Adding user [{user.Id.ToString()}] {user.LastAndFirstName} to group [{splitUpGroup.Id.ToString()}] {splitUpGroup.Name}...");
                                    UserAccessGroup newGroup = new UserAccessGroup();
                                    newGroup.Uid = user.Id;
                                    newGroup.Aid = splitUpGroup.Id;
                                    newGroup.CardNumber = userGroup.CardNumber;
                                    newGroup.AccessRevisionId = userGroup.AccessRevisionId;
                                    UserAccessGroupMap.Insert(newGroup);
                                }
                            }
                        }
                        
                        // Only cards from the filtered load are handled, so deleted cards and
                        // cards without a group are never changed.
                        foreach (UserCard userCard in allUserCards.Where(c => c.UserId == user.Id))
                        {
                            // A card whose group equals the user's only main group is redundant,
                            // so its group is cleared and it is not mapped to the split groups.
                            if(userCard.AccessGroupId > 0 && userGroups.Count == 1 && userGroups.First().Aid == userCard.AccessGroupId)
                            {
                                log.Warn($"Removing user [{user.Id.ToString()}] {user.LastAndFirstName} from group id={userCard.AccessGroupId.ToString()} for card {userCard.Card}, group is already set on main card...");
                                userCard.AccessGroupId = 0;
                                UserCardMap.Update(userCard);
                                continue;
                            }

                            // The card's group is looked up among the old groups. A card that
                            // points to a missing group loses its group.
                            AccessesCollection group = groups.FirstOrDefault(g => g.Id == userCard.AccessGroupId);
                            if (group == null)
                            {
                                log.Warn($"Removing user [{user.Id.ToString()}] {user.LastAndFirstName} from group id={userCard.AccessGroupId.ToString()} for card {userCard.Card}, group does not exist...");
                                userCard.AccessGroupId = 0;
                                UserCardMap.Update(userCard);
                                continue;
                            }

                            // A card in a deleted group has its group cleared, but it falls
                            // through, so it may still be moved to a split group below.
                            if (group.Deleted)
                            {
                                log.Warn($"Removing user [{user.Id.ToString()}] {user.LastAndFirstName} from group [{group.Id.ToString()}] {group.Name} for card {userCard.Card}, group is deleted...");
                                userCard.AccessGroupId = 0;
                                UserCardMap.Update(userCard);
                            }

                            List<AccessesCollection> splitUpGroups;
                            if (groupsByOldGroup.TryGetValue(group.Id, out splitUpGroups))
                            {
                                // A card keeps a single group, so it is set to the first split
                                // group by type order. For example, with KM and AC split groups,
                                // the card gets whichever has the lower type value.
                                AccessesCollection splitUpGroup = splitUpGroups.FirstOrDefault();
                                log.Info($"Adding user [{user.Id.ToString()}] {user.LastAndFirstName} to group [{splitUpGroup.Id.ToString()}] {splitUpGroup.Name} for card {userCard.Card}...");
                                userCard.AccessGroupId = splitUpGroup.Id;
                                UserCardMap.Update(userCard);
                            }
                        }
                    }

                    // GetSetting with a default inserts "0" when the key is missing, so the level
                    // row always exists before SetSetting runs.
                    int currentLevel;
                    // If parsing fails, currentLevel stays 0 and the level is still written as 11.
                    if (!int.TryParse(GetSetting("DatabaseCheckerLevel", "0"), out currentLevel))
                    {
                        log.Error("Failed to get current database level");
                    }

                    //Moraš pazit na to, da se ta checker lahko pokliče večkrat!
                    //nastavi se 0 in ta funkcija se izvede vsakič, ko admin popravi nivo.
                    if (currentLevel < 11)
                    {
                        // The level is only raised. A stored level of 11 or higher is left as it
                        // is.
                        SetSetting("DatabaseCheckerLevel", "11");
                    }

                    // Everything above runs in one transaction. Any failure rolls back all the
                    // splits and the level change.
                    it.Commit();
                    log.Info($"Updated database to level 11");
                }
                catch (Exception exception)
                {
                    // Rollback undoes the splits, the membership changes and the level write
                    // together. The exception is then rethrown to the caller.
                    it.Rollback();
                    log.Error($"Failed to update database to level 11, updating user groups", exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Shortcut that grants Allow on a department, passing its id as text as the object id.
        /// </summary>
        private static void AddUserRight(List<UserRight> rights, int userId, int departmentId, AdminRight.ObjectTypeEnum type)
        {
            AddUserRight(rights, userId, departmentId.ToString(), type, AdminRight.ActionsEnum.Allow);
        }

        /// <summary>
        /// Inserts one user right unless the given list already holds an identical one.
        /// </summary>
        private static void AddUserRight(List<UserRight> rights, int userId, string objectId, AdminRight.ObjectTypeEnum objectType, AdminRight.ActionsEnum action)
        {
            // The right is skipped if the in-memory list already holds the same user, object, type
            // and action. Inserted rights are not added to the list, so the caller's list decides
            // duplicates.
            if (rights.Any(r => r.UserId == userId && r.ObjectId == objectId && r.ObjectType == objectType && r.Action == action)) return;

            UserRight right = new UserRight();
            right.UserId = userId;
            right.ObjectId = objectId;
            right.ObjectType = objectType;
            right.Action = action;
            UserRightMap.Insert(right);
        }

        /// <summary>
        /// Inserts one membership row for a card and revision without any duplicate check. The
        /// callers in CreateAccessRevisions and the split rely on their own loops to avoid repeats.
        /// </summary>
        private static void AddUserAccessGroup(int userId, int groupId, string cardNumber, int revisionId)
        {
            UserAccessGroupMap.Insert(new UserAccessGroup() { Uid = userId, Aid = groupId, CardNumber = cardNumber, AccessRevisionId = revisionId });
        }

        /// <summary>
        /// Public entry for renumbering every user reference id. The whole renumbering and the
        /// LastUserReferenceId setting commit or roll back together.
        /// </summary>
        public static void ResetUserReferenceIds()
        {
            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    CreateUserReferenceIds();
                    it.Commit();
                    log.Info("Successfully reset UserReferenceIds.");
                }
                catch (Exception exception)
                {
                    it.Rollback();
                    log.Error("Failed to reset UserReferenceIds.", exception);
                    // The failure is logged and rethrown, so the caller sees the error after the
                    // rollback.
                    throw;
                }
            }
        }

        /// <summary>
        /// Overwrites every existing reference id, duplicates included, so after a reset the ids
        /// are unique by construction.
        /// </summary>
        private static void CreateUserReferenceIds()
        {
            // References are numbered in one sequence, users first and then cards, deleted rows
            // included. For example, 3 users and 2 cards give 1..5, and LastUserReferenceId
            // becomes 5.
            int lastUserReferenceId = 0;
            List<User> users = UserMap.SelectAll(true);
            List<UserCard> cards = UserCardMap.SelectAll(true);

            log.Debug("Creating UserReferenceId for users.");
            foreach (User user in users)
            {
                // Pre-increment makes the first id 1, so 0 is never assigned.
                user.UserReferenceId = ++lastUserReferenceId;
                UserMap.Update(user);
            }

            log.Debug("Creating UserReferenceId for user cards.");
            foreach (UserCard card in cards)
            {
                card.UserReferenceId = ++lastUserReferenceId;
                UserCardMap.Update(card);
            }

            // Stores the last number used, so new users or cards can continue from there.
            SetSetting("LastUserReferenceId", lastUserReferenceId.ToString());
        }
        /// <summary>
        /// Rewrites out-of-range values in a boolean column. The table and column names are placed
        /// into the SQL text, and only the new value is bound as a parameter.
        /// </summary>
        private static void FixBooleanFields(string table, string column, bool? defaultValue)
        {
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                // Only values outside 0 and 1 are rewritten. NULL is left as it is, and a null
                // default writes NULL.
                cmd.CommandText = $"UPDATE {table} SET {column} = :defaultValue WHERE {column} NOT IN (0, 1) AND {column} IS NOT NULL";
                var param = cmd.CreateParameter();
                param.ParameterName = "defaultValue";
                param.DbType = DbType.Boolean;
                param.Value = defaultValue;
                cmd.Parameters.Add(param);
                // Runs outside any transaction opened here, so it joins whatever transaction is
                // current on dbHelper, if any.
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Follows place, reader, controller and communication, loading each from the database on
        /// every call, and returns the controller type or None.
        /// </summary>
        private static ControllerType GetControllerType(Place place)
        {
            // The chain place → reader → controller → communication must be complete and
            // undeleted. Any gap yields None, which the split treats as an ordinary access group.
            if (place.ConnectedReader == 0)
            {
                log.Warn($"Location [{place.Id.ToString()}] {place.Name} is not connected to a reader.");
                return ControllerType.None;
            }
            
            Reader reader = ReaderMap.Select(place.ConnectedReader);
            if (reader == null)
            {
                log.Warn($"Locations [{place.Id.ToString()}] {place.Name} connected reader id={place.ConnectedReader.ToString()} does not exist.");
                return ControllerType.None;
            }
            
            if (reader.Deleted)
            {
                log.Warn($"Locations [{place.Id.ToString()}] {place.Name} connected reader [{reader.Id.ToString()}] {reader.Name} is deleted.");
                return ControllerType.None;
            }

            // The reader's Parent is used as the controller id, and the controller's Parent as the
            // communication id.
            Controller controller = ControllerMap.Select(reader.Parent);
            if (controller == null)
            {
                log.Warn($"Readers [{reader.Id.ToString()}] {reader.Name} parent controller id={reader.Parent.ToString()} does not exist.");
                return ControllerType.None;
            }
            
            if (controller.Deleted)
            {
                log.Warn($"Readers [{reader.Id.ToString()}] {reader.Name} parent controller [{controller.Id.ToString()}] {controller.Name} is deleted.");
                return ControllerType.None;
            }

            Communication communication = CommunicationMap.Select(controller.Parent);
            if (communication == null)
            {
                log.Warn($"Controllers [{controller.Id.ToString()}] {controller.Name} parent communication id={controller.Parent.ToString()} does not exist.");
                return ControllerType.None;
            }
            
            if (communication.Deleted)
            {
                log.Warn($"Controllers [{controller.Id.ToString()}] {controller.Name} parent communication [{communication.Id.ToString()}] {communication.Name} is deleted.");
                return ControllerType.None;
            }

            // The communication is only checked for existence and deletion. The result is always
            // the controller's own type.
            return controller.Type;
        }

        private static void RenameEBolStatistic(List<EBolReasonStatistic> reasons, Statistic statistic)
        {
            // A statistic is renamed only if an absence reason of the matching kind uses it in the
            // matching slot: StatId for employer-paid, Extended1StatId1 for up to 90,
            // Extended1StatId2 for over 90. Descriptions are compared exactly, trailing space
            // included.
            switch (statistic.Description)
            {
                case "Bolezen do 30":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.Bolezen && r.StatId == statistic.Id))
                        RenameStatistic(statistic, "Bolezen v breme delodajalca");
                    break;
                case "Bolezen do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.Bolezen && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Bolezen v breme ZZZS do 90");
                    break;
                case "Bolezen nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.Bolezen && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Bolezen v breme ZZZS nad 90");
                    break;
                case "Pošk. izven dela do 30":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaIzvenDela && r.StatId == statistic.Id))
                        RenameStatistic(statistic, "Pošk. izven dela v breme delodajalca");
                    break;
                case "Pošk. izven dela do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaIzvenDela && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. izven dela v breme ZZZS do 90");
                    break;
                case "Pošk. izven dela nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaIzvenDela && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. izven dela v breme ZZZS nad 90");
                    break;
                case "Poklicna bolezen do 30":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoklicnaBolezen && r.StatId == statistic.Id))
                        RenameStatistic(statistic, "Poklicna bolezen v breme delodajalca");
                    break;
                case "Poklicna bolezen do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoklicnaBolezen && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Poklicna bolezen v breme ZZZS do 90");
                    break;
                case "Poklicna bolezen nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoklicnaBolezen && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Poklicna bolezen v breme ZZZS nad 90");
                    break;
                case "Pošk. pri delu do 30":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPriDelu && r.StatId == statistic.Id))
                        RenameStatistic(statistic, "Pošk. pri delu v breme delodajalca");
                    break;
                case "Pošk. pri delu do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPriDelu && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. pri delu v breme ZZZS do 90");
                    break;
                case "Pošk. pri delu nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPriDelu && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. pri delu v breme ZZZS nad 90");
                    break;
                case "Pošk. po 3. osebi izven dela do 30":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPo3Osebi && r.StatId == statistic.Id))
                        RenameStatistic(statistic, "Pošk. po 3. osebi izven dela v breme delodajalca");
                    break;
                case "Pošk. po 3. osebi izven dela do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPo3Osebi && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. po 3. osebi izven dela v breme ZZZS do 90");
                    break;
                case "Pošk. po 3. osebi izven dela nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPo3Osebi && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. po 3. osebi izven dela v breme ZZZS nad 90");
                    break;
                case "Nega do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.NegaClana && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Nega v breme ZZZS do 90");
                    break;
                case "Nega nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.NegaClana && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Nega v breme ZZZS nad 90");
                    break;
                case "Transplantacija do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.TransplantacijaDarovalca && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Transplantacija v breme ZZZS do 90");
                    break;
                case "Transplantacija nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.TransplantacijaDarovalca && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Transplantacija v breme ZZZS nad 90");
                    break;
                case "Izolacija do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.KarantenaZaradiKuge && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Izolacija v breme ZZZS do 90");
                    break;
                case "Izolacija nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.KarantenaZaradiKuge && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Izolacija v breme ZZZS nad 90");
                    break;
                case "Spremstvo do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.SpremstvoClana && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Spremstvo v breme ZZZS do 90");
                    break;
                case "Spremstvo nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.SpremstvoClana && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Spremstvo v breme ZZZS nad 90");
                    break;
                case "Uspos. za rehab. otroka do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.UsposabljanjeZaRehUOtroka && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Uspos. za rehab. otroka v breme ZZZS do 90");
                    break;
                case "Uspos. za rehab. otroka nad 90 ":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.UsposabljanjeZaRehUOtroka && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Uspos. za rehab. otroka v breme ZZZS nad 90");
                    break;
                case "Pošk. pri aktiv. iz 18.čl.zak. do 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPriAktivZak && r.Extended1StatId1 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. pri aktiv. iz 18.čl.zak. v breme ZZZS do 90");
                    break;
                case "Pošk. pri aktiv. iz 18.čl.zak. nad 90":
                    if (reasons.Any(r => r.Reason == RazlogiZadrzanosti.PoskodbaPriAktivZak && r.Extended1StatId2 == statistic.Id))
                        RenameStatistic(statistic, "Pošk. pri aktiv. iz 18.čl.zak. v breme ZZZS nad 90");
                    break;
            }
        }

        /// <summary>
        /// Changes the passed statistic object in memory and saves it at once, so the caller's list
        /// reflects the new description.
        /// </summary>
        private static void RenameStatistic(Statistic statistic, string description)
        {
            statistic.Description = description;
            StatisticMap.Update(statistic);
        }

        /// <summary>
        /// Derives a timetable's type from its flags and, failing those, from its intervals.
        /// </summary>
        private static Timetable.TimetableType GetTimetableType(Timetable timetable)
        {
            // Flags take precedence in this order: shift planning, lunch, reservation.
            if (timetable.ShiftPlanning)
            {
                return Timetable.TimetableType.ShiftPlanning;
            }

            if (timetable.isLunchTimetable)
            {
                return Timetable.TimetableType.LunchTimetable;
            }

            if (timetable.isReservationTimetable)
            {
                return Timetable.TimetableType.Reservation;
            }

            // Intervals are read through FentevoObjectCollection rather than through the maps used
            // in the rest of the file.
            List<TimetableInterval> timetableIntervals = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", timetable.Id);
            foreach (TimetableInterval ti in timetableIntervals)
            {
                Interval interval = FentevoObjectCollection<Interval>.GetIfSet(ti.IntervalId);
                // An interval missing from the collection also makes the timetable a work-time
                // schedule. A timetable with no intervals is AllPresent.
                if (interval?.Type != IntervalTypes.IntervalTypeAllPresent)
                {
                    // The first interval that is not AllPresent decides the result, so one such
                    // interval is enough to make the whole timetable ScheduleWorkTime.
                    return Timetable.TimetableType.ScheduleWorkTime;
                }
            }

            return Timetable.TimetableType.AllPresent;
        }

        /// <summary>
        /// Keeps the worktimes uniqueness trigger in place on SQLite. It drops two trigger names
        /// and creates worktimes_UniqueStartDayMaster1, all inside one transaction.
        /// </summary>
        static void CheckTrigger()
        {
            // Triggers are managed only for SQLite. Other databases skip this step.
            if (DBManager.ConfiguredDbType == SupportedDatabases.SQLite)
            {
                log.Info("Checking Trigger...");
                using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // IF EXISTS makes the drop harmless when the trigger is absent, so this
                        // step can run on every start.
                        using (var sqlCmd = DBManager.dbHelper.CreateCommand())
                        {
                            // The older trigger names are dropped first so that only the
                            // master-only trigger remains.
                            string query = String.Join("\n",
                                "DROP TRIGGER IF EXISTS worktimes_UniqueStartDay");

                            sqlCmd.CommandText = query;
                            sqlCmd.ExecuteNonQuery();
                        }

                        using (var sqlCmd = DBManager.dbHelper.CreateCommand())
                        {
                            string query = String.Join("\n",
                                "DROP TRIGGER IF EXISTS worktimes_UniqueStartDayMaster");

                            sqlCmd.CommandText = query;
                            sqlCmd.ExecuteNonQuery();
                        }
                        // IF NOT EXISTS leaves an existing trigger of the same name in place, so
                        // its body is not replaced by this text.
                        using (var sqlCmd = DBManager.dbHelper.CreateCommand())
                        {
                            // The trigger rejects inserting a second master row for the same user
                            // and start day. Non-master rows are never checked.
                            string query = String.Join("\n",
                                "CREATE TRIGGER IF NOT EXISTS worktimes_UniqueStartDayMaster1",
                                "BEFORE INSERT ON worktimes BEGIN",
                                "    SELECT CASE",
                                "        WHEN NEW.master=1 THEN",
                                "            (",
                                "             SELECT ",
                                "             CASE",
                                "               WHEN ((SELECT w.Id FROM worktimes w WHERE w.UserId=NEW.UserId and w.startDay=NEW.startDay and w.master=1) ",
                                "               IS NOT NULL)",
                                "               THEN RAISE(ABORT, 'StartDay already in database.')",
                                "             END",
                                "            )",
                                "        END;",
                                "    END;");

                            sqlCmd.CommandText = query;
                            sqlCmd.ExecuteNonQuery();
                        }
                        // All three statements commit together. On failure none of them is kept,
                        // and the catch below lets start-up continue.
                        it.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A trigger failure is logged and startup continues without the trigger.
                        it.Rollback();
                        log.Error("DomainInitializer Error creating (SQLite) worktimes_UniqueStartDayMaster1 trigger", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Aborts start-up on duplicate setting keys, unparsable timestamps or timestamps in the
        /// future, and otherwise records this start in LastCheckSettings. The checks and the write
        /// share one transaction.
        /// </summary>
        private static void CheckSettings(DateTime now)
        {
            Log(LogLevels.Info, "Checking Settings...");

            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // All settings are loaded with the flag set to true, so the duplicate check
                    // also covers rows that the key lookups elsewhere skip.
                    List<Setting> settings = SettingMap.SelectAll(true);
                    // The first row of each key is kept in the list and the extra rows are
                    // reported. Any duplicate aborts startup before a setting is written.
                    List<Setting> duplicated = settings.GroupBy(s => s.Key).Where(g => g.Count() > 1).SelectMany(g => g.Skip(1)).ToList();
                    if (duplicated.Count > 0)
                    {
                        foreach (Setting duplicateSetting in duplicated)
                        {
                            Log(LogLevels.Fatal, $"Duplicated setting found: {duplicateSetting.Key} [{duplicateSetting.Id.ToString()}]");
                        }
                        // All duplicates are logged before the throw, so one start reports every
                        // extra row.
                        throw new FentevoException("Duplicated settings found.");
                    }

                    // LastCheckSettings defaults to now, so a missing setting passes the future
                    // check. The other two default to MinValue and pass it as well.
                    DateTime lastCheckSettings = now;
                    DateTime lastNewDay = DateTime.MinValue;
                    DateTime lastNightWorkNewDay = DateTime.MinValue;
                    foreach (Setting setting in settings)
                    {
                        switch (setting.Key)
                        {
                            case "LastCheckSettings":
                                // For example, a stored value of "abc" throws here, and the whole
                                // start fails with the key and value in the message.
                                if (!DateTime.TryParse(setting.Value, out lastCheckSettings)) throw new FentevoException($"Failed to parse setting {setting.Key} value {setting.Value}.");
                                break;
                            case "LastNewDay":
                                if (!DateTime.TryParse(setting.Value, out lastNewDay)) throw new FentevoException($"Failed to parse setting {setting.Key} value {setting.Value}.");
                                break;
                            case "LastNightWorkNewDay":
                                if (!DateTime.TryParse(setting.Value, out lastNightWorkNewDay)) throw new FentevoException($"Failed to parse setting {setting.Key} value {setting.Value}.");
                                break;
                        }
                    }
                    // A stored timestamp later than the current clock aborts startup and rolls
                    // back, so LastCheckSettings is not advanced.
                    if (lastCheckSettings > now) throw new FentevoException($"Setting LastCheckSettings is set to a future time.");
                    if (lastNewDay > now) throw new FentevoException($"Setting LastNewDay is set to a future time.");
                    if (lastNightWorkNewDay > now) throw new FentevoException($"Setting LastNightWorkNewDay is set to a future time.");

                    // "s" gives the sortable ISO form, for example 2024-03-05T14:07:00, which
                    // DateTime.TryParse reads back on the next start.
                    SetSetting("LastCheckSettings", now.ToString("s"));

                    // Reached only when every check passed, so LastCheckSettings is never updated
                    // on a rejected start.
                    it.Commit();
                }
                catch (FentevoException)
                {
                    it.Rollback();
                    throw;
                }
                catch (Exception ex)
                {
                    // Unexpected errors are logged as Fatal here, then rethrown so the constructor
                    // logs them again and stops start-up.
                    it.Rollback();
                    Log(LogLevels.Fatal, "Failed to check Settings", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// A new GUID is generated on every call but is stored only on the first start. The stored
        /// value is kept afterwards.
        /// </summary>
        static void CheckGUID()
        {
            string guid = Guid.NewGuid().ToString();
            // GetSetting with a default inserts only when the key is absent, so the GUID is
            // generated once and stays stable across starts.
            GetSetting("SystemGUID", guid);
        }

        /// <summary>
        /// Guarantees a way to sign in. With no administrators a default super administrator is
        /// created, and with exactly one it is promoted to super administrator. With two or more
        /// nothing changes.
        /// </summary>
        static void CheckAdministrator()
        {
            List<Administrator> all_administrator = AdministratorMap.SelectAll(false);
            if (all_administrator != null && all_administrator.Count == 0)
            {
                Administrator a = new Administrator();

                a.Lastname = "Admin";
                a.Name = "Admin";
                a.Username = "admin";
                // The default password hash depends on the SystemGUID setting, so CheckGUID must
                // run before this. If it has not run, this call stores a fresh GUID itself.
                a.Password = Hashing.SHA256Hash(GetSetting("SystemGUID", Guid.NewGuid().ToString()) + "adminadmin");
                // The default administrator's language is whatever DefaultLanguage holds at this
                // point of start-up.
                a.Language = DefaultLanguage;
                a.SuperHero = true;
                a.Created = DateTime.Now;
                a.LastLogin = DateTime.Now;

                AdministratorMap.Insert(a);

                log.Info("Default admin created!");
                // Also printed to the console, so the creation shows even when logging is not
                // configured.
                System.Console.WriteLine("Default admin created!");
            }
            else if (all_administrator.Count == 1)
            {
                // Only the single-administrator case is promoted, so an installation with several
                // administrators may have none with SuperHero set.
                if (!all_administrator[0].SuperHero)
                {
                    all_administrator[0].SuperHero = true;
                    AdministratorMap.Update(all_administrator[0]);
                }
            }
        }

        /// <summary>
        /// Reports duplicate user reference ids across users and cards. It writes error logs and
        /// one notification but changes no user or card rows.
        /// </summary>
        static void CheckUserReferenceIds()
        {
            Log(LogLevels.Info, "Checking UserReferenceIds...");

            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // Rows are loaded with the flag set to true, the same way
                    // CreateUserReferenceIds loads them, so both see the same set of rows.
                    List<User> users = UserMap.SelectAll(true);
                    List<UserCard> userCards = UserCardMap.SelectAll(true);
                    List<int> allUserReferenceIds = new List<int>();
                    allUserReferenceIds.AddRange(users.Select(u => u.UserReferenceId));
                    allUserReferenceIds.AddRange(userCards.Select(c => c.UserReferenceId));
                    // Ids are compared across users and cards together, so a user and a card
                    // sharing an id count as a duplicate. Duplicates are only reported and
                    // notified, not repaired.
                    HashSet<int> duplicatedUserReferenceIds = new HashSet<int>(allUserReferenceIds.GroupBy(id => id).Where(g => g.Count() > 1).Select(g => g.Key));
                    if (duplicatedUserReferenceIds.Count > 0)
                    {
                        Log(LogLevels.Error, "Duplicated user reference ids found.");

                        // Every user that holds a duplicated id is logged. For example, user id 12
                        // and a card id 12 are both listed.
                        foreach (User user in users.Where(u => duplicatedUserReferenceIds.Contains(u.UserReferenceId)))
                        {
                            string name = user.ToString();
                            Log(LogLevels.Error, $"Duplicated user reference id: {name} ({user.UserReferenceId.ToString()}, {user.CardProtected})");
                        }

                        foreach (UserCard userCard in userCards.Where(c => duplicatedUserReferenceIds.Contains(c.UserReferenceId)))
                        {
                            // A card whose user is not in the list is named by its user id in
                            // brackets.
                            var name = users.FirstOrDefault(u => u.Id == userCard.UserId)?.ToString() ?? $"[{userCard.UserId.ToString()}]";
                            Log(LogLevels.Error, $"Duplicated user reference id: {name} ({userCard.UserReferenceId.ToString()}, {userCard.CardProtected})");
                        }

                        // One notification covers all duplicates. Notify suppresses it while an
                        // earlier one with this code is still unconfirmed.
                        Notify(NotificationMessages.MsgReferenceIds);
                    }

                    // The commit covers the notification insert made above.
                    it.Commit();
                }
                catch (Exception ex)
                {
                    it.Rollback();
                    Log(LogLevels.Fatal, "Failed to check UserReferenceIds", ex);
                    // Any failure here stops start-up, unlike the interval, reader and place
                    // checks, which only log.
                    throw;
                }
            }
        }

        /// <summary>
        /// Synchronises the built-in event types by code. Missing codes are inserted and existing
        /// ones get their keyword and Append refreshed. The cached event numbers are then
        /// refreshed.
        /// </summary>
        private static void CheckEventTypes()
        {
            log.Info("Checking event types table...");

            CheckEventType(new EventType("Entry granted", 1, false, "mm_entry_granted", ""));
            // Each call queries the table separately, so the order of these lines does not matter
            // for the result.
            CheckEventType(new EventType("Exit granted", 2, false, "mm_exit_granted", ""));
            CheckEventType(new EventType("Pass granted", 3, false, "takit_pass_granted", ""));
            CheckEventType(new EventType("Automatic function on", 4, true, "csm_automatic_function_on", ""));
            CheckEventType(new EventType("Automatic function off", 5, true, "csm_automatic_function_off", ""));
            CheckEventType(new EventType("Power off", 6, true, "csm_pwr_off", ""));
            CheckEventType(new EventType("Power on", 7, true, "csm_pwr_on", ""));
            CheckEventType(new EventType("Card removed", 8, true, "csm_card_removed", ""));
            CheckEventType(new EventType("Wrong 3pro card", 9, true, "csm_crd_unprot", ""));
            CheckEventType(new EventType("Error", 13, true, "mm_error", ""));
            CheckEventType(new EventType("Path Error", 14, true, "csm_path_error", ""));
            CheckEventType(new EventType("CardX", 16, true, "txt_cardx", ""));
            CheckEventType(new EventType("Break", 17, true, "mm_break_in", ""));
            CheckEventType(new EventType("Empty event flash write", 18, false, "csm_evEmpEvent", ""));
            // Code 19 is the event used by both tamper macros.
            CheckEventType(new EventType("Tamper", 19, true, "csm_tamper", ""));
            CheckEventType(new EventType("Reset", 20, true, "csm_reset", ""));
            CheckEventType(new EventType("DC on", 22, true, "csm_dc_on", ""));
            CheckEventType(new EventType("DC off", 23, true, "csm_dc_off", ""));
            CheckEventType(new EventType("BAT off", 24, true, "csm_bat_off", ""));
            CheckEventType(new EventType("Link", 25, false, "csm_link", ""));
            CheckEventType(new EventType("Push button", 27, true, "csm_sensor", ""));
            CheckEventType(new EventType("Global APB entry", 28, false, "csm_global_apb_entry", ""));
            CheckEventType(new EventType("Global APB exit", 29, false, "csm_global_apb_exit", ""));
            CheckEventType(new EventType("Communication break", 32, false, "csm_comm_break", ""));
            CheckEventType(new EventType("Paper Low", 33, true, "csm_paper_low", ""));
            CheckEventType(new EventType("Printer Error", 34, true, "csm_printer_error", ""));
            // Code 35 is the event that the fire macro created by CreateFireMacro uses as its
            // EventId.
            CheckEventType(new EventType("Fire", 35, true, "csm_fire", ""));
            CheckEventType(new EventType("Overload", 36, true, "csm_overload", ""));
            CheckEventType(new EventType("Blocked", 37, true, "csm_blocked", ""));
            CheckEventType(new EventType("Wrong card identification type", 38, true, "csm_wrong_card_ident", ""));
            CheckEventType(new EventType("Counter is 0 - no pass", 40, true, "csm_counter_0_no_pass", ""));
            CheckEventType(new EventType("Trap reader error", 39, true, "csm_trap_reader_error", ""));
            CheckEventType(new EventType("Expired", 41, true, "csm_event_type_expired", ""));
            CheckEventType(new EventType("Value variable to low", 42, false, "csm_value_variable_low", ""));
            CheckEventType(new EventType("Lost", 43, true, "csm_lost", ""));
            CheckEventType(new EventType("Exit after allowed time on entry", 44, true, "csm_evExitError", ""));
            CheckEventType(new EventType("Firmware write error", 45, true, "csm_evWriteFlash", ""));
            CheckEventType(new EventType("dxb event defined in card", 46, false, "csm_evDxb", ""));
            CheckEventType(new EventType("Break end", 47, true, "csm_brake_in_end", ""));
            CheckEventType(new EventType("Key manager unauthorized pull out", 48, false, "csm_unauthorised_pullout", ""));
            CheckEventType(new EventType("Brake in end", 49, true, "csm_brake_in_end", ""));
            CheckEventType(new EventType("Drawer opened", 50, false, "csm_drawer_opened", ""));
            CheckEventType(new EventType("Drawer closed", 51, false, "csm_drawer_closed", ""));
            CheckEventType(new EventType("Key inserted", 52, false, "csm_key_inserted", ""));
            CheckEventType(new EventType("Key out", 53, false, "csm_key_out", ""));
            CheckEventType(new EventType("Key in", 54, false, "csm_key_in_plc", ""));
            CheckEventType(new EventType("Key out", 55, false, "csm_key_out_plc", ""));
            // ShowInMonitor is set only on the object passed in. CheckEventType copies it to the
            // database only when it inserts, so an existing row keeps its own setting.
            EventType eventType = new EventType("Status: Key in", 56, false, "csm_status_key_in", "");
            eventType.ShowInMonitor = false;
            CheckEventType(eventType);
            eventType = new EventType("Status: Key out", 57, false, "csm_status_key_out", "");
            eventType.ShowInMonitor = false;
            CheckEventType(eventType);
            CheckEventType(new EventType("Doorswitch on", 58, false, "csm_evDsOn", ""));
            CheckEventType(new EventType("Doorswitch off", 59, false, "csm_evDsOff", ""));
            CheckEventType(new EventType("No exit registration", 60, true, "csm_evNoExitReg", ""));
            eventType = new EventType("Com 9 wrong roll", 61, true, "csm_evV9attack", "");
            eventType.ShowInMonitor = false;
            CheckEventType(eventType);
            CheckEventType(new EventType("Card inserted", 62, true, "csm_card_inserted", ""));
            CheckEventType(new EventType("Anti passback auto clear", 63, true, "csm_apb_autoclear", ""));
            CheckEventType(new EventType("3PRO key on card changed", 64, false, false, "csm_3pro_key_on_card_changed", ""));
            CheckEventType(new EventType("3PRO key on card change failed", 65, false, false, "csm_3pro_key_on_card_change_failed", ""));
            CheckEventType(new EventType("Too many wrong PINs", 66, false, false, "csm_too_many_wrong_pins", ""));
            CheckEventType(new EventType("Primary power off", 67, false, false, "csm_primary_power_off", ""));
            CheckEventType(new EventType("Primary power on", 68, false, false, "csm_primary_power_on", ""));
            CheckEventType(new EventType("Battery absent", 69, false, false, "csm_batt_absent", ""));
            CheckEventType(new EventType("Offline command executed", 70, false, false, "csm_offline_command_executed", ""));
            CheckEventType(new EventType("Offline command dequeued", 71, false, false, "csm_offline_command_dequeued", ""));
            CheckEventType(new EventType("Offline command error", 72, false, false, "csm_offline_command_error", ""));
            CheckEventType(new EventType("Trap inside check error", 73, true, "csm_trap_inside_check_error", ""));
            CheckEventType(new EventType("Communication lost with reader", 74, false, false, "csm_comm_lost_with_reader", ""));
            CheckEventType(new EventType("Execute function", 75, false, false, "hw_execute_function", ""));
            // These three entries take their codes from EventId constants instead of literal
            // numbers.
            CheckEventType(new EventType("IO sensor change", EventId.IoSensor, false, false, "hw_io_changed", ""));
            CheckEventType(new EventType("Alarm", EventId.Alarm, false, false, "hw_ev_alarm", ""));
            CheckEventType(new EventType("Alarm state changed", EventId.AlarmStateChangedByCoreApp, false, false, "hw_ev_firealarm", ""));
            CheckEventType(new EventType("User did not open the door", 79, true, "csm_door_not_opened", ""));
            CheckEventType(new EventType("Temperature", 80, true, "csm_temperature", ""));
            CheckEventType(new EventType("Voltage", 81, true, "csm_voltage", ""));
            CheckEventType(new EventType("Current", 82, true, "csm_current", ""));
            CheckEventType(new EventType("Controller memory is 90% full", 83, true, "csm_memory_full", ""));
            CheckEventType(new EventType("Configuration lost – factory defaults loaded", 84, true, "csm_factory_defaults", ""));
            CheckEventType(new EventType("Overheating", 85, true, "csm_overheating", ""));
            CheckEventType(new EventType("Cleaning", 86, true, "ev_Cleaning", ""));
            CheckEventType(new EventType("Do not disturb", 87, true, "ev_DoNotDisturb", ""));
            CheckEventType(new EventType("Cleaning end", 88, true, "ev_CleaningEnd", ""));
            CheckEventType(new EventType("Do not disturb end", 89, true, "ev_DoNotDisturbEnd", ""));
            CheckEventType(new EventType("Door opened (100)", 100, false, false, "csm_door_opened_100", ""));
            CheckEventType(new EventType("Door closed (101)", 101, false, false, "csm_door_closed_101", ""));
            CheckEventType(new EventType("Manual open (102)", 102, true, false, "csm_manual_open_102", ""));
            CheckEventType(new EventType("Manual lock (103)", 103, true, false, "csm_manual_lock_103", ""));
            CheckEventType(new EventType("Manual unlock (104)", 104, true, false, "csm_manual_unlock_104", ""));
            CheckEventType(new EventType("Manual toggle (105)", 105, true, false, "csm_manual_toggle_105", ""));
            CheckEventType(new EventType("Manual enable (106)", 106, true, false, "csm_manual_enable_106", ""));
            CheckEventType(new EventType("Manual disable (107)", 107, true, false, "csm_manual_disable_107", ""));
            CheckEventType(new EventType("Manual unblock (108)", 108, true, false, "csm_manual_unblock_108", ""));
            CheckEventType(new EventType("Manual reset counters (109)", 109, true, false, "csm_manual_reset_counters_109", ""));
            // Code 111 is the event that the face temperature alarm macro listens for.
            CheckEventType(new EventType("Face mask alarm", 110, true, true, "csm_face_mask_alarm", ""));
            CheckEventType(new EventType("Face temperature alarm", 111, true, true, "csm_face_temp_alarm", ""));
            CheckEventType(new EventType("Face temperature Ok", 112, true, true, "csm_face_temp_ok", ""));
            CheckEventType(new EventType("Scale trap weight Ok", 113, true, true, "csm_scale_trap_weight_ok", ""));
            CheckEventType(new EventType("Scale trap weight error", 114, true, true, "csm_scale_trap_weight_error", ""));
            CheckEventType(new EventType("Scale trap error", 115, true, true, "csm_scale_trap_error", ""));
            CheckEventType(new EventType("Scale trap state timeout", 116, true, true, "csm_trap_state_timeout", ""));
            CheckEventType(new EventType("Communication lost with controller", 117, false, false, "csm_comm_lost_with_controller", ""));
            CheckEventType(new EventType("Communication with controller reestablished", 118, false, false, "csm_comm_reestablished_with_controller", ""));
            // Refreshes the cached event numbers after the table has been synchronised.
            EventNumbers.Refresh();
        }

        /// <summary>
        /// Makes one event type match the built-in definition. It inserts it when its code is
        /// missing, otherwise it refreshes only the keyword and Append.
        /// </summary>
        private static void CheckEventType(EventType eventType)
        {
            List<EventType> dbEventTypes = EventTypeMap.SelectAllWhere("where Code=:code", new List<DbMapParameter>
            {
                DBManager.MakeDbMapParameter("code", DbType.String, eventType.Code)
            });
            // Existing event types are matched by Code. Only the translation keyword and Append
            // are synchronised, so other edits made by users survive.
            if (dbEventTypes.Count > 0)
            {
                // When several rows share a code, only the first one returned is synchronised.
                var dbEventType = dbEventTypes[0];

                if (dbEventType.TranslationKeyword != eventType.TranslationKeyword ||
                    dbEventType.Append != eventType.Append)
                {
                    dbEventType.TranslationKeyword = eventType.TranslationKeyword;
                    dbEventType.Append = eventType.Append;
                    EventTypeMap.Update(dbEventType);
                }
            }
            else
            {
                // The time-attendance flag is applied only on insert, never to existing rows.
                if (EventNumbers.DefaultTAEvents.Contains(eventType.Code))
                    eventType.IsTaEvent = true;
                EventTypeMap.Insert(eventType);
            }
        }

        /// <summary>
        /// Gives every department without a nested-set position a fresh root position after the
        /// current maximum. It runs without a transaction, so each update is saved on its own.
        /// </summary>
        private static void CheckDepartments()
        {
            // prvo hranjenje
            List<Department> all_departments = DepartmentMap.SelectAllWhere("order by rgt Desc", null);
            int all_departmentsMaxRgt = 0;

            //ce je Count==0, potem pustim all_departmentsMaxRgt na 0
            if (all_departments != null)
            {
                int i = 0;
                // With no departments the maximum stays 0, and the loops below do nothing.
                if (all_departments.Count > 0) all_departmentsMaxRgt = all_departments[0].rgt;
                // dobim i tako, da equal ni vec, zato, da pridem na Department brez vrednosti rgt
                foreach (Department d in all_departments)
                {
                    // The scan stops at the first department with rgt 0. The descending order puts
                    // every such department after the placed ones.
                    if (d.rgt == 0)
                    {
                        break;
                    }
                    i++;
                }

                // Departments are read with rgt descending, so those with rgt 0 come last. Each is
                // attached at the root with a fresh consecutive pair. For example, with max rgt 10
                // and two unplaced departments, they get (11,12) and (13,14).
                for (int j = i; j < all_departments.Count; j++)
                {
                    Department next = all_departments[j];
                    next.ParentId = 0;
                    next.lft = ++all_departmentsMaxRgt;
                    next.rgt = ++all_departmentsMaxRgt;
                    DepartmentMap.Update(next);
                }
            }
        }

        /// <summary>
        /// Converts defined-time auto modifiers that carry a non-zero time to Fixed, inside one
        /// transaction.
        /// </summary>
        static void CheckIntervals()
        {
            log.Info("Checking Intervals...");
            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    List<Interval> intervals = IntervalMap.SelectAll(false);
                    foreach(Interval interval in intervals)
                    {
                        // A defined-time modifier with a non-zero time is converted to Fixed. Each
                        // side is saved separately, so one interval can be updated twice.
                        if (interval.AutoFromModifier == AutoFromModifierType.UseDefinedTime && interval.AutoFrom != 0)
                        {
                            interval.AutoFromModifier = AutoFromModifierType.Fixed;
                            IntervalMap.Update(interval);
                            log.Warn($"Set property AutoFromModifier to UseDefinedTime for interval id={interval.Id.ToString()}");
                        }
                        if (interval.AutoToModifier == AutoToModifierType.UseDefinedTime && interval.AutoTo != 0)
                        {
                            interval.AutoToModifier = AutoToModifierType.Fixed;
                            IntervalMap.Update(interval);
                            log.Warn($"Set property AutoToModifierType to UseDefinedTime for interval id={interval.Id.ToString()}");
                        }
                    }
                    it.Commit();
                }
                catch (Exception ex)
                {
                    // A failure is logged and not rethrown, so start-up continues with the
                    // intervals unchanged.
                    it.Rollback();
                    log.Error("Failed to check intervals", ex);
                }
            }
        }

        /// <summary>
        /// Clears reader links to places that do not exist or do not point back, inside one
        /// transaction. Errors are logged and start-up continues.
        /// </summary>
        static void CheckReaders()
        {
            log.Info("Checking Readers...");
            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    List<Reader> readers = ReaderMap.SelectAll(false);
                    foreach (Reader reader in readers)
                    {
                        if (reader.ConnectedPlace != 0)
                        {
                            // Each linked place is loaded separately from the database.
                            Place connectedPlace = PlaceMap.Select(reader.ConnectedPlace);
                            if (connectedPlace == null)
                            {
                                // Only the reader side is cleared, because there is no place to
                                // update.
                                log.Warn("Reader " + reader.Name + " has invalid Place " + reader.ConnectedPlace);
                                reader.ConnectedPlace = 0;
                                ReaderMap.Update(reader);
                            }
                            else
                            {
                                // A link counts only when it is mutual. If the place points
                                // elsewhere, both sides are cleared rather than repaired.
                                if (connectedPlace.ConnectedReader != reader.Id)
                                {
                                    log.Warn("Reader " + reader.Name + " and Place mismatch" + connectedPlace.Name);
                                    reader.ConnectedPlace = 0;
                                    connectedPlace.ConnectedReader = 0;
                                    ReaderMap.Update(reader);
                                    PlaceMap.Update(connectedPlace);
                                }
                            }
                        }
                    }
                    it.Commit();
                }
                catch (Exception ex)
                {
                    it.Rollback();
                    log.Error("Failed to check Readers", ex);
                }
            }
        }

        /// <summary>
        /// Runs after CheckReaders has committed, so links cleared there are already 0 and are
        /// skipped here. It only catches links set on the place side.
        /// </summary>
        static void CheckPlaces()
        {
            log.Info("Checking Places...");
            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    List<Place> places = PlaceMap.SelectAll(false);
                    foreach (Place place in places)
                    {
                        if (place.ConnectedReader != 0)
                        {
                            Reader connectedReader = ReaderMap.Select(place.ConnectedReader);
                            if (connectedReader == null)
                            {
                                // The place loses its link, and there is no reader row to update.
                                log.Warn("Place " + place.Name + " has invalid Reader " + place.ConnectedReader);
                                place.ConnectedReader = 0;
                                PlaceMap.Update(place);
                            }
                            else
                            {
                                // This mirrors the reader check. A one-sided link clears both the
                                // reader and the place.
                                if (connectedReader.ConnectedPlace != place.Id)
                                {
                                    log.Warn("Reader " + connectedReader.Name + " and Place mismatch" + place.Name);
                                    connectedReader.ConnectedPlace = 0;
                                    place.ConnectedReader = 0;
                                    ReaderMap.Update(connectedReader);
                                    PlaceMap.Update(place);
                                }
                            }
                        }
                    }
                    it.Commit();
                }
                catch (Exception ex)
                {
                    it.Rollback();
                    log.Error("Failed to check Places", ex);
                }
            }
        }

        /// <summary>
        /// Gives duplicate interval positions within each timetable new positions above the current
        /// maximum. It works inside one transaction, and errors are only logged.
        /// </summary>
        static void CheckTimetableIntervals()
        {
            log.Info("Checking TimetablesIntervals...");
            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    List<Timetable> timetables = TimetableMap.SelectAll(false);
                    foreach (Timetable timetable in timetables)
                    {
                        List<TimetableInterval> timetableIntervals = TimetableIntervalMap.SelectAllWhere("where TimetableId=:timetableId", new List<DbMapParameter>() {
                            new DbMapParameter() { Name = "timetableId", ParamType = DbType.String, Value = timetable.Id }
                        });
                        // The maximum is found first, so every renumbered interval gets a position
                        // above all the positions already in use.
                        int maxPosistion = 0;
                        int len = timetableIntervals.Count;
                        for (int i = 0; i < len; i++)
                        {
                            if (timetableIntervals[i].Position > maxPosistion) maxPosistion = timetableIntervals[i].Position;
                        }
                        // Each pair is compared once. The later interval of a matching pair is the
                        // one moved, so the first occurrence keeps its position.
                        for (int i = 0; i < len; i++)
                        {
                            for (int j = i + 1; j < len; j++)
                            {
                                // A later interval that repeats a position moves past the current
                                // maximum. For example, positions 1,2,2 with maximum 2 become
                                // 1,2,3.
                                if (timetableIntervals[i].Position == timetableIntervals[j].Position)
                                {
                                    log.Warn("Timetable " + timetable.Name + " position " + timetableIntervals[j].Position + " is used in intervals" + timetableIntervals[i].IntervalId + " and " + timetableIntervals[j].IntervalId);
                                    maxPosistion++;
                                    using (var cmd = DBManager.dbHelper.CreateCommand())
                                    {
                                        // The row is addressed by timetable and interval, so a
                                        // pair is assumed to appear once per timetable.
                                        cmd.CommandText = cmd.CommandText = "UPDATE TimetableIntervals SET Position = :newpos WHERE TimetableId = :tid and IntervalId = :iid";

                                        var parameter = cmd.CreateParameter();
                                        parameter.ParameterName = "tid";
                                        parameter.DbType = DbType.Int32;
                                        parameter.Value = timetable.Id;
                                        cmd.Parameters.Add(parameter);
                                        parameter = cmd.CreateParameter();
                                        parameter.ParameterName = "iid";
                                        parameter.DbType = DbType.Int32;
                                        parameter.Value = timetableIntervals[j].IntervalId;
                                        cmd.Parameters.Add(parameter);
                                        parameter = cmd.CreateParameter();
                                        parameter.ParameterName = "newpos";
                                        parameter.DbType = DbType.Int32;
                                        parameter.Value = maxPosistion;
                                        cmd.Parameters.Add(parameter);
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                    }
                    it.Commit();
                }
                catch (Exception ex)
                {
                    it.Rollback();
                    log.Error("Failed to check TimetablesIntervals", ex);
                }
            }
        }

        /// <summary>
        /// Creates each required macro type that has no live macro. Each type is checked on its
        /// own, so deleting one macro recreates only that one on the next start.
        /// </summary>
        private static void CheckRequiredMacros()
        {

            log.Info("Checking default Macros");

            if (!CheckIfMacroExists(MacroType.Master))
            {
                log.Info("Master Macro not present.");
                CreateStarterMacro();
            }

            if (!CheckIfMacroExists(MacroType.Fire))
            {
                log.Info("Fire Macro not present.");
                CreateFireMacro();
            }

            if (!CheckIfMacroExists(MacroType.RexTamper))
            {
                log.Info("Tamper REX Macro not present.");
                CreateRexTamperMacro();
            }

            if (!CheckIfMacroExists(MacroType.PopulusTamper))
            {
                log.Info("Tamper Populus Macro not present.");
                CreatePopulusTamperMacro();
            }

            if (!CheckIfMacroExists(MacroType.FaceTempAlarm))
            {
                log.Info("Face temperature alarm Macro not present.");
                CreateFaceTempAlarmMacro();
            }

            if (!CheckIfMacroExists(MacroType.FaceTempOK))
            {
                log.Info("Face temperature OK Macro not present.");
                CreateFaceTempOkMacro();
            }

            if (!CheckIfMacroExists(MacroType.FaceTempStart))
            {
                log.Info("Face temperature start Macro not present.");
                CreateFaceTempStartMacro();
            }
        }

        /// <summary>
        /// The master macro only carries a type, a name and Show. The fire and tamper B macros
        /// attach themselves to its inputs afterwards.
        /// </summary>
        private static void CreateStarterMacro()
        {
            Macro starter = new Macro();
            starter.Type = MacroType.Master;
            starter.Name = "T & F start macro";
            starter.Description = "T & F start macro";
            starter.Show = true;
            MacroMap.Insert(starter);
        }

        /// <summary>
        /// Creates the fire macro for event 35, sets all four outputs to the same value and wires
        /// it to the master macro.
        /// </summary>
        private static void CreateFireMacro()
        {
            Macro fireMacro = new Macro();
            fireMacro.Type = MacroType.Fire;
            fireMacro.Name = "Fire";
            fireMacro.Description = "Fire";
            fireMacro.EventId = 35;
            fireMacro.Show = false;
            fireMacro.Output0 = 65533;
            fireMacro.Output1 = 65533;
            fireMacro.Output2 = 65533;
            fireMacro.Output3 = 65533;
            MacroMap.Insert(fireMacro);

            // The fire macro is wired to input 8 of the master macro. CheckRequiredMacros creates
            // the master first, so it exists here on a fresh database.
            Macro starter = GetMasterMacro();

            starter.Input8Condition = 1;
            starter.Input8Macro = fireMacro.Id;
            MacroMap.Update(starter);
        }

        /// <summary>
        /// Creates the tamper B macro for event 19 and wires it to input 9 of the master macro.
        /// Tamper A is not wired.
        /// </summary>
        private static void CreatePopulusTamperMacro()
        {
            Macro popTamperMacro = new Macro();
            popTamperMacro.Type = MacroType.PopulusTamper;
            popTamperMacro.Name = "Tamper B";
            popTamperMacro.Description = "Tamper B";
            popTamperMacro.EventId = 19;
            popTamperMacro.Show = false;
            popTamperMacro.Output4 = 3000;
            MacroMap.Insert(popTamperMacro);

            // The tamper B macro is wired to input 9 of the master macro.
            Macro starter = GetMasterMacro();

            starter.Input9Condition = 1;
            starter.Input9Macro = popTamperMacro.Id;

            MacroMap.Update(starter);
        }

        /// <summary>
        /// Tamper A uses the same event 19 as tamper B but sets Output1 instead of Output4, is
        /// shown, and is not attached to the master macro.
        /// </summary>
        private static void CreateRexTamperMacro()
        {
            Macro rexTamperMacro = new Macro();
            rexTamperMacro.Type = MacroType.RexTamper;
            rexTamperMacro.Name = "Tamper A";
            rexTamperMacro.Description = "Tamper A";
            rexTamperMacro.EventId = 19;
            rexTamperMacro.Show = true;
            rexTamperMacro.Output1 = 3000;
            MacroMap.Insert(rexTamperMacro);
        }

        /// <summary>
        /// Listens for event 111 on EventReader 1. Its id is later taken up as input 0 of the
        /// starter macro.
        /// </summary>
        private static void CreateFaceTempAlarmMacro()
        {
            Macro tempAlarmMacro = new Macro();
            tempAlarmMacro.Type = MacroType.FaceTempAlarm;
            tempAlarmMacro.Name = "Face temp alarm";
            tempAlarmMacro.EventId = 111;
            tempAlarmMacro.EventReader = 1;
            tempAlarmMacro.Show = true;
            MacroMap.Insert(tempAlarmMacro);
        }

        /// <summary>
        /// Sets no event, only Reader1 and Reader2. Its id becomes input 1 of the starter macro.
        /// </summary>
        private static void CreateFaceTempOkMacro()
        {
            Macro tempAlarmMacro = new Macro();
            tempAlarmMacro.Type = MacroType.FaceTempOK;
            tempAlarmMacro.Name = "Face temp OK";
            tempAlarmMacro.Show = true;
            tempAlarmMacro.Reader1 = 3;
            tempAlarmMacro.Reader2 = 3;
            MacroMap.Insert(tempAlarmMacro);
        }

        private static void CreateFaceTempStartMacro()
        {
            Macro tempAlarmMacro = new Macro();
            tempAlarmMacro.Type = MacroType.FaceTempStart;
            tempAlarmMacro.Name = "Face temp starter";
            tempAlarmMacro.Description = "";
            tempAlarmMacro.Show = true;
            tempAlarmMacro.Input0Condition = 2;
            // The starter refers to the alarm and OK macros by id, so it must be created after
            // them. A missing macro resolves to id 0.
            tempAlarmMacro.Input0Macro = GetMacroTypeId(MacroType.FaceTempAlarm);
            tempAlarmMacro.Input1Condition = 2;
            tempAlarmMacro.Input1Macro = GetMacroTypeId(MacroType.FaceTempOK);
            MacroMap.Insert(tempAlarmMacro);
        }

        /// <summary>
        /// Returns the id of the newest live macro of a type, or 0 when none exists.
        /// </summary>
        private static int GetMacroTypeId(MacroType type)
        {
            string s = "WHERE Deleted =:deleted and Type =:type ORDER BY Id DESC";
            List<DbMapParameter> p = new List<DbMapParameter>() {
                new DbMapParameter() { Name = "deleted", ParamType = DbType.Boolean, Value = false } ,
                new DbMapParameter() { Name = "type", ParamType = DbType.Int32, Value = type }
            };

            Macro m = MacroMap.SelectOneWhere(s, p);
            if (m != null)
                return m.Id;

            return 0;
        }

        /// <summary>
        /// Used only as a yes/no test, so which of several macros of one type exists does not
        /// matter here.
        /// </summary>
        private static bool CheckIfMacroExists(MacroType type)
        {
            // Only non-deleted macros count. For several macros of one type, GetMacroTypeId
            // returns the newest id.
            if (GetMacroTypeId(type) > 0) return true;
            return false;
        }

        /// <summary>
        /// Same query as GetMacroTypeId but returns the whole macro, or null when no live master
        /// exists.
        /// </summary>
        private static Macro GetMasterMacro()
        {
            return MacroMap.SelectOneWhere("where Deleted=:deleted and Type=:type ORDER BY Id DESC", new List<DbMapParameter>() {
                    DBManager.MakeDbMapParameter("deleted", DbType.Boolean, false) ,
                    DBManager.MakeDbMapParameter("type", DbType.Int32, MacroType.Master)
                });
        }

        /// <summary>
        /// Seeds time zones into an empty database, and countries with their regions when the
        /// country, region and holiday region tables are all empty as well.
        /// </summary>
        static void CheckRegions()
        {
            log.Info("Checking Regions...");
            int timeZonesCount = TimeZoneMap.Count("", null);
            // Seeding happens only into an empty time-zone table. When zones already exist,
            // countries and regions are not seeded either, even if those tables are empty.
            if (timeZonesCount > 0)
                return;

            // The three European zones share a 60-minute DST shift and differ in offset and switch
            // time.
            CreateTimeZone("WET/WEST (+0/+1)", "WET", 0, 60, 60);
            CreateTimeZone("CET/CEST (+1/+2)", "CET", 60, 60, 120);
            CreateTimeZone("EET/EEST (+2/+3)", "EET", 120, 60, 180);
            // A delta of 0 gives identical start and end times, so this zone has no daylight
            // saving.
            CreateTimeZone("FET (+3)", "FET", 180, 0, 0);

            // Countries, regions and holiday regions are seeded only when all three tables are
            // empty.
            int countriesCount = CountryMap.Count("", null);
            if (countriesCount > 0)
                return;

            int regionsCount = RegionMap.Count("", null);
            if (regionsCount > 0)
                return;

            int holidayRegionsCount = RegionHolidayMap.Count("", null);
            if (holidayRegionsCount > 0)
                return;

            CreateCountry("Shqipëria", "AL", "sq"); // Albania
            CreateCountry("Andorra", "AD", null);
            CreateCountry("Österreich", "AT", "de"); // Austria
            CreateCountry("Bielaruś", "BY", null); // Belarus
            CreateCountry("Belgium", "BE", null);
            // Bosnia and Herzegovina is the only country that gets extra regions, three coded
            // ones, besides the default region created with the country.
            Country country = CreateCountry("Bosna i Hercegovina", "BA", null); // Bosnia and Herzegovina
            CreateRegion(country.Id, "Federacija Bosna i Hercegovina", "BIH", null);
            CreateRegion(country.Id, "Republika Srpska", "SRP", null);
            CreateRegion(country.Id, "Brčko distrikt", "BRC", null);
            CreateCountry("Bǎlgarija", "BG", "bg"); // Bulgaria
            CreateCountry("Canada", "CA", null);
            CreateCountry("Hrvatska", "HR", "hr"); // Croatia
            CreateCountry("Kýpros", "CY", null); // Cyprus
            CreateCountry("Česko", "CZ", null); // Czech Republic
            CreateCountry("Danmark", "DK", "da"); // Denmark
            CreateCountry("Eesti", "EE", null); // Estonia
            CreateCountry("Suomi", "FI", "fi"); // Finland
            CreateCountry("France", "FR", null);
            CreateCountry("Deutschland", "DE", "de"); // Germany
            CreateCountry("Ellás", "GR", null); // Greece
            CreateCountry("Magyarország", "HU", "hu"); // Hungary
            CreateCountry("Ísland", "IS", null); // Iceland
            CreateCountry("Ireland", "IE", null);
            CreateCountry("Italia", "IT", "it"); // Italy
            CreateCountry("Latvija", "LV", null); // Latvia
            CreateCountry("Liechtenstein", "LI", "de");
            CreateCountry("Lietuva", "LT", null); // Lithuania
            CreateCountry("Luxembourg", "LU", null);
            CreateCountry("Makedonija", "MK", "mk"); // Macedonia
            CreateCountry("Malta", "MT", null);
            CreateCountry("Moldova", "MD", null);
            CreateCountry("Monaco", "MC", null);
            CreateCountry("Crna Gora", "ME", null);
            CreateCountry("Nederland", "NL", "nl"); // Netherlands
            CreateCountry("Norge", "NO", "no"); // Norway
            CreateCountry("Polska", "PL", "pl"); // Poland
            CreateCountry("Portugal", "PT", null);
            CreateCountry("România", "RO", null); // Romania
            CreateCountry("Rossija", "RU", "ru"); // Russia
            CreateCountry("San Marino", "SM", "it");
            CreateCountry("Srbija", "RS", "sr");
            CreateCountry("Slovensko", "SK", null); // Slovakia
            CreateCountry("Slovenija", "SI", "sl"); // Slovenia
            CreateCountry("España", "ES", null);
            CreateCountry("Sverige", "SE", null);
            CreateCountry("Switzerland", "CH", null);
            CreateCountry("Türkiye", "TR", null);
            CreateCountry("Ukraina", "UA", null);
            CreateCountry("United Kingdom", "GB", "en");
            CreateCountry("United States of America", "US", "en");
        }

        /// <summary>
        /// Inserts a country and its default region. The returned country carries the id used when
        /// adding more regions.
        /// </summary>
        private static Country CreateCountry(string name, string code, string language)
        {
            var country = new Country();
            country.Name = name;
            country.Code = code;
            CountryMap.Insert(country);

            // Each country also gets one region with the same name, an empty code and the country
            // language.
            CreateRegion(country.Id, name, String.Empty, language);

            return country;
        }

        private static Region CreateRegion(int countryId, string name, string code, string language)
        {
            var region = new Region();
            region.CountryId = countryId;
            region.Name = name;
            region.Code = code;
            region.Language = language;
            RegionMap.Insert(region);

            return region;
        }

        /// <summary>
        /// Inserts one time zone with a fixed DST rule of month 3, week 5, day 0 to month 10, week
        /// 5, day 0, with only the offset, delta and switch time varying.
        /// </summary>
        private static TimeZone CreateTimeZone(string name, string code, int utcOffset, int dstDelta, int dstTime)
        {
            var timeZone = new TimeZone();
            timeZone.Name = name;
            timeZone.Code = code;
            timeZone.UTCOffset = utcOffset;
            timeZone.DSTDelta = dstDelta;
            timeZone.DSTStartMonth = 3;
            timeZone.DSTStartWeek = 5;
            timeZone.DSTStartDay = 0; // Sunday
            timeZone.DSTStartTime = dstTime;
            timeZone.DSTEndMonth = 10;
            timeZone.DSTEndWeek = 5;
            timeZone.DSTEndDay = 0; // Sunday
            // Times are in minutes. For CET, DST starts at 120 (02:00) and ends at 120 + 60 = 180
            // (03:00); UTCOffset 60 is +1 hour.
            timeZone.DSTEndTime = dstTime + dstDelta;
            TimeZoneMap.Insert(timeZone);

            return timeZone;
        }

        /// <summary>
        /// Removes duplicate time attendance statuses, keeping one per user and temp flag. Each
        /// deletion is recorded as a trace, recalculation of today is scheduled for the affected
        /// users, and an administrator is notified. Any failure rolls back and stops start-up.
        /// </summary>
        static void CheckTAUserStatuses(DateTime now)
        {
            Log(LogLevels.Info, "Checking TAUserStatuses...");

            using (FentevoTransaction it = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // Users are loaded with the flag set to true, so statuses of users that this
                    // load returns can still be cleaned.
                    List<User> allUsers = UserMap.SelectAll(true);
                    // Within each (user, temp) pair, the status to keep is ordered first: a status
                    // whose DayEntry is MinValue, otherwise the latest DayEntry. Skip(1) leaves
                    // every other status for deletion.
                    List<TAUserStatus> duplicated = TAUserStatusMap.SelectAll(true)
                        .GroupBy(s => Tuple.Create(s.userId, s.isTemp))
                        .Where(g => g.Count() > 1)
                        .SelectMany(g => g.OrderByDescending(s => s.DayEntry == DateTime.MinValue).ThenByDescending(s => s.DayEntry).Skip(1))
                        .ToList();
                    if (duplicated.Count > 0)
                    {
                        // The summary trace is written first, and its returned id becomes the
                        // master id of every per-status trace below.
                        var saveTraceMessageId = SaveTraceMessage(LogLevels.Warning, "Duplicated user statuses found.");
                        foreach (var status in duplicated)
                        {
                            User user = allUsers.Find(u => u.Id == status.userId);
                            // Statuses of users not in the table are left in place, because the
                            // only delete happens after this check.
                            if (user == null) continue;

                            TAUserStatusMap.Delete(status);
                            var name = user.ToString();
                            var tempCalc = status.isTemp.ToString().ToLower();
                            var dayEntry = status.DayEntry.ToString("s");
                            // For example, a second non-temp status of user 4 gives a trace with
                            // object id 4 under the summary trace, and its DayEntry is formatted
                            // with the "s" pattern.
                            SaveTraceMessage(LogLevels.Warning, $"Duplicated user status deleted: {name} ({status.Id.ToString()}, {tempCalc}, {dayEntry})", status.userId, saveTraceMessageId);
                        }

                        //Recalculation of all users that had deleted one of the statuses. Only for the current day. Later automatic recalculation will take care of the users.
                        foreach (int userId in duplicated.Where(s => !s.isTemp).Select(s => s.userId).Distinct())
                        {
                            User user = allUsers.Find(u => u.Id == userId);
                            if (user == null) continue;

                            RecalcSchedule schedule = new RecalcSchedule
                            {
                                UserId = userId,
                                RecalculateDate = now.Date,
                                RecalculateAt = now.Date
                            };
                            // The schedule asks for today's date to be recalculated as of the
                            // start of today.
                            RecalcScheduleMap.Insert(schedule);
                        }
                        // One notification covers the whole run and is suppressed while an earlier
                        // one is unconfirmed.
                        Notify(NotificationMessages.MsgTAStatus);
                    }

                    it.Commit();
                }
                catch (Exception ex)
                {
                    it.Rollback();
                    Log(LogLevels.Fatal, "Failed to check TAUserStatuses.", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Ensures the six interval types that time attendance depends on each exist with their
        /// default, translated settings.
        /// </summary>
        private static void CheckTAIntervals()
        {
            log.Info("Checking required TA intervals...");
            //Check the existance of required intervals.
            CheckRequiredInterval(IntervalTypes.Error, TranslatedStrings.Error);
            CheckRequiredInterval(IntervalTypes.IntervalTypeEntryExit, TranslatedStrings.EntryExit);
            CheckRequiredInterval(IntervalTypes.IntervalTypeLate, TranslatedStrings.Late);
            CheckRequiredInterval(IntervalTypes.IntervalTypeOvertime, TranslatedStrings.Overtime);
            CheckRequiredInterval(IntervalTypes.IntervalTypePresenceUndefined, TranslatedStrings.Undefined);
            CheckRequiredInterval(IntervalTypes.LunchUndefined, TranslatedStrings.LunchUndefined);
        }

        /// <summary>
        /// Creates or resets one required interval and returns its id. The lookup goes through the
        /// cached collection, not through IntervalMap.
        /// </summary>
        private static int CheckRequiredInterval(IntervalTypes type, TranslationKeyword nameKey)
        {
            // The required interval's name is translated into the default language, so changing
            // DefaultLanguage renames it on the next start.
            var reqInt = new Interval(type, nameKey.Translate(DefaultLanguage), true);
            // An existing required interval is looked up by type. Name, memo and start and stop
            // minutes are reset to the defaults, so edits to them do not survive a start.
            var interval = FentevoObjectCollection<Interval>.GetOneByPropertyIfSet("IntervalTypeId", (int)type);
            if (interval == null)
            {
                log.Info($"Create required time interval: {nameKey.englishText} Lang= {DefaultLanguage } Localized name = {nameKey.Translate(DefaultLanguage)}");
                // Save also serves as the insert, and its result is returned as the new interval's
                // id.
                return FentevoObjectCollection<Interval>.Save(reqInt);
            }
            else if (interval.Name != reqInt.Name ||
                interval.Memo != reqInt.Memo ||
                interval.StartMin != reqInt.StartMin ||
                interval.StopMin != reqInt.StopMin)
            {
                interval.Name = reqInt.Name;
                interval.Memo = reqInt.Memo;
                interval.StartMin = reqInt.StartMin;
                interval.StopMin = reqInt.StopMin;
                log.Info($"Update required time interval: {nameKey.englishText} Lang= {DefaultLanguage } Localized name = {nameKey.Translate(DefaultLanguage)}");
                // Only the four compared fields are reset. Any other property of the existing
                // interval keeps its stored value.
                return FentevoObjectCollection<Interval>.Save(interval);
            }
            else
                return interval.Id;
        }

        /// <summary>
        /// Creates every missing required time attendance statistic, each with its own code, icon,
        /// colour and counting flags. The order matters for the two statistics that copy the print
        /// position of one created earlier.
        /// </summary>
        private static void CheckRequiredStatistics()
        {
            log.Info("Checking required TA statistics...");
            // Each required statistic is created only when no non-deleted statistic has its alias.
            // Existing ones are never modified here.
            if (!CheckStatistic(StatAliasType.SysWorkTime))
            {
                // CreateRequiredStatistic only builds the object. Each block adjusts the flags it
                // needs and then inserts the statistic itself.
                var s = CreateRequiredStatistic(StatAliasType.SysWorkTime, "0001", TranslatedStrings.WorkTime, StatCalcType.IntervalType, "checkmark.png", "53AF37", true);
                s.CountOnlyOnce = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysNotPresent))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysNotPresent, "E000", TranslatedStrings.NotPresent, StatCalcType.Calculate, "attention.png", "E86C75", true);
                s.CountOnlyOnce = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysOnlyEntry))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysOnlyEntry, "E001", TranslatedStrings.OnlyEntry, StatCalcType.Calculate, "onlyentry.png", "BEDDBA", true);
                s.CountOnlyOnce = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysNoReturn))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysNoReturn, "0003", TranslatedStrings.NoReturn, StatCalcType.IntervalType, "noreturn.png", "E86C75", true);
                s.CountOnlyOnce = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysWeekEnd))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysWeekEnd, "----", TranslatedStrings.Weekend, StatCalcType.IntervalType, "weekend.png", "EEEEEE", true);
                s.CountOnlyOnce = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysHoliday))
            {
                // The holiday, leave and late names are translated abbreviations, unlike the fixed
                // codes used for the other statistics.
                var s = CreateRequiredStatistic(StatAliasType.SysHoliday, TranslationManager.Translate("dis_holl", "Hol", DefaultLanguage), TranslatedStrings.Holiday, StatCalcType.Holiday, "holiday.png", "BEDDBA", true);
                s.Overwrite = false;
                s.CountOnlyOnce = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysLeave))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysLeave, TranslationManager.Translate("dis_leav", "Leav", DefaultLanguage), TranslatedStrings.Leave, StatCalcType.Leave, "leave.png", "BEDDBA", true);
                s.Overwrite = false;
                s.isAbsent = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysOldLeave))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysOldLeave, TranslationManager.Translate("dis_olea", "OldL", DefaultLanguage), TranslatedStrings.OldLeave, StatCalcType.OldLeave, "oldleave.png", "BEDDBA", true);
                s.Overwrite = false;
                s.isAbsent = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                // The old and previous leave periods get fixed validity dates only for the "sl"
                // default language.
                if (DefaultLanguage == "sl")
                {
                    // These validity dates are fixed calendar values and are applied only when the
                    // statistic is first created.
                    s.StatisticStartDate = new DateTime(2012, 1, 1);
                    s.StatisticEndDate = new DateTime(2012, 6, 30);
                }
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysLate))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysLate, TranslationManager.Translate("dis_lat", "Lat", DefaultLanguage), TranslatedStrings.Late, StatCalcType.IntervalType, "late.png", "E86C75", true);
                s.HourCountMode = StatHoursCountType.TAKeepOnlyPositiveNotRounded;
                s.NotCountInWorkObligation = true;
                s.CountInStandby = true;
                // Late is the statistic that CheckIntervalStatistics later assigns to every
                // interval of type Late.
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysError))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysError, "E002", TranslatedStrings.Error, StatCalcType.Calculate, "attention.png", "E86C75", true);
                s.Overwrite = false;
                // Error is the statistic that CheckIntervalStatistics later assigns to every
                // interval of type Error.
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysOnlyExit))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysOnlyExit, "E003", TranslatedStrings.OnlyExit, StatCalcType.Calculate, "onlyentry.png", "E86C75", true);
                s.Overwrite = false;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysHolidayInHours))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysHolidayInHours, "HolH", TranslatedStrings.Holiday, StatCalcType.Holiday, "holiday.png", "BEDDBA", true);
                // Name and description are replaced after creation, so the translated holiday
                // description built by CreateRequiredStatistic is overwritten with the
                // holiday-in-hours text.
                s.Name = TranslationManager.Translate("ta_holh", "HolH", DefaultLanguage);
                s.Description = TranslationManager.Translate("ta_holiday_in_hours", "Holiday in hours", DefaultLanguage);
                s.HourCountMode = StatHoursCountType.TAAddWoSubShortest;
                // Placed at the print position of the holiday statistic, which is the lowest
                // position among live ones, or 0 when none exist.
                s.PrintPosition = GetStatisticPosition(StatAliasType.SysHoliday);
                s.Overwrite = false;
                s.CountOnlyOnce = true;
                s.CountInTimeCut = true;
                s.isAskHoursDefaultWO = true;
                s.CountInDayStatistic = true;
                StatisticMap.Insert(s);
            }

            if (!CheckStatistic(StatAliasType.SysPreviousLeave))
            {
                var s = CreateRequiredStatistic(StatAliasType.SysPreviousLeave, TranslationManager.Translate("dis_plea", "PreL", DefaultLanguage), TranslatedStrings.PreviousLeave, StatCalcType.OldLeave, "leave7.png", "BEDDBA", true);
                // Shares the print position of the old-leave statistic.
                s.PrintPosition = GetStatisticPosition(StatAliasType.SysOldLeave);
                s.Overwrite = false;
                s.isAbsent = true;
                s.CountInTimeCut = true;
                s.CountInDayStatistic = true;
                s.CountOldLeave = false;
                s.CountPreviousLeave = true;
                if (DefaultLanguage == "sl")
                {
                    s.StatisticStartDate = new DateTime(2012, 1, 1);
                    s.StatisticEndDate = new DateTime(2012, 3, 31);
                }
                StatisticMap.Insert(s);
            }
        }

        /// <summary>
        /// True when at least one live statistic has the alias, so several statistics with the same
        /// alias still count as present.
        /// </summary>
        static private bool CheckStatistic(StatAliasType sat)
        {
            var parameters = new List<DbMapParameter>() {
                DBManager.MakeDbMapParameter("deleted", DbType.Boolean, false),
                DBManager.MakeDbMapParameter("alias", DbType.Int32, (int)sat)
            };
            int c = StatisticMap.Count("where Deleted=:deleted and Alias=:alias", parameters);
            return (c > 0);
        }

        /// <summary>
        /// Builds an unsaved statistic whose counting and sum flags come from the calculation-type
        /// defaults, with fixed display settings. The description is translated into
        /// DefaultLanguage.
        /// </summary>
        static private Statistic CreateRequiredStatistic(StatAliasType alias, string name, TranslationKeyword descriptionKey, StatCalcType sct, string iconName, string color, bool isSystem)
        {
            StatCalcSettings stSet = new StatCalcSettings();
            var stList = new StatCalcSettingsList();
            // GetSettingsByType fills stSet through the ref parameter, and the fields below copy
            // those defaults one by one.
            stList.GetSettingsByType(sct, ref stSet);
            log.Info($"Create required statistic: {descriptionKey.englishText}");
            var stat = new Statistic();
            stat.Alias = alias;
            stat.Name = name;
            stat.Description = descriptionKey.Translate(DefaultLanguage);
            stat.StatCalcMode = sct;
            stat.CountDrive = stSet.CountDrive;
            stat.CountLunch = stSet.CountLunch;
            stat.CountLeave = stSet.CountLeave;
            stat.CountOldLeave = stSet.CountOldLeave;
            stat.CountPreviousLeave = stSet.CountPreviousLeave;
            stat.CountStatistic = stSet.CountStatistic;
            stat.HourCountMode = stSet.SumMode;
            stat.IsSumMinus = stSet.SumMinus;
            stat.IsSaldoMinus = stSet.SaldoMinus;
            stat.IconName = iconName;
            stat.Color = color;
            stat.isSystem = isSystem;
            // Overwrite defaults to true. Several callers set it back to false before inserting.
            stat.Overwrite = true;
            stat.ShowInOverview = true;
            stat.ShowInMenus = true;
            stat.ShowInWorkSchedules = false;
            stat.ShowWorkScheduleStat = false;
            stat.ShowWorkScheduleTime = false;
            stat.Export = false;
            stat.Print = 1;
            return stat;
        }

        /// <summary>
        /// Returns the lowest print position among live statistics with the alias, or 0 when none
        /// exist.
        /// </summary>
        static private int GetStatisticPosition(StatAliasType statAliasType)
        {
            const char newline = '\n';
            // The placeholder is built with DBManager.DbParamChar instead of a hard-coded prefix,
            // so it matches the configured database's parameter syntax.
            var cmdText = String.Join(
                newline,
                "WHERE Deleted = 0",
                "AND Alias = " + DBManager.DbParamChar + "statAliasType"
            );
            var parameters = new List<DbMapParameter> {
                DBManager.MakeDbMapParameter("statAliasType", DbType.Int32, (int) statAliasType),
            };
            List<Statistic> statistics = StatisticMap.SelectAllWhere(cmdText, parameters);
            // MinBy gives null on an empty list, and the null-conditional and the ?? 0 turn that
            // into 0.
            var mostOccurred = statistics.MinBy(s => s.PrintPosition)?.PrintPosition ?? 0;

            return mostOccurred;
        }

        /// <summary>
        /// Points every Late interval at the Late statistic and every Error interval at the Error
        /// statistic. Each interval is saved only when its statistic id differs.
        /// </summary>
        static void CheckIntervalStatistics()
        {
            Log(LogLevels.Info, "Checking interval statistics...");

            List<Interval> intervals = IntervalMap.SelectAll(false);
            List<Statistic> all_statistics = StatisticMap.SelectAll(false);

            foreach (Interval interval in intervals)
            {
                switch (interval.Type)
                {
                    case IntervalTypes.IntervalTypeLate:
                        // Find returns the first statistic with the alias in load order, which
                        // matters when several share it.
                        Statistic s = all_statistics.Find(delegate (Statistic stat) { return stat.Alias == StatAliasType.SysLate; });
                        if (s == null)
                        {
                            Log(LogLevels.Error, "Missing statistic alias type SysPrivate.");
                            break;
                        }
                        // An interval is only updated when its statistic differs, so repeated
                        // starts write nothing.
                        if (interval.StatisticId == s.Id)
                        {
                            break;
                        }
                        interval.StatisticId = s.Id;
                        IntervalMap.Update(interval);
                        Log(LogLevels.Info, "Set interval " + interval.ToString() + " statistic to " + s.ToString() + ".");
                        break;

                    case IntervalTypes.Error:
                        Statistic s1 = all_statistics.Find(delegate (Statistic stat) { return stat.Alias == StatAliasType.SysError; });
                        if (s1 == null)
                        {
                            Log(LogLevels.Error, "Missing statistic alias type Error_E002.");
                            break;
                        }
                        if (interval.StatisticId == s1.Id)
                        {
                            break;
                        }
                        interval.StatisticId = s1.Id;
                        IntervalMap.Update(interval);
                        Log(LogLevels.Info, "Set interval " + interval.ToString() + " statistic to " + s1.ToString() + ".");
                        break;
                }
            }
        }

        /// <summary>
        /// Creates a keypad button for each interval shortcut from 1 to 128 that has no live key
        /// yet. The filtering is done by the SQL subquery.
        /// </summary>
        static void CheckKeypadButtons()
        {
            const char newline = '\n';
            var cmdText = String.Join(newline,
                "WHERE Deleted = 0",
                "AND Button BETWEEN 1 AND 128",
                "AND Button NOT IN (SELECT KeyCode FROM KeypadButtons WHERE Deleted = 0)"
            );
            // Buttons 1..128 with no live keypad key get one key each. When several intervals
            // share a button, the first one's memo is used.
            List<Interval> shortcutButtons = IntervalMap.SelectAllWhere(cmdText, null)
                .GroupBy(i => i.Button)
                .OrderBy(g => g.Key)
                .Select(g => g.First())
                .ToList();

            foreach (var button in shortcutButtons)
            {
                // Each key is built from the button number and the memo of the first interval in
                // its group.
                KeypadButtonMap.Insert(new KeypadButton(button.Button, button.Memo));
            }
        }
        /// <summary>
        /// Seeds eight LCD line settings for every LcdLineContentInterval value, storing each
        /// default as the integer value of the enum.
        /// </summary>
        private static void CheckLcdLineContentSettings()
        {
            // Keys look like "taEnterLcdContentLine1". Existing values are kept, and only missing
            // lines are seeded.
            int lcdLines = 8;
            foreach (LcdLineContentInterval interval in Enum.GetValues(typeof(LcdLineContentInterval)))
            {
                string key = "ta" + interval.DeclaredName() + "LcdContentLine";
                for (int i = 1; i <= lcdLines; i++)
                {
                    string keyWithLineNumber = key + i;
                    LcdLineContent defaultContent = GetLcdLineContentDefault(interval, i-1);
                    string defaultValueStr = ((int)defaultContent).ToString();
                    // The default is written only when the key is missing, so a stored choice is
                    // never replaced.
                    GetSetting(keyWithLineNumber, defaultValueStr);
                }
            }
        }

        private static LcdLineContent GetLcdLineContentDefault(LcdLineContentInterval interval, int lineIndex)
        {
            // Only the first four lines have defaults. For Enter, the defaults are current time,
            // total time, saldo and user name. Lines 5 to 8 are None.
            if (lineIndex > 3) return LcdLineContent.None;
            // The base row is current time, total time, saldo and None. Only the cases in the
            // switch change entries of it.
            List<LcdLineContent> ret = new List<LcdLineContent> { LcdLineContent.CurrentTime, LcdLineContent.TotalTime, LcdLineContent.Saldo, LcdLineContent.None };
            switch (interval)
            {
                case LcdLineContentInterval.Enter:
                case LcdLineContentInterval.Exit:
                    ret[3] = LcdLineContent.UserFullName;
                    break;
                case LcdLineContentInterval.Error:
                    ret[1] = LcdLineContent.Plan;
                    ret[3] = LcdLineContent.ErrorCode;
                    break;
                case LcdLineContentInterval.TemperatureOk:
                    ret[3] = LcdLineContent.UserFullName;
                    break;
            }
            return ret[lineIndex];
        }

        /// <summary>
        /// Holds four display flags for LCD text, compared by value.
        /// </summary>
        class TimetableLcdDataShown
        {
            public bool ShowSumText { get; set; }

            public bool ShowEventText { get; set; }

            public bool ShowSaldoText { get; set; }

            public bool ShowHourFundText { get; set; }

            /// <summary>
            /// Equality and hashing cover all four flags, so instances can be grouped or used as
            /// dictionary keys.
            /// </summary>
            public override bool Equals(object obj)
            {
                var dataShown = obj as TimetableLcdDataShown;
                return dataShown != null &&
                       ShowSumText == dataShown.ShowSumText &&
                       ShowEventText == dataShown.ShowEventText &&
                       ShowSaldoText == dataShown.ShowSaldoText &&
                       ShowHourFundText == dataShown.ShowHourFundText;
            }

            public override int GetHashCode()
            {
                // Hash combination in the usual multiply-and-add style. For example, two instances
                // with the same four flags always give the same hash, which keeps grouping
                // consistent with Equals.
                var hashCode = -1532486737;
                hashCode = hashCode * -1521134295 + ShowSumText.GetHashCode();
                hashCode = hashCode * -1521134295 + ShowEventText.GetHashCode();
                hashCode = hashCode * -1521134295 + ShowSaldoText.GetHashCode();
                hashCode = hashCode * -1521134295 + ShowHourFundText.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Reads every LCD line setting into an LcdLinesContent. The result holds eight entries for
        /// each LcdLineContentInterval value, in enum order.
        /// </summary>
        private static LcdLinesContent GetLcdLineContentSettings()
        {
            LcdLinesContent retValue = new LcdLinesContent();
            retValue.LinesData = new List<LcdLinesContentData>();
            int lcdLines = 8;
            foreach (LcdLineContentInterval interval in Enum.GetValues(typeof(LcdLineContentInterval)))
            {
                string key = "ta" + interval.DeclaredName() + "LcdContentLine";
                for (int i = 1; i <= lcdLines; i++)
                {
                    var currentLcdLineData = new LcdLinesContentData();
                    currentLcdLineData.ForInterval = interval;
                    currentLcdLineData.LineNumber = i;
                    string keyWithLineNumber = key + i;
                    // A missing key is inserted as None, not as the default from
                    // GetLcdLineContentDefault, so reading can seed different values than
                    // CheckLcdLineContentSettings would.
                    string setting = GetSetting(keyWithLineNumber, ((int)LcdLineContent.None).ToString());
                    LcdLineContent currentContent;
                    // An unparsable stored value is shown as None. A missing one is inserted as
                    // None by GetSetting.
                    if (setting != null && Enum.TryParse(setting, out currentContent))
                        currentLcdLineData.Content = currentContent;
                    else
                        currentLcdLineData.Content = LcdLineContent.None;
                    // Every line is added, including those that fall back to None, so the list
                    // always has eight entries for each interval.
                    retValue.LinesData.Add(currentLcdLineData);
                }
            }
            return retValue;
        }
    }
}
