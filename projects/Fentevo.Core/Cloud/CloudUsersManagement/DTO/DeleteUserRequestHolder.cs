/*
 * Holds a pending user deletion: who asked, which user it targets, the UTC creation time and a
 * six-digit code drawn once when the object is built.
 */
using System.Security.Cryptography;

namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class DeleteUserRequestHolder
{
    public DeleteUserRequestHolder()
    {
    }

    public DateTime Timestamp { get; } = DateTime.UtcNow;
    public required CloudUserDTO Requester { get; set; }
    public required CloudUserDTO User { get; set; }

    public string ConfirmationCode { get; private set; } =
        GenerateConfirmationCode();

    private static string GenerateConfirmationCode()
    {
        // The range is 0 to 999999, and D6 pads with zeros, so 42 becomes 000042.
        var confirmationCode = RandomNumberGenerator.GetInt32(0, 1000000);
        return confirmationCode.ToString("D6");
    }
}
