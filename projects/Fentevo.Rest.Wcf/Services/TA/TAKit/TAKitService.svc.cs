/*
 * Reads and writes a fixed whitelist of system settings together with the session's own
 * administrator record. UpdateSettings runs under the write lock: it checks the settings-page edit
 * right, saves the administrator, then saves only the request settings whose keys appear in
 * TAKitSettingKeys. GetSettings runs under the read lock: it looks up each whitelisted key and
 * adds the session's administrator. A missing right is reported through InsufficientTAKitRights,
 * which marks the response with status -1 and an English message.
 */
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using System;
using Fentevo.Rest.Shared.Responses;
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using System.Xml.Serialization;
using Fentevo.Rest.Services.Users;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Translations;
using static Fentevo.Application.Managers.LockManager;
using Fentevo.Application.Repositories;

namespace Fentevo.Rest.Services.TA.TAKit
{
    /// <summary>
    /// Time & Attendance TAKit service that handles communication with Takit.exe 
    /// </summary>
    public class TAKitService : ServiceBase, ITAKitService
    {
        /// <summary>
        /// Set of settings that are defined in TAkit.
        /// </summary>
        public static string[] TAKitSettingKeys = new[]
        {
            "company_name",
            "company_vatid",
            "company_address",
            "e_mail",
            "NightWork",
            "NightWorkNewDay",
            "DefaultLanguage"
        };
        
        /// <summary>
        /// Updates selected settings in system with values preseted here.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public TAKitServiceResponse UpdateSettings(TAKitSettingsRequest request)
        {
            TAKitServiceResponse r = new TAKitServiceResponse();
            // The lock covers the rights check and both saves, so the administrator and the
            // settings are written as one step relative to other Locker users.
            using (Locker.WriteLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Edit, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.Settings)));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientTAKitRights(ref r, AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Edit, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.Settings));
                    return r;
                }

                // Id is taken from the session and SuperHero from the stored record, overriding
                // whatever the request sent; request.Admin must not be null.
                request.Admin.Id = sessionData.Admin.Id;
                Administrator currentAdm = FentevoObjectCollection<Administrator>.Get(request.Admin.Id);
                request.Admin.SuperHero = currentAdm.SuperHero;

                // Passed by ref, so CheckPassword may replace request.Admin before Update stores
                // it and before it is echoed in the response.
                AdminsRepository.CheckPassword(ref request.Admin);
                AdminsRepository.Update(request.Admin);
                r.Admin = request.Admin;
                SaveTraceMessage(TraceAction.Edit, typeof(Administrator), request.Admin.Id);

                List<Setting> newSettings = new List<Setting>();

                // Keys not in the whitelist are dropped without an error; if none match,
                // SaveSettings gets an empty list. A null Settings list throws here.
                foreach (var item in request.Settings)
                {
                    if (TAKitSettingKeys.Contains(item.Key))
                    {
                        newSettings.Add(item);
                    }
                }

                SettingsRepository.SaveSettings(newSettings);
            }
            
            return r;
        }

        /// <summary>
        /// Returns instance of settings that can be managed from TAKit.exe
        /// </summary>
        /// <returns></returns>
        public TAKitServiceResponse GetSettings()
        {
            using (Locker.ReadLock())
            {
                TAKitServiceResponse r = new TAKitServiceResponse();
                List<Setting> listOfSettings = new List<Setting>();

                // Adds one entry per whitelisted key in array order, whatever GetSetting returns,
                // so the list always has seven entries.
                foreach (var key in TAKitSettingKeys)
                {
                    Setting item = SettingsRepository.GetSetting(key);
                    listOfSettings.Add(item);
                }

                Administrator currentAdmin = FentevoObjectCollection<Administrator>.Get(sessionData.Admin.Id);

                r.Settings = listOfSettings;
                r.Admin = currentAdmin;
                return r;
            }
        }

        /// <summary>
        /// Inserts required right data into response object when user does not have required rights
        /// </summary>
        /// <param name="r"></param>
        /// <param name="type"></param>
        /// <param name="action"></param>
        /// <param name="id"></param>
        public void InsufficientTAKitRights(ref TAKitServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            // For the settings check this yields status -1 and the message "User does not have
            // required right Edit on object Page [Settings]".
            r.Status = TAKitServiceResponse.InsufficientRights;
            string message;
            message = $"User does not have required right {action} on object {type} [{id}]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
