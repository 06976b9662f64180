/*
 * Reads exported configuration and user data from XML documents, and user rows from CSV, XML or
 * Excel files, then writes them through the application's repositories and domain maps. Each XML
 * import method reads one element and creates new records. It records the mapping from the file's
 * ids to the new database ids in per-instance Hashtables, so later methods can rewrite references.
 * One instance must therefore run the whole sequence: statistics before intervals and timetables,
 * calendars before timetables, places before communication lines and accesses, and users and
 * access groups before accesses and user access groups. The file readers return string
 * dictionaries keyed by ImportColumns names or "col_N", which ImportUsersFromData and
 * UpdateUsersFromData consume, checked against the static MaxCSVDataColumns that ReadCsvFile sets.
 * Application.DoEvents is called throughout so a Windows Forms UI stays responsive while the
 * import runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Com.StellmanGreene.CSVReader;
using GemBox.Spreadsheet;
using Fentevo.Application;
using Fentevo.Application.Exports.TA;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Exports;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using PelmeRia;
using log4net;

namespace Fentevo.Import
{
    using Application = System.Windows.Forms.Application;

    /// <summary>
    /// The id maps are instance fields, so they last only as long as one instance.
    /// MaxCSVDataColumns is static, so it is one value for every instance in the process.
    /// </summary>
    public class ImportFunctions
    {
        #region variables
        /// <summary>
        /// Maps the user code text from the XML "code" element to the new user id.
        /// ImportUsersFromXML fills it. ImportAccessesFromXML reads it through "UserCode" and
        /// ImportUserAccessGroupsFromXML through "uid". The code "-1" never gets an entry.
        /// </summary>
        private Hashtable UserCode2Id = null;
        /// <summary>
        /// Maps a place's "ID" text in the file to the new place id. A place must be in here before
        /// its child places, the readers connected to it and the accesses that name it are
        /// imported.
        /// </summary>
        private Hashtable Place2Id = null;
        /// <summary>
        /// Maps a controller's "ID" text to the new controller id. An entry is added only for
        /// controllers saved with a ControllerParameters element.
        /// </summary>
        private Hashtable Controller2Id = null;
        /// <summary>
        /// Maps a reader's "ID" text to the new reader id. A repeated ID makes Hashtable.Add throw,
        /// which rolls back that reader and its place link.
        /// </summary>
        private Hashtable Reader2Id = null;

        /// <summary>
        /// Maps old timetable ids, as strings, to new ids. Keys come from the "Id" element in the
        /// record format and from the deserialized Id in the serializer format. Interval parents,
        /// timetable-interval links, daily-sum links and accesses all read it.
        /// </summary>
        private Hashtable TimeTables2Id = null;
        /// <summary>
        /// Maps old interval ids, as strings, to new ids. Skipped intervals, such as system
        /// intervals without a clear, never get an entry, so links that name them are dropped or
        /// cleared later.
        /// </summary>
        private Hashtable Intervals2Id = null;
        /// <summary>
        /// Maps old daily-sum setting ids, as strings, to the ids given on save. It is read only
        /// when the timetable daily-sum links are imported.
        /// </summary>
        private Hashtable TADailySumSetting2Id = null;
        /// <summary>
        /// Maps the access group "Id" text from the file to the new access group id. Accesses and
        /// user access groups both look up their group here.
        /// </summary>
        private Hashtable AccessCollection2Id = null;
        /// <summary>
        /// Maps each saved access's file "Id" text to its new id. Accesses that are only logged,
        /// because they have neither a group nor a user, get no entry.
        /// </summary>
        private Hashtable Accesses2Id = null;
        /// <summary>
        /// Maps the "id" attribute of each statistics group to its new id. Imported statistics use
        /// it to point at their new group.
        /// </summary>
        private Hashtable StatisticsGroups2Id = null;
        /// <summary>
        /// Maps old statistic ids, as strings, to new or matched ids. Intervals, timetables,
        /// daily-sum settings and reason statistics all read it, so statistics must be imported
        /// before them.
        /// </summary>
        private Hashtable Statistics2Id = null;
        /// <summary>
        /// Maps each holiday's "id" attribute to the id returned by the save.
        /// </summary>
        private Hashtable Holidays2Id = null;
        /// <summary>
        /// Unlike the other maps, its keys are boxed ints, not strings. A Hashtable compares keys
        /// with Equals, so a lookup with the text "5" would not find the key 5. Both readers
        /// therefore look up with int values.
        /// </summary>
        private Hashtable Calendar2Id = null;

        /// <summary>
        /// Minimum number of entries a row dictionary needs before the import and update methods
        /// process it, when first and last names share one column.
        /// </summary>
        public const int defaultMaxCSVDataColumns = 19;
        /// <summary>
        /// Row size used instead of the default when first and last names come in two separate
        /// columns. It is one more than the single-column layout.
        /// </summary>
        public const int TwoColumnNameCSVDataCoulmns = 20;

        /// <summary>
        /// Holds the limit from the last ReadCsvFile call and starts at the default. Rows built by
        /// CreateSingleUserData hold 27 entries, one per ImportColumns member, so they pass either
        /// limit.
        /// </summary>
        public static int MaxCSVDataColumns = defaultMaxCSVDataColumns;

        /// <summary>
        /// Public text that several import methods reset to an empty string when they start. AddLog
        /// writes to the message logger and does not append here.
        /// </summary>
        public string log;
        /// <summary>
        /// Language given to every new user and used to translate CSV error messages. It is read
        /// once from the configured default in the constructor.
        /// </summary>
        private string language;

        /// <summary>
        /// Column names used as keys in the row dictionaries. Enum.GetNames returns them in
        /// declaration order, and that is the order of importColumnNames and of the entries made by
        /// CreateSingleUserData.
        /// </summary>
        public enum ImportColumns
        {
            Name,
            Lastname,
            PersonalId,
            DepartmentCode,
            Department,
            Department_lvl_2,
            Department_lvl_3,
            Department_lvl_4,
            Department_lvl_5,
            Group,
            ExternalId,
            Card,
            Leave,
            OldLeave,
            PreviousLeave,
            Saldo,
            SubunitName,
            SubunitCode,
            Email, // future; v8 does not support field Email
            TotalLeave,
            Username,
            ExportId,
            CustomField1,
            VATNumber,
            EMSONumber,
            SocialSecurityNumber,
            UserReferenceId
        }

        /// <summary>
        /// Built once when the class loads. ReadExcelFile compares header text against these names
        /// exactly after trimming, and CreateSingleUserData uses them as keys.
        /// </summary>
        public static readonly List<string> importColumnNames = Enum.GetNames(typeof(ImportColumns)).ToList();

        #endregion

        /// <summary>
        /// Message logger used by every method of the instance. Log recreates it when it is null,
        /// while the other methods call it directly.
        /// </summary>
        private IMessageLog logger = null;

        /// <summary>
        /// Every map starts empty, so a new instance knows none of the ids from an earlier run and
        /// its lookups only see records imported through it.
        /// </summary>
        public ImportFunctions()
        {
            // Loads the log4net settings from the application configuration file each time an
            // instance is created.
            log4net.Config.XmlConfigurator.Configure();
            Reader2Id = new Hashtable();
            UserCode2Id = new Hashtable();
            Place2Id = new Hashtable();
            Controller2Id = new Hashtable();
            TimeTables2Id = new Hashtable();
            Intervals2Id = new Hashtable();
            TADailySumSetting2Id = new Hashtable();
            AccessCollection2Id = new Hashtable();
            Accesses2Id = new Hashtable();
            StatisticsGroups2Id = new Hashtable();
            Statistics2Id = new Hashtable();
            Holidays2Id = new Hashtable();
            Calendar2Id = new Hashtable();

            logger = MessageLogFactory.GetMessageLogger();

            // Read once, so a later change to the configured default language does not reach this
            // instance.
            language = CodeksConfigManager.codeksDefaultLanguage;
        }

        /// <summary>
        /// Imports users from the "Users" element, one transaction per user. Returns 1 plus the
        /// number of users committed, or 0 when there is no Users element.
        /// </summary>
        public int ImportUsersFromXML(XmlDocument doc, bool clearBeforeImport, bool isTA, DateTime taStartDate,
            bool V7CodeToExternalId, bool negativeHours, bool setMaxTransfer, string maxTransterHoursValue,
            bool importSubunitToCustom)
        {
            // Entry marker in the import log, written before any data is deleted.
            logger.LogMessage(Message.IMPORT_ACTION_TYPE, "IN", "", "ImportUsersFromXML");

            // Deleting runs before the loop and outside any transaction. A later failure in the
            // import therefore does not bring back the deleted users, departments or balances.
            if (clearBeforeImport)
            {
                logger.LogMessage(Message.IMPORT_ACTION_TYPE, "Delete users", "", "ImportUsersFromXML");
                deleteUserData();
            }

            int ret = 0;
            int id = 0;
            // Only the first Users element is read. A document without one returns 0 and imports
            // nothing, even though the delete above has already run.
            XmlNodeList nodeList = doc.GetElementsByTagName("Users");

            log = "";
            if (nodeList.Count > 0)
            {
                // The count starts at 1 when the element exists, so three imported users return 4.
                ret = 1;
                // Taken once, so every user imported in this call passes the same timestamp to
                // ImportLeave.
                DateTime dateFrom = DateTime.Now;
                DateTime limitDate = new DateTime(1900, 1, 1);

                // Each child of the Users element is one user. The code check runs before the
                // transaction and outside any try, so a child without a code element throws out of
                // the whole method instead of being skipped.
                foreach (XmlNode node in nodeList[0])
                {
                    // Users with code "-1" are never put into the map, so repeated "-1" entries
                    // are all imported.
                    if (node["code"].InnerText != "-1")
                    {
                        // A code already mapped in this instance, either earlier in this file or
                        // in an earlier call, is logged and skipped before a transaction is
                        // opened.
                        if (UserCode2Id.ContainsKey(node["code"].InnerText))
                        {
                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "User with code " + node["code"].InnerText + " already imported", "", "ImportUsersFromXML");
                            continue;
                        }
                    }

                    // Each user gets its own transaction. Any exception inside the outer try rolls
                    // back that user only, and the loop goes on with the next node.
                    using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            User usr = new User();
                            // Only the exact text "T" marks a time-attendance user. "true", "t" or
                            // "1" leave the user without time attendance.
                            bool isTano = node["timeattendance"].InnerText == "T";
                            // Every text field starts empty, so fields missing from the node never
                            // stay null.
                            usr.Username = usr.PersonalId = usr.Firstname = usr.Lastname = usr.Email = usr.Card = usr.ExternalId = "";
                            usr.Language = language;
                            usr.Picture = usr.Pin = "";
                            // Every user imported from XML gets CARDNUMBER as card type, whatever
                            // the file holds.
                            usr.CardType = UserCardType.CARDNUMBER;
                            usr.UseKeypad = usr.Follow = usr.Hide = usr.Master = usr.IsLoginAllowed = usr.IsAlternativeActionActive = false;
                            // Time attendance needs both the isTA option and "T" in the node.
                            usr.IsTimeAttendance = isTA && isTano;
                            if (isTA & isTano)
                            {
                                // A start date on or before 1900-01-01, including
                                // default(DateTime), falls back to today.
                                if (taStartDate > limitDate)
                                    usr.TAStartDate = taStartDate;
                                else
                                    usr.TAStartDate = DateTime.Now.Date;
                            }

                            // firstname, lastname, userremarks and userpin must all be present.
                            // The indexer returns null for a missing element, so reading InnerText
                            // throws and the catch below rolls this user back.
                            usr.Firstname = node["firstname"].InnerText;
                            usr.Lastname = node["lastname"].InnerText;
                            usr.Memo = node["userremarks"].InnerText;
                            usr.Pin = node["userpin"].InnerText;
                            // Surrounding spaces are trimmed before parsing, so " 0042 " is read
                            // as 42.
                            string card = node["card"].InnerText.Trim();
                            ulong cardNumber = 0;
                            // A failed parse leaves cardNumber at 0. The empty branch means
                            // non-numeric text, and numbers beyond ulong range, are treated as no
                            // card by the step below.
                            if (!ulong.TryParse(card, out cardNumber))
                            {
                            }
                            // Parsing and formatting back drops leading zeros: "000123" becomes
                            // "123". The normalized text is what is looked up for duplicates.
                            if (cardNumber != 0)
                                card = cardNumber.ToString(); // Trim trailing and leading 0
                            else
                                card = "";

                            // The cast keeps only the low 32 bits of the card number, so the
                            // reserved-number check looks at those bits alone. A value that fails
                            // to parse stays 0 and is checked as 0.
                            uint card32 = (uint)cardNumber;
                            if (Enum.IsDefined(typeof(ReservedUserCardNumbers), card32))
                            {
                                logger.LogMessage(Message.IMPORT_USER_UPDATE, "Reserved user card " + cardNumber.ToString() + ".", "", "ImportUsersFromXML");
                                card = "";
                            }
                            // A card already held by another user is dropped with a log entry. The
                            // user is still imported without a card.
                            if (!String.IsNullOrEmpty(card))
                            {
                                // The lookup uses the normalized number, so "000123" in the file
                                // is checked as "123".
                                if (Fentevo.Application.Repositories.UsersRepository.FindByCardNumber(card) == null)
                                {
                                    // The stored value is the raw element text, untrimmed and with
                                    // any leading zeros, not the normalized text used for the
                                    // duplicate check.
                                    usr.Card = node["card"].InnerText;
                                }
                                else
                                {
                                    Log(Message.IMPORT_USER_UPDATE, "User with card " + card + " already exists in database.");
                                }
                            }
                            // The emso element becomes PersonalId. The code element becomes Code
                            // and, with V7CodeToExternalId, also ExternalId.
                            usr.PersonalId = node["emso"].InnerText;
                            usr.Code = node["code"].InnerText;
                            if (V7CodeToExternalId)
                            {
                                usr.ExternalId = node["code"].InnerText;
                            }
                            // The valid element is optional. DateTime.Parse uses the current
                            // culture, so text it cannot read throws and rolls back this user.
                            if (node["valid"] != null && node["valid"].InnerText != "")
                            {
                                DateTime valTill = DateTime.Parse(node["valid"].InnerText);
                                usr.ValidTill = valTill;
                            }

                            if (node["UserReferenceId"] != null && node["UserReferenceId"].InnerText != "")
                            {
                                int userReferenceId;
                                // Text that does not parse gives a reference id of 0, not a new
                                // id.
                                int.TryParse(node["UserReferenceId"].InnerText, out userReferenceId);
                                usr.UserReferenceId = userReferenceId;
                            }
                            else
                            {
                                // Users without a reference id in the file take a fresh one from
                                // the configuration manager.
                                usr.UserReferenceId = CodeksConfigManager.GetNewUserReferenceId();
                            }

                            #region Department V9.101
                            // The department element is optional. A missing element or blank text
                            // leaves DepartmentId at its default.
                            XmlNode department = node["department"];
                            int idDept = 0;
                            if (department != null && !String.IsNullOrWhiteSpace(department.InnerText))
                            {
                                // Departments are matched by name only. New ones are created flat
                                // at the top level with no code.
                                Department dept = Fentevo.Application.Repositories.DepartmentsRepository.GetDepartmentByName(department.InnerText);
                                if (dept == null)
                                {
                                    // A department created here has ParentId 0, no head or deputy,
                                    // position 0 and an empty code. Name and FullName hold the
                                    // same text.
                                    dept = new Department();
                                    dept.ParentId = dept.DepartmentHeadDeputyId = dept.DepartmentHeadId = dept.Position = 0;
                                    dept.Code = "";
                                    dept.FullName = dept.Name = department.InnerText;
                                    FentevoObjectCollection<Department>.Save(dept);
                                    // Save fills in dept.Id, which is read right after it.
                                    idDept = dept.Id;
                                }
                                else
                                {
                                    idDept = dept.Id;
                                }
                                usr.DepartmentId = idDept;
                            }

                            #endregion
                            #region Subunit V12
                            // The subunit element is optional. With importSubunitToCustom off it
                            // is ignored even when present.
                            XmlNode subunit = node["subunit"];
                            // Subunit text is stored in CustomField1 only when the option is set.
                            if (subunit != null && !String.IsNullOrEmpty(subunit.InnerText) && importSubunitToCustom)
                            {
                                usr.CustomField1 = subunit.InnerText;
                            }
                            #endregion
                            // This inner try covers only the Add. A failed add is logged through
                            // AddLog, and the rest of the node is skipped.
                            try
                            {
                                // Add returns the new user id. The balances and the UserCode2Id
                                // entry below depend on it.
                                id = Fentevo.Application.Repositories.UsersRepository.Add(usr);
                                logger.LogMessage(Message.IMPORT_USER, "Import user with V7 Code: " + node["code"].InnerText + " " + usr.Lastname + " " + usr.Firstname + " Codeks Id: " + id,
                                    "", "ImportUsersFromXML", null, 3);
                            }
                            catch (Exception exc)
                            {
                                AddLog("Failed to add user: " + node["code"].InnerText + " " + usr.Lastname + " " + usr.Firstname + "\n Exception: " + exc.ToString());
                                // This skips to the next node while the using block disposes the
                                // transaction without a commit.
                                continue;
                            }

                            // Pumps pending window messages between steps so the form can repaint
                            // during a long import.
                            Application.DoEvents();

                            int V7YearLeave;
                            int V7Leave;
                            int V7OldLeave;

                            // The "year" node is read as a number by strToMinutes. With a plain
                            // integer such as "2024", it is returned unchanged and used as the
                            // year.
                            strToMinutes(node["year"].InnerText, out V7YearLeave);
                            // Leave values go through strToMinutes: "8:00" gives 480, "20" stays
                            // 20 and "2.5" gives 150. Text that does not convert leaves 0.
                            strToMinutes(node["leave"].InnerText, out V7Leave);
                            strToMinutes(node["oldleave"].InnerText, out V7OldLeave);

                            // Balances are written only when both the isTA option and the node's
                            // "T" flag are set, the same test that set IsTimeAttendance.
                            if (isTA & isTano)
                            {
                                // The yearly balance holds leave values exactly as parsed from the
                                // node, with no ×480.
                                UserSaldo saldo = UserSaldoRepository.GetUserSaldoForMonth(id, V7YearLeave, 0);
                                saldo.Leave = V7Leave;
                                saldo.OldLeave = V7OldLeave;
                                // CanNegativePlus is set on both the yearly and the current month
                                // balance from the same negativeHours option.
                                saldo.CanNegativePlus = negativeHours;
                                // Without setMaxTransfer, Plus keeps whatever the yearly balance
                                // already held.
                                if (setMaxTransfer)
                                {
                                    int maxHours = 0;
                                    int.TryParse(maxTransterHoursValue, out maxHours);
                                    // Maximum transfer is given in hours and stored in minutes:
                                    // "40" becomes 2400. Text that does not parse gives 0.
                                    maxHours *= 60;
                                    saldo.Plus = maxHours;
                                }
                                // The yearly balance is saved first and then passed with the
                                // shared import timestamp to ImportLeave.
                                UserSaldoRepository.Update(saldo);
                                TADailySumRepository.ImportLeave(saldo, dateFrom);

                                int V7Plus;
                                // The "plus" node is preferred, with "saldo" as the fallback.
                                // Either one must be a plain integer, otherwise the hand value is
                                // 0.
                                if (node["plus"] != null)
                                    int.TryParse(node["plus"].InnerText, out V7Plus);
                                else
                                    int.TryParse(node["saldo"].InnerText, out V7Plus);

                                // The hand-set balance goes to the current month of the year read
                                // from the file.
                                UserSaldo saldoActual = UserSaldoRepository.GetUserSaldoForMonth(id, V7YearLeave, DateTime.Now.Month);
                                // HandPlus takes the integer as given, with no conversion from
                                // hours. isHandPlus marks the value as set by hand.
                                saldoActual.HandPlus = V7Plus;
                                saldoActual.isHandPlus = true;
                                saldoActual.CanNegativePlus = negativeHours;
                                UserSaldoRepository.Update(saldoActual);
                            }

                            // The map entry is made only after the user and balances are written.
                            // A code of "-1" always reaches the else branch and logs the
                            // unexpected-error message, even though that user was imported.
                            if (!UserCode2Id.ContainsKey(node["code"].InnerText) && node["code"].InnerText != "-1")
                                UserCode2Id.Add(node["code"].InnerText, id);
                            else
                                logger.LogMessage(Message.IMPORT_USER_UPDATE, "Unexpected error, user with code " + node["code"].InnerText + " already in import table. ", "", "ImportUsersFromXML");
                            Application.DoEvents();

                            // Counted before the commit. The return value is 1 plus this count.
                            ret++;
                            t.Commit();
                        }
                        catch (Exception ex)
                        {
                            // Rolls back everything written for this user. The loop continues with
                            // the next node.
                            t.Rollback();

                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to add user into Codeks", "", "ImportUsersFromXML", ex);
                        }
                    }
                }
            }

            Application.DoEvents();

            // 0 means no Users element was found. 1 means the element was found but no user was
            // counted.
            return ret;

        }

        #region Places

        /// <summary>
        /// Places are added in file order inside one transaction. A parent must appear before its
        /// children, otherwise the map lookup throws and every place is rolled back.
        /// </summary>
        public int ImportPlacesFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            // Clearing runs in its own transaction that commits before the import starts. A failed
            // clear is logged and rolled back, and the import still runs on top of the existing
            // places.
            if (clearBeforeImport)
            {
                using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // An empty where text and an empty parameter list delete every row.
                        DomainMaps.PlaceMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                        // The cache is cleared after the table, so later reads do not return
                        // places that no longer exist.
                        FentevoObjectCollection<Place>.ClearAll(); // clear cache
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to clear existing places", "", "ImportPlacesFromXML", ex);
                        t.Rollback();
                    }
                }
            }

            int ret = 0;

            // Only the first Places element is read.
            XmlNodeList placesList = doc.GetElementsByTagName("Places");

            log = "";
            if (placesList.Count > 0)
            {
                using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Set to 1 once the element exists and before the loop, so the return
                        // value does not show whether the transaction later committed.
                        ret = 1;
                        int id;

                        foreach (XmlNode node in placesList[0])
                        {
                            Place prs = new Place();
                            Application.DoEvents();
                            // The place name goes to the import log before the place is built.
                            AddLog(node["Name"].InnerText);

                            // Type must be a name or number that PlacesTypes accepts. Otherwise
                            // the whole place import is rolled back.
                            prs.Type = (PlaceTypes)Enum.Parse(typeof(PlaceTypes), node["Type"].InnerText);
                            prs.Name = node["Name"].InnerText;

                            // CameraUrl must be present, even if empty. A missing element throws
                            // and rolls back every place from this call.
                            prs.CameraUrl = node["CameraUrl"].InnerText;
                            // Only lowercase "true" sets the flag. A missing element leaves the
                            // Place default.
                            if (node["isTimeAttendance"] != null) prs.isTimeAttendance = (node["isTimeAttendance"].InnerText == "true");
                            // Parent "0" marks a top-level place.
                            if (node["Parent"].InnerText != "0")
                                prs.Parent = (int)Place2Id[node["Parent"].InnerText];

                            // Add returns the new id. The Place2Id entry below must exist before
                            // any later place names this one as its parent.
                            id = PlacesRepository.Add(prs);
                            // Readers and accesses later look up places by the file's ID through
                            // this map.
                            Place2Id.Add(node["ID"].InnerText, id);
                            Application.DoEvents();
                        }
                        // Commits only after every place was added.
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        t.Rollback();
                        logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to import places", "", "ImportPlacesFromXML", ex);
                    }
                }
            }

            Application.DoEvents();

            return ret;
        }

        #endregion

        #region Communication

        /// <summary>
        /// Imports communication lines and their controllers and readers. Places must already be
        /// imported, because readers look up Place2Id.
        /// </summary>
        public int ImportComunicationsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            // All three levels are deleted in one transaction, together with their parameter rows,
            // so a failure keeps all of them.
            if (clearBeforeImport)
            {
                using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        DomainMaps.CommunicationMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                        DomainMaps.CommunicationParameterMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                        FentevoObjectCollection<Communication>.ClearAll(); // clear cache
                        FentevoObjectCollection<CommunicationParameter>.ClearAll();

                        DomainMaps.ControllerMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                        DomainMaps.ControllerParameterMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                        FentevoObjectCollection<Controller>.ClearAll(); // clear cache
                        FentevoObjectCollection<ControllerParameter>.ClearAll();

                        DomainMaps.ReaderMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                        DomainMaps.ReaderParameterMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                        FentevoObjectCollection<Reader>.ClearAll(); // clear cache
                        FentevoObjectCollection<ReaderParameter>.ClearAll();

                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        t.Rollback();
                        logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to clear communications, controllers and readers", "", "ImportComunicationsFromXML", ex);
                    }
                }
            }

            // The element name is spelled with one m and must match exactly.
            XmlNodeList conList = doc.GetElementsByTagName("ComunicationsList");

            log = "";
            int ret = 0;

            if (conList.Count > 0)
            {
                // Returns 1 when the element exists, even if every line fails.
                ret = 1;

                // Each child is one communication line, imported in its own transaction, followed
                // by its controllers.
                foreach (XmlNode node in conList[0])
                {
                    CommType komtype = CommType.Simplex;
                    Application.DoEvents();
                    // An unknown type keeps Simplex.
                    switch (node["type"].InnerText)
                    {
                        // The type element holds a digit. Only 0, 1 and 2 are recognized.
                        case "0": komtype = CommType.Serial232;
                            break;
                        case "1": komtype = CommType.Simplex;
                            break;
                        case "2": komtype = CommType.Network;
                            break;
                    }

                    // Stays null unless the line is saved, and the check before the controllers
                    // tests exactly this.
                    Communication com = null;
                    using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // Keyed by parameter name, so a name repeated in the file keeps its
                            // last value.
                            Dictionary<string, CommunicationParameter> paramsList = new Dictionary<string, CommunicationParameter>();

                            // With no CommunicationParameters element, only the Protocol parameter
                            // is passed to AddCommunicationLine.
                            XmlNode commParamsList = node.SelectSingleNode("CommunicationParameters");
                            if (commParamsList != null)
                            {
                                // if the parameter list is empty than it will default to parameters defined in the application code
                                if (commParamsList.HasChildNodes)
                                {
                                    // import parameters if any declared
                                    for (int i = 0; i < commParamsList.ChildNodes.Count; i++)
                                    {
                                        // Each child element's name becomes the keyword and its
                                        // text the value, with no renaming or conversion, unlike
                                        // controller parameters.
                                        CommunicationParameter commParam = new CommunicationParameter
                                        {
                                            Keyword = commParamsList.ChildNodes[i].Name,
                                            Value = commParamsList.ChildNodes[i].InnerText,
                                        };
                                        // get or update with data from import
                                        paramsList[commParamsList.ChildNodes[i].Name] = commParam;
                                    }
                                }
                            }
                            // configured protocol parameteer
                            CommunicationParameter protocol = new CommunicationParameter { Keyword = "Protocol", Value = "V7" };
                            // The protocol is always forced to V7, overriding any value from the
                            // file.
                            paramsList["Protocol"] = protocol;


                            // The line is created from the Name element, the chosen type and the
                            // collected parameters. A missing Name element throws and rolls back
                            // this line.
                            com = HardwareRepository.AddCommunicationLine(node["Name"].InnerText, komtype, paramsList.Values.ToList());

                            AddLog("Added communication " + com.Name);
                            // The line is committed before its controllers start, so a failing
                            // controller does not undo the line.
                            t.Commit();

                        }
                        catch (Exception ex)
                        {
                            // Rolls back this line only. com stays null, so its controllers and
                            // readers are not read.
                            t.Rollback();
                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to import communication line", "", "ImportComunicationsFromXML", ex);
                        }
                    }

                    Application.DoEvents();

                    XmlNode kontrolerList;
                    // May be null when the line has no ControllersList. ImportControlersFromXML
                    // returns at once in that case.
                    kontrolerList = node.SelectSingleNode("ControllersList");

                    // When the line failed, its controllers and readers are not imported.
                    if (com != null)
                    {
                        ImportControlersFromXML(kontrolerList, com);
                    }
                }
            }
            // The return value does not count lines, controllers or readers.
            return ret;
    }

        /// <summary>
        /// Imports controllers of one line in file order, each in its own transaction, and then
        /// each controller's readers.
        /// </summary>
        private void ImportControlersFromXML(XmlNode pKontrolerListNode, Communication pKomunikacija)
        {
            if (pKontrolerListNode == null) return; // there are no controlers in list, return immediately
            // Only direct children named Controller are read. Other children are ignored.
            XmlNodeList kListe = pKontrolerListNode.SelectNodes("Controller");

            log = "";
            // Written once per line, before any controller is read.
            AddLog("adding controller");

            if (kListe.Count > 0)
            {
                foreach (XmlNode node in kListe)
                {
                    // Unknown type text keeps Undefined, and the controller is still saved with
                    // that type.
                    ControllerType kontrolerType = ControllerType.Undefined;
                    Application.DoEvents();
                    // Matching is exact and case-sensitive, including spaces, so "regis nt" stays
                    // Undefined.
                    switch (node["Type"].InnerText)
                    {
                        case "Regis": kontrolerType = ControllerType.Regis; // regis
                            break;
                        case "Regis NT": kontrolerType = ControllerType.RegisNT; // 4
                            break;
                        case "Focus": kontrolerType = ControllerType.Focus; // 5
                            break;
                        case "Populus 1": kontrolerType = ControllerType.Populus1; // populus 1
                            break;
                        case "Populus 2": kontrolerType = ControllerType.Populus2; // populus 2
                            break;
                        case "Populus 4": kontrolerType = ControllerType.Populus4; // populus 4
                            break;
                        case "Mobilis": kontrolerType = ControllerType.Mobilis; // 6
                            break;
                        case "Regis Lunch": kontrolerType = ControllerType.RegisLunch; // 7
                            break;
                        case "Regis NT Lunch": kontrolerType = ControllerType.RegisNTLunch; // 8
                            break;
                        case "Focus Lunch": kontrolerType = ControllerType.FocusLunch; // 9
                            break;
                        case "Simplex": kontrolerType = ControllerType.Simplex; // 10
                            break;
                        case "I/O Module": kontrolerType = ControllerType.IO; // 11
                            break;
                        case "Key Manager": kontrolerType = ControllerType.KeyManager; // LIDAR v.6.x
                            break;
                        case "Key ManagerV9": kontrolerType = ControllerType.KeyManagerV9; // LIDAR v.9.x
                            break;
                        case "PopulusV9": kontrolerType = ControllerType.PopulusV9; // 21
                            break;
                        // Several file names differ from the enum names, such as PopulusA, RegisT,
                        // RegisH and Ares. The quoted text is what the file must contain.
                        case "PopulusA": kontrolerType = ControllerType.Populus25; // 31
                            break;
                        case "RegisT": kontrolerType = ControllerType.RegisToliet; // 28
                            break;
                        case "RegisH": kontrolerType = ControllerType.RegisTouch; // 17
                            break;
                        case "Rex": kontrolerType = ControllerType.Rex; // 14
                            break;
                        case "RexV9": kontrolerType = ControllerType.RexV9; // 18
                            break;
                        case "RegisR": kontrolerType = ControllerType.RegisR; // 32
                            break;
                        case "Ares": kontrolerType = ControllerType.Barrier; // 52
                            break;
                    }
                    // The controller is built before its transaction opens. Its Parent is the id
                    // of the line committed just before.
                    Controller kontroler = new Controller();
                    kontroler.Parent = pKomunikacija.Id;
                    // A missing Name element throws here, outside the transaction and any try, so
                    // the exception leaves this method and its callers.
                    kontroler.Name = node["Name"].InnerText;
                    kontroler.Type = kontrolerType;
                    // Each controller gets its own transaction, so a failure rolls back only that
                    // controller and skips its readers.
                    using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            Dictionary<string, ControllerParameter> paramsList = new Dictionary<string, ControllerParameter>();

                            XmlNode kontroleraParametri = node.SelectSingleNode("ControllerParameters");
                            // The controller is saved only when a ControllerParameters element
                            // exists. The address is always set from the node's "address" and
                            // overrides any imported Address.
                            if (kontroleraParametri != null)
                            {
                                // if the parameter list is empty than it will default to parameters defined in the application code
                                if (kontroleraParametri.HasChildNodes)
                                {
                                    // import parameters if any declared
                                    int counterAppLock = 0;
                                    // Parameters are copied in file order, so a later element that
                                    // maps to the same new name replaces an earlier one.
                                    for (int i = 0; i < kontroleraParametri.ChildNodes.Count; i++)
                                    {
                                        string key = kontroleraParametri.ChildNodes[i].Name;
                                        string val = kontroleraParametri.ChildNodes[i].InnerText;
                                        // Old setting names are renamed before storing.
                                        // "ctrpsensor" and "ctrpread" both map to PathAfterReader,
                                        // so the one that comes later in the file wins.
                                        TransformToNew(ref key, ref val);
                                        ControllerParameter konPar = new ControllerParameter
                                        {
                                            Keyword = key,
                                            Value = val,
                                        };
                                        // get or update with data from import
                                        paramsList[key] = konPar;
                                        counterAppLock++;
                                        // The UI is pumped after every 16 parameters, so long
                                        // lists do not freeze the form.
                                        if (counterAppLock > 15) { Application.DoEvents(); counterAppLock = 0; }
                                    }
                                }
                                // Pumps once more after the parameter loop, whatever the number of
                                // parameters.
                                Application.DoEvents();
                                // set controller address - always
                                ControllerParameter par = new ControllerParameter { Keyword = "Address", Value = node["address"].InnerText };
                                // get or update with data from import or default value
                                paramsList["Address"] = par;

                                // AddController saves the controller with the collected parameters
                                // and returns its id.
                                int id = HardwareRepository.AddController(kontroler, paramsList.Values.ToList());
                                Application.DoEvents();
                                // A repeated controller ID makes Hashtable.Add throw after the
                                // save. That rolls the controller back and skips its readers.
                                Controller2Id.Add(node["ID"].InnerText, id);

                                AddLog("Added controller " + kontroler.Name);
                            }
                            // Reached with or without a ControllerParameters element. Without one
                            // nothing was written, so the commit keeps nothing.
                            t.Commit();
                        }
                        catch (Exception ex)
                        {
                            t.Rollback();
                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to import controller on line:" + pKomunikacija.Name, "", "ImportControlersFromXML", ex);
                            // Skips the readers of a controller that failed.
                            continue;
                        }
                    }
                    Application.DoEvents();

                    // Readers are read only after the controller's transaction has committed.
                    XmlNode readerList = node.SelectSingleNode("ReadersList");
                    // The null check here keeps a controller without a ReadersList from reaching
                    // ImportReadersFromXML.
                    if (readerList != null) ImportReadersFromXML(readerList, kontroler);
                    Application.DoEvents();
                }
		    }
        }

        /// <summary>
        /// Imports readers of one controller. Each ConnectedPlace must be in Place2Id, otherwise
        /// the unbox throws outside the transaction and ends the import.
        /// </summary>
        private int ImportReadersFromXML(XmlNode pReaderListNode, Controller Kontroler)
        {
            // Stays 0 when there are no Reader children, and becomes 1 as soon as one is read,
            // whether or not it is saved.
            int ret = 0;

            // The argument must not be null. A controller node without ReadersList throws here.
            XmlNodeList ReadersList = pReaderListNode.SelectNodes("Reader");

            log = "";
            // Each Reader child is one reader. The fields read before the transaction are outside
            // any try, so an exception there leaves this method and the callers above.
            foreach (XmlNode node in ReadersList)
            {
                Application.DoEvents();
                ret = 1;
                Reader citalec = new Reader();

                citalec.Name = node["Name"].InnerText;
                // The reader's Parent is the id the controller received when it was saved.
                citalec.Parent = Kontroler.Id;
                // Int32.Parse throws on empty or non-numeric text before the transaction starts.
                citalec.ReaderNumber = Int32.Parse(node["ReaderNumber"].InnerText);

                citalec.ConnectedPlace = (int)Place2Id[node["ConnectedPlace"].InnerText];
                if (node["isTimeAttendance"] != null)
                    citalec.isTimeAttendance = TransformText(node["isTimeAttendance"].InnerText) == "true";
                // Matching is exact and case-sensitive. Only lowercase "wiegand" names the plain
                // Wiegand type, and unknown names also fall back to it.
                switch (node["Type"].InnerText)
                {
                    case "R1D": citalec.Type = ReaderType.R1D;
                        break;
                    case "R4D": citalec.Type = ReaderType.R4D;
                        break;
                    case "R1W+K": citalec.Type = ReaderType.R1W_K;
                        break;
                    case "wiegand": citalec.Type = ReaderType.Wiegand;
                        break;
                    case "Wiegand 26bit": citalec.Type = ReaderType.Wiegand26;
                        break;
                    case "Wiegand 72bit": citalec.Type = ReaderType.Wiegand72;
                        break;
                    case "R1M60": citalec.Type = ReaderType.R1M60;
                        break;
                    case "Magnetic stripe": citalec.Type = ReaderType.MagneticStripe;
                        break;
                    // Two spellings map to the same keyboard type.
                    case "KEYBOARD":
                    case "TIPKOVNICA": citalec.Type = ReaderType.Keyboard;
                        break;
                    // The file name R5W maps to FPV91. The text differs from the enum name.
                    case "R5W": citalec.Type = ReaderType.FPV91;
                        break;
                    case "IO module": citalec.Type = ReaderType.IO;
                        break;
                    case "Key": citalec.Type = ReaderType.Key;
                        break;
                    case "R1W": citalec.Type = ReaderType.R1W;
                        break;
                    case "R4W 26bit": citalec.Type = ReaderType.R4W26;
                        break;
                    case "R4W": citalec.Type = ReaderType.R4W;
                        break;
                    // Unknown reader type names fall back to Wiegand.
                    default: citalec.Type = ReaderType.Wiegand;
                        break;
                }

                // Each reader gets its own transaction, which also covers the place link below.
                using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Parameters start from the defaults for the reader type. File values only
                        // replace keys that already exist, and empty values are ignored.
                        List<ReaderParameter> readerParams = HardwareDefaultsRepository.GetDefaultReaderParametersList(citalec.Type);
                        Application.DoEvents();

                        // With no ReaderParameters element, the reader is saved with the type
                        // defaults unchanged.
                        XmlNode xmlReaderParameters = node.SelectSingleNode("ReaderParameters");
                        if (xmlReaderParameters != null)
                        {
                            // if the parameter list is empty than it will default to parameters defined in the application code
                            if (xmlReaderParameters.HasChildNodes)
                            {
                                // from the list of all available parameters for this reader
                                //  set the parameret values of the user
                                for (int i = 0; i < xmlReaderParameters.ChildNodes.Count; i++)
                                {

                                    if (xmlReaderParameters.ChildNodes[i].InnerText != "")
                                    {
                                        // Keyword comparison is exact and case-sensitive. Names
                                        // not among the defaults are dropped without a log entry.
                                        if (readerParams.Exists(rp => rp.Keyword == xmlReaderParameters.ChildNodes[i].Name))
                                        {
                                            // First looks for the same keyword that Exists just
                                            // found, so it cannot throw here.
                                            readerParams.First(rp => rp.Keyword == xmlReaderParameters.ChildNodes[i].Name).Value = xmlReaderParameters.ChildNodes[i].InnerText;
                                        }
                                    }
                                }
                                Application.DoEvents();
                            }
                        }
                                    
                        // The reader is saved with the merged default and file parameters, and
                        // AddReader returns its id.
                        int id = HardwareRepository.AddReader(citalec, readerParams);
                        // A repeated reader ID throws here after the save, which rolls back the
                        // reader and its place link.
                        Reader2Id.Add(node["ID"].InnerText, id);

                        AddLog("Added reader " + citalec.Name);
                        // The new reader is linked to its place in the same transaction.
                        PlacesRepository.UpdateReaders(citalec.ConnectedPlace, id);
                        AddLog("Connected reader to place" + citalec.Name);

                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to import reader on controller:" + Kontroler.Name, "", "ImportReadersFromXML", ex);
                        // Rolls back the reader and its place link. The loop continues with the
                        // next reader.
                        t.Rollback();
                    }
                }
            }

            Application.DoEvents();
            // 1 when at least one Reader child existed.
            return ret;
        }

        /// <summary>
        /// Returns "true" for "T" or "true". Every other input, including "True", returns "false".
        /// </summary>
        private string TransformText(string toTransform)
        {
            // Comparison is case-sensitive, and surrounding whitespace also gives "false".
            string tfrmtext = "false";
            if (toTransform == "T" || toTransform == "true")
                tfrmtext = "true";
            return tfrmtext;
        }

        /// <summary>
        /// Normalizes integer text: " 007" becomes "7". Returns false, leaving the text unchanged,
        /// when it does not convert.
        /// </summary>
        private bool isInt(ref string text)
        {
            try
            {
                // Convert.ToInt32 accepts surrounding spaces and a sign, so "+5" becomes "5".
                // Empty text, decimals and values outside int range throw and return false.
                int tfrm = Convert.ToInt32(text);
                // Writing back the parsed value normalizes the text for the caller, so "007"
                // becomes "7".
                text = tfrm.ToString();
                return true;
            }
            catch
            {
                // Any exception counts as not an integer. The text keeps its original value.
                return false;
            }
        }

        /// <summary>
        /// Maps an old controller setting name and value to the new setting name and value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="text"></param>
        private void TransformToNew(ref string name, ref string text)
        {
            // Only the time cases assign ok. It tells whether the value converted or whether that
            // case's default must be used.
            bool ok;
            // Names not listed here pass through unchanged.
            switch (name)
            {
                // On and off settings go through TransformText, so their values become "true" or
                // "false".
                case "inuse": name = "InUse"; text = TransformText(text); break;                // ok
                case "ctrtamper": name = "FlagsTamper"; text = TransformText(text); break;         // ok
                case "ctrpreset": name = "PathResetClear"; text = TransformText(text); break;       // ok
                case "ctrpsensor": name = "PathAfterReader"; text = TransformText(text); break;      // separate settings
                case "ctrpread": name = "PathAfterReader"; text = TransformText(text); break;       // separate settings
                case "ctrbasilent": name = "FlagsSilentPrebreak"; text = TransformText(text); break;    // ok
                case "ctrbaasilent": name = "FlagsSilentBreak"; text = TransformText(text); break;     // ok
                case "ctrbuttonevn": name = "FlagsButtonEvent"; text = TransformText(text); break;    // ok
                //All I/O values Relay is missing
                case "I0": name = "Door1NegSensor"; text = TransformText(text); break;
                case "I1": name = "Door1NegSwitch"; text = TransformText(text); break;
                case "I2": name = "Door2NegSensor"; text = TransformText(text); break;
                case "I3": name = "Door2NegSwitch"; text = TransformText(text); break;
                case "I4": name = "Door3NegSensor"; text = TransformText(text); break;
                case "I5": name = "Door3NegSwitch"; text = TransformText(text); break;
                case "I6": name = "Door4NegSensor"; text = TransformText(text); break;
                case "I7": name = "Door4NegSwitch"; text = TransformText(text); break;
                // TimeEnergyFor defaults to 6 when it does not convert, and 0 is raised to 1.
                case "T1": name = "TimeEnergyFor"; ok = isInt(ref text); if (!ok) text = "6"; // ok
                    // Checked after isInt normalized the text, so "00" also becomes "0" and then
                    // "1". The change is logged as a warning.
                    if (text == "0")
                    {
                        text = "1";
                        logger.LogMessage(Message.IMPORT_WARNING, "TimeEnergyFor was 0, changed to 1", "", "", null, 3);
                    }
                    break;
                // Each time setting falls back to its own fixed default when the value does not
                // convert. For example, "T2" with "abc" becomes TimeOpenIn with "3".
                case "T2": name = "TimeOpenIn"; ok = isInt(ref text); if (!ok) text = "3"; break;                // ok
                case "T3": name = "TimeOpenFor"; ok = isInt(ref text); if (!ok) text = "3"; break;              // ok
                case "T4": name = "TimeAlarmIn"; ok = isInt(ref text); if (!ok) text = "4"; break;               // ok
                case "T7": name = "TimeLCDTime"; ok = isInt(ref text); if (!ok) text = "5"; break;               // ok
                case "T8": name = "TimeLastCard"; ok = isInt(ref text); if (!ok) text = "2"; break;              // ok
                case "T9": name = "TimeAlarmPulse"; ok = isInt(ref text); if (!ok) text = "0"; break;            // ok
                case "T10": name = "TimeInputDelay"; ok = isInt(ref text); if (!ok) text = "3"; break;           // ok
                case "O0": name = "OutPolarityDoor1"; text = TransformText(text); break;                 // ok
                case "O1": name = "OutPolarityDoor2"; text = TransformText(text); break;                 // ok
                case "O2": name = "OutPolarityDoor3"; text = TransformText(text); break;                 // ok
                case "O3": name = "OutPolarityDoor4"; text = TransformText(text); break;                 // ok
                // The margin is kept as an integer and falls back to "0".
                case "ctrcncmargin": name = "CntVal"; ok = isInt(ref text); if (!ok) text = "0"; break;       // ok with parameters int
                case "ctrpreset00": name = "PathClearAt00"; text = TransformText(text); break;          // Rex exclusive feature
                case "ctrpglobal": name = "PathGlobalAPB"; text = TransformText(text); break;
                case "T12": name = "TimeExitTime"; ok = isInt(ref text);
                    if (ok)
                    {
                        // Safe to parse: isInt has just succeeded and normalized the text.
                        int tfrm = int.Parse(text);
                        // T12 is divided by 100 with integer division: "1550" becomes "15".
                        tfrm = tfrm / 100;
                        text = tfrm.ToString();
                    }
                    else text = "0";
                    break;          // only Rex exclusive feature
                // The DD settings map to per-door flags through TransformText.
                case "DD0": name = "DBDoor1"; text = TransformText(text); break;        // LX15
                case "DD1": name = "DBDoor2"; text = TransformText(text); break;        // LX15
                case "DD2": name = "DBDoor3"; text = TransformText(text); break;        // LX15
                case "DD3": name = "DBDoor4"; text = TransformText(text); break;        // LX15
            }
        }

        /// <summary>
        /// Only "T" is true. "true" and "1" are false.
        /// </summary>
        public static bool XMLNodeValueToBool(string value)
        {
            if (value == "T")
                return true;
            else
                return false;
        }

        #endregion

        #region TimeTable

        /// <summary>
        /// Returns the new id of the timetable marked as install default, or -1 when none is
        /// marked. Calendars, intervals and statistics used here must be imported first.
        /// </summary>
        public int ImportTimeTablesFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            // Clearing removes timetables without a transaction and leaves interval links and
            // other rows that point at them in place.
            if (clearBeforeImport)
            {
                DomainMaps.TimetableMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<Timetable>.ClearAll(); // clear cache
            }
            // -1 until a node is marked as install default. When several nodes are marked, the
            // last one wins.
            int installUid = -1;

            // Only the first TimeTables element is read.
            XmlNodeList nodeTimeTableList = doc.GetElementsByTagName("TimeTables");
            if (nodeTimeTableList.Count > 0)
            {
                int idTimeTable;

                // new export with only FromTo timetables
                XmlNode timetableNode = nodeTimeTableList[0].FirstChild;
                // The first child decides the format: "TimeTablesRecord" is read field by field,
                // "timetable" is deserialized. Any other first child imports nothing.
                if (timetableNode != null && timetableNode.Name.Equals("TimeTablesRecord"))
                {
                    // Every child is read field by field, whatever its own name, since only the
                    // first child was checked.
                    foreach (XmlNode node in nodeTimeTableList[0])
                    {
                        Timetable newTimeTable = new Timetable();

                        #region set properties

                        // Name and the eight Work fields are required, and Convert.ToInt32 throws
                        // on missing or non-numeric text. No transaction or try is used, so
                        // timetables saved before a failure stay saved.
                        newTimeTable.Name = node["Name"].InnerText;
                        newTimeTable.WorkMonday = Convert.ToInt32(node["WorkMonday"].InnerText);
                        newTimeTable.WorkTuesday = Convert.ToInt32(node["WorkTuesday"].InnerText);
                        // The element is named WorkWednesday while the property is WorkWensday.
                        // The element name is what the file must use.
                        newTimeTable.WorkWensday = Convert.ToInt32(node["WorkWednesday"].InnerText);
                        newTimeTable.WorkThursday = Convert.ToInt32(node["WorkThursday"].InnerText);
                        newTimeTable.WorkFriday = Convert.ToInt32(node["WorkFriday"].InnerText);
                        newTimeTable.WorkSaturday = Convert.ToInt32(node["WorkSaturday"].InnerText);
                        newTimeTable.WorkSunday = Convert.ToInt32(node["WorkSunday"].InnerText);
                        newTimeTable.WorkHoliday = Convert.ToInt32(node["WorkHoliday"].InnerText);
                        XmlNode n = node["ShowEventText"];
                        if (n != null)
                        {
                            // Convert.ToBoolean accepts "true" or "false" in any letter case. "T"
                            // or "1" throws.
                            newTimeTable.ShowEventText = Convert.ToBoolean(node["ShowEventText"].InnerText);
                        }
                        n = node["ShowSaldoText"];
                        if (n != null)
                        {
                            newTimeTable.ShowSaldoText = Convert.ToBoolean(node["ShowSaldoText"].InnerText);
                        }
                        n = node["ShowSumText"];
                        if (n != null)
                        {
                            newTimeTable.ShowSumText = Convert.ToBoolean(node["ShowSumText"].InnerText);
                        }
                        n = node["ShowHourFundText"];
                        if (n != null)
                        {
                            newTimeTable.ShowHourFundText = Convert.ToBoolean(node["ShowHourFundText"].InnerText);
                        }
                        n = node["calendarid"];
                        // calendarid is optional. A value that is not an integer leaves CalendarId
                        // unchanged.
                        int tempcalid = 0;
                        if (n != null)
                        {
                            if (Int32.TryParse(n.InnerText, out tempcalid))
                            {
                                // The calendar id from the file must be in Calendar2Id, whose keys
                                // are ints. A missing id unboxes null and throws.
                                int newCalKey = (int)Calendar2Id[tempcalid];
                                newTimeTable.CalendarId = newCalKey;
                            }
                        }

                        #endregion
                        // Save returns the new id, used for the install default, the map and the
                        // interval links.
                        idTimeTable = TimetablesRepository.Save(newTimeTable);
                        // The attribute is "InstallDefault" in this format and "installDefault" in
                        // the other.
                        XmlNode csvtag = node.Attributes.GetNamedItem("InstallDefault");
                        // Only the exact text "true" marks the install default.
                        if (csvtag != null && csvtag.InnerText == "true")
                        {
                            installUid = idTimeTable;
                        }
                        // A repeated Id throws here after the timetable was saved, which leaves it
                        // in the table but not in the map.
                        TimeTables2Id.Add(node["Id"].InnerText, idTimeTable);
                        Application.DoEvents();

                        #region append intervals
                        n = node["HasIntervals"];
                        if (n != null)
                        {
                            // With "3, 7" the lookups are "3" and "7". A text such as "3;7" stays
                            // one key and is not found.
                            string[] intervals = n.InnerText.Split(',');
                            foreach (string mIntId in intervals)
                            {
                                // Interval ids in HasIntervals are comma separated and trimmed.
                                // Ids not imported are skipped.
                                if (Intervals2Id.ContainsKey(mIntId.Trim()))
                                {
                                    int parentIntId = (int)Intervals2Id[mIntId.Trim()];
                                    // Links use the two-argument overload, with no position from
                                    // the file.
                                    TimetablesRepository.AddIntervalToTimetable(idTimeTable, parentIntId);
                                }
                            }
                        }
                        #endregion 
                    }
                }
                // timetable with or without intervals
                else if (timetableNode != null && timetableNode.Name.Equals("timetable"))
                {
                    // Old and new ids for one node, reused on each pass of the loop.
                    int idOldTimetable, idNewTimetable;
                    Timetable newTimetable;

                    foreach (XmlNode xmlNode in nodeTimeTableList[0])
                    {
                        // Each node is deserialized from its own outer XML, with a new
                        // XmlSerializer per node.
                        string nodeXml = xmlNode.OuterXml;
                        XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                        XmlSerializer serializer = new XmlSerializer(typeof(Fentevo.Domain.Timetable));
                        newTimetable = (Timetable)serializer.Deserialize(reader);
                        // Intervals embedded in the node are dropped. Links come from
                        // BuildLinksForElements.
                        newTimetable.Intervals = null;

                        // The old id is kept as the map key, and Id is zeroed before saving.
                        idOldTimetable = newTimetable.Id;
                        newTimetable.Id = 0;

                        // A statistic id that cannot be mapped becomes 0.
                        if (newTimetable.NoWOStatId > 0 && Statistics2Id.ContainsKey(newTimetable.NoWOStatId.ToString()))
                        {
                            newTimetable.NoWOStatId = (int)Statistics2Id[newTimetable.NoWOStatId.ToString()];
                        }
                        else
                        {
                            newTimetable.NoWOStatId = 0;
                        }

                        // The returned id replaces the old one in TimeTables2Id. The other
                        // deserialized fields are saved as read.
                        idNewTimetable = TimetablesRepository.Save(newTimetable);

                        TimeTables2Id.Add(idOldTimetable.ToString(), idNewTimetable);
                        XmlNode csvtag = xmlNode.Attributes.GetNamedItem("installDefault");
                        // As in the record format, only the exact text "true" counts, and the last
                        // marked node wins.
                        if (csvtag != null && csvtag.InnerText == "true")
                        {
                            installUid = idNewTimetable;
                        }

                        Application.DoEvents();
                    }
                }
            }
            Application.DoEvents();

            // Callers get -1 when no node was marked install default, including when the element
            // is missing.
            return installUid;
        }

        /// <summary>
        /// Links timetables and intervals from the "TimetableIntervals" element using both id maps.
        /// A link with either side not imported is skipped. Returns 1 when at least one entry
        /// exists.
        /// </summary>
        public int BuildLinksForElements(XmlDocument doc)
        {
            // Only the first TimetableIntervals element is read.
            XmlNodeList nodeIntervalsList = doc.GetElementsByTagName("TimetableIntervals");
            int ret = 0;

            int timetableId;
            int intervalId;

            if (nodeIntervalsList.Count > 0)
            {
                foreach (XmlNode node in nodeIntervalsList[0])
                {
                    // Set for each entry, so 1 is returned even when every link is skipped.
                    ret = 1;
                    TimetableInterval intervalLink;
                    string nodeXml = node.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                    XmlSerializer serializer = new XmlSerializer(typeof(TimetableInterval));
                    // Each link deserializes into a TimetableInterval holding the old timetable
                    // id, the old interval id and a position.
                    intervalLink = (TimetableInterval)serializer.Deserialize(reader);

                    // Get new timeTableId
                    if (TimeTables2Id.ContainsKey(intervalLink.TimetableId.ToString()))
                    {
                        timetableId = (int)TimeTables2Id[intervalLink.TimetableId.ToString()];
                    }
                    else
                    {
                        continue;
                    }

                    // Get new intervalId
                    if (Intervals2Id.ContainsKey(intervalLink.IntervalId.ToString()))
                    {
                        intervalId = (int)Intervals2Id[intervalLink.IntervalId.ToString()];
                    }
                    else
                    {
                        continue;
                    }

                    // Uses the position from the file, unlike the record format in
                    // ImportTimeTablesFromXML.
                    TimetablesRepository.AddIntervalToTimetable(timetableId, intervalId, intervalLink.Position);

                    Application.DoEvents();
                }
            }
            Application.DoEvents();

            return ret;
        }

        #endregion

        #region Interval Definicija

        /// <summary>
        /// The clear step also removes timetable links and user status rows before removing the
        /// intervals.
        /// </summary>
        public int ImportIntervalsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                DomainMaps.TimetableIntervalMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<TimetableInterval>.ClearAll(); // clear cache
                DomainMaps.TAUserStatusMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<TAUserStatus>.ClearAll(); // clear cache
                DomainMaps.IntervalMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<Interval>.ClearAll(); // clear cache
            }

            // Only the first Intervals element is read.
            XmlNodeList nodeIntervalList = doc.GetElementsByTagName("Intervals");
            int ret = 0;
            // The interval type list is prepared before any Enum parse of interval types below.
            IntervalTypesCollection.Instance.PrepareIntervalsList();


            if (nodeIntervalList.Count > 0)
            {
                // new export with only FromTo intervals
                XmlNode intervalNode = nodeIntervalList[0].FirstChild;
                // Same two formats as timetables. Any other first child leaves ret at 0.
                if (intervalNode != null && intervalNode.Name.Equals("IntervalsRecord"))
                {
                    // Set before the loop, so 1 is returned even if every interval fails.
                    ret = 1;
                    foreach (XmlNode node in nodeIntervalList[0])
                    {
                        // Each interval has its own try but no transaction. A failure before
                        // CreateInterval saves nothing. A failure at the map entry after it leaves
                        // the interval saved but unmapped.
                        try
                        {
                            Interval newIntervalDefinition = new Interval();

                            newIntervalDefinition.Name = node["Name"].InnerText;
                            logger.LogMessage(Message.IMPORT_USER, "Importing  interval " + newIntervalDefinition.Name, "");
                            // Memo is required. A missing element throws, and this interval is
                            // skipped.
                            newIntervalDefinition.Memo = node["Memo"].InnerText;
                            // Enum.Parse with ignoreCase accepts the name in any case or a number.
                            // Unknown text throws and skips the interval.
                            newIntervalDefinition.Type = (IntervalTypes)System.Enum.Parse(typeof(IntervalTypes), node["Type"].InnerText, true);
                            // When getLicenses returns 4, every imported interval is forced to
                            // type CC, whatever the file says.
                            if (getLicenses() == 4) newIntervalDefinition.Type = IntervalTypes.CC;
                            
                            // StartMin, StopMin, AutoFrom, AutoTo, MaxDuration, the eight day
                            // flags and Button are required. StartAt, StopAt, the modifiers,
                            // StatId, Parent and MaxCount are optional.
                            newIntervalDefinition.StartMin = Int32.Parse(node["StartMin"].InnerText);
                            newIntervalDefinition.StopMin = Int32.Parse(node["StopMin"].InnerText);
                            int start = 0;
                            if (node["StartAt"] != null)
                            {
                                // Text that does not parse gives 0, the same as a missing element.
                                int.TryParse(node["StartAt"].InnerText, out start);
                            }
                            newIntervalDefinition.StartAt = start;
                            int stop = 0;
                            if (node["StopAt"] != null)
                            {
                                int.TryParse(node["StopAt"].InnerText, out stop);
                            }
                            newIntervalDefinition.StopAt = stop;
                            newIntervalDefinition.AutoFrom = Int32.Parse(node["AutoFrom"].InnerText);
                            newIntervalDefinition.AutoTo = Int32.Parse(node["AutoTo"].InnerText);
                            // Only a zero AutoFrom or AutoTo means no modifier. Any other value is
                            // read as before or after.
                            newIntervalDefinition.AutoFromModifier = (newIntervalDefinition.AutoFrom == 0 ? AutoFromModifierType.NONE : AutoFromModifierType.BEFORE);
                            newIntervalDefinition.AutoToModifier = (newIntervalDefinition.AutoTo == 0 ? AutoToModifierType.NONE : AutoToModifierType.AFTER);
                            newIntervalDefinition.MaxDuration = Int32.Parse(node["MaxDuration"].InnerText);
                            // Day flags go through XMLNodeValueToBool, so only "T" sets a day.
                            newIntervalDefinition.Monday = XMLNodeValueToBool(node["Monday"].InnerText);
                            newIntervalDefinition.Tuesday = XMLNodeValueToBool(node["Tuesday"].InnerText);
                            newIntervalDefinition.Wednesday = XMLNodeValueToBool(node["Wednesday"].InnerText);
                            newIntervalDefinition.Thursday = XMLNodeValueToBool(node["Thursday"].InnerText);
                            newIntervalDefinition.Friday = XMLNodeValueToBool(node["Friday"].InnerText);
                            newIntervalDefinition.Saturday = XMLNodeValueToBool(node["Saturday"].InnerText);
                            newIntervalDefinition.Sunday = XMLNodeValueToBool(node["Sunday"].InnerText);
                            newIntervalDefinition.Holiday = XMLNodeValueToBool(node["Holiday"].InnerText);
                            newIntervalDefinition.Button = Int32.Parse(node["Button"].InnerText);

                            StartAtModifierType startAtModifier = StartAtModifierType.NONE;
                            // Enum.TryParse here is case-sensitive. Unknown text leaves the
                            // modifier at the Interval default.
                            if (node["StartAtModifier"] != null && Enum.TryParse(node["StartAtModifier"].InnerText, out startAtModifier))
                            {
                                newIntervalDefinition.StartAtModifier = startAtModifier;
                            }
                            StopAtModifierType stopAtModifier = StopAtModifierType.NONE;
                            if (node["StopAtModifier"] != null && Enum.TryParse(node["StopAtModifier"].InnerText, out stopAtModifier))
                            {
                                newIntervalDefinition.StopAtModifier = stopAtModifier;
                            }
                            XmlNode n = node["StatId"];
                            if (n != null)
                            {
                                // A StatId missing from Statistics2Id leaves StatisticId at its
                                // default instead of throwing.
                                if (Statistics2Id.ContainsKey(node["StatId"].InnerText))
                                {
                                    newIntervalDefinition.StatisticId = (int)Statistics2Id[node["StatId"].InnerText];
                                }
                            }
                            n = node["MaxDurationModifier"];
                            if (n != null)
                            {
                                // Unlike the other modifiers, Enum.Parse throws on unknown text
                                // here, which skips the interval.
                                newIntervalDefinition.MaxDurationModifier = (MaxDurationModifierType)Enum.Parse(typeof(MaxDurationModifierType), node["MaxDurationModifier"].InnerText);
                            }

                            if (node["Parent"] != null)
                            {
                                if (node["Parent"].InnerText != "0")
                                {
                                    // The parent timetable must already be in TimeTables2Id. A
                                    // missing key unboxes null and throws, which skips this
                                    // interval through the catch below.
                                    newIntervalDefinition.Parent = (int)TimeTables2Id[node["Parent"].InnerText];
                                }
                            }
                            int count = 0;
                            n = node["MaxCount"];
                            // MaxCount is set only when present and an integer.
                            if (n != null && Int32.TryParse(node["MaxCount"].InnerText, out count))
                            {
                                newIntervalDefinition.MaxCount = count;
                            }

                            // CreateInterval is expected to fill in the new Id, which is then
                            // mapped.
                            TimetablesRepository.CreateInterval(newIntervalDefinition.Parent, newIntervalDefinition);
                            // Keyed by the "Id" element text, the same ids that HasIntervals lists
                            // in record-format timetables.
                            Intervals2Id.Add(node["Id"].InnerText, newIntervalDefinition.Id);

                        }
                        catch (Exception ex)
                        {
                            //problem with importing certain interval
                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "Exception importing Intervals", ex.Message);
                        }
                        Application.DoEvents();
                    }
                }
                // interval only
                else if (intervalNode != null && intervalNode.Name.Equals("interval"))
                {

                    int interval;
                    int oldInterval = 0;
                    int firstNewIntervalId = 0;
                    // Track whether any interval was created and which id came first, for the
                    // relink pass below.
                    bool isFirstInterval = true;

                    foreach (XmlNode xmlNode in nodeIntervalList[0])
                    {
                        // Set for each child read, including skipped system intervals.
                        ret = 1;
                        string nodeXml = xmlNode.OuterXml;
                        XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                        XmlSerializer serializer = new XmlSerializer(typeof(Fentevo.Domain.Interval));
                        // The deserialized interval still holds the file's ids in Id and in its
                        // link fields.
                        Interval newIntervalDefinition = (Interval)serializer.Deserialize(reader);
                        // System intervals from the file are imported only when the tables were
                        // cleared first. Otherwise they are skipped and not added to Intervals2Id.
                        if (!newIntervalDefinition.system || (newIntervalDefinition.system & clearBeforeImport))
                        {
                            // Statistics must be imported before intervals. A statistic id that
                            // cannot be mapped becomes 0.
                            if (newIntervalDefinition.StatisticId > 0 && Statistics2Id.ContainsKey(newIntervalDefinition.StatisticId.ToString()))
                            {
                                newIntervalDefinition.StatisticId = (int)Statistics2Id[newIntervalDefinition.StatisticId.ToString()];
                            }
                            else
                            {
                                newIntervalDefinition.StatisticId = 0;
                            }

                            oldInterval = newIntervalDefinition.Id;
                            newIntervalDefinition.Id = 0;

                            // Created without a parent timetable. Links to timetables come from
                            // BuildLinksForElements.
                            interval = TimetablesRepository.CreateInterval(0, newIntervalDefinition, true);
                            if (isFirstInterval)
                            {
                                isFirstInterval = false;
                                // Only the first created id is kept. It is the lower bound of the
                                // relink query below.
                                firstNewIntervalId = interval;
                            }

                            // A repeated old id throws here and ends the method, since this loop
                            // has no try.
                            Intervals2Id.Add(oldInterval.ToString(), interval);
                        }

                        Application.DoEvents();
                    }

                    // relink imported intervals that reference other imported intervals
                    if (!isFirstInterval)
                    {
                        // This selects the intervals created in this run, relying on new ids being
                        // at least the first id created here. Links still point at ids from the
                        // file and are resolved through Intervals2Id.
                        foreach (Interval linkedInterval in FentevoObjectCollection<Interval>.GetAll().Where(ivl => (ivl.AddEntryInterval > 0 || ivl.AddExitInterval > 0 || ivl.LatenessInterval > 0) && ivl.Id >= firstNewIntervalId))
                        {
                            // Set when at least one link was rewritten. Only then is the interval
                            // saved.
                            bool changed = false;
                            // A link holding 0 goes to the else branch and is written back as 0,
                            // which changes nothing.
                            if (linkedInterval.AddEntryInterval != 0 && Intervals2Id.ContainsKey(linkedInterval.AddEntryInterval.ToString()))
                            {
                                linkedInterval.AddEntryInterval = (int)Intervals2Id[linkedInterval.AddEntryInterval.ToString()];
                                changed = true;
                            }
                            else
                            {
                                // A link whose old id was not imported is cleared to 0. It is
                                // saved only if some other link of the same interval changed.
                                linkedInterval.AddEntryInterval = 0;
                            }
                            if (linkedInterval.AddExitInterval != 0 && Intervals2Id.ContainsKey(linkedInterval.AddExitInterval.ToString()))
                            {
                                linkedInterval.AddExitInterval = (int)Intervals2Id[linkedInterval.AddExitInterval.ToString()];
                                changed = true;
                            }
                            else
                            {
                                linkedInterval.AddExitInterval = 0;
                            }
                            if (linkedInterval.LatenessInterval != 0 && Intervals2Id.ContainsKey(linkedInterval.LatenessInterval.ToString()))
                            {
                                linkedInterval.LatenessInterval = (int)Intervals2Id[linkedInterval.LatenessInterval.ToString()];
                                changed = true;
                            }
                            else
                            {
                                linkedInterval.LatenessInterval = 0;
                            }
                            if (changed)
                            {
                                // Save writes the rewritten links together with any links cleared
                                // to 0.
                                FentevoObjectCollection<Interval>.Save(linkedInterval);
                            }
                        }
                    }
                }
            }


            Application.DoEvents();

            // 1 when the element had a child in a recognized format, otherwise 0.
            return ret;
        }
        #endregion

        #region Codeks 9.103 - TA daily sum settings

        // Codeks 9.103
        public int ImportTADailySumSettingsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                // Passes null instead of an empty parameter list. The empty where text removes
                // every row.
                DomainMaps.TADailySumSettingMap.DeleteAllWhere("", null); // delete without restrictions
                FentevoObjectCollection<TADailySumSetting>.ClearAll(); // clear cache
            }

            // The setting Id is replaced after saving, so TADailySumSetting2Id maps file ids to
            // new ids.
            List<TADailySumSetting> tADailySumSettings = GetDeserializedObjectsFromXML<TADailySumSetting>(doc);

            //update previous settings to V9 settings
            foreach (TADailySumSetting setting in tADailySumSettings)
            {
                // The file id is read before Id is zeroed, so it can serve as the map key.
                string previousId = setting.Id.ToString();
                setting.Id = 0;
                // A statistic id missing from the map becomes null instead of throwing.
                setting.StatisticId = Statistics2Id[setting.StatisticId.ToString()] as int?;
                // Save fills in setting.Id, which the map entry reads.
                FentevoObjectCollection<TADailySumSetting>.Save(setting);
                // A repeated file id makes Hashtable.Add throw and ends the method.
                TADailySumSetting2Id.Add(previousId, setting.Id);
            }

            // Counts the settings found. If this line is reached, every one of them was saved.
            return tADailySumSettings.Count;
        }

        // Codeks 9.103
        public int ImportTimetableTADailySumSettingsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                DomainMaps.TimetableTADailySumSettingMap.DeleteAllWhere("", null); // delete without restrictions
                FentevoObjectCollection<TimetableTADailySumSetting>.ClearAll(); // clear cache
            }

            // Links are read by class name from anywhere in the document through
            // GetDeserializedObjectsFromXML.
            List<TimetableTADailySumSetting> tADailySumMaps = GetDeserializedObjectsFromXML<TimetableTADailySumSetting>(doc);

            //update previous settings to V9 settings

            foreach (TimetableTADailySumSetting map in tADailySumMaps)
            {
                // Missing keys give null through "as int?", so no exception is thrown here.
                int? timetableId = TimeTables2Id[map.TimetableId.ToString()] as int?;
                int? dailySumSettingId = TADailySumSetting2Id[map.TADailySumSettingId.ToString()] as int?;
                // Links whose timetable or daily-sum setting was not imported are skipped
                // silently. The return value still counts them.
                if (timetableId.HasValue && dailySumSettingId.HasValue)
                {
                    // The link is inserted as a new row that points at the new ids.
                    map.Id = 0;
                    map.TimetableId = timetableId.Value;
                    map.TADailySumSettingId = dailySumSettingId.Value;
                    FentevoObjectCollection<TimetableTADailySumSetting>.Save(map);
                }
            }

            return tADailySumMaps.Count;
        }

        /// <summary>
        /// Deserializes all element T from xml file using XMLSerializer. XML File must be written using the XMLSerializer.
        /// </summary>
        /// <typeparam name="T">Type of element</typeparam>
        /// <param name="doc">XML File</param>
        /// <returns>List of all deserialized T elements in XML File</returns>
        private List<T> GetDeserializedObjectsFromXML<T>(XmlDocument doc)
            where T : class
        {
            // Elements are found by the type's class name anywhere in the document, so nesting in
            // the file does not matter.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Filled in document order.
            List<T> objectList = new List<T>();

            // Nested elements with the same class name, at any depth, are also returned.
            foreach (XmlNode node in doc.GetElementsByTagName(typeof(T).Name))
            {
                // XmlNodeReader reads the node in place, without writing it to a string first.
                using (XmlNodeReader reader = new XmlNodeReader(node))
                {
                    // The result is cast with as, so a null result is skipped instead of added.
                    T obj = serializer.Deserialize(reader) as T;
                    if (obj != null)
                    {
                        objectList.Add(obj);
                    }
                }
            }

            return objectList;
        }

        #endregion


        #region Access collections 2.34

        /// <summary>
        /// Access groups are added by name. Their file ids go to AccessCollection2Id for accesses
        /// and user groups. The clear step removes only group revisions, those with GroupId above
        /// 0.
        /// </summary>
        public int ImportAccessCollectionFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            logger.LogMessage(Message.IMPORT_ACTION_TYPE, "IN", "", "ImportAccessCollectionFromXML");

            if (clearBeforeImport)
            {
                logger.LogMessage(Message.IMPORT_ACTION_TYPE, "Delete old data", "", "ImportAccessCollectionFromXML");
                // Clears access group rows and their cache, plus group revisions. User revisions
                // stay.
                DomainMaps.AccessesCollectionMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<AccessesCollection>.ClearAll(); // clear cache
                DomainMaps.AccessRevisionMap.DeleteAllWhere("WHERE GroupId > 0", new List<DbMapParameter>());
            }

            // Only the first AccessCollection element is read.
            XmlNodeList nodeAccessGroupList = doc.GetElementsByTagName("AccessCollection");
            int ret = 0;

            if (nodeAccessGroupList.Count > 0)
            {
                ret = 1;

                foreach (XmlNode node in nodeAccessGroupList[0])
                {
                    // A new group is added for each node, named by its Name element.
                    AccessesCollection accessCollection = AccessGroupsRepository.Add(node["Name"].InnerText);
                    int idAccGr = accessCollection.Id;

                    // The log line shows the file id after "x" and the new id after "c".
                    logger.LogMessage(Message.IMPORT_ACTION_TYPE, "Added [x " + node["Id"].InnerText + "]  [c " + idAccGr.ToString() + "] " + accessCollection.Name, "", "ImportAccessCollectionFromXML");
                    // A repeated Id throws here after the group was added, and with no try the
                    // method ends.
                    AccessCollection2Id.Add(node["Id"].InnerText, idAccGr);

                    Application.DoEvents();


                }
            }

            Application.DoEvents();

            return ret;
        }
        #endregion

        #region Accesses 2.35

        /// <summary>
        /// Needs timetables, places, access groups and users imported first. A missing timetable or
        /// place unboxes null and throws, which ends the import.
        /// </summary>
        public int ImportAccessesFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            logger.LogMessage(Message.IMPORT_ACTION_TYPE, "IN", "", "ImportAccessesFromXML");

            if (clearBeforeImport)
            {
                logger.LogMessage(Message.IMPORT_ACTION_TYPE, "Delete old data", "", "ImportAccessesFromXML");
                // Every access row is deleted, for users and groups alike. The cache is not
                // cleared here.
                DomainMaps.AccessMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            }

            // Only the first Accesses element is read.
            XmlNodeList nodeAccessGroupList = doc.GetElementsByTagName("Accesses");
            int ret = 0;

            if (nodeAccessGroupList.Count > 0)
            {
                ret = 1;

                int idAccGr;

                foreach (XmlNode node in nodeAccessGroupList[0])
                {
                    Access access = new Access();
                    // Action must be an integer and Disabled a value bool.Parse accepts, "true" or
                    // "false" in any case. Anything else throws and ends the method.
                    access.Action = int.Parse(node["Action"].InnerText);
                    // TimeTable and Place must name imported ids. These lookups have no
                    // ContainsKey check.
                    access.Timetable = (int)TimeTables2Id[node["TimeTable"].InnerText];
                    access.Place = (int)Place2Id[node["Place"].InnerText];
                    access.DisableAccess = bool.Parse(node["Disabled"].InnerText);
                    // 0 marks an access with no group, which the check below relies on.
                    access.AccessGroup = 0;

                    // This local hides the public log field.
                    string log = "Adding access xmlId= " + node["Id"].InnerText;

                    logger.LogMessage(Message.IMPORT_ACTION_TYPE_COMMENT, log, "", "ImportAccessesFromXML");
                    // An AccessGroup id not imported through this instance leaves the access
                    // without a group.
                    if (AccessCollection2Id.ContainsKey(node["AccessGroup"].InnerText))
                    {
                        access.AccessGroup = (int)AccessCollection2Id[node["AccessGroup"].InnerText];
                        logger.LogMessage(Message.IMPORT_ACTION_TYPE_COMMENT, "  access of codeks group " + access.AccessGroup.ToString(), "", "ImportAccessesFromXML");
                        
                        // The group's first revision at the initial revision date is linked.
                        // Without one, the revision id is 0.
                        AccessRevision accessRevision = AccessRevisionsRepository.GetFirstByGroupId(access.AccessGroup, AccessRevision.InitialRevisionDate);

                        if (accessRevision == null)
                        {
                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "Can't get revision for access", "", "ImportAccessesFromXML");
                        }

                        access.AccessRevisionId = accessRevision == null ? 0 : accessRevision.Id;

                        log = log + " to group [x " + node["AccessGroup"].InnerText + "]  [c " + access.AccessGroup.ToString() + "] ";
                    }
                    access.UserId = 0;
                    // A UserCode not in UserCode2Id leaves UserId at 0. With no group either, the
                    // access is only logged.
                    if (UserCode2Id.ContainsKey(node["UserCode"].InnerText))
                    {
                        access.UserId = (int)UserCode2Id[node["UserCode"].InnerText];
                        // A user access takes the user's revision, overriding any group revision
                        // set above.
                        access.AccessRevisionId = AccessRevisionsRepository.GetFirstByUserId(access.UserId, AccessRevision.InitialRevisionDate).Id;
                        log = log + " to user [x " + node["UserCode"].InnerText + "]  [c " + access.UserId.ToString() + "] ";
                    }

                    // Accesses with neither a mapped group nor a mapped user are only logged, not
                    // saved.
                    if (access.UserId == 0 && access.AccessGroup == 0)
                    {
                        logger.LogMessage(Message.IMPORT_USER_UPDATE, log + " has an error! access.UserId == 0 && access.AccessGroup == 0", "", "ImportAccessesFromXML");
                    }
                    else
                    {
                        // AddAccess returns the new access id, stored in the reused variable.
                        idAccGr = AccessGroupsRepository.AddAccess(access);

                        logger.LogMessage(Message.IMPORT_ACTION_TYPE, log + " new AccessId = " + idAccGr.ToString(), "", "ImportAccessesFromXML");

                        // A repeated access Id throws here after the access was added.
                        Accesses2Id.Add(node["Id"].InnerText, idAccGr);

                        Application.DoEvents();
                    }

                }
            }

            Application.DoEvents();

            return ret;
        }

        #endregion 2.35

        #region UserAccessGroup 2.36
        /// <summary>
        /// Needs users and access groups from this run. An unknown uid unboxes null and throws
        /// outside the try, which ends the import.
        /// </summary>
        public int ImportUserAccessGroupsFromXML(XmlDocument doc, bool clearBeforeImport = false, bool isTA = true, DateTime taStartDate = new DateTime())
        {
            logger.LogMessage(Message.IMPORT_ACTION_TYPE, "IN", "", "ImportUserAccessGroupsFromXML");

            if (clearBeforeImport)
            {
                logger.LogMessage(Message.IMPORT_ACTION_TYPE, "Delete old data", "", "ImportUserAccessGroupsFromXML");
                // Only user-to-group rows are deleted, with no cache clear.
                DomainMaps.UserAccessGroupMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            }

            int ret = 0;

            // Only the first UserAccessGroup element is read.
            XmlNodeList nodeUserAccessGroupList = doc.GetElementsByTagName("UserAccessGroup");
            if (nodeUserAccessGroupList.Count > 0)
            {
                ret = 1;

                foreach (XmlNode node in nodeUserAccessGroupList[0])
                {
                    // uid must be a user code imported through this instance.
                    User user = UsersRepository.GetUser((int)UserCode2Id[node["uid"].InnerText]);
                    // The user's first revision at the initial revision date is used, or 0 when
                    // there is none.
                    AccessRevision ar = AccessRevisionsRepository.GetFirstByUserId(user.Id, AccessRevision.InitialRevisionDate);
                    var arId = ar == null ? 0 : ar.Id;

                    try
                    {
                        // aid is looked up in AccessCollection2Id. An unknown aid throws inside
                        // the try, so the link is not added, and the user is still saved below.
                        AccessesCollection aCollection = FentevoObjectCollection<AccessesCollection>.Get((int)AccessCollection2Id[node["aid"].InnerText]);

                        if (aCollection != null)
                        {
                            UserAccessGroup usrAccessGroup = new UserAccessGroup();
                            usrAccessGroup.Aid = aCollection.Id;
                            usrAccessGroup.Uid = user.Id;
                            // The card number is copied from the user when the link is made.
                            usrAccessGroup.CardNumber = user.Card;
                            usrAccessGroup.AccessRevisionId = arId;
                            // The link row goes straight into the domain map, not through a
                            // repository.
                            DomainMaps.UserAccessGroupMap.Insert(usrAccessGroup);
                        }
                    }
                    catch (Exception ee)
                    {
                        string info = ee.Message;
                    }
                    // The user is saved for every node, whether or not a link was added.
                    FentevoObjectCollection<User>.Save(user);

                    Application.DoEvents();
                }
            }

            Application.DoEvents();

            return ret;
        }
        #endregion


        #region Imports specific to TA
        /// <summary>
        /// Creates a new group with the given name and adds every time-attendance user to it
        /// without a revision.
        /// </summary>
        public void AddUsersToTAGroup(string groupName)
        {
            // Add creates the group from the name and returns it with its id.
            var taGroup = AccessGroupsRepository.Add(groupName);
            int AccGrId = taGroup.Id;

            // GetTAUsers supplies the users to link.
            List<User> TAUsers = UsersRepository.GetTAUsers();
            foreach (User u in TAUsers)
            {

                UserAccessGroup usrAccessGroup = new UserAccessGroup();
                usrAccessGroup.Aid = AccGrId;
                usrAccessGroup.Uid = u.Id;
                usrAccessGroup.CardNumber = u.Card;
                // Links made here carry revision id 0.
                usrAccessGroup.AccessRevisionId = 0;
                DomainMaps.UserAccessGroupMap.Insert(usrAccessGroup);
            }
        }
        #endregion

        #region Work obligation calendar

        // Codeks 8.138
        public int ImportWOCalendarsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            // Calendars and their data rows are deleted together with their caches.
            if (clearBeforeImport)
            {
                DomainMaps.WorkObligationCalendarMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<WorkObligationCalendar>.ClearAll(); // clear cache

                DomainMaps.WorkObligationCalendarDataMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<WorkObligationCalendarData>.ClearAll(); // clear cache
            }

            // Never changed below.
            int ret = 0;

            // Only the first WOCalendars element is read.
            XmlNodeList nodeWOCalendarList = doc.GetElementsByTagName("WOCalendars");
            if (nodeWOCalendarList.Count > 0)
            {
                // One serializer is reused for every calendar node.
                XmlSerializer serializer = new XmlSerializer(typeof(WorkObligationCalendar));
                foreach (XmlNode node in nodeWOCalendarList[0])
                {
                    WorkObligationCalendar newCal = null;
                    string nodeXml = node.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                    newCal = (WorkObligationCalendar)serializer.Deserialize(reader);
                    if (newCal != null)
                    {
                        // The old id becomes the int key in Calendar2Id, and Id is zeroed before
                        // Create.
                        int oldCalId = newCal.Id;
                        newCal.Id = 0;
                        int newCalId = WOCalendarRepository.Create(newCal);
                        // A repeated old calendar id throws here and ends the method.
                        Calendar2Id.Add(oldCalId, newCalId);
                    }
                }
            }

            // Calendar data is read after all calendars, so every parent from this file is already
            // mapped.
            XmlNodeList nodeWOCalendarDataList = doc.GetElementsByTagName("WOCalendarDatas");
            if (nodeWOCalendarDataList.Count > 0)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(WorkObligationCalendarData));
                foreach (XmlNode node in nodeWOCalendarDataList[0])
                {
                    WorkObligationCalendarData newCalData = null;
                    string nodeXml = node.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                    newCalData = (WorkObligationCalendarData)serializer.Deserialize(reader);
                    // Data whose Parent calendar was not imported through this instance is
                    // skipped.
                    if (newCalData != null && Calendar2Id.ContainsKey(newCalData.Parent))
                    {
                        // Parent is an int, matching the int keys of Calendar2Id.
                        newCalData.Parent = (int)Calendar2Id[newCalData.Parent];
                        int id = WOCalendarDataRepository.Create(newCalData);
                    }
                }
            }

            // Always returns 0.
            return ret;
        }

        #endregion

        #region Macro

        // Codeks 8.137
        public int ImportMacroFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                DomainMaps.MacroMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<Macro>.ClearAll(); // clear cache
            }
            int ret = 0;

            // all input macro data objects
            Hashtable macroData2Id = new Hashtable();

            // The first element named Macro holds the macros as its children.
            XmlNodeList nodeMacroList = doc.GetElementsByTagName("Macro");
            // The id initially holds the node count. It is overwritten before any use.
            int id = nodeMacroList.Count;
            macroData2Id.Clear();
            if (nodeMacroList.Count > 0)
            {
                ret = 1;
                // first create all macro objects
                foreach (XmlNode node in nodeMacroList[0])
                {
                    // The first pass saves each macro with only its name, so that name references
                    // resolve in the second pass whatever the file order.
                    Macro newMacro = new Macro();
                    newMacro.Name = node["Name"].InnerText;

                    id = MacrosRepository.Add(newMacro);
                    // A repeated name makes Hashtable.Add throw outside any try, which ends the
                    // import after the earlier macros were added.
                    macroData2Id.Add(newMacro.Name, id);
                }

                // now define all the parameters for each macro 
                foreach (XmlNode node in nodeMacroList[0])
                {
                    try
                    {
                        // Macros are keyed by name. Two macros with the same name make the first
                        // pass throw on Add.
                        id = (int)macroData2Id[node["Name"].InnerText];
                        // Loads the macro saved in the first pass so its fields can be filled in.
                        Macro newMacroDefinition = FentevoObjectCollection<Macro>.Get(id);
                        string data;
                        // GetText returns an empty string for a missing child, and empty fields
                        // are left as they are.
                        data = GetText(node, "Show");
                        // Show accepts "true" or any positive integer. Other non-numeric text
                        // throws and marks the whole import as -1.
                        if (data == "true" || (data != "" && Int32.Parse(data) > 0))
                            newMacroDefinition.Show = true;
                        else newMacroDefinition.Show = false;
                        data = GetText(node, "EventReader");
                        // A failure at any field leaves the macro row from the first pass with
                        // only its name, since the Save below is never reached.
                        if (data != "") newMacroDefinition.EventReader = Int32.Parse(data);
                        data = GetText(node, "EventId");
                        if (data != "") newMacroDefinition.EventId = Int32.Parse(data);
                        data = GetText(node, "Output0");
                        if (data != "") newMacroDefinition.Output0 = Int32.Parse(data);
                        data = GetText(node, "Output1");
                        if (data != "") newMacroDefinition.Output1 = Int32.Parse(data);
                        data = GetText(node, "Output2");
                        if (data != "") newMacroDefinition.Output2 = Int32.Parse(data);
                        data = GetText(node, "Output3");
                        if (data != "") newMacroDefinition.Output3 = Int32.Parse(data);
                        data = GetText(node, "Reader1");
                        if (data != "") newMacroDefinition.Reader1 = Int32.Parse(data);
                        data = GetText(node, "Reader2");
                        if (data != "") newMacroDefinition.Reader2 = Int32.Parse(data);
                        data = GetText(node, "Reader3");
                        if (data != "") newMacroDefinition.Reader3 = Int32.Parse(data);
                        data = GetText(node, "Reader4");
                        if (data != "") newMacroDefinition.Reader4 = Int32.Parse(data);
                        data = GetText(node, "Reader5");
                        if (data != "") newMacroDefinition.Reader5 = Int32.Parse(data);
                        data = GetText(node, "Reader6");
                        if (data != "") newMacroDefinition.Reader6 = Int32.Parse(data);
                        data = GetText(node, "Reader7");
                        if (data != "") newMacroDefinition.Reader7 = Int32.Parse(data);
                        data = GetText(node, "Reader8");
                        if (data != "") newMacroDefinition.Reader8 = Int32.Parse(data);
                        data = GetText(node, "Reader9");
                        if (data != "") newMacroDefinition.Reader9 = Int32.Parse(data);
                        data = GetText(node, "Reader10");
                        if (data != "") newMacroDefinition.Reader10 = Int32.Parse(data);
                        data = GetText(node, "Reader11");
                        if (data != "") newMacroDefinition.Reader11 = Int32.Parse(data);
                        data = GetText(node, "Reader12");
                        if (data != "") newMacroDefinition.Reader12 = Int32.Parse(data);
                        data = GetText(node, "Reader13");
                        if (data != "") newMacroDefinition.Reader13 = Int32.Parse(data);
                        data = GetText(node, "Reader14");
                        if (data != "") newMacroDefinition.Reader14 = Int32.Parse(data);
                        data = GetText(node, "Reader15");
                        if (data != "") newMacroDefinition.Reader15 = Int32.Parse(data);
                        data = GetText(node, "Reader16");
                        if (data != "") newMacroDefinition.Reader16 = Int32.Parse(data);
                        data = GetText(node, "Input0Condition");
                        if (data != "") newMacroDefinition.Input0Condition = Int32.Parse(data);
                        data = GetText(node, "Input0Macro");
                        // Input and time macro references are names of macros from the same file.
                        // An unknown name unboxes null and throws.
                        if (data != "") newMacroDefinition.Input0Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Input1Condition");
                        if (data != "") newMacroDefinition.Input1Condition = Int32.Parse(data);
                        data = GetText(node, "Input1Macro");
                        if (data != "") newMacroDefinition.Input1Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Input2Condition");
                        if (data != "") newMacroDefinition.Input2Condition = Int32.Parse(data);
                        data = GetText(node, "Input2Macro");
                        if (data != "") newMacroDefinition.Input2Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Input3Condition");
                        if (data != "") newMacroDefinition.Input3Condition = Int32.Parse(data);
                        data = GetText(node, "Input3Macro");
                        if (data != "") newMacroDefinition.Input3Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Input4Condition");
                        if (data != "") newMacroDefinition.Input4Condition = Int32.Parse(data);
                        data = GetText(node, "Input4Macro");
                        if (data != "") newMacroDefinition.Input4Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Input5Condition");
                        if (data != "") newMacroDefinition.Input5Condition = Int32.Parse(data);
                        data = GetText(node, "Input5Macro");
                        if (data != "") newMacroDefinition.Input5Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Input6Condition");
                        if (data != "") newMacroDefinition.Input6Condition = Int32.Parse(data);
                        data = GetText(node, "Input6Macro");
                        if (data != "") newMacroDefinition.Input6Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Input7Condition");
                        if (data != "") newMacroDefinition.Input7Condition = Int32.Parse(data);
                        data = GetText(node, "Input7Macro");
                        if (data != "") newMacroDefinition.Input7Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Time0Duration");
                        if (data != "") newMacroDefinition.Time0Duration = Int32.Parse(data);
                        data = GetText(node, "Time0Macro");
                        if (data != "") newMacroDefinition.Time0Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Time1Duration");
                        if (data != "") newMacroDefinition.Time1Duration = Int32.Parse(data);
                        data = GetText(node, "Time1Macro");
                        if (data != "") newMacroDefinition.Time1Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Time2Duration");
                        if (data != "") newMacroDefinition.Time2Duration = Int32.Parse(data);
                        data = GetText(node, "Time2Macro");
                        if (data != "") newMacroDefinition.Time2Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        data = GetText(node, "Time3Duration");
                        if (data != "") newMacroDefinition.Time3Duration = Int32.Parse(data);
                        data = GetText(node, "Time3Macro");
                        if (data != "") newMacroDefinition.Time3Macro = FentevoObjectCollection<Macro>.Get((int)macroData2Id[data]).Id;
                        // Reached only when every field parsed and every referenced macro was
                        // found.
                        FentevoObjectCollection<Macro>.Save(newMacroDefinition);
                    }
                    catch (Exception ex)
                    {
                        // The log text is reset for each failing macro, so only the last failure's
                        // text remains.
                        log = "";
                        AddLog("Problem importing macro: " + node["Name"]);
                        AddLog("Error: " + ex.Message);
                        AddLog("Possibly corupted XML file: ");
                        // One failed macro makes the whole call return -1, but the remaining
                        // macros are still processed.
                        ret = -1;
                    }
                    Application.DoEvents();
                }
            }
            Application.DoEvents();

            return ret;
        }

        /// <summary>
        /// Returns the inner text of the named child, or an empty string when the child is absent.
        /// </summary>
        private string GetText(XmlNode macroData, string childName)
        {
            string ret = "";
            // The child name is used as a relative XPath, so only a direct child with that name is
            // found.
            XmlNode node = macroData.SelectSingleNode(childName);
            if (node != null) ret = node.InnerText;
            return ret;
        }
        #endregion

        #region Statistics
        // Codeks 9.101
        public int ImportStatisticsFromXML(XmlDocument doc, bool clearBeforeImport = false, bool isIntialImport = false)
        {
            if (clearBeforeImport)
            {
                // Statistics and statistics groups are deleted together with their caches.
                DomainMaps.StatisticMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                DomainMaps.StatisticsGroupMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
                FentevoObjectCollection<Statistic>.ClearAll(); // clear cache
                FentevoObjectCollection<StatisticsGroup>.ClearAll(); // clear cache
            }
            // Only the first statisticsgroups element is read.
            XmlNodeList statsGroups = doc.GetElementsByTagName("statisticsgroups");
            if (statsGroups.Count > 0)
            {
                int statId = 0;
                foreach (XmlNode node in statsGroups[0])
                {
                    StatisticsGroup group = new StatisticsGroup();
                    string nodeXml = node.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                    XmlSerializer serializer = new XmlSerializer(typeof(StatisticsGroup));
                    group = (StatisticsGroup)serializer.Deserialize(reader);
                    // Id is zeroed so SaveStatisticsGroup stores a new group and returns its id.
                    group.Id = 0;
                    statId = StatisticsRepository.SaveStatisticsGroup(group);
                    // The key is the node's "id" attribute, not the deserialized Id. A node
                    // without the attribute throws.
                    StatisticsGroups2Id.Add(node.Attributes.GetNamedItem("id").InnerText, statId);
                }
            }
            XmlNodeList statsIcons = doc.GetElementsByTagName("statisticicons");
            // Maps an icon name from the file to the name it was written under, when a clash
            // forced a new name.
            Dictionary<string, string> iconsDict = new Dictionary<string, string>();
            if (statsIcons.Count > 0)
            {
                Dictionary<string, string> iconsListCurrent = new Dictionary<string, string>();
                // Existing icons are read and encoded so their content can be compared with the
                // imported base64 text.
                foreach (string iname in FentevoObjectCollection<Statistic>.GetAll().Select(st => st.IconName).Distinct().Where(iname => !String.IsNullOrWhiteSpace(iname)).ToList())
                {
                    // GetAndEncodeImage reads the icon file and returns its content as text to
                    // compare with the imported base64 data.
                    TAStatisticsExport sx = new TAStatisticsExport();
                    string str = sx.GetAndEncodeImage(JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, iname));
                    // When it returns null, the name is left out, so a file icon with that name is
                    // later written under its own name.
                    if (str != null)
                    {
                        iconsListCurrent.Add(iname, str);
                    }
                }

                // Only the first statisticicons element is read.
                XmlNode node = statsIcons[0];
                IconsWrapper wrapper = null;
                var nodeXml = node.OuterXml;
                var reader = XmlReader.Create(new StringReader(nodeXml));
                var serializer = new XmlSerializer(typeof(IconsWrapper));
                wrapper = (IconsWrapper)serializer.Deserialize(reader);
                // Each icon from the file is either reused, written under a new name, or written
                // under its own name.
                foreach (IconWrapper iconWrapper in wrapper.listIcons)
                {
                    if (iconsListCurrent.ContainsKey(iconWrapper.iconName))
                    {
                        // Compared as base64 text. Equal content means the existing icon is reused
                        // and nothing is written.
                        string s = iconWrapper.iconFile;
                        // When an icon of the same name already exists with different content, the
                        // file's icon is written under a new name such as "437_stat_name".
                        // Statistics using it are renamed through iconsDict.
                        if (!iconsListCurrent[iconWrapper.iconName].Equals(s))
                        {
                            Random generator = new Random();
                            // Random.Next(100, 999) excludes its upper bound, so the prefix runs
                            // from 100 to 998.
                            string newFileName = generator.Next(100, 999).ToString() + "_stat_" + iconWrapper.iconName;
                            // Up to five random prefixes are tried against the existing icon
                            // names. If all collide, the icon is neither written nor remapped.
                            for (int i = 0; i < 5; i++)
                            {
                                // The new name is checked only against names that existing
                                // statistics use, not against other files in the folder.
                                if (!iconsListCurrent.ContainsKey(newFileName))
                                {
                                    writeStatisticIcon(newFileName, s);
                                    iconsDict.Add(iconWrapper.iconName, newFileName);
                                    break;
                                }
                                else
                                {
                                    newFileName = generator.Next(100, 999).ToString() + "_stat_" + iconWrapper.iconName;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Icons whose names are not yet present are written under their own name,
                        // which overwrites any file on disk that is not used by a statistic.
                        writeStatisticIcon(iconWrapper.iconName, iconWrapper.iconFile);
                    }
                }
            }
            // Only the first statistics element is read.
            XmlNodeList stats = doc.GetElementsByTagName("statistics");
            int id = 0;
            if (stats.Count > 0)
            {
                // Becomes the return value.
                id = 1;
                foreach (XmlNode node in stats[0])
                {
                    Statistic imported = null;
                    string nodeXml = node.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                    XmlSerializer serializer = new XmlSerializer(typeof(Statistic));
                    // Each statistic is deserialized from its node. The node's "id" attribute is
                    // its key in Statistics2Id.
                    imported = (Statistic)serializer.Deserialize(reader);
                    // System statistics are created only when the tables were cleared. Otherwise
                    // they are matched to existing statistics by Alias.
                    if (!imported.isSystem || (imported.isSystem && clearBeforeImport))
                    {
                        // Id is zeroed so UpdateSaveStatistic stores a new statistic.
                        imported.Id = 0;
                        // Statistics that use a renamed icon are switched to its new name.
                        if (imported.IconName != null && iconsDict.TryGetValue(imported.IconName, out string iconStatisticId))
                        {
                            imported.IconName = iconStatisticId;
                        }
                        // A group id not in StatisticsGroups2Id keeps the value from the file.
                        if (imported.StatGroupId > 0 && StatisticsGroups2Id.ContainsKey(imported.StatGroupId.ToString()))
                        {
                            imported.StatGroupId = (int)StatisticsGroups2Id[imported.StatGroupId.ToString()];
                        }
                        // Returns the id of the saved statistic, which becomes the map value.
                        int idstat = StatisticsRepository.UpdateSaveStatistic(imported);
                        Statistics2Id.Add(node.Attributes.GetNamedItem("id").InnerText, idstat);
                    }
                    else
                    {
                        if (isIntialImport)
                        {
                            // At initial import update system statistics with values from brand new codeks versioin. -ManualImport 
                            // UpdateSave saves based on statisticId -> insted we do manual save for alias matches.
                            List<Statistic> statisticsToUpdate = FentevoObjectCollection<Statistic>.GetAll().Where(statistic => statistic.Alias == imported.Alias).ToList();
                            foreach (var statistic in statisticsToUpdate)
                            {
                                statistic.Name = imported.Name;
                                statistic.Description = imported.Description;
                                statistic.Export = imported.Export;
                                statistic.Overwrite = imported.Overwrite;
                                statistic.AddToStatId = imported.AddToStatId;
                                statistic.AddToStat = imported.AddToStat;
                                statistic.PrintPosition = imported.PrintPosition;
                                statistic.HourCountMode = imported.HourCountMode;
                                statistic.FixedHours = imported.FixedHours;
                                statistic.CountDrive = imported.CountDrive;
                                statistic.CountLunch = imported.CountLunch;
                                statistic.CountLeave = imported.CountLeave;
                                statistic.CountOldLeave = imported.CountOldLeave;
                                statistic.CountWorkHours = imported.CountWorkHours;
                                statistic.CountPreviousLeave = imported.CountPreviousLeave;
                                statistic.CountStatistic = imported.CountStatistic;
                                statistic.NotCountInWorkObligation = imported.NotCountInWorkObligation;
                                statistic.CountInDayStatistic = imported.CountInDayStatistic;
                                statistic.CountInTimeCut = imported.CountInTimeCut;
                                statistic.CountInStandby = imported.CountInStandby;
                                statistic.Print = imported.Print;
                                statistic.ShowInOverview = imported.ShowInOverview;
                                statistic.ShowInMenus = imported.ShowInMenus;
                                statistic.ShowInWorkSchedules = imported.ShowInWorkSchedules;
                                statistic.ShowWorkScheduleStat = imported.ShowWorkScheduleStat;
                                statistic.ShowWorkScheduleTime = imported.ShowWorkScheduleTime;
                                statistic.isAbsent = imported.isAbsent;
                                statistic.isSickness = imported.isSickness;
                                statistic.isZENDENIAAbsent = imported.isZENDENIAAbsent;
                                statistic.isZENDENIAOvertime = imported.isZENDENIAOvertime;
                                statistic.isZENDENIAContinue = imported.isZENDENIAContinue;
                                statistic.isZENDENIAMinutes = imported.isZENDENIAMinutes;
                                statistic.PeriodMaxTimeMode = imported.PeriodMaxTimeMode;
                                statistic.PeriodMaxTime = imported.PeriodMaxTime;
                                statistic.PeriodMaxOverflowMode = imported.PeriodMaxOverflowMode;
                                statistic.CountOnlyOnce = imported.CountOnlyOnce;
                                statistic.decreasePresenceBonus = imported.decreasePresenceBonus;
                                // Color is copied as its string form.
                                statistic.Color = imported.Color.ToString();
                                statistic.StatisticStartDate = imported.StatisticStartDate;
                                statistic.StatisticEndDate = imported.StatisticEndDate;
                                statistic.DayMaxTimeMode = imported.DayMaxTimeMode;
                                statistic.DayMaxTime = imported.DayMaxTime;
                                statistic.DayMaxOverflowMode = imported.DayMaxOverflowMode;
                                statistic.DayMaxOverflowStatId = imported.DayMaxOverflowStatId;
                                statistic.DayMaxNotify = imported.DayMaxNotify;
                                statistic.WeekMaxTimeMode = imported.WeekMaxTimeMode;
                                statistic.WeekMaxTime = imported.WeekMaxTime;
                                statistic.WeekMaxOverflowMode = imported.WeekMaxOverflowMode;
                                statistic.WeekMaxOverflowStatId = imported.WeekMaxOverflowStatId;
                                statistic.WeekMaxNotify = imported.WeekMaxNotify;
                                statistic.PeriodMaxTimeMode = imported.PeriodMaxTimeMode;
                                statistic.PeriodMaxTime = imported.PeriodMaxTime;
                                statistic.PeriodMaxOverflowMode = imported.PeriodMaxOverflowMode;
                                statistic.PeriodMaxOverflowStatId = imported.PeriodMaxOverflowStatId;
                                statistic.PeriodMaxNotify = imported.PeriodMaxNotify;
                                statistic.YearMaxTimeMode = imported.YearMaxTimeMode;
                                statistic.YearMaxTime = imported.YearMaxTime;
                                statistic.YearMaxOverflowMode = imported.YearMaxOverflowMode;
                                statistic.YearMaxOverflowStatId = imported.YearMaxOverflowStatId;
                                statistic.YearMaxNotify = imported.YearMaxNotify;
                                statistic.InfoType = imported.InfoType;
                                // An empty icon name from the file keeps the existing icon.
                                if (imported.IconName != "") statistic.IconName = imported.IconName;
                                // Saves the existing statistic under its own id.
                                StatisticsRepository.UpdateSaveStatistic(statistic);
                                // Adding to the map inside the loop means two existing statistics
                                // with the same Alias would add the same key twice, and
                                // Hashtable.Add throws on a duplicate.
                                Statistics2Id.Add(imported.Id.ToString(), statistic.Id);
                            }
                        }
                        else
                        {
                            // Outside an initial import, system statistics are not changed, only
                            // mapped.
                            List<Statistic> concurrentStats = FentevoObjectCollection<Statistic>.GetAll().Where(st => st.Alias == imported.Alias).ToList();
                            if (concurrentStats.Any())
                            {
                                // The first statistic with a matching Alias supplies the new id.
                                Statistics2Id.Add(imported.Id.ToString(), concurrentStats[0].Id);
                            }
                            else
                            {
                                // When no statistic has this Alias, the id from the file is mapped
                                // to itself.
                                Statistics2Id.Add(imported.Id.ToString(), imported.Id);
                            }
                        }
                    }
                    Application.DoEvents();
                }
            }

            XmlNodeList ebolReasonStats = doc.GetElementsByTagName("EBolReasonStatistics");
            if (ebolReasonStats.Count > 0)
            {
                // Only the first EBolReasonStatistics element is read, and all its entries are
                // saved in one call.
                string nodeXml = ebolReasonStats[0].OuterXml;
                using (XmlReader reader = XmlReader.Create(new StringReader(nodeXml)))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EBolReasonStatisticWrapper));
                    EBolReasonStatisticWrapper wrapper = (EBolReasonStatisticWrapper)serializer.Deserialize(reader);
                    if (wrapper != null)
                    {
                        foreach (EBolReasonStatistic reasonStat in wrapper.listEBolReasonStatistic)
                        {
                            // Id is zeroed so each entry is stored as new.
                            reasonStat.Id = 0;
                            reasonStat.Deleted = reasonStat.Deleted;
                            reasonStat.Reason = reasonStat.Reason;

                            // Every positive statistic id here must be present in Statistics2Id. A
                            // missing one unboxes null and throws.
                            if (reasonStat.StatId > 0) reasonStat.StatId = (int)Statistics2Id[reasonStat.StatId.ToString()];
                            if (reasonStat.Extended1StatId1 > 0) reasonStat.Extended1StatId1 = (int)Statistics2Id[reasonStat.Extended1StatId1.ToString()];
                            if (reasonStat.Extended1StatId2 > 0) reasonStat.Extended1StatId2 = (int)Statistics2Id[reasonStat.Extended1StatId2.ToString()];
                            if (reasonStat.Extended2StatId1 > 0) reasonStat.Extended2StatId1 = (int)Statistics2Id[reasonStat.Extended2StatId1.ToString()];
                            if (reasonStat.Extended2StatId2 > 0) reasonStat.Extended2StatId2 = (int)Statistics2Id[reasonStat.Extended2StatId2.ToString()];
                            if (reasonStat.PartialStatId > 0) reasonStat.PartialStatId = (int)Statistics2Id[reasonStat.PartialStatId.ToString()];
                            if (reasonStat.PartialExtended1StatId1 > 0) reasonStat.PartialExtended1StatId1 = (int)Statistics2Id[reasonStat.PartialExtended1StatId1.ToString()];
                            if (reasonStat.PartialExtended1StatId2 > 0) reasonStat.PartialExtended1StatId2 = (int)Statistics2Id[reasonStat.PartialExtended1StatId2.ToString()];
                            if (reasonStat.PartialExtended2StatId1 > 0) reasonStat.PartialExtended2StatId1 = (int)Statistics2Id[reasonStat.PartialExtended2StatId1.ToString()];
                            if (reasonStat.PartialExtended2StatId2 > 0) reasonStat.PartialExtended2StatId2 = (int)Statistics2Id[reasonStat.PartialExtended2StatId2.ToString()];
                        }
                        // Receives the whole list after every statistic id in it has been
                        // rewritten.
                        EBolReasonStatisticsRepository.AddUpdateReasonStatisticMaps(wrapper.listEBolReasonStatistic);
                    }
                }
            }

            Application.DoEvents();

            // Returns 1 when a statistics list was present, otherwise 0.
            return id;
        }

        /// <summary>
        /// Decodes base64 icon data and writes it to the statistics icons directory. Bad base64 or
        /// a write error is only logged.
        /// </summary>
        public void writeStatisticIcon(string iconName, string iconFile)
        {
            try
            {
                // Convert.FromBase64String throws on malformed text, which the catch logs.
                byte[] bytes = Convert.FromBase64String(iconFile);
                string fileName = JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, iconName);
                // File.WriteAllBytes replaces any file with that name.
                File.WriteAllBytes(fileName, bytes);
            }
            catch (Exception ex)
            {
                logger.LogMessage(Message.IMPORT_WARNING, " Could not load icon! ", ex);
            }
        }
        #endregion

        #region CustomReports
        //Codeks 9.104
        public int ImportCustomReports(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                FentevoObjectCollection<CustomReport>.ClearAll();
                DomainMaps.CustomReportMap.DeleteAllWhere("", new List<DbMapParameter>());
            }

            // Never changed, so the method returns 0 in both branches.
            int ret = 0;
            // Only the first CustomReports element is read.
            XmlNodeList customReports = doc.GetElementsByTagName("CustomReports");

            if (customReports.Count > 0)
            {
                foreach (XmlNode node in customReports[0])
                {
                    CustomReport customReport = null;

                    string nodeXml = node.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                    XmlSerializer serializer = new XmlSerializer(typeof(CustomReport));
                    customReport = (CustomReport)serializer.Deserialize(reader);

                    // Id is zeroed so each report is stored as new.
                    customReport.Id = 0;
                    // Only spaces are trimmed, not tabs or new lines.
                    customReport.ReportDefinition = customReport.ReportDefinition.Trim(' ');
                    CustomReportsRepository.UpdateSaveCustomReport(customReport, "");
                }
            }
            else
            {
                return ret;
            }
            return ret;
        }
        #endregion

        #region Holydays
        /// <summary>
        /// Holidays are keyed by their "id" attribute. Returns 1 when the element exists.
        /// </summary>
        public int ImportHolidaysFromXML(XmlDocument doc, bool clearBeforeImport)
        {
            if (clearBeforeImport)
            {
                // Deletes every holiday and clears the cache.
                DomainMaps.HolidayMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<Holiday>.ClearAll();
            }

            int ret = 0;
            // Only the first holidays element is read.
            XmlNodeList eventList = doc.GetElementsByTagName("holidays");
            // Writes the method name to standard output.
            Console.WriteLine("ImportHolidaysFromXML");
            if (eventList.Count > 0)
            {
                ret = 1;
                foreach (XmlNode node in eventList[0])
                {
                    Holiday holiday = null;
                    string nodeXml = node.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(nodeXml));
                    XmlSerializer serializer = new XmlSerializer(typeof(Holiday));
                    holiday = (Holiday)serializer.Deserialize(reader);
                    // Id is zeroed, and UpdateSave returns the new id for the map.
                    holiday.Id = 0;
                    int holId = HolidayRepository.UpdateSave(holiday);
                    // Keyed by the "id" attribute. A repeated value throws and ends the method.
                    Holidays2Id.Add(node.Attributes.GetNamedItem("id").InnerText, holId);
                    // The holiday name goes to the import log with a trailing new line.
                    AddLog(holiday.Name + "\n");
                    Application.DoEvents();
                }
            }

            Application.DoEvents();

            return ret;
        }

        #endregion

        #region CSV import

        /// <summary>
        /// Creates a dictionary that can be used as parameter for ImportUserFromData
        /// </summary>
        /// <returns>Dictionary where every element has class definition ImportColumns</returns>
        public static Dictionary<string, string> CreateSingleUserData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // Every ImportColumns name gets an empty string, so the dictionary has 27 entries and
            // passes either MaxCSVDataColumns limit.
            for (int i = 0; i < importColumnNames.Count; i++) { data[importColumnNames[i]] = string.Empty; }

            return data;
        }

        // new import functions 1.39
        public int ImportUsersFromData(Dictionary<string, string>[] data, TAImportOptions options)
        {
            // Counts rows that pass the size check, including rows that later fail or are skipped
            // as duplicates. It becomes -1 if the outer catch runs.
            int users = 0;

            // The outer try catches failures outside the per-row handling, such as one from
            // deleteUserData.
            try
            {
                if (options.ClearBeforeImport)
                {
                    deleteUserData();
                }

                // Set for each row before it is used.
                bool isTimeAttendance;
                // Used as the TA start date when no valid date is given, and passed to ImportLeave
                // and SetNewSaldoToToday.
                DateTime dateFrom = DateTime.Now;
                DateTime limitDate = new DateTime(1900, 1, 1);

                foreach (var userData in data)
                {
                    // One transaction per row. A continue inside it leaves without a commit.
                    using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // Null rows and rows with fewer entries than MaxCSVDataColumns are
                            // skipped without being counted.
                            if (userData == null || userData.Count < MaxCSVDataColumns)
                            {
                                continue;
                            } 

                            users++;

                            // Card must be a key. A missing key throws and the row is rolled back.
                            string card = userData["Card"].Trim();
                            ulong cardNumber = 0;
                            if (!ulong.TryParse(card, out cardNumber))
                            {
                            }
                            // Unlike the XML import, text that is not a number is kept as written,
                            // so "AB12" stays "AB12" and is used as the card.
                            if (cardNumber != 0)
                                card = cardNumber.ToString(); // Trim trailing and leading 0

                            // Non-numeric cards are checked as 0 here while their text is kept.
                            uint card32 = (uint)cardNumber;
                            if (Enum.IsDefined(typeof(ReservedUserCardNumbers), card32))
                            {
                                AddLog("Reserved user card " + cardNumber.ToString() + ".");
                                card = "";
                            }

                            User usr = null;
                            if (!String.IsNullOrEmpty(card))
                            {
                                // The lookup uses the normalized number, which is also the value
                                // stored on the new user.
                                usr = UsersRepository.FindByCardNumber(card);
                            }
                            // A card already in use skips the whole row instead of importing the
                            // user without a card.
                            if (usr != null)
                            {
                                Log(Message.IMPORT_USER_UPDATE, "User with card " + card + " already exists in database.");
                                continue;
                            }

                            usr = new User();
                            usr.Card = card;

                            #region user data
                            // Holds the user's write lock for all field changes, the save and the
                            // balances below.
                            using (usr.Locker.ObjectWriteLock())
                            {
                                usr.Language = language;

                                // Email is stored untrimmed, unlike Username.
                                if (!string.IsNullOrWhiteSpace(userData["Email"].Trim())) usr.Email = userData["Email"];    // v 1.40

                                if (!String.IsNullOrWhiteSpace(userData["Username"].Trim())) usr.Username = userData["Username"].Trim();
                                // ExportId is stored untrimmed.
                                if (!String.IsNullOrWhiteSpace(userData["ExportId"].Trim())) usr.ExportId = userData["ExportId"];  // v 2.33

                                // Split() with no arguments splits on any whitespace. "Ana Marija
                                // Novak" gives Ana and "Marija Novak" for First_Last, and Novak
                                // and "Ana Marija" for Last_First. An empty Name gives one empty
                                // part.
                                string[] namesArray = userData["Name"].Split();
                                string lastNameCol = "";

                                // TwoColumns takes Name and Lastname as they are, without
                                // splitting.
                                if (options.NamesStyle == TAImportOptions.NameOrderStyles.TwoColumns)
                                {
                                    lastNameCol = userData["Lastname"];
                                    usr.Firstname = userData["Name"];
                                }
                                else
                                {
                                    if (options.NamesStyle == TAImportOptions.NameOrderStyles.First_Last)
                                    {
                                        usr.Firstname = namesArray[0];
                                        lastNameCol = string.Join(" ", namesArray.Skip(1));
                                    }
                                    else if (options.NamesStyle == TAImportOptions.NameOrderStyles.Last_First)
                                    {
                                        // For Last_First the last word is the first name. A
                                        // one-word name gives an empty last name.
                                        usr.Firstname = namesArray[namesArray.Length - 1];
                                        lastNameCol = string.Join(" ", namesArray.Take(namesArray.Length - 1));
                                    }
                                }

                                usr.Lastname = lastNameCol;
                                if (!String.IsNullOrWhiteSpace(userData["CustomField1"].Trim())) usr.CustomField1 = userData["CustomField1"].Trim();   // v 1.44

                                #endregion

                                #region group import v1.44

                                string group = "";
                                List<int> grups = null;
                                // A group is created when no group of that name exists.
                                if (userData.ContainsKey("Group") && !string.IsNullOrEmpty(userData["Group"]))  // v 1.44
                                {
                                    grups = new List<int>();
                                    group = userData["Group"];
                                    // Groups are looked up by name first, so a name used on
                                    // several rows gives a single group.
                                    AccessesCollection acc = AccessGroupsRepository.FindAccessCollectionByName(group);
                                    if (acc == null)
                                    {
                                        acc = AccessGroupsRepository.Add(group);
                                    }
                                    // The list stays null when the row has no Group, and Add then
                                    // receives null.
                                    grups.Add(acc.Id);
                                }
                                #endregion
                                #region Department import V9.101 ,V12 subunit
                                int idDept = 0;

                                // Departments are resolved only when a department column was
                                // selected.
                                if (options.SelectedColumns.Contains(ImportColumns.DepartmentCode) || options.SelectedColumns.Contains(ImportColumns.Department))
                                    idDept = AddDepartment(userData);

                                // AddDepartment returns 0 when both department cells are empty,
                                // which leaves the user without a department.
                                usr.DepartmentId = idDept;
                                #endregion v1.44

                                #region UserReferenceId V12

                                // The reference id is read only when its column is selected. Text
                                // that does not parse gives 0.
                                if (options.SelectedColumns.Contains(ImportColumns.UserReferenceId) && userData["UserReferenceId"] != "")
                                {
                                    int userReferenceId;
                                    int.TryParse(userData["UserReferenceId"], out userReferenceId);
                                    usr.UserReferenceId = userReferenceId;
                                }
                                else
                                {
                                    usr.UserReferenceId = CodeksConfigManager.GetNewUserReferenceId();
                                }
                                #endregion
                                #region user additional data

                                // users additional data
                                if (userData["PersonalId"].Trim() != "") usr.PersonalId = userData["PersonalId"].Trim();
                                if (userData["ExternalId"].Trim() != "") usr.ExternalId = userData["ExternalId"].Trim();

                                // users TAStartDate
                                if (userData["Leave"].Trim() != "" ||
                                    userData["OldLeave"].Trim() != "" ||
                                    userData["Saldo"].Trim() != "" ||
                                    options.ImportStartDate)
                                {
                                    // Any leave or saldo value, or the ImportStartDate option,
                                    // makes the new user a time-attendance user.
                                    isTimeAttendance = true;
                                    // Without a valid date the start date keeps the time of day
                                    // from dateFrom, unlike the XML import, which uses today's
                                    // date.
                                    if (options.ImportDateValue > limitDate)
                                        usr.TAStartDate = options.ImportDateValue;
                                    else
                                        usr.TAStartDate = dateFrom;
                                }
                                else
                                {
                                    // Rows with no leave, saldo or start option are added without
                                    // time attendance and get no balances.
                                    isTimeAttendance = false;
                                }

                                usr.IsTimeAttendance = isTimeAttendance;
                                #endregion

                                // create subunit
                                if (userData.ContainsKey("SubunitName") && userData["SubunitName"].Trim() != "")  // 7.0
                                {
                                    // SubunitCode is read without a key check. Only SubunitName is
                                    // checked for presence.
                                    Subunit subunit = SubunitsRepository.GetSubunitByCode(userData["SubunitCode"]);
                                    // An existing subunit is reused only when it is in the same
                                    // department. Otherwise a new subunit with the same code is
                                    // created.
                                    if (subunit == null || subunit.DepartmentId != idDept)
                                    {
                                        subunit = new Subunit();
                                        subunit.Id = 0;
                                        subunit.Code = userData["SubunitCode"];
                                        subunit.Name = userData["SubunitName"].Trim();
                                    }
                                    subunit.DepartmentId = idDept;                         // update department id if subunit exists in another department
                                    SubunitsRepository.UpdateSave(subunit);                // create new subunit or update department in case of existing
                                    // Reads the id after UpdateSave, for both a new and an
                                    // existing subunit.
                                    usr.SubunitId = subunit.Id;
                                }

                                try
                                {
                                    // Add also links the user to the groups in grups.
                                    UsersRepository.Add(usr, grups);
                                    AddLog(usr.Lastname + " " + usr.Firstname);
                                }
                                catch (Exception exc)
                                {
                                    // The row's transaction ends without a commit, and the row
                                    // stays counted.
                                    AddLog("Failed to add user: " + usr.Lastname + " " + usr.Firstname + "\n Exception: " + exc.ToString());
                                    continue;
                                }

                                #region user detail
                                string vat = userData["VATNumber"].Trim();
                                string emso = userData["EMSONumber"].Trim();
                                string ssn = userData["SocialSecurityNumber"].Trim();

                                // VAT and social security numbers are stored whenever they are not
                                // blank, with no validation.
                                bool hasVAT = !string.IsNullOrWhiteSpace(vat);
                                // isValidEMSO may rewrite emso through ref. Invalid non-empty
                                // values are logged and not stored.
                                bool hasEMSO = Validators.isValidEMSO(ref emso);
                                if (!hasEMSO && !string.IsNullOrWhiteSpace(emso)) AddLog("Invalid EMSO: " + emso);
                                bool hasSSN = !string.IsNullOrWhiteSpace(ssn);

                                // A detail record is written only when at least one of the three
                                // numbers is present.
                                if (hasVAT || hasEMSO || hasSSN)
                                {
                                    // An existing detail record is updated. Otherwise a new one is
                                    // tied to the new user's id.
                                    UserDetail userDetail = UserDetailsRepository.GetForUser(usr.Id);
                                    if (userDetail == null)
                                    {
                                        userDetail = new UserDetail();
                                        userDetail.UserId = usr.Id;
                                    }

                                    if (hasVAT)
                                    {
                                        userDetail.VATNumber = vat.Trim();
                                    }

                                    if (hasEMSO)
                                    {
                                        userDetail.EMSONumber = emso.Trim();
                                    }

                                    if (hasSSN)
                                    {
                                        userDetail.SocialSecurityNumber = ssn.Trim();
                                    }

                                    UserDetailsRepository.Save(userDetail);
                                }

                                #endregion

                                if (isTimeAttendance)
                                {
                                    // The yearly balance is for the year of ImportDateValue, even
                                    // when that date is the default.
                                    UserSaldo saldo = UserSaldoRepository.GetUserSaldoForMonth(usr.Id, options.ImportDateValue.Year, 0);

                                    int result;
                                    // Leave values from the file are multiplied by 480 minutes per
                                    // unit, so a Leave of "20" becomes 9600. A "1:00" value (60)
                                    // becomes 28800.
                                    int V7minpdayPTF = 480;

                                    // DayHours For Part Time V1.67
                                    if (!strToMinutes(userData["Leave"].Trim(), out result) || !strToMinutes(userData["TotalLeave"].Trim(), out result))
                                    {
                                        // This branch runs when at most one of Leave and
                                        // TotalLeave converts. Leave "20" with TotalLeave "" gives
                                        // 9600 in both fields, and TotalLeave is used only when it
                                        // alone converts.
                                        if (strToMinutes(userData["Leave"].Trim(), out result))
                                        {
                                            saldo.Leave = result * V7minpdayPTF;
                                            saldo.TotalLeave = result * V7minpdayPTF;
                                        }
                                        else if (strToMinutes(userData["TotalLeave"].Trim(), out result))
                                        {
                                            saldo.Leave = result * V7minpdayPTF;
                                            saldo.TotalLeave = result * V7minpdayPTF;
                                        }
                                    }
                                    else
                                    {
                                        // Both converted, so each field gets its own value: Leave
                                        // "20" and TotalLeave "25" give 9600 and 12000.
                                        if (strToMinutes(userData["Leave"].Trim(), out result))
                                            saldo.Leave = (result * V7minpdayPTF);
                                        if (strToMinutes(userData["TotalLeave"].Trim(), out result))
                                            saldo.TotalLeave = (result * V7minpdayPTF);
                                    }

                                    // DayHours For Part Time V1.67
                                    if (strToMinutes(userData["OldLeave"].Trim(), out result))
                                        saldo.OldLeave = (result * V7minpdayPTF);

                                    if (options.SetAllowNegativeTransfer)
                                    {
                                        // Without SetAllowNegativeTransfer, the yearly
                                        // CanNegativePlus keeps its stored value.
                                        saldo.CanNegativePlus = options.AllowNegativeTransferValue;
                                    }

                                    // Both options must be on. "40" gives a cap of 2400 minutes.
                                    if (options.UseSetMaxTransfer && options.SetMaxTransfer)
                                    {
                                        int maxHours = 0;
                                        Int32.TryParse(options.MaxTransferValue, out maxHours);
                                        maxHours *= 60;
                                        saldo.Plus = maxHours;
                                    }

                                    UserSaldoRepository.Update(saldo);
                                    // The yearly balance is saved before it is handed with
                                    // dateFrom to ImportLeave.
                                    TADailySumRepository.ImportLeave(saldo, dateFrom);

                                    // Saldo is written as a hand-set value for the import month,
                                    // in minutes from strToMinutes.
                                    if (strToMinutes(userData["Saldo"].Trim(), out result))
                                    {
                                        // The month balance is for the year and month of
                                        // ImportDateValue.
                                        UserSaldo saldoMesecCurr = UserSaldoRepository.GetUserSaldoForMonth(usr.Id, options.ImportDateValue.Year, options.ImportDateValue.Month);
                                        // The Saldo value is stored in minutes: "8:30" gives 510,
                                        // "2.5" gives 150 and "20" gives 20.
                                        saldoMesecCurr.HandPlus = result;
                                        saldoMesecCurr.isHandPlus = true;
                                        // Set from AllowNegativeTransferValue whether or not
                                        // SetAllowNegativeTransfer is on, unlike the yearly
                                        // balance.
                                        saldoMesecCurr.CanNegativePlus = options.AllowNegativeTransferValue;

                                        // Here the cap also requires SetAllowNegativeTransfer,
                                        // unlike the yearly balance above, which uses
                                        // UseSetMaxTransfer.
                                        if (options.SetAllowNegativeTransfer && options.SetMaxTransfer)
                                        {
                                            int maxHours = 0;
                                            Int32.TryParse(options.MaxTransferValue, out maxHours);
                                            maxHours *= 60;
                                            saldoMesecCurr.Plus = maxHours;
                                        }

                                        UserSaldoRepository.Update(saldoMesecCurr);
                                    }

                                    // Recalculates the balance from the import month up to today.
                                    TAUtils.SetNewSaldoToToday(usr.Id, options.ImportDateValue.Year, options.ImportDateValue.Month, false, dateFrom);
                                }
                            }

                            // Committed only after the user, details and balances were all
                            // written.
                            t.Commit();
                        }
                        catch (Exception ex)
                        {
                            t.Rollback();
                            // Rolls back the row and logs the failure. The row stays counted.
                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to import user", "", "ImportUsersFromData", ex);
                        }
                    }
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                // Logs the message and the exception through Log. users becomes -1, so the row
                // count is lost.
                Log(Message.IMPORT_USER_UPDATE, "Import functions failed, " + ex.Message, ex);

                users = -1;
            }

            return users;
        }

        /// <summary>
        /// Finds each user by the chosen identifier column and updates only selected, non-empty
        /// columns. The return value counts processed rows, as in ImportUsersFromData.
        /// </summary>
        public int UpdateUsersFromData(Dictionary<string, string>[] data, TAImportOptions options)
        {
            // Counts rows that pass the size check, whether or not a user is found.
            int users = 0;

            try
            {
                // Holds the identifier value of the current row for the failure message.
                string lineData = "";
                DateTime dateFrom = DateTime.Now;
                DateTime limitDate = new DateTime(1900, 1, 1);

                foreach (var userData in data)
                {
                    using (var t = DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // A null row throws here, and the row catch below rolls it back
                            // without counting it.
                            if (userData.Count < MaxCSVDataColumns)
                            {
                                continue;
                            }

                            users++;

                            // The raw trimmed card serves as the identifier. No leading zeros are
                            // dropped for this lookup.
                            string card = userData["Card"].Trim();

                            string personalId = "";
                            string externalId = "";

                            if (userData["PersonalId"].Trim() != "") personalId = userData["PersonalId"].Trim();
                            if (userData["ExternalId"].Trim() != "") externalId = userData["ExternalId"].Trim();

                            try
                            {
                                // find user 
                                User usr = null;
                                // The first user whose field equals the value is taken. An unknown
                                // identifier name finds no user and skips the row.
                                switch (options.UpdateFieldIdentifier)
                                {
                                    // An empty identifier value is compared as it is, so it
                                    // matches the first user whose field is also empty.
                                    case "PersonalId":
                                        lineData = personalId;
                                        usr = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.PersonalId == personalId); ;
                                        break;
                                    case "Card":
                                        lineData = card;
                                        usr = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.Card == card); ;
                                        break;
                                    case "ExternalId":
                                        lineData = externalId;
                                        usr = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.ExternalId == externalId);
                                        break;
                                }

                                if (usr == null)
                                {
                                    // The row stays counted, and its transaction ends without a
                                    // commit.
                                    AddLog("User not found in database - skipping line");
                                    continue;
                                }

                                // update user
                                using (usr.Locker.ObjectWriteLock())
                                {
                                    bool isTimeAttendance = false;

                                    #region  card
                                    // The identifier column itself is never overwritten.
                                    if (options.UpdateFieldIdentifier != "Card" && !String.IsNullOrWhiteSpace(card) && options.SelectedColumns.Contains(ImportColumns.Card))
                                    {
                                        // update card number
                                        ulong cardNumber = 0;
                                        if (!ulong.TryParse(card, out cardNumber))
                                        {
                                        }
                                        // As in the import, a non-numeric card keeps its text and
                                        // is checked as 0 for reserved numbers.
                                        if (cardNumber != 0)
                                            card = cardNumber.ToString(); // Trim trailing and leading 0

                                        uint card32 = (uint)cardNumber;
                                        if (Enum.IsDefined(typeof(ReservedUserCardNumbers), card32))
                                        {
                                            AddLog("Reserved user card " + cardNumber.ToString() + ".");
                                            card = "";
                                        }

                                        User sameCardUsr = null;
                                        if (!String.IsNullOrEmpty(card))
                                        {
                                            // Any user already holding this card, including this
                                            // same user, blocks the change.
                                            sameCardUsr = UsersRepository.FindByCardNumber(card);
                                        }

                                        if (sameCardUsr == null)
                                        {
                                            // The card is stored as written in the file, with the
                                            // leading zeros that were dropped for the duplicate
                                            // check.
                                            card = userData["Card"].Trim();
                                            usr.Card = card;
                                        }
                                        else
                                        {
                                            // The user keeps the card it already had.
                                            Log(Message.IMPORT_USER_UPDATE, "User with card " + card + " already exists in database.");
                                        }
                                    }
                                    #endregion

                                    // repair user data
                                    if (options.UpdateFieldIdentifier != "PersonalId")
                                    {
                                        // PersonalId changes only when it is not the identifier,
                                        // is selected and is not blank.
                                        if (userData["PersonalId"].Trim() != "" && options.SelectedColumns.Contains(ImportColumns.PersonalId))
                                            usr.PersonalId = userData["PersonalId"].Trim();
                                    }

                                    if (options.UpdateFieldIdentifier != "ExternalId")
                                    {
                                        if (userData["ExternalId"].Trim() != "" && options.SelectedColumns.Contains(ImportColumns.ExternalId))
                                            usr.ExternalId = userData["ExternalId"].Trim();
                                    }

                                    if (!String.IsNullOrWhiteSpace(userData["Username"].Trim()) && options.SelectedColumns.Contains(ImportColumns.Username))
                                        usr.Username = userData["Username"].Trim();
                                    if (!String.IsNullOrWhiteSpace(userData["ExportId"].Trim()) && options.SelectedColumns.Contains(ImportColumns.ExportId))
                                        usr.ExportId = userData["ExportId"];  // v 2.33

                                    if (!string.IsNullOrWhiteSpace(userData["Email"].Trim()) && options.SelectedColumns.Contains(ImportColumns.Email))
                                        usr.Email = userData["Email"];    // v 1.40

                                    // The name changes only when Name is selected and not blank.
                                    // With TwoColumns, Lastname is copied as is, even when empty.
                                    if (!string.IsNullOrWhiteSpace(userData["Name"].Trim()) && options.SelectedColumns.Contains(ImportColumns.Name))
                                    {
                                        string[] namesArray = userData["Name"].Split();
                                        string lastNameCol = "";

                                        if (options.NamesStyle == TAImportOptions.NameOrderStyles.TwoColumns)
                                        {
                                            lastNameCol = userData["Lastname"];
                                            usr.Firstname = userData["Name"];
                                        }
                                        else
                                        {
                                            if (options.NamesStyle == TAImportOptions.NameOrderStyles.First_Last)
                                            {
                                                usr.Firstname = namesArray[0];
                                                lastNameCol = string.Join(" ", namesArray.Skip(1));
                                            }
                                            else if (options.NamesStyle == TAImportOptions.NameOrderStyles.Last_First)
                                            {
                                                usr.Firstname = namesArray[namesArray.Length - 1];
                                                lastNameCol = string.Join(" ", namesArray.Take(namesArray.Length - 1));
                                            }
                                        }
                                        usr.Lastname = lastNameCol;
                                    }

                                    if (!String.IsNullOrWhiteSpace(userData["CustomField1"].Trim()) && options.SelectedColumns.Contains(ImportColumns.CustomField1)) usr.CustomField1 = userData["CustomField1"].Trim();   // v 1.44

                                    #region group import v1.44

                                    // Passed to Update only when CreateGroups is on.
                                    List<int> grups = new List<int>();
                                    // With CreateGroups on and no Group column selected, the group
                                    // name is empty and a group with an empty name is looked up or
                                    // created.
                                    if (options.CreateGroups)
                                    {
                                        string group = "";
                                        if (userData.ContainsKey("Group") && options.SelectedColumns.Contains(ImportColumns.Group))
                                            group = userData["Group"];

                                        // Groups are found by name or created, as in the import.
                                        AccessesCollection acc = AccessGroupsRepository.FindAccessCollectionByName(group);
                                        if (acc == null)
                                        {
                                            acc = AccessGroupsRepository.Add(group);
                                        }
                                        grups.Add(acc.Id);
                                    }

                                    #endregion v1.44

                                    #region Department import V9.101
                                    if (options.SelectedColumns.Contains(ImportColumns.Department) || options.SelectedColumns.Contains(ImportColumns.DepartmentCode))
                                        usr.DepartmentId = AddDepartment(userData);
                                    #endregion

                                    #region user TA data
                                    // Time-attendance flags and the start date change only when
                                    // UpdateTAStartDate is set. Otherwise the stored flag decides
                                    // whether balances are updated.
                                    if (options.UpdateTAStartDate)
                                    {
                                        // The TA flag is computed again from the row, so a row
                                        // with no leave, saldo or start option turns time
                                        // attendance off.
                                        if (userData["Leave"].Trim() != "" ||
                                            userData["OldLeave"].Trim() != "" ||
                                            userData["Saldo"].Trim() != "" ||
                                            options.ImportStartDate)
                                        {
                                            isTimeAttendance = true;
                                            if (options.ImportDateValue > limitDate)
                                                usr.TAStartDate = options.ImportDateValue;
                                            else
                                                usr.TAStartDate = DateTime.Now;
                                        }
                                        else
                                        {
                                            isTimeAttendance = false;
                                        }

                                        usr.IsTimeAttendance = isTimeAttendance;
                                    }
                                    #endregion

                                    if (options.CreateGroups)
                                    {
                                        // This overload also sets the user's groups from grups.
                                        UsersRepository.Update(usr, grups);
                                    }
                                    else
                                    {
                                        // Updates the user without touching its groups.
                                        UsersRepository.Update(usr);
                                    }

                                    #region user detail
                                    string vat = userData["VATNumber"].Trim();
                                    string emso = userData["EMSONumber"].Trim();
                                    string ssn = userData["SocialSecurityNumber"].Trim();

                                    bool hasVAT = !string.IsNullOrWhiteSpace(vat);
                                    // Invalid EMSO values are not logged here, unlike the import.
                                    bool hasEMSO = Validators.isValidEMSO(ref emso);
                                    bool hasSSN = !string.IsNullOrWhiteSpace(ssn);

                                    if (hasVAT || hasEMSO || hasSSN)
                                    {
                                        UserDetail userDetail = UserDetailsRepository.GetForUser(usr.Id);
                                        if (userDetail == null)
                                        {
                                            userDetail = new UserDetail();
                                            userDetail.UserId = usr.Id;
                                        }

                                        if (hasVAT)
                                        {
                                            userDetail.VATNumber = vat.Trim();
                                        }
                                        if (hasEMSO)
                                        {
                                            userDetail.EMSONumber = emso.Trim();
                                        }
                                        if (hasSSN)
                                        {
                                            userDetail.SocialSecurityNumber = ssn.Trim();
                                        }

                                        UserDetailsRepository.Save(userDetail);
                                    }
                                    #endregion

                                    // Balances use the year and month of the import time, unless
                                    // UpdateTAStartDate is set, in which case the recalculation
                                    // starts at ImportDateValue.
                                    if (usr.IsTimeAttendance)
                                    {
                                        UserSaldo saldo = UserSaldoRepository.GetUserSaldoForMonth(usr.Id, dateFrom.Year, 0);

                                        int result;
                                        int V7minpdayPTF = 480;

                                        // DayHours For Part Time V1.67
                                        if (options.LeaveSpecifiedInMinutes)
                                        {
                                            // Same rule as the non-minute branch, but the values
                                            // are taken as plain integer minutes with no ×480.
                                            if (!isValidLeaveValue(userData["Leave"].Trim(), out result) || !isValidLeaveValue(userData["TotalLeave"].Trim(), out result))
                                            {
                                                // Leave in minutes: "9600" is stored as 9600. "8:00"
                                                // does not convert here, since isValidLeaveValue
                                                // reads plain integers only.
                                                if (isValidLeaveValue(userData["Leave"].Trim(), out result))
                                                {
                                                    saldo.Leave = result;
                                                    saldo.TotalLeave = result;
                                                }
                                                else if (isValidLeaveValue(userData["TotalLeave"].Trim(), out result))
                                                {
                                                    saldo.Leave = result;
                                                    saldo.TotalLeave = result;
                                                }
                                            }
                                            else
                                            {
                                                if (isValidLeaveValue(userData["Leave"].Trim(), out result))
                                                    saldo.Leave = result;
                                                if (isValidLeaveValue(userData["TotalLeave"].Trim(), out result))
                                                    saldo.TotalLeave = result;
                                            }

                                            // DayHours For Part Time V1.67
                                            if (isValidLeaveValue(userData["OldLeave"].Trim(), out result))
                                                saldo.OldLeave = result;
                                        }
                                        else
                                        {
                                            // Same rules as the import: values from the file are
                                            // multiplied by 480.
                                            if (!strToMinutes(userData["Leave"].Trim(), out result) || !strToMinutes(userData["TotalLeave"].Trim(), out result))
                                            {
                                                if (strToMinutes(userData["Leave"].Trim(), out result))
                                                {
                                                    saldo.Leave = result * V7minpdayPTF;
                                                    saldo.TotalLeave = result * V7minpdayPTF;
                                                }
                                                else if (strToMinutes(userData["TotalLeave"].Trim(), out result))
                                                {
                                                    saldo.Leave = result * V7minpdayPTF;
                                                    saldo.TotalLeave = result * V7minpdayPTF;
                                                }
                                            }
                                            else
                                            {
                                                if (strToMinutes(userData["Leave"].Trim(), out result))
                                                    saldo.Leave = (result * V7minpdayPTF);
                                                if (strToMinutes(userData["TotalLeave"].Trim(), out result))
                                                    saldo.TotalLeave = (result * V7minpdayPTF);
                                            }

                                            // DayHours For Part Time V1.67
                                            if (strToMinutes(userData["OldLeave"].Trim(), out result))
                                                saldo.OldLeave = (result * V7minpdayPTF);
                                        }

                                        if (options.SetAllowNegativeTransfer)
                                        {
                                            saldo.CanNegativePlus = options.AllowNegativeTransferValue;
                                        }

                                        if (options.UseSetMaxTransfer && options.SetMaxTransfer)
                                        {
                                            int maxHours = 0;
                                            Int32.TryParse(options.MaxTransferValue, out maxHours);
                                            maxHours *= 60;
                                            saldo.Plus = maxHours;
                                        }

                                        UserSaldoRepository.Update(saldo);
                                        TADailySumRepository.ImportLeave(saldo, dateFrom);

                                        // Read even when Saldo does not convert. It is then
                                        // neither changed nor saved.
                                        UserSaldo saldoActual = UserSaldoRepository.GetUserSaldoForMonth(usr.Id, dateFrom.Year, dateFrom.Month);
                                        if (strToMinutes(userData["Saldo"].Trim(), out result))
                                        {
                                            // Unlike the import, CanNegativePlus and Plus are not
                                            // set on this month balance.
                                            saldoActual.HandPlus = result;
                                            saldoActual.isHandPlus = true;
                                            UserSaldoRepository.Update(saldoActual);
                                            Log(Message.IMPORT_USER, "Updated Saldo for user " + usr.LastAndFirstName + ", new value:" + result.ToString());
                                        }

                                        int year = dateFrom.Year;
                                        int month = dateFrom.Month;
                                        if (options.UpdateTAStartDate)
                                        {
                                            year = options.ImportDateValue.Year;
                                            month = options.ImportDateValue.Month;
                                        }
                                        TAUtils.SetNewSaldoToToday(usr.Id, year, month, false, dateFrom);
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // Logs the identifier and value that failed before the exception
                                // is thrown again.
                                AddLog("Failed to update user: " + options.UpdateFieldIdentifier + " : " + lineData + "\n Exception: " + exc.ToString());
                                // The exception is rethrown, so the outer catch rolls this row
                                // back.
                                throw exc;
                            }
                            // Committed only when the inner try finished without throwing.
                            t.Commit();
                        }
                        catch (Exception ex)
                        {
                            t.Rollback();
                            logger.LogMessage(Message.IMPORT_USER_UPDATE, "Failed to update user", "", "UpdateUsersFromData", ex);
                        }
                    }
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                Log(Message.IMPORT_USER_UPDATE, "Import functions failed, " + ex.Message, ex);
                // A failure outside the row handling makes the result -1.
                users = -1;
            }
            return users;
        }

        /// <summary>
        /// Returns the id of the department that matches the row, creating it and any missing
        /// parents as needed. Returns 0 when both DepartmentCode and Department are empty.
        /// </summary>
        private int AddDepartment(Dictionary<string, string> userData)
        {
            bool hasDepartment = false;
            if (!string.IsNullOrEmpty(userData["DepartmentCode"]) ||
                !string.IsNullOrEmpty(userData["Department"])) hasDepartment = true;

            // Both department cells empty means no department.
            if (!hasDepartment) return 0;
            // try by codes so we do not have duplicates
            if (!string.IsNullOrEmpty(userData["DepartmentCode"]))
            {
                // A matching code wins over the names, and the name columns are then ignored.
                Department department = DepartmentsRepository.GetDepartmentByCode(userData["DepartmentCode"]);
                if (department != null) return department.Id;
            }

            // nest departments
            string newDepartmentName = userData["Department"];
            // The parent path joined with backslashes, empty for a top-level department.
            string parentNames = "";
            // Level 1 when only Department is filled. With only DepartmentCode filled and no
            // department holding that code, the name is empty, so a department with an empty name
            // is looked up or created under that code.
            int level = 1;
            // The level is the longest run of filled columns starting at Department. With
            // Department, lvl_2 and lvl_4 filled but lvl_3 empty, the level is 2.
            if (!string.IsNullOrEmpty(userData["Department"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_2"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_3"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_4"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_5"])
                )
            {
                level = 5;
                newDepartmentName = userData["Department_lvl_5"];
                // For Sales, North, Team, A and B, the new name is B and the parent path is
                // Sales\North\Team\A.
                parentNames = userData["Department"] + "\\" + userData["Department_lvl_2"] + "\\" + userData["Department_lvl_3"] + "\\" + userData["Department_lvl_4"];
            }
            else if (!string.IsNullOrEmpty(userData["Department"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_2"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_3"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_4"])
                )
            {
                level = 4;
                newDepartmentName = userData["Department_lvl_4"];
                parentNames = userData["Department"] + "\\" + userData["Department_lvl_2"] + "\\" + userData["Department_lvl_3"];
            }
            else if (!string.IsNullOrEmpty(userData["Department"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_2"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_3"])
                )
            {
                level = 3;
                newDepartmentName = userData["Department_lvl_3"];
                parentNames = userData["Department"] + "\\" + userData["Department_lvl_2"];
            }
            else if (!string.IsNullOrEmpty(userData["Department"]) &&
                !string.IsNullOrEmpty(userData["Department_lvl_2"])
                )
            {
                level = 2;
                newDepartmentName = userData["Department_lvl_2"];
                parentNames = userData["Department"];
            }
            // Departments are matched by full path, so the same name under different parents gives
            // different departments.
            string departmentInDb = newDepartmentName;
            if (!String.IsNullOrWhiteSpace(parentNames))
                departmentInDb = parentNames + "\\" + newDepartmentName;
            // An existing department at this path is reused.
            Department found = DepartmentsRepository.GetDepartmentByFullName(departmentInDb);
            if (found != null) return found.Id;

            int parentDepId = 0;
            if (level > 1)
            {
                // The parent is found by its full path. When it is missing, it is created first.
                Department parentDpt = DepartmentsRepository.GetDepartmentByFullName(parentNames);
                if (parentDpt != null) parentDepId = parentDpt.Id;
                else
                {
                    // A missing parent is created by recursing on a copy that holds only the
                    // levels above this one, with no code. The recursion therefore ends at level
                    // 1.
                    Dictionary<string, string> parentDpsData = CreateSingleUserData();
                    // The code is cleared so the parent is neither matched by nor created with the
                    // child's code.
                    parentDpsData[Enum.GetName(typeof(ImportColumns), ImportColumns.DepartmentCode)] = "";
                    parentDpsData[Enum.GetName(typeof(ImportColumns), ImportColumns.Department)] = userData["Department"];
                    // Copies lvl_2 up to lvl_(level-1). For level 4, that is lvl_2 and lvl_3.
                    for (int i = 2; i < level; i++)
                        parentDpsData["Department_lvl_" + i.ToString()] = userData["Department_lvl_" + i.ToString()];
                    // Returns the parent's id, creating the parent and, in turn, its own missing
                    // parents.
                    parentDepId = AddDepartment(parentDpsData);
                }
            }
            // The new department gets the row's DepartmentCode and is placed at position equal to
            // the current department count.
            return DepartmentsRepository.Add(newDepartmentName,
                userData[Enum.GetName(typeof(ImportColumns), ImportColumns.DepartmentCode)], 0, 0, 0,
                    DepartmentType.ORGANIZATION_UNIT, parentDepId, false, false, FentevoObjectCollection<Department>.Count());
        }

        /// <summary>
        /// Reads a delimited text file into one dictionary per row, keyed "col_0", "col_1" and so
        /// on. separateNameLastname sets the shared row-size limit for the later import.
        /// </summary>
        public Dictionary<string, string>[] ReadCsvFile(string fileName, string separator, bool separateNameLastname = false)
        {
            // This is a static setting shared by all instances. The import methods later skip rows
            // with fewer entries than the value set here.
            if (separateNameLastname)
                MaxCSVDataColumns = TwoColumnNameCSVDataCoulmns;
            else
                MaxCSVDataColumns = defaultMaxCSVDataColumns;

            // The whole file is read as UTF-8. A byte order mark, if present, decides the
            // encoding.
            StreamReader logFile = new StreamReader(fileName, System.Text.Encoding.UTF8);
            string InputData = logFile.ReadToEnd();
            logFile.Close();

            // When the separator is not a comma, commas are removed first, so they cannot become
            // extra columns after the separator is replaced with commas. With ";" as separator,
            // "Novak, J;123" becomes "Novak J,123".
            if (separator != ",") InputData = InputData.Replace(",", ""); // 7.01 remove comma if it is not a separator v1.58

            // After this step the CSV parser always sees commas as separators.
            InputData = InputData.Replace(separator, ",");  // normalize column separator

            List<Dictionary<string, string>> userData = new List<Dictionary<string, string>>();

            #region CSVReader
            // CSVReader parses the normalized, comma-separated text.
            CSVReader csv = new CSVReader(InputData);
            List<object> row = new List<object>();

            int irow = 0;

            string cell = "";
            try
            {
                // ReadRow returns null after the last row.
                while ((row = csv.ReadRow()) != null)
                {
                    // Rows are keyed "col_0", "col_1", … in column order. Mapping these keys to
                    // the ImportColumns names happens outside this method.
                    Dictionary<string, string> userValue = new Dictionary<string, string>(); //A dictionary where the key = column number.

                    int rowc = 0;
                    foreach (object x in row)
                    {
                        // Each value is trimmed. A row keeps however many cells it has, so short
                        // rows are dropped later by the size check.
                        cell = x.ToString().Trim();
                        userValue.Add("col_" + rowc.ToString(), cell);                           
                        rowc++;
                    }
                    userData.Add(userValue);
                }
            }
            catch (FormatException ex)
            {
                // A parse error is thrown again as a FormatException with a translated message,
                // with the original kept as inner exception.
                throw (new FormatException(TranslationManager.Translate("csm_invalid_csv_format", "Invalid CSV format:", language) + " " +
                    ex.HelpLink + Environment.NewLine + TranslationManager.Translate("csm_parse_error_on_line", "Parse error on line:", language) + " " +
                    (irow + 1).ToString(), ex));
            }
            #endregion

            // Every row is returned, including a header row if the file has one.
            return userData.ToArray();
        }

        /// <summary>
        /// Reads user elements from an XML file into row dictionaries keyed by ImportColumns names,
        /// or returns null when there is no Users element.
        /// </summary>
        public Dictionary<string, string>[] ReadXmlFile(string fileName)
        {
            #region original
            // DTD and external entity resolution are turned off by setting the resolver to null.
            XmlTextReader xtr = new XmlTextReader(fileName);
            xtr.XmlResolver = null;
            xtr.Read();

            XmlDocument xdoc = new XmlDocument();

            xdoc.Load(xtr);
            // Every Users element is read below.
            XmlNodeList nodeUserList = xdoc.GetElementsByTagName("Users");

            if (nodeUserList != null && nodeUserList.Count > 0)
            {
                // The array is sized from the first Users element's child count. Each child
                // element is one user.
                Dictionary<string, string>[] data = new Dictionary<string, string>[nodeUserList[0].ChildNodes.Count];
                int id = 0;

                // Children of every Users element go into the one array.
                foreach (XmlNode node in nodeUserList)
                {
                    foreach (XmlNode xmlNode in node)
                    {
                        Dictionary<string, string> userData = new Dictionary<string, string>();

                        foreach (XmlElement childNode in xmlNode.ChildNodes)
                        {
                            // Only the listed element names are read. Others are ignored.
                            switch (childNode.Name)
                            {
                                case "firstname": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.Name)] = childNode.InnerText;
                                    break;
                                case "lastname": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.Lastname)] = childNode.InnerText;
                                    break;
                                case "card": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.Card)] = childNode.InnerText;
                                    break;
                                case "department": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.Department)] = childNode.InnerText;
                                    break;
                                // Leave fills both Leave and TotalLeave. "code" goes to ExternalId
                                // and "emso" to PersonalId.
                                case "leave": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.Leave)] = childNode.InnerText;          // +zerro / +index.month / - 1 / -
                                    userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.TotalLeave)] = childNode.InnerText;
                                    break;
                                case "oldleave": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.OldLeave)] = childNode.InnerText;    // +zerro / +index.month / - 1 / -
                                    break;
                                // plus goes to the Saldo column.
                                case "plus": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.Saldo)] = childNode.InnerText;
                                    break;
                                case "emso": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.PersonalId)] = childNode.InnerText;
                                    break;
                                case "code": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.ExternalId)] = childNode.InnerText;
                                    break;
                                // grupa fills the Group column.
                                case "grupa": userData[Enum.GetName(typeof(ImportColumns), (int)ImportColumns.Group)] = childNode.InnerText;
                                    break;
                            }
                        }

                        // Name is always present, so name splitting never fails on a missing key.
                        // The other columns may still be missing.
                        if (!userData.ContainsKey("Name"))
                            userData["Name"] = "";

                        // Rows built here hold at most 11 keys, fewer than the MaxCSVDataColumns
                        // count that the import and update methods check.
                        data[id++] = userData;

                    }
                }

                return data;
            }
            #endregion
            // Null when the file has no Users element.
            return null;
        }

        /// <summary>
        /// Reads the first worksheet of an Excel file with GemBox.Spreadsheet into one dictionary
        /// per row, keyed by header name.
        /// </summary>
        public Dictionary<string, string>[] ReadExcelFile(string fileName)
        {
            List<Dictionary<string, string>> userData = new List<Dictionary<string, string>>();

            ExcelFile workbook = ExcelFile.Load(fileName);
            // Column and row counts come from the used range of the first worksheet. Other
            // worksheets are ignored.
            int nrOfColumns = workbook.Worksheets[0].GetUsedCellRange(true).LastColumnIndex + 1;
            int nrOfRows = workbook.Worksheets[0].GetUsedCellRange(true).LastRowIndex + 1;
            // Maps a column index to its key, either a matching ImportColumns name or "col_N".
            Dictionary<int, string> headerNames = new Dictionary<int, string>();
            for (int collNum = 0; collNum < nrOfColumns; collNum++)
            {
                // Header cells that are not text, or are blank, are skipped, so those columns are
                // never read.
                if (workbook.Worksheets[0].Cells[0, collNum].ValueType != CellValueType.String || String.IsNullOrWhiteSpace(workbook.Worksheets[0].Cells[0, collNum].StringValue))
                {
                    continue;
                }
                // Only headers that exactly match an ImportColumns name (after trimming) keep
                // their name. Other text headers become "col_N". Columns whose header is empty or
                // not text are not read at all.
                if (importColumnNames.Contains(workbook.Worksheets[0].Cells[0, collNum].StringValue.Trim()))
                    headerNames.Add(collNum, workbook.Worksheets[0].Cells[0, collNum].StringValue.Trim());
                else
                    headerNames.Add(collNum, "col_" + collNum.ToString());
            }

            // Row 0 is the header row, and it is returned as the first entry like any data row.
            for (int rowNum = 0; rowNum < nrOfRows; rowNum++)
            {
                Dictionary<string, string> userValue = new Dictionary<string, string>();
                // Cells with a value are stored through Value.ToString, so numbers and dates
                // become their .NET text form.
                foreach (int collumName in headerNames.Keys)
                {
                    // Empty cells become empty strings, so every kept column exists as a key in
                    // every row.
                    if (workbook.Worksheets[0].Cells[rowNum, collumName].ValueType != CellValueType.Null)
                        userValue[headerNames[collumName]] = workbook.Worksheets[0].Cells[rowNum, collumName].Value.ToString();
                    else
                        userValue[headerNames[collumName]] = string.Empty;
                }
                userData.Add(userValue);
            }
            return userData.ToArray();
        }
        #endregion

        private void AddLog(string s)
        {
            // Writes at IMPORT_USER level, with no exception, through the shared logger.
            logger.LogMessage(Message.IMPORT_USER, s, "");
        }

        /// <summary>
        /// Returns 5 as soon as a license with aNum 5 is found. Otherwise it returns the last aNum
        /// of 4 or 6 seen, or 0 when there is none.
        /// </summary>
        private int getLicenses()
        {
            int ret = 0;

            // Loads all settings, which are turned into key-value pairs for the license check.
            List<Fentevo.Domain.Setting> settingsList = SettingsRepository.All();

            List<pair> sList;
            SettingsRepository.settingListToPairList(settingsList, out sList);

            Check c = new Check();

            // Returns the license data found in the settings.
            List<Fentevo.FentevoLib.Utils.LicenseData> li = c.GetAllSerials(sList, true);
            foreach (var l in li)
            {
                if (l.aNum == 4 || l.aNum == 6 || l.aNum == 5)
                {
                    ret = l.aNum;
                    if (l.aNum == 5)
                    {
                        break; // TA and tolerance
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Removes users and all user-linked rows. Only accesses and revisions with UserId above 0
        /// are removed, so group data stays.
        /// </summary>
        private void deleteUserData()
        {
            // Correction details are deleted before the corrections they belong to.
            DomainMaps.TaCorrectionDetailMap.DeleteAllWhere(string.Empty);
            DomainMaps.TaCorrectionMap.DeleteAllWhere(string.Empty);

            // in FentevoObjectCollection we have cached users, so we must clean first the cache and then the table 
            //   otherwise we get old cached users with wrong ids
            DomainMaps.UserMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<User>.ClearAll(); // clear cache

            DomainMaps.UserRightMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<UserRight>.ClearAll(); // clear cache

            DomainMaps.UserAccessGroupMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            DomainMaps.UserAccessMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            // Only accesses that belong to a user are deleted. Group accesses stay.
            DomainMaps.AccessMap.DeleteAllWhere("WHERE UserId > 0", new List<DbMapParameter>());

            DomainMaps.UserCardMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<UserCard>.ClearAll(); // clear cache

            DomainMaps.FingerTemplateMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<FingerTemplate>.ClearAll(); // clear cache

            DomainMaps.UserListMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<UserList>.ClearAll(); // clear cache

            DomainMaps.UserListMemberMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<UserListMember>.ClearAll(); // clear cache

            DomainMaps.WorktimeMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions

            // Departments and subunits are removed along with the users, so the import creates
            // them again.
            DomainMaps.DepartmentMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<Department>.ClearAll(); // clear cache

            DomainMaps.SubunitMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<Subunit>.ClearAll(); // clear cache

            DomainMaps.TAUserStatusMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<TAUserStatus>.ClearAll(); // clear cache

            DomainMaps.UserSaldoMap.DeleteAllWhere("", new List<DbMapParameter>()); // delete without restrictions
            FentevoObjectCollection<UserSaldo>.ClearAll(); // clear cache

            DomainMaps.AccessRevisionMap.DeleteAllWhere("WHERE UserId > 0", new List<DbMapParameter>());

            // statistics are not deleted
        }

        /// <summary>
        /// Converts a time text into minutes. "8:30" gives 510. "-8:30" gives -510, because the
        /// sign also applies to the minutes part. A colon form is taken only with exactly two
        /// characters after the last colon, so "8:5" fails. A plain integer such as "8" is returned
        /// as it is, not multiplied by 60. A decimal such as "8.5" or "8,5" gives 510. Empty or
        /// other text returns false with result 0.
        /// </summary>
        private bool strToMinutes(string num, out int result)
        {
            // Starts at 0, so every failing path leaves 0.
            result = 0;
            // v9.101 check for time input "8:00"
            int sepLoc = num.LastIndexOf(':');
            // The colon branch returns on its own and never falls through to the integer or
            // decimal parsing below.
            if (sepLoc > -1 && (sepLoc + 3) == num.Length)
            {
                // More than one colon, as in "8:30:00", gives more than two parts and fails.
                string[] time = num.Split(':');
                if (time == null || time.Length != 2) return false;
                int hours;
                if (Int32.TryParse(time[0], out hours))
                {
                    // Hours become minutes before the minutes part is added: "1:15" gives 60 + 15
                    // = 75.
                    hours *= 60;
                    // The "-" test on the hour text also covers hour 0, so "-0:30" gives 0 - 30 =
                    // -30.
                    if (Int32.TryParse(time[1], out result))
                    {
                        // added negative minutes for - 8:30 == (8:00 - 00:30)
                        if (time[0].Contains("-") || hours < 0) result = hours - result;
                        else result = result + hours;

                        return true;
                    }
                }
                return false;
            }

            // v1.66 - started using V6 double to time format  8.5 instead of 8:30
            if (Int32.TryParse(num, out result)) return true;

            // Both comma and dot are accepted as the decimal mark.
            num = num.Replace(",", ".");
            double realResult;
            // Parsed with the invariant culture, so the dot is the decimal mark once commas are
            // replaced.
            if (double.TryParse(num, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out realResult))
            {
                // Rounding to the nearest minute: 1.333 hours × 60 = 79.98, which rounds to 80.
                result = (int)Math.Round(realResult * 60);
                return true;
            }
            else
                return false;
        }

        private bool isValidLeaveValue(string leave, out int value)
        {
            // Only plain integers pass. "8:00" and "2.5" fail and leave 0.
            if (Int32.TryParse(leave, out value))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Creates the logger on first use if it has not been set.
        /// </summary>
        private void Log(Message logLevel, string message, Exception ex = null)
        {
            if (logger == null)
                logger = MessageLogFactory.GetMessageLogger();
            // The logger overload that takes an exception. ex may be null.
            logger.LogMessage(logLevel, message, ex);
        }
    }
}
