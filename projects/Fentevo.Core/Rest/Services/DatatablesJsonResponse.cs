/*
 * Defines the JSON result for a table endpoint: two record counts, an echo number, and `aaData`, a
 * list of rows in which each row is a list of string cells.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Runtime.Serialization;

using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services
{
	[DataContract]
	public class DatatablesJsonResponse : ServiceResponseBase
	{
		#region Properties

		[DataMember]
		public int iTotalRecords { get; set; }

		[DataMember]
		public int iTotalDisplayRecords { get; set; }

		[DataMember]
		public long sEcho { get; set; }

		/// <summary>
		/// Only `aaData` fixes its JSON name for System.Text.Json. The other properties follow
		/// whatever naming policy the serializer is set up with.
		/// </summary>
		[DataMember]
		[JsonPropertyName("aaData")]
		public List<List<string>> aaData { get; set; }

		#endregion
	}
}
