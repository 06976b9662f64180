/*
 * Request body wrapping one Setting, which the required modifier forces callers to set when they
 * create the object.
 */
namespace Fentevo.Models.DTO;

using Fentevo.Domain;

public class AddGroupsRequest
{
	public required Setting Setting { get; set; }
}
