/*
 * Declares enums for a key's status and kind; their zero values make Archived and Undefined the
 * defaults.
 */
using CodeksSDKV9Core;

namespace Fentevo.CustomCryptoKeys
{
    enum KeyStatus
    {
        Archived = 0,
        CurrentKey = 1,
        OldKey = 2
    }

    enum KeyTypes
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
}
