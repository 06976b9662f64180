/*
 * Presence filter choices 0 to 4, where Ignore means any status; the aliases below map onto the
 * same five values.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum TAPresenceFilter
    {
        Ignore = 0,
        Present = 1,
        PresentInHouse = 2,
        PresentNotInHouse = 3,
        NotPresent = 4,
        AnyStatus = Ignore,
        OffClock = NotPresent,
        OnWork = Present,
        PresentOffWork = PresentNotInHouse,
        PresentOnHouse = PresentInHouse,
    }
}
