namespace Fentevo.Rest.Services.Regions
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Contains items used in the request of countries service.
	/// </summary>
	[DataContract]
	public class CountriesRequest
	{
		/// <summary>
		/// Gets/sets the country ID to handle
		/// </summary>
		[DataMember]
		public int Id { get; set; }

		/// <summary>
		/// Gets/sets the country name
		/// </summary>
		[DataMember]
		public string Name { get; set; }
	}
}
