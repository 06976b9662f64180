/*
 * Request body pairing an Id and a ChangeMacro2Fields entry with a PausePulseTimer value held as a
 * double.
 */
namespace Fentevo.Models.DTO;

using global::Fentevo.FentevoLib.Definitions;

public class EditPausePulseTimerRequest
{
	public int Id { get; set; }
	public ChangeMacro2Fields ChangeMacro2Field { get; set; }
	public double PausePulseTimer { get; set; }
}
