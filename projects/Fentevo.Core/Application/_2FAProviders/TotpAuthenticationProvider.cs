/*
 * Generates TOTP secrets and enrollment QR codes, stores them, and verifies codes with replay
 * protection, keeping admins and regular users in separate dictionaries. A secret created by
 * GenerateUserSecretAndReturnQRCode waits in an in-memory pending dictionary until saveUserSecret
 * moves it into a document repository. VerifyCode checks the pending dictionary first and falls
 * back to the stored document. Accepted time steps are recorded per id, and this replay history
 * lives only as long as this instance.
 */
using System.Collections.Concurrent;

using Fentevo.FentevoLib.Definitions;

using QRCoder;

namespace Fentevo.Application._2FAProviders;

public class TotpAuthenticationProvider : ITwoFactorAuthenticationProvider
{
    public string Name { get => "TOTP"; }

    /// <summary>
    /// Pending secrets keyed by id, removed when saveUserSecret stores them.
    /// </summary>
    private readonly ConcurrentDictionary<int, byte[]> userSecretsUsers = new();
    private readonly ConcurrentDictionary<int, byte[]> userSecretsAdmins = new();

    /// <summary>
    /// Last accepted time step per id, compared against each newly matched step.
    /// </summary>
    private readonly ConcurrentDictionary<int, long> lastUsedStepsUsers = new();
    private readonly ConcurrentDictionary<int, long> lastUsedStepsAdmins = new();

    public TotpAuthenticationProvider()
    {
    }

    public byte[] GenerateUserSecretAndReturnQRCode(int userId, string lastAndFirstName, bool isAdmin)
    {
        byte[] userSecret;
        if (isAdmin)
        {
            // An existing pending secret is reused, so repeated calls before saving return a QR
            // code for the same secret.
            if (!userSecretsAdmins.TryGetValue(userId, out userSecret))
            {
                // 20 random bytes give a 160-bit key, which encodes to exactly 32 Base32
                // characters with no padding.
                userSecret = OtpNet.KeyGeneration.GenerateRandomKey(20);
                bool added = userSecretsAdmins.TryAdd(userId, userSecret);
                // TryAdd fails only if another thread added a secret for this id between the
                // lookup and the add, in which case no QR code is returned.
                if (!added)
                    return null;
            }
        }
        else
        {
            if (!userSecretsUsers.TryGetValue(userId, out userSecret))
            {
                userSecret = OtpNet.KeyGeneration.GenerateRandomKey(20);
                bool added = userSecretsUsers.TryAdd(userId, userSecret);
                if (!added)
                    return null;
            }
        }


        if (userSecret != null)
        {
            // Build otpauth URI
            var issuer = "Codeks";
            var secretBase32 = OtpNet.Base32Encoding.ToString(userSecret);
            // Issuer and name are percent-escaped in the label and issuer parameter, while the
            // Base32 secret uses only URI-safe characters.
            var otpauthUri = $"otpauth://totp/{Uri.EscapeDataString(issuer)}:{Uri.EscapeDataString(lastAndFirstName)}" +
                              $"?secret={secretBase32}&issuer={Uri.EscapeDataString(issuer)}&digits=6";

            using (var qrGenerator = new QRCodeGenerator())
            {
                // Level Q error correction lets roughly a quarter of the code's data be recovered
                // if the image is damaged.
                using (var qrCodeData = qrGenerator.CreateQrCode(otpauthUri, QRCodeGenerator.ECCLevel.Q))
                {
                    var pngByteQRCode = new PngByteQRCode(qrCodeData);
                    // The argument is the pixel size of each QR module.
                    var pngBytes = pngByteQRCode.GetGraphic(20);
                    return pngBytes;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// This call does nothing if no pending secret exists for the id, for example on a second call.
    /// </summary>
    public void saveUserSecret(int userId, bool isAdmin)
    {
        if (isAdmin)
        {
            if (userSecretsAdmins.TryRemove(userId, out var userSecret))
            {
                Repositories.AdminDocumentsRepository.AddAdminDocument(new()
                {
                    AdminId = userId,
                    Document = userSecret,
                    DocumentType = UserDocumentTitle.MFASecret,
                    DocumentTypePlain = UserDocumentTitle.MFASecret,
                });
            }
        }
        else
        {
            if (userSecretsUsers.TryRemove(userId, out var userSecret))
            {
                Repositories.UserDocumentsRepository.AddUserDocument(new()
                {
                    UserId = userId,
                    Document = userSecret,
                    DocumentType = UserDocumentTitle.MFASecret,
                    DocumentTypePlain = UserDocumentTitle.MFASecret,
                });
            }
        }
    }

    public bool VerifyCode(string userIdString, string code, bool isAdmin)
    {
        if (string.IsNullOrEmpty(code))
            return false;

        int userId = -1;
        // On a parse failure TryParse sets userId to 0, so the lookups proceed with id 0.
        int.TryParse(userIdString, out userId);

        byte[] userSecret;

        if (isAdmin)
        {
            // A pending secret takes precedence, so a code can be checked against a just-generated
            // secret before it is stored.
            if (!userSecretsAdmins.TryGetValue(userId, out userSecret))
            {
                var documents = Repositories.AdminDocumentsRepository.GetDocumentsForAdmin(userId, UserDocumentTitle.MFASecret);

                // Both zero and several stored secrets reject the code.
                if (documents.Count != 1)
                    return false;
                else
                    userSecret = documents[0].Document;
            }
        }
        else
        {
            if (!userSecretsUsers.TryGetValue(userId, out userSecret))
            {
                var documents = Repositories.UserDocumentsRepository.GetDocumentsForUser(userId, UserDocumentTitle.MFASecret);

                if (documents.Count != 1)
                    return false;
                else
                    userSecret = documents[0].Document;
            }
        }


        if (userSecret == null || userSecret.Length == 0)
            return false;

        // OtpNet defaults apply here: 30-second steps, six digits and SHA-1. The window below
        // accepts the previous, current and next step.
        var totp = new OtpNet.Totp(userSecret);
        // Allow a small drift window
        if (!totp.VerifyTotp(code, out long timeStepMatched, new OtpNet.VerificationWindow(1, 1)))
            return false;

        // A time step is accepted at most once, and never one older than the last accepted step.
        var usedSteps = isAdmin ? lastUsedStepsAdmins : lastUsedStepsUsers;
        // This is a compare-and-swap loop, where TryUpdate succeeds only if the stored step is
        // still lastStep. A lost race rereads and rechecks. For example, with a last step of 100,
        // step 101 is accepted but 100 or 99 is rejected.
        while (true)
        {
            if (usedSteps.TryGetValue(userId, out long lastStep))
            {
                if (timeStepMatched <= lastStep)
                    return false;
                if (usedSteps.TryUpdate(userId, timeStepMatched, lastStep))
                    return true;
            }
            else if (usedSteps.TryAdd(userId, timeStepMatched))
                return true;
        }
    }
}
