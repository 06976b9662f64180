namespace Fentevo.Rest.Services.Places
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API request for device status view.
    /// </summary>
    [DataContract]
    public class DeviceStatusViewRequest
    {
        /// <summary>
        /// Gets or sets DeviceStatusView
        /// </summary>
        [DataMember]
        public DeviceStatusView DeviceStatusView { get; set; }
    }

    /// <summary>
    /// Message describes API answer for device status view.
    /// </summary>
    [DataContract]
    public class DeviceStatusViewResponse : ServiceResponseBase
    {
        #region Additional status code for this operations

        /// <summary>
        /// Overwrites default status
        /// </summary>
        public const int StatusNoLicense = -1;

        /// <summary>
        /// Overwrites default status
        /// </summary>
        public const int StatusInvalidSession = -2;

        /// <summary>
        /// Overwrites default status
        /// </summary>
        public const int StatusInsufficientRights = -3;

        #endregion

        /// <summary>
        /// Gets or sets DeviceStatusViews
        /// </summary>
        [DataMember]
        public List<DeviceStatusView> DeviceStatusViews { get; set; }
    }
}
