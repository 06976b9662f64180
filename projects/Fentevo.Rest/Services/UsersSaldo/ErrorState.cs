using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.UsersSaldo
{
    /// <summary>
    /// Status codes of the user saldo responses, numbered as UsersSaldoServiceResponse numbers them;
    /// NO_ERROR (0) also stands for a valid session.
    /// </summary>
    public static class ErrorState
    {
        public const int NO_ERROR = ServiceResponseBase.StatusSuccess;
        public const int INVALID_SESSION = ServiceResponseBase.StatusInvalidSession;
        public const int USER_NOT_FOUND = UsersSaldoServiceResponse.UnknownUser;
        public const int INVALID_LICENSE = UsersSaldoServiceResponse.InvalidLicense;
        public const int NO_ADMIN_RIGHT = UsersSaldoServiceResponse.UserDoNotHaveRight;
        public const int ALREADY_LOCKED = UsersSaldoServiceResponse.MonthAlreadyLocked;
    }

    /// <summary>
    /// The licences that hold user saldos: the T&amp;A products, with no addon.
    /// </summary>
    public static class LicenseConstants
    {
        public enum Module
        {
            CheckStore = FentevoApplicationNumber.CodeksTA,
            CheckPatrol = FentevoApplicationNumber.CodeksTAKit,
        }

        public enum Submodule
        {
            None = 0,
        }
    }
}
