/*
 * Data contract request that selects a region together with holiday, country and time zone ids,
 * plus a name and a language string.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Regions
{
	[DataContract]
	public class RegionsRequest
	{
		[DataMember]
		public int Id { get; set; }
        [DataMember]
        public int HolidayId { get; set; }
		[DataMember]
		public int CountryId { get; set; }
		[DataMember]
		public int TimeZoneId { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Language { get; set; }
	}
}
