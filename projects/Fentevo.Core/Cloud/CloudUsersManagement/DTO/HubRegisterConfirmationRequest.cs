/*
 * The hub owner must be set when the object is created; the confirmation code defaults to empty.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class HubRegisterConfirmationRequest
{
    public required CloudUserDTO HubOwner { get; set; }
    public string ConfirmationCode { get; set; } = string.Empty;
}
