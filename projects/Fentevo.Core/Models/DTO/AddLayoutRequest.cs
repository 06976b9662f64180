/*
 * Request body for a new layout, with a name, position, zoom, rotation, file and image strings,
 * the view objects to place, a view type and an OriginalViewId.
 */
namespace Fentevo.Models.DTO;

using Fentevo.Domain;
using System.Collections.Generic;

public class AddLayoutRequest
{
	public string Name { get; set; }
	public int X { get; set; }
	public int Y { get; set; }
	public int Zoom { get; set; }
	public int Rotation { get; set; }
	public string File { get; set; }
	public string LayoutImage { get; set; }
	/// <summary>
	/// Starts as an empty list, so it is not null unless a caller assigns null.
	/// </summary>
	public List<ViewObject> ViewObjects { get; set; } = [];
	public ViewTypes ViewType { get; set; }
	public int OriginalViewId { get; set; }
}
