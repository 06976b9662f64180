using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.Application;
using Fentevo.Application.TA;
using Fentevo.Application.Exports.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain.TA;
using Fentevo.Domain.Shared;
using Fentevo.DAL;
using Fentevo.FentevoLibEX;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Managers;
using PelmeRia;

namespace Fentevo.Import
{
    using Application = System.Windows.Forms.Application;

    /// <summary>
    /// Holds one import session. The Hashtables below connect later imports to earlier ones, so
    /// related imports must run on the same instance and in dependency order. The logger, by
    /// contrast, is static and shared by all instances, and every new instance replaces it.
    /// </summary>
    public class ImportFunctions
    {

        /// <summary>
        /// Shared by all instances. The constructor assigns it and Log re-creates it when it is
        /// null, while AddLog and the import methods call it directly without a null check.
        /// </summary>
        private static IMessageLog logger = null;

        /// <summary>
        /// Old-to-new id maps, filled as each kind of record is created. Keys are the ids read from
        /// the file as strings, except in Calendar2Id, whose keys are boxed ints. A lookup with an
        /// unknown key or the wrong key type returns null, and the (int) casts used on lookups then
        /// throw a NullReferenceException. Adding the same key twice throws an ArgumentException.
        /// </summary>
        private Hashtable UserCode2Id,
            Place2Id,
            Controller2Id,
            Reader2Id,
            TimeTables2Id,
            Intervals2Id,
            AccessCollection2Id,
            Accesses2Id,
            StatisticsGroups2Id,
            Statistics2Id,
            Holidays2Id,
            Calendar2Id;

        /// <summary>
        /// The minimum number of keys a row needs in ImportUsersFromData and UpdateUsersFromData.
        /// ReadCsvFile sets it to 19 or 20. Because the field is static, that setting also applies
        /// to every other instance, so the most recent read decides which check later imports use.
        /// </summary>
        public static int MaxCSVDataColumns = 19;

        /// <summary>
        /// The key count of a CSV row with one name column: indices 0 to 18 each map to one key,
        /// from Name to SocialSecurityNumber.
        /// </summary>
        public const int defaultMaxCSVDataColumns = 19;
        /// <summary>
        /// The key count when first and last name have separate columns: the extra leading column
        /// adds a Lastname key, which gives 20 keys.
        /// </summary>
        public const int TwoColumnNameCSVDataCoulmns = 20;

        /// <summary>
        /// A fixed date passed to the AccessRevisionsRepository GetFirstBy lookups when imported
        /// accesses and user group links are attached to a revision.
        /// </summary>
        static DateTime initialRevisionDate = new DateTime(2012, 1, 1);

        /// <summary>
        /// Several imports reset it to an empty string before they start. Their messages go to the
        /// logger through AddLog, not to this field.
        /// </summary>
        public string log;

        /// <summary>
        /// The default language from the configuration, copied into every user that the imports
        /// create.
        /// </summary>
        private string language;

        /// <summary>
        /// Prepares a fresh session: empty id maps, log4net configured and the shared logger
        /// fetched, with the default language read once for all users created later.
        /// </summary>
        public ImportFunctions()
        {
            // log4net reads its settings from the application configuration file here, before the
            // logger is fetched below.
            log4net.Config.XmlConfigurator.Configure();

            // Every map starts empty, so ids can only be translated for records imported through
            // this instance.
            Reader2Id = new Hashtable();
            UserCode2Id = new Hashtable();
            Place2Id = new Hashtable();
            Controller2Id = new Hashtable();
            TimeTables2Id = new Hashtable();
            Intervals2Id = new Hashtable();
            AccessCollection2Id = new Hashtable();
            Accesses2Id = new Hashtable();
            
            StatisticsGroups2Id = new Hashtable();
            Statistics2Id = new Hashtable();
            Holidays2Id = new Hashtable();
            Calendar2Id = new Hashtable();

            // This overwrites the static logger that other instances also use.
            logger = MessageLogFactory.GetMessageLogger();
            language = CodeksConfigManager.codeksDefaultLanguage;
        }


        #region IMPORT XML

        /// <summary>
        /// Imports each child of the first Users element as a user, each in its own transaction. It
        /// returns 0 when there is no Users element, and otherwise 1 plus the number of committed
        /// users; for three users with one failing, the result is 3. Leave and balance records are
        /// written only when isTA is true and the node's timeattendance is "T". The method fills
        /// UserCode2Id, which later access and user group imports need.
        /// </summary>
        public int ImportUsersFromXML(XmlDocument doc, bool clearBeforeImport, bool isTA, DateTime taStartDate, bool V7CodeToExternalId,
            bool negativeHours, bool transferHours, string transterHoursValue, bool importSubunitToCustom)
        {
            logger.LogMessage(Message.CSM_GENERAL, "IN", "", "ImportUsersFromXML", null, 10);
            // Deletion runs outside any transaction and before the first user is read. An
            // exception there leaves the method, because no try surrounds it.
            if (clearBeforeImport)
            {
                logger.LogMessage(Message.CSM_GENERAL, "Delete users", "", "ImportUsersFromXML", null, 10);
                deleteUserData();
            }

            int message = 0;
            int userId = 0;
            int nodePosition = 0;

            List<string> customFields = new List<string>();


            // Only the first Users element is read, and its child nodes are the users.
            XmlNodeList ButtonList = doc.GetElementsByTagName("Users");
            log = "";
            if (ButtonList.Count > 0)
            {
                message = 1;
                foreach (XmlNode childNode in ButtonList[0])
                {
                    // A code of "-1" skips this duplicate check and is never stored in
                    // UserCode2Id, so any number of such users can be imported. Other codes that
                    // are already mapped, whether from this file or from an earlier call on this
                    // instance, are logged and skipped. A node without a code element throws here,
                    // outside the per-user try, and ends the import.
                    if (childNode["code"].InnerText != "-1" && UserCode2Id.ContainsKey(childNode["code"].InnerText))
                    {
                        logger.LogMessage(Message.CSM_ERR_CRITICAL, "User with code " + childNode["code"].InnerText + " already imported", "", "ImportUsersFromXML", null, 10);
                        continue;
                    }
                    // Each user gets its own connection and transaction, so a failure rolls back
                    // only this user and the loop goes on with the next node.
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                User User = new User();
                                // Only the exact text "T" marks time attendance. A missing
                                // timeattendance element throws and rolls this user back.
                                bool TimeAttendance = childNode["timeattendance"].InnerText == "T" ? true : false;
                                // Every string property starts empty. Picture, Email and Username
                                // are not read from the node and stay empty.
                                User.Picture = User.Pin = User.ExternalId = User.Card = User.Email = User.Lastname = User.Firstname = User.PersonalId = User.Username = "";
                                User.Language = language;
                                User.CardType = default(UserCardType);
                                User.UseKeypad = User.Follow = User.Hide = User.Master = User.IsAlternativeActionActive = User.IsLoginAllowed = false;
                                User.IsTimeAttendance = isTA && TimeAttendance ? true : false;

                                if (isTA && TimeAttendance)
                                {
                                    // A taStartDate at or before the cutoff below, such as
                                    // default(DateTime), falls back to today's date without a time
                                    // part.
                                    if (taStartDate > new DateTime(1900, 1, 1))
                                        User.TAStartDate = taStartDate;
                                    else
                                        User.TAStartDate = DateTime.Now.Date;
                                }
                                
                                User.Firstname = childNode["firstname"].InnerText;
                                User.Lastname = childNode["lastname"].InnerText;
                                User.Memo = childNode["userremarks"].InnerText;
                                User.Pin = childNode["userpin"].InnerText;
                                // The card text is normalised through UInt64, so "00042" becomes
                                // "42". Text that does not parse, or parses to zero, becomes
                                // empty, and the user then gets no card.
                                string card = childNode["card"].InnerText.Trim();
                                
                                UInt64 cardUInt;
                                if (!UInt64.TryParse(card, out cardUInt))
                                { }

                                if (cardUInt != 0)
                                    card = cardUInt.ToString();
                                else
                                    card = "";

                                // The 64-bit value is narrowed to uint only to compare it with the
                                // reserved card numbers, which clear the card and are logged.
                                uint cardUIntValue = (uint)cardUInt;

                                if (Enum.IsDefined(typeof(ReservedUserCardNumbers), cardUIntValue))
                                {
                                    logger.LogMessage(Message.CSM_ERR_CRITICAL, "Reserved user card " + cardUInt.ToString() + ".", "", "ImportUsersFromXML", null, 10);
                                    card = "";
                                }

                                // A card that another user already holds is not assigned. This
                                // user is still imported without a card, and the clash is logged.
                                if (!string.IsNullOrEmpty(card))
                                {
                                    if (UsersRepository.FindByCardNumber(card) == null)
                                    {
                                        // The stored card is the normalised number that was
                                        // checked for duplicates.
                                        User.Card = card;
                                    }
                                    else
                                    {
                                        Log(Message.CSM_ERR_CRITICAL, "User with card " + card + " already exists in database.", null);
                                    }
                                }
                                User.PersonalId = childNode["emso"].InnerText;
                                User.Code = childNode["code"].InnerText;
                                if (V7CodeToExternalId)
                                {
                                    User.ExternalId = childNode["code"].InnerText;
                                }
                                // An empty or missing valid element leaves ValidTill unset. Text
                                // that DateTime.Parse cannot read in the current culture throws
                                // and rolls this user back.
                                if (childNode["valid"] != null && childNode["valid"].InnerText != "")
                                {
                                    DateTime validdate = DateTime.Parse(childNode["valid"].InnerText);
                                    User.ValidTill = validdate;
                                }
                                // A UserReferenceId that is present but not numeric yields 0,
                                // because the TryParse result is ignored. Only a missing or empty
                                // element draws a new id from the configuration.
                                if (childNode["UserReferenceId"] != null && childNode["UserReferenceId"].InnerText != "")
                                {
                                    int integer;
                                    int.TryParse(childNode["UserReferenceId"].InnerText, out integer);
                                    User.UserReferenceId = integer;
                                }
                                else
                                {                                    
                                    User.UserReferenceId = CodeksConfigManager.GetNewUserReferenceId();
                                }
                                
                                // Departments are matched by name. A missing one is created with
                                // the name as both Name and FullName and with no parent, so later
                                // users with the same name find and reuse it.
                                XmlNode node = childNode["department"];
                                int department = 0;
                                if (node != null)
                                {
                                    //search for a department with name and if none add new
                                    Department dep = DepartmentsRepository.GetDepartmentByName(node.InnerText, true);
                                    if (dep == null)
                                    {
                                        dep = new Department()
                                        {
                                            Code = "",
                                            Name = node.InnerText,
                                            FullName = node.InnerText,
                                            ParentId = 0,
                                            DepartmentHeadId = 0,
                                            DepartmentHeadDeputyId = 0,
                                            Position = 0
                                        };
                                        FentevoObjectCollection<Department>.Save(dep);
                                        department = dep.Id;
                                    }
                                    else
                                    {
                                        department = dep.Id;
                                    }
                                    User.DepartmentId = department;
                                }

                                // The subunit text is stored only in CustomField1, and only when
                                // importSubunitToCustom is set and the text is not empty.
                                XmlNode nodeSubunit = childNode["subunit"];
                                int subunit = 0;
                                if (nodeSubunit != null && !string.IsNullOrEmpty(nodeSubunit.InnerText) && importSubunitToCustom)
                                {
                                    User.CustomField1 = nodeSubunit.InnerText;                                    
                                }

                                // A failed Add is logged and rethrown, so this row is rolled
                                // back before the saldo and code map below run.
                                try
                                {
                                    userId = UsersRepository.Add(User, null, null, null, null);
                                    logger.LogMessage(Message.CSM_TA_IMPORT_UPDATE_USERS, "Import user with V7 Code: " + childNode["code"].InnerText
                                        + " " + User.Lastname + " " + User.Firstname + " Codeks Id: " + userId.ToString(), "", "ImportUsersFromXML", null, 3);
                                }
                                catch (Exception ex)
                                {
                                    AddLog("Failed to add user: " + childNode["code"].InnerText
                                        + " " + User.Lastname + " " + User.Firstname + "\n Exception: " + ex.ToString());
                                    throw;
                                }
                                // Lets pending window messages be processed between the user
                                // insert and the balance updates.
                                Application.DoEvents();

                                // strToMinutes passes plain integers through unchanged, so a
                                // four-digit year element stays the same number, while leave
                                // values in H:mm form become minutes; for example, "7:30" gives
                                // 450. A missing year, leave or oldleave element throws and rolls
                                // the user back.
                                int year = 0;
                                int leave = 0;
                                int oldleave = 0;
                                strToMinutes(childNode["year"].InnerText, out year);
                                strToMinutes(childNode["leave"].InnerText, out leave);
                                strToMinutes(childNode["oldleave"].InnerText, out oldleave);

                                if (isTA && TimeAttendance)
                                {
                                    // The record for month 0 of that year receives the leave
                                    // balances and the negative-balance flag. When transferHours
                                    // is set, it also receives the transfer limit in minutes, so
                                    // "8" becomes 480 and non-numeric text becomes 0.
                                    UserSaldo US = UserSaldoRepository.GetUserSaldoForMonth(userId, year, 0);
                                    US.Leave = leave;
                                    US.OldLeave = oldleave;
                                    US.CanNegativePlus = negativeHours ? true : false;
                                    if (transferHours)
                                    {
                                        int val = 0;
                                        int.TryParse(transterHoursValue, out val);
                                        val *= 60;
                                        US.Plus = val;
                                    }
                                    UserSaldoRepository.Update(US);

                                    // The hand-set balance goes into the record for the current
                                    // month. It is the transfer value in minutes when
                                    // transferHours is set, and otherwise the plus element,
                                    // falling back to saldo when plus is absent. A failed TryParse
                                    // leaves 0, and a missing saldo element throws.
                                    int plus = 0;
                                    if (transferHours)
                                    {
                                        int.TryParse(transterHoursValue, out plus);
                                        plus *= 60;
                                    }
                                    else
                                    {
                                        //Overtaken from V7
                                        if (childNode["plus"] != null)
                                            int.TryParse(childNode["plus"].InnerText, out plus);
                                        else
                                            int.TryParse(childNode["saldo"].InnerText, out plus);
                                    }

                                    // The month comes from the current date, while the year comes
                                    // from the node's year element.
                                    US = UserSaldoRepository.GetUserSaldoForMonth(userId, year, DateTime.Now.Month);
                                    US.HandPlus = plus;
                                    US.isHandPlus = true;
                                    US.CanNegativePlus = negativeHours ? true : false;
                                    UserSaldoRepository.Update(US);
                                }

                                // This is reached only after a successful Add. The map lets
                                // ImportAccessesFromXML and ImportUserAccessGroupsFromXML find
                                // users by their code.
                                if (!UserCode2Id.ContainsKey(childNode["code"].InnerText) && childNode["code"].InnerText != "-1")
                                    UserCode2Id.Add(childNode["code"].InnerText, userId);
                                else
                                    logger.LogMessage(Message.CSM_ERR_CRITICAL, "Unexpected error, user with code " + childNode["code"].InnerText + " already in import table. ", "", "ImportUsersFromXML", null, 10);
                                Application.DoEvents();
                                message++;

                                // Commit comes last, so any exception above, including a rethrown
                                // Add failure, reaches the rollback below.
                                transaction.Commit();
                            }
                            catch (Exception exception)
                            {
                                // The failure is logged with the exception, message is not
                                // increased, and the loop moves on to the next user node.
                                transaction.Rollback();
                                logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to add user into Codeks", "", "ImportUsersFromXML", exception, 10);
                            }
                        }
                    }
                }
            }
            Application.DoEvents();
            return message;
        }

        /// <summary>
        /// Imports the children of the first Places element inside one transaction, so one bad
        /// place rolls back every place from the call. Parents are resolved through Place2Id as the
        /// loop runs, which means a parent must appear before its children in the file. The method
        /// returns 1 when a Places element exists, even if the batch was rolled back, and 0
        /// otherwise.
        /// </summary>
        public int ImportPlacesFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            //Delete existing places
            if (clearBeforeImport)
            {
                // Clearing runs first in its own transaction. If it fails, the error is logged and
                // the import still proceeds on top of the existing places.
                using (DBManager.dbHelper.GetConnection())
                {
                    using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // An empty where clause with no parameters removes every row of the
                            // table. ClearAll is then called on the matching object collection.
                            PlaceMap.DeleteAllWhere("", new List<DbMapParameter>());
                            FentevoObjectCollection<Place>.ClearAll();

                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to clear existing places", "", "ImportPlacesFromXML", e, 10);
                            transaction.Rollback();
                        }
                    }
                }
            }


            int message = 0;

            XmlNodeList ButtonList = doc.GetElementsByTagName("Places");
            log = "";
            if (ButtonList.Count > 0)
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            message = 1;
                            // The whole loop shares the single transaction opened above.
                            foreach (XmlNode childNode in ButtonList[0])
                            {
                                Place Mesto = new Place();
                                Application.DoEvents();
                                AddLog(childNode["Name"].InnerText);
                                // The Type, Name and CameraUrl elements must exist, and Type must
                                // be integer text. Any failure rolls back the whole batch.
                                Mesto.Type = Int32.Parse(childNode["Type"].InnerText);
                                Mesto.Name = childNode["Name"].InnerText;
                                Mesto.CameraUrl = childNode["CameraUrl"].InnerText;
                                
                                // An absent isTimeAttendance element leaves the default value, and
                                // only the exact text "true" sets the flag.
                                if(childNode["isTimeAttendance"] != null)
                                    Mesto.isTimeAttendance = childNode["isTimeAttendance"].InnerText == "true";

                                // A parent id of "0" means no parent. Any other id must already be
                                // in Place2Id; otherwise the null unboxing throws and the batch
                                // rolls back.
                                if (childNode["Parent"].InnerText != "0")
                                    Mesto.Parent = (int)Place2Id[childNode["Parent"].InnerText];

                                int newId = PlacesRepository.Add(Mesto);
                                // Place2Id keys are the file's ID texts, and later readers and
                                // accesses look places up by them. A repeated ID throws and rolls
                                // back the batch.
                                Place2Id.Add(childNode["ID"].InnerText, newId);
                                Application.DoEvents();
                            }
                            transaction.Commit();
                        }
                        catch (Exception exception)
                        {
                            transaction.Rollback();
                            logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to import places", "", "ImportPlacesFromXML", exception, 10);
                        }
                    }
                }
            }
            Application.DoEvents();
            return message;
        }

        /// <summary>
        /// Imports communication lines from the first ComunicationsList element, each line in its
        /// own transaction. It then imports the line's controllers, and their readers, through
        /// ImportControlersFromXML. When requested, clearing removes lines, controllers and readers
        /// with their parameters in one transaction. The method returns 1 when the list element
        /// exists and 0 otherwise.
        /// </summary>
        public int ImportComunicationsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // The three kinds of hardware are cleared inside one transaction, so a
                            // failing delete rolls back the deletes made before it, and the import
                            // then proceeds after the error is logged.
                            CommunicationMap.DeleteAllWhere("", new List<DbMapParameter>());
                            CommunicationParameterMap.DeleteAllWhere("", new List<DbMapParameter>());
                            FentevoObjectCollection<Communication>.ClearAll();
                            FentevoObjectCollection<CommunicationParameter>.ClearAll();

                            ControllerMap.DeleteAllWhere("", new List<DbMapParameter>());
                            ControllerParameterMap.DeleteAllWhere("", new List<DbMapParameter>());
                            FentevoObjectCollection<Controller>.ClearAll();
                            FentevoObjectCollection<ControllerParameter>.ClearAll();


                            ReaderMap.DeleteAllWhere("", new List<DbMapParameter>());
                            ReaderParameterMap.DeleteAllWhere("", new List<DbMapParameter>());
                            FentevoObjectCollection<Reader>.ClearAll();
                            FentevoObjectCollection<ReaderParameter>.ClearAll();

                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            transaction.Rollback();
                            logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to clear communications, controllers and readers", "", "ImportComunicationsFromXML", e, 10);
                        }
                    }
                }
            }

            // This uses the element name as spelled in the file format, ComunicationsList, with a
            // single m.
            XmlNodeList comunications = doc.GetElementsByTagName("ComunicationsList");
            log = "";
            int message = 0;

            if (comunications.Count > 0)
            {
                message = 1;
                foreach (XmlNode childNode in comunications[0])
                {
                    // Type codes "0", "1" and "2" select parallel, RS232 and Ethernet; any other
                    // code keeps RS232.
                    CommType type = CommType.RS232;
                    Application.DoEvents();
                    switch (childNode["type"].InnerText)
                    {
                        case "0": type = CommType.PARALEL; break;
                        case "1": type = CommType.RS232; break;
                        case "2": type = CommType.ETHERNET; break;
                    }
                    Communication Line = null;
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                Line = HardwareRepository.AddCommunicationLine(childNode["Name"].InnerText, type);
                                AddLog("Added communication " + Line.Name);

                                // Each child element of CommunicationParameters becomes a
                                // parameter named after that element, with its text as the value.
                                XmlNode defaultsNode = childNode.SelectSingleNode("CommunicationParameters");
                                if (defaultsNode != null)
                                {
                                    if (defaultsNode.HasChildNodes)
                                    {
                                        for (int i = 0; i < defaultsNode.ChildNodes.Count; i++)
                                        {
                                            HardwareRepository.AddCommunicationParameter(Line.Id, defaultsNode.ChildNodes[i].Name, defaultsNode.ChildNodes[i].InnerText);
                                        }
                                    }
                                }
                                HardwareRepository.AddCommunicationParameter(Line.Id, "Protocol", "V7"); // Add required protocol parameter for controllers and readers

                                transaction.Commit();
                            }
                            catch (Exception exception)
                            {
                                transaction.Rollback();
                                logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to import communication line", "", "ImportComunicationsFromXML", exception, 10);
                            }
                        }
                    }
                    // Controllers are imported after this line's transaction has ended, each
                    // controller in a transaction of its own.
                    Application.DoEvents();
                    XmlNode ControllerList = childNode.SelectSingleNode("ControllersList");
                    // Line stays null when AddCommunicationLine threw, and in that case the line's
                    // controllers are skipped. A line without a ControllersList passes null, which
                    // the callee ignores.
                    if (Line != null)
                    {
                        ImportControlersFromXML(ControllerList, Line);
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// Controllers are committed one by one. A controller's readers are imported only after
        /// the controller itself succeeded.
        /// </summary>
        private void ImportControlersFromXML(XmlNode pKontrolerListNode, Communication pKomunikacija)
        {
            // A missing ControllersList means the line has no controllers to import.
            if (pKontrolerListNode == null) return;

            // Only direct Controller children are selected, and other elements under the list are
            // ignored.
            XmlNodeList Kontrolerji = pKontrolerListNode.SelectNodes("Controller");
            log = "";
            AddLog("adding controller");

            if (Kontrolerji.Count > 0)
            {
                foreach (XmlNode childNode in Kontrolerji)
                {
                    ControllerType KontrolerTip = ControllerType.UNKNOWN;
                    Application.DoEvents();
                    // Type names are matched exactly, including case and spaces, and an unlisted
                    // name keeps UNKNOWN.
                    switch (childNode["Type"].InnerText)
                    {
                        case "Regis": KontrolerTip = ControllerType.REGIS; break;
                        case "Regis NT": KontrolerTip = ControllerType.REGIS_NT; break;
                        case "Focus": KontrolerTip = ControllerType.FOCUS; break;
                        case "Populus 1": KontrolerTip = ControllerType.POPULUS1; break;
                        case "Populus 2": KontrolerTip = ControllerType.POPULUS2; break;
                        case "Populus 4": KontrolerTip = ControllerType.POPULUS4; break;
                        case "Mobilis": KontrolerTip = ControllerType.MOBILIS; break;
                        case "Regis Lunch": KontrolerTip = ControllerType.REGIS_LUNCH; break;
                        case "Regis NT Lunch": KontrolerTip = ControllerType.REGIS_NT_LUNCH; break;
                        case "Focus Lunch": KontrolerTip = ControllerType.FOCUS_LUNCH; break;
                        case "Simplex": KontrolerTip = ControllerType.SIMPLEX; break;
                        case "I/O Module": KontrolerTip = ControllerType.IO_MODULE; break;
                        case "Key Manager": KontrolerTip = ControllerType.KEY_MANAGER; break;
                        case "Key ManagerV9": KontrolerTip = ControllerType.KEY_MANAGER_V9; break;
                        case "PopulusV9": KontrolerTip = ControllerType.POPULUS_V9; break;
                        case "PopulusA": KontrolerTip = ControllerType.POPULUS_A; break;
                        case "RegisT": KontrolerTip = ControllerType.REGIST; break;
                        case "RegisH": KontrolerTip = ControllerType.REGISH; break;
                        case "Rex": KontrolerTip = ControllerType.REX; break;
                        case "RexV9": KontrolerTip = ControllerType.REX_V9; break;
                        case "RegisR": KontrolerTip = ControllerType.REGISR; break;
                    }
                    Controller Kontroler = new Controller();
                    // Parent links the controller to the communication line that was passed in.
                    Kontroler.Parent = pKomunikacija.Id;
                    Kontroler.Name = childNode["Name"].InnerText;
                    Kontroler.Type = KontrolerTip;
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                int newControllerId = HardwareRepository.AddController(Kontroler);
                                Application.DoEvents();
                                // Controller2Id is keyed by the ID element text. A repeated ID
                                // throws and rolls this controller back.
                                Controller2Id.Add(childNode["ID"].InnerText, newControllerId);
                                // The address element is required. If it is missing, an exception
                                // is thrown here and the controller is rolled back.
                                HardwareRepository.UpdateControllerParameter(Kontroler.Id, "Address", childNode["address"].InnerText);
                                AddLog("Added controller " + Kontroler.Name);
                                XmlNode parametersNode = childNode.SelectSingleNode("ControllerParameters");
                                if (parametersNode != null)
                                {
                                    if (parametersNode.HasChildNodes)
                                    {
                                        int parametersCount = 0;
                                        for (int i = 0; i < parametersNode.ChildNodes.Count; i++)
                                        {
                                            string name = parametersNode.ChildNodes[i].Name;
                                            string text = parametersNode.ChildNodes[i].InnerText;

                                            // TransformToNew renames legacy parameter names and
                                            // normalises their values before they are stored.
                                            // Names it does not know pass through unchanged.
                                            TransformToNew(ref name, ref text);

                                            HardwareRepository.UpdateControllerParameter(Kontroler.Id, name, text);
                                            parametersCount++;

                                            // Window messages are pumped once after every 16
                                            // parameters; with 40 parameters, that happens after
                                            // the 16th and the 32nd.
                                            if (parametersCount > 15)
                                            {
                                                Application.DoEvents();
                                                parametersCount = 0;
                                            }
                                        }
                                    }
                                    Application.DoEvents();
                                }
                                transaction.Commit();
                            }
                            catch (Exception exception)
                            {
                                transaction.Rollback();
                                logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to import controller on line:" + pKomunikacija.Name, "", "ImportControlersFromXML", exception, 10);
                                // continue skips this controller's readers, because the controller
                                // they would attach to was rolled back.
                                continue;
                            }
                        }
                    }
                    Application.DoEvents();
                    XmlNode ReaderList = childNode.SelectSingleNode("ReadersList");

                    // Readers are imported outside the controller's transaction, each reader in
                    // its own.
                    ImportReadersFromXML(ReaderList, Kontroler);
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// Imports the Reader children of a controller's ReadersList, with one transaction per
        /// reader. Each reader is created with the default parameters of its type and connected to
        /// its place, and then matching parameters from the file overwrite those defaults. The
        /// method returns 1 if at least one reader node was found and 0 otherwise.
        /// </summary>
        private int ImportReadersFromXML(XmlNode pReaderListNode, Controller Kontroler)
        {
            int message = 0;

            // A controller without a ReadersList passes null here and has no readers to import.
            if (pReaderListNode == null) return message;
            XmlNodeList Readers = pReaderListNode.SelectNodes("Reader");
            log = "";
            foreach (XmlNode childNode in Readers)
            {
                Application.DoEvents();
                message = 1;

                Reader Reader = new Reader();

                // Name, ReaderNumber, ConnectedPlace and Type are read before any try. A missing
                // element, a non-integer ReaderNumber or a place id that is absent from Place2Id
                // therefore throws out of this method and out of both callers, which ends the
                // communication import.
                Reader.Name = childNode["Name"].InnerText;
                Reader.Parent = Kontroler.Id;
                Reader.ReaderNumber = Int32.Parse(childNode["ReaderNumber"].InnerText);
                //V7 Places are not same with codeks
                Reader.ConnectedPlace = (int)Place2Id[childNode["ConnectedPlace"].InnerText];

                // TransformText accepts "T" or "true", and anything else, including "True",
                // becomes false.
                if (childNode["isTimeAttendance"] != null)
                    Reader.isTimeAttendance = TransformText(childNode["isTimeAttendance"].InnerText) == "true";

                //V7 Readers are different than codeks readers, so transform
                switch (childNode["Type"].InnerText)
                {
                    // Unlisted type names, including a name in a different case, fall back to
                    // WIE37.
                    case "R1D": Reader.Type = ReaderType.R1D; break;
                    case "R4D": Reader.Type = ReaderType.R4D; break;
                    case "R1W+K": Reader.Type = ReaderType.R1WK; break;
                    case "Wiegand": Reader.Type = ReaderType.WIE37; break;
                    case "Wiegand 26bit": Reader.Type = ReaderType.WIE26; break;
                    case "R1M60": Reader.Type = ReaderType.R1M60; break;
                    case "Magnetic stripe": Reader.Type = ReaderType.MAG; break;
                    case "KEYBOARD":
                    case "TIPKOVNICA": Reader.Type = ReaderType.KEYBOARD; break;
                    case "R5W": Reader.Type = ReaderType.R5W; break;
                    case "IO module": Reader.Type = ReaderType.IOMOD; break;
                    case "Key": Reader.Type = ReaderType.KEY; break;
                    case "R1W": Reader.Type = ReaderType.R1W; break;
                    case "R4W 26bit": Reader.Type = ReaderType.R4W26; break;
                    case "R4W": Reader.Type = ReaderType.R4W; break;
                    default:
                        Reader.Type = ReaderType.WIE37;
                        break;

                }

                using (DBManager.dbHelper.GetConnection())
                {
                    using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {

                            // The defaults for the reader's type are fetched first. They are
                            // passed to AddReader, and they also decide below which parameters
                            // from the file may be written.
                            List<ReaderParameter> readerParametersList = HardwareDefaultsRepository.GetDefaultReaderParametersList(Reader.Type);
                            int newReaderId = HardwareRepository.AddReader(Reader, readerParametersList);
                            // Reader2Id is keyed by the file's ID element. A repeated ID throws
                            // and rolls this reader back.
                            Reader2Id.Add(childNode["ID"].InnerText, newReaderId);
                            AddLog("Added reader " + Reader.Name);


                            // The reader is linked to its connected place only after the reader
                            // itself has been added.
                            PlacesRepository.UpdateReaders(Reader.ConnectedPlace, newReaderId);
                            AddLog("Connected reader to place" + Reader.Name);


                            List<string> defaultCustomParametersKeys = new List<string>();
                            List<string> readerCustomParametersKeys = new List<string>();
                            Application.DoEvents();

                            XmlNode xmlReaderParameters = childNode.SelectSingleNode("ReaderParameters");
                            if (xmlReaderParameters != null)
                            {
                                if (xmlReaderParameters.HasChildNodes)
                                {
                                    int parametersCount = 0;
                                    for (int i = 0; i < xmlReaderParameters.ChildNodes.Count; i++)
                                    {
                                        // A parameter from the file is written only when its text
                                        // is non-empty and a default parameter with the same
                                        // Keyword exists. Other names are dropped without a log
                                        // entry.
                                        if (xmlReaderParameters.ChildNodes[i].InnerText != "" && readerParametersList.Exists(rp => rp.Keyword == xmlReaderParameters.ChildNodes[i].Name) == true)
                                        {
                                            HardwareRepository.UpdateReaderParameter(Reader.Id, xmlReaderParameters.ChildNodes[i].Name, xmlReaderParameters.ChildNodes[i].InnerText);
                                        }
                                    }
                                    Application.DoEvents();
                                }
                            }

                            // Commit happens only after the reader, its place link and its
                            // parameters were all written, so any of those failing leaves no
                            // partial reader.
                            transaction.Commit();
                        }
                        catch (Exception exception)
                        {
                            logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to import reader on controller:" + Kontroler.Name, "", "ImportReadersFromXML", exception, 10);
                            transaction.Rollback();
                        }
                    }
                }
            }
            Application.DoEvents();
            return message;
        }

        /// <summary>
        /// Maps "T" and "true" to "true", and every other value, including null and "True", to
        /// "false". The result is returned as text because it is stored as a parameter value.
        /// </summary>
        private string TransformText(string toTransform)
        {
            string result = "false";
            if (toTransform == "T" || toTransform == "true")
                result = "true";
            return result;
        }

        /// <summary>
        /// Returns true when Convert.ToInt32 accepts the text, and rewrites the text in canonical
        /// form, so "007" becomes "7". Non-numeric or out-of-range text returns false and leaves
        /// the value unchanged. A null text converts to 0 and becomes "0".
        /// </summary>
        private bool isInt(ref string text)
        {
            try
            {
                int n = Convert.ToInt32(text);
                text = n.ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Renames a legacy controller parameter and converts its value in place through the ref
        /// arguments. Flag-style names get "true" or "false" through TransformText. Timing names
        /// keep integer text and use a per-name default when the value is not an integer. Unlisted
        /// names and their values pass through unchanged.
        /// </summary>
        private void TransformToNew(ref string name, ref string text)
        {
            bool res;
            switch (name)
            {
                case "inuse":
                    name = "InUse";
                    text = TransformText(text);
                    break;
                case "ctrtamper":
                    name = "FlagsTamper";
                    text = TransformText(text);
                    break;
                case "ctrpreset":
                    name = "PathResetClear";
                    text = TransformText(text);
                    break;
                case "ctrpsensor":
                    name = "PathAfterReader";
                    text = TransformText(text);
                    break;
                // Both ctrpsensor and ctrpread map to PathAfterReader. When a file holds both, the
                // one written later sets the stored value.
                case "ctrpread":
                    name = "PathAfterReader";
                    text = TransformText(text);
                    break;
                case "ctrbasilent":
                    name = "FlagsSilentPrebreak";
                    text = TransformText(text);
                    break;
                case "ctrbaasilent":
                    name = "FlagsSilentBreak";
                    text = TransformText(text);
                    break;
                case "ctrbuttonevn":
                    name = "FlagsButtonEvent";
                    text = TransformText(text);
                    break;
                case "I0":
                    name = "Door1NegSensor";
                    text = TransformText(text);
                    break;
                case "I1":
                    name = "Door1NegSwitch";
                    text = TransformText(text);
                    break;
                case "I2":
                    name = "Door2NegSensor";
                    text = TransformText(text);
                    break;
                case "I3":
                    name = "Door2NegSwitch";
                    text = TransformText(text);
                    break;
                case "I4":
                    name = "Door3NegSensor";
                    text = TransformText(text);
                    break;
                case "I5":
                    name = "Door3NegSwitch";
                    text = TransformText(text);
                    break;
                case "I6":
                    name = "Door4NegSensor";
                    text = TransformText(text);
                    break;
                case "I7":
                    name = "Door4NegSwitch";
                    text = TransformText(text);
                    break;
                // A non-integer T1 becomes "6", and a zero becomes "1" with a log entry; so "abc"
                // gives "6" and "0" gives "1".
                case "T1":
                    name = "TimeEnergyFor";
                    res = isInt(ref text);
                    if (!res) 
                        text = "6"; //default
                    if (text == "0")
                    {
                        text = "1";
                        logger.LogMessage(Message.CSM_INFO, "TimeEnergyFor was 0, changed to 1", "", "", null, 3);
                    }
                    break;
                // From here on, each timing entry keeps an integer value in canonical form, zero
                // included, and uses its own fallback only when the text is not an integer.
                case "T2":
                    name = "TimeOpenIn";
                    res = isInt(ref text);
                    if (!res) text = "3";
                    break;
                case "T3":
                    name = "TimeOpenFor";
                    res = isInt(ref text);
                    if (!res) text = "3";
                    break;
                case "T4":
                    name = "TimeAlarmIn";
                    res = isInt(ref text);
                    if (!res) text = "4";
                    break;

                case "T7":
                    name = "TimeLCDTime";
                    res = isInt(ref text);
                    if (!res) text = "5";
                    break;

                case "T8":
                    name = "TimeLastCard";
                    res = isInt(ref text);
                    if (!res) text = "2";
                    break;

                case "T9":
                    name = "TimeAlarmPulse";
                    res = isInt(ref text);
                    if (!res) text = "0";
                    break;

                case "T10":
                    name = "TimeInputDelay";
                    res = isInt(ref text);
                    if (!res) text = "3";
                    break;

                case "O0":
                    name = "OutPolarityDoor1";
                    text = TransformText(text);
                    break;

                case "O1":
                    name = "OutPolarityDoor2";
                    text = TransformText(text);
                    break;

                case "O2":
                    name = "OutPolarityDoor3";
                    text = TransformText(text);
                    break;

                case "O3":
                    name = "OutPolarityDoor4";
                    text = TransformText(text);
                    break;

                case "ctrcncmargin":
                    name = "CntVal";
                    res = isInt(ref text);
                    if (!res) text = "0";
                    break;

                case "ctrpreset00":
                    name = "PathClearAt00";
                    text = TransformText(text);
                    break;

                case "ctrpglobal":
                    name = "PathGlobalAPB";
                    text = TransformText(text);
                    break;

                // T12 is divided by 100 with integer division, so "250" gives "2" and "99" gives
                // "0". A non-integer gives "0".
                case "T12":
                    name = "TimeExitTime";

                    res = isInt(ref text);
                    if (res)
                    {
                        int time = int.Parse(text);
                        time /= 100;
                        text = time.ToString();
                    }
                    else
                        text = "0";

                    break;

                case "DD0":
                    name = "DBDoor1";
                    text = TransformText(text);
                    break;

                case "DD1":
                    name = "DBDoor2";
                    text = TransformText(text);
                    break;

                case "DD2":
                    name = "DBDoor3";
                    text = TransformText(text);
                    break;

                case "DD3":
                    name = "DBDoor4";
                    text = TransformText(text);
                    break;
            }

        }

        /// <summary>
        /// Only the exact text "T" is true; "true", "t" and an empty string are all false.
        /// </summary>
        public static bool XMLNodeValueToBool(string value)
        {
            if (value == "T")
                return true;
            return false;
        }

        /// <summary>
        /// Reads timetables from the first TimeTables element. The layout is chosen by the name of
        /// the first child: TimeTablesRecord elements are read field by field, while timetable
        /// elements are deserialized whole. Each new id goes into TimeTables2Id under its file id.
        /// The method returns the id of the last timetable flagged as install default, or -1 if
        /// none is flagged. No try or transaction is used, so an exception stops the loop and
        /// leaves the timetables already added.
        /// </summary>
        public int ImportTimeTablesFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                // Clearing deletes every timetable row before anything is read, and it is not
                // wrapped in a transaction.
                TimetableMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<Timetable>.ClearAll();
            }

            int installDefault = -1;

            XmlNodeList TimeTablesList = doc.GetElementsByTagName("TimeTables");
            if (TimeTablesList.Count > 0)
            {
                // The layout is decided once, from the first child. A first child with another
                // name, or no child at all, imports nothing and returns -1.
                if (TimeTablesList[0].FirstChild != null && TimeTablesList[0].FirstChild.Name.Equals("TimeTablesRecord"))
                {
                    foreach (XmlNode childNode in TimeTablesList[0])
                    {
                        Timetable Timetable = new Timetable();
                        Timetable.Name = childNode["Name"].InnerText;
                        // The work day values must be integer text. Convert.ToInt32 throws on
                        // anything else, including an empty string, and that ends the import.
                        Timetable.WorkMonday = Convert.ToInt32(childNode["WorkMonday"].InnerText);
                        Timetable.WorkTuesday = Convert.ToInt32(childNode["WorkTuesday"].InnerText);
                        Timetable.WorkWensday = Convert.ToInt32(childNode["WorkWednesday"].InnerText);
                        Timetable.WorkThursday = Convert.ToInt32(childNode["WorkThursday"].InnerText);
                        Timetable.WorkFriday = Convert.ToInt32(childNode["WorkFriday"].InnerText);
                        Timetable.WorkSaturday = Convert.ToInt32(childNode["WorkSaturday"].InnerText);
                        Timetable.WorkSunday = Convert.ToInt32(childNode["WorkSunday"].InnerText);
                        Timetable.WorkHoliday = Convert.ToInt32(childNode["WorkHoliday"].InnerText);

                        // Each Show flag is optional. Convert.ToBoolean accepts "true" or "false"
                        // in any case and throws on "T".
                        XmlNode t = childNode["ShowEventText"];
                        if (t != null)
                        {
                            Timetable.ShowEventText = Convert.ToBoolean(childNode["ShowEventText"].InnerText);
                        }

                        t = childNode["ShowSaldoText"];
                        if (t != null)
                        {
                            Timetable.ShowSaldoText = Convert.ToBoolean(childNode["ShowSaldoText"].InnerText);
                        }

                        t = childNode["ShowSumText"];
                        if (t != null)
                        {
                            Timetable.ShowSumText = Convert.ToBoolean(childNode["ShowSumText"].InnerText);
                        }

                        t = childNode["ShowHourFundText"];
                        if (t != null)
                        {
                            Timetable.ShowHourFundText = Convert.ToBoolean(childNode["ShowHourFundText"].InnerText);
                        }

                        // calendarid is looked up in Calendar2Id with an int key, which matches
                        // the int keys that ImportWOCalendarsFromXML stores, so calendars must be
                        // imported first. Non-numeric text leaves CalendarId unset, while a number
                        // with no mapped calendar, 0 included, throws.
                        t = childNode["calendarid"];
                        int parsedCalendarId = 0;
                        if (t != null)
                        {
                            if (Int32.TryParse(t.InnerText, out parsedCalendarId))
                            {
                                int newCalendarId = (int)Calendar2Id[parsedCalendarId];
                                Timetable.CalendarId = newCalendarId;
                            }
                        }

                        // The new id is known only here, so the install default flag and the map
                        // entry both come after Add.
                        int newId = TimetablesRepository.Add(Timetable);

                        // The record layout reads the InstallDefault attribute with a capital I,
                        // while the serialized layout below reads installDefault. Attribute names
                        // are case-sensitive, and when several timetables are flagged, the last
                        // one wins.
                        XmlNode installDef = childNode.Attributes.GetNamedItem("InstallDefault");
                        if (installDef != null && installDef.InnerText == "true")
                        {
                            installDefault = newId;
                        }

                        // The Id element is required and must be unique among the timetables
                        // mapped on this instance.
                        TimeTables2Id.Add(childNode["Id"].InnerText, newId);
                        Application.DoEvents();

                        // add intervals to timetable
                        t = childNode["HasIntervals"];
                        // HasIntervals is a comma-separated list of old interval ids, each
                        // trimmed, so "3, 7" looks up "3" and "7". Ids that are not in
                        // Intervals2Id are skipped, and matches are linked at position 0.
                        // Intervals must therefore be imported before this layout.
                        if (t != null)
                        {
                            string[] hasIntervals = t.InnerText.Split(',');
                            foreach (string intervalId in hasIntervals)
                            {
                                if (Intervals2Id.ContainsKey(intervalId.Trim()))
                                {
                                    int realIntervalId = (int)Intervals2Id[intervalId.Trim()];

                                    TimetablesRepository.AddIntervalToTimetable(newId, realIntervalId, 0);
                                }
                            }
                        }
                    }
                }
                else if (TimeTablesList[0].FirstChild != null && TimeTablesList[0].FirstChild.Name.Equals("timetable"))
                {
                    foreach (XmlNode childNode in TimeTablesList[0])
                    {
                        // Each timetable element is deserialized on its own, from its outer XML.
                        string outerXMLTimetable = childNode.OuterXml;
                        XmlReader readerTimetable = XmlReader.Create(new StringReader(outerXMLTimetable));

                        XmlSerializer serializerTimetable = new XmlSerializer(typeof(Timetable));
                        Timetable Timetable = (Timetable)serializerTimetable.Deserialize(readerTimetable);
                        // Nested intervals are dropped. In this layout, links can be added by
                        // BuildLinksForElements from the TimetableIntervals element.
                        Timetable.Intervals = null;

                        // The file id is kept for the TimeTables2Id key before Id is cleared for
                        // Add.
                        int oldId = Timetable.Id;
                        Timetable.Id = 0;

                        //When we use index from other timetable, now we know new ids
                        if (Timetable.NoWOStatId > 0 && Statistics2Id.ContainsKey(Timetable.NoWOStatId.ToString()))
                        {
                            Timetable.NoWOStatId = (int)Statistics2Id[Timetable.NoWOStatId.ToString()];
                        }
                        else
                        {
                            // An id of 0 or below, or one that was not imported into
                            // Statistics2Id, becomes 0. Statistics must therefore be imported
                            // before timetables for this link to be kept.
                            Timetable.NoWOStatId = 0;
                        }

                        int newId = TimetablesRepository.Add(Timetable);
                        TimeTables2Id.Add(oldId.ToString(), newId);

                        // Here the attribute is spelled installDefault, in lower camel case.
                        XmlNode installDef = childNode.Attributes.GetNamedItem("installDefault");
                        if (installDef != null && installDef.InnerText == "true")
                        {
                            installDefault = newId;
                        }

                        Application.DoEvents();
                    }
                }
            }

            Application.DoEvents();
            return installDefault;
        }

        /// <summary>
        /// Links imported timetables to imported intervals using the TimetableInterval entries
        /// under the first TimetableIntervals element, and keeps each entry's Position. Both maps
        /// must already hold the old ids, so this runs after timetables and intervals have been
        /// imported. An entry whose timetable id or interval id is unknown is skipped. The method
        /// returns 1 if there is at least one entry and 0 otherwise.
        /// </summary>
        public int BuildLinksForElements(XmlDocument doc)
        {
            XmlNodeList TimeTablesList = doc.GetElementsByTagName("TimetableIntervals");

            int message = 0;
            int timetableId = 0;
            int newTimetableId = 0;
            int intervalId = 0;
            int newIntervalId = 0;
            if (TimeTablesList.Count > 0)
            {
                foreach (XmlNode childNode in TimeTablesList[0])
                {
                    message = 1;
                    TimetableInterval t;

                    String outerXML = childNode.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(outerXML));

                    XmlSerializer serializer = new XmlSerializer(typeof(TimetableInterval));
                    t = (TimetableInterval)serializer.Deserialize(reader);

                    // The deserialized ids are old file ids, and they are translated through the
                    // maps as strings.
                    if (TimeTables2Id.ContainsKey(t.TimetableId.ToString()))
                    {
                        timetableId = t.TimetableId;
                        newTimetableId = (int) TimeTables2Id[timetableId.ToString()];
                    }
                    else
                        continue;

                    if (Intervals2Id.ContainsKey(t.IntervalId.ToString()))
                    {
                        intervalId = t.IntervalId;
                        newIntervalId = (int)Intervals2Id[intervalId.ToString()];
                    }
                    else
                        continue;

                    TimetablesRepository.AddIntervalToTimetable(newTimetableId, newIntervalId, t.Position);

                    Application.DoEvents();
                }
            }

            Application.DoEvents();
            return message;
        }

        /// <summary>
        /// Imports intervals from the first Intervals element in one of two layouts.
        /// IntervalsRecord elements are read field by field, each inside its own try. Serialized
        /// interval elements are read whole, and a second pass then remaps the links between
        /// intervals. New ids go into Intervals2Id under the file ids. The method returns 1 when
        /// the chosen layout was found and 0 otherwise.
        /// </summary>
        public int ImportIntervalsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                // Clearing removes the timetable-interval links and all user statuses before the
                // intervals themselves, outside any transaction.
                TimetableIntervalMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<TimetableInterval>.ClearAll();

                TAUserStatusMap.DeleteAllWhere("", new List<DbMapParameter>()); //Clear all user statuses
                FentevoObjectCollection<TAUserStatus>.ClearAll();

                IntervalMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<Interval>.ClearAll();
            }

            XmlNodeList IntervalList = doc.GetElementsByTagName("Intervals");
            int message = 0;

            //Prepare intervals for the installed license
            IntervalTypesCollection.Instance.PrepareIntervalsList(getLicenses());
            
            if (IntervalList.Count > 0)
            {
                XmlNode t = IntervalList[0].FirstChild;
                if (t != null && t.Name.Equals("IntervalsRecord"))
                {
                    message = 1;
                    foreach (XmlNode childNode in IntervalList[0])
                    {
                        // Each record has its own try. A bad record is logged with only its
                        // exception message and skipped, and the loop goes on.
                        try
                        {
                            Interval Interval = new Interval();
                            Interval.Name = childNode["Name"].InnerText;

                            logger.LogMessage(Message.CSM_TA_IMPORT_UPDATE_USERS, "Importing  interval " + Interval.Name, "");
                            Interval.Memo = childNode["Memo"].InnerText;

                            // Type is parsed by name, ignoring case, and it must match an
                            // IntervalTypes member.
                            Interval.Type = (IntervalTypes)Enum.Parse(typeof(IntervalTypes), childNode["Type"].InnerText, true);

                            // getLicenses reads all settings again for every record. When it
                            // returns 4, every imported interval gets the
                            // ASSIGN_IVL_TO_TIMETABLE_8 type, whatever the file says.
                            if (getLicenses() == 4)
                                Interval.Type = IntervalTypes.ASSIGN_IVL_TO_TIMETABLE_8;

                            // StartMin, StopMin, AutoFrom, AutoTo, MaxDuration and Button are
                            // required integers. StartAt and StopAt are optional and fall back to
                            // 0 when absent or not numeric.
                            Interval.StartMin = Int32.Parse(childNode["StartMin"].InnerText);
                            Interval.StopMin = Int32.Parse(childNode["StopMin"].InnerText);
                            int startAt = 0;
                            if (childNode["StartAt"] != null)
                            {
                                Int32.TryParse(childNode["StartAt"].InnerText, out startAt);
                            }
                            Interval.StartAt = startAt;

                            int stopAt = 0;
                            if (childNode["StopAt"] != null)
                            {
                                Int32.TryParse(childNode["StopAt"].InnerText, out stopAt);
                            }
                            Interval.StopAt = stopAt;

                            Interval.AutoFrom = Int32.Parse(childNode["AutoFrom"].InnerText);
                            Interval.AutoTo = Int32.Parse(childNode["AutoTo"].InnerText);
                            // An auto value of 0 means no automatic bound: AutoFrom 0 gives
                            // NO_AUTO_FROM and any other value gives AUTO_FROM, and AutoTo works
                            // the same way.
                            Interval.AutoFromModifier = Interval.AutoFrom == 0 ? AutoFromModifierType.NO_AUTO_FROM : AutoFromModifierType.AUTO_FROM;
                            Interval.AutoToModifier = Interval.AutoTo == 0 ? AutoToModifierType.NO_AUTO_TO : AutoToModifierType.AUTO_TO;


                            Interval.MaxDuration = Int32.Parse(childNode["MaxDuration"].InnerText);
                            // The days use XMLNodeValueToBool, so only "T" marks a day as active.
                            Interval.Monday = XMLNodeValueToBool(childNode["Monday"].InnerText);
                            Interval.Tuesday = XMLNodeValueToBool(childNode["Tuesday"].InnerText);
                            Interval.Wednesday = XMLNodeValueToBool(childNode["Wednesday"].InnerText);
                            Interval.Thursday = XMLNodeValueToBool(childNode["Thursday"].InnerText);
                            Interval.Friday = XMLNodeValueToBool(childNode["Friday"].InnerText);
                            Interval.Saturday = XMLNodeValueToBool(childNode["Saturday"].InnerText);
                            Interval.Sunday = XMLNodeValueToBool(childNode["Sunday"].InnerText);
                            Interval.Holiday = XMLNodeValueToBool(childNode["Holiday"].InnerText);
                            Interval.Button = Int32.Parse(childNode["Button"].InnerText);

                            // These modifiers are optional. An absent or unparsable value leaves
                            // the interval's own default, because the assignment happens only when
                            // parsing succeeds.
                            StartAtModifierType startAtModifierType = StartAtModifierType.NONE;
                            if (childNode["StartAtModifier"] != null && Enum.TryParse<StartAtModifierType>(childNode["StartAtModifier"].InnerText, out startAtModifierType))
                            {
                                Interval.StartAtModifier = startAtModifierType;
                            }

                            StopAtModifierType stopAtModifierType = StopAtModifierType.NONE;
                            if (childNode["StopAtModifier"] != null && Enum.TryParse<StopAtModifierType>(childNode["StopAtModifier"].InnerText, out stopAtModifierType))
                            {
                                Interval.StopAtModifier = stopAtModifierType;
                            }

                            // StatId is translated only when Statistics2Id knows it; otherwise
                            // StatisticId keeps its default.
                            t = childNode["StatId"];
                            if (t != null)
                            {
                                if (Statistics2Id.ContainsKey(childNode["StatId"].InnerText))
                                {
                                    Interval.StatisticId = (int)Statistics2Id[childNode["StatId"].InnerText];
                                }
                            }

                            t = childNode["MaxDurationModifier"];
                            if (t != null)
                            {
                                // Unlike the modifiers above, this uses case-sensitive Enum.Parse,
                                // so an unknown value throws and the record is skipped.
                                Interval.MaxDurationModifier = (MaxDurationModifierType)Enum.Parse(typeof(MaxDurationModifierType), childNode["MaxDurationModifier"].InnerText);
                            }

                            // A Parent other than "0" must be a timetable already in
                            // TimeTables2Id. An unknown one throws, and the record is skipped.
                            if (childNode["Parent"] != null)
                            {
                                if (childNode["Parent"].InnerText != "0")
                                {
                                    Interval.Parent = (int)TimeTables2Id[childNode["Parent"].InnerText];
                                }
                            }

                            int maxCount = 0;
                            t = childNode["MaxCount"];
                            if (t != null && Int32.TryParse(childNode["MaxCount"].InnerText, out maxCount))
                            {                                
                                Interval.MaxCount = maxCount;
                            }

                            // Intervals2Id takes the Id found on the object after CreateInterval,
                            // whereas the serialized layout below stores the returned id.
                            TimetablesRepository.CreateInterval(Interval.Parent, Interval, false);
                                
                            Intervals2Id.Add(childNode["Id"].InnerText, Interval.Id);

                        }
                        catch (Exception ex)
                        {
                            logger.LogMessage(Message.CSM_ERR_CRITICAL, "Exception importing Intervals", ex.Message);
                        }
                        Application.DoEvents();

                    }
                }
                else if (t != null && t.Name.Equals("interval"))
                {
                    // firstnewIntervalId records the id of the first interval created here. The
                    // linking pass uses it to pick out the intervals from this import.
                    int newId = 0, oldId = 0;
                    int firstnewIntervalId = 0;
                    bool first = true;

                    foreach (XmlNode childNode in IntervalList[0])
                    {
                        message = 1;

                        String outerXML = childNode.OuterXml;
                        XmlReader reader = XmlReader.Create(new StringReader(outerXML));

                        XmlSerializer serializer = new XmlSerializer(typeof(Interval));
                        Interval intvl = (Interval)serializer.Deserialize(reader);

                        // We don't want to import system intervals
                        if (intvl.system == false || (intvl.system == true && clearBeforeImport == true))
                        {

                            // Within this branch, a system interval is imported only when
                            // clearBeforeImport is set. Skipped intervals get no Intervals2Id
                            // entry, so links that point to them are cleared below. The statistic
                            // link is translated through Statistics2Id or set to 0.
                            if (intvl.StatisticId > 0 && Statistics2Id.ContainsKey(intvl.StatisticId.ToString()))
                            {
                                intvl.StatisticId = (int)Statistics2Id[intvl.StatisticId.ToString()];
                            }
                            else
                            {
                                intvl.StatisticId = 0;
                            }

                            oldId = intvl.Id;
                            intvl.Id = 0;

                            // The returned id, rather than the object's Id, is what the map stores
                            // in this layout.
                            newId = TimetablesRepository.CreateInterval(0, intvl, true);
                            if (first)
                            {
                                first = false;
                                firstnewIntervalId = newId;
                            }
                            Intervals2Id.Add(oldId.ToString(), newId);
                        }

                        Application.DoEvents();
                    }

                    // link intervals
                    foreach (Interval intl in FentevoObjectCollection<Interval>.GetAll().Where(ivl => (ivl.AddEntryInterval > 0 || ivl.AddExitInterval > 0 || ivl.LatenessInterval > 0 ) && ivl.Id >= firstnewIntervalId))
                    {
                        // The filter takes cached intervals that have at least one link and an id
                        // not below the first new one, and relies on the ids from this import
                        // being at least that value. When nothing was created, firstnewIntervalId
                        // is 0, so every interval with links is examined. Each link holds an old
                        // file id. It is translated when known and set to 0 otherwise, but the
                        // interval is saved only if at least one link was translated.
                        bool save = false;
                        if (intl.AddEntryInterval != 0 && Intervals2Id.ContainsKey(intl.AddEntryInterval.ToString()))
                        {
                            intl.AddEntryInterval = (int)Intervals2Id[intl.AddEntryInterval.ToString()];
                            save = true;
                        }
                        else
                        {
                            intl.AddEntryInterval = 0;
                        }

                        if (intl.AddExitInterval != 0 && Intervals2Id.ContainsKey(intl.AddExitInterval.ToString()))
                        {
                            intl.AddExitInterval = (int)Intervals2Id[intl.AddExitInterval.ToString()];
                            save = true;
                        }
                        else
                        {
                            intl.AddExitInterval = 0;
                        }

                        if (intl.LatenessInterval != 0 && Intervals2Id.ContainsKey(intl.LatenessInterval.ToString()))
                        {
                            intl.LatenessInterval = (int)Intervals2Id[intl.LatenessInterval.ToString()];
                            save = true;
                        }
                        else
                        {
                            intl.LatenessInterval = 0;
                        }

                        if (save)
                        {
                            FentevoObjectCollection<Interval>.Save(intl);
                        }
                    }
                }
            }

            Application.DoEvents();
            return message;


        }

        /// <summary>
        /// Creates one access collection for each child of the first AccessCollection element,
        /// always of type TIME_ATTENDANCE, and maps each file Id to the new id in
        /// AccessCollection2Id. There is no transaction or try, so a missing Name or Id, or a
        /// repeated Id, throws and stops the import after the collections already created. The
        /// method returns 1 when the element exists and 0 otherwise.
        /// </summary>
        public int ImportAccessCollectionFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            logger.LogMessage(Message.CSM_GENERAL, "IN", "", "ImportAccessCollectionFromXML", null, 10);
            if (clearBeforeImport)
            {
                logger.LogMessage(Message.CSM_GENERAL, "Delete old data", "", "ImportAccessCollectionFromXML", null, 10);

                // Clearing removes every access collection row outside any transaction.
                AccessesCollectionMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<AccessesCollection>.ClearAll();
            }

            XmlNodeList AccessCollectionList = doc.GetElementsByTagName("AccessCollection");


            int message = 0;

            if (AccessCollectionList.Count > 0)
            {
                message = 1;
                foreach (XmlNode childNode in AccessCollectionList[0])
                {
                    //Pri importanju je treba tudi ustvarit revizijo po defaultu pri kreiranju accescollectiona, ker ce je ni potem se problemi pri dostopih
                    AccessesCollection ac = AccessGroupsRepository.Add(childNode["Name"].InnerText, AccessCollectionType.TIME_ATTENDANCE);
                    // The new id comes from the collection object that Add returns.
                    int newId = ac.Id;
                    logger.LogMessage(Message.CSM_GENERAL, "Added [x " + childNode["Id"].InnerText + "]  [c " + newId.ToString() + "] " + ac.Name, "", "ImportAccessCollectionFromXML", null, 10);
                    AccessCollection2Id.Add(childNode["Id"].InnerText, newId);


                    Application.DoEvents();
                }
            }

            Application.DoEvents();
            return message;
        }


        /// <summary>
        /// Creates an access for each child of the first Accesses element, translating the
        /// timetable, place, group and user ids through maps filled by earlier imports, and records
        /// each new id in Accesses2Id. Timetables, places, access collections and users must be
        /// imported first on this instance. The method returns 1 when the element exists and 0
        /// otherwise.
        /// </summary>
        public int ImportAccessesFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            logger.LogMessage(Message.CSM_GENERAL, "IN", "", "ImportAccessesFromXML", null, 10);
            if (clearBeforeImport)
            {
                logger.LogMessage(Message.CSM_GENERAL, "Delete old data", "", "ImportAccessesFromXML", null, 10);

                // Clearing deletes all accesses, but only the access revisions whose GroupId is
                // above 0.
                AccessMap.DeleteAllWhere("", new List<DbMapParameter>());

                AccessRevisionMap.DeleteAllWhere("WHERE GroupId > 0", new List<DbMapParameter>());
            }

            XmlNodeList AccessesList = doc.GetElementsByTagName("Accesses");


            int message = 0;

            if (AccessesList.Count > 0)
            {
                message = 1;
                foreach (XmlNode childNode in AccessesList[0])
                {
                    Access Access = new Access();
                    Access.Action = Int32.Parse(childNode["Action"].InnerText);
                    // TimeTable and Place must be known ids. An unknown one throws, and because
                    // there is no try here, the import stops at that access.
                    Access.Timetable = (int)TimeTables2Id[childNode["TimeTable"].InnerText];
                    Access.Place = (int)Place2Id[childNode["Place"].InnerText];
                    // Disabled must be "true" or "false" in any case, as Boolean.Parse requires.
                    Access.DisableAccess = Boolean.Parse(childNode["Disabled"].InnerText);

                    Access.AccessGroup = 0;

                    // This local variable shadows the log field and only builds the message for
                    // the logger.
                    string log = "Add access xmlId= " + childNode["Id"].InnerText;
                    // An unknown AccessGroup leaves the access with group 0 and without a group
                    // revision.
                    if (AccessCollection2Id.ContainsKey(childNode["AccessGroup"].InnerText))
                    {
                        Access.AccessGroup = (int)AccessCollection2Id[childNode["AccessGroup"].InnerText];

                        //dostop priklopimo na prvo revizijo z njegovo skupino
                        Access.AccessRevisionId = AccessRevisionsRepository.GetFirstByGroupId(Access.AccessGroup, initialRevisionDate).Id;
                        log = log + " to group [x " + childNode["AccessGroup"].InnerText + "]  [c " + Access.AccessGroup.ToString() + "] ";
                    }


                    Access.UserId = 0;
                    // When both the group and the user are found, the user's first revision
                    // replaces the group's, because it is assigned second. An access that has only
                    // a group keeps the group's revision.
                    if (UserCode2Id.ContainsKey(childNode["UserCode"].InnerText))
                    {
                        Access.UserId = (int)UserCode2Id[childNode["UserCode"].InnerText];

                        //dostop priklopimo na prvo revizijo uporabnika
                        Access.AccessRevisionId = AccessRevisionsRepository.GetFirstByUserId(Access.UserId, initialRevisionDate).Id;
                        log = log + " to user [x " + childNode["UserCode"].InnerText + "]  [c " + Access.UserId.ToString() + "] ";
                    }

                    int newId = AccessGroupsRepository.AddAccess(Access);
                    logger.LogMessage(Message.CSM_GENERAL, log + " new AccessId = " + newId.ToString(), "", "ImportAccessesFromXML", null, 10);
                    // A repeated Id throws an ArgumentException after the access has already been
                    // added.
                    Accesses2Id.Add(childNode["Id"].InnerText, newId);


                    Application.DoEvents();
                }
            }

            Application.DoEvents();
            return message;
        }

        /// <summary>
        /// Imports userAccessGroup from xml
        /// </summary>
        /// <returns></returns>
        public int ImportUserAccessGroupsFromXML(XmlDocument doc, bool clearBeforeImport = false, bool isTA = true, DateTime taStartDate = default(DateTime))
        {
            // Each child of the first UserAccessGroup element links the user mapped from uid to
            // the collection mapped from aid. The link is tied to the user's first access
            // revision, or to 0 when there is none.
            logger.LogMessage(Message.CSM_GENERAL, "IN", "", "ImportUserAccessGroupsFromXML", null, 10);
            if (clearBeforeImport)
            {
                logger.LogMessage(Message.CSM_GENERAL, "Delete old data", "", "ImportUserAccessGroupsFromXML", null, 10);

                UserAccessGroupMap.DeleteAllWhere("", new List<DbMapParameter>());
            }

            XmlNodeList UserAccessGroupList = doc.GetElementsByTagName("UserAccessGroup");

            int message = 0;

            if (UserAccessGroupList.Count > 0)
            {
                message = 1;

                foreach (XmlNode childNode in UserAccessGroupList[0])
                {
                    // uid must be in UserCode2Id. An unknown one throws before the try below and
                    // ends the import.
                    User u = UsersRepository.GetUser((int)UserCode2Id[childNode["uid"].InnerText]);
                    AccessRevision ar = AccessRevisionsRepository.GetFirstByUserId(u.Id, initialRevisionDate);
                    int arId = ar != null ? ar.Id : 0;
                    // An unknown aid, or any failure while inserting, is caught and dropped
                    // without a log entry, and the user is still saved below.
                    try
                    {
                        AccessesCollection ac = FentevoObjectCollection<AccessesCollection>.Get((int)AccessCollection2Id[childNode["aid"].InnerText]);
                        if (ac != null)
                        {
                            UserAccessGroup ua = new UserAccessGroup();
                            ua.Aid = ac.Id;
                            ua.Uid = u.Id;
                            ua.CardNumber = u.Card;
                            ua.AccessRevisionId = arId;
                            //Save directly ...
                            UserAccessGroupMap.Insert(ua);
                        }
                    }
                    catch (Exception e)
                    {
                        string msg = e.Message;
                    }

                    // The user is saved once per link row, whether or not a link was inserted.
                    Fentevo.DomainMapper.FentevoObjectCollection<User>.Save(u);


                    Application.DoEvents();
                }
            }

            Application.DoEvents();
            return message;

        }

        /// <summary>
        /// Creates a new access collection of type TIMETABLES with the given name. It then links to
        /// it each user returned by UsersRepository.GetTAUsers(0, 10000), copying the card number
        /// and setting no access revision. No transaction is used, so a failure midway leaves the
        /// links inserted so far.
        /// </summary>
        public void AddUsersToTAGroup(string groupName)
        {
            AccessesCollection groupTA = AccessGroupsRepository.Add(groupName, AccessCollectionType.TIMETABLES);
            int itemId = groupTA.Id;
            List<User> userlist = UsersRepository.GetTAUsers(0, 10000);

            foreach (User u in userlist)
            {
                UserAccessGroup ua = new UserAccessGroup();
                ua.Aid = itemId;
                ua.Uid = u.Id;
                ua.CardNumber = u.Card;
                ua.AccessRevisionId = 0;

                Fentevo.DomainMaps.UserAccessGroupMap.Insert(ua);
            }

        }




        /// <summary>
        /// Imports work obligation calendars from the first WOCalendars element, and then their
        /// entries from the first WOCalendarDatas element, both deserialized. Calendar2Id is keyed
        /// by the old calendar id as an int, and entries are reattached to the new calendars
        /// through it. Calendars must therefore come before entries, either in this call or in an
        /// earlier one on this instance. The method returns 0 in every case.
        /// </summary>
        public int ImportWOCalendarsFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                WorkObligationCalendarMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<WorkObligationCalendar>.ClearAll();

                WorkObligationCalendarDataMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<WorkObligationCalendarData>.ClearAll();
            }
            int retval = 0;

            /*Import calendars*/
            XmlNodeList WOCalendarList = doc.GetElementsByTagName("WOCalendars");
            if (WOCalendarList.Count > 0)
            {
                // One serializer serves every calendar element, because all of them have the same
                // type.
                XmlSerializer importedCalendarSerializer = new XmlSerializer(typeof(WorkObligationCalendar));
                foreach (XmlNode childNode in WOCalendarList[0])
                {
                    WorkObligationCalendar newCalendar = null;
                    string outerXML = childNode.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(outerXML));
                    newCalendar = (WorkObligationCalendar)importedCalendarSerializer.Deserialize(reader);

                    if (newCalendar != null)
                    {
                        // The old id is kept as the int map key before Id is cleared for Create.
                        int oldCalendarId = newCalendar.Id;
                        newCalendar.Id = 0;
                        int newCalendarId = WOCalendarRepository.Create(newCalendar);
                        Calendar2Id.Add(oldCalendarId, newCalendarId);
                    }
                }
            }

            /*Import calendar items*/
            XmlNodeList WOCalendarDataList = doc.GetElementsByTagName("WOCalendarDatas");
            if (WOCalendarDataList.Count > 0)
            {
                XmlSerializer importedCalendarDataSerializer = new XmlSerializer(typeof(WorkObligationCalendarData));
                foreach (XmlNode childNode in WOCalendarDataList[0])
                {
                    WorkObligationCalendarData newCalendarData = null;
                    string outerXML = childNode.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(outerXML));
                    newCalendarData = (WorkObligationCalendarData)importedCalendarDataSerializer.Deserialize(reader);

                    // An entry whose Parent is not in Calendar2Id throws at the lookup below.
                    // Because there is no try, the remaining entries are not imported.
                    if (newCalendarData != null)
                    {
                        //Parent holds the old calendar id, map it to the new one
                        newCalendarData.Parent = (int)Calendar2Id[newCalendarData.Parent];
                        int newCalendarDataId = WOCalendarDataRepository.Create(newCalendarData);
                    }
                }
            }

            return retval;
        }


        /// <summary>
        /// Imports macros from the first Macro element in two passes. The first pass creates every
        /// macro by name and fills the local macroToId map. The second pass reads each macro's
        /// fields and resolves references to other macros by name through that map. Names must be
        /// unique, because a repeated name throws in the first pass, which has no try. The method
        /// returns 1 on success, -1 if any macro failed in the second pass, and 0 when the element
        /// is absent.
        /// </summary>
        public int ImportMacroFromXML(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                MacroMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<Macro>.ClearAll();
            }


            int message = 0;

            // A local map from name to new id. Unlike the instance maps, it is keyed by the
            // macro's Name, because the reference elements in the file hold names.
            Hashtable macroToId = new Hashtable();

            XmlNodeList MacroList = doc.GetElementsByTagName("Macro");
            int thisMacroID = MacroList.Count;
            macroToId.Clear();

            if (MacroList.Count > 0)
            {
                message = 1;
                //First build new macroList and save it in database
                foreach (XmlNode childNode in MacroList[0])
                {
                    // Only Name is set here, so that every macro exists before any reference to it
                    // is resolved in the second pass.
                    Macro Macro = new Macro();
                    Macro.Name = childNode["Name"].InnerText;
                    int newId = MacrosRepository.Add(Macro);
                    macroToId.Add(Macro.Name, newId);
                }
                string[] names = { "EventId", "Output0", "Output1", "Output2", "Output3", "Reader1", "Reader2", "Reader3", "Reader4", "Input0Macro", "Input1Macro", "Input2Macro", "Input3Macro", "Input4Macro", "Input5Macro", "Input6Macro", "Input7Macro", "Time0Macro", "Time1Macro", "Time2Macro", "Time3Macro", "Time0Duration", "Time1Duration", "Time2Duration", "Time3Duration" };
                //MycroList must be called twice, because in the second list are already IDs so we can link them together
                foreach (XmlNode childNode in MacroList[0])
                {
                    try
                    {
                        XmlNodeList childNodes = childNode.ChildNodes;

                        // The macro is fetched again by the id from the first pass and filled in
                        // place.
                        thisMacroID = (int)macroToId[childNode["Name"].InnerText];
                        Macro Macro = FentevoObjectCollection<Macro>.Get(thisMacroID);

                        string text;

                        // Show is true for "true" or for an integer above 0: "1" gives true, while
                        // "0" or an empty value gives false. "false" throws in Int32.Parse and
                        // fails this macro.
                        text = GetText(childNode, "Show");
                        if (text == "true" || (text != "" && Int32.Parse(text) > 0))
                            Macro.Show = true;
                        else
                            Macro.Show = false;

                        // Each numeric field is optional. GetText returns an empty string for a
                        // missing element, and the field then keeps its value; a non-integer
                        // throws and fails the macro.
                        text = GetText(childNode, "EventReader");
                        if (text != "")
                            Macro.EventReader = Int32.Parse(text);

                        text = GetText(childNode, "EventId");
                        if (text != "")
                            Macro.EventId = Int32.Parse(text);


                        text = GetText(childNode, "Output0");
                        if (text != "")
                            Macro.Output0 = Int32.Parse(text);

                        text = GetText(childNode, "Output1");
                        if (text != "")
                            Macro.Output1 = Int32.Parse(text);

                        text = GetText(childNode, "Output2");
                        if (text != "")
                            Macro.Output2 = Int32.Parse(text);

                        text = GetText(childNode, "Output3");
                        if (text != "")
                            Macro.Output3 = Int32.Parse(text);

                        text = GetText(childNode, "Reader1");
                        if (text != "")
                            Macro.Reader1 = Int32.Parse(text);

                        text = GetText(childNode, "Reader2");
                        if (text != "")
                            Macro.Reader2 = Int32.Parse(text);

                        text = GetText(childNode, "Reader3");
                        if (text != "")
                            Macro.Reader3 = Int32.Parse(text);

                        text = GetText(childNode, "Reader4");
                        if (text != "")
                            Macro.Reader4 = Int32.Parse(text);

                        text = GetText(childNode, "Reader5");
                        if (text != "")
                            Macro.Reader5 = Int32.Parse(text);

                        text = GetText(childNode, "Reader6");
                        if (text != "")
                            Macro.Reader6 = Int32.Parse(text);

                        text = GetText(childNode, "Reader7");
                        if (text != "")
                            Macro.Reader7 = Int32.Parse(text);

                        text = GetText(childNode, "Reader8");
                        if (text != "")
                            Macro.Reader8 = Int32.Parse(text);

                        text = GetText(childNode, "Reader9");
                        if (text != "")
                            Macro.Reader9 = Int32.Parse(text);

                        text = GetText(childNode, "Reader10");
                        if (text != "")
                            Macro.Reader10 = Int32.Parse(text);

                        text = GetText(childNode, "Reader11");
                        if (text != "")
                            Macro.Reader11 = Int32.Parse(text);

                        text = GetText(childNode, "Reader12");
                        if (text != "")
                            Macro.Reader12 = Int32.Parse(text);

                        text = GetText(childNode, "Reader13");
                        if (text != "")
                            Macro.Reader13 = Int32.Parse(text);

                        text = GetText(childNode, "Reader14");
                        if (text != "")
                            Macro.Reader14 = Int32.Parse(text);

                        text = GetText(childNode, "Reader15");
                        if (text != "")
                            Macro.Reader15 = Int32.Parse(text);

                        text = GetText(childNode, "Reader16");
                        if (text != "")
                            Macro.Reader16 = Int32.Parse(text);


                        text = GetText(childNode, "Input0Condition");
                        if (text != "")
                            Macro.Input0Condition = Int32.Parse(text);

                        // Macro references hold names. The name is turned into a new id through
                        // macroToId, and a name not defined in the file throws and fails the
                        // macro.
                        text = GetText(childNode, "Input0Macro");
                        if (text != "")
                            Macro.Input0Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Input1Condition");
                        if (text != "")
                            Macro.Input1Condition = Int32.Parse(text);

                        text = GetText(childNode, "Input1Macro");
                        if (text != "")
                            Macro.Input1Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Input2Condition");
                        if (text != "")
                            Macro.Input2Condition = Int32.Parse(text);

                        text = GetText(childNode, "Input2Macro");
                        if (text != "")
                            Macro.Input2Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Input3Condition");
                        if (text != "")
                            Macro.Input3Condition = Int32.Parse(text);

                        text = GetText(childNode, "Input3Macro");
                        if (text != "")
                            Macro.Input3Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;


                        text = GetText(childNode, "Input4Condition");
                        if (text != "")
                            Macro.Input4Condition = Int32.Parse(text);

                        text = GetText(childNode, "Input4Macro");
                        if (text != "")
                            Macro.Input4Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Input5Condition");
                        if (text != "")
                            Macro.Input5Condition = Int32.Parse(text);

                        text = GetText(childNode, "Input5Macro");
                        if (text != "")
                            Macro.Input5Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;


                        text = GetText(childNode, "Input6Condition");
                        if (text != "")
                            Macro.Input6Condition = Int32.Parse(text);

                        text = GetText(childNode, "Input6Macro");
                        if (text != "")
                            Macro.Input6Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Input7Condition");
                        if (text != "")
                            Macro.Input7Condition = Int32.Parse(text);

                        text = GetText(childNode, "Input7Macro");
                        if (text != "")
                            Macro.Input7Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;


                        // Each timer pairs a plain integer duration with a macro reference given
                        // by name.
                        text = GetText(childNode, "Time0Duration");
                        if (text != "")
                            Macro.Time0Duration = Int32.Parse(text);
                        text = GetText(childNode, "Time0Macro");
                        if (text != "")
                            Macro.Time0Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Time1Duration");
                        if (text != "")
                            Macro.Time1Duration = Int32.Parse(text);
                        text = GetText(childNode, "Time1Macro");
                        if (text != "")
                            Macro.Time1Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Time2Duration");
                        if (text != "")
                            Macro.Time2Duration = Int32.Parse(text);
                        text = GetText(childNode, "Time2Macro");
                        if (text != "")
                            Macro.Time2Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        text = GetText(childNode, "Time3Duration");
                        if (text != "")
                            Macro.Time3Duration = Int32.Parse(text);
                        text = GetText(childNode, "Time3Macro");
                        if (text != "")
                            Macro.Time3Macro = FentevoObjectCollection<Macro>.Get((int)macroToId[text]).Id;

                        // Save runs only when every field of the macro was read; a failure skips
                        // the save for this macro.
                        FentevoObjectCollection<Macro>.Save(Macro);
                    }
                    catch (Exception e)
                    {
                        // The failure sets message to -1, and later successes do not reset it.
                        // AddLog writes to the logger, not to the log field that is cleared here.
                        log = "";
                        AddLog("Problem importing macro: " + childNode["Name"]?.InnerText);
                        AddLog("Error: " + e.Message);
                        AddLog("Possibly corupted XML file: ");
                        message = -1;
                    }

                    Application.DoEvents();
                }
            }

            Application.DoEvents();
            return message;
        }

        /// <summary>
        /// Returns the text of the first child element named childName, or an empty string when
        /// there is none. The name is evaluated as an XPath relative to macroData.
        /// </summary>
        private string GetText(XmlNode macroData, string childName)
        {
            string retVal = "";
            XmlNode childNode = macroData.SelectSingleNode(childName);
            if (childNode != null)
                retVal = childNode.InnerText;

            return retVal;
        }


        //Import statistic and statistic groups
        public int ImportStatisticsFromXML(XmlDocument doc, bool clearBeforeImport = false, bool isIntialImport = false)
        {
            // Statistic groups are imported first, then icons, then statistics, so that groups and
            // renamed icons can be applied to the statistics read last. When clearBeforeImport is
            // set, statistics and groups are deleted here, and system statistics from the file are
            // imported as new rows. Otherwise, system statistics are matched to existing ones by
            // Alias. The method returns 1 when a statistics element exists and 0 otherwise.
            if (clearBeforeImport)
            {
                StatisticMap.DeleteAllWhere("", new List<DbMapParameter>());
                StatisticsGroupMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<Statistic>.ClearAll();
                FentevoObjectCollection<StatisticsGroup>.ClearAll();
            }

            //Import statisticsGroups
            XmlNodeList StatisticsGroupsList = doc.GetElementsByTagName("statisticsgroups");
            if (StatisticsGroupsList.Count > 0)
            {
                int newStatisticGroupId = 0;
                // Each group is deserialized, saved as new and mapped from its id attribute to the
                // new id. The attribute is required.
                foreach (XmlNode childNode in StatisticsGroupsList[0])
                {                    
                    StatisticsGroup StatisticGroup = new StatisticsGroup();
                    string outerXML = childNode.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(outerXML));
                    XmlSerializer deserializer = new XmlSerializer(typeof(StatisticsGroup));
                    StatisticGroup = (StatisticsGroup)deserializer.Deserialize(reader);
                    StatisticGroup.Id = 0;
                    newStatisticGroupId = StatisticsRepository.SaveStatisticsGroup(StatisticGroup);
                    StatisticsGroups2Id.Add(childNode.Attributes.GetNamedItem("id").InnerText, newStatisticGroupId);
                }
            }

            //Import statisticicons into the statistics icons directory
            XmlNodeList StatisticIconsList = doc.GetElementsByTagName("statisticicons");

            Dictionary<string, string> StatisticIconsDict = new Dictionary<string, string>();
            if (StatisticIconsList.Count > 0)
            {
                // Maps each icon name used by a current statistic to its base64 content. Icons for
                // which GetAndEncodeImage returns null are left out, so a file with that name
                // counts as new.
                Dictionary<string, string> existingStatisticIconsDict = new Dictionary<string, string>();
                foreach (string icon in FentevoObjectCollection<Statistic>.GetAll().Select(st => st.IconName).Distinct().ToList())
                {
                    TAStatisticsExport stExport = new TAStatisticsExport();
                    string iconInEncodeImage = stExport.GetAndEncodeImage(JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, icon));
                    if(iconInEncodeImage != null)
                    {
                        existingStatisticIconsDict.Add(icon, iconInEncodeImage);
                    }
                }
                
                

                // The whole statisticicons element is deserialized as one IconsWrapper.
                XmlNode childNode = StatisticIconsList[0];
                IconsWrapper iconsWr = null;
                //Get file containing serialized object
                string outerXML = childNode.OuterXml;
                XmlReader reader = XmlReader.Create(new StringReader(outerXML));

                XmlSerializer deserializer = new XmlSerializer(typeof(IconsWrapper));
                iconsWr = (IconsWrapper)deserializer.Deserialize(reader);

                foreach (IconWrapper iw in iconsWr.listIcons)
                {
                    // An icon whose name and content both match an existing one is not written and
                    // keeps its name. An icon with a new name is written under that name,
                    // replacing any file already there.
                    if(existingStatisticIconsDict.ContainsKey(iw.iconName))
                    {
                        string base64Importing = iw.iconFile;
                        //If icon files are different, save this icon with a new name and map id
                        if(!existingStatisticIconsDict[iw.iconName].Equals(base64Importing))
                        {                            
                            // A name clash with different content gets a prefix from
                            // Random.Next(100, 999), which yields 100 to 998, so car.png might
                            // become 417_stat_car.png. Up to five candidates are checked, against
                            // existingStatisticIconsDict only. The first free one is written and
                            // recorded in StatisticIconsDict; if all five clash, the icon is
                            // neither written nor renamed.
                            Random r = new Random();
                            String newIconName = r.Next(100, 999) + "_stat_" + iw.iconName;
                            //Loop 5 times to try to get a new file name
                            for(int i = 0; i < 5; i++)
                            {
                                if(!existingStatisticIconsDict.ContainsKey(newIconName))
                                {
                                    writeStatisticIcon(newIconName, base64Importing);
                                    StatisticIconsDict.Add(iw.iconName, newIconName);
                                    break;
                                }
                                newIconName = r.Next(100, 999) + "_stat_" + iw.iconName;
                            }
                        }
                    }
                    else
                    {
                        writeStatisticIcon(iw.iconName, iw.iconFile);
                    }
                }
            }

            //Import statistics
            XmlNodeList StatisticsList = doc.GetElementsByTagName("statistics");

            int message = 0;
            if (StatisticsList.Count > 0)
            {
                message = 1;
                // Each statistic is deserialized from its own element; its id attribute, not the
                // deserialized Id, keys the map on the import path.
                foreach (XmlNode childNode in StatisticsList[0])
                {
                    Statistic stat = null;
                    string outerXML = childNode.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(outerXML));

                    XmlSerializer deserializer = new XmlSerializer(typeof(Statistic));
                    stat = (Statistic)deserializer.Deserialize(reader);

                    // Non-system statistics, and system ones when clearing, are saved as new rows
                    // with their icon and group translated. A group id unknown to
                    // StatisticsGroups2Id is kept as it was read.
                    if (!stat.isSystem || (stat.isSystem && clearBeforeImport))
                    {
                        stat.Id = 0;

                        string newIconName;
                        if (stat.IconName != null && StatisticIconsDict.TryGetValue(stat.IconName, out newIconName))
                        {
                            stat.IconName = newIconName;
                        }

                        if (stat.StatGroupId > 0 && StatisticsGroups2Id.ContainsKey(stat.StatGroupId.ToString()))
                        {
                            stat.StatGroupId = (int)StatisticsGroups2Id[stat.StatGroupId.ToString()];
                        }

                        int newId = StatisticsRepository.UpdateSaveStatistic(stat);
                        string xmlId = childNode.Attributes.GetNamedItem("id").OuterXml;
                        // Statistics2Id is keyed by the element's id attribute, which intervals
                        // and timetables later use to find the new statistic. A repeated id
                        // throws.
                        Statistics2Id.Add(childNode.Attributes.GetNamedItem("id").InnerText, newId);
                    }
                    else
                    {
                        //Ce je to initial import bomo prepisali vse statistike ki imajo enako alias vrednost s tistim kar dobimo iz .xml fajla
                        if(isIntialImport)
                        {
                            // Every existing statistic with the same Alias receives the file's
                            // settings and is saved. With no match, nothing is saved and no id is
                            // mapped.
                            List<Statistic> statclone = FentevoObjectCollection<Statistic>.GetAll().Where(statistic => statistic.Alias == stat.Alias).ToList();
                            foreach (Statistic clone in statclone)
                            {
                                clone.Name = stat.Name;
                                clone.Description = stat.Description;
                                clone.Export = stat.Export;
                                clone.Overwrite = stat.Overwrite;
                                clone.AddToStatId = stat.AddToStatId;
                                clone.AddToStat = stat.AddToStat;
                                clone.PrintPosition = stat.PrintPosition;
                                clone.HourCountMode = stat.HourCountMode;
                                clone.FixedHours = stat.FixedHours;
                                clone.CountDrive = stat.CountDrive;
                                clone.CountLunch = stat.CountLunch;
                                clone.CountLeave = stat.CountLeave;
                                clone.CountOldLeave = stat.CountOldLeave;
                                clone.CountWorkHours = stat.CountWorkHours;
                                clone.CountStatistic = stat.CountStatistic;
                                clone.NotCountInWorkObligation = stat.NotCountInWorkObligation;
                                clone.CountInDayStatistic = stat.CountInDayStatistic;
                                clone.CountInTimeCut = stat.CountInTimeCut;
                                clone.CountInStandby = stat.CountInStandby;
                                clone.Print = stat.Print;
                                clone.ShowInOverview = stat.ShowInOverview;
                                clone.ShowInMenus = stat.ShowInMenus;
                                clone.isAbsent = stat.isAbsent;
                                clone.isSickness = stat.isSickness;
                                clone.isZENDENIAAbsent = stat.isZENDENIAAbsent;
                                clone.isZENDENIAOvertime = stat.isZENDENIAOvertime;
                                clone.isZENDENIAContinue = stat.isZENDENIAContinue;
                                clone.isZENDENIAMinutes = stat.isZENDENIAMinutes;
                                clone.PeriodMaxTimeMode = stat.PeriodMaxTimeMode;
                                clone.PeriodMaxTime = stat.PeriodMaxTime;
                                clone.PeriodMaxOverflowMode = stat.PeriodMaxOverflowMode;
                                clone.CountOnlyOnce = stat.CountOnlyOnce;
                                clone.decreasePresenceBonus = stat.decreasePresenceBonus;
                                clone.Color = stat.Color.ToString();
                                clone.StatisticStartDate = stat.StatisticStartDate;
                                clone.StatisticEndDate = stat.StatisticEndDate;
                                clone.DayMaxTimeMode = stat.DayMaxTimeMode;
                                clone.DayMaxTime = stat.DayMaxTime;
                                clone.DayMaxOverflowMode = stat.DayMaxOverflowMode;
                                clone.DayMaxOverflowStatId = stat.DayMaxOverflowStatId;
                                clone.DayMaxNotify = stat.DayMaxNotify;
                                clone.WeekMaxTimeMode = stat.WeekMaxTimeMode;
                                clone.WeekMaxTime = stat.WeekMaxTime;
                                clone.WeekMaxOverflowMode = stat.WeekMaxOverflowMode;
                                clone.WeekMaxOverflowStatId = stat.WeekMaxOverflowStatId;
                                clone.WeekMaxNotify = stat.WeekMaxNotify;
                                clone.PeriodMaxTimeMode = stat.PeriodMaxTimeMode;
                                clone.PeriodMaxTime = stat.PeriodMaxTime;
                                clone.PeriodMaxOverflowMode = stat.PeriodMaxOverflowMode;
                                clone.PeriodMaxOverflowStatId = stat.PeriodMaxOverflowStatId;
                                clone.PeriodMaxNotify = stat.PeriodMaxNotify;
                                clone.YearMaxTimeMode = stat.YearMaxTimeMode;
                                clone.YearMaxTime = stat.YearMaxTime;
                                clone.YearMaxOverflowMode = stat.YearMaxOverflowMode;
                                clone.YearMaxOverflowStatId = stat.YearMaxOverflowStatId;
                                clone.YearMaxNotify = stat.YearMaxNotify;
                                clone.InfoType = stat.InfoType;

                                // An empty IconName in the file keeps the existing statistic's
                                // icon.
                                if (stat.IconName != "")
                                    clone.IconName = stat.IconName;

                                int cloneId = clone.Id;

                                StatisticsRepository.UpdateSaveStatistic(clone);
                                // The key here is the id from the file, so references to it map to
                                // the existing statistic.
                                Statistics2Id[stat.Id.ToString()] = clone.Id;
                            }
                        }
                        else
                        {
                            // Outside an initial import, the existing statistic is left unchanged.
                            // The file id maps to the first statistic with the same Alias, or to
                            // the statistic's own deserialized Id when none matches. A repeated id
                            // throws.
                            List<Statistic> statclone = FentevoObjectCollection<Statistic>.GetAll().Where(st => st.Alias == stat.Alias).ToList();
                            if (statclone.Any())
                            {
                                Statistics2Id.Add(stat.Id.ToString(), statclone[0].Id);
                            }
                            else
                            {
                                Statistics2Id.Add(stat.Id.ToString(), stat.Id);
                            }
                            
                        }
                        
                    }


                    Application.DoEvents();
                }
            }

            Application.DoEvents();
            return message;
        }

        /// <summary>
        /// Decodes the base64 text and writes the bytes to the statistics icon directory under
        /// iconName, replacing any file of that name. A bad base64 string or a failed write is
        /// logged at info level and not rethrown, so the import continues without that icon.
        /// </summary>
        public void writeStatisticIcon(string iconName, string iconFile)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(iconFile);

                string path = JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, iconName);
                File.WriteAllBytes(path, bytes);
            }
            catch (Exception fe)
            {
                logger.LogMessage(Message.CSM_INFO, " Could not load icon! ", fe);
            }
        }

        /// <summary>
        /// Saves each child of the first CustomReports element as a new custom report, after
        /// deserializing it and trimming spaces from both ends of ReportDefinition. Trim(' ')
        /// removes only space characters, not tabs or line breaks. The result is 0 whether or not
        /// any report was imported.
        /// </summary>
        public int ImportCustomReports(XmlDocument doc, bool clearBeforeImport = false)
        {
            if (clearBeforeImport)
            {
                FentevoObjectCollection<CustomReport>.ClearAll();
                CustomReportMap.DeleteAllWhere("", new List<DbMapParameter>());
            }
            int message = 0;

            XmlNodeList customReportsList = doc.GetElementsByTagName("CustomReports");
            if (customReportsList.Count > 0)
            {
                foreach (XmlNode childNode in customReportsList[0])
                {
                    CustomReport customReport = null;
                    string outerXML = childNode.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(outerXML));

                    XmlSerializer deserializer = new XmlSerializer(typeof(CustomReport));
                    customReport = (CustomReport)deserializer.Deserialize(reader);
                    customReport.Id = 0;
                    customReport.ReportDefinition = customReport.ReportDefinition.Trim(' ');
                     CustomReportsRepository.UpdateSaveCustomReport(customReport, "");
                }
            }

            return message;
        }

        /// <summary>
        /// Saves each child of the first holidays element as a new holiday and maps its id
        /// attribute to the new id in Holidays2Id. No transaction or try is used, so a failing
        /// holiday stops the loop and leaves the earlier ones in place. The method returns 1 when
        /// the element exists and 0 otherwise.
        /// </summary>
        public int ImportHolidaysFromXML(XmlDocument doc, bool clearBeforeImport)
        {
            if (clearBeforeImport)
            {
                HolidayMap.DeleteAllWhere("", new List<DbMapParameter>());
                FentevoObjectCollection<Holiday>.ClearAll();
            }

            int message = 0;
            
            XmlNodeList HolidaysList = doc.GetElementsByTagName("holidays");
            Console.WriteLine("ImportHolidaysFromXML");
            if (HolidaysList.Count > 0)
            {
                message = 1;
                foreach (XmlNode childNode in HolidaysList[0])
                {
                    Holiday holiday = null;
                    string outerXML = childNode.OuterXml;
                    XmlReader reader = XmlReader.Create(new StringReader(outerXML));

                    XmlSerializer deserializer = new XmlSerializer(typeof(Holiday));
                    holiday = (Holiday)deserializer.Deserialize(reader);
                    holiday.Id = 0;

                    // UpdateSave receives the holiday with Id cleared, and its returned id becomes
                    // the map value.
                    int newId = HolidayRepository.UpdateSave(holiday);
                    Holidays2Id.Add(childNode.Attributes.GetNamedItem("id").InnerText, newId);

                    AddLog(holiday.Name + "\n");
                    Application.DoEvents();

                }
            }

            Application.DoEvents();
            return message;
        }

        #endregion

        #region TA CSV/XML Import

        /// <summary>
        /// Creates users from rows built by ReadCsvFile or ReadXmlFile, each row in its own
        /// transaction. Besides the user, it may create departments, subunits and access groups,
        /// and it writes user details. For time attendance users, it also fills the leave and
        /// balance records and calls SetNewSaldoToToday. The result counts rows that had enough
        /// keys, counted before the import, so failed rows are included. An exception outside the
        /// rows, such as in deleteUserData, returns -1.
        /// </summary>
        public int ImportUsersFromData(Dictionary<String, String>[] data, TAImportOptions options)
        {
            int message = 0;

            try
            {
                if (options.ClearBeforeImport == true)
                {
                    deleteUserData();
                }

                bool userIsTA;
                DateTime importDate = new DateTime(1900, 1, 1);

                foreach (Dictionary<String, String> row in data)
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // Rows with fewer keys than MaxCSVDataColumns are skipped without
                                // being counted; rows from ReadCsvFile always have exactly that
                                // many. The continue leaves the transaction without a commit.
                                if (row.Count < MaxCSVDataColumns)
                                {
                                    continue;
                                }

                                message++;

                                // Most columns are read with the dictionary indexer, so a row
                                // missing keys such as Email or VATNumber throws a
                                // KeyNotFoundException and is rolled back. Only Lastname, Group,
                                // Department, UserReferenceId and SubunitName are checked with
                                // ContainsKey first.
                                string card = row["Card"].Trim();

                                // This is the same normalisation as in the XML import: "00042"
                                // becomes "42", text that is not a positive whole number becomes
                                // empty, and reserved numbers are dropped with a log entry.
                                UInt64 cardUInt;
                                if (!UInt64.TryParse(card, out cardUInt))
                                { }

                                if (cardUInt != 0)
                                    card = cardUInt.ToString();
                                else
                                    card = "";

                                uint cardUIntValue = (uint)cardUInt;

                                if (Enum.IsDefined(typeof(ReservedUserCardNumbers), cardUIntValue))
                                {
                                    AddLog("Reserved user card " + cardUInt.ToString() + ".");
                                    card = "";
                                }

                                User user = null;

                                if (!string.IsNullOrEmpty(card))
                                {
                                    user = UsersRepository.FindByCardNumber(card);
                                }
                                

                                // When another user already holds the card, that user object is
                                // kept and logged, then filled from this row and passed to Add
                                // below. Otherwise, a new user is created with the card.
                                if (user == null)
                                {
                                    user = new User();
                                    user.Card = card;
                                }
                                else
                                {
                                    Log(Message.CSM_ERR_CRITICAL, "User with card " + card + " already exists in database.", null);
                                }

                                user.Language = language;
                                user.Email = row["Email"];

                                if (!string.IsNullOrWhiteSpace(row["Username"].Trim()))
                                    user.Username = row["Username"].Trim();

                                if (!string.IsNullOrWhiteSpace(row["ExportId"].Trim()))
                                    user.ExportId = row["ExportId"];

                                // Without a Lastname key, the Name column is split on whitespace.
                                // With NamesStyle 0, "Alpha Beta Gamma" gives first name Alpha and
                                // last name "Beta Gamma"; with 1, it gives first name Gamma and
                                // last name "Alpha Beta". Any other style leaves Firstname
                                // untouched and Lastname empty.
                                String[] names = row["Name"].Split();
                                String lastname = "";

                                //if lastname is defined, then firstname and lastname columns have been used in csv
                                if(row.ContainsKey("Lastname"))
                                {
                                    lastname = row["Lastname"];
                                    user.Firstname = row["Name"];
                                }
                                else
                                {
                                    if (options.NamesStyle == 0)
                                    {
                                        user.Firstname = names[0];
                                        lastname = string.Join(" ", names.Skip(1));
                                    }
                                    else if (options.NamesStyle == 1)
                                    {
                                        user.Firstname = names[names.Length - 1];
                                        lastname = string.Join(" ", names.Take(names.Length - 1));
                                    }
                                }

                                user.Lastname = lastname;

                                if (!string.IsNullOrWhiteSpace(row["CustomField1"].Trim()))
                                    user.CustomField1 = row["CustomField1"].Trim();

                                // Add to user group
                                string groupName = "";
                                List<Int32> userAccessesGroups = null;
                                // A named group is found by name or created. Its id goes to Add,
                                // which receives null when the row has no group.
                                if (row.ContainsKey("Group") && !string.IsNullOrEmpty(row["Group"]))
                                {
                                    userAccessesGroups = new List<int>();
                                    groupName = row["Group"];
                                    AccessesCollection ac = AccessGroupsRepository.FindAccessCollectionByName(groupName);
                                    if (ac == null)
                                    {
                                        //Create access group, this will create a initial access revision
                                        ac = AccessGroupsRepository.Add(groupName, AccessCollectionType.TIME_ATTENDANCE);

                                    }
                                    //Add user to group, this will use the initial revision and link user and group
                                    userAccessesGroups.Add(ac.Id);
                                }

                                // department stays 0 when the row names none, and the subunit
                                // logic below compares against it.
                                int department = 0;
                                // Set user department
                                if (row.ContainsKey("Department") && !string.IsNullOrEmpty(row["Department"].Trim()))
                                {
                                    //search for a department with name and if none add new
                                    Department dep = DepartmentsRepository.GetDepartmentByName(row["Department"], true);
                                    // A department that is not found by name is created with no
                                    // parent, using the name as both Name and FullName.
                                    if (dep == null)
                                    {
                                        dep = new Department()
                                        {
                                            Code = "",
                                            Name = row["Department"],
                                            FullName = row["Department"],
                                            ParentId = 0,
                                            DepartmentHeadId = 0,
                                            DepartmentHeadDeputyId = 0,
                                            Position = 0
                                        };
                                        FentevoObjectCollection<Department>.Save(dep);
                                    }
                                    department = dep.Id;
                                    user.DepartmentId = department;
                                }

                                // A non-numeric UserReferenceId gives 0, while an absent or empty
                                // one draws a new id from the configuration.
                                if (row.ContainsKey("UserReferenceId") && row["UserReferenceId"] != "")
                                {
                                    int integer;
                                    int.TryParse(row["UserReferenceId"], out integer);
                                    user.UserReferenceId = integer;
                                }
                                else
                                {
                                    user.UserReferenceId = CodeksConfigManager.GetNewUserReferenceId();
                                }

                                if (row["PersonalId"].Trim() != "")
                                    user.PersonalId = row["PersonalId"].Trim();

                                if (row["ExternalId"].Trim() != "")
                                    user.ExternalId = row["ExternalId"].Trim();

                                // Holds the current time, which serves as the fallback start date
                                // and is passed to the balance calls below.
                                DateTime taStartDate = DateTime.Now;

                                // A row counts as time attendance when Leave, OldLeave or Saldo
                                // has text, or when ImportStartDate is set. The start date is
                                // ImportDateValue when it is later than the code's minimum date,
                                // and now otherwise.
                                if(row["Leave"].Trim() != "" || row["OldLeave"].Trim() != "" || row["Saldo"].Trim() != "" || options.ImportStartDate == true)
                                {
                                    userIsTA = true;
                                    if (options.ImportDateValue > new DateTime(1900, 1, 1))
                                        user.TAStartDate = options.ImportDateValue;
                                    else
                                        user.TAStartDate = taStartDate;
                                }                                    
                                else
                                {
                                    userIsTA = false;
                                }
                                user.IsTimeAttendance = userIsTA;

                                // The condition looks at SubunitName, but the subunit is found and
                                // created by SubunitCode. An existing subunit attached to another
                                // department is not reused, and a new one with that code is saved
                                // instead.
                                if (row.ContainsKey("SubunitName") && row["SubunitName"].Trim() != "")
                                {
                                    Subunit sub = SubunitsRepository.GetSubunitByCode(row["SubunitCode"]);
                                    if (sub == null || sub.DepartmentId != department)
                                    {
                                        sub = new Subunit();
                                        sub.Id = 0;
                                        sub.Code = row["SubunitCode"];
                                    }
                                    sub.DepartmentId = department;
                                    SubunitsRepository.UpdateSave(sub);
                                    user.SubunitId = sub.Id;
                                }

                                try
                                {
                                    // A failed Add is logged, and continue skips the rest of the
                                    // row without a commit, so no details or balances are written.
                                    UsersRepository.Add(user, userAccessesGroups);
                                    AddLog(user.Lastname + " " + user.Firstname);
                                }
                                catch (Exception ex)
                                {
                                    AddLog("Failed to add user: " + user.Lastname + " " + user.Firstname + "\n Exception: " + ex.ToString());
                                    continue;
                                }

                                //Initialize user details
                                string vatNumber = row["VATNumber"].Trim();
                                string emsoNumber = row["EMSONumber"].Trim();
                                string socialSecurityNumber = row["SocialSecurityNumber"].Trim();
                                bool hasVatNumber = !string.IsNullOrWhiteSpace(vatNumber);
                                // isValidEMSO takes the number by reference and decides whether it
                                // is written, while the VAT and social security numbers only need
                                // to be non-blank. A detail record is written only when at least
                                // one of the three is present, and an existing record is updated.
                                bool hasEmsoNumber = Validators.isValidEMSO(ref emsoNumber);
                                bool hasSocialSecurityNumber = !string.IsNullOrWhiteSpace(socialSecurityNumber);
                                if (hasVatNumber || hasEmsoNumber || hasSocialSecurityNumber)
                                {
                                    UserDetail ud = UserDetailsRepository.GetForUser(user.Id);
                                    if (ud == null)
                                    {
                                        ud = new UserDetail();
                                        ud.UserId = user.Id;
                                    }
                                    if (hasVatNumber)
                                        ud.VATNumber = vatNumber.Trim();

                                    if (hasEmsoNumber)
                                        ud.EMSONumber = emsoNumber.Trim();

                                    if (hasSocialSecurityNumber)
                                        ud.SocialSecurityNumber = socialSecurityNumber.Trim();

                                    UserDetailsRepository.Save(ud);
                                }

                                UserSaldo US = null;

                                if (userIsTA)
                                {
                                    int leave_hours;
                                    
                                    // Leave goes into the record for month 0 of the import year.
                                    // Each leave value from strToMinutes is multiplied by
                                    // TAUtils.GetLeaveDaysHours(null).
                                    US = UserSaldoRepository.GetUserSaldoForMonth(user.Id, options.ImportDateValue.Year, 0);

                                    int dailyLeaveHours = TAUtils.GetLeaveDaysHours(null);

                                    // When only one of Leave and TotalLeave parses, both fields
                                    // get that value; with Leave "20" and TotalLeave empty, both
                                    // become 20 times the multiplier. When both parse, each field
                                    // gets its own value, and when neither parses, both stay
                                    // unchanged.
                                    if (!strToMinutes(row["Leave"].Trim(), out leave_hours) || !strToMinutes(row["TotalLeave"].Trim(), out leave_hours))
                                    {
                                        if (strToMinutes(row["Leave"].Trim(), out leave_hours))
                                        {
                                            US.Leave = leave_hours * dailyLeaveHours;
                                            US.TotalLeave = leave_hours * dailyLeaveHours;
                                        }
                                        else if (strToMinutes(row["TotalLeave"].Trim(), out leave_hours))
                                        {
                                            US.Leave = leave_hours * dailyLeaveHours;
                                            US.TotalLeave = leave_hours * dailyLeaveHours;
                                        }
                                    }
                                    else
                                    {
                                        if (strToMinutes(row["Leave"].Trim(), out leave_hours))
                                            US.Leave = leave_hours * dailyLeaveHours;
                                        if (strToMinutes(row["TotalLeave"].Trim(), out leave_hours))
                                            US.TotalLeave = leave_hours * dailyLeaveHours;
                                    }

                                    if (strToMinutes(row["OldLeave"].Trim(), out leave_hours))
                                        US.OldLeave = leave_hours * dailyLeaveHours;

                                    // The negative-balance flag changes only when
                                    // SetAllowNegativeTransfer is set. MaxTransferValue is read as
                                    // hours and stored as minutes, so "10" becomes 600 and
                                    // non-numeric text becomes 0.
                                    if (options.SetAllowNegativeTransfer == true)
                                    {
                                        US.CanNegativePlus = options.AllowNegativeTransferValue;
                                    }

                                    if (options.UseSetMaxTransfer == true && options.SetMaxTransfer == true)
                                    {
                                        int val = 0;
                                        int.TryParse(options.MaxTransferValue, out val);
                                        val *= 60;
                                        US.Plus = val;
                                    }

                                    UserSaldoRepository.Update(US);


                                    // Saldo, parsed by strToMinutes, becomes the hand-set balance
                                    // of the import month: "7:30" sets 450 and "-1:15" sets -75.
                                    // Here CanNegativePlus takes AllowNegativeTransferValue even
                                    // when SetAllowNegativeTransfer is off.
                                    if (strToMinutes(row["Saldo"].Trim(), out leave_hours))
                                    {
                                        US = UserSaldoRepository.GetUserSaldoForMonth(user.Id, options.ImportDateValue.Year, options.ImportDateValue.Month);
                                        US.HandPlus = leave_hours;
                                        US.isHandPlus = true;
                                        US.CanNegativePlus = options.AllowNegativeTransferValue;
                                        if (options.SetAllowNegativeTransfer == true && options.SetMaxTransfer == true)
                                        {
                                            int val = 0;
                                            int.TryParse(options.MaxTransferValue, out val);
                                            val *= 60;
                                            US.Plus = val;
                                        }

                                        UserSaldoRepository.Update(US);
                                    }

                                    // The navigator starts at the first day of the import month,
                                    // and SetNewSaldoToToday runs from that month, with
                                    // taStartDate holding the current time.
                                    TAWorktimesNavigator nav = new TAWorktimesNavigator(user.Id, new DateTime(options.ImportDateValue.Year, options.ImportDateValue.Month, 1), taStartDate);
                                    TAUtils.SetNewSaldoToToday(user.Id, options.ImportDateValue.Year, options.ImportDateValue.Month, false, taStartDate, ref nav);
                                }

                                transaction.Commit();

                            }
                            catch (Exception e)
                            {
                                // A failure anywhere in the row rolls it back, but the row has
                                // already been counted in message.
                                transaction.Rollback();
                                logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to import user", "", "ImportUsersFromData", e, 10);
                            }
                        }
                    }

                    Application.DoEvents();
                }

            }
            catch (Exception e)
            {
                // This is reached only for failures outside the per-row try, such as in
                // deleteUserData, and the count so far is replaced by -1.
                Log(Message.CSM_ERR_CRITICAL, "Import functions failed, " + e.Message, e);
                message = -1;
            }


            return message;
        }

        /// <summary>
        /// Updates existing users from CSV rows, each row in its own transaction, finding the user
        /// by the column named in UpdateFieldIdentifier. Other fields change only where the row has
        /// text, and the field used for matching is not overwritten. The result counts rows with
        /// enough keys, including rows that were skipped or failed. It is -1 when an exception
        /// escapes the row handling.
        /// </summary>
        public int UpdateUsersFromData(Dictionary<String, String>[] data, TAImportOptions options)
        {
            int message = 0;

            try
            {
                // This is set in the switch for each recognised identifier and read by the failure
                // log below.
                string UserIdentifier = "";
                DateTime importDate = new DateTime(1900, 1, 1);

                foreach (Dictionary<String, String> row in data)
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (DAL.FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // As in ImportUsersFromData, short rows are skipped before they
                                // are counted.
                                if (row.Count < MaxCSVDataColumns)
                                {
                                    continue;
                                }

                                message++;

                                // card is read raw here, so the lookup by Card below compares this
                                // trimmed text, not the normalised number.
                                string card = row["Card"].Trim();

                                string personalId = "";                                
                                string externalId = "";

                                if (row["PersonalId"].Trim() != "")
                                    personalId = row["PersonalId"].Trim();                                

                                if (row["ExternalId"].Trim() != "")
                                    externalId = row["ExternalId"].Trim();

                                try
                                {
                                    User user = null;
                                    // An UpdateFieldIdentifier outside these three values matches
                                    // no user, so every row is logged and skipped. Matching takes
                                    // the first user with an equal value; an empty value is
                                    // treated as no match.
                                    switch (options.UpdateFieldIdentifier)
                                    {
                                        case "PersonalId":
                                            UserIdentifier = personalId;
                                            user = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.PersonalId == personalId);
                                            break; 
                                        case "Card":
                                            UserIdentifier = card;
                                            user = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.Card == card);
                                            break;
                                        case "ExternalId":
                                            UserIdentifier = externalId;
                                            user = FentevoObjectCollection<User>.GetAll().FirstOrDefault(u => u.ExternalId == externalId);
                                            break;                                            
                                    }

                                    // continue also leaves this row's transaction without a
                                    // commit.
                                    if (user == null || string.IsNullOrEmpty(UserIdentifier))
                                    {
                                        AddLog("User not found in database - skipping line");
                                        continue;
                                    }

                                    bool userIsTA = false;

                                    // The card changes only when the user is not identified by
                                    // card. The normalised number is checked against all users,
                                    // including the user being updated, so a user who already
                                    // holds it keeps the card and the clash is logged. Otherwise,
                                    // the trimmed text from the row, not the normalised number, is
                                    // stored.
                                    if (options.UpdateFieldIdentifier != "Card")
                                    {
                                        if (!string.IsNullOrWhiteSpace(card))
                                        {
                                            UInt64 cardUInt;
                                            if (!UInt64.TryParse(card, out cardUInt))
                                            { }

                                            if (cardUInt != 0)
                                                card = cardUInt.ToString();
                                            else
                                                card = "";

                                            uint cardUIntValue = (uint)cardUInt;

                                            if (Enum.IsDefined(typeof(ReservedUserCardNumbers), cardUIntValue))
                                            {
                                                AddLog("Reserved user card " + cardUInt.ToString() + ".");
                                                card = "";
                                            }

                                            User userCheckCard = null;

                                            if (!string.IsNullOrEmpty(card))
                                            {
                                                userCheckCard = UsersRepository.FindByCardNumber(card);
                                            }

                                            if (userCheckCard == null)
                                            {
                                                card = row["Card"].Trim();
                                                user.Card = card;
                                            }
                                            else
                                            {
                                                Log(Message.CSM_ERR_CRITICAL, "User with card " + card + " already exists in database.", null);
                                            }
                                        }
                                    }

                                    // Identifier fields other than the one used for matching are
                                    // overwritten when the row has text for them.
                                    if (options.UpdateFieldIdentifier != "PersonalId")
                                    {
                                        if (row["PersonalId"].Trim() != "")
                                            user.PersonalId = row["PersonalId"].Trim();
                                    }
                                    
                                    if (options.UpdateFieldIdentifier != "ExternalId")
                                    {
                                        if (row["ExternalId"].Trim() != "")
                                            user.ExternalId = row["ExternalId"].Trim();
                                    }

                                    if (!string.IsNullOrWhiteSpace(row["Username"].Trim()))
                                        user.Username = row["Username"].Trim();

                                    if (!string.IsNullOrWhiteSpace(row["ExportId"].Trim()))
                                        user.ExportId = row["ExportId"];

                                    if (!string.IsNullOrWhiteSpace(row["Email"].Trim()))
                                        user.Email = row["Email"];

                                    // Names change only when Name has text, and they are split the
                                    // same way as in ImportUsersFromData.
                                    if (!string.IsNullOrWhiteSpace(row["Name"].Trim()))
                                    {
                                        String[] names = row["Name"].Split();
                                        String lastname = "";

                                        //if lastname is defined, then firstname and lastname columns have been used in csv
                                        if (row.ContainsKey("Lastname"))
                                        {
                                            lastname = row["Lastname"];
                                            user.Firstname = row["Name"];
                                        }
                                        else
                                        {
                                            if (options.NamesStyle == 0)
                                            {
                                                user.Firstname = names[0];
                                                lastname = string.Join(" ", names.Skip(1));
                                            }
                                            else if (options.NamesStyle == 1)
                                            {
                                                user.Firstname = names[names.Length - 1];
                                                lastname = string.Join(" ", names.Take(names.Length - 1));
                                            }
                                        }
                                        user.Lastname = lastname;
                                    }

                                    if (!string.IsNullOrWhiteSpace(row["CustomField1"].Trim()))
                                        user.CustomField1 = row["CustomField1"].Trim();

                                    List<int> accessGroups = new List<int>();
                                    // With CreateGroups set, the group named in Group, or an empty
                                    // name when the key is missing, is found or created and passed
                                    // to Update. Without CreateGroups, Update gets no group list.
                                    if (options.CreateGroups)
                                    {
                                        string groupName = "";
                                        if (row.ContainsKey("Group"))
                                            groupName = row["Group"];
                                        AccessesCollection ac = AccessGroupsRepository.FindAccessCollectionByName(groupName);
                                        if (ac == null)
                                        {
                                            ac = AccessGroupsRepository.Add(groupName, AccessCollectionType.TIME_ATTENDANCE);
                                        }
                                        accessGroups.Add(ac.Id);
                                    }

                                    // Unlike the import, a department that is not found by name is
                                    // not created, and the user's department stays unchanged.
                                    if (row.ContainsKey("Department") && !string.IsNullOrEmpty(row["Department"].Trim()))
                                    {
                                        Department dep = DepartmentsRepository.GetDepartmentByName(row["Department"], true);
                                        int userDepartment = 0;
                                        if (dep != null)
                                        {
                                            user.DepartmentId = dep.Id;
                                            userDepartment = dep.Id;
                                        }
                                    }

                                    // The time attendance flag and start date change only with
                                    // UpdateTAStartDate, under the same rule as
                                    // ImportUsersFromData. Otherwise, the user's current flag
                                    // decides whether balances are updated below.
                                    if (options.UpdateTAStartDate == true)
                                    {
                                        if (row["Leave"].Trim() != "" || row["OldLeave"].Trim() != "" || row["Saldo"].Trim() != "" || options.ImportStartDate == true)
                                        {
                                            userIsTA = true;
                                            if (options.ImportDateValue > new DateTime(1900, 1, 1))
                                                user.TAStartDate = options.ImportDateValue;
                                            else
                                                user.TAStartDate = DateTime.Now;
                                        }
                                        else
                                        {
                                            userIsTA = false;
                                        }
                                        user.IsTimeAttendance = userIsTA;
                                    }

                                    if (options.CreateGroups)
                                    {
                                        UsersRepository.Update(user, accessGroups);
                                    }
                                    else
                                    {
                                        UsersRepository.Update(user);
                                    }
                                    
                                    //Manage user detail info
                                    string vatNumber = row["VATNumber"].Trim();
                                    string emsoNumber = row["EMSONumber"].Trim();
                                    string socialSecurityNumber = row["SocialSecurityNumber"].Trim();
                                    bool hasVatNumber = !string.IsNullOrWhiteSpace(vatNumber);
                                    bool hasEmsoNumber = Validators.isValidEMSO(ref emsoNumber);
                                    bool hasSocialSecurityNumber = !string.IsNullOrWhiteSpace(socialSecurityNumber);
                                    if (hasVatNumber || hasEmsoNumber || hasSocialSecurityNumber)
                                    {
                                        UserDetail ud = UserDetailsRepository.GetForUser(user.Id);
                                        if (ud == null)
                                        {
                                            ud = new UserDetail();
                                            ud.UserId = user.Id;
                                        }
                                        if (hasVatNumber)
                                            ud.VATNumber = vatNumber.Trim();

                                        if (hasEmsoNumber)
                                            ud.EMSONumber = emsoNumber.Trim();

                                        if (hasSocialSecurityNumber)
                                            ud.SocialSecurityNumber = socialSecurityNumber.Trim();

                                        UserDetailsRepository.Save(ud);
                                    }

                                    //Update user saldo
                                    if (user.IsTimeAttendance)
                                    {
                                        // Balances use the current year and month here, not
                                        // ImportDateValue.
                                        DateTime today = DateTime.Now;
                                        UserSaldo saldo = UserSaldoRepository.GetUserSaldoForMonth(user.Id, today.Year, 0);

                                        int leave_hours = 0;

                                        int dailyLeaveHours = TAUtils.GetLeaveDaysHours(null);
                                        // With LeaveSpecifiedInMinutes, leave values must be plain
                                        // integers and are stored as read, without the multiplier.
                                        // Otherwise, strToMinutes values are multiplied by
                                        // TAUtils.GetLeaveDaysHours(null). In both modes, a single
                                        // parsable value among Leave and TotalLeave fills both
                                        // fields.
                                        if (options.LeaveSpecifiedInMinutes)
                                        {
                                            int leave_minutes;
                                            int totalLeave_minutes;
                                            if (!isValidLeaveValue(row["Leave"].Trim(), out leave_minutes) || !isValidLeaveValue(row["TotalLeave"].Trim(), out totalLeave_minutes))
                                            {
                                                if (isValidLeaveValue(row["Leave"].Trim(), out leave_minutes))
                                                {
                                                    saldo.Leave = leave_minutes;
                                                    saldo.TotalLeave = leave_minutes;
                                                }
                                                else if (isValidLeaveValue(row["TotalLeave"].Trim(), out totalLeave_minutes))
                                                {
                                                    saldo.Leave = totalLeave_minutes;
                                                    saldo.TotalLeave = totalLeave_minutes;
                                                }
                                            }
                                            else
                                            {
                                                if (isValidLeaveValue(row["Leave"].Trim(), out leave_minutes))
                                                    saldo.Leave = leave_minutes;
                                                if (isValidLeaveValue(row["TotalLeave"].Trim(), out totalLeave_minutes))
                                                    saldo.TotalLeave = totalLeave_minutes;
                                            }

                                            int oldLeave_minutes;
                                            if (isValidLeaveValue(row["OldLeave"].Trim(), out oldLeave_minutes))
                                                saldo.OldLeave = oldLeave_minutes;
                                        }
                                        else
                                        {
                                            if (!strToMinutes(row["Leave"].Trim(), out leave_hours) || !strToMinutes(row["TotalLeave"].Trim(), out leave_hours))
                                            {
                                                if (strToMinutes(row["Leave"].Trim(), out leave_hours))
                                                {
                                                    saldo.Leave = leave_hours * dailyLeaveHours;
                                                    saldo.TotalLeave = leave_hours * dailyLeaveHours;
                                                }
                                                else if (strToMinutes(row["TotalLeave"].Trim(), out leave_hours))
                                                {
                                                    saldo.Leave = leave_hours * dailyLeaveHours;
                                                    saldo.TotalLeave = leave_hours * dailyLeaveHours;
                                                }
                                            }
                                            else
                                            {
                                                if (strToMinutes(row["Leave"].Trim(), out leave_hours))
                                                    saldo.Leave = leave_hours * dailyLeaveHours;
                                                if (strToMinutes(row["TotalLeave"].Trim(), out leave_hours))
                                                    saldo.TotalLeave = leave_hours * dailyLeaveHours;
                                            }

                                            if (strToMinutes(row["OldLeave"].Trim(), out leave_hours))
                                                saldo.OldLeave = leave_hours * dailyLeaveHours;
                                        }

                                        // The transfer options behave as in ImportUsersFromData:
                                        // the flag only when SetAllowNegativeTransfer is set, and
                                        // the limit in minutes from hours.
                                        if (options.SetAllowNegativeTransfer == true)
                                        {
                                            saldo.CanNegativePlus = options.AllowNegativeTransferValue;
                                        }

                                        if (options.UseSetMaxTransfer == true && options.SetMaxTransfer == true)
                                        {
                                            int val = 0;
                                            int.TryParse(options.MaxTransferValue, out val);
                                            val *= 60;
                                            saldo.Plus = val;
                                        }
                                        UserSaldoRepository.Update(saldo);

                                        // The current month's record is fetched before Saldo is
                                        // parsed, and it is updated only when Saldo parses; for
                                        // example, "1,5" stores 90.
                                        UserSaldo saldo2 = UserSaldoRepository.GetUserSaldoForMonth(user.Id, today.Year, today.Month, false, false);
                                        if (strToMinutes(row["Saldo"].Trim(), out leave_hours))
                                        {
                                            saldo2.HandPlus = leave_hours;
                                            saldo2.isHandPlus = true;
                                            UserSaldoRepository.Update(saldo2);
                                            Log(Message.CSM_TA_IMPORT_UPDATE_USERS, "Updated Saldo for user " + user.LastAndFirstName + ", new value:" + leave_hours, null);
                                        }

                                        // The balance run starts at the first of ImportDateValue's
                                        // month when UpdateTAStartDate is set, and otherwise at
                                        // the first of the current month, with the current time
                                        // passed as the end.
                                        DateTime navigationDate = options.UpdateTAStartDate ? DateTimeUtils.GetFirstDayOfMonth(options.ImportDateValue) : new DateTime(today.Year, today.Month, 1);

                                        TAWorktimesNavigator nav = new TAWorktimesNavigator(user.Id, navigationDate, today);
                                        TAUtils.SetNewSaldoToToday(user.Id, navigationDate.Year, navigationDate.Month, false, today, ref nav);
                                    }
                                }
                                catch (Exception e)
                                {                            
                                    // The failure is logged with the identifier and rethrown, so
                                    // the outer catch rolls the row back.
                                    AddLog("Failed to update user: " + options.UpdateFieldIdentifier + " : " + UserIdentifier + "\n Exception: " + e.ToString());
                                    throw e;                                
                                }

                                // Commit is reached only when no step threw and the user was
                                // found.
                                transaction.Commit();
                            }
                            catch (Exception e)
                            {
                                transaction.Rollback();
                                logger.LogMessage(Message.CSM_ERR_CRITICAL, "Failed to update user", "", "UpdateUsersFromData", e, 10);
                            }
                        }
                    }
                    Application.DoEvents();
                }
            }
            catch (Exception e)
            {
                // This is reached only when an exception escapes the per-row handling, and the
                // count so far is replaced by -1.
                Log(Message.CSM_ERR_CRITICAL, "Import functions failed, " + e.Message, e);
                message = -1;
            }

            return message;
        }

        /// <summary>
        /// Reads a CSV file into one dictionary per non-blank row, keyed by fixed column names in
        /// file order: Name, optionally Lastname, PersonalId, Department, Group, ExternalId, Card,
        /// Leave, OldLeave, Saldo, SubunitName, SubunitCode, Email, TotalLeave, Username, ExportId,
        /// CustomField1, VATNumber, EMSONumber and SocialSecurityNumber. Short rows are padded with
        /// empty strings, and columns past the last named one are ignored. It also sets the static
        /// MaxCSVDataColumns that the user imports check.
        /// </summary>
        public Dictionary<String, String>[] ReadCsvFile(string fileName, string separator, bool separateNameLastname = false)
        {
            // This static assignment affects the row checks of every instance, so the flag passed
            // here must match the data imported afterwards.
            if (separateNameLastname)
                MaxCSVDataColumns = TwoColumnNameCSVDataCoulmns;
            else
                MaxCSVDataColumns = defaultMaxCSVDataColumns;

            // The file is read whole as UTF-8 and closed before parsing.
            StreamReader csv = new StreamReader(fileName, Encoding.UTF8);
            String csvStr = csv.ReadToEnd();
            csv.Close();

            // With a separator other than a comma, every comma in the text is removed first, and
            // the separator then becomes a comma; with ";", the line "a,b;c" becomes "ab,c".
            if (separator != ",")
                csvStr = csvStr.Replace(",", "");

            csvStr = csvStr.Replace(separator, ",");


            List<List<string>> dataLines = new List<List<string>>();
            Com.StellmanGreene.CSVReader.CSVReader reader = new Com.StellmanGreene.CSVReader.CSVReader(csvStr);
            List<Object> row = new List<Object>();

            int nonEmpty = 0;
            int maxEntries = 0;
            int columns = MaxCSVDataColumns;

            maxEntries = columns;
            int numEmpty;
            string nextVal = "";
            string[] fieldData;
            Dictionary<String, String> lineData;
            Dictionary<String, String>[] retVal;
            bool hasLastName = false;
            int entryPosition;

            try
            {
                // Rows whose values are all empty after trimming, including rows with no fields,
                // are dropped. maxEntries grows to the longest row seen and never falls below the
                // column count.
                while ((row = (List<Object>)reader.ReadRow()) != null)
                {
                    numEmpty = 0;
                    List<string> thisList = new List<string>();
                    if (row.Count > maxEntries)
                        maxEntries = row.Count;

                    foreach (Object o in row)
                    {
                        nextVal = o.ToString().Trim();
                        thisList.Add(nextVal);
                        if (nextVal == "")
                            numEmpty++;
                    }
                    if (numEmpty < thisList.Count)
                    {
                        dataLines.Add(thisList);
                        nonEmpty++;
                    }
                }
            }
            catch (FormatException e)
            {
                // The line reported is the count of kept rows plus one, so blank rows before the
                // failure are not included in it.
                throw new FormatException(TranslationManager.Translate("csm_invalid_csv_format", "Invalid CSV format:", language) + " " + e.HelpLink + Environment.NewLine + TranslationManager.Translate("csm_parse_error_on_line", "Parse error on line:", language) + " " + (nonEmpty + 1), e);
            }

            //Now build entry positions list
            lineData = new Dictionary<String, String>();
            retVal = new Dictionary<String, String>[nonEmpty];
            hasLastName = false;
            entryPosition = 0;
            foreach (List<string> line in dataLines)
            {
                // Every row is padded to maxEntries values, but the switch keeps only indices that
                // name a column, so extra values are read and not stored.
                fieldData = new string[maxEntries];
                lineData = new Dictionary<String, String>();
                for (int i = 0; i < maxEntries; i++)
                {
                    if (i < line.Count)
                        fieldData[i] = line[i];
                    else
                        fieldData[i] = "";

                    int intIndex;
                    // With separate name columns, every index shifts down by one: file column 0
                    // becomes index -1 (Name) and column 1 becomes index 0 (Lastname), so each row
                    // gets 20 keys instead of 19.
                    if (separateNameLastname == true)
                    {
                        intIndex = i - 1;
                        hasLastName = true;
                    }
                    else
                        intIndex = i;

                    switch (intIndex)
                    {
                        case -1: lineData.Add("Name", fieldData[i]); break;
                        case 0: if (hasLastName) lineData.Add("Lastname", fieldData[i]); else lineData.Add("Name", fieldData[i]); break;
                        case 1: lineData.Add("PersonalId", fieldData[i]); break;
                        case 2: lineData.Add("Department", fieldData[i]); break;
                        case 3: lineData.Add("Group", fieldData[i]); break;
                        case 4: lineData.Add("ExternalId", fieldData[i]); break;
                        case 5: lineData.Add("Card", fieldData[i]); break;
                        case 6: lineData.Add("Leave", fieldData[i]); break;
                        case 7: lineData.Add("OldLeave", fieldData[i]); break;
                        case 8: lineData.Add("Saldo", fieldData[i]); break;
                        case 9: lineData.Add("SubunitName", fieldData[i]); break;
                        case 10: lineData.Add("SubunitCode", fieldData[i]); break;
                        case 11: lineData.Add("Email", fieldData[i]); break;
                        case 12: lineData.Add("TotalLeave", fieldData[i]); break;
                        case 13: lineData.Add("Username", fieldData[i]); break;
                        case 14: lineData.Add("ExportId", fieldData[i]); break;
                        case 15: lineData.Add("CustomField1", fieldData[i]); break;
                        case 16: lineData.Add("VATNumber", fieldData[i]); break;
                        case 17: lineData.Add("EMSONumber", fieldData[i]); break;
                        case 18: lineData.Add("SocialSecurityNumber", fieldData[i]); break;
                    }
                }

                retVal[entryPosition++] = lineData;
            }

            return retVal;
        }

        /// <summary>
        /// Turns each user element under Users into a row dictionary with keys that
        /// ImportUsersFromData reads. The element names are renamed: leave fills both Leave and
        /// TotalLeave, plus becomes Saldo, emso becomes PersonalId, code becomes ExternalId and
        /// grupa becomes Group. Unknown elements are ignored, and Name defaults to an empty string.
        /// The method returns null when there is no Users element.
        /// </summary>
        public Dictionary<String, String>[] ReadXmlFile(string fileName)
        {
            XmlTextReader reader = new XmlTextReader(fileName);
            // With XmlResolver set to null, the reader resolves no external resources such as
            // DTDs.
            reader.XmlResolver = null;
            reader.Read();

            XmlDocument doc1 = new XmlDocument();

            doc1.Load(reader);

            XmlNodeList ButtonList = doc1.GetElementsByTagName("Users");
            if (ButtonList != null && ButtonList.Count > 0)
            {
                // The array is sized from the children of the first Users element, while the loop
                // walks the children of every Users element.
                Dictionary<String, String>[] data = new Dictionary<String, String>[ButtonList[0].ChildNodes.Count];
                int i = 0;
                foreach (XmlNode childNode in ButtonList)
                {
                    foreach (XmlNode idc in childNode)
                    {
                        Dictionary<String, String> rez = new Dictionary<String, String>();
                        // The foreach casts each child to XmlElement, so a comment or a text node
                        // among the fields throws an InvalidCastException.
                        foreach (XmlElement xmlData in idc.ChildNodes)
                        {
                            switch (xmlData.Name)
                            {
                                case "firstname":
                                    rez["Name"] = xmlData.InnerText;
                                    break;
                                case "lastname":
                                    rez["Lastname"] = xmlData.InnerText;
                                    break;
                                case "card":
                                    rez["Card"] = xmlData.InnerText;
                                    break;
                                case "department":
                                    rez["Department"] = xmlData.InnerText;
                                    break;
                                case "leave":
                                    rez["Leave"] = xmlData.InnerText;
                                    rez["TotalLeave"] = xmlData.InnerText;
                                    break;
                                case "oldleave":
                                    rez["OldLeave"] = xmlData.InnerText;
                                    break;
                                case "plus":
                                    rez["Saldo"] = xmlData.InnerText;
                                    break;
                                case "emso":
                                    rez["PersonalId"] = xmlData.InnerText;
                                    break;
                                case "code":
                                    rez["ExternalId"] = xmlData.InnerText;
                                    break;
                                case "grupa":
                                    rez["Group"] = xmlData.InnerText;
                                    break;
                            }
                        }
                        // Name is the only key guaranteed in every row; the others exist only when
                        // their element was present.
                        if (!rez.ContainsKey("Name"))
                            rez["Name"] = "";

                        data[i++] = rez;
                    }
                }
                return data;
            }

            return null;
        }

        /// <summary>
        /// Writes to the shared logger at the import-update level. It does not touch the log field,
        /// and it does not check for a null logger.
        /// </summary>
        private void AddLog(string s)
        {
            logger.LogMessage(Message.CSM_TA_IMPORT_UPDATE_USERS, s, "");
        }

        #endregion TA CSV/XML Import

        /// <summary>
        /// Scans every license serial from the settings for aNum 4, 5 or 6. A 5 wins at once;
        /// otherwise, the last 4 or 6 seen is kept. For serials in the order 4, 6 the result is 6,
        /// and for 6, 4 it is 4; 0 means none matched.
        /// </summary>
        private int getLicenses()
        {
            int license = 0;
            List<Setting> list = SettingsRepository.All();
            List<pair> pl;
            Check ch = new Check();
            SettingsRepository.settingListToPairList(list, out pl);
            List<LicenseData> LicenseList = ch.GetAllSerials(pl, true);
            foreach (LicenseData ld in LicenseList)
            {
                if (ld.aNum == 4 || ld.aNum == 6 || ld.aNum == 5)
                {
                    license = ld.aNum;

                    if (ld.aNum == 5)
                        break;
                }
            }

            return license;
        }        

        /// <summary>
        /// Deletes users and everything attached to them: rights, group links, user accesses,
        /// cards, finger templates, user lists and members, worktimes, departments, subunits,
        /// statuses and balances. Accesses and access revisions are deleted only where UserId is
        /// above 0, so group accesses and group revisions remain. It runs outside any transaction,
        /// and each object collection is cleared next to its table.
        /// </summary>
        private void deleteUserData()
        {
            UserMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<User>.ClearAll();

            UserRightMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<UserRight>.ClearAll();

            UserAccessGroupMap.DeleteAllWhere("", new List<DbMapParameter>());

            UserAccessMap.DeleteAllWhere("", new List<DbMapParameter>());
            AccessMap.DeleteAllWhere("WHERE UserId > 0", new List<DbMapParameter>());

            UserCardMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<UserCard>.ClearAll();

            FingerTemplateMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<FingerTemplate>.ClearAll();

            UserListMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<UserList>.ClearAll();
            
            UserListMemberMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<UserListMember>.ClearAll();

            WorktimeMap.DeleteAllWhere("", new List<DbMapParameter>());

            DepartmentMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<Department>.ClearAll();

            SubunitMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<Subunit>.ClearAll();

            TAUserStatusMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<TAUserStatus>.ClearAll();
            UserSaldoMap.DeleteAllWhere("", new List<DbMapParameter>());
            FentevoObjectCollection<UserSaldo>.ClearAll();

            AccessRevisionMap.DeleteAllWhere("WHERE UserId > 0", new List<DbMapParameter>());
            
        }

        /// <summary>
        /// Parses a duration into minutes and reports success. The H:mm form applies only when the
        /// last colon is followed by exactly two characters: "7:30" gives 450 and "-1:15" gives
        /// -75, while "7:5" is not read as H:mm and fails. A plain integer is returned unchanged,
        /// and other text is tried as decimal hours. An empty string returns false with a result of
        /// 0.
        /// </summary>
        private bool strToMinutes(string num, out int result)
        {
            result = 0;
            int parseInt;
            int hourToMinutes = num.LastIndexOf(':');
            if (hourToMinutes > -1 && (hourToMinutes+3) == num.Length)
            {
                //H:m
                string[] splt = num.Split(':');
                // More than one colon, as in "1:02:30", passes the length test but fails here.
                if (splt == null || splt.Length != 2)
                    return false;

                if (Int32.TryParse(splt[0], out parseInt))
                {
                    parseInt *= 60;
                    if (Int32.TryParse(splt[1], out result))
                    {
                        // The minus sign is checked in the text because "-0:30" parses its hour as
                        // 0; the check makes the result -30 instead of 30.
                        if (splt[0].Contains("-") || parseInt < 0)
                            result = parseInt - result;
                        else
                            result = result + parseInt;
                        return true;
                    }
                }

                return false;
            }
            else if (Int32.TryParse(num, out result))
                return true;
            else
            {
                double hours;
                num = num.Replace(",", ".");

                if (double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out hours))
                {
                    // Decimal input is read as hours: "2.25" becomes round(2.25 * 60) = 135
                    // minutes. The parse uses the invariant culture after commas are turned into
                    // dots.
                    result = (int)Math.Round(hours * 60.0f);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Accepts only plain integer text, so "7:30" and "1.5" are rejected. The callers store the
        /// value as minutes without any conversion.
        /// </summary>
        private bool isValidLeaveValue(string leave, out int value)
        {
            if (int.TryParse(leave, out value))
            {
                return true;
            }
            return false;
        }

        #region Logging

        /// <summary>
        /// Re-creates the shared logger when it is null before writing. Unlike AddLog, it takes a
        /// level and an optional exception.
        /// </summary>
        void Log(Message logLevel, string message, Exception ex = null)
        {
            if (logger == null)
            {
                logger = MessageLogFactory.GetMessageLogger();
            }
            logger.LogMessage(logLevel, message, ex);
        }
        #endregion
    }
}
