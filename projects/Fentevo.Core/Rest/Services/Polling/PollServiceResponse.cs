namespace Fentevo.Rest.Services.Polling
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;
    using System.Xml.Serialization;

    using Fentevo.Domain;
    using Fentevo.Models;
    using Fentevo.Rest.Shared.Responses;

    using PelmeRia.Manager;

    /// <summary>
    /// Message describes answer for HardwarePollExecuter
    /// </summary>
    [DataContract]
    [XmlRoot(ElementName = "poll_response")]
    public class PollServiceResponse : ServiceResponseBase, IServiceResponse
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PollServiceResponse"/> class. 
        /// </summary>
        public PollServiceResponse()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets ObserverId
        /// </summary>
        [DataMember]
        [XmlElement]
        public int ObserverId { get; set; }

        /// <summary>
        /// Gets or sets HardwareEvents.
        /// </summary>
        [JsonIgnore]
        [XmlArray(ElementName = "HardwareEvents", IsNullable = false)]
        public List<HardwareEvent> HardwareEvents { get; set; }

        /// <summary>
        /// Gets or sets DeviceStatuses
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "devicestatus", Type = typeof(FentevoDeviceStatus), IsNullable = false)]
        public List<FentevoDeviceStatus> DeviceStatuses { get; set; }

        /// <summary>
        /// Gets or sets Background Task Settings List.
        /// </summary>
        [JsonIgnore]
        [XmlElement(ElementName = "task", Type = typeof(BackgroundTaskInfo), IsNullable = false)]
        public List<BackgroundTaskInfo> Tasks { get; set; }

        #endregion
    }
}
