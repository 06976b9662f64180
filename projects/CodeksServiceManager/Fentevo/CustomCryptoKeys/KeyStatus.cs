/*
 * Three states of a key: archived, current key or old key.
 */
namespace Fentevo.CustomCryptoKeys
{
    internal enum KeyStatus
    {
        Archived = 0,
        CurrentKey = 1,
        OldKey = 2,
    }
}
