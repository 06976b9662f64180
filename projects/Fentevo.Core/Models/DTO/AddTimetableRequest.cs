/*
 * Request body for a new timetable, with a name, a validity date range and an IntervalTemplate
 * number.
 */
namespace Fentevo.Models.DTO;

public class AddTimetableRequest
{
	public string Name { get; set; }
	public DateTime DateValidFrom { get; set; }
	public DateTime DateValidTo { get; set; }
	public int IntervalTemplate { get; set; }
}
