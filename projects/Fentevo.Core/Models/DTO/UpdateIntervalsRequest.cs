/*
 * Request body carrying the Interval objects to update as one list.
 */
namespace Fentevo.Models.DTO;

using Fentevo.Domain;
using System.Collections.Generic;

public class UpdateIntervalsRequest
{
	public List<Interval> IntervalsToUpdate { get; set; }
}
