/*
 * Request body wrapping one Setting, which callers must set when they create the object.
 */
namespace Fentevo.Models.DTO;

using Fentevo.Domain;

public class EditGroupsRequest
{
	public required Setting Setting { get; set; }
}
