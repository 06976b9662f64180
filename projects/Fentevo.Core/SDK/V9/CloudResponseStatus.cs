/*
 * Status codes for a cloud response: success, success with waiting data, or failure.
 */
namespace Fentevo.SDK.V9
{
    public enum CloudResponseStatus
    {
        Success = 0,
        SuccessWithWaitingData = 1,
        Failed = 128
    }
}
