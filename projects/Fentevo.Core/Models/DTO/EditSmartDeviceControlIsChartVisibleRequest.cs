/*
 * Request body setting the IsChartVisible flag of the smart device control with the given Id.
 */
namespace Fentevo.Models.DTO;

public class EditSmartDeviceControlIsChartVisibleRequest
{
	public int Id { get; set; }
	public bool IsChartVisible { get; set; }
}
