/*
 * NotActivated is 0; lowercase activated aliases Activated, sharing value 1.
 */
namespace Fentevo.FentevoLib.Utils;

public enum UpgradeRequestLicenseStatuses
{
    NotActivated,
    Activated,
    Invalid,
    activated = Activated,
}
