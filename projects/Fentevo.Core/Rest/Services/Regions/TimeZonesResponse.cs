namespace Fentevo.Rest.Services.Regions
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;

    /// <summary>
    /// Message describes API answer for GetTimeZones and SaveTimeZone
    /// </summary>
    public class TimeZonesResponse : ServiceResponseBase
    {
        #region Additional status codes

        /// <summary>
        /// Status codes are negative and local to this response type; the same number can mean
        /// something else on another response, so clients must read them against this class.
        /// </summary>
        public const int StatusInsufficientRights = -2;

        public const int StatusDisabledRegions = -3;

        public const int StatusRegionInUse = -4;

        public const int StatusMissingRegion = -5;

        public const int StatusMissingCountry = -6;

        public const int StatusMissingHoliday = -7;

        public const int StatusMissingTimeZone = -8;

        /// <summary>
        /// Keep these values stable once published, since callers compare the returned Status
        /// against the literal numbers.
        /// </summary>
        public const int StatusTimeZoneInUse = -9;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets TimeZoneId
        /// </summary>
        [DataMember]
        public int TimeZoneId { get; set; }

        /// <summary>
        /// Gets or sets TimeZones
        /// </summary>
        [DataMember]
        public List<TimeZone> TimeZones { get; set; }

        #endregion
    }
}
