using Fentevo.FentevoLib.Utils;

namespace Fentevo.Rest.Services.UserList
{
    /// <summary>
    /// The products whose licence opens the user lists: access control and T&amp;A.
    /// </summary>
    internal static class CodeksLicense
    {
        public const int HardwareDoor = FentevoApplicationNumber.CodeksAC;
        public const int HardwareReaders = FentevoApplicationNumber.CodeksTA;
    }
}
