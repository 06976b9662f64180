/*
 * Serves the settings endpoints under "access/settings": it builds tabs of grids for display,
 * saves submitted settings, lists users and admins without e-mail addresses, reads a per-admin
 * camera-feed setting and sends a test e-mail. Readers hold LockManager.Locker in read or
 * upgradable-read mode, while SaveSettings holds the write lock for its whole run, so a save does
 * not interleave with these reads. Licensed modules reported by CodeksConfigManager decide which
 * grids are built and which submitted keys are kept. A save runs in one database transaction:
 * trace entries are written, then the settings, then CodeksConfigManager.Configure, and only then
 * the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using PelmeRia;
using MailKit;
using MailKit.Security;
using MimeKit;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.DAL;
using Fentevo.FentevoLib.Utils;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Controllers;

[ApiController]
[Route("access/settings")]
public class SettingController : FentevoWebApiControllerBase
{
    private readonly ILogger<SettingController> _logger;

    /// <summary>
    /// The base class receives this controller's type and the accessor through which the current
    /// request's context is reached.
    /// </summary>
    public SettingController(ILogger<SettingController> logger, IHttpContextAccessor httpContextAccessor)
        : base(typeof(SettingController), httpContextAccessor)
    {
        _logger = logger;
    }

    /// <summary>
    /// Returns one tab, "takit_program_settings". It first gets the current admin's own data grid
    /// when the TA module is licensed, and the repository then adds its part. The result is
    /// serialized as XML through the AsXml extension, unlike the other endpoints here, which return
    /// response objects directly.
    /// </summary>
    [HttpPost("getappsettings")]
    public async Task<IActionResult> GetAppSettings()
    {
        // The read lock is held until the response is built, so values read from the repository
        // and session come from one consistent state.
        using (LockManager.Locker.ReadLock())
        {
            SettingsResponse response = new SettingsResponse();
            List<SettingsTab> settingsTabs = new List<SettingsTab>();

            // The repository later receives this same tab inside the list. The admin grid, when
            // present, is therefore already in place before the repository adds to it.
            SettingsTab basicSettings = new SettingsTab("takit_program_settings");
            settingsTabs.Add(basicSettings);

            if (CodeksConfigManager.haveLicense((int)LicenseModule.TA))
            {
                SettingsGrid grid = new SettingsGrid("takit_admin_data");

                SettingParam param1 = new SettingParam(SettingParamTypes.Text, "admin_username", "mm_username",
                    sessionData.Admin.Username);
                grid.SettingParams.Add(param1);

                // The password field always carries a fixed mask, never the stored password.
                SettingParam param2 = new SettingParam(SettingParamTypes.Password, "admin_password", "mm_password",
                    "******");
                grid.SettingParams.Add(param2);

                SettingParam param3 = new SettingParam(SettingParamTypes.Text, "admin_name", "mm_name",
                    sessionData.Admin.Name);
                grid.SettingParams.Add(param3);

                SettingParam param4 = new SettingParam(SettingParamTypes.Text, "admin_lastname", "mm_last_name",
                    sessionData.Admin.Lastname);
                grid.SettingParams.Add(param4);

                basicSettings.SettingGrids.Add(grid);
            }

            // The session language is passed along with the tab list that is being filled.
            SettingsRepository.GetAppSettings(settingsTabs, sessionData.Language);

            response.SettingsTabs = settingsTabs;

            return Ok(response).AsXml();
        }


    }

    /// <summary>
    /// Needs the Setting read right tied to the SettingSave menu action. Licence checks decide
    /// whether the submitted settings are filtered by module key sets or saved as they are. Every
    /// early return happens before Commit, so an error or a missing right leaves the transaction
    /// uncommitted when its using block ends.
    /// </summary>
    [HttpPost("savesettings")]
    public LoginServiceResponse SaveSettings(LoginServiceRequest request)
    {
        // The write lock is taken outside the transaction, so no reader sees settings between the
        // save and the Configure call.
        using (LockManager.Locker.WriteLock())
        {
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                LoginServiceResponse response = new LoginServiceResponse();

                List<AdminRight> neededRights = new List<AdminRight>();
                neededRights.Add(new AdminRight(ObjectTypeEnum.Setting, ActionsEnum.Read, MenuActions.SettingSave.ToString()));

                if (!checkAdminAnyRights(neededRights))
                {
                    // A code of -2 with the object, action and menu action names tells the caller
                    // which right was missing.
                    response.SetMessageInsufficientRights(-2, ObjectTypeEnum.Setting.ToString(), ActionsEnum.Read.ToString(),
                        MenuActions.SettingSave.ToString());
                    return response;
                }

                // The filtered path applies only when TA or ApartmentsKit is licensed and neither
                // HotelKit nor MotelKit is. For example, TA together with HotelKit falls to the
                // else branch, which saves every submitted setting unfiltered.
                if ((CodeksConfigManager.haveLicense((int)LicenseModule.TA) || CodeksConfigManager.haveLicense((int)LicenseModule.ApartmentsKit))
                    && !CodeksConfigManager.haveLicense((int)LicenseModule.HotelKit)
                    && !CodeksConfigManager.haveLicense((int)LicenseModule.MotelKit))
                {
                    // Updating the admin is optional, and only this step needs the extra
                    // Administrator right.
                    if (request.Admin != null)
                    {
                        neededRights = new List<AdminRight>();
                        neededRights.Add(new AdminRight(ObjectTypeEnum.Administrator, ActionsEnum.Read, MenuActions.AdminSave.ToString()));

                        if (!checkAdminAnyRights(neededRights))
                        {
                            response.SetMessageInsufficientRights(-2, ObjectTypeEnum.Administrator.ToString(), ActionsEnum.Read.ToString(),
                                MenuActions.AdminSave.ToString());
                            return response;
                        }

                        Administrator existingAdmin = AdminsRepository.Get(request.Admin.Id);

                        // SuperHero is copied from the stored record, so whatever the request
                        // carries for it is replaced by the stored value.
                        request.Admin.SuperHero = existingAdmin.SuperHero;

                        // The admin is passed by ref, so CheckPassword may replace the object that
                        // is then updated and returned.
                        AdminsRepository.CheckPassword(ref request.Admin);
                        AdminsRepository.Update(request.Admin);
                        response.Admin = request.Admin;

                        SaveTraceMessage(ServiceIds.RestSettings, TraceAction.Changed, typeof(Administrator), request.Admin.Id);
                    }

                    bool TAEnabled = CodeksConfigManager.haveLicense((int)LicenseModule.TA);
                    bool ApartmentKitEnabled = CodeksConfigManager.haveLicense((int)LicenseModule.ApartmentsKit);
                    List<Setting> settingsToSave = new List<Setting>();
                    // A key is kept only if its module is licensed and the key is in that module's
                    // key set. Anything else is dropped without an error. For example, with only
                    // ApartmentsKit licensed, a key found only in TAKitSettingKeys is discarded.
                    foreach (Setting setting in request.Settings)
                    {
                        if (TAEnabled && SettingsRepository.TAKitSettingKeys.Contains(setting.Key))
                        {
                            settingsToSave.Add(setting);
                        }
                        else if (ApartmentKitEnabled && SettingsRepository.ApartmentKitSettingKeys.Contains(setting.Key))
                        {
                            settingsToSave.Add(setting);
                        }
                    }
                    // Tracing runs before the save. It compares against the stored values, and
                    // once they were overwritten no differences would be found.
                    TraceSettingsChanges(settingsToSave);

                    try
                    {
                        SettingsRepository.SaveSettings(settingsToSave);
                    }
                    catch (Exception ex)
                    {
                        // The exception text goes back to the caller, and the transaction is left
                        // uncommitted.
                        response.Status = TransactionResponse.ERROR;
                        response.Message = ex.Message;
                        return response;
                    }
                }
                else
                {
                    // Outside the filtered licence combination, every submitted setting is traced
                    // and saved with no key check.
                    TraceSettingsChanges(request.Settings);

                    try
                    {
                        SettingsRepository.SaveSettings(request.Settings);
                    }
                    catch (Exception ex)
                    {
                        response.Status = TransactionResponse.ERROR;
                        response.Message = ex.Message;
                        return response;
                    }
                }

                // Configure runs after the new values are written but before commit, inside the
                // same transaction and lock.
                CodeksConfigManager.Configure();

                // The import-commands timer is set up again only when HotelKit is licensed.
                if (CodeksConfigManager.haveLicense((int)LicenseModule.HotelKit))
                {
                    TimerManager.SetupImportCommandsTimer();
                }

                transaction.Commit();

                return response;
            }

        }
    }

    /// <summary>
    /// Bound to the "checkuseremails" route. It lists users with no e-mail as id, first name and
    /// last name. With no such users, the response holds an empty list and no message.
    /// </summary>
    [HttpPost("checkuseremails")]
    public MinimalUsersResponse CheckAdminEmails()
    {
        MinimalUsersResponse response = new MinimalUsersResponse();

        using (LockManager.Locker.UpgradableReadLock())
        {
            {
                List<User> users = UsersRepository.GetUsersWithoutEmail();
                if (users.Count > 0)
                {
                    foreach (var user in users)
                    {
                        response.Users.Add(new MinimalUser(user.Id, user.Firstname, user.Lastname));
                    }

                    response.Message = "Not all users have e-mails assigned!";
                    // The text is set as plain English with Translated true. The test-email path
                    // instead sends the key "mm_invalid_email" with Translated false.
                    response.Translated = true;
                }
            }
        }

        return response;
    }

    /// <summary>
    /// Bound to the "checkadminemails" route. It mirrors the user check for administrators, and an
    /// admin's Name fills the first-name slot.
    /// </summary>
    [HttpPost("checkadminemails")]
    public MinimalUsersResponse CheckUserEmails()
    {
        MinimalUsersResponse response = new MinimalUsersResponse();

        using (LockManager.Locker.UpgradableReadLock())
        {
            {
                List<Administrator> users = AdminsRepository.GetAdminsWithoutEmail();
                if (users.Count > 0)
                {
                    foreach (var user in users)
                    {
                        response.Users.Add(new MinimalUser(user.Id, user.Name, user.Lastname));
                    }

                    response.Message = "Not all admins have e-mails assigned!";
                    response.Translated = true;
                }
            }
        }

        return response;
    }

    /// <summary>
    /// Writes one trace entry with object id 0 for each submitted setting whose Value or
    /// ExtendedValue differs from the stored one, and for each key not stored yet. Settings that
    /// are unchanged produce no entry. The comparison uses the raw values, while the trace text
    /// shows ProtectedValue and ProtectedExtendedValue.
    /// </summary>
    private void TraceSettingsChanges(List<Setting> newSettings)
    {
        // All stored settings are loaded once, and each submitted key is then matched against this
        // list in memory.
        List<Setting> existingSettings = SettingsRepository.AllSettings();

        foreach (Setting setting in newSettings)
        {
            string diffText = string.Empty;

            // Find returns the first stored setting with an equal key. If no stored setting has
            // that key, the result is null.
            Setting oldSetting = existingSettings.Find(s => s.Key == setting.Key);
            //zmenila sa existujuca konfiguracia
            if (oldSetting != null)
            {
                if (oldSetting.Value != setting.Value)
                {
                    // For example, stored Value "A" and submitted "B" with equal extended values
                    // gives "key A->B". If both parts differ, the two texts are joined with no
                    // separator.
                    diffText += setting.Key + " " + oldSetting.ProtectedValue + "->" + setting.ProtectedValue;
                }

                if (oldSetting.ExtendedValue != setting.ExtendedValue)
                {
                    diffText += setting.Key + "-extended " + oldSetting.ProtectedExtendedValue + "->" +
                                setting.ProtectedExtendedValue;
                }
            }
            else
            {
                // A key that is not stored yet always produces both the value part and the
                // extended part, so it is always traced.
                diffText += setting.Key + "->" + setting.ProtectedValue;
                diffText += setting.Key + "-extended->" + setting.ProtectedExtendedValue;
            }

            if (!string.IsNullOrEmpty(diffText))
            {
                SaveTraceMessage(ServiceIds.RestSettings, TraceAction.Changed, typeof(Setting), 0, diffText);
            }
        }
    }

    /// <summary>
    /// Without a session the response comes back empty. Otherwise it carries the session id, the
    /// admin and a one-item Settings list holding that admin's camera-feed setting.
    /// </summary>
    [HttpPost("getcamerafeeds")]
    public LoginServiceResponse GetCameraFeeds()
    {
        LoginServiceResponse response = new LoginServiceResponse();
        Session session = sessionData;

        if (session != null)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                response.SessionId = session.SessionId;
                response.Admin = session.Admin;

                // The key is built from the admin id, so admin id 7 reads
                // "OpenCameraFeedsForAdmin_7".
                Setting showCameraFeedsPerAdminSetting = SettingsRepository.GetSetting("OpenCameraFeedsForAdmin_" + response.Admin.Id.ToString().Trim());

                response.Settings = new List<Setting>();
                response.Settings.Add(showCameraFeedsPerAdminSetting);

                SaveTraceMessage(ServiceIds.RestSettingsCameraFeeds, TraceAction.Get, typeof(Administrator), session.Admin.Id);
            }
        }

        return response;
    }

    /// <summary>
    /// When TA, ApartmentsKit or HotelKit is licensed, it builds five grids inside the
    /// "takit_program_settings" tab. They are admin data, company data, language, hardware, and
    /// automatic table sending. The list is then handed to the repository by ref.
    /// </summary>
    [HttpPost("gethotelsettings")]
    public SettingsResponse GetHotelSettings()
    {
        using (LockManager.Locker.ReadLock())
        {
            SettingsResponse response = new SettingsResponse();
            List<SettingsTab> settingsTabs = new List<SettingsTab>();

            SettingsTab basicSettings = new SettingsTab("takit_program_settings");
            settingsTabs.Add(basicSettings);

            if (CodeksConfigManager.haveLicense((int)LicenseModule.TA) || CodeksConfigManager.haveLicense((int)LicenseModule.ApartmentsKit)
                || CodeksConfigManager.haveLicense((int)LicenseModule.HotelKit))
            {
                SettingsGrid grid = new SettingsGrid("takit_admin_data");

                SettingParam param1 = new SettingParam(SettingParamTypes.Text, "admin_username", "mm_username",
                    sessionData.Admin.Username);
                grid.SettingParams.Add(param1);

                SettingParam param2 = new SettingParam(SettingParamTypes.Password, "admin_password", "mm_password",
                    "******");
                grid.SettingParams.Add(param2);

                SettingParam param3 = new SettingParam(SettingParamTypes.Text, "admin_name", "mm_name",
                    sessionData.Admin.Name);
                grid.SettingParams.Add(param3);

                SettingParam param4 = new SettingParam(SettingParamTypes.Text, "admin_lastname", "mm_last_name",
                    sessionData.Admin.Lastname);
                grid.SettingParams.Add(param4);

                basicSettings.SettingGrids.Add(grid);

                SettingsGrid grid2 = new SettingsGrid("mm_company_data");

                Setting companyName = SettingsRepository.GetSetting("company_name", string.Empty);
                // Each param takes its key and value from the fetched Setting. The label is a
                // separate translation key, here "mm_company".
                param1 = new SettingParam(SettingParamTypes.Text, companyName.Key, "mm_company", companyName.Value);
                grid2.SettingParams.Add(param1);

                Setting companyAddress = SettingsRepository.GetSetting("company_address", string.Empty);
                param2 = new SettingParam(SettingParamTypes.Text, companyAddress.Key, "takit_company_address", companyAddress.Value);
                grid2.SettingParams.Add(param2);

                Setting companyVatId = SettingsRepository.GetSetting("company_vatid", string.Empty);
                param3 = new SettingParam(SettingParamTypes.Text, companyVatId.Key, "takit_company_taxid", companyVatId.Value);
                grid2.SettingParams.Add(param3);

                basicSettings.SettingGrids.Add(grid2);

                SettingsGrid langGrid = new SettingsGrid("takit_language");
                Setting languageSetting = SettingsRepository.GetSetting("DefaultLanguage", "en");
                param1 = new SettingParam(SettingParamTypes.select, languageSetting.Key, "takit_language", languageSetting.Value);
                param1.SelectItems = new List<SettingParamSelectValue>();

                foreach (var supportedLanguage in TranslationManager.supportedLanguages)
                {
                    // In every SettingParamSelectValue the first argument is the label and the
                    // second is the value stored. Here the language Value is shown and its Key is
                    // saved.
                    param1.SelectItems.Add(new SettingParamSelectValue(supportedLanguage.Value, supportedLanguage.Key));
                }

                langGrid.SettingParams.Add(param1);
                basicSettings.SettingGrids.Add(langGrid);

                SettingsGrid hwAdvanced = new SettingsGrid("hw_advanced");
                // The second argument is L4's integer as a decimal string. The options then store
                // the enum integers as strings, so the saved value stays numeric whatever label is
                // shown.
                Setting cardNumberLength = SettingsRepository.GetSetting("CardNumberLength", ((int)CardNumberLength.L4).ToString("d"));
                param1 = new SettingParam(SettingParamTypes.select, cardNumberLength.Key, "ac_card_number_length", cardNumberLength.Value);
                param1.SelectItems = new List<SettingParamSelectValue>();
                param1.SelectItems.Add(new SettingParamSelectValue("3B", ((int)CardNumberLength.L3).ToString()));
                param1.SelectItems.Add(new SettingParamSelectValue("4B", ((int)CardNumberLength.L4).ToString()));
                param1.SelectItems.Add(new SettingParamSelectValue("mm_unlimited", ((int)CardNumberLength.Unlimited).ToString()));
                hwAdvanced.SettingParams.Add(param1);
                basicSettings.SettingGrids.Add(hwAdvanced);

                SettingsGrid automaticTableSending = new SettingsGrid("hotel_automatic_table_sending");
                {
                    // The mode is stored as the integer of an AutomaticTableSending member. The
                    // three options map Disabled, TriggerPeriod and FixedTimes to the strings of
                    // their integers.
                    var setting = SettingsRepository.GetSetting("AutomaticTableSendingMode",
                        ((int)SettingsRepository.AutomaticTableSendingMode).ToString("d"));
                    var settingParam = new SettingParam(SettingParamTypes.select, setting.Key, "mm_mode", setting.Value)
                    {
                        SelectItems =
                        [
                            new SettingParamSelectValue("mm_disabled", ((int)AutomaticTableSending.Disabled).ToString()),
                            new SettingParamSelectValue("mm_trigger_period",
                                ((int)AutomaticTableSending.TriggerPeriod).ToString()),
                            new SettingParamSelectValue("mm_fixed_times",
                                ((int)AutomaticTableSending.FixedTimes).ToString())
                        ]
                    };
                    automaticTableSending.SettingParams.Add(settingParam);
                }
                {
                    var setting = SettingsRepository.GetSetting("AutomaticTableSendingTriggerPeriod",
                        SettingsRepository.AutomaticTableSendingTriggerPeriod.ToString());
                    var settingParam = new SettingParam(SettingParamTypes.timespan, setting.Key,
                        "mm_trigger_period", setting.Value);
                    automaticTableSending.SettingParams.Add(settingParam);
                }

                {
                    // The fixed times are joined with commas into one string, which the timelist
                    // param type carries as its value.
                    var setting = SettingsRepository.GetSetting("AutomaticTableSendingFixedTimes",
                        string.Join(",", SettingsRepository.AutomaticTableSendingFixedTimes));
                    var settingParam = new SettingParam(SettingParamTypes.timelist, setting.Key,
                        "mm_fixed_times", setting.Value);
                    automaticTableSending.SettingParams.Add(settingParam);
                }
                {
                    var setting = SettingsRepository.GetSetting("AutomaticTableSendingSoundSignal",
                        string.Join(",", SettingsRepository.AutomaticTableSendingSoundSignal));
                    var settingParam = new SettingParam(SettingParamTypes.checkbox, setting.Key,
                        "mm_acknowledgment_of_receipt_with_a_sound_signal", setting.Value);
                    automaticTableSending.SettingParams.Add(settingParam);
                }
                basicSettings.SettingGrids.Add(automaticTableSending);
            }

            // The list is passed by ref, so the repository may add to it or replace it before it
            // goes into the response.
            SettingsRepository.GetHotelSettings(ref settingsTabs);

            response.SettingsTabs = settingsTabs;

            return response;
        }
    }

    /// <summary>
    /// Returns a "settings_password_format_rules" tab. Only when MotelKit, HotelKit or TA is
    /// licensed does the tab get its grid of seven password rules, so otherwise the tab comes back
    /// with no grids.
    /// </summary>
    [HttpPost("getpasswordrequirements")]
    public SettingsResponse GetPasswordRequirements()
    {
        using (LockManager.Locker.ReadLock())
        {
            SettingsResponse response = new SettingsResponse();
            List<SettingsTab> settingsTabs = new List<SettingsTab>();

            SettingsTab passwordSettings = new SettingsTab("settings_password_format_rules");
            settingsTabs.Add(passwordSettings);

            if (CodeksConfigManager.haveLicense((int)LicenseModule.MotelKit) || CodeksConfigManager.haveLicense((int)LicenseModule.HotelKit)
                || CodeksConfigManager.haveLicense((int)LicenseModule.TA))
            {
                SettingsGrid settingsGrid = new SettingsGrid("settings_password_format_rules");

                // The minimum length and the required security level take their second argument
                // from TASettings. The maximum-length and same-character rules pass an empty
                // string instead.
                Setting passwordMinChars = SettingsRepository.GetSetting("password_min_characters",
                    TASettings.passwordMinCharacters.ToString());
                SettingParam param1 = new SettingParam(SettingParamTypes.Text, passwordMinChars.Key, "minCharacters",
                    passwordMinChars.Value);
                settingsGrid.SettingParams.Add(param1);

                Setting passwordMaxChars = SettingsRepository.GetSetting("password_max_characters", "");
                SettingParam param2 = new SettingParam(SettingParamTypes.Text, passwordMaxChars.Key, "maxCharacters",
                    passwordMaxChars.Value);
                settingsGrid.SettingParams.Add(param2);

                Setting passwordMaxSameChars = SettingsRepository.GetSetting("password_max_same_characters", "");
                SettingParam param3 = new SettingParam(SettingParamTypes.Text, passwordMaxSameChars.Key, "maxSameCharacters",
                    passwordMaxSameChars.Value);
                settingsGrid.SettingParams.Add(param3);

                // Checkbox values are strings, and "true" is lowercased through ToLowerInvariant,
                // so these rules are sent as "true".
                Setting mustContainCapitalLetter = SettingsRepository.GetSetting("password_must_contain_capital_letter",
                    true.ToString().ToLowerInvariant());
                SettingParam param4 = new SettingParam(SettingParamTypes.checkbox, mustContainCapitalLetter.Key, "mustContainCapitalLetter",
                    mustContainCapitalLetter.Value);
                settingsGrid.SettingParams.Add(param4);

                Setting mustContainSpecialChar = SettingsRepository.GetSetting("password_must_contain_special_character",
                    true.ToString().ToLowerInvariant());
                SettingParam param5 = new SettingParam(SettingParamTypes.checkbox, mustContainSpecialChar.Key, "mustContainSpecialCharacter",
                    mustContainSpecialChar.Value);
                settingsGrid.SettingParams.Add(param5);

                Setting dontAllowSimplePasswords = SettingsRepository.GetSetting("password_dont_allow_simple_passwords",
                    true.ToString().ToLowerInvariant());
                SettingParam param6 = new SettingParam(SettingParamTypes.checkbox, dontAllowSimplePasswords.Key, "dontAllowSimplePasswords",
                    dontAllowSimplePasswords.Value);
                settingsGrid.SettingParams.Add(param6);

                Setting passwordRequiredSecurityLevel = SettingsRepository.GetSetting("password_required_security_level",
                    TASettings.passwordRequiredSecurityLevel.ToString());
                // This select param gets no SelectItems here, unlike the selects built in
                // GetHotelSettings.
                SettingParam param7 = new SettingParam(SettingParamTypes.select, passwordRequiredSecurityLevel.Key, "minSecurityLevel",
                    passwordRequiredSecurityLevel.Value);
                settingsGrid.SettingParams.Add(param7);

                passwordSettings.SettingGrids.Add(settingsGrid);
            }

            response.SettingsTabs = settingsTabs;

            return response;
        }
    }

    /// <summary>
    /// Builds an SMTP target and a one-line plain-text message from the submitted settings and
    /// tries to send it through MailManager.Test. A failed send only sets a message. The trace
    /// entry is written whether or not the send succeeded.
    /// </summary>
    [HttpPost("sendtestemail")]
    public async Task<LoginServiceResponse> SendTestEmail(LoginServiceRequest request)
    {
        var response = new LoginServiceResponse();

        if (!HasRight(ObjectTypeEnum.Setting, ActionsEnum.Read, MenuActions.SettingSave.ToString()))
        {
            response.SetMessageInsufficientRights(-2, ObjectTypeEnum.Setting.ToString(), ActionsEnum.Read.ToString(),
                MenuActions.SettingSave.ToString());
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
        bool passwordRequested = false;
        string suppliedPassword = null;

        // Unknown keys are ignored, and a key sent twice keeps its last value. A key that is not
        // sent keeps its initial value, such as port 0, option Auto or a null host.
        foreach (var s in request.Settings)
        {
            switch (s.Key)
            {
                case "mail_host":
                    host = s.Value;
                    break;
                case "mail_port":
                    if (!int.TryParse(s.Value, out port))
                    {
                        // A parse failure returns a fresh response holding only the message, and
                        // any later keys are not read.
                        return new LoginServiceResponse { Message = "Failed to parse " + s.Key + " = " + s.Value };
                    }

                    break;
                case "mail_options":
                    if (!Enum.TryParse(s.Value, out options))
                    {
                        return new LoginServiceResponse { Message = "Failed to parse " + s.Key + " = " + s.Value };
                    }

                    break;
                case "mail_username":
                    username = s.Value;
                    break;
                case "mail_password":
                    passwordRequested = true;
                    suppliedPassword = s.Value;
                    break;
                case "mail_sender":
                    senderAddress = s.Value;
                    break;
                case "mail_name":
                    senderName = s.Value;
                    break;
                case "testEmailAddressee":
                    if (!Validators.IsValidMailAddress(s.Value))
                    {
                        // An invalid address stops the request with an untranslated key, and the
                        // caller translates it.
                        response.Message = "mm_invalid_email";
                        response.Translated = false;
                        return response;
                    }
                    recipient = s.Value;
                    break;
                default:
                    break;
            }
        }

        if (passwordRequested)
        {
            // The stored password is only sent to the mail server it was saved for.
            string storedHost = SettingsRepository.GetValue("mail_host");
            // Hosts compare after trimming and ignoring case, so " Mail.Host" matches a stored
            // "mail.host" and the stored password is used. Any other host gets the password that
            // was typed in. If no mail_password key was sent, the password stays null.
            password = string.Equals(host?.Trim(), storedHost?.Trim(), StringComparison.OrdinalIgnoreCase)
                ? SettingsRepository.GetValue("mail_password")
                : suppliedPassword;
        }

        var server = new MailServerInfo(host, port, options, username, password);

        var message = new MimeMessage();
        message.From.Add(new MailboxAddress(senderName, senderAddress));
        // The recipient is added with no display name. If no testEmailAddressee key was sent, it
        // is null.
        message.To.Add(new MailboxAddress(null, recipient));
        message.Subject = "Test";
        message.Body = new TextPart(MimeKit.Text.TextFormat.Plain)
        {
            Text = "Test"
        };

        bool status = await MailManager.Test(server, message);
        // On success the message stays unset. On failure it points to the log rather than giving
        // the server's error.
        if (!status)
            response.Message = "Mail failed to be sent. Please check log file for more information.";

        SaveTraceMessage(ServiceIds.RestSettingsTestEmail, TraceAction.Changed, typeof(Setting), 0, "Sent a test email to check configuration");

        return response;
    }
}
