/*
 * Request carrying the list of interval ids to delete.
 */
namespace Fentevo.Models.Cloud;

public class DeleteIntervalsRequest
{
    public List<int> IntervalsIds { get; set; }
}
