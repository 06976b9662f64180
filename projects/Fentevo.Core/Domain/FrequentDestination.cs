/*
 * Saved destination template holding an address, title, purpose, company and country code.
 */
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class FrequentDestination : FentevoObject
	{
		[Property]
		[DataMember]
        public string Address { get; set; }

		[Property]
		[DataMember]
		public string DestinationTitle { get; set; }
		[Property]
		[DataMember]
		public int? TravelPurposeId { get; set; }
		[Property]
		[DataMember]
		public string Purpose { get; set; }
		[Property]
		[DataMember]
		public int CompanyId { get; set; }
		[Property]
		[DataMember]
		public string CountryCode { get; set; }

		/// <summary>
		/// The two name fields have no [Property] mark and travel only in the data contract next to
		/// TravelPurposeId and CompanyId.
		/// </summary>
		[DataMember]
        public string TravelPurposeName { get; set; }
		
		[DataMember]
		public string CompanyName { get; set; }
	}
}
