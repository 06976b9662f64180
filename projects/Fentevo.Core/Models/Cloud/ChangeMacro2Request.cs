/*
 * Request body naming a controller, a macro, a device control and a slider value, plus the
 * ChangeMacro2Fields entry to change and a TraceMessage.
 */
namespace Fentevo.Models.Cloud;

using global::Fentevo.Domain;
using global::Fentevo.FentevoLib.Definitions;

public class ChangeMacro2Request
{
	public int ControllerId { get; set; }
	public int Macro2Id { get; set; }
	public int SmartDeviceControlId { get; set; }
	public int SliderValue { get; set; }
	public ChangeMacro2Fields FieldToChange { get; set; }
	public TraceMessage TraceMessage { get; set; }
}
