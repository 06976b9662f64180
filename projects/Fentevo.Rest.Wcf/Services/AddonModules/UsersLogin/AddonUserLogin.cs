/*
 * An addon login service that opens, refreshes and ends user sessions and returns the data the
 * client app needs. UserLogin runs under an upgradable read lock. It checks for an attendance,
 * worktime or mobility license and consumes an optional one-shot login token. It then
 * authenticates through UsersRepository.Login, and either reuses the base service's sessionData if
 * it belongs to the same user or creates a new session and sends its id in the CodeksSessionId
 * cookie. FillUserLoginResponse is shared by UserLogin and GetUserSessionData; it copies session,
 * user, menu and settings into the response, adding only the settings allowed by the licenses and
 * rights present. UserLogout ends sessionData and blanks the cookie.
 */
using System;
using Fentevo.Rest.Shared;
using Fentevo.FentevoLib;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain;
using Fentevo.Application.TA;
using System.ServiceModel.Web;
using System.Collections.Generic;
using System.Linq;

using Fentevo.Models;
using Fentevo.Domain.TA;
using Fentevo.Application;
using System.Linq.Expressions;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories.TA;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Utils;
using System.ComponentModel;
using System.Globalization;
using static Fentevo.Domain.AdminRight;
using System.ServiceModel;
using System.IO;
using Fentevo.Application.Services;
using Fentevo.CustomCryptoKeys;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
    partial class AddonUserLogin : ServiceBase, IAddonUserLogin
    {
        public AddonUserLogin() : base(false) { }

        public AddonUserLogin(bool validate) : base(validate) { }

        public AddonUsersLoginServiceResponse UserLogin(AddonUsersLoginServiceRequest request)
        {
            // The whole login runs inside this lock, and the using block releases it on every
            // return path, including the early ones.
            using (LockManager.Locker.UpgradableReadLock())
            {

                #region  License validated at service level
                AddonUsersLoginServiceResponse response = new AddonUsersLoginServiceResponse();
                // Only these three areas let the login proceed; without any of them the response
                // carries the mm_invalid_license key and no session is touched.
                if ((CodeksConfigManager.haveLicense(Area.TA_ATTENDANCE) || CodeksConfigManager.haveLicense(Area.TA_WORKTIME)) ||  CodeksConfigManager.haveLicense(Area.MOBILITY))
                {
                #endregion
                    response.DefaultLanguage = CodeksConfigManager.codeksDefaultLanguage;

                    string LoginToken = string.Empty;
                    string ServerToken = string.Empty;
                    // A non-blank ClientArg1 is treated as a login token. It must be valid, and
                    // its server token is read while the token is still registered, because
                    // removal follows.
                    if(!string.IsNullOrWhiteSpace(request.ClientArg1))
                    {
                        if(SessionManager.ValidLoginToken(request.ClientArg1))
                        {
                            LoginToken = request.ClientArg1;

                            ServerToken = SessionManager.GetServerToken(request.ClientArg1);
                            // Login tokens are one shot
                            SessionManager.RemoveToken(LoginToken);
                        }
                        else
                        {
                            // An invalid or expired token stops the login at once with
                            // LoginTokenExpired, before any password check.
                            response.Status = AddonUsersLoginServiceResponse.LoginTokenExpired;
                            response.Message = "There was a problem with server authentication. Please try again";
                            return response;
                        }
                    }
                    else
                    {
                        // With no token the login falls back to plain username and password, which
                        // the MandatoryEncryptionLogin setting can forbid.
                        if (CodeksConfigManager.MandatoryEncryptionLogin)
                        {
                            response.Status = AddonUsersLoginServiceResponse.PlainPasswordLoginNotAllowed;
                            response.Message = "Plain password login is not allowed";
                            return response;
                        }

                    }

                    // On the plain-password path both tokens are still empty strings; a null
                    // result means the user was rejected.
                    User u = UsersRepository.Login(request.Username, request.Password, request.allowUserCardLogin,LoginToken,ServerToken);
                    if (u != null)
                    {
                        #region something
                        // If the request already carries a session for this same user, that
                        // session is kept and no new id or cookie is issued; a different user or
                        // no session gets a fresh session.
                        if (sessionData?.User?.Id == u.Id)
                        {
                            GetLogger().LogMessage(Message.MODLEV_SESSION, "Reusing session", "User: " + sessionData.User.ToString());
                        }
                        else
                        {
                            sessionData = SessionManager.UserLogin(u);

                            //Add cookie
                            string cookieHeader = "Set-Cookie: CodeksSessionId=" + sessionData.SessionId + "; HttpOnly; SameSite=Strict; Path=/";
                            // The cookie is written as a raw Set-Cookie header. HttpOnly hides it
                            // from page scripts, and SameSite=Strict stops browsers from sending
                            // it on cross-site requests.
                            WebOperationContext.Current.OutgoingResponse.Headers.Add(cookieHeader);
                            GetLogger().LogMessage(Message.SESSION_SET, "Addon login, user: ", request.Username);
                        }

                        // sessionData is set on both branches above, so the trace records the
                        // logged-in user's id.
                        SaveTraceMessage(ServiceIds.AddonLogin, TraceAction.Login, typeof(User), sessionData.User.Id);
                      
                        FillUserLoginResponse(ref response, sessionData);

                        #endregion
                    }
                    else
                    {
                        // The message is a translation key; Translated=false tells the client to
                        // translate it itself.
                        response.Message = "csm_invalid_username_or_password";
                        response.Translated = false;
                        response.Status = AddonUsersLoginServiceResponse.InvalidUsernameOrPassword;
                        

                        GetLogger().LogMessage(Message.SESSION_SET, "Login error", request.Username + " is not allowed to login");
                        // With no user, the trace records id 0 and the attempted username instead.
                        SaveTraceMessage(ServiceIds.AddonLogin, TraceAction.LoginUserNotAllowed, typeof(User), 0, request.Username);
                    }
                    #region License validated in any codeks version
                }
                else
                {
                    response.Message = "mm_invalid_license";
                    response.Translated = false;
                    // A raw -4 status; clients tell this case apart by the mm_invalid_license
                    // message key.
                    response.Status = -4;
                }
                #endregion
                return response;
            }
        }

        /// <summary>
        /// Give all data for user app
        /// </summary>
        private void FillUserLoginResponse(ref AddonUsersLoginServiceResponse response, Session session)
        {
            #region something
            response.SessionId = session.SessionId;
            // The session's language replaces the license default that UserLogin put in
            // DefaultLanguage earlier.
            response.DefaultLanguage = session.Language;
            if (session.User != null)
                response.WaitingNotificationsCount = NotificationsRepository.CountUnConfirmedForUser(session.User.Id);
            response.SessionType = session.SessionType;
            // The card list and rights are attached to the cloned user in the response, not to
            // session.User.
            response.User = session.User.Clone();
            response.User.UserCard = UserCardsRepository.GetByUserId(response.User.Id);
            response.User.Rights = UsersRepository.GetRightsByUserId(response.User.Id);
            response.UserMenu = fillUserMenuItem(session.User);
            response.LicenseNumber = 0;
            // Format settings
            response.UserDateTimeSettings = new UserDateTimeSettings();
            CultureInfo userCulture = new CultureInfo(response.DefaultLanguage, false);
            DateTimeFormatInfo datetimeSettings = userCulture.DateTimeFormat;
            // These formats are fixed whatever the user's language.
            response.UserDateTimeSettings.ShortDatePattern = "dd.MM.yyyy";
            response.UserDateTimeSettings.ShortTimePattern = "HH:mm";
            response.UserDateTimeSettings.LongTimePattern = "HH:mm:ss";
            response.UserDateTimeSettings.DateSeparator = ".";
            response.UserDateTimeSettings.TimeSeparator = ":";

            // Global settings
            response.Settings = new List<Setting>
            {
                SettingsRepository.GetSetting("company_name", string.Empty),
                SettingsRepository.GetSetting("DefaultRegionId", "0"),
                SettingsRepository.GetSetting("taMandatoryReasonForChanges", "false"),
                SettingsRepository.GetSetting("taRequireExactMobileLocation", "false"),
                SettingsRepository.GetSetting("taDisableReportsForReadonlyUsers", "true"),
            };

            //TA basic settings
            if (CodeksConfigManager.haveLicense(Area.TA_WORKTIME) || CodeksConfigManager.haveLicense(Area.TA_ATTENDANCE))
            {
                // Day-boundary and night-work times are sent as whole minutes: a TimeSpan of 6
                // hours has TotalMinutes 360.0, which F0 formats as "360".
                response.Settings.Add(SettingsRepository.GetSetting("NewDay", TASettings.NewDay.TotalMinutes.ToString("F0")));
                response.Settings.Add(SettingsRepository.GetSetting("NightWork", TASettings.NightWork.TotalMinutes.ToString("F0")));
                response.Settings.Add(SettingsRepository.GetSetting("NightWorkNewDay", TASettings.NightWorkNewDay.TotalMinutes.ToString("F0")));
            }

            //TA extra info
            if (CodeksConfigManager.haveLicense(Area.TA_WORKTIME))
            {
                // The saldo transfer and processing-day settings go only to installations with a
                // worktime license.
                response.Settings.Add(SettingsRepository.GetSetting("taEnableSaldoTransferRequest", "false"));
                response.Settings.Add(SettingsRepository.GetSetting("taLastStrProcessDay", "4"));
            }

            // Worktime editing settings are sent when the user may edit their own TA or holds
            // TA_WORKTIMES rights on any department.
            if (session.User.EditOwnTA || UsersRepository.HasRightOnAnyDepartment(session.User, new Domain.AdminRight.ObjectTypeEnum[] { ObjectTypeEnum.TA_WORKTIMES }))
            {
                response.Settings.Add(SettingsRepository.GetSetting("taLimitWorktimeTextToIntervalText", "false"));
                response.Settings.Add(SettingsRepository.GetSetting("taPeriodWorktimeApproval", "false"));
                response.Settings.Add(SettingsRepository.GetSetting("taAllowOldLeaveUseAfterValidityExpires", "false"));
                response.Settings.Add(SettingsRepository.GetSetting("taWorktmeApprovalLocksEditing", "false"));
                // The default approval type is the Kumulativna enum value, written as its integer.
                response.Settings.Add(SettingsRepository.GetSetting("taWorktimeApprovalType", ((int)WorktimeApprovalTypeEnum.Kumulativna).ToString()));
            }

            if (CodeksConfigManager.haveLicense(Area.TA_WORKTIME))
            {
                // Custom user fields and lunch options need a worktime license plus either
                // own-attendance viewing or TA_ATTENDANCE rights on some department.
                if (session.User.ViewOwnTimeAndAttendance || UsersRepository.HasRightOnAnyDepartment(session.User, new Domain.AdminRight.ObjectTypeEnum[] { ObjectTypeEnum.TA_ATTENDANCE }))
                {
                    response.Settings.Add(SettingsRepository.GetSetting("UserCustomField1", ""));
                    response.Settings.Add(SettingsRepository.GetSetting("UserCustomField2", ""));
                    response.Settings.Add(SettingsRepository.GetSetting("UserCustomField3", ""));
                    response.Settings.Add(SettingsRepository.GetSetting("isUserCustomField1Selectable", "false"));
                    response.Settings.Add(SettingsRepository.GetSetting("isUserCustomField2Selectable", "false"));
                    response.Settings.Add(SettingsRepository.GetSetting("isUserCustomField3Selectable", "false"));
                    // bool.ToString gives "True" or "False"; ToLower turns these into "true" or
                    // "false" to match the other boolean settings.
                    response.Settings.Add(new Setting() { Key = "taShowTwoTypesOfLunch", Value = TimetablesRepository.ShowTwoTypesOfLunch().ToString().ToLower() });
                    response.Settings.Add(new Setting() { Key = "taShowSecondLunchInMinutes", Value = TimetablesRepository.ShowSecondLunchInMinutes().ToString().ToLower() });
                    
                }

                // Module-specific settings: EMB adds the default TA view and ALPUS adds the leave
                // replacement flag.
                if (CodeksConfigManager.haveLicense(Area.TIMEANDATTENDANCE, TAModule.EMB))
                {

                    response.Settings.Add(SettingsRepository.GetSetting("DefaultTAView", "Default"));

                }
                if (CodeksConfigManager.haveLicense(Area.TIMEANDATTENDANCE, TAModule.ALPUS))
                {
                    response.Settings.Add(SettingsRepository.GetSetting("leave_announces_replacement_functionality", Convert.ToString(false).ToLower()));
                }
            }
            // Lunch grouping depends on the TIMETABLES area, checked together with
            // CodeksConfigManager.LIC.
            if (CodeksConfigManager.haveLicense(Area.TIMETABLES, CodeksConfigManager.LIC ) ) {
                response.Settings.Add(SettingsRepository.GetSetting("useLunchGrouping", "false"));
            }

            // Add virtual card possibility
            if (CodeksConfigManager.haveLicense(Area.TA_MOBILEAPP))
            {
                // Only active cards are checked, and one card with MobileCard set is enough for
                // haveVirtualCard.
                List<UserCard> cards = UserCardsRepository.GetActiveByUserId(session.User.Id);
                response.haveVirtualCard = cards.Exists(uc => uc.MobileCard == true);
                response.WEBRegistrationPlaceRequired = TASettings.WEBRegistrationRequiresLocation;
                response.Settings.Add(SettingsRepository.GetSetting("cmCardByteOrder", "0"));

                // The mobility access setting, the server-connection setting and card encryption
                // apply only when the user has a virtual card.
                if (response.haveVirtualCard)
                {
                    response.Settings.Add(SettingsRepository.GetSetting("AllowCodeksMobilityAccess", "false"));
                    response.Settings.Add(SettingsRepository.GetSetting("taRequireActiveConnectionToServer", "false"));

                    #region card encrypted
                    // If no mobile cards do not need to do a thing!
                    FentevoCryptoKey MobileCardKey = new FentevoCryptoKey();
                    // If the mobile card key cannot be loaded, no card gets CardEncrypted and
                    // filling continues.
                    if (KeysHandling.LoadKey(CodeksConfigManager.GetCryptoKeyFileLocation(), Fentevo.CustomCryptoKeys.KeyTypes.MobileCardKey, ref MobileCardKey))
                    {
                        // Loops over the cards attached to the response's user copy, not the
                        // active list above, so the encrypted Base64 form lands in the response;
                        // non-mobile cards are skipped.
                        foreach (UserCard uc in response.User.UserCard)
                        {
                            if (uc.MobileCard == false)
                                continue;

                            byte[] EncryptedCard = Crypto.EncryptCardData(uc.Card, MobileCardKey.keyData);
                            uc.CardEncrypted = Convert.ToBase64String(EncryptedCard);
                        }
                    }
                    #endregion
                }
            }

            // The constructor already set CurrentTime; it is refreshed here to the server's local
            // time at the end of filling.
            response.CurrentTime = DateTime.Now;
            response.ActivatedLicences = CodeksConfigManager.LicenseDataItems;
            #endregion
        }

        public AddonUsersLoginServiceResponse UserLogout(AddonUsersLoginServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                #region logout
                AddonUsersLoginServiceResponse response = new AddonUsersLoginServiceResponse();
                // Without a current session only a log line is written, and the response stays the
                // default success.
                if (sessionData != null)
                {
                   SessionManager.Logout(sessionData);

                    GetLogger().LogMessage(Message.SESSION_SET, "Addon logout, user: ", sessionData.Username);
                    SaveTraceMessage(ServiceIds.AddonLogout, TraceAction.Logout, typeof(User), sessionData.User.Id);
                }
                else
                {
                    GetLogger().LogMessage(Message.SESSION_SET, "Logout from nonexistening session", "");
                }

                //Force clientside cookie deletion
                string cookieHeader = "Set-Cookie: CodeksSessionId=; HttpOnly; SameSite=Strict; Path=/";
                // The header is sent on both branches, so the client's CodeksSessionId is blanked
                // even when no server session existed.
                WebOperationContext.Current.OutgoingResponse.Headers.Add(cookieHeader);
                #endregion

                return response;
            }
        }

        public AddonUsersLoginServiceResponse GetUserSessionData()
        {
            #region Authentification
            AddonUsersLoginServiceResponse response = new AddonUsersLoginServiceResponse();
            // Only user sessions are served; any other session type gets status -1 with a
            // translation key, before the lock is taken.
            if (CurrentSessionType != SessionTypes.User)
            {
                response.Status = -1;
                response.Message = "am_fd_invalid_session";
                response.Translated = false;
                return response;
            }
            #endregion

            #region Logic
            using (LockManager.Locker.UpgradableReadLock())
            {
                // Rebuilds the same payload as a login from the existing session, without
                // authenticating again.
                FillUserLoginResponse(ref response, sessionData);

                // Log activity
                SaveTraceMessage(ServiceIds.AddonUserGetSessionData, TraceAction.SessionData, typeof(Setting));
            }

            return response;
            #endregion
        }
    }
}
