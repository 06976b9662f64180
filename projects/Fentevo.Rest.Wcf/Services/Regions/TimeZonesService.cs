/*
 * Serves the calls that list, create, update and delete time zones. Each public method takes the
 * shared locker (an upgradable read lock for listing, a write lock for changes), then runs
 * CheckAdminRights and returns that response unchanged on any nonzero status. On success it does
 * the repository work and writes a trace entry. It then finishes through GetAll, which fills the
 * same response with the full time zone list, so a successful call returns the current list.
 * Failure responses come from the small factory methods at the end and carry no list.
 */
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using TimeZone = Fentevo.Domain.TimeZone;

namespace Fentevo.Rest.Services.Regions
{
	/// <summary>
	/// Time zone administration, guarded by the countries menu right and the regions switch.
	/// </summary>
	class TimeZonesService : ServiceBase, ITimeZonesService
	{
		public TimeZonesResponse GetAllTimeZones()
		{
			// The lock spans the rights check, the trace and the list read, so other calls that
			// take the same locker cannot change the data in between.
			using (LockManager.Locker.UpgradableReadLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.VIEW);
				if (response.Status != 0) return response;

				SaveTraceMessage(ServiceIds.TimeZone_GetAll, TraceAction.TRACE_DATA_READ, typeof(TimeZone));

				return GetAll(response);
			}
		}
		public TimeZonesResponse CreateTimeZone(TimeZonesRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.CREATE);
				if (response.Status != 0) return response;

				// Every field of the new zone is copied from the request as sent, with no range
				// check on month, week, day or time in this method.
				TimeZone zone = new TimeZone();
				zone.Name = request.Name;
				zone.UTCOffset = request.UTCOffset;
				zone.DSTDelta = request.DSTDelta;
				zone.DSTStartMonth = request.DSTStartMonth;
				zone.DSTStartWeek = request.DSTStartWeek;
				zone.DSTStartDay = request.DSTStartDay;
				zone.DSTStartTime = request.DSTStartTime;
				zone.DSTEndMonth = request.DSTEndMonth;
				zone.DSTEndWeek = request.DSTEndWeek;
				zone.DSTEndDay = request.DSTEndDay;
				zone.DSTEndTime = request.DSTEndTime;
				response.TimeZoneId = TimeZonesRepository.Save(zone);

				SaveTraceMessage(ServiceIds.TimeZone_Create, TraceAction.TRACE_DATA_CREATE, typeof(TimeZone), zone.Id);

				return GetAll(response);
			}
		}
		public TimeZonesResponse UpdateTimeZone(TimeZonesRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.MODIFY);
				if (response.Status != 0) return response;

				// Update replaces every field, so any field the client leaves out takes its
				// default value.
				TimeZone zone = TimeZonesRepository.Get(request.Id);
				// An unknown id returns a fresh error response rather than the one from the rights
				// check, so no list is sent. For id 7 the message reads "Time zone id 7 does not
				// exist!".
				if (zone == null) return MissingTimeZone(request.Id);
				zone.Name = request.Name;
				zone.UTCOffset = request.UTCOffset;
				zone.DSTDelta = request.DSTDelta;
				zone.DSTStartMonth = request.DSTStartMonth;
				zone.DSTStartWeek = request.DSTStartWeek;
				zone.DSTStartDay = request.DSTStartDay;
				zone.DSTStartTime = request.DSTStartTime;
				zone.DSTEndMonth = request.DSTEndMonth;
				zone.DSTEndWeek = request.DSTEndWeek;
				zone.DSTEndDay = request.DSTEndDay;
				zone.DSTEndTime = request.DSTEndTime;
				response.TimeZoneId = TimeZonesRepository.Save(zone);

				SaveTraceMessage(ServiceIds.TimeZone_Update, TraceAction.TRACE_DATA_MODIFY, typeof(TimeZone), zone.Id);

				return GetAll(response);
			}
		}
		public TimeZonesResponse DeleteTimeZone(TimeZonesRequest request)
		{
			using (LockManager.Locker.WriteLock())
			{
				TimeZonesResponse response = CheckAdminRights(AdminRight.ActionsEnum.DELETE);
				if (response.Status != 0) return response;

				TimeZone zone = TimeZonesRepository.Get(request.Id);
				if (zone == null) return MissingTimeZone(request.Id);
				// A zone still referenced by any region cannot be deleted. Regions with time zone
				// id zero reference none.
				List<Region> regions = RegionsRepository.GetByTimeZoneId(zone.Id);
				// The in-use check and the delete run under one write lock, so no other call
				// holding the same locker can change regions between them.
				if (regions.Count > 0) return TimeZoneInUse();
				response.TimeZoneId = TimeZonesRepository.Delete(zone);

				SaveTraceMessage(ServiceIds.TimeZone_Delete, TraceAction.TRACE_DATA_DELETE, typeof(TimeZone), zone.Id);

				return GetAll(response);
			}
		}

		/// <summary>
		/// Unlike the country and region checks, VIEW here needs the countries right alone; the
		/// company and time zone menus do not grant it.
		/// </summary>
		private TimeZonesResponse CheckAdminRights(AdminRight.ActionsEnum action)
		{
			List<AdminRight> requests = new List<AdminRight>();
			requests.Add(new AdminRight(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COUNTRIES.ToString()));
			// Only one right is requested, so "any" here means that single COUNTRIES menu right
			// for the given action.
			if (!checkAdminAnyRights(requests))
			{
				return InsufficientRights(AdminRight.ObjectTypeEnum.MENU, action, AdminRight.MenuActions.COUNTRIES.ToString());
			}
			// The regions switch is tested after the rights check, so a caller without the right
			// gets StatusInsufficientRights even when regions are disabled.
			if (!CodeksConfigManager.EnableRegions)
			{
				return DisabledRegions();
			}
			return new TimeZonesResponse();
		}
		private TimeZonesResponse GetAll(TimeZonesResponse response)
		{
			// Sets TimeZones on the response passed in and keeps the status and TimeZoneId already
			// set on it.
			response.TimeZones = TimeZonesRepository.GetAll();
			return response;
		}
		private TimeZonesResponse InsufficientRights(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			TimeZonesResponse response = new TimeZonesResponse();
			response.Status = TimeZonesResponse.StatusInsufficientRights;
			// For action VIEW the message begins "User does not have required right VIEW on object
			// MENU", followed by the menu id in brackets. Translated is true because this is
			// finished text.
			response.Message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
			response.Translated = true;
			return response;
		}
		private TimeZonesResponse DisabledRegions()
		{
			return new TimeZonesResponse { Status = TimeZonesResponse.StatusDisabledRegions, Message = "Regions are disabled!", Translated = true };
		}
		private TimeZonesResponse MissingTimeZone(int timeZoneId)
		{
			return new TimeZonesResponse { Status = TimeZonesResponse.StatusMissingTimeZone, Message = "Time zone id " + timeZoneId.ToString() + " does not exist!", Translated = true };
		}
		private TimeZonesResponse TimeZoneInUse()
		{
			// Translation key, so Translated is false.
			return new TimeZonesResponse() { Status = TimeZonesResponse.StatusTimeZoneInUse, Message = "ac_cannot_delete_a_time_zone_in_use", Translated = false };
		}
	}
}
