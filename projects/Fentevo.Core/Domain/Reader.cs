/*
 * Describes a reading device that sits under a parent given by its Parent id and may be connected
 * to a place through ConnectedPlace. Its parameters come either from a local list, in mobile mode
 * or for readers with a negative id, or from a query on ReaderParameter objects whose Parent
 * equals this reader's Id. IsFingerReader, IsProtocolBus, CardType and Tag derive hardware codes
 * from Type, those parameters and the controller found by GetParent, with Tag depending on
 * CardType. ToExternalController turns a place-connected reader into a standalone Controller
 * holding one reader.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.FentevoLib;
using PelmeRia;
using System.Xml;
using Fentevo.DomainMapper;
using System.Linq;
using System.Reflection; 
using Fentevo.FentevoLib.ExtentionMethods;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain
{
    [XmlRoot("reader")]
    [DBTable(UsedInMobile=true)]
    public class Reader : FentevoObject
    {
        public Reader()
        {
        }
        public Reader(string name)
        {
            Name = name;
        }
        public Reader(int id) {
            this.Id = id;
        }



        /// <summary>
        /// Name of object
        /// </summary>
        [XmlAttribute("name"), Property()]
        public string Name { get; set; }



        [XmlAttribute("object")]
        public string Object
        {
            // Always the constant "reader"; there is no setter.
            get { return "reader"; }
        }



        [XmlIgnoreElement, Property()]
        public int ConnectedPlace { get; set; }


        [XmlAttribute("type"), Property()]
        public ReaderType Type{get;set;}

        [XmlAttribute("place")]
        public int ConnectedPlaceId
        {
            // Returns ConnectedPlace unchanged, since the zero case gives zero either way; XML
            // exposes it as "place" while ConnectedPlace itself stays out of XML.
            get { return this.ConnectedPlace != 0 ? this.ConnectedPlace : 0; }
            set { this.ConnectedPlace = value; }
        }

        /// <summary>
        /// Parent object - in json "place". Parent can be Place, Controller or Reader Id
        /// </summary>
        [Property()]
        [XmlAttribute]
        public int Parent { get; set; }

        [XmlAttribute("number"), Property()]
        public int ReaderNumber { get; set; }


        [XmlAttribute("istimeattendance"), Property(Default = "0")]
        /// <summary>
        /// Determines that this Reader is TimeAttendance point:
        /// User will be checked in/out with access cards
        /// </summary>
        public bool isTimeAttendance { get; set; }

        [Property()]
        [XmlAttribute]
        /// <summary>
        /// Last change to reader hardware table
        /// </summary>
        public DateTime LastHardwareChange { get; set; }

        [Property()]
        [XmlAttribute]
        /// <summary>
        /// Last table send, by the protocol
        /// </summary>
        public DateTime LastTableSend { get; set; }



        /// <summary>
        /// Reader parameters and controller parameters that are belongs to this Reader
        /// </summary>
        [XmlIgnoreElement]
        private List<ReaderParameter> _Parameters { get; set; }

        [XmlElement("parameter")]
        public List<ReaderParameter> Parameters
        {
            get {
                // Mobile mode or a negative Id uses the in-memory _Parameters list; any other
                // reader, including one with Id 0, queries ReaderParameter objects whose Parent
                // equals this Id on each read.
                if (FentevoObjectCollection<Reader>.IsMobile || this.Id < 0)
                {
                    return this._Parameters;
                }
                else {
                    return FentevoObjectCollection<ReaderParameter>.GetByPropertyIfSet("Parent", this.Id);
                }
            }
            set {
                // Assigning only works in the same two cases; for a reader with Id 0 or above
                // outside mobile mode the setter throws, so lists must be set on readers with a
                // negative id, as ToExternalController does.
                if (FentevoObjectCollection<Reader>.IsMobile || this.Id < 0)
                {
                    this._Parameters = value;
                }
                else {
                    throw new Exception("Set is not supported");
                }
            }
        }

        /// <summary>
        /// Is this Finger reading device? (Finger reader or Finger reader in Controller)
        /// </summary>
        [XmlIgnoreElement]
        public bool IsFingerReader
        {
            get {
                // The four finger reader types and Controller122 are always finger readers;
                // Controller150 decides by its CommControllerType parameter, read as a
                // ControllerType with Undefined as fallback and checked by
                // FentevoDevices.IsFingerController.
                switch (this.Type) {
                    case ReaderType.FingerReader:
                    case ReaderType.CtrFingerReader:
                    case ReaderType.OutReaderFingerCTR:
                    case ReaderType.PAReaderFingerReaderCTR:
                    case ReaderType.Controller122:
                        return true;
                    case ReaderType.Controller150:
                        var type = this.GetParameterValue("CommControllerType").ConvertOrDefault<ControllerType>(ControllerType.Undefined);
                        return FentevoDevices.IsFingerController(type);
                }
                return false;
            }
        }
        /// <summary>
        /// Is this protocol bus? (This reader can be connected to other readers)
        /// </summary>
        [XmlIgnoreElement]
        public bool IsProtocolBus
        {
            get
            {
                switch (this.Type)
                {
                    case ReaderType.ReaderProtocolReader:
                    case ReaderType.RS485ProtocolBus:
                    case ReaderType.PAReaderProtocolReader:
                        return true;
                    case ReaderType.Controller150:
                        // A Controller150 counts as a bus only when its CommLineId converts to 0.
                        return this.GetParameterValue("CommLineId").ConvertOrDefault<int>() == 0;
                }
                return false;
            }
        }

        [XmlIgnoreElement]
        public byte Tag
        {
            get {
                byte t;
                // Picks the tag by the code from CardType. For every code except 13 and 18, a
                // "Tag" parameter that parses as a byte wins; "300" fails Byte.TryParse and falls
                // through to the defaults. Codes 13 and 18 always give 0.
                switch (this.CardType)
                {
                    case 6:
                        if (Byte.TryParse(GetParameterValue("Tag"), out t)) return t;
                        // Without a usable Tag, code 6 returns fixed values checked in this order:
                        // by reader type, then for a negative Parent, then by the parent
                        // controller type, then by the "Invert" parameter.
                        if (Type == ReaderType.OutReaderRFIDCTR || Type == ReaderType.Controller150)
                            return 0x48;
                        if (this.Parent < 0) return 0x1A;//It is external reader, which is allways on port 1, so lets use same as V7
                        if (FentevoDevices.V7to9Controllers.Contains(this.GetParent().Type)) return 0x1A;//Reading code is restored to supported 7-9 controllers
                        if (this.GetParameterValue("Invert") == "true") return 0x63;
                        return 0x1A;
                    case 9:
                        if (Byte.TryParse(GetParameterValue("Tag"), out t)) return t;
                        byte a;
                        // Code 9 falls back to the CommAddress parameter, and to 255 when that
                        // does not parse as a byte either.
                        if (Byte.TryParse(GetParameterValue("CommAddress"), out a)) return a;
                        return 255;

                    case 13:
                    case 18:
                        return 0;
                    default:
                        if (Byte.TryParse(GetParameterValue("Tag"), out t)) return t;
                        return 0;

                }
            }
        }


        [XmlIgnoreElement]
        public byte CardType
        {
            get {


                // Reader number 1 first checks the parent controller's CardReadingMode: "1" gives
                // 16 and "2" gives 17; any other value, or no parent found, falls through to the
                // type-based code.
                if (this.ReaderNumber == 1) {
                    var cartReadingMode = this.GetParent()?.GetParameterValue("CardReadingMode");
                    switch (cartReadingMode)
                    {
                        case "1":
                            return 16; //Stack color
                        case "2":
                            return 17; // Stack bars
                    }
                    
                }
                switch (this.Type) {
                    case ReaderType.Controller150:
                        // For a Controller150, a CommDeviceType other than RFIDCardReader reports
                        // the RFID card reader code; RFIDCardReader itself falls through to the
                        // Controller150 code.
                        if (this.GetParameterValue("CommDeviceType").ConvertOrDefault<ControllerDeviceType>() != ControllerDeviceType.RFIDCardReader)
                        {
                            return FentevoDevices.GetReaderType(ReaderType.RFIDCardReader);
                        }
                        break;
                    case ReaderType.PAReaderProtocolReader:
                    case ReaderType.ReaderProtocolReader:
                        // A negative Parent keeps the protocol reader's own code.
                        if (this.Parent < 0) break;
                        // Only reader 1 on a Fentevo2000_v28 parent keeps the protocol reader
                        // code. Every other number or parent reports as an RS485 bus.
                        if (this.ReaderNumber > 1) return FentevoDevices.GetReaderType(ReaderType.RS485ProtocolBus);
                        else if (this.GetParent().Type != ControllerType.Fentevo2000_v28) return FentevoDevices.GetReaderType(ReaderType.RS485ProtocolBus);
                        break;
                }
                // Every case not returned above maps Type through FentevoDevices.GetReaderType.
                return FentevoDevices.GetReaderType(this.Type);
            }
        }

        public Controller GetParent()
        {
            // Resolves Parent only against the Controller collection; CardType, Tag and
            // ToExternalController use it for the controller's type and parameters.
            return FentevoObjectCollection<Controller>.GetIfSet(this.Parent);
        }


        public string GetParameterValue(string keyword)
        {
            // Returns the value of the first parameter with that keyword, or null when none
            // matches or Parameters is null.
            var param = this.Parameters?.Find(p => p.Keyword == keyword);
            return param?.Value; 
        }

        public Controller ToExternalController() {

            // Requires a positive ConnectedPlace, since the new controller's id is derived from
            // it.
            if (this.ConnectedPlace <= 0) throw new InvalidOperationException("Reader is not connected to a location!");

            // Place 12 gives controller id -12, the same negated place id that
            // Place.ToVirtualController uses; the negative id also lets the built reader accept
            // its Parameters list.
            int controllerId = -this.ConnectedPlace;
            ControllerType controllerType = ControllerType.Undefined;
            var controllerParameters = new List<ControllerParameter>() { 
                new ControllerParameter(controllerId, "FlagsSpiderMode", "0"),
                new ControllerParameter(controllerId, "FlagsProtocolReaders", "0"),
            };
            ReaderType readerType = this.Type;
            // Chooses the controller type and a DeviceType parameter from the reader type; any
            // type not listed leaves the controller Undefined with no DeviceType.
            switch (this.Type)
            {
                case ReaderType.PAReaderProtocolReader:
                case ReaderType.ReaderProtocolReader:
                    controllerType = ControllerType.Fentevo2000_v36;
                    controllerParameters.Add(new ControllerParameter(controllerId, "DeviceType", ControllerDeviceType.RFIDCardReader.ToString("d")));
                    readerType = this.Type;
                    break;
                case ReaderType.RS485ProtocolBus:
                    controllerType = ControllerType.Fentevo2000_v36;
                    controllerParameters.Add(new ControllerParameter(controllerId, "DeviceType", ControllerDeviceType.RFIDCardReader.ToString("d")));
                    break;
                case ReaderType.CtrFingerReader:
                    controllerType = ControllerType.CtrFingerReader_v22;
                    controllerParameters.Add(new ControllerParameter(controllerId, "DeviceType", ControllerDeviceType.FingerReader.ToString("d")));
                    break;
                case ReaderType.PAReaderFingerReaderCTR:
                    controllerType = ControllerType.CTR_v37;
                    controllerParameters.Add(new ControllerParameter(controllerId, "DeviceType", ControllerDeviceType.FingerReader.ToString("d")));
                    break;
                case ReaderType.Controller122:
                    controllerType = ControllerType.Ctr2P_v48;
                    controllerParameters.Add(new ControllerParameter(controllerId, "DeviceType", ControllerDeviceType.FingerReader.ToString("d")));
                    break;
            }
            // Protocol readers keep their own type on the built reader; others take the reader
            // type that FentevoDevices pairs with the chosen controller type.
            if (this.Type != ReaderType.PAReaderProtocolReader && this.Type != ReaderType.ReaderProtocolReader)
                readerType = FentevoDevices.GetByControllerType(controllerType).readerType;
            int busId = 0;
            // Converts each parameter to the new controller id. CommControllerType overrides both
            // controller and reader type, even for protocol readers; a value that fails to parse,
            // or a numeric string outside the enum, gives Undefined. CommLineId becomes the bus
            // id, 0 if unparseable. Others are appended, nulls skipped.
            foreach(var readerParameter in this.Parameters)
            {
                var param = readerParameter.ToControllerParameter(controllerId);
                switch (param?.Keyword)
                {
                    case "CommControllerType":
                        if (!Enum.TryParse(param.Value, out controllerType) || !Enum.IsDefined(typeof(ControllerType), controllerType)) controllerType = ControllerType.Undefined;
                        readerType = FentevoDevices.GetByControllerType(controllerType).readerType;
                        break;
                    case "CommLineId":
                        if (!Int32.TryParse(param.Value, out busId)) busId = 0;
                        break;
                    default:
                        if(param!=null) controllerParameters.Add(param);
                        break;
                }
            }

            var parent = this.GetParent();


            // With no line id, the bus is the top-level controller above the parent, but only when
            // its Protocol parameter parses to Version2; then a Bus parameter set to RS485 is
            // added. Otherwise Parent stays 0.
            if(busId==0)
            {
                var controller = parent.GetTopLevel();
                CommunicationProtocol protocol;
                if(Enum.TryParse(controller.GetParameterValue("Protocol"),out protocol) && protocol== CommunicationProtocol.Version2)
                {
                    busId = controller.Id;
                    controllerParameters.Add(new ControllerParameter(controllerId, "Bus", CommunicationBus.RS485.ToString("d")));
                }
            }

            // Screen controllers get keypad settings: v49 and v50 use the Gumbi keypad model;
            // others get the Default model only under a Fentevo2000_v19 parent, plus
            // KeypadLevelOnReset and TimeKeyboardLevelTime of "1". All of them copy TimeLCDTime
            // from the parent.
            if (FentevoDevices.IsScreenController(controllerType))
            {
                switch (controllerType)
                {
                    case ControllerType.CtrScreenFingerReader_v49:
                    case ControllerType.CtrScreenRfidReader_v50:
                        controllerParameters.Add(new ControllerParameter(controllerId, "KeypadModel", ScreenKeypadModels_Gumbi.Gumbi.ToString("d")));
                        break;
                    default:
                        if(parent.Type== ControllerType.Fentevo2000_v19) controllerParameters.Add(new ControllerParameter(controllerId, "KeypadModel", ScreenKeypadModels_Default.Default.ToString("d")));
                        controllerParameters.Add(new ControllerParameter(controllerId, "KeypadLevelOnReset", "1"));
                        controllerParameters.Add(new ControllerParameter(controllerId, "TimeKeyboardLevelTime", "1"));
                        break;
                }


                controllerParameters.Add(new ControllerParameter(controllerId, "TimeLCDTime", parent.GetParameterValue("TimeLCDTime")));
            }

            // The silent break flags are copied from the parent controller for every type, as
            // whatever GetParameterValue returns, null included.
            controllerParameters.Add(new ControllerParameter(controllerId, "FlagsSilentPrebreak", parent.GetParameterValue("FlagsSilentPrebreak")));
            controllerParameters.Add(new ControllerParameter(controllerId, "FlagsSilentBreak", parent.GetParameterValue("FlagsSilentBreak")));

            // The result holds one reader numbered 1 that uses the controller id as both its Id
            // and Parent, keeps the connected place and enables "Door1"; the controller name is
            // the reader name followed by the declared type name in parentheses.
            var result= new Controller
            {
                Id = controllerId,
                ExternalReaderId = this.Id,
                Name = this.Name + " (" + this.Type.DeclaredName() + ")",
                Parent = busId,
                Type = controllerType,
                Parameters = controllerParameters,
                Readers = new List<Reader> { new Reader { Id = controllerId, Parent = controllerId, ReaderNumber = 1, Type = readerType, ConnectedPlace = this.ConnectedPlace, Parameters = new List<ReaderParameter>{ new ReaderParameter(controllerId, "Door1", "true") } } },
            };
            return result;

        }
    }
}
