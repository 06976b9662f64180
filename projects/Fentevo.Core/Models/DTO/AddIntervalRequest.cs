/*
 * Request body for a new interval. It holds a name and type id, start and stop values, a season
 * date range, one flag per weekday plus a holiday flag, the owning timetable id and an action
 * code.
 */
namespace Fentevo.Models.DTO;

public class AddIntervalRequest
{
	public string Name { get; set; }
	public int IntervalTypeId { get; set; }
	public int StartMin { get; set; }
	public int StopMin { get; set; }
	public DateTime SeasonStartDate { get; set; }
	public DateTime SeasonEndDate { get; set; }
	public bool Monday { get; set; }
	public bool Tuesday { get; set; }
	public bool Wednesday { get; set; }
	public bool Thursday { get; set; }
	public bool Friday { get; set; }
	public bool Saturday { get; set; }
	public bool Sunday { get; set; }
	public bool Holiday { get; set; }
	public int TimetableId { get; set; }
	public int Action { get; set; }
}
