/*
 * Serializable request used by every region operation; each operation reads only some fields, for
 * example AddRegionHoliday uses just Id and HolidayId.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Regions
{
	[DataContract()]
	public class RegionsRequest
	{
		#region Properties

		[DataMember()]
		public int Id { get; set; }
		[DataMember()]
		public int HolidayId { get; set; }
		[DataMember()]
		public int CountryId { get; set; }
		[DataMember()]
		public int TimeZoneId { get; set; }
		[DataMember()]
		public string Name { get; set; }
		[DataMember()]
		public string Language { get; set; }
		#endregion
	}
}
