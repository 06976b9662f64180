namespace Fentevo.Rest.Services.Monitor
{
    using System.Runtime.Serialization;

    using Fentevo.Rest.Shared.Responses;

    using Fentevo.Domain;

    /// <summary>
    /// Message describes API answer for GetMonitorEvents
    /// </summary>
    [DataContract]
    public class MonitorServiceJsonPagedResponse : ServiceResponseBase
    {
        #region Additional status codes

        /// <summary>
        /// In this paged JSON response, -1 means insufficient rights, while MonitorServiceResponse
        /// uses -3 for the same case.
        /// </summary>
        public const int InsufficientRights = -1;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets iTotalRecords
        /// </summary>
        [DataMember]
        public int iTotalRecords { get; set; }

        /// <summary>
        /// Gets or sets iTotalDisplayRecords
        /// </summary>
        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        /// <summary>
        /// Gets or sets sEcho
        /// </summary>
        [DataMember]
        public int sEcho { get; set; }

        /// <summary>
        /// Gets or sets aaData
        /// </summary>
        [DataMember]
        public HardwareEvent[] aaData { get; set; }

        #endregion
    }
}
