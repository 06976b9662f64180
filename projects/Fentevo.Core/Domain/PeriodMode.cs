/*
 * Names period granularities with pinned values 0 to 4, so stored numbers keep their meaning.
 */
namespace Fentevo.Domain
{
    public enum PeriodMode
    {
        Yearly = 0,
        Monthly = 1,
        Weekly = 2,
        Daily = 3,
        Periodic = 4,
    }
}
