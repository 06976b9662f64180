/*
 * Lowercase setting levels; basic is 0, so it is the default value.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SettingParamLevel
    {
        basic = 0,
        advanced = 1,
    }
}
