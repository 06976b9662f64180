using System.Text.Json;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Models;

// ItFentevo phone event (phone subsystem in tracking application) model object converted to JSON
public class PhoneCallEventInfo
{
    // Phone call UniqueId given to event by paging server
    public long CallId { get; set; }

    // Event may tell us who is agent (hotel reception, alarm center). Agent may pick up 
    public string? AgentNumber { get; set; }

    // Incoming/outgoing call number
    public string? CallerNumber { get; set; }

    // Call type (incoming/outgoing)
    public PhoneCallTypes CallType { get; set; }

    // Agent/slave telephone set status
    public PhoneCallStates CallState { get; set; }

    // Phone call event time
    public required string EventTime { get; set; }
}
