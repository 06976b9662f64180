/*
 * Allowance tier given to each travel day, from none to full.
 */
namespace Fentevo.Application.Services
{
    public enum DailyAllowanceType
    {
        Without = 0,
        Reduced = 1,
        Half = 2,
        Full = 3,
    }
}
