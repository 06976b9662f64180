/*
 * Status values for the default meal call; only UserNotFound is named, so 0 has no member name.
 */
namespace Fentevo.Rest.Services.Apps.Lunch
{
    public enum LunchUserDefaultMealResponseStatus
    {
        UserNotFound = -1
    }

}
