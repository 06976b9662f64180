using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services
{
    /// <summary>
    /// Status codes of the T&amp;A daily sum responses: the common ones of ServiceResponseBase and
    /// the setting ones of TADailySumResponse.
    /// </summary>
    public enum ServiceErrorStatuses
    {
        InvalidLicense = ServiceResponseBase.StatusInvalidLicense,
        MissingRight = ServiceResponseBase.InsufficientRights,
        ObjectNotFound = ServiceResponseBase.ObjectNotFound,
        InvalidObject = ServiceResponseBase.ArgumentOutOfRange,
        ObjectInUse = TADailySumResponse.StatusTADailySumSettingInUse,
        CannotBeDeleted = TADailySumResponse.StatusTADailySumSettingManualChanges,
    }

    /// <summary>
    /// Application numbers of the licences that hold the daily sums: T&amp;A and the T&amp;A kit.
    /// </summary>
    public static class LicenseSettingsIds
    {
        public const int TimeAttendance = FentevoApplicationNumber.CodeksTA;
        public const int Finance = FentevoApplicationNumber.CodeksTAKit;
    }
}
