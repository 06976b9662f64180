/*
 * An empty class that declares no members and carries no data.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class CloudUserInfo
{
}
