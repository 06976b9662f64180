/*
 * Defines the data-contract request for work schedules: a place id, a date range, and the
 * schedules to send.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services
{
	[DataContract]
	public class WorkScheduleRequest
	{
		#region Properties

		[DataMember]
		public int PlaceId { get; set; }

		/// <summary>
		/// Non-nullable dates read as `DateTime.MinValue` when missing.
		/// </summary>
		[DataMember]
		public DateTime DateFrom { get; set; }

		[DataMember]
		public DateTime DateTo { get; set; }

		[DataMember]
		public List<WorkSchedule> WorkSchedules { get; set; }

		#endregion
	}
}
