/*
 * Defines the monitor service's request and response shapes for two serializers at once. The
 * XmlSerializer attributes give element and attribute names for the XML form, while DataMember
 * marks the members the data-contract serializer writes. Because the classes carry [DataContract],
 * that serializer handles only [DataMember] members, so a property with only an Xml attribute is
 * missing from that form. The paged response is a data-contract type only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PelmeRia;
using Fentevo.Application.EventProcessors;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Monitor
{
	/// <summary>
	/// One request type serves many monitor operations. Most fields are optional filters or
	/// settings, and those absent from the XML keep their defaults of 0, false or null.
	/// </summary>
	[XmlRoot("monitor_request")]
    [DataContract]
    public class MonitorServiceRequest
    {
        public MonitorServiceRequest() { }

        [XmlElement("id")]
        public int Id { get; set; }

        /// <summary>
        /// The XML element "place" fills Passage and "passage" fills Passages; the element names,
        /// not the property names, decide which list gets the values.
        /// </summary>
        [XmlElement("place")]
        public List<int> Passage { get; set; }

        [XmlElement("passage")]
        public List<int> Passages { get; set; }

        [XmlElement("functioncode")]
        public int Function { get; set; }

        [XmlElement("macro")]
        public int Macro { get; set; }

        [XmlElement("funcgroup")]
        public int FuncGroup { get; set; }

        [XmlElement("recordlevel")]
        public int RecordLevel { get; set; }

        [XmlElement("sound")]
        public int Sound { get; set; }

        [XmlElement("eventtypeid")]
        public int EventTypeId { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// The "eventid" element is read into Code, not into Id or EventTypeId.
        /// </summary>
        [XmlElement("eventid")]
        public int Code { get; set; }

        [XmlElement("count")]
        public int Count { get; set; }

        [XmlElement("isselected")]
        public bool IsSelected { get; set; }

        [XmlElement("showOnMap")]
        public bool showOnMap { get; set; }

        [XmlElement("ShowInMonitor")]
        public bool ShowInMonitor { get; set; }

        /// <summary>
        /// With no name given, the element takes the property's own name, IsTaEvent.
        /// </summary>
        [XmlElement]
        public bool IsTaEvent { get; set; }

        [XmlElement("showNotification")]
        public bool ShowNotification { get; set; }

        [XmlElement("fromtime")]
        public DateTime FromTime { get; set; }

        [XmlElement("totime")]
        public DateTime ToTime { get; set; }

        [XmlElement("userid")]
        public List<int> UserIds { get; set; }

        /// <summary>
        /// PlaceIds, ControllerIds and Comment are the only request members marked [DataMember], so
        /// only they travel in the data-contract form.
        /// </summary>
        [XmlElement("placeid")]
        [DataMember]
        public List<int> PlaceIds { get; set; }

        [XmlElement("readerid")]
        public List<int> ReaderIds { get; set; }

        [XmlElement("controllerid")]
        [DataMember]
        public List<int> ControllerIds { get; set; }

        [XmlElement("eventtypeiditem")]
        public List<int> EventTypes { get; set; }

        [XmlElement("reset")]
        public bool Reset { get; set; }

        [XmlElement("Silent")]
        public bool Silent { get; set; }

        [XmlElement("SendKeypads")]
        public bool SendKeypads { get; set; }

        [XmlElement("sendall")]
        public bool SendAll { get; set; }

        [XmlElement("groupid")]
        public List<int> GroupIds { get; set; }

        /// <summary>
        /// Offset and Limit are read from attributes of the monitor_request root element rather
        /// than from child elements, as in &lt;monitor_request offset="20" limit="10"&gt;.
        /// </summary>
        [XmlAttribute("offset")]
        public int Offset { get; set; }

        [XmlAttribute("limit")]
        public int Limit { get; set; }

        [XmlElement("emailrecipients")]
        public string emailRecipients { get; set; }

        [XmlElement("betweentimefrom")]
        public int BetweenFromTime { get; set; }

        [XmlElement("betweentimeto")]
        public int BetweenEndTime { get; set; }

        [XmlElement("filterbylistid")]
        public int FilterByListId { get; set; }

        [XmlElement("Comment")]
        [DataMember]
        public string Comment { get; set; }
	}

    [XmlRoot("monitor_response")]
    [DataContract]
    public class MonitorServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Negative status codes for this response. InsufficientRights is -3 here but -1 in
        /// MonitorServiceJsonPagedResponse, so the same meaning has different numbers in the two
        /// types.
        /// </summary>
        public const int StatusPlaceNotConfiguredForPresence = -2;
        public const int InsufficientRights = -3;
        public const int MissingOrInvalidRequestDataPlaceId = -4;
        public const int FailedToResetTrap = -5;

        public MonitorServiceResponse()
        {
            // test holds the time this response was built and is written as the testtime element.
            test = DateTime.Now;
            FirstLastUserEvents = null;
            ControllerStatuses = null;
        }

        [XmlElement("id")]
        public int Id { get; set; }

        [DataMember]
        public List<PresentUser> PresentUsers { get; set; }

        [XmlElement("item")]
        public List<EventType> EventTypes { get; set; }

        [XmlElement("event")]
        [DataMember]
        public List<HardwareEvent> Events { get; set; }

        [XmlElement("testtime")]
        public DateTime test { get; set; }

        [XmlElement("setting")]
        public List<FentevoDataItem> Settings { get; set; }

        [XmlElement("lastuserevents")]
        public List<FirstLastEvent> FirstLastUserEvents { get; set; }

        [XmlElement]
        public List<ControllerStatus> ControllerStatuses { get; set; }

        /// <summary>
        /// TrapStates is left out of the XML form and appears only in the data-contract form, where
        /// PresentUsers and Events are the other members written.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [DataMember]
        public List<ScaleTrapInfo> TrapStates { get; set; }
    }

    /// <summary>
    /// Carries a page of HardwareEvent items with two total counts and an sEcho value, all as data
    /// members.
    /// </summary>
    [DataContract]
    public class MonitorServiceJsonPagedResponse : ServiceResponseBase
    {
        public const int InsufficientRights = -1;

        [DataMember]
        public int iTotalRecords { get; set; }
        [DataMember]
        public int iTotalDisplayRecords { get; set; }
        [DataMember]
        public int sEcho { get; set; }
        [DataMember]
        public HardwareEvent[] aaData { get; set; }
    }
}
