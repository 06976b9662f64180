/*
 * Data contract response returning a country id and a list of countries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Regions
{
	[DataContract]
	public class CountriesResponse : ServiceResponseBase
	{
		/// <summary>
		/// These are the same eight codes, -2 through -9, that RegionsResponse defines, so a status
		/// number means the same thing on both regions responses.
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
		public int CountryId { get;set; }
		[DataMember]
		public System.Collections.Generic.List<Country> Countries { get; set; }
	}
}
