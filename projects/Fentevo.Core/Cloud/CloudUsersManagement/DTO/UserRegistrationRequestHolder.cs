/*
 * Holds a pending registration for one user with its UTC creation time and a six-digit code that
 * only the constructor sets.
 */
using System.Security.Cryptography;

namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class UserRegistrationRequestHolder
{
    public UserRegistrationRequestHolder()
    {
        ConfirmationCode = GenerateConfirmationCode();
    }

    public DateTime Timestamp { get; } = DateTime.UtcNow;

    public required CloudUserDTO User { get; set; }

    public string ConfirmationCode { get; private set; }

    private static string GenerateConfirmationCode()
    {
        // Gives 0 to 999999, padded to six digits, so 7 becomes 000007.
        var confirmationCode = RandomNumberGenerator.GetInt32(0, 1000000);
        return confirmationCode.ToString("D6");
    }
}
