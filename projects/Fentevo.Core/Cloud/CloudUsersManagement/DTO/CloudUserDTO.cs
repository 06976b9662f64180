namespace Fentevo.Cloud.CloudUsersManagement.DTO;

/// <summary>
/// A cloud user as sent in a registration request and returned by its confirmation.
/// </summary>
public class CloudUserDTO
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Comment { get; set; }
    public string PublicKey { get; set; }
    public string PublicKeyName { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public string MqttClientId { get; set; }
}
