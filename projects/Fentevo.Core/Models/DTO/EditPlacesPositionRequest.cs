/*
 * Request body holding a list of Id and Position pairs for places; the list starts null unless it
 * is assigned.
 */
namespace Fentevo.Models.DTO;

using System.Collections.Generic;

public class EditPlacesPositionRequest
{
	public List<EditPlacesPosition> EditPlacesPositions { get; set; }
}

public class EditPlacesPosition
{
	public int Id { get; set; }
	public int Position { get; set; }
}
