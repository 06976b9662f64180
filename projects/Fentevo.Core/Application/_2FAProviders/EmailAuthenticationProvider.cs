/*
 * Implements email two-factor login. GenerateAndSendCodeAsync mails the code held in a new request
 * holder and, only if the mail was sent, stores the holder under a fresh GUID that is returned to
 * the caller. VerifyCode takes that id and the entered code and removes the request on its first
 * lookup, while Cleanup2FARequests drops requests older than the expiry window. All three share
 * one in-memory concurrent dictionary, so requests last only as long as this provider instance.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using MimeKit;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models;

namespace Fentevo.Application._2FAProviders;

public class EmailAuthenticationProvider : ITwoFactorAuthenticationProvider
{
    /// <summary>
    /// Keyed by request id; being concurrent, it can be used by generation, verification and
    /// cleanup running on different threads.
    /// </summary>
    private readonly ConcurrentDictionary<string, Email2FALoginRequestHolder> _2FAloginRequests = new ConcurrentDictionary<string, Email2FALoginRequestHolder>();
    private readonly int authenticationCodeExpiresAfter = 5; // Minutes

    public string Name =>"EmailAuthenticator";

    /// <summary>
    /// Generates a new code, sends it via email and stores it.
    /// </summary>
    public async Task<string?> GenerateAndSendCodeAsync(string recipientName, string recipientEmail, string recipientLanguage)
    {
        // Only this id goes back to the caller; the code itself is sent only by mail.
        string authenticationRequestId = Guid.NewGuid().ToString();
        var request = new Email2FALoginRequestHolder();

        // Get language
        string language = CodeksConfigManager.codeksDefaultLanguage;
        // A null or empty language falls back to the configured default.
        if (!string.IsNullOrEmpty(recipientLanguage))
        {
            language = recipientLanguage;
        }

        // 1. Prepare the email message
        string mailText = $@"
            <html>
                <body style='font-family: Arial, sans-serif; font-size: 14px; color: #333;'>
                <p>{TranslationManager.Translate("mm_2fa_login_attempt", "You're attempting to log into Codeks as user", language)} <strong>{recipientName}</strong>.</p>
                <p>{TranslationManager.Translate("mm_2fa_confirm_login_with_authentication_code", "Please confirm login with the following authentication code:", language)}</p>
                <p style='font-size: 24px; font-weight: bold; color: #000; margin: 20px 0;'>
                    {request.AuthenticationCode}
                </p>
                <p>{TranslationManager.Translate("mm_2fa_code_valid_for", "The code is valid for", language)} <strong>{authenticationCodeExpiresAfter} {TranslationManager.Translate("mm_minutes", "minutes", language)}</strong>.</p>
                </body>
            </html>";

        var message = new MimeMessage();
        message.To.Add(new MailboxAddress(recipientName, recipientEmail));
        message.Subject = TranslationManager.Translate("mm_2fa_codeks_code", "Codeks 2FA code", language);
        var body = new TextPart(MimeKit.Text.TextFormat.Html)
        {
            Text = mailText
        };
        message.Body = body;
        
        // 2. Send the email (this returns 'true'/'false')
        bool isSent = await MailManager.SendImmediately(message, null);

        // 3. Check for success before returning
        if (isSent)
        {
            // Storing only after a successful send means a failed mail leaves no request behind.
            if (!_2FAloginRequests.TryAdd(authenticationRequestId, request))
            {
                return null; // Failed to add request
            }
            
            Console.WriteLine($"Id: {authenticationRequestId}");
            return authenticationRequestId; // Email sent successfully
        }

        // 4. Email failed, return null
        return null;
    }
    
    /// <summary>
    /// Verifies the code and removes it if valid.
    /// </summary>
    public bool VerifyCode(string authenticationRequestId, string authenticationCode, bool isAdmin = false)
    {
        if (string.IsNullOrEmpty(authenticationRequestId) || string.IsNullOrEmpty(authenticationCode))
        {
            return false;
        }
        
        // TryRemove makes each request single-use: any attempt, with a right or wrong code,
        // consumes it, so a new code must be requested after one failed try.
        if (_2FAloginRequests.TryRemove(authenticationRequestId, out var loginRequest))
        {
            // With the 5-minute window, a request stamped at 12:00 is expired once UtcNow is later
            // than 12:05.
            bool isExpired = loginRequest.Timestamp.AddMinutes(authenticationCodeExpiresAfter) < DateTime.UtcNow;

            if (isExpired) 
            {
                return false; // Code expired
            }

            return loginRequest.AuthenticationCode == authenticationCode; // Valid and now removed
        }

        return false; // Code not found
    }
    
    public void Cleanup2FARequests()
    {
        // The cutoff is now minus the expiry minutes, and older requests are removed; enumerating
        // a ConcurrentDictionary while removing from it does not throw.
        DateTime expiryTime = DateTime.UtcNow.AddMinutes(authenticationCodeExpiresAfter * -1); // Go back in time 
        
        var expiredTokens = _2FAloginRequests.Where(r => r.Value.Timestamp.CompareTo(expiryTime) < 0);
        
        if (expiredTokens.Any())
        {
            foreach (var expiredToken in expiredTokens)
            {
                _2FAloginRequests.Remove(expiredToken.Key, out var _);
            }
        }
    }
}
