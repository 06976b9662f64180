/*
 * Paged response of MinimalUser rows; its members carry total and displayed record counts, an echo
 * value and the row array.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;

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
