/*
 * Defines the request for work task messages. It has no serialization attributes, so serializers
 * see the lowercase property names as they are.
 */
using System.Collections.Generic;
using Fentevo.Domain.Crm;

namespace Fentevo.Rest.Shared.Requests
{
	public class WorkTaskMessagesRequest
	{
		public int id { get; set; }

		public string message { get; set; }

		public int workTaskId { get; set; }

		public int recordedTimeId { get; set; }

		public RecordedTime recordedTime { get; set; }

		public string subject { get; set; }

		/// <summary>
		/// The `to` and `cc` addresses are plain string lists and can be null when missing.
		/// </summary>
		public List<string> to { get; set; }

		public List<string> cc { get; set; }

		public List<int> attachedFileIds { get; set; }
	}
}
