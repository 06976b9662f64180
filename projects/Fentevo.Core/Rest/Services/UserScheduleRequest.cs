/*
 * Defines the data-contract request for one user's schedule over a date range.
 */
using System;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services
{
	[DataContract]
	public class UserScheduleRequest
	{
		#region Properties

		[DataMember]
		public int UserId { get; set; }

		/// <summary>
		/// Both dates are non-nullable. A missing member reads as `DateTime.MinValue`.
		/// </summary>
		[DataMember]
		public DateTime DateFrom { get; set; }

		[DataMember]
		public DateTime DateTo { get; set; }

		#endregion
	}
}
