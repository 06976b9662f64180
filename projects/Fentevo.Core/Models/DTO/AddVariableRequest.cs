/*
 * Request body wrapping one SmartVariable, which callers must set when they create the object.
 */
namespace Fentevo.Models.DTO;

using Fentevo.Domain.Shared;

public class AddVariableRequest
{
	public required SmartVariable SmartVariable { get; set; }
}
