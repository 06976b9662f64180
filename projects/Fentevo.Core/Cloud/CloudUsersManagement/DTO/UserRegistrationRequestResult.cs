/*
 * Registration outcome as a response code and message; without arguments the code stays Undefined
 * and the message empty.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class UserRegistrationRequestResult
{
    public Responses ResponseCode { get; set; } = Responses.Undefined;
    public string Message { get; set; } = string.Empty;

    public UserRegistrationRequestResult()
    {
    }

    public UserRegistrationRequestResult(Responses responseCode, string message)
    {
        ResponseCode = responseCode;
        Message = message;
    }
}
