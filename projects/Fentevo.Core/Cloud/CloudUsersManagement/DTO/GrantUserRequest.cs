/*
 * Names the grantor and the user being granted; both ids default to empty strings.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class GrantUserRequest
{
    public string GrantorId { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;

    public GrantUserRequest()
    {
    }
}
