/*
 * Request body for changing the routine with the given Id, carrying its name and full command
 * list.
 */
namespace Fentevo.Models.DTO;

using global::Fentevo.Domain.Shared;
using System.Collections.Generic;

public class EditRoutineRequest
{
	public int Id { get; set; }
	public string Name { get; set; }
	public List<SmartRoutineControl> Commands { get; set; }
}
