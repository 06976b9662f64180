/*
 * Admin service for regions and their holiday links, built the same way as the country service.
 * Each public call holds a LockManager.Locker lock for its whole body and runs CheckAdminRights.
 * It then validates ids against the region, country, time-zone and holiday repositories before
 * changing anything. Reads take the upgradable read lock and changes take the write lock. Errors
 * come back as fresh responses with a negative status and no lists. Successful changes write a
 * trace entry and return the full region and region-holiday lists through GetAll; GetRegionsInUse
 * is the one success path that skips GetAll.
 */
using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using DT = Fentevo.Domain;

namespace Fentevo.Rest.Services.Regions
{
	class RegionsService : ServiceBase, IRegionsService
	{
		public RegionsResponse GetAllRegions()
		{
			using (LockManager.Locker.UpgradableReadLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.VIEW);
				if (response.Status != 0) return response;

				SaveTraceMessage(ServiceIds.Region_GetAll, TraceAction.TRACE_DATA_READ, typeof(Region));

				return GetAll(response);
			}
		}
		/// <summary>
		/// Returns only the regions the repository reports as in use; RegionHolidays is left unset
		/// because GetAll is not called, and Regions stays unset when EnableRegions is false.
		/// </summary>
		public RegionsResponse GetRegionsInUse()
		{
			using (LockManager.Locker.UpgradableReadLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.VIEW);
				if (response.Status != 0) return response;

				if (CodeksConfigManager.EnableRegions)
				{
					response.Regions = RegionsRepository.GetRegionsInUse();
				}

				return response;
			}
		}
		public RegionsResponse CreateRegion(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.CREATE);
				if (response.Status != 0) return response;

				// The country must exist; the time zone is looked up only for a positive id, so a
				// TimeZoneId of 0 or below is saved without a lookup.
				DT.Country country = CountriesRepository.Get(request.CountryId);
				if (country == null) return MissingCountry(request.CountryId);
				if (request.TimeZoneId > 0) // TimeZoneId can be configured to zero
				{
					DT.TimeZone zone = TimeZonesRepository.Get(request.TimeZoneId);
					if (zone == null) return MissingTimeZone(request.TimeZoneId);
				}

				Region region = new Region();
				region.CountryId = request.CountryId;
				region.TimeZoneId = request.TimeZoneId;
				region.Name = request.Name;
				region.Language = request.Language;
				// RegionId is whatever Save returns, while the trace entry uses region.Id.
				response.RegionId = RegionsRepository.Save(region);

				SaveTraceMessage(ServiceIds.Region_Create, TraceAction.TRACE_DATA_CREATE, typeof(Region), region.Id);

				return GetAll(response);
			}
		}
		public RegionsResponse UpdateRegion(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.MODIFY);
				if (response.Status != 0) return response;

				// The region is checked before the country and time zone, so a request wrong in
				// both reports StatusMissingRegion.
				Region region = RegionsRepository.Get(request.Id);
				if (region == null) return MissingRegion(request.Id);

				DT.Country country = CountriesRepository.Get(request.CountryId);
				if (country == null) return MissingCountry(request.CountryId);
				if (request.TimeZoneId > 0) // TimeZoneId can be configured to zero
				{
					DT.TimeZone zone = TimeZonesRepository.Get(request.TimeZoneId);
					if (zone == null) return MissingTimeZone(request.TimeZoneId);
				}

				// All four fields are overwritten from the request, so a caller must send the
				// current values for any field it does not mean to change.
				region.CountryId = request.CountryId;
				region.TimeZoneId = request.TimeZoneId;
				region.Name = request.Name;
				region.Language = request.Language;
				response.RegionId = RegionsRepository.Save(region);

				SaveTraceMessage(ServiceIds.Region_Update, TraceAction.TRACE_DATA_MODIFY, typeof(Region), region.Id);

				return GetAll(response);
			}
		}
		public RegionsResponse DeleteRegion(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.DELETE);
				if (response.Status != 0) return response;

				Region region = RegionsRepository.Get(request.Id);
				if (region == null) return MissingRegion(request.Id);
				// Checks run in order: default region, then places, then access revisions; the
				// first hit returns StatusRegionInUse and the region is kept.
				if (region.Id == CodeksConfigManager.DefaultRegionId) return RegionInUse();
				List<Place> regionPlaces = PlacesRepository.GetPlaceByRegionId(region.Id);
				if (regionPlaces.Count > 0) return RegionInUse();
				List<AccessRevision> regionAccessControlRevisions = AccessRevisionsRepository.GetByRegionId(region.Id);
				if (regionAccessControlRevisions.Count > 0) return RegionInUse(); 
				response.RegionId = RegionsRepository.Delete(region);

				SaveTraceMessage(ServiceIds.Region_Delete, TraceAction.TRACE_DATA_DELETE, typeof(Region), region.Id);

				return GetAll(response);
			}
		}
		public RegionsResponse AddRegionHoliday(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.MODIFY);
				if (response.Status != 0) return response;

				Region region = RegionsRepository.Get(request.Id);
				if (region == null) return MissingRegion(request.Id);
				Holiday holiday = HolidayRepository.Get(request.HolidayId);
				if (holiday == null) return MissingHoliday(request.HolidayId);
				// Looks up an existing link for this region and holiday pair; a second add of the
				// same pair saves nothing but still reports success, traces and returns the lists.
				RegionHoliday regionHoliday = RegionHolidaysRepository.GetByRegionId(region.Id, holiday.Id);
				if (regionHoliday == null)
				{
					regionHoliday = new RegionHoliday() { RegionId = region.Id, HolidayId = holiday.Id };
					RegionHolidaysRepository.Save(regionHoliday);
				}
				response.RegionId = region.Id;

				SaveTraceMessage(ServiceIds.Region_AddHoliday, TraceAction.TRACE_DATA_MODIFY, typeof(Region), region.Id);

				return GetAll(response);
			}
		}
		public RegionsResponse RemoveRegionHoliday(RegionsRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				RegionsResponse response = CheckAdminRights(AdminRight.ActionsEnum.MODIFY);
				if (response.Status != 0) return response;

				Region region = RegionsRepository.Get(request.Id);
				if (region == null) return MissingRegion(request.Id);
				Holiday holiday = HolidayRepository.Get(request.HolidayId);
				if (holiday == null) return MissingHoliday(request.HolidayId);
				RegionHoliday regionHoliday = RegionHolidaysRepository.GetByRegionId(region.Id, holiday.Id);
				// Removing a link that does not exist is a no-op that still succeeds, but the
				// holiday itself must exist or StatusMissingHoliday is returned.
				if (regionHoliday != null)
				{
					RegionHolidaysRepository.Delete(regionHoliday);
				}
				response.RegionId = region.Id;

				SaveTraceMessage(ServiceIds.Region_RemoveHoliday, TraceAction.TRACE_DATA_MODIFY, typeof(Region), region.Id);

				return GetAll(response);
			}
		}

		/// <summary>
		/// Same rule as the country service: rights are asked on the COUNTRIES menu, plus COMPANY
		/// and TIMEZONES for VIEW, and the rights test runs before the EnableRegions test.
		/// </summary>
		private RegionsResponse CheckAdminRights(AdminRight.ActionsEnum action)
		{
			List<AdminRight> requests = new List<AdminRight>();
			requests.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COUNTRIES.ToString()));
			if (action == AdminRight.ActionsEnum.VIEW)
			{
				requests.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COMPANY.ToString()));
				requests.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.TIMEZONES.ToString()));
			}
			if (!checkAdminAnyRights(requests))
			{
				return InsufficientRights(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COUNTRIES.ToString());
			}
			if (!CodeksConfigManager.EnableRegions)
			{
				return DisabledRegions();
			}
			return new RegionsResponse();
		}
		/// <summary>
		/// Fills both Regions and RegionHolidays on the passed response, so its RegionId is kept.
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
			response.Status = RegionsResponse.StatusInsufficientRights;
			response.Message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
			response.Translated = true;
			return response;
		}
		private RegionsResponse DisabledRegions()
		{
			return new RegionsResponse { Status = RegionsResponse.StatusDisabledRegions, Message = "Regions are disabled!", Translated = true };
		}
		private RegionsResponse MissingRegion(int regionId)
		{
			return new RegionsResponse { Status = RegionsResponse.StatusMissingRegion, Message = "Region id " + regionId.ToString() + " does not exist!", Translated = true };
		}
		private RegionsResponse MissingCountry(int countryId)
		{
			return new RegionsResponse { Status = RegionsResponse.StatusMissingCountry, Message = "Country id " + countryId.ToString() + " does not exist!", Translated = true };
		}
		private RegionsResponse MissingHoliday(int holidayId)
		{
			return new RegionsResponse { Status = RegionsResponse.StatusMissingHoliday, Message = "Holiday id " + holidayId.ToString() + " does not exist!", Translated = true };
		}
		private RegionsResponse MissingTimeZone(int timeZoneId)
		{
			return new RegionsResponse { Status = RegionsResponse.StatusMissingTimeZone, Message = "Time zone id " + timeZoneId.ToString() + " does not exist!", Translated = true };
		}
		private RegionsResponse RegionInUse()
		{
			// Message holds a key-style string with Translated false, unlike the plain-English
			// errors above.
			return new RegionsResponse() { Status = RegionsResponse.StatusRegionInUse, Message = "ac_cannot_delete_a_region_in_use", Translated = false };
		}
	}
}
