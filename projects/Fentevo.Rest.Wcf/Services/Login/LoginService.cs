/*
 * Serves the login web service: a two-step login, logout, saving and reading application and hotel
 * settings, building the menu trees the client renders, and sending a test email. RequestLogin
 * hands out a login token that Login later checks and removes, so an encrypted login needs the
 * earlier call. Login and the other session-bound calls share the base class's per-request
 * sessionData and ACL, and GetDefaultMenu, GetCodeksAdminMenu and the settings builders turn
 * licenses and those rights into UserMenuItem and SettingsTab lists. Methods that touch the
 * database take a LockManager lock, open a connection and begin a transaction in that order, and
 * commit as their last step before returning.
 */
using System.Collections.Generic;
using System.Net.Mail;
using System.ServiceModel;
using System.ServiceModel.Web;
using MimeKit;
using MailKit.Net.Smtp;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;
using System;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib;
using System.Linq;
using Fentevo.Rest.Services.AddonModules.UsersLogin;
using MailKit.Security;
using Fentevo.FentevoLib.Translations;
using PelmeRia;
using System.Threading.Tasks;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.DAL;
using static Fentevo.Rest.Services.CommonRestApi;
using Fentevo.FentevoLib.Logger;
using System.Globalization;

namespace Fentevo.Rest.Services.Login
{
    /// <summary>
    /// Implements ILoginService on top of ServiceBase, which supplies sessionData, ACL, the rights
    /// checks, GetLogger, GetRemoteIP and SaveTraceMessage that every method here relies on.
    /// </summary>
    internal class LoginService : ServiceBase, ILoginService
    {
        /// <summary>
        /// Chains to the validating constructor with true, so a default-constructed service behaves
        /// exactly like new LoginService(true).
        /// </summary>
        public LoginService()
            : this(true)
        {
        }

        /// <summary>
        /// Hands the validate flag to ServiceBase unchanged; this class does not read it anywhere
        /// else.
        /// </summary>
        public LoginService(bool validate)
            : base(validate)
        {
        }

        /// <summary>
        /// First step of the login handshake; no lock or transaction is taken because it only reads
        /// configuration and asks SessionManager for a token.
        /// </summary>
        public LoginServiceResponse RequestLogin(LoginServiceRequest request)
        {
            LoginServiceResponse response = new LoginServiceResponse();          
            // With AD authentication on, both ServerArg fields stay unset and the client gets an
            // empty response, so it has no token to send back as ClientArg1 in Login.
            if (!CodeksConfigManager.isADAuthentication)
            {
                response.ServerArg1 = CodeksConfigManager.SystemGUID;
                // The token is tied to the client's ClientArg1; Login later checks that same
                // ClientArg1 with ValidLoginToken and removes it, so each token serves one login
                // attempt.
                response.ServerArg2 = SessionManager.GetLoginToken(request.ClientArg1);
            }
            return response;
        }

        /// <summary>
        /// Performs the credential check and, on success, creates or reuses a session, sets the
        /// session cookie and returns settings and the admin menu. The using order (lock,
        /// connection, transaction) means disposal runs in reverse, so the transaction is released
        /// before the connection closes and the lock is freed last.
        /// </summary>
        public LoginServiceResponse Login(LoginServiceRequest request)
        {
            // An upgradable read lock lets other readers proceed in parallel while this request
            // reads admins and settings.
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                bool isLogedIn = false;
                LoginServiceResponse response = new LoginServiceResponse();

                // Blank or whitespace-only credentials return an empty response with default
                // Status, before any trace and before Commit, so nothing is recorded for such a
                // call.
                if (String.IsNullOrWhiteSpace(request.Username) || String.IsNullOrWhiteSpace(request.Password))
                    return response;

                // LicenseOk is filled before any check so even failed responses carry it, and it
                // later decides both whether a correct password is accepted and which failure
                // reason the client sees.
                response.LicenseOk = CodeksConfigManager.hasValidCoreProductLicense;
                response.DefaultLanguage = CodeksConfigManager.codeksDefaultLanguage;

                // isLoginValid gates the credential check below; only the token branches can clear
                // it, and when cleared the response keeps the Status and Message set there.
                bool isLoginValid = true;
                string clientToken = string.Empty;
                string serverToken = string.Empty;
                
                // A non-empty ClientArg1 marks an encrypted login that must match a token issued
                // by RequestLogin.
                if (!string.IsNullOrWhiteSpace(request.ClientArg1))
                {
                    if (SessionManager.ValidLoginToken(request.ClientArg1))
                    {
                        clientToken = request.ClientArg1;
                        // The server token is read before RemoveToken runs, because after removal
                        // SessionManager would no longer hold the pair for this ClientArg1.
                        serverToken = SessionManager.GetServerToken(request.ClientArg1);
                        // Removing the token right after reading it makes it single-use: sending
                        // the same ClientArg1 again fails ValidLoginToken and yields Status -4.
                        SessionManager.RemoveToken(clientToken);
                    }
                    else
                    {
                        // Reached when ClientArg1 was sent but SessionManager does not know it,
                        // for example a token already consumed by an earlier Login.
                        response.Status = -4;
                        response.Message = "There was a problem with server authentication. Please reload page and try again";                        
                        isLoginValid = false;
                    }
                }
                else
                {
                    // Without ClientArg1 the plain password path is used, which only proceeds when
                    // MandatoryEncryptionLogin is off; then clientToken and serverToken stay empty
                    // strings for AdminsRepository.Login.
                    if (CodeksConfigManager.MandatoryEncryptionLogin)
                    {
                        response.Status = -3;
                        response.Message = "Plain password login is not allowed";
                        isLoginValid = false;
                    }
                }
                if (isLoginValid)
                {
                    // The remote address is passed into AdminsRepository.Login along with both
                    // tokens, so the repository receives everything it needs to decide and record
                    // the attempt.
                    string remoteIp = GetRemoteIP();
                    // A null result is treated as a failed login in the else branch below.
                    Administrator admin = AdminsRepository.Login(request.Username, request.Password, clientToken, serverToken, remoteIp);
                    // Valid credentials are still refused when LicenseOk is false; that case falls
                    // into the failure branch, which then reports the missing license instead of a
                    // bad password.
                    if ((admin != null) && (response.LicenseOk))
                    {
                        // When the request already carries a session for the same admin id, that
                        // session is kept: no new session is created and no new cookie is sent.
                        if (sessionData?.Admin?.Id == admin.Id)
                        {
                            SaveTraceMessage(ServiceIds.Login, TraceAction.LOGIN, sessionData.Admin.GetType(), sessionData.Admin.Id);
                            FillLoginResponse(ref response, sessionData);
                            isLogedIn = true;
                            // After the reuse log, control continues to the shared steps after the
                            // if/else, which set SessionType and fill the response from the same
                            // sessionData.
                            GetLogger().LogMessage(Message.SESSION_REUSED, "Reusing session", "Admin: " + sessionData.Admin);
                        }

                        else
                        {
                            // SessionManager.Login replaces sessionData, so every following step
                            // in this method (SessionType, FillLoginResponse, the trace) works
                            // with the newly created session.
                            sessionData = SessionManager.Login(admin);
                            // The session id goes into a raw header string; HttpOnly keeps page
                            // scripts from reading it, SameSite=Strict keeps it off cross-site
                            // requests and Path=/ makes every service path receive it.
                            string clientCookie = "Set-Cookie: CodeksSessionId=" + sessionData.SessionId + "; HttpOnly; SameSite=Strict; Path=/";
                            WebOperationContext.Current.OutgoingResponse.Headers.Add(clientCookie);
                        }

                        // Copies the session type; FillLoginResponse on the next line sets the
                        // same field from the same session.
                        response.SessionType = sessionData.SessionType;

                        FillLoginResponse(ref response, sessionData);
                        isLogedIn = true;

                        // Logs the username from the request rather than from the session, so the
                        // log shows exactly what the client submitted.
                        GetLogger().LogMessage(Message.LOGIN, "User logged in!", request.Username);
                        SaveTraceMessage(ServiceIds.Login, TraceAction.LOGIN, sessionData.Admin.GetType(), sessionData.Admin.Id);
                    }
                    else
                    {
                        // Failure path: the trace uses admin id 0 and stores the submitted
                        // username as its message, because there is no admin object to reference.
                        GetLogger().LogMessage(Message.LOGIN, "Login error", request.Username);
                        SaveTraceMessage(ServiceIds.Login, TraceAction.LOGGING_FAILED, typeof(Administrator), 0, request.Username);
                        // Status -1 with an untranslated message key; the client receives the key
                        // mm_login_failed and the Translated flag set to false.
                        response.Status = -1;
                        response.Message = "mm_login_failed";
                        response.Translated = false;
                        // ClientMessage is replaced with a fresh list before AddMessagePart, so
                        // the client receives exactly two parts: the generic failure key, then one
                        // reason key.
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("mm_login_failed", false, 0));
                        // Example: correct password but no valid core license gives a non-null
                        // admin and LicenseOk false, so this branch adds
                        // csm_no_valid_license_code; a wrong password with a valid license adds
                        // csm_invalid_username_or_password.
                        if (response.LicenseOk)
                            response.AddMessagePart(new MessageToTranslate("csm_invalid_username_or_password", false, 0));
                        else
                            response.AddMessagePart(new MessageToTranslate("csm_no_valid_license_code", false, 0));
                    }
                }
                // Only a successful login carries settings and the menu; every other outcome,
                // including the token and plain-password refusals, gets empty license lists
                // instead.
                if (isLogedIn)
                {
                    response.Settings = SettingsRepository.AllSettings();
                    // The menu is built from license checks and ACL; the same builder is reused by
                    // GetAdminSessionData.
                    LoginServiceResponse responseCodeksMenu = GetCodeksAdminMenu(request);
                    response.UserMenu = responseCodeksMenu.UserMenu;
                }
                else
                {
                    // Empty lists rather than null, so a failed response still serializes both
                    // license collections.
                    response.LicenseData = new List<string>();
                    response.SerialData = new List<Application.Services.DataTypes.LicenseDataObject>();
                }

                // Commit runs for both success and failure once the credential-blank check has
                // passed; only the early return above skips it.
                transaction.Commit();
                return response;
            }
        }

        /// <summary>
        /// Ends the caller's session, records the logout for admin sessions, commits, then tells
        /// the browser to drop the session cookie. It reads sessionData fields directly, so it
        /// expects the request to belong to an existing session.
        /// </summary>
        public LoginServiceResponse Logout(LoginServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                LoginServiceResponse response = new LoginServiceResponse();

                // SessionManager.Logout is called first; the local sessionData object is still
                // read afterwards for the log and trace entries.
                SessionManager.Logout(sessionData);

                // Sessions of any other type are ended without a log line or trace.
                if (sessionData.SessionType == SessionTypes.ADMIN_SESSION)   //napravi trace samo za admin session
                {
                    GetLogger().LogMessage(Message.LOGIN, "User logged out!", sessionData.Username);
                    SaveTraceMessage(ServiceIds.Logout, TraceAction.LOGOUT, sessionData.Admin.GetType(), sessionData.Admin.Id);
                }

                // The commit comes before the cookie header, so the trace is persisted even if
                // writing the header fails.
                transaction.Commit();
                // Sending the cookie name with an empty value and the same attributes as at login
                // overwrites the stored session id on the client.
                string clientCookie = "Set-Cookie: CodeksSessionId=; HttpOnly; SameSite=Strict; Path=/";
                WebOperationContext.Current.OutgoingResponse.Headers.Add(clientCookie);
                return response;
            }
        }

        /// <summary>
        /// Saves settings under a write lock, because it changes stored settings and then
        /// reconfigures the running system. After the rights check it either filters settings by
        /// kit license or saves them all, then reloads configuration, resets the import timer,
        /// traces and commits.
        /// </summary>
        public LoginServiceResponse SaveSettings(LoginServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                LoginServiceResponse response = new LoginServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                // Required right: ACCESS on the MODULE SETTINGS_APPLICATION; checkAdminAnyRights
                // passes when the admin holds any right in the list, and here the list has one
                // entry.
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.ACCESS, AdminRight.MenuActions.SETTINGS_APPLICATION.ToString()));

                // On a missing right the method returns before Commit with nothing saved and the
                // rights message filled by InsufficientLoginRights.
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientLoginRights(ref response, AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.ACCESS, AdminRight.MenuActions.SETTINGS_APPLICATION.ToString());
                    return response;
                }

                // Kit-only mode: KitId or KitApartmentId licensed while neither
                // KitTimeAttendanceId nor KitAccessId is. Example: KitId alone enters this branch;
                // KitId plus KitAccessId goes to the else branch and saves every submitted setting
                // unfiltered.
                if ((CodeksConfigManager.haveLicense(AddoneIds.KitId, 0) || CodeksConfigManager.haveLicense(AddoneIds.KitApartmentId, 0)) &&
                    !CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId, 0) && !CodeksConfigManager.haveLicense(AddoneIds.KitAccessId, 0))
                {
                    // Admin editing happens only in kit-only mode and only when the request
                    // carries an Admin object; otherwise just the settings are processed.
                    if (request.Admin != null)
                    { 
                        // We handle creating admins only if we don't have proper licenses and management system is accessed from TAKit or AKit
                        rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.ACCESS, AdminRight.MenuActions.SETTINGS_ADMINISTRATORS.ToString()));

                        // Editing the admin additionally needs ACCESS on SETTINGS_ADMINISTRATORS;
                        // failing it returns before any setting is saved, even though the first
                        // rights check passed.
                        if (!checkAdminAnyRights(rights))
                        {
                            InsufficientLoginRights(ref response, AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.ACCESS, AdminRight.MenuActions.SETTINGS_ADMINISTRATORS.ToString());
                            return response;
                        }

                        // The stored admin is loaded so its SuperHero value can be copied onto the
                        // incoming object; whatever the client sent in that field is overwritten.
                        Administrator admin = FentevoObjectCollection<Administrator>.Get(request.Admin.Id);

                        request.Admin.SuperHero = admin.SuperHero;

                        // CheckPassword takes request.Admin by ref, so it may replace the object
                        // before Update stores it and before it is echoed in the response.
                        AdminsRepository.CheckPassword(ref request.Admin);
                        AdminsRepository.Update(request.Admin);
                        response.Admin = request.Admin;
                        // This trace records the admin update by id, separately from the settings
                        // traces written further down.
                        SaveTraceMessage(TraceAction.UPDATE, typeof(Administrator), request.Admin.Id);
                    }

                    // When both kit licenses are present the TAKit key list wins: the else-if
                    // means ApartmentKitSettingKeys is never consulted in that case.
                    bool haveTAKitLicense = CodeksConfigManager.haveLicense(AddoneIds.KitId, 0);
                    bool haveApartmentKitLicense = CodeksConfigManager.haveLicense(AddoneIds.KitApartmentId, 0);
                    List<Setting> settingsToSave = new List<Setting>();

                    // Settings whose key is not on the allowed list are dropped without error.
                    // Example: with only the apartment license, a key found in TAKitSettingKeys
                    // but not in ApartmentKitSettingKeys is silently discarded.
                    foreach (Setting setting in request.Settings)
                    {
                        if (haveTAKitLicense)
                        {
                            if (SettingsRepository.TAKitSettingKeys.Contains(setting.Key))
                            {
                                settingsToSave.Add(setting);
                            }
                        }
                        else if (haveApartmentKitLicense)
                        {
                            if (SettingsRepository.ApartmentKitSettingKeys.Contains(setting.Key))
                            {
                                settingsToSave.Add(setting);
                            }
                        }
                    }

                    // Tracing must run before SaveSettings, because TraceSettingsChanges reads the
                    // stored values to compare; after saving, old and new would be equal and
                    // nothing would be traced.
                    TraceSettingsChanges(settingsToSave);
                    SettingsRepository.SaveSettings(settingsToSave);
                }
                else
                {
                    // Same order as the filtered branch: compare against stored values first, then
                    // save.
                    TraceSettingsChanges(request.Settings);
                    SettingsRepository.SaveSettings(request.Settings);
                }

                // Reloads the configuration after saving so license checks and settings read from
                // CodeksConfigManager see the new values, including the license check on the next
                // line.
                CodeksConfigManager.Configure(true);

                // Ponovo postavi timer za importCommands jer su mozda promjenjene postavke
                if (CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId))
                {
                    TimerManager.SetupImportCommandsTimer();
                }

                // One summary trace for the whole save, written after the per-setting traces from
                // TraceSettingsChanges.
                SaveTraceMessage(TraceAction.UPDATE, typeof(Setting));

                // Commit is the last step, so an exception anywhere earlier, including during
                // reconfiguration, leaves the transaction uncommitted when it is disposed.
                transaction.Commit();

                return response;
            }
        }

        /// <summary>
        /// Writes one trace entry per submitted setting whose value differs from what is stored, by
        /// comparing against a single snapshot from AllSettings. It must be called before the new
        /// settings are saved.
        /// </summary>
        void TraceSettingsChanges(List<Setting> newSettings)
        {
            // One snapshot for the whole loop, so each comparison is against the stored state
            // before this save.
            List<Setting> oldSettings = SettingsRepository.AllSettings();

            foreach (Setting setting in newSettings)
            {
                // The message starts empty each iteration; if it stays empty no trace is written
                // for that setting.
                string traceMessage = string.Empty;                
                // Linear search by key; null when the setting does not exist yet, which sends it
                // to the new-setting branch.
                Setting oldSetting = oldSettings.Find(s => s.Key == setting.Key);
                // Only the exact key mail_password is masked; every other key shows real old and
                // new values in the trace.
                bool hideValues = setting.Key == "mail_password";
                if (oldSetting != null)
                {
                    if (oldSetting.Value != setting.Value)
                    {
                        // Example: stored Value "10", new Value "20" for key k gives "k 10->20";
                        // for mail_password it gives "mail_password ***->***", recording that a
                        // change happened without its content.
                        traceMessage = traceMessage + setting.Key + " " + (hideValues ? "***" : oldSetting.Value)  + "->" + (hideValues ? "***" : setting.Value);
                    }
                    // Value and ExtendedValue are checked independently, so a setting changing
                    // both produces both parts in one message.
                    if (oldSetting.ExtendedValue != setting.ExtendedValue)
                    {
                        traceMessage = traceMessage + setting.Key + "-extended " + (hideValues ? "***" : oldSetting.ExtendedValue) + "->" + (hideValues ? "***" : setting.ExtendedValue);
                    }
                }
                else
                {
                    // A setting with no stored counterpart always yields a non-empty message with
                    // its value and extended value, so it is always traced.
                    traceMessage = traceMessage + setting.Key + "->" + (hideValues ? "***" : setting.Value);
                    traceMessage = traceMessage + setting.Key + "-extended->" + (hideValues ? "***" : setting.ExtendedValue);
                }
                // Unchanged settings leave the message empty and are skipped, so resubmitting the
                // same values writes no per-setting traces.
                if (!string.IsNullOrEmpty(traceMessage))
                {                    
                    SaveTraceMessage(TraceAction.UPDATE, typeof(Setting), 0, traceMessage);
                }
            }
        }

        /// <summary>
        /// Returns the current session id, admin and one per-admin setting for the caller; without
        /// a session the response is empty and no lock is taken.
        /// </summary>
        public LoginServiceResponse GetCameraFeeds()
        {
            LoginServiceResponse response = new LoginServiceResponse();
            // sessionData is read once into a local so the null check and the later uses see the
            // same session object.
            Session session = sessionData;
            if (session != null)
            {
                using (LockManager.Locker.UpgradableReadLock())
                {
                    response.SessionId = session.SessionId;
                    response.Admin = session.Admin;
                    // The setting key is built from the admin id, for example admin id 7 gives
                    // "OpenCameraFeedsForAdmin_7".
                    Setting openFeedSettings  = SettingsRepository.GetSetting("OpenCameraFeedsForAdmin_" + response.Admin.Id.ToString().Trim());
                    response.Settings = new List<Setting>();
                    // The response's Settings list holds just this one entry, as returned by
                    // GetSetting.
                    response.Settings.Add(openFeedSettings);
                    // The trace is recorded under ServiceIds.DlaLive with the session admin's id.
                    SaveTraceMessage(ServiceIds.DlaLive, TraceAction.LOGOUT, typeof(Administrator), session.Admin.Id);
                }
            }

            return response;
        }

        /// <summary>
        /// Copies session fields into a login response and derives the display language,
        /// notification count, date and time patterns and license info. It is shared by Login and
        /// GetAdminSessionData so both return the same shape.
        /// </summary>
        private void FillLoginResponse(ref LoginServiceResponse response, Session session)
        {
            response.SessionId = session.SessionId;
            response.SessionType = session.SessionType;
            response.Admin = session.Admin;

            // A missing or empty admin language falls back to "en"; a whitespace-only language
            // passes this check and is handled by the supported-language check below.
            if ((session.Admin != null) && (session.Admin.Language != null) && (session.Admin.Language != string.Empty))
                response.DefaultLanguage = session.Admin.Language;
            else
                response.DefaultLanguage = "en";
            // The unconfirmed notification count is only queried when the session has an admin;
            // otherwise the field keeps its default.
            if (session.Admin != null)
                response.WaitingNotificationsCount = NotificationsRepository.CountUnConfirmedForAdmin(session.Admin.Id);

            string tmpLang = response.DefaultLanguage;
            // The language must be a key in supportedLanguages. Example: admin language "xx"
            // passes the first check but is not supported, so DefaultLanguage becomes "en".
            if (!TranslationManager.supportedLanguages.Exists(lang => lang.Key == tmpLang))
                response.DefaultLanguage = "en";

            response.UserDateTimeSettings = new UserDateTimeSettings();
            DateTimeFormatInfo info = new CultureInfo(response.DefaultLanguage, false).DateTimeFormat;
            // The patterns are fixed and do not depend on the chosen language: both "en" and any
            // other supported language receive dd.MM.yyyy, HH:mm and HH:mm:ss with "." and ":"
            // separators.
            response.UserDateTimeSettings.ShortDatePattern = "dd.MM.yyyy";
            response.UserDateTimeSettings.ShortTimePattern = "HH:mm";
            response.UserDateTimeSettings.LongTimePattern = "HH:mm:ss";
            response.UserDateTimeSettings.DateSeparator = ".";
            response.UserDateTimeSettings.TimeSeparator = ":";
            // License-related fields come straight from configuration, so they reflect the state
            // at the time of this call.
            response.UpdatesExpiryDate = CodeksConfigManager.UpdatesExpiryDate;
            response.ActivatedLicences = CodeksConfigManager.LicenseDataItems;
        }

        /// <summary>
        /// Builds the flat list of login entry points: five fixed core items, then one item per
        /// numbered addon and app. Each item starts disabled and is enabled only by its license,
        /// and positions come from one shared counter.
        /// </summary>
        public LoginServiceResponse GetDefaultMenu()
        {
            LoginServiceResponse response = new LoginServiceResponse();

            List<UserMenuItem> categories = new List<UserMenuItem>();

            UserMenuItem tmp;
            // Shared position counter; each item that takes a position advances it, so positions
            // follow the order items are added.
            int counter = 1;

            // *** Core menu items ****
            
            // Time attendance
            tmp = new UserMenuItem();
            tmp.Name = "mm_codeks_ta_login";
            tmp.Url = "ta/adminuserslogin.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.Disabled = true;

            // Only this first item takes a position conditionally. Example: with the TA license it
            // gets Position 1 and the access item 2; without it, it keeps its default Position and
            // the access item gets 1.
            if (CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId))
            {
                tmp.Position = counter++;
                tmp.Disabled = false;
            }

            categories.Add(tmp);
            
            // Access manager
            tmp = new UserMenuItem();
            tmp.Name = "mm_codeks_ac_login";
            // From here every core item takes the next position whether or not it ends up enabled.
            tmp.Position = counter++;
            tmp.Url = "ac/adminuserslogin.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.Disabled = true;

            if (CodeksConfigManager.haveLicense(AddoneIds.KitAccessId))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_codeks_takit_login";
            tmp.Position = counter++;
            tmp.Url = "takit/adminuserslogin.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.Disabled = true;

            if (CodeksConfigManager.haveLicense(AddoneIds.KitId))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_user_login";
            tmp.Position = counter++;
            tmp.Url = "addons/userslogin.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.Disabled = true;

            // The user login item is enabled by either KitId or the time attendance license.
            if (CodeksConfigManager.haveLicense(AddoneIds.KitId) || CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            // Hotel kit
            tmp = new UserMenuItem();
            tmp.Name = "hotel_apartment_kit";
            tmp.Position = counter++;
            tmp.Url = "apps/hotelkit/hotelkitlogin.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.Disabled = true;

            if (CodeksConfigManager.haveLicense(AddoneIds.KitApartmentId))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            // *** Addons ***

            foreach (FentevoAddonsItem addone in FentevoAddonsNumber.AddonsList)
            {
               // Entries with AddonNumber 0 or less are skipped entirely and do not consume a
               // position.
               if (addone.AddonNumber > 0)
               {
                    tmp = new UserMenuItem();
                    tmp.Name = addone.Name;
                    tmp.Url = addone.StartUrl;
                    tmp.Type = UserMenuItem.UserMenuItemType.addon.ToString();
                    tmp.Disabled = true;
                    tmp.Position = counter++;

                    // Addon licenses are checked as ModuleId with the addon's own number.
                    if (CodeksConfigManager.haveLicense(AddoneIds.ModuleId, addone.AddonNumber))
                    { 
                        tmp.Disabled = false;

                        // Addon number 1 is redirected to a kit login page. The three checks run
                        // in sequence and the last match wins: with both KitId and
                        // KitTimeAttendanceId licensed, the URL ends as ta/adminuserslogin.html.
                        if (addone.AddonNumber == 1)
                        {
                            if (CodeksConfigManager.haveLicense(AddoneIds.KitId))
                                tmp.Url = "takit/adminuserslogin.html";

                            if (CodeksConfigManager.haveLicense(AddoneIds.KitAccessId))
                                tmp.Url = "ac/adminuserslogin.html";

                            if (CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId))
                                tmp.Url = "ta/adminuserslogin.html";
                        }
                    }
                    categories.Add(tmp);
                }
            }

            // Apps follow the same pattern as addons, positioned after them, with licenses checked
            // as AppId plus the app number.
            foreach(FentevoAppsItem app in FentevoAppsNumber.AppsList)
            {
                if(app.AppNumber > 0)
                {
                    tmp = new UserMenuItem();
                    tmp.Name = app.Name;
                    tmp.Url = app.StartUrl;
                    tmp.Type = UserMenuItem.UserMenuItemType.app.ToString();
                    tmp.Disabled = true;
                    tmp.Position = counter++;

                    if (CodeksConfigManager.haveLicense(AddoneIds.AppId, app.AppNumber))
                    {
                        tmp.Disabled = false;
                    }

                    categories.Add(tmp);
                }
            }

            response.UserMenu = categories;

            return response;
        }

        /// <summary>
        /// Builds the admin menu tree that Login and GetAdminSessionData return. Each item is only
        /// ever switched to Disabled = false, when its license (if any) and a VIEW right on the
        /// MODULE in ACL both hold, so an item failing its checks keeps the Disabled value
        /// UserMenuItem starts with. Top-level positions share one counter and each submenu numbers
        /// its children from 1.
        /// </summary>
        public LoginServiceResponse GetCodeksAdminMenu(LoginServiceRequest request)
        {
            LoginServiceResponse response = new LoginServiceResponse();
            
            List<UserMenuItem> categories = new List<UserMenuItem>();
            UserMenuItem tmp;
            // Top-level counter; submenu items use their own counters, so their positions are
            // relative to their parent.
            int counter = 1;

            tmp = new UserMenuItem();
            tmp.Name = "mm_time_attendance";
            tmp.Url = "/modules/showuserstats/showuserstats.html?is_admin=1";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.TimeAttendanceMenuItemId;
            tmp.Position = counter++;

            // This item needs both the time attendance license and the right; the null check on
            // ACL comes first, so a request without ACL leaves the item unchanged instead of
            // calling HasRight.
            if (CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId) && !(ACL is null) && ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.TimeAttendanceMenuItemId.ToString()))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_monitor";
            tmp.Url = "/modules/monitor/ackit_monitor_submenu.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.MONITOR;
            tmp.Position = counter++;
            
            // The right is looked up by the item's ActionName text, so renaming the MenuActions
            // value changes which right enables the item.
            if (!(ACL is null) && ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString()))
            {
                tmp.Disabled = false;
            }

            // Numbering restarts at 1 for the monitor submenu.
            int monitorItemCounter = 1;
            tmp.Submenu = new List<UserMenuItem>();

                UserMenuItem subSub = new UserMenuItem();
                subSub.Name = "ackit_layouts";
                subSub.Url = "/addons/layouts/ackit_layouts.html";
                subSub.Type = UserMenuItem.UserMenuItemType.addon.ToString();
                subSub.ActionName = AdminRight.MenuActions.LAYOUTS;
                subSub.Position = monitorItemCounter++;

                // The layouts entry needs ModuleId 5 licensed in addition to its right.
                if(CodeksConfigManager.haveLicense(AddoneIds.ModuleId, 5))
                {
                    if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                    {
                        subSub.Disabled = false;
                    }
                }
                
                tmp.Submenu.Add(subSub);
             
                subSub = new UserMenuItem();
                // Shares its display name with the parent but is enabled by MONITOR_ID, so the
                // parent and this child can be switched independently.
                subSub.Name = "mm_monitor";
                subSub.Url = "/modules/monitor/ackit_monitor.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.MONITOR_ID;
                subSub.Position = monitorItemCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "mm_presence";
                // Uses the same URL as the monitor entry; the two are told apart by ActionName.
                subSub.Url = "/modules/monitor/ackit_monitor.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.PRESENCE;
                subSub.Position = monitorItemCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }
                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "ackit_sensors";
                subSub.Url = "/modules/sensors/ackit_sensors.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.SENSORS;
                subSub.Position = monitorItemCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }
                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "ac_device_statuses";
                subSub.Url = "/modules/devicestatuses/ackit_device_statuses.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.ELECTRONIC_LOCKS;
                subSub.Position = monitorItemCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_settings";
            tmp.Url = "/modules/settings/ackit_settings.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.SETTINGS;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            // Numbering restarts at 1 for the settings submenu.
            int settingsSubmenuCounter = 1;
            tmp.Submenu = new List<UserMenuItem>();

                subSub = new UserMenuItem();
                subSub.Name = "mm_administrators";
                subSub.Url = "/modules/administrators/ackit_administrators.html";
                subSub.Type = UserMenuItem.UserMenuItemType.addon.ToString();
                subSub.ActionName = AdminRight.MenuActions.SETTINGS_ADMINISTRATORS;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "mm_calendars";
                subSub.Url = "/modules/calendars/ta_calendars.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.CALENDARS;
                subSub.Position = settingsSubmenuCounter++;

                // Calendars and, below, statistics also require the time attendance license;
                // without it they stay in their initial state regardless of rights.
                if (CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId))
                {
                    if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                    {
                        subSub.Disabled = false;
                    }
                }

                tmp.Submenu.Add(subSub);


                subSub = new UserMenuItem();
                subSub.Name = "mm_statistics";
                subSub.Url = "/modules/statistics/ackit_statistics.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.STATISTIC;
                subSub.Position = settingsSubmenuCounter++;

                if (CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId))
                {
                    if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                    {
                        subSub.Disabled = false;
                    }
                }

                tmp.Submenu.Add(subSub);


                subSub = new UserMenuItem();
                subSub.Name = "mm_macros";
                subSub.Url = "/modules/macros/ackit_macros.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.MACROS;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "mm_counters";
                subSub.Url = "/modules/counters/ackit_counters.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.COUNTER;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "mm_functions_groups";
                subSub.Url = "/modules/functions_groups/ackit_functions_groups.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.FUNCTIONS_GROUPS;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "mm_events";
                subSub.Url = "/modules/events/ackit_events.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.EVENTS;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "application_preferences";
                subSub.Url = "";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.SETTINGS_APPLICATION;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);

                subSub = new UserMenuItem();
                subSub.Name = "mm_holidays";
                subSub.Url = "/modules/holidays/takit_holidays.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.HOLIDAYS;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);
                        
                subSub = new UserMenuItem();
                subSub.Name = "takit_company_organization";
                subSub.Url = "/modules/departments/takit_company_organization.html";
                subSub.Type = UserMenuItem.UserMenuItemType.core.ToString();
                subSub.ActionName = AdminRight.MenuActions.DEPARTMENTS;
                subSub.Position = settingsSubmenuCounter++;

                if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, subSub.ActionName.ToString())))
                {
                    subSub.Disabled = false;
                }

                tmp.Submenu.Add(subSub);
            
                
            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_reports";
            tmp.Url = "/modules/reports/ackit_reports.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.REPORT;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "ac_administrator_dashboard";
            tmp.Url = "/modules/admindashboard/ackit_admindashboard.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.ADMINISTRATORS_DASHBOARD;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            // The dashboard gets a submenu only with the time attendance or access license;
            // otherwise Submenu is not assigned here. The inline items set Disabled directly as
            // the inverse of the check: true when ACL is null or lacks the VIEW right.
            if(CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId) || CodeksConfigManager.haveLicense(AddoneIds.KitAccessId))
            {
                tmp.Submenu = new List<UserMenuItem>()
                {
                    new UserMenuItem() { Name = "hw_protocol_cards", ActionName = AdminRight.MenuActions.HW_PROTOCOL_CARDS, Disabled = ( (ACL is null) || !ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.HW_PROTOCOL_CARDS.ToString()))}
                };

                // eBol is appended only when ModuleId 13 is licensed as well.
                if(CodeksConfigManager.haveLicense(AddoneIds.ModuleId, 13))
                {
                    tmp.Submenu.Add(new UserMenuItem() { Name = "eBol", ActionName = AdminRight.MenuActions.EBOL, Disabled = ( (ACL is null) || !ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.EBOL.ToString()))});
                }
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "codeks_user_client_logout";
            tmp.Url = "";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_hardware";
            tmp.Url = "/modules/hardware/takit_hardware.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.HARDWARE;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_timetables";
            tmp.Url = "/modules/timetables/takit_timetables.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.TIMETABLES;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "takit_users";
            tmp.Url = "/modules/users/takit_users.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.USERS;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            // Same pattern as the dashboard: the personal details child exists only with the time
            // attendance or access license, and its Disabled is computed inline.
            if (CodeksConfigManager.haveLicense(AddoneIds.KitTimeAttendanceId) || CodeksConfigManager.haveLicense(AddoneIds.KitAccessId))
            {
                tmp.Submenu = new List<UserMenuItem>()
                {
                    new UserMenuItem() { Name = "mm_personal_details", ActionName = AdminRight.MenuActions.PERSONAL_DETAILS, Disabled = ( (ACL is null) || !ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, AdminRight.MenuActions.PERSONAL_DETAILS.ToString()))}
                };
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_groups";
            tmp.Url = "/modules/groups/takit_groups.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.GROUPS;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_send_tables";
            tmp.Url = "/modules/send_tables/ackit_send_tables.html";
            tmp.Type = UserMenuItem.UserMenuItemType.core.ToString();
            tmp.ActionName = AdminRight.MenuActions.SEND_TABLE;
            tmp.Position = counter++;

            if ((!(ACL is null)) && (ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString())))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);
#region Apps

            // Apps
            tmp = new UserMenuItem();
            tmp.Name = "Lunch";
            tmp.Url = "";
            tmp.Type = UserMenuItem.UserMenuItemType.app.ToString();
            tmp.ActionName = AdminRight.MenuActions.LUNCH;
            tmp.Position = counter++;

            // The license check is evaluated first; with && short-circuiting, ACL is consulted
            // only for licensed apps.
            if (CodeksConfigManager.haveLicense(AddoneIds.AppId, 5) && (!(ACL is null)) && ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString()))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            // Addones
            tmp = new UserMenuItem();
            tmp.Name = "am_fd_main";
            tmp.Url = "";
            tmp.Type = UserMenuItem.UserMenuItemType.addon.ToString();
            tmp.ActionName = AdminRight.MenuActions.FOODBOOK;
            tmp.Position = counter++;

            // The addon item here is licensed through ModuleId 4, while the neighbouring app items
            // use AppId numbers.
            if (CodeksConfigManager.haveLicense(AddoneIds.ModuleId, 4) && (!(ACL is null)) && ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString()))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "mm_screen_keypad_editor";
            tmp.Url = "";
            tmp.Type = UserMenuItem.UserMenuItemType.app.ToString();
            tmp.ActionName = AdminRight.MenuActions.KEYPAD_EDITOR;
            tmp.Position = counter++;

            if (CodeksConfigManager.haveLicense(AddoneIds.AppId, 2) && (!(ACL is null)) && ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString()))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            tmp = new UserMenuItem();
            tmp.Name = "hw_electronic_purse";
            tmp.Url = "";
            tmp.Type = UserMenuItem.UserMenuItemType.app.ToString();
            tmp.ActionName = AdminRight.MenuActions.ELECTRONIC_PURSE;
            tmp.Position = counter++;

            if (CodeksConfigManager.haveLicense(AddoneIds.AppId, 3) && (!(ACL is null)) && ACL.HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.VIEW, tmp.ActionName.ToString()))
            {
                tmp.Disabled = false;
            }

            categories.Add(tmp);

            // Unlike the others this item is added only when ModuleId 9 is licensed, takes no
            // position from the counter, and is enabled by HasAnyRight on its action rather than a
            // VIEW check.
            if (CodeksConfigManager.haveLicense(AddoneIds.ModuleId, 9))
            {
                tmp = new UserMenuItem();
                tmp.Name = "ta_ZENDENIAExport";
                tmp.Url = "";
                tmp.Type = UserMenuItem.UserMenuItemType.addon.ToString();
                tmp.ActionName = AdminRight.MenuActions.ZENDENIA_EXPORT;

                if((!(ACL is null)) && ACL.HasAnyRight(AdminRight.MenuActions.ZENDENIA_EXPORT))
                {
                    tmp.Disabled = false;
                }

                categories.Add(tmp);
            }

#endregion

            response.UserMenu = categories;

            return response;
        }

        /// <summary>
        /// Builds the settings tabs for the application settings page under a read lock. It starts
        /// with one program-settings tab, adds the admin's own data grid only with the KitId
        /// license, then lets SettingsRepository add the remaining settings in the session
        /// language.
        /// </summary>
        public SettingsResponse GetAppSettings()
        {
            using (LockManager.Locker.ReadLock())
            {
                SettingsResponse response = new SettingsResponse();
                List<SettingsTab> tabs = new List<SettingsTab>();

                SettingsTab settingsTab = new SettingsTab("takit_program_settings");
                tabs.Add(settingsTab);

                if (CodeksConfigManager.haveLicense(AddoneIds.KitId))
                {
                    SettingsGrid adminData = new SettingsGrid("takit_admin_data");

                    // The grid shows the session admin's username, name and last name; the code
                    // reads sessionData.Admin directly, so it expects an admin session.
                    SettingParam settingParam = new SettingParam(SettingParamTypes.TEXT, "admin_username", "mm_username", sessionData.Admin.Username);
                    adminData.SettingParams.Add(settingParam);
                    
                    // The password field carries Constants.PasswordReplacement instead of any
                    // stored password value.
                    settingParam = new SettingParam(SettingParamTypes.PASSWORD, "admin_password", "mm_password", Constants.PasswordReplacement);
                    adminData.SettingParams.Add(settingParam);

                    settingParam = new SettingParam(SettingParamTypes.TEXT, "admin_name", "mm_name", sessionData.Admin.Name);
                    adminData.SettingParams.Add(settingParam);

                    settingParam = new SettingParam(SettingParamTypes.TEXT, "admin_lastname", "mm_last_name", sessionData.Admin.Lastname);
                    adminData.SettingParams.Add(settingParam);

                    settingsTab.SettingGrids.Add(adminData);
                }

                // The repository fills the tabs in place, so the admin grid stays first in the
                // program-settings tab.
                SettingsRepository.GetAppSettings(tabs, sessionData.Language);

                response.SettingsTabs = tabs;
                return response;
            }
        }

        /// <summary>
        /// Builds the hotel settings tabs under a read lock: with KitId, KitApartmentId or
        /// KitHotelId licensed it adds the admin data, company data, language, card length and
        /// automatic table sending grids, then SettingsRepository adds the rest.
        /// </summary>
        public SettingsResponse GetHotelSettings()
        {
            using (LockManager.Locker.ReadLock())
            {
                SettingsResponse response = new SettingsResponse();
                List<SettingsTab> tabs = new List<SettingsTab>();

                

                SettingsTab settingsTab = new SettingsTab("takit_program_settings");
                tabs.Add(settingsTab);

                if (CodeksConfigManager.haveLicense(AddoneIds.KitId) || CodeksConfigManager.haveLicense(AddoneIds.KitApartmentId) || 
                    CodeksConfigManager.haveLicense(AddoneIds.KitHotelId))
                {
                    SettingsGrid adminData = new SettingsGrid("takit_admin_data");

                    SettingParam settingParam = new SettingParam(SettingParamTypes.TEXT, "admin_username", "mm_username", sessionData.Admin.Username);
                    adminData.SettingParams.Add(settingParam);
                    
                    settingParam = new SettingParam(SettingParamTypes.PASSWORD, "admin_password", "mm_password", Constants.PasswordReplacement);
                    adminData.SettingParams.Add(settingParam);

                    settingParam = new SettingParam(SettingParamTypes.TEXT, "admin_name", "mm_name", sessionData.Admin.Name);
                    adminData.SettingParams.Add(settingParam);

                    settingParam = new SettingParam(SettingParamTypes.TEXT, "admin_lastname", "mm_last_name", sessionData.Admin.Lastname);
                    adminData.SettingParams.Add(settingParam);

                    settingsTab.SettingGrids.Add(adminData);

                    SettingsGrid defaultSettings = new SettingsGrid("mm_company_data");

                    // Each stored setting is fetched with a fallback argument, here an empty
                    // string; the grid uses the returned Key and Value.
                    Setting oneSetting = SettingsRepository.GetSetting("company_name", string.Empty);
                    settingParam = new SettingParam(SettingParamTypes.TEXT, oneSetting.Key, "mm_company", oneSetting.Value);
                    defaultSettings.SettingParams.Add(settingParam);

                    oneSetting = SettingsRepository.GetSetting("company_address", string.Empty);
                    settingParam = new SettingParam(SettingParamTypes.TEXT, oneSetting.Key, "takit_company_address", oneSetting.Value);
                    defaultSettings.SettingParams.Add(settingParam);

                    oneSetting = SettingsRepository.GetSetting("company_vatid", string.Empty);
                    settingParam = new SettingParam(SettingParamTypes.TEXT, oneSetting.Key, "takit_company_taxid", oneSetting.Value);
                    defaultSettings.SettingParams.Add(settingParam);
                    
                    settingsTab.SettingGrids.Add(defaultSettings);

                    SettingsGrid languages = new SettingsGrid("mm_supported_languages");

                    oneSetting = SettingsRepository.GetSetting("DefaultLanguage", "en");
                    settingParam = new SettingParam(SettingParamTypes.SELECT, oneSetting.Key, "takit_language", oneSetting.Value);
                    settingParam.SelectItems = new List<SettingParamSelectValue>();
                    // One select option per supported language: the dictionary value is passed
                    // first and the language key second.
                    foreach (System.Collections.Generic.KeyValuePair<string, string> language in TranslationManager.supportedLanguages)
                    {
                        settingParam.SelectItems.Add(new SettingParamSelectValue(language.Value, language.Key));
                    }
                    languages.SettingParams.Add(settingParam);

                    settingsTab.SettingGrids.Add(languages);

                    SettingsGrid advanced = new SettingsGrid("mm_preferences");
                    // Card number length is stored as the enum's integer text; the fallback is the
                    // Bits_32 value, and the three options are the Bits_24, Bits_32 and Unlimited
                    // values written the same way.
                    oneSetting = SettingsRepository.GetSetting("CardNumberLength", ((int)CardNumberLength.Bits_32).ToString("d"));
                    settingParam = new SettingParam(SettingParamTypes.SELECT, oneSetting.Key, "ac_card_number_length", oneSetting.Value);
                    settingParam.SelectItems = new List<SettingParamSelectValue>();
                    settingParam.SelectItems.Add(new SettingParamSelectValue("3B", ((int)CardNumberLength.Bits_24).ToString()));
                    settingParam.SelectItems.Add(new SettingParamSelectValue("4B", ((int)CardNumberLength.Bits_32).ToString()));
                    settingParam.SelectItems.Add(new SettingParamSelectValue("mm_unlimited", ((int)CardNumberLength.Unlimited).ToString()));               
                    advanced.SettingParams.Add(settingParam);                    

                    settingsTab.SettingGrids.Add(advanced);

                    SettingsGrid automaticTableSending = new SettingsGrid("hotel_automatic_table_sending");

                    // The mode fallback comes from the repository's current
                    // AutomaticTableSendingMode; the options list Disabled, TriggerPeriod and
                    // FixedTimes as their integer values.
                    oneSetting = SettingsRepository.GetSetting("AutomaticTableSendingMode", ((int)SettingsRepository.AutomaticTableSendingMode).ToString("d"));
                    settingParam = new SettingParam(SettingParamTypes.SELECT, oneSetting.Key, "mm_mode", oneSetting.Value);
                    settingParam.SelectItems = new List<SettingParamSelectValue>()
                    {
                        new SettingParamSelectValue("mm_disabled", ((int)AutomaticTableSending.Disabled).ToString("d")),
                        new SettingParamSelectValue("mm_trigger_period", ((int)AutomaticTableSending.TriggerPeriod).ToString("d")),
                        new SettingParamSelectValue("mm_fixed_times", ((int)AutomaticTableSending.FixedTimes).ToString("d"))
                    };
                    automaticTableSending.SettingParams.Add(settingParam);

                    oneSetting = SettingsRepository.GetSetting("AutomaticTableSendingTriggerPeriod", SettingsRepository.AutomaticTableSendingTriggerPeriod.ToString());
                    settingParam = new SettingParam(SettingParamTypes.TRIGGER_PERIOD, oneSetting.Key, "mm_trigger_period", oneSetting.Value);
                    automaticTableSending.SettingParams.Add(settingParam);

                    // The fixed-times fallback is the repository's list joined with commas.
                    oneSetting = SettingsRepository.GetSetting("AutomaticTableSendingFixedTimes", string.Join(",", SettingsRepository.AutomaticTableSendingFixedTimes));
                    settingParam = new SettingParam(SettingParamTypes.FIXED_TIMES, oneSetting.Key, "mm_fixed_times", oneSetting.Value);
                    automaticTableSending.SettingParams.Add(settingParam);

                    oneSetting = SettingsRepository.GetSetting("AutomaticTableSendingSoundSignal", string.Join(",", SettingsRepository.AutomaticTableSendingSoundSignal));
                    settingParam = new SettingParam(SettingParamTypes.CHECKBOX, oneSetting.Key, "mm_acknowledgment_of_receipt_with_a_sound_signal", oneSetting.Value);
                    automaticTableSending.SettingParams.Add(settingParam);

                    settingsTab.SettingGrids.Add(automaticTableSending);
                    
                }

                // The repository receives the list by ref, so it may add tabs to or replace the
                // list the response returns.
                SettingsRepository.GetHotelSettings(ref tabs);

                response.SettingsTabs = tabs;
                return response;
            }
        }

        /// <summary>
        /// Sends one test email using mail settings taken from the request rather than the stored
        /// ones, so a configuration can be tried before it is saved. It takes no lock or
        /// transaction, and after the rights check it returns early on the first value that fails
        /// to parse or validate.
        /// </summary>
        public async Task<LoginServiceResponse> SendTestEmail(LoginServiceRequest request)
        {
            LoginServiceResponse response = new LoginServiceResponse();
            // Requires ACCESS on SETTINGS_APPLICATION, the same right SaveSettings checks first.
            if (!HasRight(AdminRight.ObjectTypeEnum.MODULE, AdminRight.ActionsEnum.ACCESS, AdminRight.MenuActions.SETTINGS_APPLICATION.ToString()))
            {
                response.SetMessageInsufficientRights((int)CommonServiceMessages.InsufficientRightAdminId, AdminRight.ObjectTypeEnum.MODULE.ToString(), AdminRight.ActionsEnum.ACCESS.ToString(), AdminRight.MenuActions.SETTINGS_APPLICATION.ToString());
                return response;
            }
            string host = null;
            int port = 0;
            SecureSocketOptions options = SecureSocketOptions.Auto;
            string username = null;
            string password = null;
            string senderAddress = null;
            string senderName = null;
            string recipient = null;
            // Unknown keys are ignored and a repeated key overwrites the earlier value; keys
            // absent from the request leave the null, 0 and Auto defaults above in place.
            foreach (Setting s in request.Settings)
                switch (s.Key)
                {
                    case "mail_host":
                        host =  s.Value;
                        break;
                    case "mail_port":
                        // A bad port returns a new response whose Message names the key and value,
                        // for example "Failed to parse mail_port = abc"; no trace is written on
                        // this path.
                        if (!Int32.TryParse(s.Value, out port))
                            return new LoginServiceResponse() { Message = "Failed to parse " + s.Key + " = " + s.Value };
                        break;
                    case "mail_options":
                        // Enum.TryParse here is case-sensitive and also accepts numeric text, so
                        // "StartTls" or an integer string both parse.
                        if (!Enum.TryParse(s.Value, out options))
                            return new LoginServiceResponse() { Message = "Failed to parse " + s.Key + " = " + s.Value };
                        break;
                    case "mail_username":
                        username =  s.Value;
                        break;
                      case "mail_password":
                        password =  s.Value;
                        break;
                      case "mail_sender":
                        senderAddress =  s.Value;
                        break;
                      case "mail_name":
                        senderName = s.Value;
                        break;
                    case "testEmailAddressee":
                        // The recipient is validated before use; an invalid address returns the
                        // untranslated key mm_invalid_email.
                        if (!Validators.IsValidMailAddress(s.Value))
                        {
                            response.Message = "mm_invalid_email";
                            response.Translated = false;
                            return response;
                        }
                        recipient = s.Value;
                        break;
                }
            // Server info is built from whatever was collected, including defaults for any missing
            // keys.
            MailServerInfo server = new MailServerInfo(host, port, options, username, password);
            var message = new MimeMessage();
            message.From.Add(new MailboxAddress(senderName, senderAddress));
            // The recipient mailbox has no display name.
            message.To.Add(new MailboxAddress(null, recipient));
            message.Subject = "Test";
            // Plain-text body with fixed content, written as UTF-8.
            var body = new MimeKit.TextPart(MimeKit.Text.TextFormat.Plain);
            body.SetText(System.Text.Encoding.UTF8, "Test");
            message.Body = body;
            // A false result only sets a generic message; the details are left to whatever
            // MailManager.Test records.
            if (!await MailManager.Test(server, message))
                response.Message = "Mail failed to be sent. Please check log file for more information.";
            // The trace is written whether or not the send succeeded.
            SaveTraceMessage(ServiceIds.Settings, TraceAction.UPDATE, typeof(Setting), 0, "Sent a test email to check configuration");
            return response;
        }

        /// <summary>
        /// Rebuilds the login response for an existing admin session, as Login does on success:
        /// session fields, all settings and the admin menu. Non-admin sessions get status -1 with
        /// an untranslated key.
        /// </summary>
        public LoginServiceResponse GetAdminSessionData()
        {
            LoginServiceResponse response = new LoginServiceResponse();
            if (CurrentSessionType != SessionTypes.ADMIN_SESSION)
            {
                response.Status = -1;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
            }
            else
            {
                // Takes the write lock, while Login does the same reads under an upgradable read
                // lock.
                using (LockManager.Locker.WriteLock())
                {
                    FillLoginResponse(ref response, sessionData);
                    response.Settings = SettingsRepository.AllSettings();
                    // A new empty request is passed to the menu builder, which builds the menu
                    // from licenses and ACL.
                    LoginServiceResponse responseCodeksMenu = GetCodeksAdminMenu(new LoginServiceRequest());
                    response.UserMenu = responseCodeksMenu.UserMenu;

                    // The trace records a read of settings under ServiceIds.CheckResponse.
                    SaveTraceMessage(ServiceIds.CheckResponse, TraceAction.READ, typeof(Setting));
                }
            }
            return response;
        }

        /// <summary>
        /// Fills a response for a failed rights check. Example: ACCESS on MODULE with id
        /// SETTINGS_APPLICATION gives "User does not have required right ACCESS on object MODULE
        /// [SETTINGS_APPLICATION]".
        /// </summary>
        public void InsufficientLoginRights(ref LoginServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = (int)CommonServiceMessages.InsufficientRightAdminId;
            string msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = msg;
            // Marked as translated, unlike the login failure path, which sends a message key with
            // Translated set to false.
            r.Translated = true;
        }
    }
}
