/*
 * Lists, creates, updates, deletes and copies work obligation calendars; each calendar is a header
 * row with data rows linked to it through Parent. Every public call first takes a Locker lock, an
 * upgradable read lock for listing and a write lock for changes. It then checks one admin page
 * right and calls WOCalendarRepository for headers and WOCalendarDataRepository for data rows.
 * Outcomes are reported on a fresh WOCalendarsEditorResponse, which starts as status 0 with
 * "Success"; each failure replaces that with a negative status and a message. A trace message is
 * saved only on success paths, and InsufficientCalendarRights is the shared way to report a
 * missing right.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using static Fentevo.Application.Managers.LockManager;

namespace Fentevo.Rest.Services.TA.WOCalendarsEditor
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to its assembly.
    /// </summary>
    class WOCalendarEditorService : ServiceBase, IWOCalendarsEditor
    {
        /// <summary>
        /// Gets TA obligation calendar/calendars.
        /// </summary>
        /// <param name="request">Query parameters</param>
        /// <returns></returns>
        public WOCalendarsEditorResponse GetCalendars(WOCalendarsEditorRequest request)
        {
            // The using block releases the lock on every exit, including the early return after a
            // failed rights check.
            using (Locker.UpgradableReadLock())
            {
                WOCalendarsEditorResponse response = new WOCalendarsEditorResponse();
                // Only standard sessions are checked against admin rights; any other session type
                // reads calendars without this check.
                if (this.sessionData.SessionType == SessionTypes.Standard)
                {
                    // check rights
                    var rights = new List<AdminRight>();
                    // Any one of these four view rights is enough, but a failure message always
                    // names WorkInfoClocks.
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.View, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks)));
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.View, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoKitchen)));
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.View, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoEumServer)));
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.View, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoEumKitchen)));
                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientCalendarRights(ref response, AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.View, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks));
                        return response;
                    }
                }
                
                // A null request or an id of zero or less lists every calendar header without data
                // rows. For example, ForCalendarId 0 returns GetAll, while 7 returns GetById(7)
                // plus every data row whose parent is 7, and the trace records 7.
                if (request == null || request.ForCalendarId <= 0)
                {
                    // return basic data but no work obligation data
                    response.WOCalendar = WOCalendarRepository.GetAll();
                    // The listing trace carries no calendar id, unlike the single-calendar trace
                    // below.
                    this.SaveTraceMessage(ServiceIds.TA_WorkObligationCalendar_GetCalendars, TraceAction.View, typeof(WorkObligationCalendar));
                }
                else
                {
                    // return extended calendar data (basic + work obligations)
                    response.WOCalendar = WOCalendarRepository.GetById(request.ForCalendarId);
                    response.WOCalendarData = WOCalendarDataRepository.GetAllByParent(request.ForCalendarId);
                    this.SaveTraceMessage(ServiceIds.TA_WorkObligationCalendar_GetCalendars, TraceAction.View, typeof(WorkObligationCalendar), request.ForCalendarId);
                }

                return response;
            }
        }
        /// <summary>
        /// Creates a new TA obligation calendar.
        /// </summary>
        /// <param name="request">Calendar body to be created</param>
        /// <returns></returns>
        public WOCalendarsEditorResponse CreateCalendar(WOCalendarsEditorRequest request)
        {
            // The write lock spans the rights check, both inserts and the final read, so no other
            // Locker user runs in between.
            using (Locker.WriteLock())
            {
                WOCalendarsEditorResponse response = new WOCalendarsEditorResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Add, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks)));
                // Creating needs the Add right on WorkInfoClocks; the check runs before the
                // request is read, so a rejected call never touches it.
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientCalendarRights(ref response, AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Add, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks));
                    return response;
                }
                // A non-zero header id means the caller sent an existing calendar; it is rejected
                // with -3 and nothing is written. A null WOCalendar throws here.
                if (request.WOCalendar.Id == 0)
                {
                    // create new obligation calendar
                    int newWoId = WOCalendarRepository.Create(request.WOCalendar);
                    // Create returns 0 on failure, reported as -3; the message then always reads
                    // Id=0.
                    if (newWoId == 0)
                    {
                        response.Status = WOCalendarsEditorResponse.WrongWorkObligation;
                        response.Message = $"Failed to create new work obligation calendar. Id={newWoId}";
                    }
                    else
                    {
                        // save data
                        request.WOCalendarData.Parent = newWoId;
                        // The data row is tied to the new header through Parent before it is
                        // inserted, so WOCalendarData must not be null. If this insert returns 0,
                        // the header created above stays in place and the response carries -3.
                        int woDataParentId = WOCalendarDataRepository.Create(request.WOCalendarData);
                        if (woDataParentId == 0)
                        {
                            response.Status = WOCalendarsEditorResponse.WrongWorkObligation;
                            response.Message = $"Failed to create new work obligation calendar data. Id={newWoId}";
                        }
                        else
                        {
                            // get data back
                            response.WOCalendar = WOCalendarRepository.GetById(newWoId);
                            // On success the response holds GetById's list for the new id, which
                            // holds headers only; data rows are not read back, and the trace
                            // records the new id.
                            this.SaveTraceMessage(ServiceIds.TA_WorkObligationCalendar_CreateCalendar, TraceAction.Add,
                                typeof(WorkObligationCalendar), newWoId);
                        }
                    }
                }
                else
                {
                    response.Status = WOCalendarsEditorResponse.WrongWorkObligation;
                    response.Message = $"Work obligation calendar id should be 0 when creating a new one. Id={request.WOCalendar.Id}";
                }
                return response;
            }
        }

        /// <summary>
        /// Updates existing TA obligation calendar.
        /// </summary>
        /// <param name="request">New calendar body</param>
        /// <returns></returns>
        
        public WOCalendarsEditorResponse UpdateCalendar(WOCalendarsEditorRequest request)
        {
            using (Locker.WriteLock())
            {
                WOCalendarsEditorResponse response = new WOCalendarsEditorResponse();
                List<AdminRight> rights = new List<AdminRight>();
                // Same lock-then-rights order as CreateCalendar, but with the Edit right.
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Edit, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks)));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientCalendarRights(ref response, AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Edit, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks));
                    return response;
                }
                // Update returns 0 on failure, reported as UnknownWorkObligation (-2); any other
                // value is taken as the calendar id that parents the data row.
                int woCalendarId = WOCalendarRepository.Update(request.WOCalendar);
                if (woCalendarId == 0)
                {
                    // failed to update work obligation calendar, likely param woId is not correct
                    response.Status = WOCalendarsEditorResponse.UnknownWorkObligation;
                    response.Message = $"Unknown work obligation calendar. Id={request.WOCalendar.Id}";
                }
                else
                {
                    // success. update also work obligations in calendar data table
                    request.WOCalendarData.Parent = woCalendarId;
                    // Data rows go through Merge here instead of Create. A 0 result gives -3 with
                    // the data-row message, while the header update above is already stored.
                    int woDataParentId =  WOCalendarDataRepository.Merge(request.WOCalendarData);
                    if (woDataParentId == 0)
                    {
                        response.Status = WOCalendarsEditorResponse.WrongWorkObligation;
                        response.Message = $"Failed to create new work obligation calendar data. Id={woCalendarId}";
                    }
                    else
                    {
                        // As in create, success returns only the header list re-read by id.
                        response.WOCalendar = WOCalendarRepository.GetById(woCalendarId);
                        this.SaveTraceMessage(ServiceIds.TA_WorkObligationCalendar_UpdateCalendar, TraceAction.Edit, 
                            typeof(WorkObligationCalendar), woCalendarId);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Deletes existing TA obligation calendar.
        /// </summary>
        /// <param name="request">Calendar body</param>
        /// <returns></returns>
        
        public WOCalendarsEditorResponse DeleteCalendar(WOCalendarsEditorRequest request)
        {
            using (Locker.WriteLock())
            {
                WOCalendarsEditorResponse response = new WOCalendarsEditorResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Delete, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks)));
                // Deleting needs the Delete right on WorkInfoClocks; without it nothing is read or
                // removed.
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientCalendarRights(ref response, AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Delete, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks));
                    return response;
                }
                // Delete's boolean picks the path. On true the header is gone and its data rows
                // are removed next, by the header's id; on false the status is -2 and no data rows
                // are touched.
                if (WOCalendarRepository.Delete(request.WOCalendar))
                {
                    // delete work obligation calendar data
                    WOCalendarDataRepository.DeleteAllByParent(request.WOCalendar.Id);
                    // success. get basic data but not work obligation
                    response.WOCalendar = WOCalendarRepository.GetById(request.WOCalendar.Id);
                    // The response's WOCalendar was filled by reading the deleted id after the
                    // delete, so it holds whatever the repository still returns for it.
                    this.SaveTraceMessage(ServiceIds.TA_WorkObligationCalendar_DeleteCalendar, TraceAction.Delete,
                            typeof(WorkObligationCalendar), request.WOCalendar.Id);
                }
                else
                {
                    // failed to delete. return unknown work obligation
                    response.Status = WOCalendarsEditorResponse.UnknownWorkObligation;
                    response.Message = $"Unknown work obligation calendar. Id={request.WOCalendar.Id}";
                }
                return response;
            }
        }

        /// <summary>
        /// Copies existing TA obligation calendar.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public WOCalendarsEditorResponse CopyCalendar(WOCalendarsEditorRequest request)
        {
            using (Locker.WriteLock())
            {
                WOCalendarsEditorResponse response = new WOCalendarsEditorResponse();
                List<AdminRight> rights = new List<AdminRight>();
                // Copying checks the Edit right on WorkInfoClocks, the same right UpdateCalendar
                // checks, not Add.
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Edit, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks)));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientCalendarRights(ref response, AdminRight.ObjectTypeEnum.Page, AdminRight.ActionsEnum.Edit, Enum.GetName(typeof(AdminRight.MenuActions), AdminRight.MenuActions.WorkInfoClocks));
                    return response;
                }
                Session s = sessionData;
                // GetById returns a list: an empty one means the id is unknown and leads to -2,
                // while for a non-empty one only the first element is used. A null WOCalendar
                // throws here.
                var original = WOCalendarRepository.GetById(request.WOCalendar.Id);
                if (original.Count > 0)
                {
                    var copy = new WorkObligationCalendar();
                    // clear id, we are going to save it as new
                    copy.Id = 0;
                    // The copy gets only the name and description, with a suffix in the session's
                    // language. With the translation "Copied", a calendar named "Shift A" becomes
                    // "Shift A (Copied)".
                    copy.WoName = original[0].WoName + " (" + TranslationManager.Translate("takit_copied", "Copied", s.Language)  + ")";
                    copy.WoDescription = original[0].WoDescription;

                    // Saved directly through FentevoObjectCollection; the returned id becomes the
                    // Parent of every copied data row below.
                    int newWoId = FentevoObjectCollection<WorkObligationCalendar>.Save(copy);

                    // Each data row of the source calendar is rebuilt with Id 0 and the new
                    // parent, carrying over year, month and the 31 day values Wo01 to Wo31. A
                    // source with no data rows yields a header-only copy.
                    foreach (var item in WOCalendarDataRepository.GetAllByParent(request.WOCalendar.Id))
                    {
                        var newItem = new WorkObligationCalendarData();

                        newItem.Id = 0;
                        newItem.Parent = newWoId;
                        newItem.WoYear = item.WoYear;
                        newItem.WoMonth = item.WoMonth;
                        newItem.Wo01 = item.Wo01;
                        newItem.Wo02 = item.Wo02;
                        newItem.Wo03 = item.Wo03;
                        newItem.Wo04 = item.Wo04;
                        newItem.Wo05 = item.Wo05;
                        newItem.Wo06 = item.Wo06;
                        newItem.Wo07 = item.Wo07;
                        newItem.Wo08 = item.Wo08;
                        newItem.Wo09 = item.Wo09;
                        newItem.Wo10 = item.Wo10;
                        newItem.Wo11 = item.Wo11;
                        newItem.Wo12 = item.Wo12;
                        newItem.Wo13 = item.Wo13;
                        newItem.Wo14 = item.Wo14;
                        newItem.Wo15 = item.Wo15;
                        newItem.Wo16 = item.Wo16;
                        newItem.Wo17 = item.Wo17;
                        newItem.Wo18 = item.Wo18;
                        newItem.Wo19 = item.Wo19;
                        newItem.Wo20 = item.Wo20;
                        newItem.Wo21 = item.Wo21;
                        newItem.Wo22 = item.Wo22;
                        newItem.Wo23 = item.Wo23;
                        newItem.Wo24 = item.Wo24;
                        newItem.Wo25 = item.Wo25;
                        newItem.Wo26 = item.Wo26;
                        newItem.Wo27 = item.Wo27;
                        newItem.Wo28 = item.Wo28;
                        newItem.Wo29 = item.Wo29;
                        newItem.Wo30 = item.Wo30;
                        newItem.Wo31 = item.Wo31;

                        FentevoObjectCollection<WorkObligationCalendarData>.Save(newItem);
                    }

                    // The response returns the in-memory copy object rather than a re-read, and
                    // the trace uses the id that Save returned.
                    List<WorkObligationCalendar> r = new List<WorkObligationCalendar>();
                    r.Add(copy);
                    response.WOCalendar = r;
                    this.SaveTraceMessage(ServiceIds.TA_WorkObligationCalendar_CopyCalendar, TraceAction.Add,
                        typeof(WorkObligationCalendar), newWoId);

                }else
                {
                    response.Status = WOCalendarsEditorResponse.UnknownWorkObligation;
                    response.Message = $"Unknown work obligation calendar. Id={request.WOCalendar.Id}";
                }

                return response;
            }
        }
        /// <summary>
        /// Inserts required right data into response object when user does not have required rights
        /// </summary>
        /// <param name="r"></param>
        /// <param name="type"></param>
        /// <param name="action"></param>
        /// <param name="id"></param>
        public void InsufficientCalendarRights(ref WOCalendarsEditorResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            // Sets status -5. For example, a failed create gives the message "User does not have
            // required right Add on object Page [WorkInfoClocks]".
            r.Status = WOCalendarsEditorResponse.InsufficientRights;
            string message;
            message = $"User does not have required right {action} on object {type} [{id}]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
