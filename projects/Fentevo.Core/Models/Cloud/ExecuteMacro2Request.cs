/*
 * Request to run a macro by id for a controller and a device control; a trace message is required.
 */
using Fentevo.Domain;

namespace Fentevo.Models.Cloud;

public class ExecuteMacro2Request
{
    public int SmartDeviceControlId { get; set; }
    public int ControllerId { get; set; }

    public int Macro2Id { get; set; }
    public required TraceMessage TraceMessage { get; set; }
}
