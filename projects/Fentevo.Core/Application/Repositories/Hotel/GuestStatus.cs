namespace Fentevo.Application.Repositories.Hotel
{
    /// <summary>
    /// What the hotel visitors report marks a stay as (ReportDisplayData.GuestStatus): staying,
    /// arriving or leaving in the report's period.
    /// </summary>
    public enum GuestStatus
    {
        CurrentGuest = 0,
        ArrivingGuest = 1,
        DepartingGuest = 2,
    }
}
