/*
 * Combines a hub's required GUID and name with optional user confirmation and grant results,
 * either of which may be null.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class HubRegisterConfirmationResult
{
    public UserConfirmationResult? UserConfirmationResult { get; set; }
    public required string HubSystemGUID { get; set; }
    public required string HubSystemName { get; set; }
    public GrantUserRequestResult? GrantUserRequestResult { get; set; }
}
