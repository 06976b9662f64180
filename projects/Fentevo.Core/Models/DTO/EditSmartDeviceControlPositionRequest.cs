/*
 * Request body holding Id and Position pairs for smart device controls, plus an IsCarPosition
 * flag. Callers must set both when they create the object.
 */
namespace Fentevo.Models.DTO;

using System.Collections.Generic;

public class EditSmartDeviceControlPositionRequest
{
	public required List<EditSmartDeviceControlPosition> EditSmartDeviceControlPositions { get; set; }
	public required bool IsCarPosition { get; set; }
}

public class EditSmartDeviceControlPosition
{
	public int Id { get; set; }
	public int Position { get; set; }
}
