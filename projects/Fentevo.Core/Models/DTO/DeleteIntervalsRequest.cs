/*
 * Carries the ids of intervals to delete; required forces setting the list when the object is
 * created.
 */
using System.Collections.Generic;

namespace Fentevo.Models.DTO
{
    public class DeleteIntervalsRequest
    {
        public required List<int> IntervalsIds { get; set; }
    }
}
