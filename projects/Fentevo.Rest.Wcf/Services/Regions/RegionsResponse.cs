/*
 * Reply for every RegionsService operation: a status code, the id of the region touched and, after
 * a successful change, the full region and region-holiday lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Regions
{
	[DataContract()]
	public class RegionsResponse : ServiceResponseBase
	{
		#region Status

		/// <summary>
		/// Error codes are negative; the service treats any non-zero Status as an error and returns
		/// it early.
		/// </summary>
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
		public int RegionId { get; set; }
		[DataMember()]
		public List<Region> Regions { get; set; }
		[DataMember()]
		public List<RegionHoliday> RegionHolidays { get; set; }
		#endregion
	}
}
