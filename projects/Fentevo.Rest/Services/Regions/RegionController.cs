/*
 * Exposes HTTP POST actions for listing, creating, updating and deleting regions and for linking
 * holidays to them. Every action holds a lock for its whole body. It runs CheckAdminRights first
 * and returns at once when that gives a nonzero Status. Mutating actions check that the referenced
 * region, country, time zone or holiday exists before writing, then save a trace entry. They then
 * refill the response through GetAll, so the caller receives the full region and region-holiday
 * lists. Failures come back as fresh responses with negative Status codes, built by the small
 * helper methods at the end.
 */
using System.Collections.Generic;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Regions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Rest.Shared.Responses;
using TimeZone = Fentevo.Domain.TimeZone;

namespace Fentevo.Rest.Services.Regions
{
	/// <summary>
	/// The route prefix is the same as the one on TimeZoneController, so action names must stay
	/// distinct across both controllers.
	/// </summary>
	[ApiController, Route("Regions/[action]")]
	public class RegionController : FentevoWebApiControllerBase
	{
		public RegionController(IHttpContextAccessor httpContextAccessor) : base(typeof(RegionController), httpContextAccessor) { }

		[HttpPost]
		public RegionsResponse GetAllRegions()
		{
			// Reads take the upgradable read lock and the mutating actions take the write lock.
			// The using block releases it on every return path, including the early error returns.
			using (LockManager.Locker.UpgradableReadLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.READ);

				// Status 0 means both the rights check and the regions switch passed. Any other
				// value is an error response that CheckAdminRights has already built.
				if (response.Status != 0) return response;

				SaveTraceMessage(ServiceIds.GetAllRegions41001, TraceAction.TraceInfo, typeof(Region), 0);

				return GetAll(response);
			}
		}

		[HttpPost]
		public RegionsResponse GetRegionsInUse()
		{
			using (LockManager.Locker.UpgradableReadLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.READ);

				if (response.Status != 0) return response;

				// Only the in-use list is filled here. RegionHolidays stays unset and no trace is
				// saved, unlike GetAllRegions.
				if (CodeksConfigManager.EnableRegions)
				{
					response.Regions = RegionsRepository.GetRegionsInUse();
				}

				return response;
			}
		}

		[HttpPost]
		public RegionsResponse CreateRegion(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.CREATE);

				if (response.Status != 0) return response;

				Country? country = CountriesRepository.Get(request.CountryId);

				if (country is null) return MissingCountry(request.CountryId);

				// A TimeZoneId of zero or below skips the lookup and is stored as given. For
				// example, 0 is saved without producing a -8 error.
				if (request.TimeZoneId > 0)
				{
					TimeZone? timeZone = TimeZonesRepository.Get(request.TimeZoneId);

					if (timeZone is null) return MissingTimeZone(request.TimeZoneId);
				}

				Region region = new Region();
				region.CountryId = request.CountryId;
				region.TimeZoneId = request.TimeZoneId;
				region.Name = request.Name;
				region.Language = request.Language;
				// RegionId carries whatever Save returns. The full lists are reloaded afterwards
				// by GetAll.
				response.RegionId = RegionsRepository.Save(region);

				SaveTraceMessage(ServiceIds.SaveRegion41002, TraceAction.TraceCreate, typeof(Region), region.Id);

				return GetAll(response);
			}
		}

		[HttpPost]
		public RegionsResponse UpdateRegion(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.EDIT);

				if (response.Status != 0) return response;

				// The region is looked up before the country and time zone. A request with both a
				// bad Id and a bad CountryId therefore reports -5, not -6.
				Region? region = RegionsRepository.Get(request.Id);

				if (region is null) return MissingRegion(request.Id);

				Country? country = CountriesRepository.Get(request.CountryId);

				if (country is null) return MissingCountry(request.CountryId);

				if (request.TimeZoneId > 0)
				{
					TimeZone? timeZone = TimeZonesRepository.Get(request.TimeZoneId);

					if (timeZone is null) return MissingTimeZone(request.TimeZoneId);
				}

				// Every editable field is overwritten from the request, so callers must send all
				// fields, not only the changed ones.
				region.CountryId = request.CountryId;
				region.TimeZoneId = request.TimeZoneId;
				region.Name = request.Name;
				region.Language = request.Language;
				response.RegionId = RegionsRepository.Save(region);

				SaveTraceMessage(ServiceIds.UpdateRegion41003, TraceAction.TraceUpdate, typeof(Region), region.Id);

				return GetAll(response);
			}
		}

		[HttpPost]
		public RegionsResponse DeleteRegion(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.DELETE);

				if (response.Status != 0) return response;

				Region? region = RegionsRepository.Get(request.Id);

				if (region is null) return MissingRegion(request.Id);

				// The default region, a region with places and a region referenced by access
				// revisions all get the same -4 response. The caller cannot tell which rule
				// blocked the delete.
				if (region.Id == CodeksConfigManager.DefaultRegionId) return RegionInUse();

				List<Place> places = PlacesRepository.GetPlaceByRegionId(region.Id);

				if (places.Count > 0) return RegionInUse();

				List<AccessRevision> accessRevisions = AccessRevisionsRepository.GetByRegionId(region.Id);
				
				if (accessRevisions.Count > 0) return RegionInUse();

				// RegionId here is the value returned by Delete, not the request Id.
				response.RegionId = RegionsRepository.Delete(region);

				SaveTraceMessage(ServiceIds.DeleteRegion41004, TraceAction.TraceDelete, typeof(Region), region.Id);

				return GetAll(response);
			}
		}

		[HttpPost]
		public RegionsResponse AddRegionHoliday(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.EDIT);

				if (response.Status != 0) return response;

				Region? region = RegionsRepository.Get(request.Id);

				if (region is null) return MissingRegion(request.Id);

				Holiday? holiday = HolidayRepository.Get(request.HolidayId);

				if (holiday is null) return MissingHoliday(request.HolidayId);

				// Adding is idempotent: an existing link is left alone, and the call still
				// succeeds, saves a trace and returns the lists.
				RegionHoliday? regionHoliday = RegionHolidaysRepository.GetByRegionId(region.Id, holiday.Id);

				if (regionHoliday is null)
				{
					regionHoliday = new RegionHoliday
					{
						RegionId = region.Id,
						HolidayId = holiday.Id
					};

					RegionHolidaysRepository.Save(regionHoliday);
				}

				response.RegionId = region.Id;

				SaveTraceMessage(ServiceIds.UpdateRegion41005, TraceAction.TraceUpdate, typeof(Region), region.Id);

				return GetAll(response);
			}
		}

		[HttpPost]
		public RegionsResponse RemoveRegionHoliday(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.EDIT);

				if (response.Status != 0) return response;

				Region? region = RegionsRepository.Get(request.Id);

				if (region is null) return MissingRegion(request.Id);

				Holiday? holiday = HolidayRepository.Get(request.HolidayId);

				if (holiday is null) return MissingHoliday(request.HolidayId);

				RegionHoliday? regionHoliday = RegionHolidaysRepository.GetByRegionId(region.Id, holiday.Id);

				// A missing link is not an error; the call succeeds just as it does when a link
				// was removed.
				if (regionHoliday is not null)
				{
					RegionHolidaysRepository.Delete(regionHoliday);
				}

				response.RegionId = region.Id;

				SaveTraceMessage(ServiceIds.UpdateRegion41006, TraceAction.TraceUpdate, typeof(Region), region.Id);

				return GetAll(response);
			}
		}

		/// <summary>
		/// Builds the rights to test against the REGIONS admin menu for the given action, then
		/// passes the list to checkAdminAnyRights. For READ, rights on the SETTINGS and ASSET_TRACK
		/// menus are offered too. Rights are tested before the regions switch, so a user without
		/// rights gets -2 even when regions are disabled.
		/// </summary>
		private RegionsResponse CheckAdminRights(AdminRight.ActionsEnum action)
		{
			List<AdminRight> adminRights = new List<AdminRight>();
			adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU_ADMIN, action, AdminRight.MenuActions.REGIONS.ToString()));

			if (action == AdminRight.ActionsEnum.READ)
			{
				adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU_ADMIN, action, AdminRight.MenuActions.SETTINGS.ToString()));
				adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU_ADMIN, action, AdminRight.MenuActions.ASSET_TRACK.ToString()));
			}

			if (!checkAdminAnyRights(adminRights))
			{
				return InsufficientRights(AdminRight.ObjectTypeEnum.MENU_ADMIN, action, AdminRight.MenuActions.REGIONS.ToString());
			}
			else if (!CodeksConfigManager.EnableRegions)
			{
				return DisabledRegions();
			}
			else return new RegionsResponse();
		}

		/// <summary>
		/// Fills the passed response in place and returns it, keeping the Status and RegionId that
		/// the caller already set.
		/// </summary>
		private RegionsResponse GetAll(RegionsResponse response)
		{
			response.Regions = RegionsRepository.GetAll();
			response.RegionHolidays = RegionHolidaysRepository.GetAll();

			return response;
		}

		private RegionsResponse InsufficientRights(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			RegionsResponse response = new RegionsResponse();
			// The message names the action, object type and menu id, for example "User does not
			// have required right EDIT on object MENU_ADMIN [REGIONS]".
			response.Status = -2;
			response.Message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
			response.Translated = true;

			return response;
		}

		private RegionsResponse DisabledRegions()
		{
			return new RegionsResponse { Status = -3, Message = "Regions are disabled!", Translated = true };
		}

		private RegionsResponse MissingRegion(int regionId)
		{
			return new RegionsResponse { Status = -5, Message = "Region id " + regionId.ToString() + " does not exist!", Translated = true };
		}

		private RegionsResponse MissingCountry(int countryId)
		{
			return new RegionsResponse { Status = -6, Message = "Country id " + countryId.ToString() + " does not exist!", Translated = true };
		}

		private RegionsResponse MissingHoliday(int holidayId)
		{
			return new RegionsResponse { Status = -7, Message = "Holiday id " + holidayId.ToString() + " does not exist!", Translated = true };
		}

		private RegionsResponse MissingTimeZone(int timeZoneId)
		{
			return new RegionsResponse { Status = -8, Message = "Time zone id " + timeZoneId.ToString() + " does not exist!", Translated = true };
		}

		private RegionsResponse RegionInUse()
		{
			// The message is a key rather than English text, so Translated is false here, unlike
			// the other error responses.
			return new RegionsResponse { Status = -4, Message = "ac_cannot_delete_a_region_in_use", Translated = false };
		}
	}
}
