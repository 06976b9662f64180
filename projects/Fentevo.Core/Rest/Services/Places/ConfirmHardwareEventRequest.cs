namespace Fentevo.Rest.Services.Places
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Request message for Fentevo.LCD, for confirm alarm log without keypad in
    /// observer mode.
    /// </summary>
    [XmlRoot]
    public class ConfirmHardwareEventRequest
    {
        /// <summary>
        /// Gets or sets HardwareEventId.
        /// </summary>
        [XmlElement]
        [DataMember]
        public int HardwareEventId { get; set; }

        /// <summary>
        /// Gets or sets AdminID.
        /// </summary>
        [XmlElement]
        [DataMember]
        public int AdminId { get; set; }

        /// <summary>
        /// Gets or sets whether event confirm requires comment.
        /// </summary>
        [XmlElement]
        [DataMember]
        public bool RequiresComment { get; set; }

        /// <summary>
        /// Gets or sets confirm comment.
        /// </summary>
        [XmlElement]
        [DataMember]
        public string ConfirmationComment { get; set; }
    }
}
