namespace Fentevo.Rest.Services.Places
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    using PelmeRia;

    /// <summary>
    /// Message describes API answer for GetPlaces and SavePlace
    /// </summary>
    [XmlRoot(ElementName = "places_response")]
    [DataContract]
    public class PlacesServiceResponse : ServiceResponseBase
    {
        #region Additional status for this operation

        /// <summary>
        /// Unlike most responses here, these extra codes are positive, so Status greater than zero
        /// does not mean success for this message; compare against the named constants.
        /// </summary>
        public const int PlaceHaveSubplaces = 1;

        public const int InvalidParent = 2;

        public const int LocationTagExist = 3;

        public const int UnknownPlace = 4;

        public const int UnknownTimetable = 5;

        /// <summary>
        /// The value 6 belongs only to this response; other responses report insufficient rights
        /// with their own negative numbers.
        /// </summary>
        public const int InsufficientRights = 6;

        /// <summary>
        /// Indicates that there is no hotel room in session for getting data
        /// </summary>
        public const int HotelRoomNotPresent = 7;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PlacesServiceResponse"/> class.
        /// </summary>
        public PlacesServiceResponse()
        {
            // Starts in the success state, so handlers change Status and Message only on failure.
            this.Message = "Success";
            this.Status = 0;
            // Places starts empty, so a lookup that finds nothing serializes no item elements
            // rather than a null list.
            this.Places = new List<Place>();
            // Kept non-null for the same reason; Readers, FingerEnrollmentPlaces, PlaceTimeZones
            // and AssemblyPointSettings are not created here and may be null.
            this.AvailableGeoLocationLicenses = new List<LicenseAndLimit>();
        }

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement(ElementName = "id")]
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Places
        /// </summary>
        [XmlElement(ElementName = "item", Type = typeof(Place))]
        [DataMember]
        public List<Place> Places { get; set; }

        /// <summary>
        /// Gets or sets Readers
        /// </summary>
        [XmlElement(ElementName = "reader", Type = typeof(Reader))]
        [DataMember]
        public List<Reader> Readers { get; set; }

        /// <summary>
        /// Gets or sets DefaultFingerEnrollmentPlaceId
        /// </summary>
        [XmlElement(ElementName = "defaultfingerenrollmentplaceid", Type = typeof(int))]
        [DataMember]
        public int DefaultFingerEnrollmentPlaceId { get; set; }

        /// <summary>
        /// Gets or sets FingerEnrollmentPlaces
        /// </summary>
        [XmlElement(ElementName = "fingerenrollmentplace", Type = typeof(FingerEnrollmentPlace))]
        [DataMember]
        public List<FingerEnrollmentPlace> FingerEnrollmentPlaces { get; set; }

        /// <summary>
        /// Gets or sets PlaceTimeZones
        /// </summary>
        [XmlArray]
        [DataMember]
        public List<PlaceTimeZone> PlaceTimeZones { get; set; }

        /// <summary>
        /// Gets or sets AvailableGeoLocationLicenses
        /// </summary>
        [XmlElement]
        [DataMember]
        public List<LicenseAndLimit> AvailableGeoLocationLicenses { get; set; }

        /// <summary>
        /// Gets or sets AssemblyPointSettings
        /// </summary>
        [XmlElement]
        [DataMember]
        public List<Setting> AssemblyPointSettings { get; set; }
    }

    /// <summary>
    /// Information about finger enrollment on certain place
    /// </summary>
    public class FingerEnrollmentPlace
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FingerEnrollmentPlace"/> class.
        /// </summary>
        public FingerEnrollmentPlace()
        {
            // The parameterless constructor is the one the XML serializer uses; these defaults
            // stand whenever the attributes are missing from the input.
            PlaceId = 0;
            PlaceName = string.Empty;
            // With no templatetype attribute, a deserialized entry falls back to this template
            // type rather than the enum's first value.
            TemplateType = FingerTemplateType.AnsiISO19794_2_2005;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FingerEnrollmentPlace"/> class.
        /// </summary>
        /// <param name="placeId">setting PlaceId</param>
        /// <param name="placeName">setting PlaceName</param>
        /// <param name="templateType">setting TemplateType</param>
        public FingerEnrollmentPlace(int placeId, string placeName, FingerTemplateType templateType)
        {
            // The name is stored as given, so a null placeName produces an entry with no placename
            // attribute.
            PlaceId = placeId;
            PlaceName = placeName;
            TemplateType = templateType;
        }

        /// <summary>
        /// Gets or sets PlaceId
        /// </summary>
        [XmlAttribute(AttributeName = "placeid")]
        public int PlaceId { get; set; }

        /// <summary>
        /// Gets or sets PlaceName
        /// </summary>
        [XmlAttribute(AttributeName = "placename")]
        public string PlaceName { get; set; }

        /// <summary>
        /// Gets or sets TemplateType
        /// </summary>
        [XmlAttribute]
        public FingerTemplateType TemplateType { get; set; }
    }

    /// <summary>
    /// PlaceId and TZOffset are written as XML attributes, so each entry is one empty element
    /// inside the PlaceTimeZones array.
    /// </summary>
    public class PlaceTimeZone
    {
        /// <summary>
        /// Gets or sets PlaceId
        /// </summary>
        [XmlAttribute]
        public int PlaceId { get; set; }

        /// <summary>
        /// Gets or sets TZOffset
        /// </summary>
        [XmlAttribute]
        public int TZOffset { get; set; }
    }

    /// <summary>
    /// Model for each license
    /// </summary>
    [DataContract]
    public class LicenseAndLimit
    {
        /// <summary>
        /// Gets or sets ItemLimit
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public int ItemLimit { get; set; }

        /// <summary>
        /// Gets or sets License
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public string License { get; set; }
    }
}
