namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>The status a response that succeeded carries (ServiceResponseBase.StatusSuccess).</summary>
    public static class ResponseStatuses
    {
        public const int Success = ServiceResponseBase.StatusSuccess;
    }

    /// <summary>The message a response that succeeded carries, as ServiceResponseBase sets it.</summary>
    public static class ResponseMessages
    {
        public const string Success = "Success";
    }
}
