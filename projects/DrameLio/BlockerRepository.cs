/*
 * Stores access-control setup through the Fentevo repositories: controllers with their readers and
 * passage places, users with an optional access group, user imports from CSV or Excel, and a
 * hardware events report. AddControllerAndReader saves the controller, rewrites its parameter
 * values, then calls AddReaderAndPlace once per reader the controller type allows. Each import row
 * goes through AddBlockerUser, creating the named access group first when it is not found. All
 * methods are static and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.Domain;
using PelmeRia;
using Castle.ActiveRecord;
using Fentevo.Application;
using Fentevo.Application.Repositories;
using Com.StellmanGreene.CSVReader;
using Fentevo.DomainMapper;

namespace DrameLio
{
    public class BlockerRepository
    {
        /// <summary>
        /// Creates a passage place under RootPlaceId and a reader on ControllerId, and stores each
        /// one's Id on the other. It turns on the reader's own door parameter, then saves both
        /// objects again so the links persist.
        /// </summary>
        public static Reader AddReaderAndPlace(string ReaderPlaceName, int RootPlaceId, int ControllerId, ReaderType readerType, int readerNumber = 1)
        {
            // The place is a time-attendance passage with a reservation interval duration of 10, a
            // minimum of one interval, and int.MaxValue as its limit on how far ahead a
            // reservation may be made.
            var placeId = Fentevo.Application.Repositories.PlacesRepository.Add(new Place(ReaderPlaceName) { Parent = RootPlaceId, Type = PlaceTypes.Passage, isTimeAttendance = true, reservationIntervalDuration = 10, reservationMinIntervalCount = 1, reservationMaxTimeBefore = int.MaxValue });
            var passagePlace = FentevoObjectCollection<Place>.Get(placeId);
            var reader = Fentevo.Application.Repositories.HardwareRepository.AddReader(ControllerId, readerType, ReaderPlaceName, readerNumber);
            reader.ConnectedPlace = passagePlace.Id;
            reader.ReaderNumber = readerNumber;
            passagePlace.ConnectedReader = reader.Id;
            var readerParameters = reader.Parameters;
            foreach (var readerParameter in readerParameters)
            {
                // Only the parameter for this reader number changes. For example, readerNumber 2
                // sets "Door2" to "true", and every other parameter keeps its value.
                if (readerParameter.Keyword == "Door" + readerNumber)
                {
                    readerParameter.Value = "true";
                    Fentevo.Application.Repositories.HardwareRepository.UpdateReaderParameter(reader.Id, readerParameter.Keyword, readerParameter.Value);
                }

            }
            FentevoObjectCollection<Reader>.Save(reader);
            FentevoObjectCollection<Place>.Save(passagePlace);
            return reader;
        }

        /// <summary>
        /// Resolves the controller type from the model and adds the controller on the communication
        /// line. It then finishes setup through the overload, passing 3 for the open-in, open-for
        /// and alarm-in values. It passes createParameters false, so the stored parameters are
        /// edited rather than defaults built.
        /// </summary>
        public static Controller AddControllerAndReader(string address, string model, string version, string name, int parentCommLineId, int rootPlaceId, string passageName = null)
        {

            var type = Fentevo.Application.Repositories.HardwareRepository.GetControllerTypeFromModel(model);
            var ctrlr = Fentevo.Application.Repositories.HardwareRepository.AddController(parentCommLineId, name, type);
            int openIn = 3;
            int openFor = 3;
            int alarmIn = 3;
            if (FentevoDevices.V7to9Controllers.Contains(type))
            {
                openIn = 3;
                openFor = 3;
                alarmIn = 3;
            }
            // The overload returns the saved controller's Id, which is copied back onto the
            // returned object.
            ctrlr.Id = AddControllerAndReader(ctrlr, type, address, name, parentCommLineId, rootPlaceId, openIn, openFor, alarmIn, false, passageName);
            return ctrlr;

        }

        /// <summary>
        /// Saves the controller first, so it has an Id for finding its parameters and for parenting
        /// its readers. It then writes the address, the timing values, and fixed keypad-model and
        /// card-length values. Finally it adds one reader and passage for each reader slot of the
        /// type.
        /// </summary>
        public static int AddControllerAndReader(Controller ctrlr, ControllerType type, string address, string name, int parentCommLineId, int rootPlaceId, int openIn, int openFor, int alarmIn, bool createParameters, string passageName = null)
        {
            ctrlr.Type = type;
            ctrlr.Name = name;
            ctrlr.Parent = parentCommLineId;
            FentevoObjectCollection<Controller>.Save(ctrlr);
            var ctrlrParams = new List<ControllerParameter>();
            // When true, this builds the type's default parameter list for the controller. When
            // false, it loads the parameters already stored with this controller as Parent.
            if(createParameters)
            {
                ctrlrParams = HardwareDefaultsRepository.GetDefaultControllerParameters(ctrlr.Id, ctrlr.Type, false);
            }
            else
            {
                ctrlrParams = FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", ctrlr.Id);
            }
            using (new SessionScope())
            {
                // Every parameter is saved, whether changed or not. Keywords not listed here keep
                // their values.
                foreach (var param in ctrlrParams)
                {
                    if (param.Keyword == "Address")
                    {
                        param.Value = address;
                    }
                    if (param.Keyword == "TimeEnergyFor")
                    {
                        param.Value = openIn.ToString();
                    }
                    if (param.Keyword == "TimeOpenFor")
                    {
                        param.Value = openFor.ToString();
                    }
                    if (param.Keyword == "TimeAlarmIn")
                    {
                        param.Value = alarmIn.ToString();
                    }
                    if (param.Keyword == "KeypadModel")
                    {
                        param.Value = "1";
                    }
                    if (param.Keyword == "CardLng")
                    {
                        param.Value = "11";
                    }
                        
                    FentevoObjectCollection<ControllerParameter>.Save(param);
                }
            }
            // SP235KSM, A1 and A2 get WiegandInout readers, and every other type gets
            // WiegandInoutA.
            ReaderType readerType = ReaderType.WiegandInoutA;
            int readerCount = FentevoDevices.GetByControllerType(type).maxReaders;
            switch (type)
            {
                case ControllerType.SP235KSM:
                case ControllerType.A1:
                case ControllerType.A2:
                    readerType = ReaderType.WiegandInout;
                    break;
            }

            bool passageNamesEmptyOrNull = false;
            if (passageName == null || passageName == string.Empty)
            {
                passageNamesEmptyOrNull = true;
            }
            // Readers are numbered from 1 up to the type's maxReaders. With no passage name, each
            // reader gets its own, so name "Gate" gives "GateReader 1", "GateReader 2". A given
            // passage name is used unchanged for every reader.
            for (int i = 1; i <= readerCount; i++)
            {
                if (passageNamesEmptyOrNull)
                {
                    passageName = "" + name + "Reader " + (i);
                }

                var reader = AddReaderAndPlace(passageName, rootPlaceId, ctrlr.Id, readerType, i);
            }
            return ctrlr.Id;
        }

        /// <summary>
        /// Adds a user with an empty personal Id and the given keypad flag. The user goes in the
        /// given group, or in no group when selectedGroup is null, and the new object is returned.
        /// </summary>
        public static User AddBlockerUser(string firstname, string lastname, string card, AccessesCollection selectedGroup, bool isKeypadCard)
        {
            var user = new User(firstname, lastname, card);
            user.PersonalId = string.Empty;
            using (new SessionScope())
            {
                user.UseKeypad = isKeypadCard;

                var groups = new List<int>();
                if (selectedGroup != null)
                {
                    groups.Add(selectedGroup.Id);
                }
                UsersRepository.Add(user, groups, null);
            }
            return user;
        }

        /// <summary>
        /// Reads each row as first name, last name, group name and card in columns 0 to 3, and adds
        /// one user per row. A group name that is not found is first created as an Advanced group.
        /// </summary>
        public static void ImportUsersFromCSV(string fileName)
        {
            DataTable dt = CSVReader.ReadCSVFile(fileName, false);
            foreach (DataRow dr in dt.Rows)
            {
                var accessGroup = AccessGroupsRepository.FindAccessCollectionByName(dr.ItemArray[2].ToString());
                if (accessGroup == null)
                {
                    accessGroup = AccessGroupsRepository.Add(dr.ItemArray[2].ToString(), AccessCollectionType.Advanced, 0, 0);
                }
                var user = BlockerRepository.AddBlockerUser(dr.ItemArray[0].ToString(),
                                                   dr.ItemArray[1].ToString(),
                                                   dr.ItemArray[3].ToString(),
                                                   accessGroup,false);
            }
        }
        /// <summary>
        /// Reads only the first worksheet, with the same column order as the CSV import. Null cells
        /// become empty strings.
        /// </summary>
        public static void ImportUsersFromExcel(string fileName)
        {
            GemBox.Spreadsheet.ExcelFile excelFile = GemBox.Spreadsheet.ExcelFile.Load(fileName);
            foreach (var row in excelFile.Worksheets[0].Rows)
            {
                var firstName = row.Cells[0].Value != null ? row.Cells[0].Value.ToString() : string.Empty;
                // Rows with no first name, such as blank rows, are skipped.
                if (string.IsNullOrWhiteSpace(firstName)) continue;
                var lastName = row.Cells[1].Value != null ? row.Cells[1].Value.ToString() : string.Empty;
                var group = row.Cells[2].Value != null ? row.Cells[2].Value.ToString() : string.Empty;
                var card = row.Cells[3].Value != null ? row.Cells[3].Value.ToString() : string.Empty;
                var accessGroup = AccessGroupsRepository.FindAccessCollectionByName(group);
                // A blank group name is never created, so when the lookup returns null such a user
                // is added without a group.
                if (accessGroup == null && !string.IsNullOrWhiteSpace(group))
                {
                    accessGroup = AccessGroupsRepository.Add(group, AccessCollectionType.Advanced, 0, 0);
                }
                var user = BlockerRepository.AddBlockerUser(firstName,
                                                   lastName,
                                                   card, accessGroup,false);
            }
        }

        /// <summary>
        /// Generates a BlockerEventReport for the time range, filtered by users, groups,
        /// controllers and event types, with pdfOutputDir as the output directory. It returns the
        /// string that GenerateReport gives back.
        /// </summary>
        public static string HardwareEventsReport(DateTime fromTime, DateTime toTime, List<int> places, List<int> GroupIds, List<int> EventTypes, List<int> UserIds, List<int> ReaderIds, List<int> ControllerIds, string pdfOutputDir)
        {
            var report = new Fentevo.Application.Reports.BlockerEventReport();
            return report.GenerateReport(UserIds, GroupIds, ControllerIds, fromTime, toTime, EventTypes, 0, 0, 0,pdfOutputDir);
        }
    }
}
