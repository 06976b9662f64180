/*
 * Declares the XML contracts for hardware operations, read and written by XmlSerializer through
 * the element and attribute names given here. A fingerprint request and response carry a finger
 * template and target place ids. The general hardware request describes a device, its parameters
 * and ConnectedPassage children, each a passage plus its reader settings. Every response derives
 * from ServiceResponseBase and adds one kind of payload. Except for the fingerprint response, each
 * response constructor starts at StatusSuccess with the message "Success", so a response that is
 * never changed reports success.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using PelmeRia;
using PelmeRia.Manager;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Hardware
{
    [XmlRootAttribute("hardware_fingerprint_request")]
    public class HardwareFingerprintRequest
    {
        public HardwareFingerprintRequest()
        {
            // When the XML has no placeidlist elements, the list stays null rather than empty, so
            // callers must check for null before iterating.
            PlaceIdList = null;
        }

        /// <summary>
        /// This is read from an attribute on the root element, not from a child element, and an
        /// absent attribute means false.
        /// </summary>
        [XmlAttribute]
        public bool isClientEnroll { get; set; }


        /// <summary>
        /// Each place id is its own placeidlist element, because XmlElement on a list writes its
        /// items without a wrapper element.
        /// </summary>
        [XmlElement("placeidlist")]
        public List<int> PlaceIdList{ get; set; }
        
        [XmlElement("fingertemplate")]
        public FingerTemplate Template { get; set; }
    }

    [XmlRootAttribute("hardware_request")]
    public class HardwareServiceRequest
    {
        public HardwareServiceRequest()
        {
            ReplaceParams = false;
        }


        /// <summary>
        /// Defaults to true, so a request that omits restartFENVIRO still asks for the restart; a
        /// client must send false explicitly to avoid it.
        /// </summary>
        [XmlElement("restartFENVIRO")]
        public bool RestartFENVIRO { get; set; } = true;

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("type")]
        public String Type { get; set; }

        /// <summary>
        /// Keywords and Values are two independent repeated lists, so nothing in this type keeps
        /// their counts equal or pairs them by position.
        /// </summary>
        [XmlElement("keyword")]
        public List<String> Keywords { get; set; }

        [XmlElement("value")]
        public List<String> Values { get; set; }

        /// <summary>
        /// replaceparams and addallreaders are attributes on the hardware_request root, and a
        /// missing attribute reads as false.
        /// </summary>
        [XmlAttribute("replaceparams")]
        public bool ReplaceParams { get; set; }

        [XmlAttribute("addallreaders")]
        public bool AddAllReaders { get; set; }


        [XmlElement("devicetype")]       
        public String DeviceType { get; set; }

        [XmlElement("devicenumber")]
        public int DeviceNumber { get; set; }

        /// <summary>
        /// Each passage is written as a passagename element whose text is the passage name and
        /// whose attributes carry the reader settings.
        /// </summary>
        [XmlElement("passagename")]
        public List<ConnectedPassage> ConnectedPassages { get; set; }

        [XmlElement("basicSettings")]
        public bool BasicSettings { get; set; }

        [XmlElement]
        public String PublicKeyXml { get; set; }
    }

    /// <summary>
    /// Only PassageName is element text. Every other value is an attribute, and the unnamed
    /// XmlAttribute properties use the property name as the attribute name, for example
    /// ConnectedPassageId or hasBluetooth.
    /// </summary>
    public class ConnectedPassage
    {
        [XmlAttribute("passageadd")]
        public bool PassageAdd { get; set; }

        [XmlText]
        public String PassageName { get; set; }

        [XmlAttribute("passageista")]
        public bool PassageIsTA { get; set; }

        [XmlAttribute("readername")]
        public String ReaderName { get; set; }

        [XmlAttribute("readernumber")]
        public int ReaderNumber { get; set; }

        [XmlAttribute("readerinvert")]
        public bool ReaderInvert{ get; set; }

        [XmlAttribute("readerdoor")]
        public int ReaderDoor{ get; set; }

        [XmlAttribute("readerinput")]
        public int ReaderInput{ get; set; }

        /// <summary>
        /// Enum attributes are written as the enum member name, and text that matches no
        /// ReaderDirection or ReaderType member makes deserialization throw.
        /// </summary>
        [XmlAttribute("readerdirection")]
        public ReaderDirection ReaderDirection{ get; set; }

        [XmlAttribute("readertype")]
        public ReaderType ReaderType{ get; set; }

        [XmlAttribute("readeraddress")]
        public int ReaderAddress{ get; set; }

        [XmlAttribute("readerparameter0")]
        public int ReaderParameter0{ get; set; }

        [XmlAttribute("readerparameter1")]
        public int ReaderParameter1{ get; set; }

        [XmlAttribute]
        public int ConnectedPassageId{ get; set; }

        [XmlAttribute]
        public bool hasBluetooth{ get; set; }

        [XmlAttribute]
        public String BluetoothDeviceName{ get; set; }

    }

    [XmlRootAttribute("hardware_fingerprint_response")]
    public class HardwareFingerprintResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        public const int   FingertemplateDoesntExists = -1;
        public const int  FingertemplateAlreadyExists = -2;

        public HardwareFingerprintResponse()
        {
        }

        /// <summary>
        /// This overload only sets Template and leaves Status and Message as the base class
        /// provides them.
        /// </summary>
        public HardwareFingerprintResponse( FingerTemplate template)
        {
            Template = template;
        }

        [XmlElement]
        public int TaskId { get; set; }

        [XmlElement("fingertemplate")]
        public FingerTemplate Template { get; set; }

        [XmlElement]
        public Controller FingerController { get; set; }

        /// <summary>
        /// Each item is a repeated FullFingerControllerData element with no wrapper.
        /// </summary>
        [XmlElement]
        public List<FentevoDataItem> FullFingerControllerData { get; set; }
    }

    [XmlRootAttribute("hardware_response")]
    public class HardwareServiceResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        public HardwareServiceResponse() 
        {
            Status = StatusSuccess;
            Message = "Success";
        }

        //response codes
        public const int StatusSuccess = 0;
        /// <summary>
        /// Failures run from -1 to -20, while the generic StatusError is +1. A check such as Status
        /// &lt; 0 therefore catches StatusReaderNumberIsInUse (-16) but misses StatusError (1).
        /// </summary>
        public const int StatusInvalidSession = -1;
        public const int StatusInvalidReaderType = -2;
        public const int StatusNameEmpty = -3;
        public const int StatusParentControlerWrong = -4;
        public const int StatusInvalidControllerType = -5;
        public const int StatusParentCommunicationWrong = -6;
        public const int StatusInvalidCommunicationType = -7;
        public const int StatusInvalidControllerId = -8;
        public const int StatusInvalidReaderId = -9;
        public const int StatusNoDefaultFingerReader = -10;
        public const int StatusInvalidCommunicationParameters = -11;
        public const int StatusInvalidControllerParameters = -12;
        public const int StatusInvalidReaderParameters = -13;
        public const int StatusConnectionIsBeingUsed = -14;
        public const int StatusControllerAddressIsInUse = -15;
        public const int StatusReaderNumberIsInUse = -16;

        /// <summary>
        /// InsufficientRights and V7ControllerOnV9Comm continue the same negative numbering without
        /// the Status prefix.
        /// </summary>
        public const int InsufficientRights = -17;

        public const int V7ControllerOnV9Comm = -18;

        public const int StatusProtocolAddressInUse = -19;
        public const int StatusFingerEnrollStarted = -20;

        public const int StatusError = 1;

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("commline")]
        public List<Communication> CommLines { get; set; }

        [XmlElement("reader")]
        public List<Reader> Readers { get; set; }

        [XmlElement("parameter")]
        public List<CommunicationParameter> Parameters { get; set; }

        [XmlElement("controllerparam")]
        public List<ControllerParameter> ControllerParameters { get; set; }

        [XmlElement("readerparam")]
        public List<ReaderParameter> ReaderParameters { get; set; }

        [XmlElement("hotelkits")]
        public List<HardwareKits> HotelKits { get; set; }

        /// <summary>
        /// DiscoveredCommLines and DiscoveredControllers are public fields, not properties.
        /// XmlSerializer still writes each item as a repeated element.
        /// </summary>
        [XmlElement("discommline")]
        public List<PelmeRiaDiscoveryCommunicationLine> DiscoveredCommLines;

        [XmlElement("discontroller")]
        public List<PelmeRiaDiscoveryController> DiscoveredControllers;

        /// <summary>
        /// CustomV9CommunicationKey and EncryptionKey are attributes on the root element, named
        /// after the properties.
        /// </summary>
        [XmlAttribute]
        public String CustomV9CommunicationKey { get; set; }

        [XmlAttribute]
        public string EncryptionKey { get; set; }

    }


    [XmlRootAttribute("hardware_controllertypesresponse")]
    public class HardwareServiceControllerTypesResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        public HardwareServiceControllerTypesResponse() 
        {
            // StatusSuccess here comes from ServiceResponseBase, since this type does not derive
            // from HardwareServiceResponse.
            Status = StatusSuccess;
            Message = "Success";
        }


        [XmlElement("devicedescriptor")]
        public List<DeviceDescriptor> SupportedControllerTypes { get; set; }
        
    }


    [XmlRootAttribute("hardware_readertypesresponse")]
    public class HardwareServiceReaderTypesResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        public HardwareServiceReaderTypesResponse() 
        {
            Status = StatusSuccess;
            Message = "Success";
        }


        /// <summary>
        /// Each supported reader type is its own supportedreadertypes element holding the enum
        /// member name.
        /// </summary>
        [XmlElement("supportedreadertypes")]
        public List<ReaderType> SupportedReaderTypes { get; set; }
    }

    [XmlRootAttribute("hardware_devicedefaultparameterlistresponse")]
    public class HardwareServiceDeviceDefaultParametersResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        public HardwareServiceDeviceDefaultParametersResponse() 
        {
            Status = StatusSuccess;
            Message = "Success";
        }


        /// <summary>
        /// The XmlDocument is embedded as raw XML inside devicedefaultparameters, so the default
        /// parameters travel as an untyped tree rather than as typed fields.
        /// </summary>
        [XmlElement("devicedefaultparameters")]
        public XmlDocument DeviceDefaultParameters { get; set; }
    }
}
