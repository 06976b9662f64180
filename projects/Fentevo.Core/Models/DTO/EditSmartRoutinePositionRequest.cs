/*
 * Request body holding a list of Id and Position pairs for smart routines. Unlike the device
 * control variant, it has no required members.
 */
namespace Fentevo.Models.DTO;

using System.Collections.Generic;

public class EditSmartRoutinePositionRequest
{
	public List<EditSmartRoutinePosition> EditSmartRoutinePositions { get; set; }
}

public class EditSmartRoutinePosition
{
	public int Id { get; set; }
	public int Position { get; set; }
}
