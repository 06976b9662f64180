/*
 * Serves HTTP endpoints under "takit" that read and write a fixed set of settings along with the
 * calling administrator's own record. Updates run inside the LockManager write lock and reads
 * inside its read lock. An update needs the common_settings persist right and a submitted admin
 * whose Id matches the session admin. It then saves that admin, writes a trace entry and saves the
 * allowed settings.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.TA.TAKit
{
	[ApiController]
	[Route("takit")]
	public class TAKitController : FentevoWebApiControllerBase
	{
		/// <summary>
		/// Serves two purposes: it lists the settings GetSettings returns, in this order, and it is
		/// the only set of keys UpdateSettings will save.
		/// </summary>
		public static string[] TAKitSettingKeys = new string[] { "company_name", "company_vatid", "company_address", "e_mail",
																	"NightWork", "NightWorkNewDay", "DefaultLanguage"};

		public TAKitController(IHttpContextAccessor httpContextAccessor) : base(typeof(TAKitController), httpContextAccessor)
		{
		}

		[HttpPost]
		[Route("updatesettings")]
		public TAKitServiceResponse UpdateSettings(TAKitSettingsRequest request)
		{
			TAKitServiceResponse response = new TAKitServiceResponse();
			using (LockManager.Locker.WriteLock())
			{
				List<AdminRight> MandatoryAdminRights = new List<AdminRight>();
				MandatoryAdminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu,AdminRight.ActionsEnum.Persist,AdminRight.MenuActions.common_settings.ToString()));

				if (!checkAdminAnyRights(MandatoryAdminRights))
				{
					InsufficientTAKitRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Persist, AdminRight.MenuActions.common_settings.ToString());
					return response;
				}

				// A null admin or one with another Id gets the same rights error as a missing
				// right, so this endpoint edits only the session's own admin.
				if (request.Admin == null || request.Admin.Id != sessionData.Admin.Id)
				{
					InsufficientTAKitRights(ref response, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Persist, AdminRight.MenuActions.common_settings.ToString());
					return response;
				}

				Administrator admin = FentevoObjectCollection<Administrator>.Get(sessionData.Admin.Id);

				// The request's SuperHero value is replaced by the stored one, so this call never
				// changes it.
				request.Admin.SuperHero = admin.SuperHero;

				AdminsRepository.CheckPassword(ref request.Admin);
				AdminsRepository.Update(request.Admin);
				response.Admin = request.Admin;

				SaveTraceMessage(ServiceIds.updatedminuser, TraceAction.Updated, typeof(Administrator), request.Admin.Id);

				List<Setting> settingsToSave = new List<Setting>();
				// Settings whose key is not in TAKitSettingKeys are dropped without any error.
				foreach (Setting s in request.Settings) 
				{
					if (TAKitSettingKeys.Contains(s.Key))
					{
						settingsToSave.Add(s);
					}
				}
				SettingsRepository.SaveSettings(settingsToSave);
			}

			return response;
		}
		[HttpPost]
		[Route("getsettings")]
		public TAKitServiceResponse GetSettings()
		{
			using (LockManager.Locker.ReadLock())
			{
				TAKitServiceResponse sr = new TAKitServiceResponse();

				List<Setting> settings = new List<Setting>();
				foreach (string s in TAKitSettingKeys)
				{
					// Makes one lookup per key, so the result holds one entry for each key.
					Setting ts = SettingsRepository.GetSetting(s);
					settings.Add(ts);
				}

				Administrator admin = FentevoObjectCollection<Administrator>.Get(sessionData.Admin.Id);
				sr.Settings = settings;
				sr.Admin = admin;
				return sr;
			}
		}
		private void InsufficientTAKitRights(ref TAKitServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			// A status of -1 marks the failure.
			r.Status = -1;
			r.Message = $"User does not have required right {action.ToString()} on object {type.ToString()} [{id}]";
			r.Translated = true;
		}
	}
}
