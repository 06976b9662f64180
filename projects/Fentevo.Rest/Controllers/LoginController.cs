/*
 * Handles administrator sign-in and sign-out on the "access" routes. RequestLogin hands the client
 * a system GUID and a login token. Login checks the username and password against that token and
 * either opens a session at once or, when two-factor is on, records the admin in a static pending
 * map and returns early. AuthenticateLogin then checks the second-factor code against that map
 * before opening the session. CreateSession, FillLoginResponse and GetCodeksAdminMenu are shared
 * by both login paths and by GetAdminSessionData, which rebuilds the same payload for an existing
 * session; Logout ends the session and deletes its cookie.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Services.AddonModules.UsersLogin;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;

namespace Fentevo.Rest.Controllers
{
    [ApiController]
    [Route("access")]
    public class LoginController : FentevoWebApiControllerBase
    {
        private readonly ILogger<LoginController> _logger;

        /// <summary>
        /// Maps each request id returned by the e-mail provider to the admin id, as a string, that
        /// it was issued for. Login adds entries, and AuthenticateLogin removes one only after the
        /// code verifies, so both the id and the admin must match on the second call. Being static,
        /// it lives as long as the process and is shared by every request and controller instance,
        /// which is what lets one request's entry be consumed by a later one.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _pendingEmailAuthentications = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Set of admin ids, as string keys whose value is only ever true, that passed the password
        /// step while the TOTP provider was active. AuthenticateLogin refuses a TOTP code for any
        /// id that is not present here and removes the id after a successful check. Like the e-mail
        /// map, it is static and shared across requests.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _pendingTotpAuthentications = new ConcurrentDictionary<string, bool>();
        
        public LoginController(ILogger<LoginController> logger, IHttpContextAccessor httpContextAccessor) : base(typeof(LoginController),httpContextAccessor)
        {
            _logger = logger;
        }
        /// <summary>
        /// First step of an encrypted login. Unless AD authentication is configured, it returns the
        /// system GUID and a login token that SessionManager produces for the client's ClientArg1.
        /// Login later checks request.ClientArg1 as that login token. Under AD authentication both
        /// server fields are left unset. The response is serialized as XML.
        /// </summary>
        [HttpPost("requestlogin")]
        [AllowAnonymous]
        public IActionResult RequestLogin([FromBody] LoginServiceRequest request)
        {
            LoginServiceResponse response=new LoginServiceResponse();

            if (!CodeksConfigManager.isADAuthentication)
            {
                response.ServerArg1 = CodeksConfigManager.SystemGUID;
                response.ServerArg2 = SessionManager.GetLoginToken(request.ClientArg1);
            }
            return Ok(response).AsXml();
        }


        /// <summary>
        /// Password step of admin login. An empty or whitespace username or password returns a
        /// blank response before any lock, transaction, logging or trace. Otherwise, a valid admin
        /// with a valid license gets a session immediately. When two-factor is enabled with a
        /// provider, it returns right after the challenge is issued, with UserId and SessionType
        /// set but no session or cookie.
        /// </summary>
        [HttpPost("login")]
        [AllowAnonymous]
        public LoginServiceResponse Login(LoginServiceRequest request)
        {
            LoginServiceResponse response=new LoginServiceResponse();
            if (String.IsNullOrWhiteSpace(request.Username) || String.IsNullOrWhiteSpace(request.Password)) return response;
            

            // The upgradable read lock and the transaction cover the whole exchange, so the
            // repository login, session creation, settings read and menu build all run inside
            // them.
            using (LockManager.Locker.UpgradableReadLock())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                bool logged_in = false;
                // LicenseOk is read once here. It decides both whether a found admin is accepted
                // and which second message part the failure branch adds.
                response.LicenseOk = CodeksConfigManager.hasValidCoreProductLicense;
                response.DefaultLanguage = CodeksConfigManager.codeksDefaultLanguage;

                // continue_ drops to false when a token check fails. No credential check is then
                // made, Status and Message carry the reason, and the response still gets empty
                // license lists and a commit.
                bool continue_ = true;
                string loginToken = string.Empty;
                string serverToken = string.Empty;

                // Ako je postavljena enkripcija, onda se klijenti loguju samo preko enkripcije lozinke, ne moze se raditi u plain text-u
                if (!String.IsNullOrWhiteSpace(request.ClientArg1))
                {
                    // RemoveToken runs before the credentials are checked, so the token is spent
                    // even when the password turns out wrong. The server token is read before the
                    // removal.
                    if (SessionManager.ValidLoginToken(request.ClientArg1))
                    {
                        loginToken = request.ClientArg1;
                        serverToken = SessionManager.GetServerToken(request.ClientArg1);
                        SessionManager.RemoveToken(loginToken);
                    }
                    else
                    {
                        // Status -4 with this message covers both an unknown token and one already
                        // spent by an earlier attempt.
                        response.Status = -4;
                        response.Message = $"There was a problem with server authentication. Please reload page and try again";
                        continue_ = false;
                    }
                }
                else
                {
                    // Without ClientArg1, the password goes to AdminsRepository.Login with empty
                    // login and server tokens. This is allowed only while MandatoryEncryptionLogin
                    // is off; otherwise the request stops with Status -3.
                    if (CodeksConfigManager.MandatoryEncryptionLogin)
                    {
                        response.Status = -3;
                        response.Message = $"Plain password login is not allowed";
                        continue_ = false;
                    }
                }

                if (continue_)
                {
                    // Credentials are checked together with both tokens (empty strings on the
                    // plain path) and the caller's IP address. A null result takes the failure
                    // branch below.
                    Domain.Administrator admin = AdminsRepository.Login(request.Username, request.Password, loginToken, 
                        serverToken, RemoteIpAddress);

                 
                    // An admin found while LicenseOk is false also lands in the failure branch.
                    // There the second message part switches from the invalid-credentials key to
                    // the license key.
                    if (admin != null && response.LicenseOk)
                    {
                        // Two-factor applies only when the flag is on and a provider is set. A
                        // provider of neither known type still sets UserId and SessionType and
                        // returns, but issues no challenge and adds no pending entry.
                        if(TwoFactorAuthenticationManager._2FAEnabledAdmins && TwoFactorAuthenticationManager.Provider != null)
                        {
                            response.UserId = admin.Id;
                            response.SessionType = SessionTypes.Administrator;

                            // With the e-mail provider, the code is generated and sent
                            // synchronously, blocking on the async call until it completes. The
                            // returned request id goes back to the client and into the pending
                            // map; the indexer overwrites any entry with the same id. An empty id
                            // adds nothing to the map, so AuthenticateLogin cannot match a code
                            // for it.
                            if (TwoFactorAuthenticationManager.Provider is Fentevo.Application._2FAProviders.EmailAuthenticationProvider emailAuthenticationProvider)
                            {
                                if (!string.IsNullOrWhiteSpace(admin.Email))
                                {
                                    response.AuthenticationRequestId = emailAuthenticationProvider.GenerateAndSendCodeAsync(
                                                                           admin.LastAndFirstname, admin.Email, admin.Language)
                                                                       .GetAwaiter().GetResult();
                                    if (!string.IsNullOrEmpty(response.AuthenticationRequestId))
                                    {
                                        _pendingEmailAuthentications[response.AuthenticationRequestId] = admin.Id.ToString();
                                    }
                                }
                                else
                                {
                                    // An admin without an e-mail address gets an error status and
                                    // a translation key, and no pending entry is made; the
                                    // response is still returned through the early return below.
                                    response.Message = $"mm_2fa_user_has_no_email";
                                    response.Translated = false;
                                    response.Status = ServiceResponseBase.ReturnCodeError;
                                }
                            }
                            else if(TwoFactorAuthenticationManager.Provider is Fentevo.Application._2FAProviders.TotpAuthenticationProvider totpAuthenticationProvider)
                            {
                                // The admin's stored 2FA documents are looked up. With none, the
                                // provider generates a secret and returns its QR code in
                                // UserSecretQRCode; with one or more, no QR code is sent.
                                List <Domain.AdminDocument> ad =
                                    Fentevo.Application.Repositories.AdminDocumentsRepository.GetDocumentsForAdmin(
                                        admin.Id, Fentevo.FentevoLib.Definitions.UserDocumentTitle._2FA);

                                if (ad.Count == 0) //user hasn't requested a new 2FA QR code yet
                                {
                                    //User hasn't a 2FA Secret Generated yet
                                    response.UserSecretQRCode =
                                        totpAuthenticationProvider.GenerateUserSecretAndReturnQRCode(admin.Id,
                                            admin.LastAndFirstname,
                                            true);

                                    response.AuthenticationRequestId =
                                        string.Empty; //user hasn't submitted any 2FA codes yet
                                }
                                // Whichever branch ran above, the request id sent back is "TOTP"
                                // and the admin id is marked pending. A repeated password login
                                // just marks the same id again. AuthenticateLogin separately
                                // treats the id "TOTP_REGISTRATION" as the signal to save the
                                // user's secret.
                                response.AuthenticationRequestId = "TOTP";
                                _pendingTotpAuthentications[admin.Id.ToString()] = true;
                            }

                            // Early return with no session, no cookie, no settings and no menu.
                            // The client continues with AuthenticateLogin, sending UserId and the
                            // request id.
                            return response;
                        }

                        // Without two-factor, the session is opened right away. CreateSession sets
                        // sessionData, which FillLoginResponse and the trace below then read.
                        CreateSession(admin);

                        FillLoginResponse(ref response, sessionData);
                        response.SessionType = sessionData.SessionType;
                        logged_in = true;

                        // CreateSession has already saved a Login/Update trace for this admin id,
                        // so a successful login records that trace twice.
                        SaveTraceMessage(ServiceIds.Login, TraceAction.Update
                                , typeof(Domain.Administrator)
                                , sessionData.Admin.Id
                            );
                        log.LogMessage(Message.INFO_LOGIN, "Administrator " + admin.Username + "logged in successfully.",
                            string.Empty, nameof(Login));
                    }
                    else
                    {
                        // The failure is logged and traced with id 0 and the submitted username,
                        // even when an admin was found. ClientMessage is replaced by a fresh list
                        // built from two translation keys.
                        log.LogMessage(Message.INFO, "Login error", request.Username);
                        SaveTraceMessage(ServiceIds.Login, TraceAction.Error, typeof(Domain.Administrator), 0, request.Username);
                        response.Status = ServiceResponseBase.ReturnCodeError;
                        response.Message =$"mm_login_failed";
                        response.Translated = false;
                        response.ClientMessage=new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("mm_login_failed"));
                        if (response.LicenseOk)
                        {
                            response.AddMessagePart(new MessageToTranslate("csm_invalid_username_or_password"));
                        }
                        else
                        {
                            response.AddMessagePart(new MessageToTranslate("csm_no_valid_license_code"));
                        }

                    }
                }
                // Only a completed login receives settings and the menu. The menu's enable flags
                // come from ACL checks made at this point, after the session has been created.
                if (logged_in)
                {
                    response.Settings = SettingsRepository.AllSettings();
                    var tmpResponse = GetCodeksAdminMenu(request);
                    response.UserMenu = tmpResponse.UserMenu;
                }
                else
                {
                    // Failed logins, including token failures, get empty but non-null LicenseData
                    // and SerialData lists.
                    response.LicenseData = new List<string>();
                    response.SerialData = new List<Application.Services.DataTypes.LicenseDataObject>();
                }

                transaction.Commit();
                return response;
            }
        }
        
        /// <summary>
        /// Second step of a two-factor login. It needs one of three license checks to pass,
        /// two-factor to be on with a provider set, and a non-empty AuthenticationRequestId. The
        /// code must then match a pending entry for request.UserId, after which a session is opened
        /// just as in Login.
        /// </summary>
        [HttpPost("authenticatelogin")]
        [AllowAnonymous]
        public LoginServiceResponse AuthenticateLogin(LoginServiceRequest request)
        {
            using var _ = LockManager.Locker.UpgradableReadLock();
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                LoginServiceResponse response=new LoginServiceResponse();
                bool logged_in = false;
                // Any one of the three license checks lets the request in. Otherwise it ends with
                // Status -4 and mm_invalid_license, the same status Login uses for a token
                // failure.
                if (
                    (CodeksConfigManager.haveLicense(6, 0) || CodeksConfigManager.haveLicense(5, 0)) ||
                    CodeksConfigManager.haveLicense(4, 0))
                {
                    response.DefaultLanguage = CodeksConfigManager.codeksDefaultLanguage;
                    // The admin is loaded by the client-supplied UserId before any verification.
                    // Its Username is used in the failure logs, and a null result only turns into
                    // an error after the code checks have passed.
                    Domain.Administrator admin = AdminsRepository.Get(request.UserId);

                    if (TwoFactorAuthenticationManager._2FAEnabledAdmins && TwoFactorAuthenticationManager.Provider != null)
                    {
                        if (!string.IsNullOrEmpty(request.AuthenticationRequestId))
                        {
                            if (TwoFactorAuthenticationManager.Provider is Fentevo.Application._2FAProviders.EmailAuthenticationProvider emailAuthenticationProvider)
                            {
                                // All three conditions must hold: the request id is pending, it
                                // was issued for this same UserId (compared as strings), and the
                                // provider accepts the code. Any failure leaves the pending entry
                                // in place and returns ReturnCodeAuthenticationError without
                                // committing.
                                if (!_pendingEmailAuthentications.TryGetValue(request.AuthenticationRequestId, out var pendingUserId)
                                    || pendingUserId != request.UserId.ToString()
                                    || !emailAuthenticationProvider.VerifyCode(request.AuthenticationRequestId, request.AuthenticationCode, true))
                                {
                                    log.LogMessage(Message.INFO_LOGIN,
                                    "Administrator " + admin.Username + "failed to login. Authentication code was invalid.",
                                    string.Empty, nameof(AuthenticateLogin));

                                    response.Message = $"mm_2fa_code_doesnt_match";
                                    response.Translated = false;
                                    response.Status = ServiceResponseBase.ReturnCodeAuthenticationError;
                                    return response;
                                }
                                // The entry is removed only after a successful check, so a request
                                // id completes at most one login.
                                _pendingEmailAuthentications.TryRemove(request.AuthenticationRequestId, out var removedUserId);
                            }
                            else if (TwoFactorAuthenticationManager.Provider is Fentevo.Application._2FAProviders.TotpAuthenticationProvider totpAuthenticationProvider)
                            {
                                // For TOTP the key is the user id itself. The id must have passed
                                // the password step in Login first, so a correct TOTP code alone
                                // cannot open a session.
                                if (!_pendingTotpAuthentications.ContainsKey(request.UserId.ToString())
                                    || !totpAuthenticationProvider.VerifyCode(request.UserId.ToString(), request.AuthenticationCode, true))
                                {
                                    log.LogMessage(Message.INFO_LOGIN,
                                        "Administrator " + admin.Username +
                                        "failed to login. Authentication code was invalid.",
                                        string.Empty, nameof(AuthenticateLogin));

                                    response.Message = $"mm_2fa_code_doesnt_match";
                                    response.Translated = false;
                                    response.Status = ServiceResponseBase.ReturnCodeAuthenticationError;
                                    return response;
                                }
                                // On success the pending mark is cleared. When the client labels
                                // the request "TOTP_REGISTRATION", the provider is also told to
                                // save the user's secret.
                                _pendingTotpAuthentications.TryRemove(request.UserId.ToString(), out bool _);
                                if (request.AuthenticationRequestId == "TOTP_REGISTRATION")
                                {
                                    totpAuthenticationProvider.saveUserSecret(request.UserId, true);
                                }
                            }

                        }
                        else
                        {
                            // A missing request id is rejected before any provider is consulted;
                            // this message is sent as already translated.
                            response.Message = $"AuthenticationRequestId is missing!";
                            response.Translated = true;
                            response.Status = ServiceResponseBase.ReturnCodeAuthenticationError;
                            return response;
                        }

                        // Reached only after the code has verified. The session, cookie and traces
                        // are set up the same way as in Login's direct path.
                        if (admin != null)
                        {
                            CreateSession(admin);

                            FillLoginResponse(ref response, sessionData);
                            response.SessionType = sessionData.SessionType;
                            logged_in = true;

                            SaveTraceMessage(ServiceIds.Login, TraceAction.Update
                                , typeof(Domain.Administrator)
                                , sessionData.Admin.Id
                            );
                            log.LogMessage(Message.INFO_LOGIN, "Administrator " + admin.Username + "logged in successfully.",
                                string.Empty, nameof(AuthenticateLogin));
                        }
                        else
                        {
                            response.Message = $"Admin with ID {request.UserId} not found!";
                            response.Translated = true;
                            response.Status = ServiceResponseBase.ReturnCodeError;
                        }

                    }
                    else
                    {
                        // With two-factor off, this endpoint logs no one in; such logins complete
                        // inside Login itself.
                        response.Message = $"2-Factor Authentication is disabled!";
                        response.Translated = true;
                        response.Status = ServiceResponseBase.ReturnCodeAuthenticationError;
                    }

                }
                else
                {
                    response.Message = $"mm_invalid_license";
                    response.Translated = false;
                    response.Status = -4;
                }
                // Same tail as Login: settings and menu on success, empty license lists otherwise,
                // then a commit.
                if (logged_in)
                {
                    response.Settings = SettingsRepository.AllSettings();
                    var tmpResponse=GetCodeksAdminMenu(request);
                    response.UserMenu = tmpResponse.UserMenu;
                }
                else
                {
                    response.LicenseData = new List<string>();
                    response.SerialData = new List<Application.Services.DataTypes.LicenseDataObject>();
                }

                transaction.Commit();
                return response;
            }

        }
        /// <summary>
        /// Opens a session or reuses the one in sessionData. If sessionData already belongs to the
        /// same admin id, it is kept and only logged. Otherwise SessionManager.Login creates a new
        /// session and its id is written to the session cookie. A session for a different admin, or
        /// one with no Admin at all, is replaced rather than reused. In both cases a Login/Update
        /// trace is saved.
        /// </summary>
        void CreateSession(Domain.Administrator admin)
        {
            // Proveravanje da lagin već postoji. Ovo mi treba samo radi debugovanja, da znam da li se izgubio sesija ili stno nije dobro.
            // Ako se admin ponovo uloguje bez logout-a, to je sasvim u redu i prihvatljivo.
            if (sessionData?.Admin?.Id == admin.Id)
            {
                log.LogMessage(Message.INFO_SESSION, "Reusing session", "Admin: " + sessionData.Admin.ToString());
            }
            else
            {
                sessionData = SessionManager.Login(admin);
                // The cookie is HttpOnly, so page scripts cannot read it, and SameSite Strict, so
                // browsers do not send it on cross-site requests. Its path covers the whole site,
                // and its name matches the one Logout deletes.
                Response.Cookies.Append("CodeksSessionId", sessionData.SessionId, new CookieOptions
                {
                    HttpOnly = true,
                    SameSite = SameSiteMode.Strict,
                    Path = "/"
                });
                log.LogMessage(Message.INFO, "Admin logged in: ", admin.Username);
            }

            SaveTraceMessage(ServiceIds.Login, TraceAction.Update
                , typeof(Domain.Administrator)
                , sessionData.Admin.Id
            );

        }


        /// <summary>
        /// Ends the current session and deletes the session cookie even when SessionManager.Logout
        /// reports no session. The log and trace depend on the session type, and a type other than
        /// the two handled gets neither. The response is always the default, empty one.
        /// </summary>
        [HttpPost("logout")]
        public LoginServiceResponse Logout(LoginServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                LoginServiceResponse response=new LoginServiceResponse();
                
                if (SessionManager.Logout(sessionData)) 
                {
                    switch (sessionData.SessionType) 
                    {
                        case SessionTypes.Administrator:
                            log.LogMessage(Message.INFO, "Administrator " + sessionData.Admin + " logged out!", string.Empty);
                            SaveTraceMessage(ServiceIds.Logout, TraceAction.Delete
                                , typeof(Domain.Administrator)
                                , sessionData.Admin.Id
                            );
                            break;
                        case SessionTypes.User:
                            // A user logout also logs the remote IP address and the Referer, which
                            // the administrator case does not.
                            log.LogMessage(Message.INFO, "User " + sessionData.User + " logged out with LoginService!", "RemoteIpAddress: " + RemoteIpAddress + ", Referer: " + Referer);
                            SaveTraceMessage(ServiceIds.Logout, TraceAction.Delete
                                , typeof(Domain.User)
                                , sessionData.User.Id
                            );
                            break;
                    }
                }
                else
                {
                    log.LogMessage(Message.INFO, "Logout from nonexistening session", "");
                }
                Response.Cookies.Delete("CodeksSessionId");
                return response;
            }
        }

        /// <summary>
        /// Returns specific information after a successful authentication
        /// </summary>
        /// <param name="response"></param>
        /// <param name="session"></param>
        void FillLoginResponse(ref LoginServiceResponse response, Application.Managers.Session session)
        {
            response.SessionId = session.SessionId;
            response.SessionType = session.SessionType;
            response.Admin = session.Admin;
            // Language fallback: the admin's language if it is non-empty, otherwise "en". A code
            // that is not in supportedLanguages is then replaced by "en" as well, so an admin
            // whose stored language is missing from that list ends up with "en".
            if (session.Admin != null && session.Admin.Language != null && session.Admin.Language != String.Empty)
                response.DefaultLanguage = session.Admin.Language;
            else
                response.DefaultLanguage = "en";

            // The unconfirmed-notification count is filled only when the session has an Admin;
            // otherwise that field is left untouched.
            if (session.Admin != null)
                response.WaitingNotificationsCount = NotificationsRepository.CountUnConfirmedForAdmin(session.Admin.Id);

            String tmpLang = response.DefaultLanguage;
            if (!FentevoLib.Translations.TranslationManager.supportedLanguages.Exists(lang => lang.Key == tmpLang))
                response.DefaultLanguage = "en";

            response.UserDateTimeSettings = new FentevoLib.UserDateTimeSettings();
            DateTimeFormatInfo DateTimeFormat = new CultureInfo(response.DefaultLanguage, false).DateTimeFormat;
            // The date and time patterns are fixed strings, the same for every language. Dates use
            // two-digit day and month and a four-digit year separated by dots, and times use
            // 24-hour clock with colons.
            response.UserDateTimeSettings.ShortDatePattern = "dd.MM.yyyy";
            response.UserDateTimeSettings.ShortTimePattern = "HH:mm";
            response.UserDateTimeSettings.LongTimePattern = "HH:mm:ss";
            response.UserDateTimeSettings.DateSeparator = ".";
            response.UserDateTimeSettings.TimeSeparator = ":";

            // Update expiry and the activated licence list come straight from the global
            // configuration, not from the session.
            response.UpdatesExpiryDate = CodeksConfigManager.UpdatesExpiryDate;
            response.ActivatedLicences = CodeksConfigManager.LicenseDataItems;
        }



        /// <summary>
        /// Builds the pre-login menu of entry points for anonymous callers and returns it as XML.
        /// Each item starts disabled and is enabled by a license check, and items are numbered in
        /// list order by the running pos counter. Addon and app entries are added only for numbers
        /// above zero, and stay in the list but disabled when unlicensed.
        /// </summary>
        [HttpPost("getdefaultmenu")]
        [AllowAnonymous]
        public async Task<IActionResult> GetDefaultMenu()
        {
            LoginServiceResponse r = new LoginServiceResponse();
            List<UserMenuItem> lumi = new List<UserMenuItem>();
            int pos = 1;
            UserMenuItem umi = new UserMenuItem();
            umi.Name = "mm_codeks_ta_login";
            umi.Url = "ta/adminuserslogin.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.Disabled = true;
            // The first item takes a position only when it is enabled. Without that license it
            // keeps its default Position, and the next item gets 1 instead of 2.
            if (CodeksConfigManager.haveLicense(5, 0)) { umi.Position = pos++; umi.Disabled = false; }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_codeks_ac_login";
            umi.Position = pos++;
            umi.Url = "ac/adminuserslogin.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.Disabled = true;
            if (CodeksConfigManager.haveLicense(4, 0)) { umi.Disabled = false;  }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_codeks_takit_login";
            umi.Position = pos++;
            umi.Url = "takit/adminuserslogin.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.Disabled = true;
            if (CodeksConfigManager.haveLicense(6, 0)) { umi.Disabled = false; }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_user_login";
            umi.Position = pos++;
            umi.Url = "addons/userslogin.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.Disabled = true;
            if (CodeksConfigManager.haveLicense(6, 0) || CodeksConfigManager.haveLicense(5, 0)) { umi.Disabled = false; }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "hotel_apartment_kit";
            umi.Position = pos++;
            umi.Url = "apps/hotelkit/hotelkitlogin.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.Disabled = true;
            if (CodeksConfigManager.haveLicense(11, 0)) { umi.Disabled = false; }
            lumi.Add(umi);

            // With a license, addon 1 has its Url replaced by the login page of each of the hotel,
            // AC and TA licenses held, checked in that order, so TA wins when several are held.
            // For example, with AC and TA both licensed the Url ends as ta/adminuserslogin.html.
            foreach (FentevoLib.Utils.FentevoAddonsItem jai in FentevoLib.Utils.FentevoAddonsNumber.AddonsList)
            {
                if (jai.AddonNumber > 0)
                {
                    umi = new UserMenuItem();
                    umi.Name = jai.Name;
                    umi.Position = pos++;
                    umi.Url = jai.StartUrl;
                    umi.Type = UserMenuItem.UserMenuItemType.addon.ToString();
                    umi.Disabled = true;
                    if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_ADDON, jai.AddonNumber))
                    {
                        umi.Disabled = false;
                        if (jai.AddonNumber == 1) // Access Control
                        {
                            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_HOTEL)) umi.Url = "takit/adminuserslogin.html";
                            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_AC)) umi.Url = "ac/adminuserslogin.html";
                            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_TA)) umi.Url = "ta/adminuserslogin.html";
                        }
                    }
                    lumi.Add(umi);
                }
            }
            // Apps follow the same pattern as addons, keyed by AppNumber, but with no Url
            // override.
            foreach (FentevoLib.Utils.FentevoAppsItem jai in FentevoLib.Utils.FentevoAppsNumber.AppsList)
            {
                if (jai.AppNumber > 0)
                {
                    umi = new UserMenuItem();
                    umi.Name = jai.Name;
                    umi.Position = pos++;
                    umi.Url = jai.StartUrl;
                    umi.Type = UserMenuItem.UserMenuItemType.app.ToString();
                    umi.Disabled = true;
                    if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_APP, jai.AppNumber))
                    {
                        umi.Disabled = false;
                    }
                    lumi.Add(umi);
                }
            }
            r.UserMenu = lumi;
            return Ok(r).AsXml();
        }




        /// <summary>
        /// Builds the admin menu returned after login. An item is enabled only when ACL exists and
        /// grants Menu/Read on the item's action name as a string, and some items also need a
        /// license. Otherwise Disabled keeps its initial value from UserMenuItem. Top-level items
        /// take positions from pos, and each submenu numbers its own children with pos2 starting at
        /// 1.
        /// </summary>
        LoginServiceResponse GetCodeksAdminMenu(LoginServiceRequest request)
        {
            LoginServiceResponse response = new LoginServiceResponse();
            List<UserMenuItem> lumi = new List<UserMenuItem>();

            UserMenuItem umi;
            int pos = 1;
            umi = new UserMenuItem();
            umi.Name = "mm_time_attendance";
            umi.Url = "/modules/showuserstats/showuserstats.html?is_admin=1";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.Attendance;
            umi.Position = pos++;
            // Attendance needs both the (5, 0) license and the Menu/Read right, checked in that
            // order.
            if (CodeksConfigManager.haveLicense(5, 0) && ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, MenuActions.Attendance.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_monitor";
            umi.Url = "/modules/monitor/ackit_monitor_submenu.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.Monitor;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            // Monitor's children are enabled independently of their parent, so a child can be
            // enabled while the Monitor item itself is not. The layouts child also needs addon
            // license 5.
            int pos2 = 1;
            UserMenuItem sumi = new UserMenuItem();
            sumi.Name = "ackit_layouts";
            sumi.Url = "/addons/layouts/ackit_layouts.html";
            sumi.Type = UserMenuItem.UserMenuItemType.addon.ToString();
            sumi.ActionName = MenuActions.LayoutsMonitor;
            sumi.Position = pos2++;
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_ADDON, 5))
            {
                if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
                {
                    sumi.Disabled = false;
                }
            }
            umi.Submenu = new List<UserMenuItem>();
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_monitor";
            sumi.Url = "/modules/monitor/ackit_monitor.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.DeviceStatus;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_presence";
            sumi.Url = "/modules/monitor/ackit_monitor.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.PresenceMonitor;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "ackit_sensors";
            sumi.Url = "/modules/sensors/ackit_sensors.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.Sensors;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "ac_device_statuses";
            sumi.Url = "/modules/devicestatuses/ackit_device_statuses.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.DeviceStatuses;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_settings";
            umi.Url = "/modules/settings/ackit_settings.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.Setting;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            // pos2 is reset so that the Settings children are numbered from 1 again.
            pos2 = 1;
            umi.Submenu = new List<UserMenuItem>();

            sumi = new UserMenuItem();
            sumi.ActionName = MenuActions.AdministratorModule;
            sumi.Name = "mm_administrators";
            sumi.Url = "/modules/administrators/ackit_administrators.html";
            sumi.Type = UserMenuItem.UserMenuItemType.addon.ToString();
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_calendars";
            sumi.Url = "/modules/calendars/ta_calendars.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.CalendarModule;
            sumi.Position = pos2++;
            // Calendars, and statistics below, need the (5, 0) license in addition to the right.
            if (CodeksConfigManager.haveLicense(5, 0))
            {
                if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
                {
                    sumi.Disabled = false;
                }
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_statistics";
            sumi.Url = "/modules/statistics/ackit_statistics.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.StatisticsModule;
            sumi.Position = pos2++;
            if (CodeksConfigManager.haveLicense(5, 0))
            {
                if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
                {
                    sumi.Disabled = false;
                }
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_macros";
            sumi.Url = "/modules/macros/ackit_macros.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.MacroModule;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_counters";
            sumi.Url = "/modules/counters/ackit_counters.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.CounterModule;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_functions_groups";
            sumi.Url = "/modules/functions_groups/ackit_functions_groups.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.FunctionsGroupModule;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_events";
            sumi.Url = "/modules/events/ackit_events.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.In_Out_ref;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "application_preferences";
            sumi.Url = "";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.Prefrences;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "mm_holidays";
            sumi.Url = "/modules/holidays/takit_holidays.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.HolidaysModule;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);

            sumi = new UserMenuItem();
            sumi.Name = "takit_company_organization";
            sumi.Url = "/modules/departments/takit_company_organization.html";
            sumi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            sumi.ActionName = MenuActions.DepartmentModule;
            sumi.Position = pos2++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, sumi.ActionName.ToString()))
            {
                sumi.Disabled = false;
            }
            umi.Submenu.Add(sumi);
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_reports";
            umi.Url = "/modules/reports/ackit_reports.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.ReportModule;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "ac_administrator_dashboard";
            umi.Url = "/modules/admindashboard/ackit_admindashboard.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.AcAdminDashboard;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            // Dashboard children exist only under a TA or AC license. Their Disabled value is
            // computed inline as true when ACL is null or lacks the Menu/Read right. These
            // children get no Url, Type or Position.
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_TA) || CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_AC))
            {
                umi.Submenu = new List<UserMenuItem>
                {
                    new UserMenuItem{Name = "hw_protocol_cards",ActionName=MenuActions.HWProtocolCard, Disabled = ACL == null || !ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, MenuActions.HWProtocolCard.ToString())},
                };
                // The eBol child is added only when addon license 13 is also held.
                if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_ADDON, 13))
                {
                    umi.Submenu.Add(new UserMenuItem { Name = "eBol", ActionName = MenuActions.EBol, Disabled = ACL == null || !ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, MenuActions.EBol.ToString()) });
                }
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "codeks_user_client_logout";
            umi.Url = "";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.Position = pos++;
            // No ActionName is assigned to this item, so the right check uses the ActionName that
            // UserMenuItem starts with.
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_hardware";
            umi.Url = "/modules/hardware/takit_hardware.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.HardwareModule;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_timetables";
            umi.Url = "/modules/timetables/takit_timetables.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.TimeTableModule;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "takit_users";
            umi.Url = "/modules/users/takit_users.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.UserModule;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            // The personal-details child follows the same inline Disabled rule and TA-or-AC
            // license gate as the dashboard children.
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_TA) || CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_AC))
            {
                umi.Submenu = new List<UserMenuItem>
                {
                    new UserMenuItem{Name = "mm_personal_details",ActionName=MenuActions.PersonalDetails, Disabled = ACL == null || !ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, MenuActions.PersonalDetails.ToString())},
                };
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_groups";
            umi.Url = "/modules/groups/takit_groups.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.GroupModule;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_send_tables";
            umi.Url = "/modules/send_tables/ackit_send_tables.html";
            umi.Type = UserMenuItem.UserMenuItemType.core.ToString();
            umi.ActionName = MenuActions.SendTablesModule;
            umi.Position = pos++;
            if (ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "Lunch";
            umi.Url = "";
            umi.Type = UserMenuItem.UserMenuItemType.app.ToString();
            umi.ActionName = MenuActions.LunchKit;
            umi.Position = pos++;
            // This app entry, and the two after the next, combine an app license number with the
            // usual right check; the addon entry between them uses addon license 4. All four have
            // empty Urls.
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_APP, 5) && ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "am_fd_main";
            umi.Url = "";
            umi.Type = UserMenuItem.UserMenuItemType.addon.ToString();
            umi.ActionName = MenuActions.FollowingDoorsModule;
            umi.Position = pos++;
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_ADDON, 4) && ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "mm_screen_keypad_editor";
            umi.Url = "";
            umi.Type = UserMenuItem.UserMenuItemType.app.ToString();
            umi.ActionName = MenuActions.AppScreenEditor;
            umi.Position = pos++;
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_APP, 2) && ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);

            umi = new UserMenuItem();
            umi.Name = "hw_electronic_purse";
            umi.Url = "";
            umi.Type = UserMenuItem.UserMenuItemType.app.ToString();
            umi.ActionName = MenuActions.AppElectronicPurse;
            umi.Position = pos++;
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_APP, 3) && ACL != null && ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Menu, Domain.AdminRight.ActionsEnum.Read, umi.ActionName.ToString()))
            {
                umi.Disabled = false;
            }
            lumi.Add(umi);


            // The export item is added only when addon license 9 is held, and its right is checked
            // with HasAnyRight instead of Menu/Read. It gets no Position, so pos does not advance.
            if (CodeksConfigManager.haveLicense(LicenseFeatures.HAS_FENTEVO_ADDON, 9))
            {
                umi = new UserMenuItem();
                umi.Name = "ta_ZENDENIAExport";
                umi.Url = "";
                umi.Type = UserMenuItem.UserMenuItemType.addon.ToString();
                umi.ActionName = MenuActions.AddonZENDENIAExport;
                if (ACL != null && ACL.HasAnyRight(MenuActions.AddonZENDENIAExport))
                {
                    umi.Disabled = false;
                }
                lumi.Add(umi);
            }

            response.UserMenu = lumi;

            return response;
        }
        /// <summary>
        /// Rebuilds the login payload (session fields, settings and admin menu) for an existing
        /// administrator session; it is reachable under two routes. Any other session type gets an
        /// error with no lock taken. Unlike the login paths, it takes the write lock, opens no
        /// transaction, and passes a fresh empty request to the menu builder.
        /// </summary>
        [HttpPost]        
        [Route("getadminsessiondata")]
        [Route("getcodeksadminmenu")]
        public LoginServiceResponse GetAdminSessionData()
        {
            LoginServiceResponse response = new LoginServiceResponse();
            if (CurrentSessionType != SessionTypes.Administrator)
            {
                response.Status = ServiceResponseBase.ReturnCodeError;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }
            using (LockManager.Locker.WriteLock())
            {            
                FillLoginResponse(ref response, sessionData);
                response.Settings = SettingsRepository.AllSettings();
                var tmpResponse = GetCodeksAdminMenu(new LoginServiceRequest());
                response.UserMenu = tmpResponse.UserMenu;
                SaveTraceMessage(ServiceIds.LoginSessionData, TraceAction.Select
                    , typeof(Domain.Setting));
            }
            return response;
        }


    }
}
