/*
 * View choice of either Standard (0) or WeeklyTableView (1).
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SettingDefaultTAView
    {
        Standard = 0,
        WeeklyTableView = 1,
    }
}
