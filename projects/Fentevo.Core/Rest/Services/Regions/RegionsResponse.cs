/*
 * Data contract response returning a region id, a list of regions and the region holidays.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Regions
{
	[DataContract]
	public class RegionsResponse : ServiceResponseBase
	{
		/// <summary>
		/// These codes match CountriesResponse value for value. Changing one set without the other
		/// would make the same number mean different things on the two types.
		/// </summary>
		public const int StatusInsufficientRights = -2;
		public const int StatusDisabledRegions = -3;
		public const int StatusRegionInUse = -4;
		public const int StatusMissingRegion = -5;
		public const int StatusMissingCountry = -6;
		public const int StatusMissingHoliday = -7;
		public const int StatusMissingTimeZone = -8;
		public const int StatusTimeZoneInUse = -9;
		
		[DataMember]
		public int RegionId { get;set; }
		[DataMember]
		public List<Region> Regions { get; set; }
		[DataMember]
		public List<RegionHoliday> RegionHolidays { get; set; }
	}
}
