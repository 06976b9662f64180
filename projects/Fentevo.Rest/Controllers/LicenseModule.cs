using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Controllers
{
    /// <summary>
    /// Application numbers of the products whose settings the settings service shows: the kit
    /// products (T&amp;A kit, apartment kit), whose own settings are saved only where no full product
    /// (access control, T&amp;A) is licensed.
    /// </summary>
    public enum LicenseModule
    {
        TA = FentevoApplicationNumber.CodeksTAKit,
        ApartmentsKit = FentevoApplicationNumber.CodeksApartmentKit,
        HotelKit = FentevoApplicationNumber.CodeksAC,
        MotelKit = FentevoApplicationNumber.CodeksTA,
    }

    /// <summary>
    /// Status of a settings save that failed.
    /// </summary>
    public static class TransactionResponse
    {
        public const int ERROR = ServiceResponseBase.UnexpectedError;
    }
}
