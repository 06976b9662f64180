using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.TA.Shifts;

/// <summary>
/// The body of the shift calls (json/SaveShift, json/GetShiftSchedules, ...): each call reads the
/// members it needs.
/// </summary>
public class ShiftsRequest
{
  public Shift Shift { get; set; }
  public int ShiftId { get; set; }
  public DateTime DateFrom { get; set; }
  public DateTime DateTo { get; set; }
  public ShiftSchedule ShiftSchedule { get; set; }
  public List<ShiftSchedule> ShiftSchedules { get; set; }
  public int ShiftScheduleId { get; set; }
  public ShiftScheduleUser ShiftScheduleUser { get; set; }
  public int ShiftScheduleUserId { get; set; }
  public int UserListId { get; set; }
}
