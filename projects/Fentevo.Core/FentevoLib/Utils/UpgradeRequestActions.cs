/*
 * UpgradeVersion is 0; UpgradeToV10 shares Activate's value, 1.
 */
namespace Fentevo.FentevoLib.Utils;

public enum UpgradeRequestActions
{
    UpgradeVersion,
    Activate,
    Deactivate,
    UpgradeToV10 = Activate,
}
