/*
 * Byte-backed user roles, where the zero default means Unknown.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum SmartHouseUserTypes : byte
    {
        /// <summary>
        /// Value 0, so uninitialized fields and default() read as Unknown.
        /// </summary>
        Unknown,

        Admin,
        User
    }
}
