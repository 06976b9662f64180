/*
 * Adds a controller to the hardware configuration, with one door place and reader for each reader
 * slot the device type has. The model-based overload resolves the controller type, creates the
 * controller and hands it to the second overload. That overload sets the controller's fields,
 * fills in its parameters and calls AddReaderAndPlace once per reader number. Each step persists
 * through FentevoObjectCollection<T>.Save and records the change with
 * HardwareRepository.UpdateLastHardwareChange.
 */
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;

namespace CodeksServiceManager.SimpleHardwareEditor
{
    public class SimpleHardwareEditorRepository
    {
        protected static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SimpleHardwareEditorRepository), "");

        /// <summary>
        /// Returns the saved reader. The place and the reader point at each other, and access is
        /// granted only when both default ids are positive.
        /// </summary>
        public static Fentevo.Domain.Reader AddReaderAndPlace(string ReaderPlaceName, int RootPlaceId, int ControllerId, PelmeRia.ReaderType readerType, int readerNumber = 1, int defaultAccessGroupId = -1, int defaultTimetableId = -1)
        {
            Place newPlace = new Place { Name = ReaderPlaceName, Type = PlaceTypes.Door };
            int placeId = PlacesRepository.AddPlace(newPlace, RootPlaceId, 0);
            // The place is fetched back by the id AddPlace returns, and that instance is the one
            // linked and saved below.
            Place place = FentevoObjectCollection<Place>.Get(placeId);

            Fentevo.Domain.Reader reader = HardwareRepository.AddReader(ControllerId, readerType, ReaderPlaceName, readerNumber, null);
            reader.ConnectedPlace = place.Id;
            reader.ReaderNumber = readerNumber;
            reader.isTimeAttendance = true;
            // These two-way links persist only through the saves after the parameter loop.
            place.ConnectedReader = reader.Id;

            // Every parameter is saved, changed or not.
            foreach (ReaderParameter parameter in reader.Parameters)
            {
                // The keyword is built from the reader number, so reader 2 enables "Door2".
                if (parameter.Keyword == "Door" + readerNumber.ToString())
                {
                    parameter.Value = "true";
                }
                if (parameter.Keyword == "TimeAttendanceReader")
                {
                    parameter.Value = "true";
                }
                FentevoObjectCollection<ReaderParameter>.Save(parameter);
            }

            FentevoObjectCollection<Fentevo.Domain.Reader>.Save(reader);
            FentevoObjectCollection<Place>.Save(place);
            HardwareRepository.UpdateLastHardwareChange(reader.Id, 0, reader.Id);

            // The -1 defaults skip the access rule, as does a zero for either id.
            if (defaultAccessGroupId > 0 && defaultTimetableId > 0)
            {
                Access access = new Access();
                access.AccessGroup = defaultAccessGroupId;
                access.PlaceId = place.Id;
                access.TimetableId = defaultTimetableId;
                access.Action = 1;
                AccessGroupsRepository.AddAccess(access);
            }

            return reader;
        }

        /// <summary>
        /// The returned controller's Id is set to what the second overload returns. That overload
        /// uses 3 for each door timing only where a stored value is unusable.
        /// </summary>
        public static Controller AddControllerAndReader(byte address, string model, string name, int parentCommLineId, int rootPlaceId, string passageName = null, int defaultAccessGroupId = -1, int defaultTimetableId = -1)
        {
            log.LogMessage(Message.Info, "Adding discovered conroller : " + model, "", "AddControllerAndReader_1");
            PelmeRia.ControllerType type = HardwareRepository.GetControllerTypeFromModel(model);
            log.LogMessage(Message.Info, "add type = " + type.ToString(), "", "AddControllerAndReader");
            Controller controller = HardwareRepository.AddController(parentCommLineId, name, type, null);
            log.LogMessage(Message.Info, "add ctrlId =" + controller.Id.ToString(), "", "AddControllerAndReader");
            controller.Id = AddControllerAndReader(controller, type, address, name, parentCommLineId, rootPlaceId, 3, 3, 3, passageName, defaultAccessGroupId, defaultTimetableId);
            return controller;
        }

        /// <summary>
        /// ctrlr must already exist. It is saved and the change recorded before its parameters are
        /// edited. The method returns ctrlr.Id.
        /// </summary>
        public static int AddControllerAndReader(Controller ctrlr, PelmeRia.ControllerType type, byte address, string name, int parentCommLineId, int rootPlaceId, int openIn, int openFor, int alarmIn, string passageName = null, int defaultAccessGroupId = -1, int defaultTimetableId = -1)
        {
            log.LogMessage(Message.Debug, "IN", "", "AddControllerAndReader_2");
            ctrlr.Type = type;
            ctrlr.Name = name;
            ctrlr.Parent = parentCommLineId;
            FentevoObjectCollection<Controller>.Save(ctrlr);
            HardwareRepository.UpdateLastHardwareChange(0, ctrlr.Id, 0);

            foreach (ControllerParameter parameter in ctrlr.Parameters)
            {
                if (parameter.Keyword == "Address")
                {
                    // Address is always overwritten with the byte in decimal, e.g. 5 becomes "5".
                    parameter.Value = address.ToString();
                }
                if (parameter.Keyword == "TimeOpenIn")
                {
                    // An existing non-negative integer is kept, so "0" stays, while "abc" or "-1"
                    // is replaced by openIn.
                    if (!int.TryParse(parameter.Value, out int value) || value < 0)
                        parameter.Value = openIn.ToString();
                }
                if (parameter.Keyword == "TimeOpenFor")
                {
                    if (!int.TryParse(parameter.Value, out int value) || value < 0)
                        parameter.Value = openFor.ToString();
                }
                if (parameter.Keyword == "TimeAlarmIn")
                {
                    if (!int.TryParse(parameter.Value, out int value) || value < 0)
                        parameter.Value = alarmIn.ToString();
                }
                FentevoObjectCollection<ControllerParameter>.Save(parameter);
            }

            PelmeRia.ReaderType readerType = PelmeRia.ReaderType.Wiegand;
            // A device type with maxReaders 0 gets no readers.
            int maxReaders = PelmeRia.FentevoDevices.GetByControllerType(type).maxReaders;
            // Type values 0 to 2 get internal readers and any other value gets Wiegand. A negative
            // value casts to a large unsigned number and so falls to Wiegand.
            if ((uint)type <= 2u)
            {
                readerType = PelmeRia.ReaderType.Internal;
            }

            // This is decided once, because the loop overwrites passageName. Otherwise reader 2
            // would reuse reader 1's generated name. With a given name, every reader gets that
            // same name.
            bool generateNames = string.IsNullOrEmpty(passageName);

            for (int readerNumber = 1; readerNumber <= maxReaders; readerNumber++)
            {
                if (generateNames)
                {
                    // Name "Ctrl" gives "CtrlReader 1", with no space before "Reader".
                    passageName = name + "Reader " + readerNumber.ToString();
                }
                AddReaderAndPlace(passageName, rootPlaceId, ctrlr.Id, readerType, readerNumber, defaultAccessGroupId, defaultTimetableId);
            }

            return ctrlr.Id;
        }
    }
}
