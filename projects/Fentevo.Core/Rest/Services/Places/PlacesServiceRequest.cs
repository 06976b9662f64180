namespace Fentevo.Rest.Services.Places
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Domain.Lunch;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API request for GetPlaces and SavePlace
    /// </summary>
    [XmlRoot(ElementName = "places_request")]
    public class PlacesServiceRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlacesServiceRequest"/> class.
        /// </summary>
        public PlacesServiceRequest()
        {
            // Lists are created here so the XML serializer adds the deserialized elements to them;
            // a request sent without these elements yields empty lists, never null.
            this.placeSettings = new List<LunchPlaceSetting>();
            // Callers can iterate PlaceCounters without a null check, even when the client omits
            // every counter element.
            this.PlaceCounters = new List<PlaceCounter>();
            // Same rule for AssemblyPointSettings: an absent element gives an empty list.
            this.AssemblyPointSettings = new List<Setting>();
        }

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement(ElementName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Name of the place
        /// </summary>
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets PlaceType
        /// </summary>
        [XmlElement(ElementName = "type")]
        public PlaceTypes Type { get; set; }

        /// <summary>
        /// Gets or sets Reader - if we have a place of the type PlaceTypes.Reader.
        /// </summary>
        [XmlElement(ElementName = "reader")]
        public int Reader { get; set; }

        /// <summary>
        /// Gets or sets Controller
        /// </summary>
        [XmlElement(ElementName = "controller")]
        public int Controller { get; set; }

        /// <summary>
        /// Gets or sets Communication
        /// </summary>
        [XmlElement(ElementName = "communication")]
        public int Communication { get; set; }

        /// <summary>
        /// Gets or sets AutoOpenId
        /// </summary>
        [XmlElement(ElementName = "autoopen")]
        public int AutoOpenId { get; set; }

        /// <summary>
        /// Gets or sets LocationTag
        /// </summary>
        [XmlElement(ElementName = "locationtag")]
        public string LocationTag { get; set; }

        /// <summary>
        /// Gets or sets CameraUrl
        /// </summary>
        [XmlElement(ElementName = "cameraurl")]
        public string CameraUrl { get; set; }

        /// <summary>
        /// Gets or sets isTimeAttendance
        /// </summary>
        [XmlElement(ElementName = "istimeattendance")]
        public bool isTimeAttendance { get; set; }

        /// <summary>
        /// Gets or sets ParrentId
        /// </summary>
        [XmlElement(ElementName = "parentid")]
        // zbog svih servisa koji su koristili parrent umesto parent
        public int ParrentId { get; set; }

        /// <summary>
        /// Gets or sets removeOnExit
        /// </summary>
        [XmlElement(ElementName = "removeonexit")]
        public bool removeOnExit { get; set; }

        /// <summary>
        /// Gets or sets IsFrontDeskLocation
        /// </summary>
        [XmlElement]
        public bool IsFrontDeskLocation { get; set; }

        /// <summary>
        /// Gets or sets isLunchLocation
        /// </summary>
        [XmlElement]
        public bool isLunchLocation { get; set; }

        /// <summary>
        /// Gets or sets isReservationLocation - If we have operator confirming or rejecting avaliable place.
        /// </summary>
        [XmlElement]
        public bool isReservationLocation { get; set; }

        /// <summary>
        /// Gets or sets placeSettings
        /// </summary>
        [XmlElement]
        public List<LunchPlaceSetting> placeSettings { get; set; }

        /// <summary>
        /// Gets or sets reservationIntervalDuration
        /// </summary>
        [XmlElement]
        public int reservationIntervalDuration { get; set; }

        /// <summary>
        /// Gets or sets reservationMinIntervalCount
        /// </summary>
        [XmlElement]
        public int reservationMinIntervalCount { get; set; }

        /// <summary>
        /// Gets or sets reservationMinTimeBefore
        /// </summary>
        [XmlElement]
        public int reservationMinTimeBefore { get; set; }

        /// <summary>
        /// Gets or sets reservationMaxTimeBefore
        /// </summary>
        [XmlElement]
        public int reservationMaxTimeBefore { get; set; }

        /// <summary>
        /// Gets or sets reservationAction
        /// </summary>
        [XmlElement]
        public int reservationAction { get; set; }

        /// <summary>
        /// Gets or sets isHotelRoom
        /// </summary>
        [XmlElement]
        public bool isHotelRoom { get; set; }

        /// <summary>
        /// Gets or sets IsHotelAdditionalService
        /// </summary>
        [XmlElement]
        public bool IsHotelAdditionalService { get; set; }

        /// <summary>
        /// Gets or sets HotelAdditionalServiceGroupId
        /// </summary>
        [XmlElement]
        public int HotelAdditionalServiceGroupId { get; set; }

        /// <summary>
        /// Gets or sets BLE beacon
        /// </summary>
        [XmlElement]
        public bool HasBluetooth { get; set; }

        /// <summary>
        /// Gets or sets BluetoothDeviceName
        /// </summary>
        [XmlElement]
        public string BluetoothDeviceName { get; set; }

        /// <summary>
        /// Gets or sets BluetoothMACAddress
        /// </summary>
        [XmlElement]
        public string BluetoothMACAddress { get; set; }

        /// <summary>
        /// Gets or sets WiFi Beacon
        /// </summary>
        [XmlElement]
        public bool HasWiFi { get; set; }

        /// <summary>
        /// Gets or sets AllowedSSID
        /// </summary>
        [XmlElement]
        public string AllowedSSID { get; set; }

        /// <summary>
        /// Gets or sets RegionId
        /// </summary>
        [XmlElement]
        public int RegionId { get; set; }

        /// <summary>
        /// Gets or sets Position
        /// </summary>
        [XmlElement]
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets Parking
        /// </summary>
        [XmlElement]
        public bool Parking { get; set; }

        /// <summary>
        /// Gets or sets ProtocolCardRecovery
        /// </summary>
        [XmlElement]
        public bool ProtocolCardRecovery { get; set; }

        /// <summary>
        /// Gets or sets PlaceCode
        /// </summary>
        [XmlElement]
        public string PlaceCode { get; set; }

        /// <summary>
        /// Gets or sets AllowedIntervalDuration
        /// </summary>
        [XmlElement]
        public int AllowedIntervalDuration { get; set; }

        /// <summary>
        /// Gets or sets AllowedIntervalCount
        /// </summary>
        [XmlElement]
        public int AllowedIntervalCount { get; set; }

        /// <summary>
        /// Gets or sets PassageToPlaceId
        /// </summary>
        [XmlElement]
        public int PassageToPlaceId { get; set; }

        /// <summary>
        /// Gets or sets EnableSoftwareCounters
        /// </summary>
        [XmlElement]
        public bool EnableSoftwareCounters { get; set; }

        /// <summary>
        /// Gets or sets EnableGeoLocation
        /// </summary>
        [XmlElement]
        public bool EnableGeoLocation { get; set; }

        /// <summary>
        /// Gets or sets GeoLatitude
        /// </summary>
        [XmlElement]
        public double GeoLatitude { get; set; }

        /// <summary>
        /// Gets or sets GeoLongitude
        /// </summary>
        [XmlElement]
        public double GeoLongitude { get; set; }

        /// <summary>
        /// Gets or sets GeoRadius
        /// </summary>
        [XmlElement]
        public int GeoRadius { get; set; }

        /// <summary>
        /// Gets or sets GeoLocationLicense
        /// </summary>
        [XmlElement]
        public string GeoLocationLicense { get; set; }

        /// <summary>
        /// Gets or sets UnlimitedGeoLocation
        /// </summary>
        [XmlElement]
        public bool UnlimitedGeoLocation { get; set; }

        /// <summary>
        /// Gets or sets DeviceStatusViewId
        /// </summary>
        [XmlElement]
        public int DeviceStatusViewId { get; set; }

        /// <summary>
        /// Gets or sets ExternalAccess
        /// </summary>
        [XmlElement]
        public bool ExternalAccess { get; set; }

        /// <summary>
        /// Gets or sets ExternalLCDMessages
        /// </summary>
        [XmlElement]
        public bool ExternalLCDMessages { get; set; }

        /// <summary>
        /// Gets or sets PlaceCounters
        /// </summary>
        [XmlElement]
        public List<PlaceCounter> PlaceCounters { get; set; }

        /// <summary>
        /// Gets or sets IsAssemblyPoint
        /// </summary>
        [XmlElement]
        public bool IsAssemblyPoint { get; set; }

        /// <summary>
        /// Gets or sets AssemblyPointSettings
        /// </summary>
        [XmlElement]
        public List<Setting> AssemblyPointSettings { get; set; }

        /// <summary>
        /// Gets or sets CameraUsername
        /// </summary>
        [XmlElement]
        public string CameraUsername { get; set; }

        /// <summary>
        /// Gets or sets CameraPassword
        /// </summary>
        [XmlElement]
        public string CameraPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsWorkSchedulable
        /// </summary>
        [XmlElement]
        public bool IsWorkSchedulable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether HasExtendedKMFunctions
        /// </summary>
        /// <remarks>
        /// Setting to allow copying or renaming functions and groups on places
        /// which do not have devices with extended keypad functions.
        /// </remarks>
        [XmlElement]
        public bool HasExtendedKMFunctions { get; set; }
    }
}
