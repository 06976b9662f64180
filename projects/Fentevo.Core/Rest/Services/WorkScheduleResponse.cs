/*
 * Defines the data-contract response that returns users, work schedules and worktimes as three
 * separate lists. They are tied together only by the data inside each item.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Models;

namespace Fentevo.Rest.Services
{
	[DataContract]
	public class WorkScheduleResponse : ServiceResponseBase
	{
		#region Properties

		[DataMember]
		public List<WorkScheduleUserInfo> Users { get; set; }		

		[DataMember]
		public List<WorkSchedule> WorkSchedules { get; set; }

		[DataMember]
		public List<Worktime> Worktimes { get; set; }

		#endregion
	}
}
