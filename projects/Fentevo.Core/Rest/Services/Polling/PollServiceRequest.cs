namespace Fentevo.Rest.Services.Polling
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Message describes request for HardwarePollExecuter
    /// </summary>
    [XmlRoot(ElementName = "poll_request")]
    public class PollServiceRequest
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PollServiceRequest"/> class.
        /// </summary>
        public PollServiceRequest()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlElement]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether device information is returned
        /// </summary>
        [XmlElement(ElementName = "deviceinfo")]
        public bool ReturnDeviceInfo { get; set; }

        /// <summary>
        /// Gets or sets PollTime
        /// </summary>
        [XmlElement(ElementName = "polltime")]
        public int PollTime { get; set; }

        /// <summary>
        /// Gets or sets NumberOfEvents
        /// </summary>
        [XmlElement(ElementName = "numberofevents")]
        public int NumberOfEvents { get; set; }

        /// <summary>
        /// Gets or sets ObserverId
        /// </summary>
        [XmlElement]
        public int ObserverId { get; set; }

        /// <summary>
        /// Gets or sets PlaceIds
        /// </summary>
        [XmlArray]
        public List<int> PlaceIds { get; set; }

        /// <summary>
        /// Gets or sets ControllerIds
        /// </summary>
        [XmlArray]
        public List<int> ControllerIds { get; set; }

        #endregion
    }
}
