using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Regions
{
	/// <summary>
	/// Contains items used in the return for countries service.
	/// </summary>
	[DataContract]
	public class CountriesResponse : ServiceResponseBase
	{
		/// <summary>
		/// Gets/sets the country ID selected
		/// </summary>
		[DataMember]
		public int CountryId { get; set; }

		/// <summary>
		/// Gets/sets the list of countries
		/// </summary>
		[DataMember]
		public List<Country> Countries { get; set; }

		/// <summary>
		/// Defines response status as "session is not valid".
		/// </summary>
		public const int StatusInvalidSession = -1;

		/// <summary>
		/// Insufficient rights.
		/// </summary>
		public const int StatusInsufficientRights = -2;

		/// <summary>
		/// Regions are disabled.
		/// </summary>
		public const int StatusDisabledRegions = -3;

		/// <summary>
		/// Region is in use.
		/// </summary>
		public const int StatusRegionInUse = -4;

		/// <summary>
		/// Missing region.
		/// </summary>
		public const int StatusMissingRegion = -5;

		/// <summary>
		/// Missing country.
		/// </summary>
		public const int StatusMissingCountry = -6;

		/// <summary>
		/// Missing holiday.
		/// </summary>
		public const int StatusMissingHoliday = -7;

		/// <summary>
		/// Missing time zone.
		/// </summary>
		public const int StatusMissingTimeZone = -8;

		/// <summary>
		/// Region is in use due to a time zone.
		/// </summary>
		public const int StatusTimeZoneInUse = -9;
	}
}
