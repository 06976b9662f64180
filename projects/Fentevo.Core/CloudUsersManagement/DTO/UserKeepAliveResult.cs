/*
 * Keep-alive outcome with a response code and a validity end date; there is no parameterless
 * constructor, so a code is always supplied.
 */
using Fentevo.Cloud.CloudUsersManagement.DTO;

namespace CloudUsersManagement.DTO;

public class UserKeepAliveResult
{
    public Responses ResponseCode { get; set; } = Responses.Undefined;
    public DateTime ValidToDate { get; set; } = DateTime.MinValue;

    /// <summary>
    /// ValidToDate stays DateTime.MinValue here, so it carries no real expiry.
    /// </summary>
    public UserKeepAliveResult(Responses responseCode)
    {
        ResponseCode = responseCode;
    }

    public UserKeepAliveResult(Responses responseCode, DateTime validToDate)
    {
        ResponseCode = responseCode;
        ValidToDate = validToDate;
    }
}
