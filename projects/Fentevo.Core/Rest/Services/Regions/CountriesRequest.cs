/*
 * Data contract request that identifies a country by id, name or code. Only the DataMember
 * properties are serialized.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Regions
{
	[DataContract]
	public class CountriesRequest
	{
		[DataMember]
		public int Id { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Code { get; set; }
	}
}
