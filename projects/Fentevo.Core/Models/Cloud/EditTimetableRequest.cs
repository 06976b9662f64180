/*
 * Request that names a timetable by id, with its new name and validity date range.
 */
namespace Fentevo.Models.Cloud;

public class EditTimetableRequest
{
    public int Id { get; set; }
    public string Name { get; set; }
    public DateTime DateValidFrom { get; set; }
    public DateTime DateValidTo { get; set; }
}
