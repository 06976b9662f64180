/*
 * Declares two internal enums: KeyStatus with three members and KeyTypes with eight.
 */
namespace Fentevo.CustomCryptoKeys;

internal enum KeyStatus { Archived, CurrentKey, OldKey }
internal enum KeyTypes { Undefined, V9CommKey, DistributorLockartKey, LockartKey, Fentevo3ProKey, ThirdPartyKey, DatabaseKey, MobileCardKey }
