/*
 * Request body for a new routine, holding its name and its list of SmartRoutineControl commands.
 */
namespace Fentevo.Models.DTO;

using global::Fentevo.Domain.Shared;
using System.Collections.Generic;

public class AddRoutineRequest
{
	public string Name { get; set; }
	public List<SmartRoutineControl> Commands { get; set; }
}
