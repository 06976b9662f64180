/*
 * Declares key categories and key statuses, where Undefined and Archived are the zero defaults.
 */
namespace Fentevo.CustomCryptoKeys;

internal enum KeyTypes
{
    Undefined = 0,
    V9CommKey = 1,
    DistributorLockartKey = 2,
    LockartKey = 3,
    Fentevo3ProKey = 4,
    ThirdPartyKey = 5,
    DatabaseKey = 6,
    MobileCardKey = 7
}

internal enum KeyStatus { Archived = 0, CurrentKey = 1, OldKey = 2 }
