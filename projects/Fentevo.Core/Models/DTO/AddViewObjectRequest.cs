/*
 * Request body placing an object on a view by X and Y, with the object id, a parent id and the
 * ViewObjectType.
 */
namespace Fentevo.Models.DTO;

using Fentevo.Domain;

public class AddViewObjectRequest
{
	public int X { get; set; }
	public int Y { get; set; }
	public int ObjectId { get; set; }
	public int Parent { get; set; }
	public ViewObject.ViewObjectType Type { get; set; }
}
