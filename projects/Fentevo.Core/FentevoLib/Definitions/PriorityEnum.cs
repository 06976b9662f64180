/*
 * Declares PriorityEnum, an int-based enum with no named values.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum PriorityEnum
    {
    }
}
