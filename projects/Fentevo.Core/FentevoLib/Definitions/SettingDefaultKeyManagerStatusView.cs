/*
 * View choice where Simple is an alias that equals Standard (0).
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SettingDefaultKeyManagerStatusView
    {
        Standard = 0,
        Extended = 1,
        Simple = Standard,
    }
}
