/*
 * Kinds of custom crypto keys; Undefined is 0, so it is this enum's default value.
 */
namespace Fentevo.CustomCryptoKeys
{
    internal enum KeyTypes
    {
        Undefined = 0,
        V9CommKey = 1,
        DistributorLockartKey = 2,
        LockartKey = 3,
        Fentevo3ProKey = 4,
        ThirdPartyKey = 5,
        DatabaseKey = 6,
        MobileCardKey = 7,
    }
}
