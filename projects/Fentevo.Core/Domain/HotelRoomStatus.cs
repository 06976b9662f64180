/*
 * Lists room states with fixed numeric values, so Available (zero) is the default.
 */
namespace Fentevo.Domain;

public enum HotelRoomStatus
{
    Available = 0,
    Occupied = 1,
    Leaving = 2,
    Arriving = 3,
    Transitioning = 4,
    CleaningRequired = 5,
    Error = 6,
}
