/*
 * Paged user list whose field names follow the DataTables server-side format: total and filtered
 * counts, the echoed request counter, and the rows.
 */
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Users
{
	[DataContract]
	public class UsersServiceJsonPagedResponse : ServiceResponseBase
	{
		[DataMember]
		public int iTotalRecords { get; set; }

		[DataMember]
		public int iTotalDisplayRecords { get; set; }

		[DataMember]
		public int sEcho { get; set; }

		[DataMember]
		public MinimalUser[] aaData { get; set; }
	}
}
