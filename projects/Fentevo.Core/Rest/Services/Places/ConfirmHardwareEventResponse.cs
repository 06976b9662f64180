namespace Fentevo.Rest.Services.Places
{
    using System.Xml.Serialization;

    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Response message for Fentevo.LCD, for confirm alarm log without keypad in
    /// observer mode.
    /// </summary>
    [XmlRoot]
    public class ConfirmHardwareEventResponse : ServiceResponseBase
    {
        #region Additional status code for this operations

        /// <summary>
        /// This code is negative while PlacesServiceResponse uses positive codes, so a check for
        /// failure must compare exact values rather than the sign.
        /// </summary>
        public const int HardwareEventNotConfirmed = -4;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmHardwareEventResponse"/> class.
        /// </summary>
        public ConfirmHardwareEventResponse()
        {
            // Defaults to success; the handler must set HardwareEventNotConfirmed explicitly when
            // the confirmation does not go through.
            Status = 0;
            // Keep this text matching the other responses that start from the same success state.
            Message = "Success";
        }

        /// <summary>
        /// Gets or sets HardwareEventId.
        /// </summary>
        [XmlElement]
        public int HardwareEventId { get; set; }

        /// <summary>
        /// Gets or sets ConfirmationComment.
        /// </summary>
        public string ConfirmationComment { get; set; }
    }
}
