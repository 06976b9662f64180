/*
 * Handles add-on client login over HTTP. UserLogin checks the licence and the credentials, then
 * either opens a session at once or, when two-factor login is on, records a pending login in a
 * shared static map and returns a request id. AuthenticateUserLogin checks the second factor
 * against that map before it opens the session. CreateSession sets the inherited sessionData and
 * the session cookie, and FillUserLoginResponse builds the reply from that session: user, cards,
 * rights, menu and a licence-dependent list of settings. UserLogout ends the session and clears
 * the cookie, and GetUserSessionData rebuilds the same reply for an existing user session.
 */
using Fentevo.Application;
using Fentevo.Application._2FAProviders;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.CustomCryptoKeys;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelmeRia;
using PelmeRia.FENVIRO;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin;

[ApiController]
public partial class UserLoginController : FentevoWebApiControllerBase
{
	public UserLoginController(IHttpContextAccessor httpContextAccessor) : base(typeof(UserLoginController),
		httpContextAccessor)
	{
	}

	// 2FA logins that passed the password step, waiting for the second factor
	private static readonly ConcurrentDictionary<string, string> pending2FALogins = new ConcurrentDictionary<string, string>();


	/// <summary>
	/// First login step, open to anonymous callers. Status -4 means a licence or token failure, -3
	/// means plain password login is refused, and -2 means bad credentials or a 2FA user without an
	/// email. A 2FA login returns without a session, and the client must follow up with
	/// AuthenticateUserLogin.
	/// </summary>
	[HttpPost("addons/userlogin")]
	[AllowAnonymous]
	public AddonUsersLoginServiceResponse UserLogin(AddonUsersLoginServiceRequest request)
	{
		// The lock is taken before the transaction and released after it, so the transaction's
		// whole lifetime runs under the lock.
		using (LockManager.Locker.UpgradableReadLock())
		{
			// Every early return leaves this using block without reaching Commit.
			using (var transaction = DBManager.dbHelper.BeginTransaction())
			{
				AddonUsersLoginServiceResponse response = new AddonUsersLoginServiceResponse();
				// The condition reduces to apltLLns or apltLns or apltWebMsrWebLtd. For example, a
				// server holding only apltLns passes, because the inner AND of negations becomes
				// false and its negation true.
				if (!(!CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLLns, 0)
				      && !CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLns, 0))
				    ||
				    CodeksConfigManager.haveLicense((int)ApplicationLnType.apltWebMsrWebLtd, 0)
				   )
				{
					response.DefaultLanguage = CodeksConfigManager.codeksDefaultLanguage;

					string decryptedPassword = string.Empty;
					string serverSideToken = string.Empty;

					//if token and server side token are entered for request
					//we will use server side token and token to decrypt password
					//if token is invalid the server will return error message
					if (!string.IsNullOrWhiteSpace(request.ClientArg1))
					{
						// A non-empty ClientArg1 must pass ValidLoginToken, or the request ends
						// here with -4.
						if (SessionManager.ValidLoginToken(request.ClientArg1))
						{
							// The token value itself is passed to Login as decryptedPassword,
							// paired with the server token looked up for it. The lookup happens
							// before RemoveToken is called with the same value.
							decryptedPassword = request.ClientArg1;
							serverSideToken = SessionManager.GetServerToken(request.ClientArg1);
							SessionManager.RemoveToken(decryptedPassword);
						}
						else
						{
							response.Status = -4;
							response.Message = "There was a problem with server authentication. Please try again";
							return response;
						}
					}
					else
					{
						// Without a token, login may still go ahead on the plain request.Password,
						// unless MandatoryEncryptionLogin is set.
						if (CodeksConfigManager.MandatoryEncryptionLogin == true)
						{
							response.Status = -3;
							response.Message = "Plain password login is not allowed";
							return response;
						}
					}

					// Login receives both the plain password and the token pair; which one it uses
					// is decided inside the repository. A null result is treated as failed
					// credentials below.
					Domain.User user = UsersRepository.Login(request.Username, request.Password,
						request.allowUserCardLogin, decryptedPassword, serverSideToken);
					
					
					bool _2FAEnabled = false;
					Setting setting2FAUsers = SettingsRepository.GetSetting("2fa_login_enabled_users", "false");
					bool.TryParse(setting2FAUsers?.Value, out _2FAEnabled);

					if (user is not null)
					{
						// The gate uses TwoFactorAuthenticationManager._2FAEnabledUsers and a
						// non-null provider, not the locally parsed setting value.
						if (TwoFactorAuthenticationManager._2FAEnabledUsers &&
						    TwoFactorAuthenticationManager.Provider is not null)
						{
							// 2FA gateway
							response.UserId = user.Id;
							// UserId and SessionType are returned so the client can send the user
							// id back with the code.
							response.SessionType = SessionTypes.User;

							if (TwoFactorAuthenticationManager.Provider is EmailAuthenticationProvider authenticationProvider)
							{
								if (!string.IsNullOrWhiteSpace(user.Email))
								{
									// The async send is waited on synchronously, blocking this
									// request thread while the lock and transaction are held. A
									// null id leaves nothing in pending2FALogins, so a later
									// AuthenticateUserLogin cannot match.
									response.AuthenticationRequestId = authenticationProvider.GenerateAndSendCodeAsync(user.LastAndFirstName, user.Email, user.Language).GetAwaiter().GetResult();
									if (response.AuthenticationRequestId != null)
										pending2FALogins[response.AuthenticationRequestId] = user.Id.ToString();
								}
								else
								{
									response.Message = "mm_2fa_user_has_no_email";
									response.Translated = false;
									response.Status = -2;
								}
							}
							else if (TwoFactorAuthenticationManager.Provider is TotpAuthenticationProvider totpAuthenticationProvider)
							{
								var totpDocuments =
									UserDocumentsRepository.GetDocumentsForUser(user.Id, UserDocumentTitle.TOTP);
								// A user with no TOTP document gets a newly generated secret as a
								// QR code in the response for enrolment.
								if (totpDocuments.Count == 0)
								{
									response.UserSecretQRCode =
										totpAuthenticationProvider.GenerateUserSecretAndReturnQRCode(user.Id,
											user.LastAndFirstName, false);
									response.AuthenticationRequestId = string.Empty;
								}

								// The id is always the literal "TOTP", and the pending key is per
								// user. For user 42 the key is "TOTP:42", so a repeated login for
								// the same user overwrites one entry.
								response.AuthenticationRequestId = "TOTP";
								pending2FALogins["TOTP:" + user.Id] = user.Id.ToString();
							}

							// Returning here skips CreateSession: no session or cookie exists
							// until the second step succeeds.
							return response;
						}

						// Without 2FA the session is opened directly, and the reply is filled from
						// the sessionData that CreateSession has just set.
						CreateSession(user);
						FillUserLoginResponse(ref response, sessionData);
						response.SessionType = sessionData.SessionType;
						
						SaveTraceMessage(ServiceIds.WebAutomation11001, TraceAction.LoginSuccessful, typeof(Domain.User),
							sessionData.User.Id);
						log.LogMessage(Message.mc_login_successful, "User " + user.Username + "logged in successfully.",
							string.Empty, nameof(this.UserLogin));
					}
					else
					{
						// Message keys with Translated false are left for the client to translate.
						// Literal English texts elsewhere set Translated true.
						response.Message = "csm_invalid_username_or_password";
						response.Translated = false;
						response.Status = -2;
						log.LogMessage(Message.mc_login_error, "Login error",
							string.Concat(request.Username, " is not allowed to login"));
						SaveTraceMessage(ServiceIds.WebAutomation31001, TraceAction.LoginFailed, typeof(Domain.User), 0, request.Username);
					}
				}
				else
				{
					response.Message = "mm_invalid_license";
					response.Translated = false;
					response.Status = -4;
				}

				// Only paths that reach the end of the block commit.
				transaction.Commit();
				return response;
			}
		}
	}
	
	/// <summary>
	/// Second login step. It needs the UserId from the first step, the AuthenticationRequestId and
	/// the AuthenticationCode. Failures of the code or id return -5, and a missing user returns -2.
	/// </summary>
	[HttpPost("addons/authenticatelogin")]
	[AllowAnonymous]
	public AddonUsersLoginServiceResponse AuthenticateUserLogin(AddonUsersLoginServiceRequest request)
	{
		using (LockManager.Locker.UpgradableReadLock())
		{
			using (var transaction = DBManager.dbHelper.BeginTransaction())
			{
				AddonUsersLoginServiceResponse response = new AddonUsersLoginServiceResponse();
				if (!(!CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLLns, 0)
				      && !CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLns, 0))
				    ||
				    CodeksConfigManager.haveLicense((int)ApplicationLnType.apltWebMsrWebLtd, 0)
				   )
				{
					response.DefaultLanguage = CodeksConfigManager.codeksDefaultLanguage;

					// The user is loaded before the code is checked, so its name can appear in
					// failure logs. A null user is only rejected after the code passes.
					Domain.User user = UsersRepository.GetUser(request.UserId);

					bool _2FAEnabled = false;
					Setting setting2FAUsers = SettingsRepository.GetSetting("2fa_login_enabled_users", "false");
					bool.TryParse(setting2FAUsers?.Value, out _2FAEnabled);

					if (TwoFactorAuthenticationManager._2FAEnabledUsers &&
					    TwoFactorAuthenticationManager.Provider is not null)
					{
						if (!string.IsNullOrEmpty(request.AuthenticationRequestId))
						{
							if (TwoFactorAuthenticationManager.Provider is EmailAuthenticationProvider authenticationProvider)
							{
								// Three checks must all pass: a pending entry exists for the id,
								// it belongs to the same user, and the provider accepts the code.
								// For example, id "abc" pending for user 7 but sent with UserId 8
								// fails on the second check even with a correct code.
								if (!pending2FALogins.TryGetValue(request.AuthenticationRequestId, out var pendingUserId) ||
								    pendingUserId != request.UserId.ToString() ||
								    !authenticationProvider.VerifyCode(request.AuthenticationRequestId,
									    request.AuthenticationCode, false))
								{
									response.Message = "mm_2fa_code_doesnt_match";
									response.Translated = false;
									response.Status = -5;
									log.LogMessage(Message.mc_login_successful,
										"User " + user?.Username + "failed to login. Authentication code was invalid.",
										string.Empty, nameof(this.AuthenticateUserLogin));
									return response;
								}

								// The entry is removed only after success, so a wrong code leaves
								// the pending login open for another try.
								pending2FALogins.TryRemove(request.AuthenticationRequestId, out _);
							}
							else if (TwoFactorAuthenticationManager.Provider is TotpAuthenticationProvider authProvider)
							{
								// For TOTP, the request id is not looked up. The pending key is
								// rebuilt from UserId, and the code is verified against the user
								// id string.
								if (!pending2FALogins.ContainsKey("TOTP:" + request.UserId) ||
								    !authProvider.VerifyCode(request.UserId.ToString(),
									    request.AuthenticationCode, false))
								{
									response.Message = "mm_2fa_code_doesnt_match";
									response.Translated = false;
									response.Status = -5;
									log.LogMessage(Message.mc_login_successful,
										"User " + user?.Username + "failed to login. Authentication code was invalid.",
										string.Empty, nameof(this.AuthenticateUserLogin));
									return response;
								}
								pending2FALogins.TryRemove("TOTP:" + request.UserId, out _);
								
								// The secret is saved only when the client sends
								// "TOTP_REGISTRATION" instead of the "TOTP" id given out by
								// UserLogin.
								if (request.AuthenticationRequestId ==
								    "TOTP_REGISTRATION")
								{
									authProvider.saveUserSecret(request.UserId, false);
								}
							}
						}
						else
						{
							response.Message = "AuthenticationRequestId is missing!";
							response.Translated = true;
							response.Status = -5;
							return response;
						}

						// With a verified code but no matching user, no session is created.
						if (user is not null)
						{
							CreateSession(user);
							FillUserLoginResponse(ref response, sessionData);
							response.SessionType = sessionData.SessionType;
							
							SaveTraceMessage(ServiceIds.WebAutomation11001, TraceAction.LoginSuccessful, typeof(Domain.User),
								sessionData.User.Id);
							log.LogMessage(Message.mc_login_successful, "User " + user.Username + "logged in successfully.",
								string.Empty, nameof(this.AuthenticateUserLogin));
						}
						else
						{
							response.Message = "User with ID " + request.UserId.ToString() + " not found!";
							response.Translated = true;
							response.Status = -2;
						}
					}
					else
					{
						// When 2FA is off, this endpoint refuses, because the direct path already
						// lives in UserLogin.
						response.Message = "2-Factor Authentication is disabled!";
						response.Translated = true;
						response.Status = -5;
					}
				}
				else
				{
					response.Message = "mm_invalid_license";
					response.Translated = false;
					response.Status = -4;
				}

				transaction.Commit();
				return response;
			}
		}
	}

	/// <summary>
	/// Makes sessionData hold a session for the user, reusing the current one when it already
	/// belongs to the same user id. It also logs a trace entry in both cases.
	/// </summary>
	private void CreateSession(Domain.User user)
	{
		if (sessionData?.User?.Id == user.Id)
		{
			log.LogMessage(Message.mc_reuse_session, "Reusing session", "User: " + sessionData.User);
		}
		else
		{
			sessionData = SessionManager.UserLogin(user);

			// The cookie is set only when a new session is made, and it is HttpOnly, SameSite
			// Strict and sent for every path on the site.
			Response.Cookies.Append("CodeksSessionId", sessionData.SessionId,
				new CookieOptions
				{
					HttpOnly = true,
					SameSite = SameSiteMode.Strict,
					Path = "/"
				});

			log.LogMessage(Message.mc_login_error, "Addon login, user: ", user.Username);
		}

		SaveTraceMessage(ServiceIds.WebAutomation31001, TraceAction.LoginSuccessful, typeof(Domain.User),
			sessionData.User.Id);
	}

	/// <summary>
	/// Builds the full login reply from a session. It is shared by both login endpoints and
	/// GetUserSessionData, so they return the same shape.
	/// </summary>
	private void FillUserLoginResponse(ref AddonUsersLoginServiceResponse response, Session session)
	{
		response.SessionId = session.SessionId;
		response.DefaultLanguage = session.Language;
		if (session.User != null)
			response.WaitingNotificationsCount =
				NotificationsRepository.CountUnConfirmedForUser(session.User.Id);
		response.SessionType = session.SessionType;

		// Card and rights lists are attached to the value returned by Clone, not to session.User.
		// Card data is encrypted on these response cards further below.
		response.User = session.User.Clone();
		response.User.UserCard = UserCardsRepository.GetByUserId(response.User.Id);
		response.User.Rights = UsersRepository.GetRightsByUserId(response.User.Id);
		response.UserMenu = fillUserMenuItem(session.User);

		response.LicenseNumber = 0;
		response.UserDateTimeSettings = new UserDateTimeSettings();
		// The language string goes straight to CultureInfo, whose constructor throws for a name it
		// does not know.
		DateTimeFormatInfo dateTimeFormat = new CultureInfo(response.DefaultLanguage, false).DateTimeFormat;
		
		// The date and time patterns sent to the client are fixed strings, whatever the language.
		response.UserDateTimeSettings.ShortDatePattern = "dd.MM.yyyy";
		response.UserDateTimeSettings.ShortTimePattern = "HH:mm";
		response.UserDateTimeSettings.LongTimePattern = "HH:mm:ss";
		response.UserDateTimeSettings.DateSeparator = ".";
		response.UserDateTimeSettings.TimeSeparator = ":";

		// Each GetSetting call passes a default for a missing key. Further entries are appended
		// below depending on licences and on the user's department rights.
		response.Settings = new List<Setting>
		{
			SettingsRepository.GetSetting("company_name", string.Empty),
			SettingsRepository.GetSetting("DefaultRegionId", "0"),
			SettingsRepository.GetSetting("taMandatoryReasonForChanges", "false"),
			SettingsRepository.GetSetting("taRequireExactMobileLocation", "false"),
			SettingsRepository.GetSetting("taDisableReportsForReadonlyUsers", "true"),
			SettingsRepository.GetSetting("taShowDailyNotesAboveTimeline", "false"),
			SettingsRepository.GetSetting("taDisableDailyNotesForReadonlyUsers", "false"),
			SettingsRepository.GetSetting("taDisableMonthlyRemarksForReadonlyUsers", "false"),
			SettingsRepository.GetSetting("taDisableYearlyRemarksForReadonlyUsers", "false"),
			SettingsRepository.GetSetting("CardNumberLength",
				((int)CardNumberLength.CardNumberLength5).ToString("d"))
		};

		if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLns, 0) ||
		    CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLLns, 0))
		{
			// Time spans are sent as whole minutes. For example, a NightWork of 22 hours becomes
			// "1320".
			response.Settings.Add(SettingsRepository.GetSetting("NewDay",
				TASettings.NewDay.TotalMinutes.ToString("F0")));
			response.Settings.Add(SettingsRepository.GetSetting("NightWork",
				TASettings.NightWork.TotalMinutes.ToString("F0")));
			response.Settings.Add(SettingsRepository.GetSetting("NightWorkNewDay",
				TASettings.NightWorkNewDay.TotalMinutes.ToString("F0")));
		}
		
		if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLns, 0))
		{
			response.Settings.Add(SettingsRepository.GetSetting("taEnableSaldoTransferRequest",
				"false"));
			response.Settings.Add(SettingsRepository.GetSetting("taLastStrProcessDay", "4"));
		}
		
		
		// The rights checks use session.User, so they reflect the stored user and not the clone in
		// the response.
		if (UsersRepository.HasRightOnAnyDepartment(session.User, ObjectTypeEnum.otkUserWorkTime))
		{
			response.Settings.Add(
				SettingsRepository.GetSetting("taLimitWorktimeTextToIntervalText", "false"));
		}

		if (UsersRepository.HasRightOnAnyDepartment(session.User, ObjectTypeEnum.otkWorkTimeApproval))
		{
			response.Settings.Add(
				SettingsRepository.GetSetting("taPeriodWorktimeApproval", "false"));
			response.Settings.Add(
				SettingsRepository.GetSetting("taWorktimeApprovalType", ((int)WTApprovalType.Spreadsheet).ToString()));
		}

		if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLns, 0))
		{
			if (UsersRepository.HasRightOnAnyDepartment(session.User, ObjectTypeEnum.otkTSAttributeList))
			{
				response.Settings.Add(
					SettingsRepository.GetSetting("UserCustomField1", ""));
				response.Settings.Add(
					SettingsRepository.GetSetting("UserCustomField2", ""));
				response.Settings.Add(
					SettingsRepository.GetSetting("UserCustomField3", ""));
				response.Settings.Add(
					SettingsRepository.GetSetting("isUserCustomField1Selectable", "false"));
				response.Settings.Add(
					SettingsRepository.GetSetting("isUserCustomField2Selectable", "false"));
				response.Settings.Add(
					SettingsRepository.GetSetting("isUserCustomField3Selectable", "false"));
				response.Settings.Add(new Setting
				{
					Key = "taShowTwoTypesOfLunch",
					Value = TimetablesRepository.ShowTwoTypesOfLunch().ToString().ToLower() // Za web frontend mora biti small-case
				});
				response.Settings.Add(new Setting
				{
					Key = "taShowSecondLunchInMinutes",
					Value = TimetablesRepository.ShowSecondLunchInMinutes().ToString().ToLower() // Za web frontend mora biti small-case
				});
			}

			if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLRepVar, (int)RepVarApplicationLnType.GF))
			{
				response.Settings.Add(
					SettingsRepository.GetSetting("DefaultTAView", "Default"));
			}
			
			if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLLeaves,
				    (int)LeavesEditionLnType.apltLLeavesWeb))
			{
				response.Settings.Add(
					SettingsRepository.GetSetting("leave_announces_replacement_functionality", Convert.ToString(false).ToLower()));
				response.Settings.Add(
					SettingsRepository.GetSetting("leave_announces_uniform_leave", Convert.ToString(true).ToLower()));
			}
			
		}

		if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLWebAutomation,
			    (int)WebAutomationEditionLnType.apltLWebAutomationDMWJ))
		{
			response.Settings.Add(
				SettingsRepository.GetSetting("useLunchGrouping", Convert.ToString(false).ToLower()));
		}

		if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLWebMsr, 0))
		{
			List<UserCard> userCards = UserCardsRepository.GetActiveByUserId(session.User.Id);
			// The virtual-card flag is true when any active card of the user is a mobile card, and
			// it gates the mobile settings and card encryption below.
			response.haveVirtualCard = userCards.Exists(uc => uc.MobileCard);

			response.WEBRegistrationPlaceRequired = TASettings.WEBRegistrationRequiresLocation;
			response.Settings.Add(SettingsRepository.GetSetting("cmCardByteOrder", "0"));

			if (response.haveVirtualCard)
			{
				response.Settings.Add(SettingsRepository.GetSetting("AllowCodeksMobilityAccess", "false"));
				response.Settings.Add(SettingsRepository.GetSetting("taRequireActiveConnectionToServer", "false"));
				FentevoCryptoKey key = new FentevoCryptoKey();
				// If the key file cannot be loaded, the mobile cards go out without CardEncrypted
				// set.
				if (KeysHandling.LoadKey(CodeksConfigManager.GetCryptoKeyFileLocation(),
					    KeyTypes.MobileCardKey, ref key))
				{
					foreach (var uc in response.User.UserCard)
					{
						if (!uc.MobileCard)
						{
							continue; // preskoci non-mobilne
						}

						// Each mobile card number is encrypted with the loaded key and sent
						// Base64-encoded.
						byte[] cardBytes = Crypto.EncryptCardData(uc.Card, key.keyData);
						uc.CardEncrypted = Convert.ToBase64String(cardBytes);
					}
				}
			}
		}
		
		if (CodeksConfigManager.haveLicense((int)ApplicationLnType.apltLWebAutomation,
			    (int)WebAutomationEditionLnType.apltLWebAutomationPWIOJ))
		{
			response.Settings.Add(SettingsRepository.GetSetting("ManualAdditionOfDailyAllowances",
				Convert.ToString(false).ToLower()));
			response.Settings.Add(SettingsRepository.GetSetting("DisplayFrequentDestinationsSelector",
				Convert.ToString(true).ToLower()));
		}
		
		// DateTime.Now is the server's local time, not UTC.
		response.CurrentTime = DateTime.Now;
		response.ActivatedLicences = CodeksConfigManager.LicenseDataItems;
	}

	/// <summary>
	/// Unlike the login endpoints, this requires an authenticated caller and runs no transaction.
	/// It logs and traces by session type.
	/// </summary>
	[HttpPost("addons/userlogout")]
	public AddonUsersLoginServiceResponse UserLogout(AddonUsersLoginServiceRequest request)
	{
		using (LockManager.Locker.UpgradableReadLock())
		{
			AddonUsersLoginServiceResponse response = new AddonUsersLoginServiceResponse();

			// Only a successful Logout is traced. A session type other than Admin or User is
			// logged out silently.
			if (SessionManager.Logout(sessionData))
			{
				switch (sessionData.SessionType)
				{
					case SessionTypes.Admin:
						log.LogMessage(Message.mc_logout,
							"Administrator " + sessionData.Admin + " logged out with UserLoginService!",
							"RemoteIpAddress: " + RemoteIpAddress + ", Referer: " + Referer);
						SaveTraceMessage(ServiceIds.WebAutomation31002, TraceAction.Logout, typeof(Administrator),
							sessionData.Admin.Id);
						break;
					case SessionTypes.User:
						log.LogMessage(Message.mc_logout, "User " + sessionData.User + " logged out!", string.Empty);
						SaveTraceMessage(ServiceIds.WebAutomation31002, TraceAction.Logout, typeof(Domain.User),
							sessionData.User.Id);
						break;
					default:
						break;
				}
			}
			else
			{
				log.LogMessage(Message.mc_logout, "Logout from nonexistening session", "");
			}

			// The cookie is deleted whether or not a session was found.
			Response.Cookies.Delete("CodeksSessionId");

			return response;
		}
	}
	

	/// <summary>
	/// Rebuilds the login reply for an existing session, for example after a page reload, without
	/// checking credentials again.
	/// </summary>
	[HttpPost("addons/getusersessiondata")]
	public AddonUsersLoginServiceResponse GetUserSessionData ()
	{
		AddonUsersLoginServiceResponse response = new AddonUsersLoginServiceResponse();
		// The session type is checked before the lock is taken. Admin and anonymous callers get -1
		// with no work done.
		if (CurrentSessionType != SessionTypes.User)
		{
			response.Status = -1;
			response.Message = "am_fd_invalid_session";
			response.Translated = false;
			return response;
		}

		using (LockManager.Locker.UpgradableReadLock())
		{
			FillUserLoginResponse(ref response, sessionData);
			SaveTraceMessage(ServiceIds.WebAutomation31003, TraceAction.LoginSessionStarted, typeof(Setting), 0);
		}
		return response;
	}
}
