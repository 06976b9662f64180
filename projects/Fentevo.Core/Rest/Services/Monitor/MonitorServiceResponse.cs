namespace Fentevo.Rest.Services.Monitor
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

    using PelmeRia;

    using Fentevo.Application.EventProcessors;
    using Fentevo.Application.Repositories;
    using Fentevo.Domain;
    using Fentevo.Models;
    using Fentevo.Rest.Shared.Responses;
    using System.Runtime.Serialization;

    /// <summary>
    /// Message describes API answer for GetMonitorEvents
    /// </summary>
    [XmlRoot(ElementName = "monitor_response")]
    [DataContract]
    public class MonitorServiceResponse : ServiceResponseBase
    {
        #region Additional status codes
        /// <summary>
        /// These codes start at -2; handlers pick from these constants rather than reusing values
        /// from other responses.
        /// </summary>
        public const int StatusPlaceNotConfiguredForPresence = -2;

        public const int InsufficientRights = -3;

        public const int MissingOrInvalidRequestDataPlaceId = -4;

        /// <summary>
        /// Reported when a trap reset fails; TrapStates carries trap data only in the data
        /// contract, because it is ignored by the XML serializer.
        /// </summary>
        public const int FailedToResetTrap = -5;
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorServiceResponse"/> class.
        /// </summary>
        public MonitorServiceResponse()
        {
            // test gets the local server clock at construction, so every response carries testtime
            // even when a handler leaves it untouched.
            this.test = DateTime.Now;
            // These lists start null, so the lastuserevents and ControllerStatuses elements are
            // left out of the XML unless a handler fills them.
            this.FirstLastUserEvents = null;
            ControllerStatuses = null;
        }

        #region Properties

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement(ElementName = "id", Type = typeof(int))]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets PresentUsers
        /// </summary>
        [DataMember]
        public List<PresentUser> PresentUsers { get; set; }

        /// <summary>
        /// Gets or sets EventTypes
        /// </summary>
        [XmlElement(ElementName = "item", Type = typeof(EventType), IsNullable = false)]
        public List<EventType> EventTypes { get; set; }

        /// <summary>
        /// Gets or sets Events
        /// </summary>
        [XmlElement(ElementName = "event", Type = typeof(HardwareEvent), IsNullable = false)]
        [DataMember]
        public List<HardwareEvent> Events { get; set; }

        /// <summary>
        /// Gets or sets test
        /// </summary>
        [XmlElement(ElementName = "testtime", Type = typeof(DateTime))]
        public DateTime test { get; set; }

        /// <summary>
        /// Gets or sets Settings
        /// </summary>
        [XmlElement(ElementName = "setting", Type = typeof(FentevoDataItem), IsNullable = false)]
        public List<FentevoDataItem> Settings { get; set; }

        /// <summary>
        /// Gets or sets FirstLastUserEvents
        /// </summary>
        [XmlElement(ElementName = "lastuserevents", Type = typeof(FirstLastEvent), IsNullable = false)]
        public List<FirstLastEvent> FirstLastUserEvents { get; set; }

        /// <summary>
        /// Gets or sets ControllerStatuses
        /// </summary>
        [XmlElement(IsNullable = false)]
        public List<ControllerStatusModel> ControllerStatuses { get; set; }

        /// <summary>
        /// Gets or sets TrapStates
        /// </summary>
        [XmlIgnore]
        [DataMember]
        public List<ScaleTrapInfo> TrapStates { get; set; }

        #endregion
    }
}
