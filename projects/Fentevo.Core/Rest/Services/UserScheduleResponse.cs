/*
 * Defines the data-contract response that returns a user's work schedules and worktimes as two
 * separate lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services
{
	[DataContract]
	public class UserScheduleResponse : ServiceResponseBase
	{
		#region Properties
		[DataMember]
		public List<WorkSchedule> UserSchedules { get; set; }

		[DataMember]
		public List<Worktime> Worktimes { get; set; }
		#endregion
	}
}
