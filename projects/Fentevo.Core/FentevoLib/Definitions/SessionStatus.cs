/*
 * Two-state session validity flag; Valid is 0, so it is the default value.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SessionStatus
    {
        Valid = 0,
        Invalid = 1
    }
}
