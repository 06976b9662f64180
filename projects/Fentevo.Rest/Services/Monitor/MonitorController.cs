/*
 * Serves the monitor REST endpoints through which an operator drives controllers, sends user
 * tables, resets anti-passback and traps, writes LCD text, reads events, presence and passage
 * status, and maintains event types. Most actions follow one pattern. They take a lock from
 * LockManager.Locker, build AdminRight entries and check them with checkAdminAnyRights or
 * checkAdminAllRights. On refusal they fill the response through InsufficientMonitorRights and
 * return; otherwise they do the work and record it with SaveTraceMessage. Hardware calls go
 * through HardwareManager.Instance, and the awaited ones mostly run after the lock block has
 * closed. The event queries need SetAllowedObjetIds to fill two instance fields just before
 * FindEvents reads them.
 */
using Fentevo.Application.EventProcessors;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using PelmeRia.Definitions;
using PelmeRia.Manager;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Controller = Fentevo.Domain.Controller;

namespace Fentevo.Rest.Services.Monitor
{
    [ApiController]
    public class MonitorController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Static, so every controller instance shares the one HardwareManager.Instance. Methods
        /// that call HardwareManager.Instance directly reach the same object.
        /// </summary>
        private static HardwareManager hm = HardwareManager.Instance;

        /// <summary>
        /// User and place filters for the event queries. SetAllowedObjetIds overwrites both on
        /// every call, and GetEvents and PagedGetEvents pass them straight into FindEvents, so a
        /// null here reaches FindEvents as null.
        /// </summary>
        private List<int> allowedUserIds = null;
        private List<int> allowedPlaceIds = null;

        public MonitorController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(MonitorController), httpContextAccessor)
        {
        }

        /// <summary>
        /// The MONITOR view right is checked and the trace written while the write lock is held.
        /// hm.Init is awaited only after the using block has released the lock, so initialisation
        /// runs without it. On refusal the response carries status -3 from
        /// InsufficientMonitorRights and Init is never reached.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/setuphardware")]
        public async Task<MonitorServiceResponse> SetupHardware(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

                log.LogMessage(Message.SS_MSG_NOTIFY_FUNCTION_CALLED, "SetupHardware", "", "", null, 3);

                SaveTraceMessage(ServiceIds.MonitorSetupHardware, TraceAction.Execute, typeof(Domain.Communication), 0, "Setup hardware");
            }
            await hm.Init();
            
            return r;
        }


        /// <summary>
        /// Builds a send-all request and hands it to SendTables, so rights, controller filtering
        /// and the send itself follow that method. When the licence check passes, the list is
        /// filled with the ids of active controllers. Otherwise it stays empty and SendTables
        /// replaces it with every controller marked in use. The reset flag goes straight into
        /// Reset.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/quicksendtables")]
        public MonitorServiceResponse QuickSendUsers([FromQuery] bool reset, [FromQuery] string Time, [FromQuery] string sessionId)
        { 
            MonitorServiceRequest request = new MonitorServiceRequest();
            request.Reset = reset;
            request.SendAll = true;
            request.ControllerIds = new List<int>();
            if (CodeksConfigManager.haveLicense(6, 0))
            {
                List<Controller> controllers = HardwareRepository.GetActiveControllers();
                request.ControllerIds.AddRange(controllers.Select(c => c.Id));
            }
            return SendTables(request);
        }

        /// <summary>
        /// Runs under an upgradable read lock and needs the MONITOR_HARDWARE view right. The
        /// controller list is settled in three steps, in this order. A null or empty list becomes
        /// all in-use controllers, the ACL keeps only controllers the admin may view, and Distinct
        /// drops repeats. For example, a request for [3, 3, 8] where only controller 3 is viewable
        /// ends as [3]. That list goes into SendUsersTaskData with the request flags, and the task
        /// is started for the session owner.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/sendtables")]
        public MonitorServiceResponse SendTables(MonitorServiceRequest request)
        {
            log.LogMessage(Message.SS_MSG_ENTERED_FUNCTION, "IN", "", "SendTables", null, 10);
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                log.LogMessage(Message.SS_MSG_ENTERED_FUNCTION, "SendTables service read lock", "", "SendTables", null, 10);
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_HARDWARE.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_HARDWARE.ToString());
                    return r;
                }

                // if no controller id is specified than send to all controllers on the system  
                if (request.ControllerIds == null || request.ControllerIds.Count == 0)
                {
                    request.ControllerIds = HardwareRepository.GetControllers().Where(c => c.IsInUse).Select(c => c.Id).ToList();
                }

                request.ControllerIds = ACL.FilterList(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, request.ControllerIds);
                request.ControllerIds = request.ControllerIds.Distinct().ToList();
                SendUsersTaskData sud = new SendUsersTaskData
                {
                    Reset = request.Reset,
                    Silent = request.Silent,
                    SendKeypads = request.SendKeypads,
                    SendAllFingers = request.SendAll,
                    ControllerIds = request.ControllerIds,
                    SendToAllProtocolReaders = request.SendToAllProtocolReaders
                };
                hm.StartTask_SendUsersForPlaces(sud, sessionData.Owner); // send immediately - add task to process map and send event
                
                log.LogMessage(Message.SS_MSG_NOTIFY_FUNCTION_CALLED, "Begin operation", "", "SendTables", null, 3);

                SaveTraceMessage(ServiceIds.MonitorSendTables, TraceAction.Execute, typeof(Domain.Communication), 0, "Sent users");
            }
            return r;
        }

        /// <summary>
        /// Lists the controllers an anti-passback reset would touch, as id and name pairs with
        /// status 0; nothing is reset here. With no place ids it takes every controller FENVIRO
        /// holds and keeps those the ACL allows to Control. Otherwise each place is followed to its
        /// connected reader and that reader's parent controller, and places or readers that cannot
        /// be found are skipped.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/GetResetAntiPassbackInfo")]
        public MonitorServiceResponse GetResetApbInfo(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                HashSet<int> controllerIds = new HashSet<int>();
                // PlaceIds must not be null, because Count is read directly. A HashSet is used so
                // that two places on the same controller give a single entry.
                if (request.PlaceIds.Count == 0)
                    controllerIds = new HashSet<int>(ACL.FilterList(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Control, HardwareManager.Instance.FENVIRO.GetControllers().Select(c => c.DeviceStatus.ControllerId).ToList()));
                else
                    foreach (int placeId in request.PlaceIds)
                    {
                        Place p = PlacesRepository.GetPlace(placeId);
                        if (p == null) continue;
                        Reader r1 = HardwareRepository.GetReader(p.ConnectedReader);
                        if (r1 == null) continue;
                        controllerIds.Add(r1.Parent);

                        // Both the place and its parent controller need the Control right. The
                        // first place that fails ends the loop and returns -3 even when earlier
                        // places passed, and the controller ids gathered so far are not returned.
                        List<AdminRight> rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Control, placeId.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Control, r1.Parent.ToString()));
                        if (!checkAdminAllRights(rights))
                        {
                            InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Control, placeId.ToString());
                            return r;
                        }
                        log.LogMessage(Message.SS_MSG_NOTIFY_FUNCTION_CALLED, "", "", "GetResetApbInfo", null, 3);
                        SaveTraceMessage(ServiceIds.MonitorGetResetAntipassbackInfo, TraceAction.Execute, typeof(Place), placeId, 
                            "GetResetApbInfo " + request.Function.ToString() + " - " + request.Macro.ToString());
                    }

                r.Status = 0;
                r.ControllerStatuses = new List<ControllerStatusModel>();
                // Ids whose controller is no longer in the repository are left out, so the status
                // list can be shorter than the id set.
                foreach (int id in controllerIds)
                {
                    Controller c = HardwareRepository.GetController(id);
                    if (c == null) continue;
                    r.ControllerStatuses.Add(new ControllerStatusModel { ControllerId = id, ControllerName = c.Name });
                }

                
                return r;
            }
        }

        /// <summary>
        /// Needs the MONITOR_EVENTS view right plus Edit on every requested controller; an empty
        /// list asks instead for Edit on controller "0". Traces are written per controller under
        /// the lock. The resets then run after the lock is released, one Task.Run per id, and the
        /// method waits for all of them. With an empty list nothing is traced, and Task.WhenAll
        /// over no tasks completes at once.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/ResetAntiPassback")]
        public async Task<MonitorServiceResponse> ResetAntiPassback(MonitorServiceRequest request)
        {
            log.LogMessage(Message.SS_MSG_ENTERED_FUNCTION, "IN", "", "ResetAntiPassback", null, 10);
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_EVENTS.ToString()));
                // ControllerIds must not be null, because Count is read directly.
                if (request.ControllerIds.Count == 0)
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, "0")); else
                    foreach (int cId in request.ControllerIds)
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, cId.ToString()));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());

                    return r;
                }

                foreach (int cid in request.ControllerIds)
                {
                    SaveTraceMessage(ServiceIds.MonitorResetAntipassback, TraceAction.Execute, typeof(Controller), cid, request.Comment);
                }
            }

            // If any reset throws, awaiting Task.WhenAll rethrows once all tasks have finished, so
            // the method does not return r normally.
            await Task.WhenAll(request.ControllerIds.Select(cId => Task.Run(async () => { await HardwareManager.Instance.ResetControllerAntiPassbackStatus(cId); })));

    
            return r;
        }

        /// <summary>
        /// Returns the current scale trap states from EventProcessorScaleTrap.Instance. It writes
        /// one Read trace per trap place, so the audit names every place whose state was handed
        /// out.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/GetTrapStates")]
        public MonitorServiceResponse GetTrapStates()
        {
            log.LogMessage(Message.SS_MSG_ENTERED_FUNCTION, "IN", "", "GetTrapStates", null, 10);
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_EVENTS.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

                r.TrapStates = EventProcessorScaleTrap.Instance.GetScaleTrapStates();

                // now audit log
                foreach (int placeId in r.TrapStates.Select(ts => ts.TrapPlaceId)) 
                    SaveTraceMessage(ServiceIds.MonitorGetTrapStates, TraceAction.Read, typeof(Place), placeId);
            }
            return r;
        }



        /// <summary>
        /// Accepts exactly one place. A null list makes request.PlaceIds?.Count null, and null != 1
        /// is true for the lifted comparison, so null and any count other than one both return -4
        /// before any lock or rights check. The admin then needs the MONITOR_EVENTS view right and
        /// Edit on that place.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/ResetTrap")]
        public MonitorServiceResponse ResetTrap(MonitorServiceRequest request)
        {
            log.LogMessage(Message.SS_MSG_ENTERED_FUNCTION, "IN", "", "ResetTrap", null, 10);
            MonitorServiceResponse r = new MonitorServiceResponse();
            if (request.PlaceIds?.Count != 1)
            {
                r.Message = "Exactly one place id needs to be passed.";
                r.Status = -4;
                return r;
            }
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_EVENTS.ToString()));
                foreach (int placeId in request.PlaceIds)
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Edit, placeId.ToString()));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());

                    return r;
                }

                // now audit log
                foreach (int placeId in request.PlaceIds)
                {
                    // The trace is written before the reset is attempted, so a reset that fails
                    // with status -5 still leaves an Execute entry.
                    SaveTraceMessage(ServiceIds.MonitorGetTrapStates, TraceAction.Execute, typeof(Place), placeId);
                    if (!EventProcessorScaleTrap.Instance.ResetTrap(placeId))
                    {
                        r.Message = "Failed to reset trap";
                        r.Status = -5;
                        return r;
                    }
                }
            }
            return r;
        }



        /// <summary>
        /// Runs request.Function with request.Macro on each passage in request.Passage, one after
        /// another, under the upgradable read lock. Rights are checked per passage. A refusal on a
        /// later passage returns -3 after earlier passages have already run, and their results stay
        /// in r.Message. Each result from hm.ExecuteFunction is appended with no separator; for
        /// passages [4, 9] the message is the two results joined together.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/executefunction")]
        public MonitorServiceResponse ExecuteFunction(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            { 
            MonitorServiceResponse r = new MonitorServiceResponse();
            List<ControllerFunction> functions = ControllerFunctionsRepository.GetAllControllerFunctions();
            foreach (int pid in request.Passage)
            {
                // The function is looked up by HardwareNumber on every pass. When none matches,
                // the category id stays 0 and the category text empty, so the FunctionGroup right
                // is checked for "0".
                ControllerFunction cf = functions.FirstOrDefault(f => f.HardwareNumber == request.Function);
                int fCategoryId = 0;
                string fCategory = "";
                if (cf != null)
                {
                    fCategoryId = cf.Id;
                    fCategory = cf.Class;
                }

                    List<AdminRight> rights = new List<AdminRight>();
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Control, pid.ToString()));
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.FunctionGroup, AdminRight.ActionsEnum.Control, fCategoryId.ToString()));
                    if (!checkAdminAllRights(rights))
                    {
                        InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Control, pid.ToString());
                        return r;
                    }


                // The acting admin's id comes from the session and is passed to hm.ExecuteFunction
                // on every call.
                int adminId = sessionData.Admin.Id;
                r.Message += hm.ExecuteFunction(request.Function, pid, request.Macro, 0, adminId);
                    // fCategory is upper-cased for the log and trace text. When no function
                    // matched it is empty, and the text is just "ExecuteFunction ".
                    log.LogMessage(Message.SS_MSG_NOTIFY_FUNCTION_CALLED, "ExecuteFunction " + fCategory.ToUpper(), "", "", null, 3);
                    SaveTraceMessage(ServiceIds.MonitorExecuteFunction, TraceAction.Execute, typeof(Place), pid, "ExecuteFunction " + fCategory.ToUpper());

                }
                return r;
            }
        }

        /*
         *  sets hardware message to controller connected to the place identified by PlaceId
         */

        [Route("access/monitor/DisplayText")]
        [HttpPost]
        public async Task<MonitorServiceResponse> DisplayText(MonitorWriteLcdRequest request)
        {
            // Resolves the place to its connected reader, then to that reader's parent controller.
            // It builds six left/right text lines on that controller's display grid and awaits the
            // LCD write, still inside the using block. Only Control on the place is required. A
            // missing reader or controller returns -4 with an untranslated message and a log
            // entry. A write whose status is not "OK" returns -2 with that status as the message.
            log.LogMessage(Message.SS_MSG_ENTERED_FUNCTION, "IN", "", "DisplayText", null, 10);
            using (LockManager.Locker.UpgradableReadLock())
            {

                MonitorServiceResponse r = new MonitorServiceResponse();

            List<ControllerFunction> functions = ControllerFunctionsRepository.GetAllControllerFunctions();

            // check operator rights 
            List<AdminRight> rights = new List<AdminRight>();
            rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Control, request.PlaceId.ToString()));
            if (!checkAdminAllRights(rights))
            {
                InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Control, request.PlaceId.ToString());
                return r;
            }

            Reader rdr = PlacesRepository.GetConnectedReader(request.PlaceId);
            if (rdr == null)
            {
                log.LogMessage(Message.SS_MSG_ID_RECORD_NOT_FOUND, "Unable to find reader connected to PlaceId: " + request.PlaceId.ToString(), "", "", null, 0);
                r.Status = -4;
                r.Translated = false;
                r.Message = "Unable to find reader connected to PlaceId: " + request.PlaceId.ToString();
                return r;
            }

            Controller ctrl = HardwareRepository.GetController(rdr.Parent);
            if (ctrl == null)
            {
                log.LogMessage(Message.SS_MSG_ID_RECORD_NOT_FOUND, "Unable to find controller connected to PlaceId: " + request.PlaceId.ToString(), "", "", null, 0);
                r.Status = -4;
                r.Translated = false;
                r.Message = "Unable to find controller connected to PlaceId: " + request.PlaceId.ToString();
                return r;
            }


            FentevoDisplayGrid grid = ScreenKeypadsRepository.GetDisplayGrid(ctrl);
            // Only a duration of exactly 0 is replaced; any other value, negative ones included,
            // is passed to FentevoDisplayText unchanged.
            int lcdTime = request.LcdMessageDuration;
            if (lcdTime == 0) lcdTime = 4;  // seconds

            FentevoDisplayText text = new FentevoDisplayText(grid, false, lcdTime, ControllerSound.Short);

            // All six AddLine calls are always made, in order 1 to 6, whatever the request fields
            // hold.
            text.AddLine(request.Message1L, request.Message1R);
            text.AddLine(request.Message2L, request.Message2R);
            text.AddLine(request.Message3L, request.Message3R);
            text.AddLine(request.Message4L, request.Message4R);
            text.AddLine(request.Message5L, request.Message5R);
            text.AddLine(request.Message6L, request.Message6R);

            FentevoOperationDisplayText writeResult = await hm.WriteTextToLCDAsync(ctrl.Id, text);

            if (writeResult.Status != "OK")
            {
                r.Status = -2;
                r.Translated = false;
                r.Message = writeResult.Status;
                return r;
            }

                r.Message = r.Message;
            log.LogMessage(Message.SS_MSG_NOTIFY_FUNCTION_CALLED, "DisplayText on deviceId=" + ctrl.Id.ToString() + " - " + ctrl.Name + ", placeId: " + request.PlaceId.ToString(), "", "", null, 6);
                SaveTraceMessage(ServiceIds.MonitorDisplayText, TraceAction.Execute, typeof(Place), request.PlaceId,  "DisplayText");

                return r;
            }
        }

        [HttpPost]
        [Route("access/monitor/GetPresentUsers")]
        public MonitorServiceResponse GetPresentUsers(MonitorServiceRequest request)
        {
            // Needs the MONITOR_PRESENCE_IN_PLACES view right. A null PlaceIds means the presence
            // root places from the repository, while an empty list is passed on as empty. The
            // roots are expanded to their child places before the query, and the time window gets
            // the defaults set below.
            using (LockManager.Locker.UpgradableReadLock())
            {

            MonitorServiceResponse r = new MonitorServiceResponse();

            // check if admin has right to use this method 
            List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_PRESENCE_IN_PLACES.ToString()));

                if (!checkAdminAnyRights(rights))
            {
                InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_PRESENCE_IN_PLACES.ToString());
                return r;
            }


            List<int> requestedRootPlaceIds = request.PlaceIds;
            if (requestedRootPlaceIds == null)
            {
                requestedRootPlaceIds = PlacesRepository.GetRootPlacesForPresence();
            }
                /*
                 *   we want all childres of the rooot place to be able to sget all users in children places 
                 * 
                 *   We have problem here - not all hardware and devices are organized in place and subplaces, 
                 *   normally Controller (deviceId) is leaf(never root and never in the middle). 
                 *   If some device administrator classifies report by his way, we have to change report method.
                 *   
                 *   Actually one device - root place (like entry 1 into area X)
                 *                       - finndering reader 
                 *                       - keypad.
                 *   
                 */
                List<int> childrenPlaceIds = PlacesRepository.GetChildrenPlacesForPresence(requestedRootPlaceIds);

            // Example of the window defaults with the clock at 14:30. A FromTime left at
            // default(DateTime) becomes midnight two days back, and a default ToTime becomes 15:30
            // today. A ToTime falling exactly on midnight is moved one day forward, so the day it
            // names is covered in full.
            DateTime now = DateTime.Now;
            DateTime fromTime = request.FromTime;
            DateTime toTime = request.ToTime;

            // set default time
            if (request.FromTime == default) fromTime = now.AddDays(-2).Date;
            // set default toTime = default(datetime)
            if (request.ToTime == default) toTime = now.AddHours(1);
            else if (request.ToTime.TimeOfDay == TimeSpan.Zero)
                toTime = request.ToTime.AddDays(1);
                    

            // The query sees only childrenPlaceIds; requestedRootPlaceIds itself is not passed.
            r.PresentUsers = UsersRepository.GetPresentUsers(fromTime, toTime, childrenPlaceIds);
            // now audit log
            SaveTraceMessage(ServiceIds.MonitorGetPresentUsers, TraceAction.Read, typeof(Domain.HardwareEvent));

            return r;
            }
        }

        /// <summary>
        /// Returns all event types sorted by Code in ascending order, under the upgradable read
        /// lock, and records a Read trace.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/geteventtypes")]
        public MonitorServiceResponse GetEventTypes()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();

            r.EventTypes = EventTypesRepository.GetAll().OrderBy(et => et.Code).ToList();
            // now audit log
            SaveTraceMessage(ServiceIds.MonitorGetEventTypes, TraceAction.Read, typeof(Domain.EventType));

            return r;
            }
        }


        /// <summary>
        /// Changes event types, so it takes the write lock, and it needs Create on
        /// MONITOR_SETTINGS_MONITOR_EVENTS. EventTypesRepository.Add returns either the new id or a
        /// negative code. That value goes into r.Id and the trace either way, and notifyUserOnError
        /// turns it into Status and Message; a result of -2, for example, reports that the code
        /// already exists.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/addeventtype")]
        public MonitorServiceResponse AddEventType(MonitorServiceRequest request)
        {
            // WriteLock
            using (LockManager.Locker.WriteLock()) 
            { 
            MonitorServiceResponse r = new MonitorServiceResponse();

            // check if admin has right to use this method 
            List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.MONITOR_SETTINGS_MONITOR_EVENTS.ToString()));
                if (!checkAdminAnyRights(rights))
            {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Create, AdminRight.MenuActions.MONITOR_SETTINGS_MONITOR_EVENTS.ToString());
                return r;
            }

            int res = EventTypesRepository.Add(request.Name, request.Code, request.showOnMap, request.ShowNotification, request.Macro, request.FuncGroup, request.RecordLevel, request.Sound);
            r.Id = res;
            // now audit log
            SaveTraceMessage(ServiceIds.MonitorAddEventType, TraceAction.Create, typeof(Domain.EventType), r.Id);

            notifyUserOnError(res, request, ref r);
                return r;
            }
        }

        /// <summary>
        /// Needs Delete on MONITOR_SETTINGS_MONITOR_EVENTS under the write lock. Nothing is read
        /// back from Remove, so the response echoes request.Id and keeps its initial status.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/deleteeventtype")]
        public MonitorServiceResponse DeleteEventType(MonitorServiceRequest request)
        {
            // WriteLock
            using (LockManager.Locker.WriteLock())
            { 
            MonitorServiceResponse r = new MonitorServiceResponse();

            // check if admin has right to use this method 
            List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.MONITOR_SETTINGS_MONITOR_EVENTS.ToString()));
                if (!checkAdminAnyRights(rights))
            {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.MONITOR_SETTINGS_MONITOR_EVENTS.ToString());
                return r;
            }

            EventTypesRepository.Remove(request.Id);
            r.Id = request.Id;

                // now audit log
                SaveTraceMessage(ServiceIds.MonitorDeleteEventType, TraceAction.Delete, typeof(Domain.EventType), request.Id);
                return r;
            }
        }

        /// <summary>
        /// Same flow as AddEventType but with the Edit right. Update also receives the email
        /// recipients, IsTaEvent and ShowInMonitor. The result code goes through notifyUserOnError,
        /// which for this path can report -3, the event code that cannot be changed. r.Id is not
        /// set here.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/updateeventtype")]
        public MonitorServiceResponse UpdateEventType(MonitorServiceRequest request)
        {
            // WriteLock
            using (LockManager.Locker.WriteLock())
            { 
            MonitorServiceResponse r = new MonitorServiceResponse();

            // check if admin has right to use this method 
            List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.MONITOR_SETTINGS_MONITOR_EVENTS.ToString()));
                if (!checkAdminAnyRights(rights))
            {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.MONITOR_SETTINGS_MONITOR_EVENTS.ToString());
                    return r;
            }

            int res = EventTypesRepository.Update(request.Id, request.Name, request.Code, request.showOnMap, request.ShowNotification, request.Macro, request.FuncGroup, request.RecordLevel,
                                                  request.Sound, request.emailRecipients, request.IsTaEvent, request.ShowInMonitor);
                // now audit log
                SaveTraceMessage(ServiceIds.MonitorUpdateEventType, TraceAction.Update, typeof(Domain.EventType), request.Id);
                notifyUserOnError(res, request, ref r);

                return r;
            }
        }

        /// <summary>
        /// Computes the user and place filters and stores them in allowedUserIds and
        /// allowedPlaceIds. In a MONITOR session, a super admin who asked for no users, or any
        /// admin with View on user "0" who asked for none, gets a null user filter. Everyone else
        /// gets their allowed ids plus 0, narrowed to the requested ids when some were given, and
        /// places come from ACL.GetObjectFilterFromRights. Outside MONITOR sessions users are
        /// narrowed without adding 0, and the place filter is always null.
        /// </summary>
        private void SetAllowedObjetIds(List<int> requestedPlaceIds, List<int> requestedUserIds)
        {            
            List<int> tmpAllowedUsers = new List<int>();
            List<int> tmpAllowedPlaces = new List<int>();

            if (sessionData.SessionType == SessionTypes.MONITOR)
            {
                if (sessionData.IsSuperAdmin && (requestedUserIds == null || requestedUserIds.Count == 0))
                {
                    allowedUserIds = null; // condition in the sql command is '(' + @allowedUserIdsWhere + ' is null or ue.userid in (' + @allowedUserIdsWhere + '))'
                } 
                else if ((requestedUserIds == null || requestedUserIds.Count == 0) && ACL.HasRight(AdminRight.ObjectTypeEnum.User, AdminRight.ActionsEnum.View, "0"))
                {
                    allowedUserIds = null;
                }
                else
                {
                    // if right set is empty or single 0(root) than get all users with the right set (including UserId = 0). 
                    tmpAllowedUsers = sessionData.GetAllowedUserIds();
                    // Example: allowed ids [5, 7] become [5, 7, 0]. A request for [7, 9] then
                    // leaves [7], while no request keeps all three.
                    tmpAllowedUsers.Add(0);
                    if (requestedUserIds == null || requestedUserIds.Count == 0)
                        allowedUserIds = tmpAllowedUsers;
                    else
                        allowedUserIds = requestedUserIds.Where(uid => tmpAllowedUsers.Contains(uid)).ToList();
                }

                
                // requestedPlaceIds goes through ToListOrDefault when present, and null is passed
                // otherwise; the ACL call decides what a null request yields.
                allowedPlaceIds = ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View, requestedPlaceIds != null ? requestedPlaceIds.ToListOrDefault() : null); 
            }
            else // administrator using the system
            {
                // here user can view events only for users withing his rights
                tmpAllowedUsers = sessionData.GetAllowedUserIds();
                // Here requested ids outside the allowed list are dropped. For example, allowed
                // [5, 7] against a request for [9] gives an empty filter, not a null one.
                if (requestedUserIds == null || requestedUserIds.Count == 0)
                    allowedUserIds = tmpAllowedUsers;
                else
                    allowedUserIds = requestedUserIds.Where(uid => tmpAllowedUsers.Contains(uid)).ToList();

                allowedPlaceIds = null;
            }
        }

        /// <summary>
        /// Needs the MONITOR_EVENTS view right. SetAllowedObjetIds has to run first because
        /// FindEvents reads the fields it fills. The requested place and user ids are therefore
        /// replaced by those filtered lists, while event types, readers and controllers pass
        /// through as sent. Paging uses request.Offset and request.Limit.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/getevents")]
        public MonitorServiceResponse GetEvents(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();

                // check if admin has right to use this method 
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_EVENTS.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_EVENTS.ToString());
                    return r;
                }

                SetAllowedObjetIds(request.PlaceIds, request.UserIds);

                int eventsLeft = 0;
                r.Events = HardwareEventsRepository.FindEvents(request.FromTime, request.ToTime, allowedPlaceIds, request.EventTypes, allowedUserIds, request.ReaderIds, request.ControllerIds, 
                                                               ref eventsLeft, request.BetweenFromTime, request.BetweenEndTime,true, null,false,request.Offset, request.Limit);
                // now audit log
                SaveTraceMessage(ServiceIds.MonitorGetEvents, TraceAction.Read, typeof(Domain.HardwareEvent));

                return r;
            }
        }

        /// <summary>
        /// Answers a DataTables-style paged request with a JSON-wrapped
        /// MonitorServiceJsonPagedResponse; either the MONITOR_EVENTS or the MONITOR_REPORT_EVENTS
        /// view right is enough. Filters arrive in request.parameters, which
        /// JUtils.SplitStringParameter splits into a dictionary read by key. Missing keys leave
        /// default(DateTime) and 0. Paging comes from iDisplayStart and iDisplayLength, and sEcho
        /// is sent back unchanged.
        /// </summary>
        [Route("json/PagedGetEvents")]
        [HttpPost]
        public JsonResult PagedGetEvents(DataTablesRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                int start = request.iDisplayStart;
                int count = request.iDisplayLength;
                int cols = request.iColumns;
                string sSearch = request.sSearch;   // ignored
                bool bReges = request.bRegex;       // ignored
                int sEcho = request.sEcho;
                int cSortingCols = request.iSortingCols;
                bool bSearchable = request.bSearchable_0;
                string parameters = request.parameters;

                List<int> placeIds = request.PlaceIds;
                List<int> userIds = request.UserIds;
                List<int> eventTypes = request.EventTypes;
                List<int> controllerIds = request.ControllerIds;
                List<int> readerIds = request.ReaderIds;




                MonitorServiceJsonPagedResponse r = new MonitorServiceJsonPagedResponse();

                // check if admin has right to use this method 
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_EVENTS.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_REPORT_EVENTS.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    // A refusal here goes through the JSON overload, which sets status -1 rather
                    // than -3.
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR_EVENTS.ToString());
                    return r.JsonResultWrapped();
                }

                r.sEcho = sEcho;

                // START
                Dictionary<string, string> pagingParams = JUtils.SplitStringParameter(parameters);

                DateTime fromTime = default(DateTime);
                DateTime toTime = default(DateTime);
                int betweenFromTime = 0; int betweenToTime = 0;

                // DateTime.Parse and int.Parse throw FormatException on malformed text, so one bad
                // fromtime, totime or between value fails the whole request rather than being
                // skipped. DateTime.Parse reads dates in the thread's current culture.
                if (pagingParams.ContainsKey("fromtime")) {
                    fromTime = DateTime.Parse(pagingParams["fromtime"]);
                }
                if (pagingParams.ContainsKey("totime")) {
                    toTime = DateTime.Parse(pagingParams["totime"]);
                }
                if (pagingParams.ContainsKey("betweenfromtime")) {
                    betweenFromTime = int.Parse(pagingParams["betweenfromtime"]);
                }
                if (pagingParams.ContainsKey("betweentotime")) {
                    betweenToTime = int.Parse(pagingParams["betweentotime"]);
                }
                // filterByListId replaces any user ids sent in the request with the members of
                // that user list. The id is parsed inside the predicate, once per list member, and
                // a non-numeric value throws.
                if (pagingParams.ContainsKey("filterByListId")) {
                    userIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == int.Parse(pagingParams["filterByListId"])).Select(ulm => ulm.UserId).ToList();
                }

                // this method uses checks if allowed objects are already defined - in simple request we can't define as we are ignoring session type  
                // - asumption for now - operators can see events only for non root objects (third parameter - true). If need we can change this for allowed objects
                SetAllowedObjetIds(placeIds, userIds);

                int eventsLeft = 0;
                // Unlike GetEvents, this call also passes the raw parameters string and the
                // session language to FindEvents. The count returned through eventsLeft fills both
                // iTotalDisplayRecords and iTotalRecords.
                List<Domain.HardwareEvent> e1 = HardwareEventsRepository.FindEvents(fromTime, toTime, allowedPlaceIds, eventTypes, allowedUserIds, readerIds, controllerIds,
                                                                ref eventsLeft, betweenFromTime, betweenToTime, true, null, false, start, count, null, parameters, sessionData.Language);
                r.aaData = e1.ToArray();
                r.iTotalDisplayRecords = eventsLeft;
                r.iTotalRecords = eventsLeft;

                //END

                SaveTraceMessage(ServiceIds.MonitorPagedGetEvents, TraceAction.Read, typeof(Domain.HardwareEvent));
                return r.JsonResultWrapped();
            }

        }

        /// <summary>
        /// Needs the MONITOR view right and Edit on controller request.Id. The trace is written
        /// under the lock before the operation, so it is recorded even if the reset later fails.
        /// FENVIRO runs the reset after the lock is released. When IsCompleted is false the
        /// response carries "Error" in Message, and Status keeps its initial value.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/resetcontroller")]
        public async Task<MonitorServiceResponse> ResetController(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                // check if admin has right to use this method 
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu,AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.MonitorResetController, TraceAction.Execute, typeof(Domain.Controller), request.Id);

            }
            FentevoOperationReset my_op = new FentevoOperationReset();
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, my_op, 10000);

            if (!my_op.IsCompleted) r.Message = "Error";
            return r;
        }


        /// <summary>
        /// Same flow as ResetController with a FentevoOperationIdentify. Rights and trace are
        /// handled under the lock, the operation is awaited afterwards, and Message is "Error" when
        /// the operation did not complete.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/identify")]
        public async Task<MonitorServiceResponse> Identify(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.MonitorIdentify, TraceAction.Execute, typeof(Domain.Controller), request.Id);

            }
            FentevoOperationIdentify my_op = new FentevoOperationIdentify();
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, my_op, 10000);

            if (!my_op.IsCompleted) r.Message = "Error";
            return r;
        }

        /// <summary>
        /// Starts the procedure for settting up the controller hardware and software factory defaults
        /// </summary>
        [HttpPost]
        [Route("access/monitor/setfactorydefaults")]
        public async Task<MonitorServiceResponse> SetFactoryDefaults(MonitorServiceRequest request)
        {
            // Runs the factory-defaults operation outside the lock; on failure it returns -1 with
            // the operation's own message. Only after a completed operation does it take the write
            // lock and store the address FENVIRO now reports for the controller as the "Address"
            // parameter, so the stored record follows the controller's state after the reset.
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.MonitorSetFactoryDefaults, TraceAction.Execute, typeof(Domain.Controller), request.Id);

            }
            FentevoOperationSetFactoryDefaults my_op = new FentevoOperationSetFactoryDefaults();
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, my_op, 40000);

            if (!my_op.IsCompleted)
            {
                r.Status = -1;
                r.Message = my_op.Message;
                return r;
            }
            using (LockManager.Locker.WriteLock())
            {
                // The result of GetController is not null-checked, so the controller must still be
                // known to FENVIRO when the operation completes.
                PelmeRia.IFentevoController controller = HardwareManager.Instance.FENVIRO.GetController(request.Id);
                List<string> Keywords = new List<string>();
                List<string> Values = new List<string>();
                Keywords.Add("Address");
                Values.Add(controller.Address.ToString());
                HardwareRepository.UpdateControllerParameters(request.Id, Keywords, Values, false);
            }

            return r;
        }

        /// <summary>
        /// Starts the procedure for settting up controller inner clock 
        /// </summary>
        [HttpPost]
        [Route("access/monitor/settime")]
        public async Task<MonitorServiceResponse> SetTime(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

        SaveTraceMessage(ServiceIds.MonitorSetTime, TraceAction.Execute, typeof(Domain.Controller), request.Id);

            }
            // The time sent is the server's local DateTime.Now, read when the operation is created
            // after the lock has been released.
            FentevoOperationSetTime my_op = new FentevoOperationSetTime(DateTime.Now, false);
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, my_op, 10000);

            if (!my_op.IsCompleted) r.Message = "Error";
            return r;
        }

        /// <summary>
        /// Starts the procedure for settting up the controller network address
        /// </summary>
        [HttpPost]
        [Route("access/monitor/setcontrolleraddress")]
        public async Task<MonitorServiceResponse> SetControllerAddress(MonitorServiceRequest request)
        {
            // request.Code carries the new address. Only after the change-address operation
            // completes is the same value stored as the controller's "Address" parameter, under
            // the write lock. A failed operation returns -1 with the operation message and leaves
            // the stored address as it was.
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }
                SaveTraceMessage(ServiceIds.MonitorSetControllerAddress, TraceAction.Execute, typeof(Domain.Controller), request.Id);

            }
            FentevoOperationChangeAddress my_op = new FentevoOperationChangeAddress(request.Code);
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, my_op, 40000);

            if (!my_op.IsCompleted)
            {
                r.Status = -1;
                r.Message = my_op.Message;
                return r;
            }
            using (LockManager.Locker.WriteLock())
            {
                List<string> Keywords = new List<string>();
                List<string> Values = new List<string>();
                Keywords.Add("Address");
                Values.Add(request.Code.ToString());
                HardwareRepository.UpdateControllerParameters(request.Id, Keywords, Values, false);
            }
            return r;
        }

        /// <summary>
        /// Starts the procedure for settting up the offline controller local factory defaults.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/setofflinefactorydefaults")]
        public MonitorServiceResponse SetOfflineFactoryDefaults(MonitorServiceRequest request)
        {
            // Checks the MONITOR view right and Edit on the controller, then validates in order.
            // The controller must exist, it must not be flagged offline, its stored "Address" must
            // parse as a non-zero byte, and it must have a top-level communication. The first
            // failing check returns a plain message and leaves the status unchanged.
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }
                Controller controller = HardwareRepository.GetController(request.Id);
                if (controller == null)
                {
                    r.Message = "Error";
                    return r;
                }
                if (controller.IsOffline)
                {
                    r.Message = "Not possible for offline controller";
                    return r;
                }
                byte address;
                // byte.TryParse rejects non-numeric text, null and anything outside 0 to 255, so
                // "300", an empty value and "0" all give "Missing controller address".
                if (!byte.TryParse(controller.GetParameterValue("Address"), out address) || address == 0)
                {
                    r.Message = "Missing controller address";
                    return r;
                }
                Domain.Communication communication = controller.GetTopLevel();
                if (communication == null)
                {
                    r.Message = "Error";
                    return r;
                }

                SaveTraceMessage(ServiceIds.MonitorSetOfflineFactoryDefaults, TraceAction.Execute, typeof(Domain.Controller), request.Id);

                return r;
            }
        }

        /// <summary>
        /// Starts the procedure for settting up the offline controller network address, local factory defaults and memory organization.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/setofflinesystem")]
        public MonitorServiceResponse SetOfflineSystem(MonitorServiceRequest request)
        {
            // Runs the same validation chain as SetOfflineFactoryDefaults. It then also requires
            // request.Code, the initial address, to lie between 1 and 255 inclusive.
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }
                Controller controller = HardwareRepository.GetController(request.Id);
                if (controller == null)
                {
                    r.Message = "Error";
                    return r;
                }
                if (controller.IsOffline)
                {
                    r.Message = "Not possible for offline controller";
                    return r;
                }
                byte address;
                if (!byte.TryParse(controller.GetParameterValue("Address"), out address) || address == 0)
                {
                    r.Message = "Missing controller address";
                    return r;
                }
                Domain.Communication communication = controller.GetTopLevel();
                if (communication == null)
                {
                    r.Message = "Error";
                    return r;
                }

                // Example: a Code of 0 or 256 is rejected with "Initial address not in range",
                // while 1 and 255 both pass.
                if (request.Code < 1 || request.Code > 255)
                {
                    r.Message = "Initial address not in range";
                    return r;
                }

                SaveTraceMessage(ServiceIds.MonitorSetOfflineSystem, TraceAction.Execute, typeof(Domain.Controller), request.Id);

                return r;
            }
        }

        /// <summary>
        /// Completion handler for an offline-commands operation. The job is cast to
        /// FentevoOperationSetOfflineCommands, so any other operation type throws
        /// InvalidCastException. Every command it carried is marked Executed with one timestamp
        /// taken before the loop, so all share the same time.
        /// </summary>
        private void SetOfflineCommandsOperationDone(FentevoOperationBase job)
        {
            FentevoOperationSetOfflineCommands op = (FentevoOperationSetOfflineCommands)job;
            DateTime now = DateTime.Now;
            foreach (PelmeRiaOfflineCommand offlineCommand in op.OfflineCommands)
            {
                OfflineCommandsRepository.SetCommandStatus(offlineCommand.Id, OfflineCommandStatus.Executed, now, 0);
            }
        }

        /// <summary>
        /// Starts the procedure for settting up the current present counter
        /// </summary>
        [HttpPost]
        [Route("access/monitor/setpresentcounter")]
        public async Task<MonitorServiceResponse> SetPresentCounter(MonitorServiceRequest request)
        {
            // request.Count is the value given to the present-counter operation. Rights and trace
            // are handled under the lock, the operation is awaited afterwards, and Message is
            // "Error" on an incomplete result.
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Edit, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.MonitorSetPresentCounter, TraceAction.Execute, typeof(Domain.Controller), request.Id);

            }
            FentevoOperationSetPresentCounter my_op = new FentevoOperationSetPresentCounter(request.Count);
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, my_op, 10000);
            if (!my_op.IsCompleted) r.Message = "Error";
            return r;
        }

        /// <summary>
        /// Needs the MONITOR view right and View, not Edit, on the controller. IsSelected chooses
        /// between the controller's live application settings and its general live settings. Either
        /// result is converted to a data item list and returned with r.Id set to the requested
        /// controller.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/getlivesettings")]
        public async Task<MonitorServiceResponse> GetLiveSettings(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, request.Id.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.MonitorGetLiveSettings, TraceAction.Read, typeof(Domain.Controller), request.Id);

            }
            r.Id = request.Id;

            if (request.IsSelected)
            { 
                r.Settings = (await HardwareManager.Instance.GetLiveControllerApplicationSettings(request.Id)).ToDataItemList();
            }
            else
            {
                r.Settings = (await HardwareManager.Instance.GetLiveControllerSettings(request.Id)).ToDataItemList();
            }
            return r;
        } 

        /// <summary>
        /// Clears status data across all controllers FENVIRO holds rather than one chosen
        /// controller; only the MONITOR view right is checked.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/clearstatusdata")]
        public MonitorServiceResponse ClearStatusData(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString());
                    return r;
                }
                HardwareManager.Instance.FENVIRO.ClearControllersStatusData();
                SaveTraceMessage(ServiceIds.MonitorClearStatusData, TraceAction.Execute, typeof(Domain.Controller));
                return r;
            }
        }

        /// <summary>
        /// Builds a first/last event report per user. A positive FilterByListId first replaces
        /// UserIds with that list's members. User ids are then limited to those the session allows.
        /// In MONITOR sessions PlaceIds is narrowed through the place View rights; otherwise it is
        /// passed as sent.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/firstlastreport")]
        public MonitorServiceResponse GetFirstLastReport(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<FirstLastEvent> flEvents = null;
                if (request.FilterByListId > 0)
                {
                    request.UserIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == request.FilterByListId).Select(ulm => ulm.UserId).ToList();
                }
                List<int> allowedUsers = sessionData.GetAllowedUserIds();
                // An empty list, or one containing 0, selects every allowed id. For example,
                // allowed [5, 7, 7] with a request for [0, 9] gives [5, 7] after Distinct, and a
                // request for [7, 9] gives [7].
                if ((request.UserIds == null || request.UserIds.Count == 0) || request.UserIds.Contains(0))
                {
                    request.UserIds = allowedUsers.Distinct().ToList();
                }
                else
                {
                    request.UserIds = request.UserIds.Where(uid => allowedUsers.Contains(uid)).ToList();
                }
                if (sessionData.SessionType == SessionTypes.MONITOR)
                {
                    request.PlaceIds = ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View, request.PlaceIds != null ? request.PlaceIds.ToListOrDefault() : null);
                }

                // With a valid page, meaning Offset of at least 0 and Limit above 0, the query
                // runs with the flag true and the request's paging. Otherwise it runs with the
                // flag false, offset 0 and 10000 in place of the limit.
                if (request.Offset >= 0 && request.Limit > 0)
                {
                    HardwareEventsRepository.UsersFirstLastEvent(request.FromTime, request.ToTime, request.UserIds, request.PlaceIds, true, out flEvents, request.BetweenFromTime, request.BetweenEndTime, request.Offset, request.Limit);
                }
                else
                {
                    HardwareEventsRepository.UsersFirstLastEvent(request.FromTime, request.ToTime, request.UserIds, request.PlaceIds, false, out flEvents, request.BetweenFromTime, request.BetweenEndTime, 0, 10000);
                }

                // FirstLastUserEvents is only assigned when the query returned at least one row,
                // so an empty or null result leaves it at its initial value.
                if (flEvents != null && flEvents.Count > 0)
                {
                    r.FirstLastUserEvents = flEvents;
                }
                SaveTraceMessage(ServiceIds.MonitorFirstLast, TraceAction.Read, typeof(FirstLastEvent));
                return r;
            }
        }

        /// <summary>
        /// Maps a result code from EventTypesRepository into the response. Any positive value is a
        /// success and sets status 0. Codes -1 to -5 each set their own status and message. Zero or
        /// any other negative value leaves the response untouched.
        /// </summary>
        private void notifyUserOnError(int error, MonitorServiceRequest request, ref MonitorServiceResponse r)
        {
            if (error > 0) r.Status = 0; else
            if (error == -2)
            {
                r.Status = -2;
                r.ClientMessage = new List<MessageToTranslate>();
                r.AddMessagePart(new MessageToTranslate("csm_event_with_code"));
                // The code sits between the two message keys; for code 120 the parts are
                // csm_event_with_code, 120, csm_already_exist.
                r.AddMessagePart(new MessageToTranslate(request.Code.ToString(), true));
                r.AddMessagePart(new MessageToTranslate("csm_already_exist"));
            }
            else if (error == -1)
            {
                r.Status = error;
                // Translated is false for the csm_ message keys of -1 and -3, while -4 and -5
                // below pair true with plain English text.
                r.Translated = false;
                r.Message = "csm_event_code_must_be_greater_then_zero";
            }
            else if (error == -3)
            {
                r.Status = error;
                r.Translated = false;
                r.Message = "csm_you_can_not_change_event_code";
            }
            else if (error == -4)
            {
                r.Status = error;
                r.Translated = true;
                r.Message = "Wrong macro ID.";
            }
            else if (error == -5)
            {
                r.Status = error;
                r.Translated = true;
                r.Message = "Wrong function group ID.";
            }

        }

        /// <summary>
        /// Rights are checked under a plain read lock, and the sensor read is awaited after that
        /// lock is released, with table and recOffset passed straight through. A refused caller
        /// gets an empty PelmeRiaSensorData in the JSON wrapper instead of an error status.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/GetSensorData")]
        public async Task<JsonResult> GetSensorData(GetSensorDataRequest request)
        {
            int controllerId = request.ControllerId;
            MeasuringQuantities table = request.Table;
            int recOffset = request.RecOffset;

            using (LockManager.Locker.ReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, controllerId.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    return new PelmeRiaSensorData().JsonResultWrapped();
                }
            }
            return (await HardwareManager.Instance.GetSensorData(controllerId, table, recOffset)).JsonResultWrapped();
        }


        /// <summary>
        /// Same rights check as GetSensorData. A refusal returns a single empty FentevoData, while
        /// success returns the current readings as a list, so the two outcomes have different JSON
        /// shapes.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/GetSensorCurrentData")]
        public async Task<JsonResult> GetSensorCurrentData(GetSensorDataRequest request)
        {
            int controllerId = request.ControllerId;
            using (LockManager.Locker.ReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.View, AdminRight.MenuActions.MONITOR.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, controllerId.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    return new FentevoData().JsonResultWrapped();
                }
            }
            return (await HardwareManager.Instance.GetSensorCurrentData(controllerId)).ToList().JsonResultWrapped();
        }

        /// <summary>
        /// Uses only the first id in Passages, and Passages must not be null. Take(1) on an empty
        /// list gives an empty list, which the helper treats as no place filter, so an empty
        /// request returns every viewable passage. The trace then records place id 0 from
        /// FirstOrDefault.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/singlepassagestatus")]
        public async Task<MonitorServiceResponse> GetSinglePassageStatus(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            r.ControllerStatuses = await GetPassageStatuses(request.Passages.Take(1).ToList());
            SaveTraceMessage(ServiceIds.MonitorFirstLast, TraceAction.Read, typeof(Place), request.Passages.FirstOrDefault());
            return r;
        }

        /// <summary>
        /// Passes the whole Passages list to the helper; an empty list means every passage the
        /// admin may view.
        /// </summary>
        [HttpPost]
        [Route("access/monitor/passagestatuses")]
        public async Task<MonitorServiceResponse> GetPassageStatuses(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            r.ControllerStatuses = await GetPassageStatuses(request.Passages);
            SaveTraceMessage(ServiceIds.MonitorGetPassageStatuses, TraceAction.Read, typeof(Place));
            return r;
        }

        /// <summary>
        /// Collects door status per controller for the controller-type places the admin may view.
        /// Under the lock it walks each place to its reader and parent controller, keeps only
        /// controllers FENVIRO currently holds, and groups readers under one ControllerStatusModel
        /// per controller. After the lock it reads each controller's live application settings in
        /// parallel and fills in the door open and break-in flags.
        /// </summary>
        private async Task<List<ControllerStatusModel>> GetPassageStatuses(List<int> placeIds)
        {
            // The set is built from FENVIRO's live controller list before the lock is taken;
            // places whose controller is not in it are skipped below.
            HashSet<int> controllerIds = new HashSet<int>(HardwareManager.Instance.FENVIRO.GetControllers().Select(c => c.DeviceStatus.ControllerId));
            List<ControllerStatusModel> controllerStatuses = new List<ControllerStatusModel>();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<Domain.Place> places = ACL.FilterList(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View, PlacesRepository.GetPlaceByType(PlaceTypes.CONTROLLER));
                foreach (Domain.Place place in places)
                {
                    if (placeIds.Count > 0 && !placeIds.Contains(place.Id)) continue;
                    Reader reader = HardwareRepository.GetReader(place.ConnectedReader);
                    if (reader == null) continue;
                    if (!controllerIds.Contains(reader.Parent)) continue;

                    Controller controller = HardwareRepository.GetController(reader.Parent);
                    if (controller == null)
                        continue;

                    // Status models are reused per controller through a linear search, so two
                    // places on one controller add two readers to a single entry. ControllerPlace
                    // starts as the controller name. It is replaced by a place name only when the
                    // controller's "Place" parameter parses as an int and that place exists.
                    ControllerStatusModel controllerStatus = controllerStatuses.FirstOrDefault(s => s.ControllerId == controller.Id);
                    if (controllerStatus == null)
                    {
                        controllerStatus = new ControllerStatusModel { ControllerId = controller.Id, ControllerName = controller.Name, ControllerPlace = controller.Name };
                        ControllerParameter controllerParameter = HardwareRepository.GetControllerParameter(controller.Id, "Place");
                        int controllerPlaceId;
                        if (int.TryParse(controllerParameter?.Value, out controllerPlaceId))
                        {
                            Domain.Place controllerPlace = PlacesRepository.GetPlace(controllerPlaceId);
                            if (controllerPlace != null)
                                controllerStatus.ControllerPlace = controllerPlace.Name;
                        }
                        controllerStatuses.Add(controllerStatus);
                    }

                    ReaderStatusModel readerStatus = new ReaderStatusModel { ControllerId = controller.Id, ReaderId = reader.Id, ReaderNumber = reader.ReaderNumber, PlaceName = place.Name };
                    controllerStatus.ReaderStatus.Add(readerStatus);

                    // A reader's doors are the numbers 1 to 16 whose "DoorN" parameter is exactly
                    // the text "true". Any other value, different casing or a missing parameter
                    // leaves that door out.
                    for (int i = 1; i <= 16; i++)
                    {
                        ReaderParameter readerParameter = HardwareRepository.GetReaderParameter(reader.Id, "Door" + i);
                        if (readerParameter?.Value != "true") continue;
                        DoorStateModel doorState = new DoorStateModel { DoorNumber = i };
                        readerStatus.DoorState.Add(doorState);
                    }
                }
            }
            // read outputs on controllers which are online & connected, with address this can be done only for controllers connected directly on COM or TCP.
            // wait take to much time so we will be doing it in parallel
            await Task.WhenAll(controllerStatuses.Select(controllerStatus => Task.Run(async () => 
            {
                // Only TimeoutException is caught. That controller is logged and its doors keep
                // the values they were created with, while any other exception surfaces through
                // Task.WhenAll and fails the request.
                try {
                    List<FentevoDataItem> controllerData = (await HardwareManager.Instance.GetLiveControllerApplicationSettings(controllerStatus.ControllerId)).ToDataItemList();
                    foreach (ReaderStatusModel readerStatus in controllerStatus.ReaderStatus)
                    {
                        foreach (DoorStateModel doorState in readerStatus.DoorState)
                        {
                            // Door numbers are 1-based but the settings keywords are 0-based, so
                            // door 3 reads OutputActive2 and BreakIn2. A value of "1" sets the
                            // flag; anything else, a missing keyword included, leaves it false.
                            string outputActive = "OutputActive" + (doorState.DoorNumber - 1);
                            string breakIn = "BreakIn" + (doorState.DoorNumber - 1);
                            FentevoDataItem outputActiveStatus = controllerData.FirstOrDefault(d => d.Keyword == outputActive);
                            FentevoDataItem breakInStatus = controllerData.FirstOrDefault(d => d.Keyword == breakIn);
                            doorState.DoorOpen = outputActiveStatus?.Value == "1";
                            doorState.DoorBreakIn = breakInStatus?.Value == "1";
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    log.LogMessage(Message.SS_MSG_PROTOCOL_RESP_NOT_RECEIVED, "FentevoOperationGetApplicationSettings on " + controllerStatus.ControllerName + " [" + controllerStatus.ControllerId + "]", "", "GetPassageStatuses", ex, -1);
                }
            })));
            return controllerStatuses;
        }

        /// <summary>
        /// Fills a refused response with status -3, an English message naming the action, object
        /// type and id, and Translated true, then writes the message as an Error trace. For
        /// example, action View, type Menu and id MONITOR give "User does not have required right
        /// View on object Menu [MONITOR]".
        /// </summary>
        private void InsufficientMonitorRights(ref MonitorServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -3;
            string a = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = a;
            r.Translated = true;
            SaveErrorToAuditTrail(ServiceIds.MonitorInsufficientRights, "Monitor service:" + a);
        }

        /// <summary>
        /// Same as the overload above but for the paged JSON response, and the status it sets is
        /// -1.
        /// </summary>
        private void InsufficientMonitorRights(ref MonitorServiceJsonPagedResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string a = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = a;
            r.Translated = true;
            SaveErrorToAuditTrail(ServiceIds.MonitorInsufficientRights, "Monitor service:" + a);
        }

        /// <summary>
        /// Records a refused monitor call in the trace (the audit trail the admins read).
        /// </summary>
        private void SaveErrorToAuditTrail(ServiceIds serviceId, string message)
        {
            // The entry is recorded against MonitorController with object id 0 and the Error trace
            // type, so refusals are not tied to the object that was refused.
            SaveTraceMessage(serviceId, TraceAction.Error, typeof(MonitorController), 0, message, ServiceTraceTypes.Error);
        }

    }
}
