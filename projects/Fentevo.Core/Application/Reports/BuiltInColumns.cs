using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// The products whose licence shows a built-in column of the users report: the external ID
    /// with the TA kit, the TA flag with time and attendance, the valid-until date with access control.
    /// </summary>
    public static class BuiltInColumns
    {
        public const int ExternalID = FentevoApplicationNumber.CodeksTAKit;
        public const int TA = FentevoApplicationNumber.CodeksTA;
        public const int ValidUntil = FentevoApplicationNumber.CodeksAC;
    }
}
