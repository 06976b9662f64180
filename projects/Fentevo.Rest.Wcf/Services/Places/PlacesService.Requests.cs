/*
 * Defines the XML and data-contract shapes exchanged by the places service. The request carries
 * every editable setting of a place. The responses return place lists, readers, fingerprint
 * enrollment places, time-zone offsets, geolocation licenses and assembly-point settings. The
 * request uses XmlSerializer attributes only, while PlacesServiceResponse and LicenseAndLimit also
 * carry DataContract attributes for either serializer. Constructors create some lists so they
 * start empty; the remaining lists stay null until assigned.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.Lunch;
using PelmeRia;

namespace Fentevo.Rest.Services.Places
{
    [XmlRoot("places_request")]
    public class PlacesServiceRequest
    {
        /// <summary>
        /// The three lists are created here so a request that omits those elements still carries
        /// empty lists rather than null.
        /// </summary>
        public PlacesServiceRequest()
        {
            this.placeSettings = new List<LunchPlaceSetting>();
            this.PlaceCounters = new List<Domain.PlaceCounter>();
            this.AssemblyPointSettings = new List<Domain.Setting>();
        }

        /// <summary>
        /// Elements with an explicit name use lowercase tags, while the later [XmlElement()]
        /// members take the property name itself as the tag, for example IsFrontDeskLocation or
        /// placeSettings.
        /// </summary>
        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("type")]
        public PlaceTypes Type { get; set; }

        [XmlElement("reader")]
        public int Reader { get; set; }

        [XmlElement("controller")]
        public int Controller { get; set; }

        [XmlElement("communication")]
        public int Communication { get; set; }

        [XmlElement("autoopen")]
        public int AutoOpenId { get; set; }

        [XmlElement("locationtag")]
        public string LocationTag { get; set; }

        [XmlElement("cameraurl")]
        public string CameraUrl { get; set; }

        [XmlElement("istimeattendance")]
        public bool isTimeAttendance { get; set; }

        /// <summary>
        /// The property is spelled ParrentId but its XML tag is parentid, so renaming the property
        /// leaves the wire format unchanged, while changing the tag breaks it.
        /// </summary>
        [XmlElement("parentid")]
        public int ParrentId { get; set; }

        [XmlElement("removeonexit")]
        public bool removeOnExit { get; set; }

        [XmlElement()]
        public bool IsFrontDeskLocation { get; set; }

        [XmlElement()]
        public bool isLunchLocation { get; set; }

        [XmlElement()]
        public bool isReservationLocation { get; set; }

        /// <summary>
        /// A list marked with XmlElement has no wrapper element: each setting appears as its own
        /// repeated placeSettings element directly under the root.
        /// </summary>
        [XmlElement()]
        public List<LunchPlaceSetting> placeSettings { get; set; }

        [XmlElement()]
        public int reservationIntervalDuration { get; set; }

        [XmlElement()]
        public int reservationMinIntervalCount { get; set; }

        [XmlElement()]
        public int reservationMinTimeBefore { get; set; }

        [XmlElement()]
        public int reservationMaxTimeBefore { get; set; }

        [XmlElement()]
        public int reservationAction { get; set; }

        [XmlElement()]
        public bool isHotelRoom { get; set; }

        [XmlElement()]
        public bool IsHotelAdditionalService { get; set; }

        [XmlElement()]
        public int HotelAdditionalServiceGroupId { get; set; }

        [XmlElement()]
        public bool HasBluetooth { get; set; }

        [XmlElement()]
        public string BluetoothDeviceName { get; set; }

        [XmlElement()]
        public string BluetoothMACAddress { get; set; }


        [XmlElement()]
        public bool HasWiFi { get; set; }

        [XmlElement()]
        public string AllowedSSID { get; set; }

        [XmlElement()]
        public int RegionId { get; set; }

        [XmlElement()]
        public int Position { get; set; }

        [XmlElement()]
        public bool Parking { get; set; }

        [XmlElement()]
        public bool ProtocolCardRecovery { get; set; }

        [XmlElement()]
        public string PlaceCode { get; set; }

        [XmlElement()]
        public int AllowedIntervalDuration { get; set; }

        [XmlElement()]
        public int AllowedIntervalCount { get; set; }

        [XmlElement()]
        public int PassageToPlaceId { get; set; }

        [XmlElement()]
        public bool EnableSoftwareCounters { get; set; }

        [XmlElement()]
        public bool EnableGeoLocation { get; set; }

        [XmlElement()]
        public double GeoLatitude { get; set; }

        [XmlElement()]
        public double GeoLongitude { get; set; }

        [XmlElement()]
        public int GeoRadius { get; set; }

        [XmlElement()]
        public String GeoLocationLicense { get; set; }

        [XmlElement()]
        public bool UnlimitedGeoLocation { get; set; }

        [XmlElement()]
        public int DeviceStatusViewId { get; set; }

        [XmlElement()]
        public bool ExternalAccess { get; set; }

        [XmlElement()]
        public bool ExternalLCDMessages { get; set; }

        [XmlElement()]
        public List<PlaceCounter> PlaceCounters { get; set; }
        [XmlElement()]
        public bool IsAssemblyPoint { get; set; }
        [XmlElement()]
        public List<Setting> AssemblyPointSettings { get; set; }
    }

    /// <summary>
    /// It has no XmlRoot or data-contract attributes, so its XML root takes the class name; Places
    /// starts as an empty list.
    /// </summary>
    public class LunchPlacesResponse : ServiceResponseBase
    {
        public LunchPlacesResponse()
        {
            Places = new List<Place>();
        }
        public List<Place> Places { get; set; }
    }

    [XmlRoot("places_response")]
    [System.Runtime.Serialization.DataContract]
    public class PlacesServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// These are values for the inherited Status field; the constructor sets Status to 0 with
        /// the message Success, so 0 means success and these codes mark failures.
        /// </summary>
        public const int PlaceHaveSubplaces = 1;
        public const int InvalidParent = 2;
        public const int LocationTagExist = 3;
        public const int UnknownPlace = 4;
        public const int UnknownTimetable = 5;
        public const int InsufficientRights = 6;
        public const int HotelRoomNotPresent = 7;

        /// <summary>
        /// Only Places and AvailableGeoLocationLicenses are created here; Readers,
        /// FingerEnrollmentPlaces, PlaceTimeZones and AssemblyPointSettings stay null until a
        /// caller assigns them.
        /// </summary>
        public PlacesServiceResponse()
        {
            this.Message = "Success";
            this.Status = 0;
            this.Places = new List<Place>();
            this.AvailableGeoLocationLicenses = new List<LicenseAndLimit>();
        }

        [XmlElement("id")]
        [System.Runtime.Serialization.DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Each place is written as a repeated item element with no wrapper; under DataContract
        /// serialization the member name Places is used instead.
        /// </summary>
        [XmlElement("item")]
        [System.Runtime.Serialization.DataMember]
        public List<Place> Places { get; set; }

        [XmlElement("reader")]
        [System.Runtime.Serialization.DataMember]
        public List<Reader> Readers { get; set; }

        [XmlElement("defaultfingerenrollmentplaceid")]
        [System.Runtime.Serialization.DataMember]
        public int DefaultFingerEnrollmentPlaceId { get; set; }

        [XmlElement("fingerenrollmentplace")]
        [System.Runtime.Serialization.DataMember]
        public List<FingerEnrollmentPlace> FingerEnrollmentPlaces { get; set; }

        /// <summary>
        /// XmlArray, unlike the XmlElement lists, wraps the entries in one PlaceTimeZones container
        /// element.
        /// </summary>
        [XmlArray]
        [System.Runtime.Serialization.DataMember]
        public List<PlaceTimeZone> PlaceTimeZones { get; set; }


        [XmlElement()]
        [System.Runtime.Serialization.DataMember]
        public List<LicenseAndLimit> AvailableGeoLocationLicenses { get; set; }
        [XmlElement()]
        [System.Runtime.Serialization.DataMember]
        public List<Setting> AssemblyPointSettings { get; set; }
    }

    /// <summary>
    /// It has no data-contract attributes, and every value is written as an attribute of its
    /// element.
    /// </summary>
    public class FingerEnrollmentPlace
    {
        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances, with defaults of id
        /// 0, an empty name and the Nitgen template type.
        /// </summary>
        public FingerEnrollmentPlace()
        {
            PlaceId = 0;
            PlaceName = String.Empty;
            TemplateType = FingerTemplateType.Nitgen;
        }

        public FingerEnrollmentPlace(int placeId, string placeName, FingerTemplateType templateType)
        {
            PlaceId = placeId;
            PlaceName = placeName;
            TemplateType = templateType;
        }

        [System.Xml.Serialization.XmlAttribute("placeid")]
        public int PlaceId { get; set; }

        [System.Xml.Serialization.XmlAttribute("placename")]
        public String PlaceName { get; set; }

        /// <summary>
        /// With no name given, the attribute is called TemplateType and holds the enum member's
        /// name.
        /// </summary>
        [XmlAttribute]
        public FingerTemplateType TemplateType { get; set; }
    }

    /// <summary>
    /// Both values are written as attributes; XmlSerializer uses the explicit empty constructor.
    /// </summary>
    public class PlaceTimeZone
    {
        [XmlAttribute]
        public int PlaceId { get; set; }

        [XmlAttribute]
        public int TZOffset { get; set; }
        public PlaceTimeZone() { }
    }

    /// <summary>
    /// Pairs a license string with an item limit; both are XML attributes and data members, so
    /// either serializer carries them.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class LicenseAndLimit
    {
        [XmlAttribute]
        [System.Runtime.Serialization.DataMember]
        public int ItemLimit { get; set; }

        [XmlAttribute]
        [System.Runtime.Serialization.DataMember]
        public String License { get; set; }
    }
}
