/*
 * Exposes HTTP POST actions for listing, creating, updating and deleting time zones with their
 * daylight-saving rules, under the same Regions route prefix as RegionController. Each action
 * holds a lock for its body, runs CheckAdminRights and stops on a nonzero Status. On success it
 * reloads every time zone into the response through GetAll. Status codes -2, -3 and -8 match those
 * in RegionController, and deletion adds -9 when a region still references the zone.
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
	[ApiController, Route("Regions/[action]")]
	public class TimeZoneController : FentevoWebApiControllerBase
	{
		public TimeZoneController(IHttpContextAccessor httpContextAccessor) : base(typeof(TimeZoneController), httpContextAccessor) { }

		[HttpPost]
		public TimeZonesResponse GetAllTimeZones()
		{
			// The using block releases the lock on every return, including the early return when
			// rights fail.
			using (LockManager.Locker.UpgradableReadLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.READ);

				if (response.Status != 0) return response;

				SaveTraceMessage(ServiceIds.GetAllTimeZones44001, TraceAction.TraceInfo, typeof(TimeZone), 0);

				return GetAll(response);
			}
		}

		[HttpPost]
		public TimeZonesResponse CreateTimeZone(TimeZonesRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.CREATE);

				if (response.Status != 0) return response;

				// No field is range-checked: offset, delta, month, week, day and time values are
				// stored exactly as sent.
				TimeZone timeZone = new TimeZone();
				timeZone.Name = request.Name;
				timeZone.UTCOffset = request.UTCOffset;
				timeZone.DSTDelta = request.DSTDelta;
				timeZone.DSTStartMonth = request.DSTStartMonth;
				timeZone.DSTStartWeek = request.DSTStartWeek;
				timeZone.DSTStartDay = request.DSTStartDay;
				timeZone.DSTStartTime = request.DSTStartTime;
				timeZone.DSTEndMonth = request.DSTEndMonth;
				timeZone.DSTEndWeek = request.DSTEndWeek;
				timeZone.DSTEndDay = request.DSTEndDay;
				timeZone.DSTEndTime = request.DSTEndTime;
				// TimeZoneId carries whatever Save returns, and GetAll then fills the full list.
				response.TimeZoneId = TimeZonesRepository.Save(timeZone);

				SaveTraceMessage(ServiceIds.SaveTimeZone44002, TraceAction.TraceCreate, typeof(TimeZone), timeZone.Id);

				return GetAll(response);
			}
		}

		[HttpPost]
		public TimeZonesResponse UpdateTimeZone(TimeZonesRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.EDIT);

				if (response.Status != 0) return response;

				TimeZone? timeZone = TimeZonesRepository.Get(request.Id);

				if (timeZone is null) return MissingTimeZone(request.Id);

				// Update copies the same eleven fields as create, so a field added to one must be
				// added to the other. Every stored value is replaced by what the request holds,
				// changed or not.
				timeZone.Name = request.Name;
				timeZone.UTCOffset = request.UTCOffset;
				timeZone.DSTDelta = request.DSTDelta;
				timeZone.DSTStartMonth = request.DSTStartMonth;
				timeZone.DSTStartWeek = request.DSTStartWeek;
				timeZone.DSTStartDay = request.DSTStartDay;
				timeZone.DSTStartTime = request.DSTStartTime;
				timeZone.DSTEndMonth = request.DSTEndMonth;
				timeZone.DSTEndWeek = request.DSTEndWeek;
				timeZone.DSTEndDay = request.DSTEndDay;
				timeZone.DSTEndTime = request.DSTEndTime;
				response.TimeZoneId = TimeZonesRepository.Save(timeZone);

				SaveTraceMessage(ServiceIds.SaveTimeZone44003, TraceAction.TraceUpdate, typeof(TimeZone), timeZone.Id);

				return GetAll(response);
			}
		}

		[HttpPost]
		public TimeZonesResponse DeleteTimeZone(TimeZonesRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.DELETE);

				if (response.Status != 0) return response;

				TimeZone? timeZone = TimeZonesRepository.Get(request.Id);

				if (timeZone is null) return MissingTimeZone(request.Id);

				// Only regions block deletion. A zone referenced by any region returns -9 and
				// nothing is deleted.
				List<Region> regions = RegionsRepository.GetByTimeZoneId(timeZone.Id);

				if (regions.Count > 0) return TimeZoneInUse();

				// TimeZoneId is set from Delete's return value, not from the request Id.
				response.TimeZoneId = TimeZonesRepository.Delete(timeZone);

				SaveTraceMessage(ServiceIds.DeleteTimeZone44004, TraceAction.TraceDelete, typeof(TimeZone), timeZone.Id);

				return GetAll(response);
			}
		}

		/// <summary>
		/// READ checks only the REGIONS menu right here, with no SETTINGS or ASSET_TRACK
		/// alternatives as in RegionController. Rights are tested before the regions switch, so
		/// missing rights report -2 even when regions are disabled.
		/// </summary>
		private TimeZonesResponse CheckAdminRights(AdminRight.ActionsEnum action)
		{
			List<AdminRight> adminRights = new List<AdminRight>();
			adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU_ADMIN, action, AdminRight.MenuActions.REGIONS.ToString()));

			if (!checkAdminAnyRights(adminRights))
			{
				return InsufficientRights(AdminRight.ObjectTypeEnum.MENU_ADMIN, action, AdminRight.MenuActions.REGIONS.ToString());
			}
			else if (!CodeksConfigManager.EnableRegions)
			{
				return DisabledRegions();
			}
			else return new TimeZonesResponse();
		}

		/// <summary>
		/// Fills the given response in place with every stored time zone, keeping the TimeZoneId
		/// the caller set.
		/// </summary>
		private TimeZonesResponse GetAll(TimeZonesResponse response)
		{
			response.TimeZones = TimeZonesRepository.GetAll();

			return response;
		}

		private TimeZonesResponse InsufficientRights(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			TimeZonesResponse response = new TimeZonesResponse();
			// The message names the action, object type and menu id, for example "User does not
			// have required right DELETE on object MENU_ADMIN [REGIONS]".
			response.Status = -2;
			response.Message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
			response.Translated = true;

			return response;
		}

		private TimeZonesResponse DisabledRegions()
		{
			return new TimeZonesResponse { Status = -3, Message = "Regions are disabled!", Translated = true };
		}

		private TimeZonesResponse MissingTimeZone(int timeZoneId)
		{
			return new TimeZonesResponse { Status = -8, Message = "Time zone id " + timeZoneId.ToString() + " does not exist!", Translated = true };
		}

		private TimeZonesResponse TimeZoneInUse()
		{
			// The message is a key rather than English text, hence Translated is false, unlike the
			// other errors in this controller.
			return new TimeZonesResponse { Status = -9, Message = "ac_cannot_delete_a_time_zone_in_use", Translated = false };
		}
	}
}
