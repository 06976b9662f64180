/*
 * Outcome of a grant request as a response code plus message; the parameterless constructor leaves
 * Undefined and an empty message.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class GrantUserRequestResult
{
    public Responses ResponseCode { get; set; } = Responses.Undefined;
    public string Message { get; set; } = string.Empty;

    public GrantUserRequestResult()
    {
    }

    public GrantUserRequestResult(Responses responseCode, string message)
    {
        ResponseCode = responseCode;
        Message = message;
    }
}
