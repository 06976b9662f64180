/*
 * Confirmation outcome set through a primary constructor; the user is optional and stays null when
 * omitted.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class UserConfirmationResult(
    Responses responseCode,
    string message,
    CloudUserDTO? user = null)
{
    public Responses ResponseCode { get; set; } = responseCode;
    public string Message { get; set; } = message;
    public CloudUserDTO? User { get; set; } = user;
}
