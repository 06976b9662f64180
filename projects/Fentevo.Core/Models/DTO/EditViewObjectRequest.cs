/*
 * Request body for moving or retargeting the view object with the given Id. It carries the same X,
 * Y, ObjectId, Parent and Type fields as AddViewObjectRequest.
 */
namespace Fentevo.Models.DTO;

using System;
using Fentevo.Domain;

public class EditViewObjectRequest
{
	public int Id { get; set; }
	public int X { get; set; }
	public int Y { get; set; }
	public int ObjectId { get; set; }
	public int Parent { get; set; }
	public ViewObject.ViewObjectType Type { get; set; }
}
