/*
 * Exposes five POST endpoints under ta/wocalendarseditor that read, create, update, delete and
 * copy work obligation calendars and their monthly data rows. Each endpoint holds a LockManager
 * lock for its whole body: an upgradable read lock for reads and a write lock for changes. Inside
 * the lock it checks admin menu rights, calls the calendar and calendar-data repositories, and
 * saves a trace message when it succeeds. Failures are reported through Status and Message: -5 for
 * missing rights, -2 for an unknown calendar and -3 for a failed write. Data rows point to their
 * calendar through Parent, so every write sets Parent before saving a row.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.DomainMapper;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;


namespace Fentevo.Rest.Services.TA.WOCalendarsEditor;


[ApiController]
[Route("ta/wocalendarseditor")]
public class WorkObligationCalendarController : FentevoWebApiControllerBase
{
    #region Constructors

    public WorkObligationCalendarController(IHttpContextAccessor httpContextAccessor)
        : base(typeof(WorkObligationCalendarController), httpContextAccessor)
    {

    }

    #endregion

    #region Public Methods

    [HttpPost]
    [Route("getcalendars")]
    public WOCalendarsEditorResponse GetCalendars(WOCalendarsEditorRequest request)
    {
        // The lock is disposed when the using block ends, including on the early return after a
        // failed rights check.
        using (LockManager.Locker.UpgradableReadLock())
        {
            WOCalendarsEditorResponse r = new WOCalendarsEditorResponse();
            // Only WEBEXT sessions go through the menu rights check. Other session types go
            // straight to reading.
            if (sessionData.SessionType == SessionTypes.WEBEXT)
            {
                List<AdminRight> menuRights = new List<AdminRight>();
                menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.GetForEdit, AdminRight.MenuActions.TAWOEditorMenu.ToString()));
                menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.GetForEdit, AdminRight.MenuActions.TAUsersMenu.ToString()));
                menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.GetForEdit, AdminRight.MenuActions.TAUsersPrivilegesMenu.ToString()));
                menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.GetForEdit, AdminRight.MenuActions.TAWorkplaceMenu.ToString()));
                menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.GetForEdit, AdminRight.MenuActions.TAGroupPrivilegesMenu.ToString()));

                // Holding any one of the five GetForEdit menu rights is enough. The failure
                // message always names the editor menu.
                if(!checkAdminAnyRights(menuRights))
                {
                    InsufficientCalendarRights(ref r, AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.GetForEdit, AdminRight.MenuActions.TAWOEditorMenu.ToString());
                    return r;
                }
            }

            // A null request, or a ForCalendarId of 0 or less, returns every calendar without data
            // rows. A positive id, for example 7, returns the list GetById gives for 7 plus all
            // data rows whose parent is 7.
            if (request == null || !(request.ForCalendarId > 0))
            {
                r.WOCalendar = WOCalendarRepository.GetAll();
                SaveTraceMessage(ServiceIds.WOCalendarGet, TraceAction.Get, typeof(WorkObligationCalendar));
            }
            else
            {
                r.WOCalendar = WOCalendarRepository.GetById(request.ForCalendarId);
                r.WOCalendarData = WOCalendarDataRepository.GetAllByParent(request.ForCalendarId);
                SaveTraceMessage(ServiceIds.WOCalendarGet, TraceAction.Get, typeof(WorkObligationCalendar), request.ForCalendarId);
            }


            return r;
        }
    }

    [HttpPost]
    [Route("createcalendar")]
    public WOCalendarsEditorResponse CreateCalendar(WOCalendarsEditorRequest request)
    {
        using (LockManager.Locker.WriteLock())
        {
            WOCalendarsEditorResponse r = new WOCalendarsEditorResponse();

            List<AdminRight> menuRights = new List<AdminRight>();
            menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Add, AdminRight.MenuActions.TAWOEditorMenu.ToString()));
            if (!checkAdminAnyRights(menuRights))
            {
                InsufficientCalendarRights(ref r, AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Add, AdminRight.MenuActions.TAWOEditorMenu.ToString());
                return r;
            }

            // A non-zero id is rejected with -3, so this endpoint can only insert and never
            // overwrite an existing calendar.
            if (request.WOCalendar.Id == 0)
            {
                int newId = WOCalendarRepository.Create(request.WOCalendar);
                // A returned id of 0 is treated as a failed insert, so the message reports Id=0.
                if (newId == 0)
                {
                    r.Status = -3;
                    r.Message = "Failed to create new work obligation calendar. Id=" + newId.ToString();
                }
                else
                {
                    // The new calendar id becomes the data row's Parent, which ties the row to the
                    // calendar just created.
                    request.WOCalendarData.Parent = newId;
                    int newDataId = WOCalendarDataRepository.Create(request.WOCalendarData);
                    if (newDataId == 0)
                    {
                        r.Status = -3;
                        r.Message = "Failed to create new work obligation calendar data. Id=" + newId.ToString();
                    }
                    else
                    {
                        // On success the response carries the calendar as read back from the
                        // repository, not the object that was sent in.
                        r.WOCalendar = WOCalendarRepository.GetById(newId);
                        SaveTraceMessage(ServiceIds.WOCalendarAdd, TraceAction.Add, typeof(WorkObligationCalendar), newId);
                    }
                }
            }
            else
            {
                r.Status = -3;
                r.Message = "Work obligation calendar id should be 0 when creating a new one. Id=" + request.WOCalendar.Id.ToString();
            }

            return r;
        }
    }

    [HttpPost]
    [Route("updatecalendar")]
    public WOCalendarsEditorResponse UpdateCalendar(WOCalendarsEditorRequest request)
    {
        using (LockManager.Locker.WriteLock())
        {
            WOCalendarsEditorResponse r = new WOCalendarsEditorResponse();

            List<AdminRight> menuRights = new List<AdminRight>();
            menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.TAWOEditorMenu.ToString()));
            if (!checkAdminAnyRights(menuRights))
            {
                InsufficientCalendarRights(ref r, AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.TAWOEditorMenu.ToString());
                return r;
            }


            // The value returned by Update is tested for zero here. Below, it is also used as the
            // data row's Parent, as the id read back and as the id in the trace.
            int updateCnt = WOCalendarRepository.Update(request.WOCalendar);

            if (updateCnt == 0)
            {
                r.Status = -2;
                r.Message = "Unknown work obligation calendar. Id=" + request.WOCalendar.Id.ToString();
            }
            else
            {
                request.WOCalendarData.Parent = updateCnt;
                // Merge returning 0 counts as a failure and gives status -3.
                int dataId = WOCalendarDataRepository.Merge(request.WOCalendarData);
                if (dataId == 0)
                {
                    r.Status = -3;
                    r.Message = "Failed to create new work obligation calendar data. Id=" + updateCnt.ToString();
                }
                else
                {
                    r.WOCalendar = WOCalendarRepository.GetById(updateCnt);
                    SaveTraceMessage(ServiceIds.WOCalendarUpdate, TraceAction.Update, typeof(WorkObligationCalendar), updateCnt);
                }
            }

            return r;
        }
    }

    [HttpPost]
    [Route("deletecalendar")]
    public WOCalendarsEditorResponse DeleteCalendar(WOCalendarsEditorRequest request)
    {
        using (LockManager.Locker.WriteLock())
        {
            WOCalendarsEditorResponse r = new WOCalendarsEditorResponse();

            List<AdminRight> menuRights = new List<AdminRight>();
            menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.TAWOEditorMenu.ToString()));
            if (!checkAdminAnyRights(menuRights))
            {
                InsufficientCalendarRights(ref r, AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.TAWOEditorMenu.ToString());
                return r;
            }


            // On a true result, the calendar's data rows are deleted by its id. The calendar is
            // then read back by the same id into the response.
            if (WOCalendarRepository.Delete(request.WOCalendar))
            {
                WOCalendarDataRepository.DeleteAllByParent(request.WOCalendar.Id);

                r.WOCalendar = WOCalendarRepository.GetById(request.WOCalendar.Id);
                SaveTraceMessage(ServiceIds.WOCalendarDelete, TraceAction.Delete, typeof(WorkObligationCalendar), request.WOCalendar.Id);
            }
            else
            {
                r.Status = -2;
                r.Message = "Unknown work obligation calendar. Id=" + request.WOCalendar.Id.ToString();
            }

            return r;
        }
    }

    [HttpPost]
    [Route("copycalendar")]
    public WOCalendarsEditorResponse CopyCalendar(WOCalendarsEditorRequest request)
    {
        using (LockManager.Locker.WriteLock())
        {
            WOCalendarsEditorResponse r = new WOCalendarsEditorResponse();

            List<AdminRight> menuRights = new List<AdminRight>();
            // Copying requires the Edit right on the editor menu, not Add.
            menuRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.TAWOEditorMenu.ToString()));
            if (!checkAdminAnyRights(menuRights))
            {
                InsufficientCalendarRights(ref r, AdminRight.ObjectTypeEnum.TimeAttendance, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.TAWOEditorMenu.ToString());
                return r;
            }

            Session s = sessionData;
            // GetById returns a list. An empty list means the source calendar is unknown and gives
            // status -2.
            List<WorkObligationCalendar> cals = WOCalendarRepository.GetById(request.WOCalendar.Id);
            if (cals.Count > 0)
            {
                WorkObligationCalendar newCal = new WorkObligationCalendar();
                newCal.Id = 0;
                // The copy's name gets the translated suffix for the session language. For
                // example, if the key translates to Copied, "Standard" becomes "Standard
                // (Copied)".
                newCal.WoName = cals[0].WoName + " (" + TranslationManager.Translate("takit_copied", "Copied", s.Language) + ")";
                newCal.WoDescription = cals[0].WoDescription;
                // An Id of 0 marks the object as new. The id returned by Save becomes the Parent
                // of every copied data row.
                int newCalId = FentevoObjectCollection<WorkObligationCalendar>.Save(newCal);

                // Each source row is copied with Id reset to 0: its year, its month and all 31
                // per-day values Wo01 to Wo31.
                foreach (WorkObligationCalendarData d in WOCalendarDataRepository.GetAllByParent(request.WOCalendar.Id))
                {
                    WorkObligationCalendarData newData = new WorkObligationCalendarData();
                    newData.Id = 0;
                    newData.Parent = newCalId;
                    newData.WoYear = d.WoYear;
                    newData.WoMonth = d.WoMonth;
                    newData.Wo01 = d.Wo01;
                    newData.Wo02 = d.Wo02;
                    newData.Wo03 = d.Wo03;
                    newData.Wo04 = d.Wo04;
                    newData.Wo05 = d.Wo05;
                    newData.Wo06 = d.Wo06;
                    newData.Wo07 = d.Wo07;
                    newData.Wo08 = d.Wo08;
                    newData.Wo09 = d.Wo09;
                    newData.Wo10 = d.Wo10;
                    newData.Wo11 = d.Wo11;
                    newData.Wo12 = d.Wo12;
                    newData.Wo13 = d.Wo13;
                    newData.Wo14 = d.Wo14;
                    newData.Wo15 = d.Wo15;
                    newData.Wo16 = d.Wo16;
                    newData.Wo17 = d.Wo17;
                    newData.Wo18 = d.Wo18;
                    newData.Wo19 = d.Wo19;
                    newData.Wo20 = d.Wo20;
                    newData.Wo21 = d.Wo21;
                    newData.Wo22 = d.Wo22;
                    newData.Wo23 = d.Wo23;
                    newData.Wo24 = d.Wo24;
                    newData.Wo25 = d.Wo25;
                    newData.Wo26 = d.Wo26;
                    newData.Wo27 = d.Wo27;
                    newData.Wo28 = d.Wo28;
                    newData.Wo29 = d.Wo29;
                    newData.Wo30 = d.Wo30;
                    newData.Wo31 = d.Wo31;
                    FentevoObjectCollection<WorkObligationCalendarData>.Save(newData);
                }

                // The response returns the calendar object built above, not a fresh repository
                // read.
                r.WOCalendar = new List<WorkObligationCalendar>();
                r.WOCalendar.Add(newCal);

                SaveTraceMessage(ServiceIds.WOCalendarCopy, TraceAction.Add, typeof(WorkObligationCalendar), newCalId);
            }
            else
            {
                r.Status = -2;
                r.Message = "Unknown work obligation calendar. Id=" + request.WOCalendar.Id.ToString();
            }

            return r;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Sets status -5, sets Translated to true, and writes an English message. For example, action
    /// Add, type TimeAttendance and id TAWOEditorMenu produce "User does not have required right
    /// Add on object TimeAttendance [TAWOEditorMenu]".
    /// </summary>
    private void InsufficientCalendarRights(ref WOCalendarsEditorResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
    {
        r.Status = -5;
        string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
        r.Message = message;
        r.Translated = true;
    }
    #endregion
}
