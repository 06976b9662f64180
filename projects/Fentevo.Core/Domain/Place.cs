/*
 * Holds a location record that is stored through the Property-marked members and written to XML as
 * an "item" element, with places forming a tree through the Parent id. Several XML-only properties
 * are computed on each read by looking up related Reader, Controller, HotelRoom and
 * HotelRoomAdditionalPlace objects by id in FentevoObjectCollection, and their setters discard
 * incoming values. GetFullName and GetTopLevel walk the Parent chain through the same lookup, and
 * ToVirtualController turns the place into a Controller whose id is the negated place id.
 */
using Fentevo.FentevoLib;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PelmeRia;
using System.Text.Json.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain
{
    /// <summary>
    /// Child places are written with the same "item" element name through PlacesList, so a place
    /// tree serializes as nested items.
    /// </summary>
    [XmlRoot("item")]
    [DBTable(UsedInMobile=true)]
    public class Place : FentevoObject
    {
        public Place()
        {
        }
        public Place(string name)
        {
            Name = name;
        }
        /// <summary>
        /// Creates a place that carries only its id, for use as a reference to a stored place.
        /// </summary>
        public Place(int id) {
            this.Id = id;
        }

        /// <summary>
        /// Place name
        /// </summary>
        [XmlAttribute("name"), Property()]
        public string Name { get; set; }

        /// <summary>
        /// Type is persisted as the enum but kept out of XML; the "type" attribute goes through
        /// PlaceType instead.
        /// </summary>
        [XmlIgnoreElement, Property()]
        public PlaceTypes Type { get; set; }


        [XmlAttribute("type")]
        public string PlaceType
        {
            get { return this.Type.DeclaredName(); }
            // A value that Enum.TryParse cannot parse leaves Type unchanged rather than failing;
            // since TryParse also accepts numeric strings, "2" sets Type to the enum value 2
            // whether or not that value is a declared member.
            set
            {
                PlaceTypes type;
                if (Enum.TryParse<PlaceTypes>(value, out type))
                {
                    this.Type = type;
                }
            }
        }

        /// <summary>
        /// Child places are neither persisted nor written directly; XML reads and writes them
        /// through PlacesList, which hands back and stores this same property.
        /// </summary>
        [XmlIgnoreElement]
        public List<Place> Places { get; set; }

        /// <summary>
        /// Id of the parent place; GetFullName only follows it when it is above zero.
        /// </summary>
        [Property(BelongsTo = "Fentevo.Domain.Place"), XmlAttribute("parent")]
        public int Parent { get; set; }


        [XmlElement("item")]
        public List<Place> PlacesList
        {
            get { return this.Places; }
            set { this.Places = value; }
        }

        /// <summary>
        /// Stored id of the reader on this place; XML exposes the same value as the "device"
        /// attribute through ReaderId, and ControllerType, ReaderType and HasValidReader look the
        /// reader up by it.
        /// </summary>
        [XmlIgnoreElement, Property()]
        /// <summary>
        /// Reader id connected to this place
        /// </summary>
        public int ConnectedReader { get; set; }

        /// <summary>
        /// Readers connected to this place
        /// </summary>
        [XmlAttribute("device")]
        public int ReaderId
        {
            get { return ConnectedReader; }
            set { ConnectedReader = value; }
        }

        /// <summary>
        /// Kept out of XML; the "autoopen" attribute goes through AutoOpenId.
        /// </summary>
        [Property(), XmlIgnoreElement]
        /// <summary>
        /// Connected autoopen timetable
        /// </summary>
        public Timetable AutoOpen { get; set; }

        [XmlAttribute("autoopen")]
        /// <summary>
        /// Timetable id
        /// </summary>
        public int AutoOpenId
        {
            get { return this.AutoOpen != null ? this.AutoOpen.Id : 0; }
            // Writing a positive id replaces AutoOpen with a Timetable that carries only that id,
            // so 7 gives AutoOpen.Id == 7 and reading returns 7; zero or a negative value leaves
            // the current AutoOpen as it was, and a null AutoOpen reads as 0.
            set { if (value > 0) this.AutoOpen = new Timetable(value); }
        }

        /// <summary>
        /// Url of the camera stream.
        /// </summary>
        [XmlAttribute("cameraurl"), Property()]
        public string CameraUrl { get; set; }

        [XmlAttribute("istimeattendance"), Property(Default = "0")]
        /// <summary>
        /// Determines that this is TimeAttendance point
        /// </summary>
        public bool isTimeAttendance { get; set; }

        [XmlAttribute(),Property()]
        public int Position { get; set; }

        [XmlAttribute("locationtag"), Property()]
        /// <summary>
        /// Place name on access card. Up to 5 characters.
        /// </summary>
        public string LocationTag { get; set; }


        [XmlAttribute("removeonexit"), Property()]
        public bool removeOnExit { get; set; }


        /// <summary>
        /// Is this position used for lunches?
        /// </summary>
        [XmlAttribute, Property(Default = "0")]
        public bool isLunchLocation { get; set; }





        [XmlAttribute, Property(Default = "0")]
        /// <summary>
        /// Is this position used for reservation?
        /// </summary>
        public bool isReservationLocation { get; set; }

        [XmlAttribute, Property()]
        public int reservationIntervalDuration { get; set; }

        [XmlAttribute, Property()]
        public int reservationMinTimeBefore { get; set; }

        [XmlAttribute, Property()]
        public int reservationMaxTimeBefore { get; set; }

        [XmlAttribute, Property()]
        public int reservationAction { get; set; }

        [XmlAttribute, Property()]
        public int reservationMinIntervalCount { get; set; }

        [XmlAttribute, Property()]
        public bool isHotelRoom { get; set; }

        [XmlAttribute, Property()]
        public int HotelRoomId { get; set; }


        [XmlAttribute, Property()]
        public bool HasBluetooth{get;set;}

        [XmlAttribute, Property()]
        public string BluetoothDeviceName { get; set; }

        [XmlAttribute, Property()]
        public string BluetoothMACAddress { get; set; }


        [XmlAttribute, Property()]
        public bool HasWiFi { get; set; }

        [XmlAttribute, Property()]
        public string AllowedSSID { get; set; }

        [XmlAttribute, Property()]
        public int RegionId { get; set; }




        [XmlAttribute, Property()]
        /// <summary>
        /// This location is visible for object in Parking
        /// </summary>
        public bool Parking { get; set; }








        [XmlAttribute,Property()]
        public bool IsCommonHotelLocation { get; set; }

        [XmlAttribute, Property()]
        public int HotelKitId { get; set; }

        [XmlAttribute, Property()]
        public bool ProtocolCardRecovery { get; set; }


        [XmlAttribute, Property()]
        public string PlaceCode { get; set; }

        [XmlAttribute, Property()]
        public bool IsHotelAdditionalService { get; set; }

        [XmlAttribute, Property()]
        public int HotelAdditionalServiceGroupId { get; set; }


        [XmlAttribute, Property()]
        public int AllowedIntervalDuration { get; set; }

        [XmlAttribute, Property()]
        public int AllowedIntervalCount { get; set; }

        [XmlAttribute, Property()]
        public bool IsFrontDeskLocation { get; set; }






        [XmlAttribute, Property()]
        public int PassageToPlaceId { get; set; }

        [XmlAttribute, Property()]
        public bool EnableSoftwareCounters { get; set; }




        #region Geo Parameters

        [XmlAttribute, Property()]
        public bool EnableGeoLocation { get; set; }

        [XmlAttribute, Property()]
        public double GeoLatitude { get; set; }

        [XmlAttribute, Property()]
        public double GeoLongitude { get; set; }

        [XmlAttribute, Property()]
        public int GeoRadius { get; set; }

        [XmlAttribute, Property()]
        public string GeoLocationLicense { get; set; }

        [XmlAttribute, Property()]
        public bool UnlimitedGeoLocation { get; set; }
        #endregion



        [XmlAttribute, Property()]
        public int DeviceStatusViewId { get; set; }










        #region Obsolete
        [XmlAttribute, Property(Default = "0")]
        public bool hasExternalAccessCheck { get; set; }

        [XmlAttribute, Property(Default = "0")]
        public bool hasExternalLcdMessages { get; set; }

        [XmlAttribute, Property(Default = "0")]
        public bool Hidden { get; set; }

        [XmlAttribute, Property(Default = "0")]
        public bool IsAssemblyPoint { get; set; }

        /// <summary>
        /// Camera credentials are stored encrypted as a binary blob of length 1024; the username is
        /// still written as an XML attribute, while CameraPassword is kept out of XML.
        /// </summary>
        [XmlAttribute, Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length=1024)]
        public string CameraUsername { get; set; }

        [XmlIgnoreElement, Property(IsEncrypted = true, ColumnType = "BinaryBlob", Length = 1024)]
        public string CameraPassword { get; set; }

        [XmlAttribute,Property()]
        public bool IsWorkSchedulable { get; set; }


        [XmlAttribute, Property()]
		public bool HasExtendedKMFunctions { get; set; }
        #endregion

        /// <summary>
        /// Type of the controller the connected reader belongs to
        /// </summary>
        [XmlAttribute("controllertype")]
        public ControllerType ControllerType
        {
            get
            {
                // Resolves the reader by ConnectedReader, then its controller by the reader's
                // Parent; if either lookup returns null the result is Undefined. The setter is
                // empty, so a value read from XML is dropped and the type is always recomputed.
                var reader = FentevoObjectCollection<Reader>.GetIfSet(this.ConnectedReader);
                if (reader == null) return ControllerType.Undefined;
                var controller = FentevoObjectCollection<Controller>.GetIfSet(reader.Parent);
                if (controller == null) return ControllerType.Undefined;
                return controller.Type;
            }
            set { }
        }

        /// <summary>
        /// Type of the connected reader
        /// </summary>
        [XmlAttribute("readertype")]
        public ReaderType ReaderType
        {
            get
            {
                // Same lookup as ControllerType, one step shorter: Undefined when no reader is
                // found for ConnectedReader; the empty setter drops XML input.
                var reader = FentevoObjectCollection<Reader>.GetIfSet(this.ConnectedReader);
                if (reader == null) return ReaderType.Undefined;
                return reader.Type;
            }
            set { }
        }

        [XmlAttribute]
        public string HotelRoomName
        {
            get
            {
                var room = FentevoObjectCollection<HotelRoom>.GetIfSet(this.HotelRoomId);
                // An unknown HotelRoomId yields an empty string rather than null.
                return room != null ? room.Name : string.Empty;
            }
            set { }
        }

        [XmlElement]
        public List<HotelRoomAdditionalPlace> CommonPasses
        {
            // Runs a property query on HotelRoomId at each read; assigned values are discarded.
            get { return FentevoObjectCollection<HotelRoomAdditionalPlace>.GetByPropertyIfSet("HotelRoomId", this.HotelRoomId); }
            set { }
        }

        /// <summary>
        /// Not persisted or written to XML; its only use in this class is as the NeedTableSend
        /// value of the controller built by ToVirtualController.
        /// </summary>
        [XmlIgnoreElement]
        public bool VirtualControllerNeedTableSend { get; set; }

        /// <summary>
        /// A plain stored value for XML; it is not filled from GetFullName here, so callers set it
        /// themselves.
        /// </summary>
        [XmlAttribute]
        public string FullName { get; set; }

        /// <summary>
        /// Returns place name with all parent place names
        /// </summary>
        public string GetFullName()
        {
            string name = this.Name;
            // Recurses up the Parent chain and joins names with " / ": a place "Room" whose parent
            // "Floor" has parent "Building" gives "Building / Floor / Room". If a parent id is set
            // but not found, the prefix is empty and the result starts with " / ".
            if (this.Parent > 0) name = (FentevoObjectCollection<Place>.GetIfSet(this.Parent)?.GetFullName() ?? string.Empty) + " / " + name;
            return name;
        }

        public Place GetTopLevel()
        {
            // Walks up while the Parent lookup returns a place and returns the last one found,
            // which is this place itself when no parent is found.
            Place place = this;
            Place parent = FentevoObjectCollection<Place>.GetIfSet(place.Parent);
            while (parent != null)
            {
                place = parent;
                parent = FentevoObjectCollection<Place>.GetIfSet(place.Parent);
            }
            return place;
        }

        public static Place GetTopLevelById(int id)
        {
            // Uses Get rather than GetIfSet for the starting place, then delegates to GetTopLevel.
            return FentevoObjectCollection<Place>.Get(id).GetTopLevel();
        }

        /// <summary>
        /// Returns true, if the connected reader exists and is connected back to this place
        /// </summary>
        public bool HasValidReader()
        {
            // Requires a link in both directions: a positive ConnectedReader that resolves to a
            // reader whose ConnectedPlace points back to this place's Id.
            if (this.ConnectedReader <= 0) return false;
            var reader = FentevoObjectCollection<Reader>.GetIfSet(this.ConnectedReader);
            return reader != null && reader.ConnectedPlace == this.Id;
        }

        public Controller ToVirtualController()
        {
            // Builds an in-memory controller for the place: place 12 gives controller id -12, a
            // "Place" parameter "12", an "InUse" parameter "true", and one reader whose
            // ConnectedPlace is 12. Reader.ToExternalController uses the same negated place id for
            // the controllers it builds.
            var result = new Controller
            {
                Id = -this.Id,
                Type = ControllerType.Virtual_v51,
                Name = this.Name,
                NeedTableSend = this.VirtualControllerNeedTableSend,
                Parameters = new List<ControllerParameter> {
                    new ControllerParameter(-this.Id, "Place", this.Id.ToString()),
                    new ControllerParameter(-this.Id, "InUse", "true"),
                },
                Readers = new List<Reader> { new Reader { ConnectedPlace = this.Id } },
            };
            return result;
        }

        public override string ToString()
        {
            // Formats as name plus id, e.g. "Lobby [12]".
            return this.Name + " [" + this.Id.ToString() + "]";
        }
    }
}
