/*
 * Request body for a trace entry, holding a time, the reporting ServiceIds value, a message text
 * and a TraceAction.
 */
namespace Fentevo.Models.DTO;

using global::Fentevo.FentevoLib.Definitions;
using System;

public class AddTraceMessageRequest
{
	public DateTime Time { get; set; }
	public ServiceIds ServiceId { get; set; }
	public string Message { get; set; }
	public TraceAction Action { get; set; }
}
