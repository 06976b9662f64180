/*
 * Reply for time-zone calls: a status code using the same negative values as RegionsResponse, the
 * id affected and a list of domain TimeZone objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Regions
{
    public class TimeZonesResponse : ServiceResponseBase
    {
		#region Status

		public const int StatusInvalidSession = -1;
		public const int StatusInsufficientRights = -2;
		public const int StatusDisabledRegions = -3;
		public const int StatusRegionInUse = -4;
		public const int StatusMissingRegion = -5;
		public const int StatusMissingCountry = -6;
		public const int StatusMissingHoliday = -7;
		public const int StatusMissingTimeZone = -8;
		public const int StatusTimeZoneInUse = -9;

		#endregion

		#region Properties

		[DataMember()]
		public int TimeZoneId { get; set; }
		/// <summary>
		/// Domain.TimeZone is spelled out to keep it apart from System.TimeZone, which the using
		/// System directive brings into scope.
		/// </summary>
		[DataMember()]
		public List<Domain.TimeZone> TimeZones { get; set; }
        #endregion
    }
}
