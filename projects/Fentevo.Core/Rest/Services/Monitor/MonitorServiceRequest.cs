namespace Fentevo.Rest.Services.Monitor
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API request for MonitorServiceClient
    /// </summary>
    [XmlRoot(ElementName = "monitor_request")]
    [DataContract]
    public class MonitorServiceRequest
    {
        /// <summary>
        /// This member is outside the Properties region and has no DataMember, so the data contract
        /// skips it; it travels only in the XML form and defaults to false.
        /// </summary>
        [XmlElement]
        public bool SendToAllProtocolReaders { get; set; } = false;

        #region Properties
        
        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement(ElementName = "id", Type = typeof(int))]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Passage
        /// </summary>
        [XmlElement(ElementName = "place")]
        public List<int> Passage { get; set; }

        /// <summary>
        /// Gets or sets Passages
        /// </summary>
        [XmlElement(ElementName = "passage")]
        public List<int> Passages { get; set; }

        /// <summary>
        /// Gets or sets Function
        /// </summary>
        [XmlElement(ElementName = "functioncode", Type = typeof(int))]
        public int Function { get; set; }

        /// <summary>
        /// Gets or sets Macro
        /// </summary>
        [XmlElement(ElementName = "macro", Type = typeof(int))]
        public int Macro { get; set; }

        /// <summary>
        /// Gets or sets FuncGroup
        /// </summary>
        [XmlElement(ElementName = "funcgroup", Type = typeof(int))]
        public int FuncGroup { get; set; }

        /// <summary>
        /// Gets or sets RecordLevel
        /// </summary>
        [XmlElement(ElementName = "recordlevel", Type = typeof(int))]
        public int RecordLevel { get; set; }

        /// <summary>
        /// Gets or sets Sound
        /// </summary>
        [XmlElement(ElementName = "sound", Type = typeof(int))]
        public int Sound { get; set; }

        /// <summary>
        /// Gets or sets EventTypeId
        /// </summary>
        [XmlElement(ElementName = "eventtypeid", Type = typeof(int))]
        public int EventTypeId { get; set; }

        /// <summary>
        /// Gets or sets Name
        /// </summary>
        [XmlElement(ElementName = "name", Type = typeof(string))]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Code
        /// </summary>
        [XmlElement(ElementName = "eventid", Type = typeof(int))]
        public int Code { get; set; }

        /// <summary>
        /// Gets or sets Count
        /// </summary>
        [XmlElement(ElementName = "count", Type = typeof(int))]
        public int Count { get; set; }

        /// <summary>
        /// Gets or sets IsSelected
        /// </summary>
        [XmlElement(ElementName = "isselected", Type = typeof(bool))]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets showOnMap
        /// </summary>
        [XmlElement(ElementName = "showOnMap", Type = typeof(bool))]
        public bool showOnMap { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ShowInMonitor
        /// </summary>
        [XmlElement]
        public bool ShowInMonitor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsTaEvent
        /// </summary>
        [XmlElement]
        public bool IsTaEvent { get; set; }

        /// <summary>
        /// Gets or sets ShowNotification
        /// </summary>
        [XmlElement(ElementName = "showNotification", Type = typeof(bool))]
        public bool ShowNotification { get; set; }
        
        /// <summary>
        /// Gets or sets Start time
        /// </summary>
        [XmlElement(ElementName = "fromtime", Type = typeof(DateTime))]
        public DateTime FromTime { get; set; }

        /// <summary>
        /// Gets or sets End time
        /// </summary>
        [XmlElement(ElementName = "totime", Type = typeof(DateTime))]
        public DateTime ToTime { get; set; }

        /// <summary>
        /// Gets or sets UserIds
        /// </summary>
        [XmlElement(ElementName = "userid")]
        public List<int> UserIds { get; set; }

        /// <summary>
        /// Gets or sets Places
        /// </summary>
        [XmlElement(ElementName = "placeid")]
        [DataMember]
        public List<int> PlaceIds { get; set; }

        /// <summary>
        /// Gets or sets Readers
        /// </summary>
        [XmlElement(ElementName = "readerid")]
        public List<int> ReaderIds { get; set; }

        /// <summary>
        /// Gets or sets Controllers
        /// </summary>
        [XmlElement(ElementName = "controllerid")]
        [DataMember]
        public List<int> ControllerIds { get; set; }

        /// <summary>
        /// Gets or sets EventTypes
        /// </summary>
        [XmlElement(ElementName = "eventtypeiditem")]
        public List<int> EventTypes { get; set; }

        /// <summary>
        /// Gets or sets Reset
        /// </summary>
        [XmlElement(ElementName = "reset", Type = typeof(bool))]
        public bool Reset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Silent
        /// </summary>
        [XmlElement]
        public bool Silent { get; set; }

        /// <summary>
        /// Gets or sets a value whether KMs should be scanned for new events (used only for merged events request)
        /// </summary>
        [XmlElement]
        public bool SendKeypads { get; set; }

        /// <summary>
        /// Gets or sets SendAll
        /// </summary>
        [XmlElement(ElementName = "sendall", Type = typeof(bool))]
        public bool SendAll { get; set; }

        /// <summary>
        /// Gets or sets Groups
        /// </summary>
        [XmlElement(ElementName = "groupid")]
        public List<int> GroupIds { get; set; }

        /// <summary>
        /// Gets or sets Offset
        /// </summary>
        [XmlAttribute(AttributeName = "offset", DataType = "int")]
        public int Offset { get; set; }

        /// <summary>
        /// Gets or sets Limit
        /// </summary>
        [XmlAttribute(AttributeName = "limit", DataType = "int")]
        public int Limit { get; set; }

        /// <summary>
        /// Gets or sets emailRecipients
        /// </summary>
        [XmlElement(ElementName = "emailrecipients", Type = typeof(string))]
        public string emailRecipients { get; set; }

        /// <summary>
        /// Gets or sets BetweenFromTime
        /// </summary>
        [XmlElement(ElementName = "betweentimefrom", Type = typeof(int))]
        public int BetweenFromTime { get; set; }

        /// <summary>
        /// Gets or sets BetweenEndTime
        /// </summary>
        [XmlElement(ElementName = "betweentimeto", Type = typeof(int))]
        public int BetweenEndTime { get; set; }

        /// <summary>
        /// Gets or sets FilterByListId
        /// </summary>
        [XmlElement(ElementName = "filterbylistid", Type = typeof(int))]
        public int FilterByListId { get; set; }

        /// <summary>
        /// Gets or sets Comment
        /// </summary>
        [XmlElement]
        [DataMember]
        public string Comment { get; set; }

        #endregion
    }
}
