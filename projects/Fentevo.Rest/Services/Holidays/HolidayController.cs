/*
 * Serves holiday list, add, delete and update requests, each inside a lock held for the whole
 * request and released when its using block ends: reads take the lock from UpgradableReadLock,
 * changes take WriteLock. Each change first checks one admin right on the Holidays menu action and
 * stops with status -1 if it is missing. Delete also refuses with status -2 while any region still
 * references the holiday. Every successful operation writes a trace entry after the repository
 * call.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using static Fentevo.Domain.AdminRight;


namespace Fentevo.Rest.Services.Holidays
{
    [ApiController]
    [Route("access/holidays")]
    public class HolidayController : FentevoWebApiControllerBase
    {
        public HolidayController(IHttpContextAccessor httpContextAccessor) : base(typeof(HolidayController), httpContextAccessor)
        {

        }

        /// <summary>
        /// Returns every holiday from the repository; the trace entry carries object id 0 because
        /// no single holiday is involved.
        /// </summary>
        [HttpPost]
        [Route("all")]
        public HolidaysServiceResponse GetHolidays()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                var r = new HolidaysServiceResponse();
                r.Holidays = HolidayRepository.GetAll();
                SaveTraceMessage(ServiceIds.HolidayController_GetHolidays, TraceAction.Get, typeof(Holiday), 0, "Got all holidays");
                return r;
            }
        }

        /// <summary>
        /// Adds a holiday only if the caller holds the Insert right on Holidays, and returns the id
        /// the repository assigns in r.Id.
        /// </summary>
        [HttpPost]
        [Route("add")]
        public HolidaysServiceResponse AddHoliday(HolidaysServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var r = new HolidaysServiceResponse();

                // check admin rights
                var rights = new List<AdminRight>();
                // The list holds exactly one right, so the check reduces to that single Insert
                // right.
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Default, AdminRight.ActionsEnum.Insert, MenuActions.Holidays.ToString()));
                var ar = checkAdminAnyRights(rights);
                if (!ar)
                {
                    InsufficientHolidayRights(ref r, AdminRight.ObjectTypeEnum.Default, AdminRight.ActionsEnum.Insert, MenuActions.Holidays.ToString());
                    return r;
                }

                // add new Holiday
                var holidayId = HolidayRepository.Add(request.Date, request.Name, request.Recurring);
                r.Id = holidayId;
                // The trace uses the new id, so it must follow the Add call.
                SaveTraceMessage(ServiceIds.HolidayController_AddHoliday, TraceAction.Post, typeof(Holiday), r.Id);

                return r;
            }
        }

        /// <summary>
        /// Deletes a holiday only if the caller holds the Delete right and no region is linked to
        /// it.
        /// </summary>
        [HttpPost]
        [Route("delete")]
        public HolidaysServiceResponse DeleteHoliday(HolidaysServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var r = new HolidaysServiceResponse();

                // check admin rights
                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Default, AdminRight.ActionsEnum.Delete, MenuActions.Holidays.ToString()));
                var ar = checkAdminAnyRights(rights);
                if (!ar)
                {
                    InsufficientHolidayRights(ref r, AdminRight.ObjectTypeEnum.Default, AdminRight.ActionsEnum.Delete, MenuActions.Holidays.ToString());
                    return r;
                }

                // Regions are checked before deleting so a holiday still in use is never removed;
                // a null or empty result lets the delete proceed.
                var regions = RegionsRepository.GetRegionsForHoliday(request.HolidayId);

                if (regions != null && regions.Count > 0)
                {
                    // Status -2 tells the client the holiday is in use. Status -1 is kept for
                    // missing rights.
                    r.Status = -2;
                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate(R.ta_cannot_delete_holiday_used_in_region, false));
                    // The region names are joined one per line and added after the resource text,
                    // for example regions North and South become "North" and "South" on two lines.
                    r.AddMessagePart(new MessageToTranslate(string.Join(Environment.NewLine, regions.Select(reg => reg.Name)), true));
                    return r;
                }

                HolidayRepository.Delete(request.HolidayId);
                SaveTraceMessage(ServiceIds.HolidayController_DeleteHoliday, TraceAction.Delete, typeof(Holiday), request.HolidayId);
                return r;
            }
        }

        /// <summary>
        /// Overwrites date, name and recurrence of the given holiday once the Update right is
        /// confirmed.
        /// </summary>
        [HttpPost]
        [Route("update")]
        public HolidaysServiceResponse UpdateHoliday(HolidaysServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                var r = new HolidaysServiceResponse();

                // check admin rights
                var rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Default, AdminRight.ActionsEnum.Update, MenuActions.Holidays.ToString()));
                var ar = checkAdminAnyRights(rights);
                if (!ar)
                {
                    InsufficientHolidayRights(ref r, AdminRight.ObjectTypeEnum.Default, AdminRight.ActionsEnum.Update, MenuActions.Holidays.ToString());
                    return r;
                }

                // update Holiday
                HolidayRepository.Update(request.HolidayId, request.Date, request.Name, request.Recurring);
                SaveTraceMessage(ServiceIds.HolidayController_UpdateHoliday, TraceAction.Put, typeof(Holiday), request.HolidayId);
                return r;
            }
        }

        /// <summary>
        /// Fills the response for a failed rights check with status -1 and an English message
        /// naming action, object type and menu id, for example "User does not have required right
        /// Delete on object Default [Holidays]". The message is marked as translated, unlike the
        /// resource-based parts used elsewhere.
        /// </summary>
        private void InsufficientHolidayRights(ref HolidaysServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string msg = string.Format("User does not have required right {0} on object {1} [{2}]", action.ToString(), type.ToString(), id);
            r.Message = msg;
            r.Translated = true;
        }
    }
}
