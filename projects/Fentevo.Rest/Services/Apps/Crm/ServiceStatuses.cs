using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Status codes of the work task message responses, numbered as the work task responses number
    /// them (WorkTaskServiceResponse): -2 no licence, -3 no right, -4 a failed transaction.
    /// </summary>
    public static class ServiceStatuses
    {
        public const int Error = ServiceResponseBase.StatusInvalidSession;
        public const int ErrorNotAnEnterprise = WorkTaskServiceResponse.StatusInvalidLicense;
        public const int ErrorUnauthorized = WorkTaskServiceResponse.StatusNoRight;
        public const int ErrorDuringServiceRealization = WorkTaskServiceResponse.StatusTransactionError;
    }
}
