/*
 * Defines the work task request with id fields and two ints named `length` and `start`. It has no
 * serialization attributes.
 */
namespace Fentevo.Rest.Shared.Requests
{
	public class WorkTasksRequest
	{
		public int workTaskId { get; set; }

		public int tagId { get; set; }

		/// <summary>
		/// The nullable ids stay null when missing, so "not given" can be told apart from 0.
		/// `workTaskId` and `tagId` cannot do that.
		/// </summary>
		public int? subWorkTaskId { get; set; }

		public int? phoneCallId { get; set; }

		public int? userDocumentId { get; set; }

		public int? receivedMailId { get; set; }

		public bool disconectFromPreviusTask { get; set; }

		public int length { get; set; }

		public int start { get; set; }
	}
}
