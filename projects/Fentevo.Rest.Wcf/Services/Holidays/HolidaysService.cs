/*
 * Holiday management: it lists holidays and adds, deletes and updates them through
 * HolidayRepository. Each method holds a lock from LockManager.Locker for its whole body: an
 * upgradable read lock for the list and a write lock for changes. Each change first checks the
 * matching ManageHolidays menu right; on failure it returns a response filled by
 * InsufficientHolidayRights. Deletion is refused while RegionsRepository still links any region to
 * the holiday. Each completed operation writes a trace entry through SaveTraceMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Holidays
{
    internal class HolidaysService : ServiceBase, IHolidaysService
    {
        /// <summary>
        /// Gets all holidays.
        /// 
        /// Accepted HTTP method:
        /// - GET
        /// </summary>
        public HolidaysServiceResponse GetHolidays()
        {

            // GetHolidays makes no rights check, so any caller of the service receives the full
            // list.
            using(LockManager.Locker.UpgradableReadLock())
            {

            HolidaysServiceResponse resp = new HolidaysServiceResponse();

            resp.Holidays = HolidayRepository.GetAll();

            SaveTraceMessage(ServiceIds.AdminGetHolidays, TraceAction.Read, typeof(Holiday), 0, "Got all holidays");

            return resp;
            }
        }

        /// <summary>
        /// Adds new holiday.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Administrators:Any, Holidays:Any, Holidays:Create
        /// 
        /// Parameters:
        /// - 'reccuring' can be TRUE or FALSE
        /// </summary>
        public HolidaysServiceResponse AddHoliday(HolidaysServiceRequest request)
        {

            using(LockManager.Locker.WriteLock())
            { 


            HolidaysServiceResponse resp = new HolidaysServiceResponse();

            List<AdminRight> aRights = new List<AdminRight>();
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.ManageHolidays.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                InsufficientHolidayRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.ManageHolidays.ToString());
                return resp;
            }


            // The repository returns the new id. The client gets it in resp.Id and the trace entry
            // uses it as its object id. These holiday traces pass no message text, unlike the
            // administrator methods.
            int newId = HolidayRepository.Add(request.Date, request.Name, request.Recurring);
            resp.Id = newId;

            SaveTraceMessage(ServiceIds.AdminAddHoliday, TraceAction.Add, typeof(Holiday), resp.Id);
            return resp;
            }
        }

        /// <summary>
        /// Deletes holiday.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Administrators:Any, Holidays:Any, Holidays:Delete
        /// </summary>
        public HolidaysServiceResponse DeleteHoliday(HolidaysServiceRequest request)
        {

            using(LockManager.Locker.WriteLock())
            {


            HolidaysServiceResponse resp = new HolidaysServiceResponse();

            List<AdminRight> aRights = new List<AdminRight>();
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.ManageHolidays.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                InsufficientHolidayRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.ManageHolidays.ToString());
                return resp;
            }

            // check if holiday is used in some regions
            List<Region> regionsForHoliday = RegionsRepository.GetRegionsForHoliday(request.HolidayId);
            // A null result and an empty list both mean no region uses the holiday. Otherwise the
            // method returns status HolidayUsedInRegion (-2) with a translation key, followed by
            // the region names one per line; regions North and South give "North" + NewLine +
            // "South". Nothing is deleted and no trace is written.
            if (regionsForHoliday != null && regionsForHoliday.Count > 0)
            {
                resp.Status = HolidaysServiceResponse.HolidayUsedInRegion;
                resp.ClientMessage = new List<MessageToTranslate>();
                resp.AddMessagePart(new MessageToTranslate("ta_cannot_delete_holiday_used_in_region"));
                resp.AddMessagePart(new MessageToTranslate(String.Join(Environment.NewLine,regionsForHoliday.Select(reg => reg.Name)),true));
                // do not translate messages because one regions name might contain some reserved words (like masked value $1 or smth else)
                return resp;

            }


            // Delete runs only after the region check has found no region using the holiday.
            HolidayRepository.Delete(request.HolidayId);

            SaveTraceMessage(ServiceIds.AdminDeleteHoliday, TraceAction.Delete, typeof(Holiday), request.HolidayId);
                return resp;
            }
        }

        /// <summary>
        /// Updated holiday data.
        /// 
        /// Accepted HTTP method:
        /// - POST
        /// 
        /// Required rights: Administrators:Any, Holidays:Any, Holidays:Update
        /// 
        /// Parameters:
        /// - 'reccuring' can be TRUE or FALSE
        /// </summary>
        public HolidaysServiceResponse UpdateHoliday(HolidaysServiceRequest request)
        {

            using(LockManager.Locker.WriteLock())
            { 


            HolidaysServiceResponse resp = new HolidaysServiceResponse();

            List<AdminRight> aRights = new List<AdminRight>();
            aRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.ManageHolidays.ToString()));

            if (!checkAdminAnyRights(aRights))
            {
                InsufficientHolidayRights(ref resp, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.ManageHolidays.ToString());
                return resp;
            }

            // Every field is taken from the request. An omitted name arrives as null, an omitted
            // date as DateTime.MinValue, and an omitted recurring flag as false.
            HolidayRepository.Update(request.HolidayId, request.Date, request.Name, request.Recurring);

            SaveTraceMessage(ServiceIds.AdminUpdateHoliday, TraceAction.Update, typeof(Holiday), request.HolidayId);

                return resp;
            }
        }
        /// <summary>
        /// This mirrors InsufficientAdminRights for HolidaysServiceResponse. It sets status -1 and
        /// a plain-text message naming action, object type and id, with Translated set to true.
        /// </summary>
        public void InsufficientHolidayRights(ref HolidaysServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = HolidaysServiceResponse.InsufficientRights;
            String message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
