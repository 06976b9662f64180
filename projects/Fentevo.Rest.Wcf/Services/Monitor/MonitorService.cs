/*
 * Serves the monitoring side of the REST service: controller commands, trap and anti-passback
 * resets, LCD text, event-type maintenance, and queries for events, presence, first/last reports
 * and door states. Most public methods open a LockManager.Locker lock and test a list of
 * AdminRight entries with checkAdminAnyRights or checkAdminAllRights. On failure they fill the
 * response through InsufficientMonitorRights; otherwise they trace with SaveTraceMessage and then
 * do the work. Hardware calls go through the HardwareManager singleton and data goes through
 * static repositories, and most async methods close the lock before awaiting the hardware. The
 * event queries share the instance fields allowedUserIds and allowedPlaceIds, which
 * SetAllowedObjetIds fills just before FindEvents reads them.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Shared.Requests;
using PelmeRia;
using PelmeRia.Definitions;
using PelmeRia.FENVIRO;
using PelmeRia.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.DomainMapper;
using EventProcessors = Fentevo.Application.EventProcessors;

namespace Fentevo.Rest.Services.Monitor
{

    /// <summary>
    /// Implements IMonitorService on top of ServiceBase. Most public methods build a fresh
    /// MonitorServiceResponse and report a failed rights check through its Status and Message
    /// rather than by throwing an exception.
    /// </summary>
    public class MonitorService : ServiceBase, IMonitorService
    {
        /// <summary>
        /// Logger obtained once per instance in the constructor and used for method-entry and error
        /// messages.
        /// </summary>
        private FentevoLib.Logger.IMessageLog log;
        /// <summary>
        /// User-id filter for event queries, rewritten by every SetAllowedObjetIds call. Null is
        /// the value chosen for a superadmin, or for an admin holding User/Set on id "0", when no
        /// user ids were requested. Because it is an instance field, its value stays on the
        /// instance until the next SetAllowedObjetIds call.
        /// </summary>
        private List<int> allowedUserIds = null;
        /// <summary>
        /// Place-id filter for event queries, written by SetAllowedObjetIds: the ACL result for
        /// administrators, and null for every other session type.
        /// </summary>
        private List<int> allowedPlaceIds = null;
        public MonitorService()
        {
            // The type is fixed to MonitorService rather than GetType(), so a derived class would
            // get the same logger.
            log = GetLogger(typeof(MonitorService));
        }

        /// <summary>
        /// Static reference taken once when the type is initialised and shared by all instances;
        /// other methods call HardwareManager.Instance directly instead.
        /// </summary>
        static HardwareManager hm = HardwareManager.Instance;
        /// <summary>
        /// Checks the Monitor menu Set right and traces the request, then awaits hm.Init outside
        /// the lock. On a rights failure Init is not called. On success the response keeps its
        /// default values, and any exception thrown by Init reaches the caller.
        /// </summary>
        public async Task<MonitorServiceResponse> SetupHardware(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            // Takes WriteLock here, where the other monitor commands take UpgradableReadLock.
            using (LockManager.Locker.WriteLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                log.LogMessage(Message.MethodBegin, "SetupHardware", "", "");
                SaveTraceMessage(ServiceIds.SETUP_HARDWARE, TraceAction.TraceSET, typeof(Communication), 0, "Setup hardware");
            }

            // Runs after the using block has released the lock, so the await does not hold it.
            await hm.Init();
            return r;
        }
        /// <summary>
        /// Builds a send-all request and forwards it to SendTables, so the rights check, controller
        /// defaulting and ACL filtering all happen there.
        /// </summary>
        public MonitorServiceResponse QuickSendUsers(bool reset, string Time, string sessionId)
        {
            MonitorServiceRequest req = new MonitorServiceRequest();
            req.Reset = reset;
            req.SendAll = true;
            req.ControllerIds = new List<int>();
            // With the licence, ControllerIds holds the active controllers. Without it the list
            // stays empty and SendTables replaces it with every controller marked IsInUse. The
            // same fallback applies when the licence is present but no controller is active.
            if (CodeksConfigManager.haveLicense(6, 0) /* detectors */)
            {
                var controllers = Fentevo.Application.Repositories.HardwareRepository.GetActiveControllers();
                req.ControllerIds.AddRange(controllers.Select(c => c.Id));
            }

            return SendTables(req);
        }
        /// <summary>
        /// Sends user tables to controllers. It requires the SendTables menu right, resolves the
        /// controller list, then hands the list and the session owner to
        /// hm.StartTask_SendUsersForPlaces. The response carries no result of the send itself, and
        /// the request object is modified in place.
        /// </summary>
        public MonitorServiceResponse SendTables(MonitorServiceRequest request)
        {
            log.LogMessage(Message.MethodIn, "IN", "", "SendTables");
            MonitorServiceResponse r = new MonitorServiceResponse();


            using (LockManager.Locker.UpgradableReadLock())
            {
                log.LogMessage(Message.MethodIn, "SendTables service read lock", "", "SendTables");
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.SendTables.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.SendTables.ToString());
                    return r;
                }
                // A null or empty list means all controllers flagged IsInUse.
                if (request.ControllerIds == null || request.ControllerIds.Count == 0)
                    request.ControllerIds = HardwareRepository.GetControllers().Where(c => c.IsInUse).Select(c => c.Id).ToList();


                // The list passes through the ACL with Controller/Set and is then deduplicated. A
                // request of [3, 3, 5] therefore reaches the hardware manager with each id once,
                // as [3, 5] if both pass the ACL.
                request.ControllerIds = ACL.FilterList(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Set, request.ControllerIds);
                request.ControllerIds = request.ControllerIds.Distinct().ToList();

                // Reset, Silent, SendKeypads and SendAll are passed through unchanged from the
                // request; QuickSendUsers always sets SendAll.
                hm.StartTask_SendUsersForPlaces(request.Reset, request.Silent, request.SendKeypads, request.SendAll, request.ControllerIds, sessionData.Owner);


                log.LogMessage(FentevoLib.Logger.Message.MethodBegin, "Begin operation", "", "SendTables");
                // The trace is written after the task is started, still under the read lock.
                SaveTraceMessage(ServiceIds.SEND_TABLES, TraceAction.TraceSET, typeof(Fentevo.Domain.Communication), 0, "Sent users");

            }
            return r;
        }

        /// <summary>
        /// Lists the controllers, by id and name, that an anti-passback reset would touch. With no
        /// place ids, the candidates are all controllers currently known to the hardware layer,
        /// filtered by the ACL for Controller/Manage. With place ids, each place is mapped to the
        /// controller that owns its connected reader, and both Place/Manage and Controller/Manage
        /// must hold.
        /// </summary>
        public MonitorServiceResponse GetResetApbInfo(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {


                MonitorServiceResponse r = new MonitorServiceResponse();
                // A set, so several places on one controller yield one entry: places 7 and 8 whose
                // readers both have Parent 2 give a single controller 2.
                HashSet<int> controllerIds = new HashSet<int>();
                // PlaceIds is read without a null check, so callers must send at least an empty
                // list.
                if (request.PlaceIds.Count == 0)
                {
                    // Ids come from DeviceStatus.ControllerId of the controllers that
                    // HardwareManager.Instance.FENVIRO reports, not from the database.
                    controllerIds = new HashSet<int>(ACL.FilterList(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Manage, HardwareManager.Instance.FENVIRO.GetControllers().Select(c=>c.DeviceStatus.ControllerId).ToList()));
                }
                else
                {
                    foreach (var placeId in request.PlaceIds)
                    {
                        var place = PlacesRepository.GetPlace(placeId);
                        // Unknown places, and places without a resolvable reader, are skipped
                        // silently rather than reported.
                        if (place == null) continue;
                        var reader = HardwareRepository.GetReader(place.ConnectedReader);
                        if (reader == null) continue;
                        controllerIds.Add(reader.Parent);
                        List<AdminRight> rights = new List<AdminRight>();
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Manage, placeId.ToString()));
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Manage, reader.Parent.ToString()));

                        // The first place that fails the check ends the call with a rights error,
                        // and the ids collected for earlier places are discarded with it.
                        if (!checkAdminAllRights(rights))
                        {
                            InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Manage, placeId.ToString());
                            return r;
                        }

                        log.LogMessage(FentevoLib.Logger.Message.MethodBegin, "", "", "GetResetApbInfo");
                        SaveTraceMessage(ServiceIds.GET_RESET_APB_INFO, TraceAction.TraceSET, typeof(Place), placeId, "GetResetApbInfo " + request.Function.ToString() + " - " + request.Macro.ToString());

                    }
                }
                // Status 0 is set explicitly here. Ids that are no longer found in the repository
                // are dropped from ControllerStatuses.
                r.Status = 0;
                r.ControllerStatuses = new List<ControllerStatus>();
                foreach (int cid in controllerIds)
                {
                    var ctrl = HardwareRepository.GetController(cid);
                    if (ctrl == null) continue;
                    r.ControllerStatuses.Add(new ControllerStatus { ControllerId = cid, ControllerName = ctrl.Name });
                }
                return r;

            }
        }
        /// <summary>
        /// Requires the MonitorEvents menu right plus Controller/View for each requested
        /// controller, and traces each id with the request comment. After the lock is released, it
        /// resets anti-passback status on all the controllers in parallel. An empty ControllerIds
        /// list is checked with id "0" but resets nothing, since Task.WhenAll over no tasks
        /// completes at once.
        /// </summary>
        public async Task<MonitorServiceResponse> ResetAntiPassback(MonitorServiceRequest request)
        {
            log.LogMessage(Message.MethodIn, "IN", "", "ResetAntiPassback");
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.MonitorEvents.ToString()));
                // ControllerIds is read without a null check.
                if (request.ControllerIds.Count == 0)
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, "0"));
                else
                {
                    foreach (var cId in request.ControllerIds)
                        rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(cId)));
                }
                // All rights must hold, so one controller without View rejects the whole request
                // before any reset starts.
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                foreach (var cid in request.ControllerIds)
                    SaveTraceMessage(ServiceIds.RESET_APB, TraceAction.TraceSET, typeof(Controller), cid, request.Comment);

            }

            // Each reset runs in its own Task.Run and the method waits for all of them. If any
            // reset throws, the await rethrows after every task has finished, and no
            // per-controller result is put in the response.
            await Task.WhenAll(request.ControllerIds.Select(async cId => await Task.Run(async () =>
            {
                await HardwareManager.Instance.ResetControllerAntiPassbackStatus(cId);
            })));
            return r;
        }

        /// <summary>
        /// Returns the current scale-trap states from the EventProcessorScaleTrap singleton after
        /// the MonitorEvents menu check, and writes one GET trace per trap place id.
        /// </summary>
        public MonitorServiceResponse GetTrapStates(MonitorServiceRequest request)
        {
            log.LogMessage(Message.MethodIn, "IN", "", "GetTrapStates");
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.MonitorEvents.ToString()));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }

                r.TrapStates = EventProcessors.EventProcessorScaleTrap.Instance.GetScaleTrapStates();
                foreach (var trapInfo in r.TrapStates.Select(ts => ts.TrapPlaceId))
                    SaveTraceMessage(ServiceIds.TRAP_STATUS, TraceAction.TraceGET, typeof(Place), trapInfo);

                return r;
            }
        }

        /// <summary>
        /// Resets one scale trap. The count check runs before any lock or rights check. A null
        /// PlaceIds makes request.PlaceIds?.Count null, which is not equal to 1, so both null and a
        /// two-element list return Status -4.
        /// </summary>
        public MonitorServiceResponse ResetTrap(MonitorServiceRequest request)
        {
            log.LogMessage(Message.MethodIn, "IN", "", "ResetTrap");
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
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.MonitorEvents.ToString()));
                // Given the guard above, this loop adds exactly one Place/View right.
                foreach (int placeId in request.PlaceIds)
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View, placeId.ToString()));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                foreach (int placeId in request.PlaceIds)
                {
                    // The trace is written before the reset, so it is recorded even when ResetTrap
                    // returns false and the call ends with Status -5.
                    SaveTraceMessage(ServiceIds.TRAP_STATUS, TraceAction.TraceSET, typeof(Place), placeId);
                    if (!EventProcessors.EventProcessorScaleTrap.Instance.ResetTrap(placeId))
                    {
                        r.Message = "Failed to reset trap";
                        r.Status = -5;
                        return r;
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// Executes a controller function on each place in request.Passage, in order. The function
        /// id used for the rights check is looked up by HardwareNumber, and id 0 is checked when no
        /// function matches. The text returned by hm.ExecuteFunction for each place is appended to
        /// r.Message.
        /// </summary>
        public MonitorServiceResponse ExecuteFunction(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                var functions = ControllerFunctionsRepository.GetAllControllerFunctions();

                foreach (int placeid in request.Passage)
                {
                    // Finds the function record whose HardwareNumber equals request.Function; this
                    // lookup does not depend on placeid.
                    var f = functions.FirstOrDefault(cf => cf.HardwareNumber == request.Function);
                    int fid = 0;
                    if (f != null)
                        fid = f.Id;
                    List<AdminRight> rights = new List<AdminRight>();
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Manage, placeid.ToString()));
                    rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Function, AdminRight.ActionsEnum.Manage, fid.ToString()));

                    // Places earlier in the list have already been executed when a later place
                    // fails this check, and the rights error then replaces the Message accumulated
                    // so far.
                    if (!checkAdminAllRights(rights))
                    {
                        InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Manage, placeid.ToString());
                        return r;
                    }

                    // r.Message starts null and string concatenation treats null as empty, so
                    // after places 1 and 2 it holds the two results joined with no separator.
                    r.Message += hm.ExecuteFunction(request.Function, placeid, request.Macro);
                    log.LogMessage(FentevoLib.Logger.Message.MethodBegin, "ExecuteFunction " + request.Function.ToString() + " - " + request.Macro.ToString(), "", "");
                    // Two traces are written per place: one without a service id and one tagged
                    // EXEC_CTRL_FUNCTION.
                    SaveTraceMessage(TraceAction.TraceSET, typeof(Place), placeid, "ExecuteFunction " + request.Function.ToString() + " - " + request.Macro.ToString());
                    SaveTraceMessage(ServiceIds.EXEC_CTRL_FUNCTION, TraceAction.TraceSET, typeof(Place), placeid, "ExecuteFunction " + request.Function.ToString() + " - " + request.Macro.ToString());

                }
                return r;
            }
        }
        /// <summary>
        /// Writes up to six left/right text pairs to the LCD of the controller behind a place. It
        /// requires Place/Manage and resolves place to connected reader to parent controller. It
        /// then builds the text on that controller's display grid and awaits the write. Unlike most
        /// async methods here, the await happens inside the using block, so the upgradable read
        /// lock is held for the whole write.
        /// </summary>
        public async Task<MonitorServiceResponse> DisplayText(MonitorWriteLcdRequest request)
        {
            log.LogMessage(Message.MethodIn, "IN", "", "DisplayText");
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();

                var functions = ControllerFunctionsRepository.GetAllControllerFunctions();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Manage, request.PlaceId.ToString()));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Manage, request.PlaceId.ToString());
                    return r;
                }
                // No reader or no controller gives Status -4 with an untranslated message naming
                // the place id, and the same text is logged as an exception message.
                var rdr = PlacesRepository.GetConnectedReader(request.PlaceId);
                if (rdr == null) { log.LogMessage(Message.Exception, "Unable to find reader connected to PlaceId: " + request.PlaceId.ToString(), "", ""); r.Status = -4; r.Translated = false; r.Message = "Unable to find reader connected to PlaceId: " + request.PlaceId.ToString(); return r; }
                var ctrl = HardwareRepository.GetController(rdr.Parent);

                if (ctrl == null) { log.LogMessage(Message.Exception, "Unable to find controller connected to PlaceId: " + request.PlaceId.ToString(), "", ""); r.Status = -4;  r.Translated = false; r.Message = "Unable to find controller connected to PlaceId: " + request.PlaceId.ToString(); return r; }


                // The display grid is looked up per controller and passed into the text object
                // before any line is added.
                var grid = ScreenKeypadsRepository.GetDisplayGrid(ctrl);
                int lcdTime = request.LcdMessageDuration;
                // A duration of 0, which is also the value of an int left out of the request,
                // becomes 4. Any other value, including a negative one, is passed through
                // unchanged.
                if (lcdTime == 0) lcdTime = 4;
                var text = new FentevoDisplayText(grid, false, lcdTime, ControllerSound.SND_Beep_Ok);
                // Lines are added in fixed order 1 to 6, each with its left and right part.
                text.AddLine(request.Message1L, request.Message1R);
                text.AddLine(request.Message2L, request.Message2R);
                text.AddLine(request.Message3L, request.Message3R);
                text.AddLine(request.Message4L, request.Message4R);
                text.AddLine(request.Message5L, request.Message5R);
                text.AddLine(request.Message6L, request.Message6R);
                var writeResult = await HardwareManager.Instance.WriteTextToLCDAsync(ctrl.Id, text);
                // Only the exact status string "OK" counts as success. Any other status text is
                // returned as an untranslated message with Status -2.
                if (writeResult.Status != "OK")
                { r.Status = -2; r.Translated = false; r.Message = writeResult.Status; return r; }

                r.Message = r.Message;
                log.LogMessage(FentevoLib.Logger.Message.MethodBegin, "DisplayText on deviceId=" + ctrl.Id.ToString() + " - " + ctrl.Name + ", placeId: " + request.PlaceId.ToString(), "", "", null, 6);
                SaveTraceMessage(TraceAction.TraceSET, typeof(Place), request.PlaceId, "DisplayText");
                SaveTraceMessage(ServiceIds.DISPLAY_TEXT, TraceAction.TraceSET, typeof(Place), request.PlaceId, "DisplayText");
                return r;
            }
        }

        /// <summary>
        /// Returns the users present in the given places within a time window, and requires the
        /// AllPlaces menu right. Places without presence configuration are dropped from the query.
        /// If any were dropped, the response carries Status -2 and the key csm_no_presence_cfg, yet
        /// PresentUsers is still filled for the remaining places.
        /// </summary>
        public MonitorServiceResponse GetPresentUsers(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.AllPlaces.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.AllPlaces.ToString());
                    return r;
                }
                // A null PlaceIds means every top-level place (Parent == 0). An empty list is not
                // null, so it selects no places.
                var placeIds = request.PlaceIds ?? PlacesRepository.All().Where(p => p.Parent == 0).Select(p => p.Id).ToList();

                var presencePlaceIds = placeIds.Where(id => PlacesRepository.CheckPresenceConfigured(PlacesRepository.GetPlace(id))).ToList();
                // Example: a request for [1, 2, 3] with presence configured only on 1 and 3
                // queries [1, 3] and sets Status to -2.
                if (placeIds.Except(presencePlaceIds).Any())
                {
                    r.Status = -2;
                    r.Translated = false;
                    r.Message = "csm_no_presence_cfg";
                }



                DateTime now = DateTime.Now;
                DateTime fromTime = request.FromTime;
                DateTime toTime = request.ToTime;

                // An unset FromTime starts at midnight two days back: at 15:30 on day D, the
                // window opens at 00:00 on day D-2.
                if (request.FromTime == default(DateTime))
                {
                    DateTime xx = now.AddDays(-2);
                    fromTime = xx.Date;
                }
                // An unset ToTime ends one hour after now. A ToTime exactly at midnight moves to
                // the next midnight, so a date-only end of day D-1 covers all of D-1 up to 00:00
                // on day D.
                if (request.ToTime == default(DateTime))
                    toTime = now.AddHours(1);
                else if (request.ToTime.TimeOfDay == TimeSpan.Zero)
                    toTime = request.ToTime.AddDays(1);


                r.PresentUsers = UsersRepository.GetPresentUsers(fromTime, toTime, presencePlaceIds);

                SaveTraceMessage(TraceAction.TraceGET, typeof(HardwareEvent));
                SaveTraceMessage(ServiceIds.GET_PRESENT_USERS, TraceAction.TraceGET, typeof(HardwareEvent));
                return r;
            }
        }

        /// <summary>
        /// Returns all event types ordered by Code. No rights check is made here, only the read
        /// lock and a trace.
        /// </summary>
        public MonitorServiceResponse GetEventTypes(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                r.EventTypes = EventTypesRepository.GetAll().OrderBy(et => et.Code).ToList();
                SaveTraceMessage(ServiceIds.GET_EVENT_TYPES, TraceAction.TraceGET, typeof(EventType));

                return r;
            }
        }

        /// <summary>
        /// Adds an event type under a write lock after checking the Events menu Add right. The
        /// repository returns a positive id or a negative code. That value is stored in r.Id and
        /// traced as it is, and only then does notifyUserOnError turn it into Status and Message.
        /// </summary>
        public MonitorServiceResponse AddEventType(MonitorServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Add, AdminRight.MenuActions.Events.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Add, AdminRight.MenuActions.Events.ToString());
                    return r;
                }
                int error = EventTypesRepository.Add(request.Name, request.Code, request.showOnMap, request.ShowNotification, request.Macro, request.FuncGroup, request.RecordLevel, request.Sound);
                r.Id = error;
                SaveTraceMessage(ServiceIds.ADD_EVENT_TYPE, TraceAction.TraceCREATE, typeof(EventType), r.Id);
                notifyUserOnError(error, request, ref r);

                return r;
            }
        }

        /// <summary>
        /// Removes the event type under a write lock and echoes the id back. The repository result
        /// is not inspected, so Status stays at its default.
        /// </summary>
        public MonitorServiceResponse DeleteEventType(MonitorServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Events.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Delete, AdminRight.MenuActions.Events.ToString());
                    return r;
                }
                EventTypesRepository.Remove(request.Id);
                r.Id = request.Id;
                SaveTraceMessage(ServiceIds.DEL_EVENT_TYPE, TraceAction.TraceDELETE, typeof(EventType), request.Id);

                return r;
            }
        }

        /// <summary>
        /// Updates an event type under a write lock after checking the Events menu Update right.
        /// Unlike in AddEventType, r.Id is left unset, and the repository's return code only feeds
        /// notifyUserOnError.
        /// </summary>
        public MonitorServiceResponse UpdateEventType(MonitorServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();


                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Events.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Update, AdminRight.MenuActions.Events.ToString());
                    return r;
                }
                int error = EventTypesRepository.Update(request.Id, request.Name, request.Code, request.showOnMap, request.ShowNotification, request.Macro, request.FuncGroup, request.RecordLevel, request.Sound, request.emailRecipients, request.IsTaEvent, request.ShowInMonitor);

                SaveTraceMessage(ServiceIds.UPD_EVENT_TYPE, TraceAction.TraceEDIT, typeof(EventType), request.Id);
                notifyUserOnError(error, request, ref r);

                return r;
            }
        }

        /// <summary>
        /// Computes the user and place filters for event queries into allowedUserIds and
        /// allowedPlaceIds. An administrator who asked for no users gets null if they are a
        /// superadmin or hold User/Set on id "0". Other administrators get their allowed list plus
        /// id 0, narrowed to the requested ids, and their places go through
        /// ACL.GetObjectFilterFromRights. Other sessions get their allowed users without id 0 and
        /// no place filter.
        /// </summary>
        private void SetAllowedObjetIds(List<int> requestedPlaceIds, List<int> requestedUserIds)
        {
            List<int> tmpAllowedUsers = new List<int>();
            List<int> tmpAllowedAreas = new List<int>();

            if (sessionData.SessionType == SessionTypes.Administrator)
            {
                if (sessionData.IsSuperAdmin && (requestedUserIds == null || requestedUserIds.Count == 0))
                    allowedUserIds = null;
                else if ((requestedUserIds == null || requestedUserIds.Count == 0) && ACL.HasRight(AdminRight.ObjectTypeEnum.User, AdminRight.ActionsEnum.Set, "0"))
                    allowedUserIds = null;
                else
                {
                    tmpAllowedUsers = sessionData.GetAllowedUserIds();
                    // Id 0 is added for administrators only, so it survives the intersection
                    // below: a request for [0, 12] with allowed [4, 9] gives [0].
                    tmpAllowedUsers.Add(0);
                    if (requestedUserIds == null || requestedUserIds.Count == 0)
                        allowedUserIds = tmpAllowedUsers;
                    else
                        allowedUserIds = requestedUserIds.Where(uid => tmpAllowedUsers.Contains(uid)).ToList();
                }
                // The requested place ids go to the ACL helper, which builds the place filter from
                // the admin's Place/Set rights.
                allowedPlaceIds = ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Set, requestedPlaceIds != null ? requestedPlaceIds.ToListOrDefault() : null);
            }
            else
            {
                tmpAllowedUsers = sessionData.GetAllowedUserIds();

                if (requestedUserIds == null || requestedUserIds.Count == 0)
                    allowedUserIds = tmpAllowedUsers;
                else
                    allowedUserIds = requestedUserIds.Where(uid => tmpAllowedUsers.Contains(uid)).ToList();
                // Non-administrator sessions are never place-filtered here.
                allowedPlaceIds = null;
            }
        }
        /// <summary>
        /// Returns the events matching the request, after checking the MonitorEvents menu right.
        /// The user and place filters come from SetAllowedObjetIds, which must run first because
        /// FindEvents reads the instance fields it sets. The reader, controller and event-type
        /// filters pass straight from the request. The total count returned by reference is not
        /// copied into the response.
        /// </summary>
        public MonitorServiceResponse GetEvents(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.MonitorEvents.ToString()));

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.MonitorEvents.ToString());
                    return r;
                }

                SetAllowedObjetIds(request.PlaceIds, request.UserIds);

                int count = 0;
                r.Events = HardwareEventsRepository.FindEvents(request.FromTime, request.ToTime, allowedPlaceIds, request.EventTypes, allowedUserIds, request.ReaderIds, request.ControllerIds, ref count, request.BetweenFromTime, request.BetweenEndTime, true, null, false, request.Offset, request.Limit, null, "", "");

                SaveTraceMessage(ServiceIds.GET_EVENTS, TraceAction.TraceGET, typeof(HardwareEvent));
                return r;
            }
        }

        /// <summary>
        /// Paged event query for a table client. Either the MonitorEvents or the EventsReport menu
        /// right is enough. Time bounds and an optional user list come from the key/value string
        /// parameters. The page start and length become the FindEvents offset and limit, and the
        /// total count fills both record totals.
        /// </summary>
        public MonitorServiceJsonPagedResponse PagedGetEvents(int iDisplayStart, int iDisplayLength, int iColumns, string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters, List<int> PlaceIds, List<int> UserIds, List<int> EventTypes, List<int> ControllerIds, List<int> ReaderIds)
        {

            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceJsonPagedResponse r = new MonitorServiceJsonPagedResponse();

                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.MonitorEvents.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.EventsReport.ToString()));
                if (!checkAdminAnyRights(rights))
                {
                    // The paged overload of InsufficientMonitorRights sets Status -1, where the
                    // other overload sets -3.
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.MonitorEvents.ToString());
                    return r;
                }

                // sEcho is copied back unchanged so the client can match this reply to its
                // request.
                r.sEcho = sEcho;
                var pagingParams = JUtils.SplitStringParameter(parameters);

                // Bounds left out of parameters stay at default(DateTime) and 0, and are passed to
                // FindEvents as such.
                DateTime fromtime = new DateTime();
                DateTime totime = new DateTime();
                int betweenfromtime = 0;
                int betweenEndTime = 0;
                if (pagingParams.ContainsKey("fromtime"))
                {
                    // DateTime.Parse and int.Parse throw FormatException on malformed values,
                    // which ends the call with an exception rather than a status code.
                    fromtime = DateTime.Parse(pagingParams["fromtime"]);
                }
                if (pagingParams.ContainsKey("totime"))
                {
                    totime = DateTime.Parse(pagingParams["totime"]);
                }
                if (pagingParams.ContainsKey("betweenfromtime"))
                {
                    betweenfromtime = int.Parse(pagingParams["betweenfromtime"]);
                }
                if (pagingParams.ContainsKey("betweentotime"))
                {
                    // The key betweentotime feeds the betweenEndTime argument.
                    betweenEndTime = int.Parse(pagingParams["betweentotime"]);
                }
                if (pagingParams.ContainsKey("filterByListId"))
                {
                    // A list id replaces any UserIds passed in with the members of that user list;
                    // SetAllowedObjetIds then narrows them to what the session may see.
                    UserIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == int.Parse(pagingParams["filterByListId"])).Select(ulm => ulm.UserId).ToList();
                }
                SetAllowedObjetIds(PlaceIds, UserIds);
                int count = 0;

                // The raw parameters string and the session language are also passed to
                // FindEvents.
                var events = HardwareEventsRepository.FindEvents(fromtime, totime, allowedPlaceIds, EventTypes, allowedUserIds, ReaderIds, ControllerIds, ref count, betweenfromtime, betweenEndTime, true, null, false, iDisplayStart, iDisplayLength, null, parameters, sessionData.Language);
                r.aaData = events.ToArray();
                r.iTotalDisplayRecords = count;
                r.iTotalRecords = count;
                SaveTraceMessage(ServiceIds.PAGED_EVENTS, TraceAction.TraceGET, typeof(HardwareEvent));
                return r;
            }
        }

        /// <summary>
        /// Sends a reset operation to one controller. Rights and trace run under the read lock, and
        /// the operation is awaited after the lock is released, with a timeout argument of 10000.
        /// If op.IsCompleted is false afterwards, Message becomes "Error" while Status keeps its
        /// default.
        /// </summary>
        public async Task<MonitorServiceResponse> ResetController(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.RESET_CTRL, TraceAction.TraceSET, typeof(Controller), request.Id);
            }
            FentevoOperationReset op = new FentevoOperationReset();
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, op, 10000);
            // The operation's own message is not copied here, unlike in SetFactoryDefaults.
            if (!op.IsCompleted) r.Message = "Error";

            return r;
        }

        /// <summary>
        /// Follows the ResetController pattern with an identify operation, the same timeout
        /// argument and the same "Error" handling.
        /// </summary>
        public async Task<MonitorServiceResponse> Identify(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.IDENTIFY_CTRL, TraceAction.TraceSET, typeof(Controller), request.Id);
            }
            FentevoOperationIdentify op = new FentevoOperationIdentify();
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, op, 10000);
            if (!op.IsCompleted) r.Message = "Error";

            return r;
        }


        /// <summary>
        /// Restores factory defaults on one controller, then stores the controller's Address in the
        /// database. If the operation does not complete, the response gets Status -1 with the
        /// operation's own message and the database is left untouched.
        /// </summary>
        public async Task<MonitorServiceResponse> SetFactoryDefaults(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.SET_CTRL_FACTORY_DEFAULT, TraceAction.TraceSET, typeof(Controller), request.Id);
            }
            FentevoOperationSetFactoryDefaults op = new FentevoOperationSetFactoryDefaults();
            // The timeout argument here is 40000, larger than the 10000 used for reset and
            // identify.
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, op, 40000);
            if (!op.IsCompleted)
            {
                r.Status = -1;
                r.Message = op.Message;
                return r;
            }
            // The database is updated under a write lock, and only after the device has confirmed
            // completion. The address is read back from the controller object held by
            // HardwareManager.Instance.FENVIRO, which must return a controller for this id.
            using (LockManager.Locker.WriteLock())
            {
                var controller = HardwareManager.Instance.FENVIRO.GetController(request.Id);

                var Keywords = new List<string>();
                var Values = new List<string>();

                // Keywords and Values are parallel lists: entry i of Values belongs to entry i of
                // Keywords.
                Keywords.Add("Address");
                Values.Add(controller.Address.ToString());

                HardwareRepository.UpdateControllerParameters(request.Id, Keywords, Values, false);
            }


            return r;
        }

        /// <summary>
        /// Sets the controller clock to the server's DateTime.Now, taken when the operation object
        /// is built; the timeout argument here is 5000.
        /// </summary>
        public async Task<MonitorServiceResponse> SetTime(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                SaveTraceMessage(ServiceIds.SET_CTRL_TIME, TraceAction.TraceSET, typeof(Controller), request.Id);
            }
            FentevoOperationSetTime op = new FentevoOperationSetTime(DateTime.Now, false);
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, op, 5000);
            if (!op.IsCompleted) r.Message = "Error";


            return r;
        }

        /// <summary>
        /// Changes a controller's address to request.Code. The device is changed first, and only
        /// when the operation completes is the new value written to the "Address" parameter in the
        /// database. A change that does not complete returns Status -1 with the operation message
        /// and leaves the stored address as it was.
        /// </summary>
        public async Task<MonitorServiceResponse> SetControllerAddress(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                SaveTraceMessage(ServiceIds.SET_CTRL_ADDR, TraceAction.TraceSET, typeof(Controller), request.Id);
            }
            FentevoOperationChangeAddress op = new FentevoOperationChangeAddress(request.Code);
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, op, 40000);

            if (!op.IsCompleted)
            {
                r.Status = -1;
                r.Message = op.Message;
                return r;
            }
            using (LockManager.Locker.WriteLock())
            {
                var Keywords = new List<string>();
                var Values = new List<string>();

                Keywords.Add("Address");
                Values.Add(request.Code.ToString());

                HardwareRepository.UpdateControllerParameters(request.Id, Keywords, Values, false);
            }
            return r;
        }

        /// <summary>
        /// Checks rights, that the controller exists and is not offline, that it has a stored
        /// address, and that it has a top-level parent. Each failed check returns a Message with
        /// Status left at its default. When all checks pass, the request is traced and returned.
        /// </summary>
        public MonitorServiceResponse SetOfflineFactoryDefaults(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                var controller = HardwareRepository.GetController(request.Id);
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

                byte Address;
                // The stored address must parse as a byte and be non-zero: "12" passes, "0" fails
                // the second test, and "300" or an empty string fail the parse.
                if (!Byte.TryParse(controller.GetParameterValue("Address"), out Address) || Address == 0)
                {
                    r.Message = "Missing controller address";
                    return r;
                }

                // GetTopLevel must find the controller's top-level device; a null result ends the
                // call with "Error".
                var gateway = controller.GetTopLevel();
                if (gateway == null)
                {
                    r.Message = "Error";
                    return r;
                }

                SaveTraceMessage(ServiceIds.SET_OFFLINE_CTRL_FACTORY_DEF, TraceAction.TraceSET, typeof(Controller), request.Id);
                return r;
            }
        }

        /// <summary>
        /// Runs the same checks as SetOfflineFactoryDefaults and also requires request.Code to lie
        /// between 1 and 255 inclusive before the request is traced.
        /// </summary>
        public MonitorServiceResponse SetOfflineSystem(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                var controller = HardwareRepository.GetController(request.Id);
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

                byte Address;
                if (!Byte.TryParse(controller.GetParameterValue("Address"), out Address) || Address == 0)
                {
                    r.Message = "Missing controller address";
                    return r;
                }

                var gateway = controller.GetTopLevel();
                if (gateway == null)
                {
                    r.Message = "Error";
                    return r;
                }

                // The range is that of a byte without 0: 1 and 255 pass, while 0 and 256 are
                // rejected.
                if (request.Code < 1 || request.Code > 255)
                {
                    r.Message = "Initial address not in range";
                    return r;
                }

                SaveTraceMessage(ServiceIds.SET_OFFLINE_SYSTEM, TraceAction.TraceSET, typeof(Controller), request.Id);

                return r;
            }
        }


        /// <summary>
        /// Marks every command of a finished offline-commands operation as Executing. The job must
        /// be a FentevoOperationSetOfflineCommands, otherwise the cast throws InvalidCastException.
        /// All commands get the same timestamp, taken once before the loop.
        /// </summary>
        private void SetOfflineCommandsOperationDone(FentevoOperationBase job)
        {
            FentevoOperationSetOfflineCommands op = (FentevoOperationSetOfflineCommands)job;

                DateTime opTime = DateTime.Now;
                foreach (PelmeRiaOfflineCommand command in op.OfflineCommands)
                {

                    OfflineCommandsRepository.SetCommandStatus(command.Id, OfflineCommandStatus.Executing, opTime, 0);

                }
        }





        /// <summary>
        /// Sends request.Count to one controller through a present-counter operation. It follows
        /// the ResetController pattern: rights and trace under the lock, the operation awaited
        /// after it, and Message "Error" when the operation does not complete.
        /// </summary>
        public async Task<MonitorServiceResponse> SetPresentCounter(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.View, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }
                SaveTraceMessage(ServiceIds.SET_PRESENT_COUNTER, TraceAction.TraceSET, typeof(Controller), request.Id);
            }
            FentevoOperationSetPresentCounter op = new FentevoOperationSetPresentCounter(request.Count);
            await HardwareManager.Instance.FENVIRO.ExecuteOperation(request.Id, op, 10000);
            if (!op.IsCompleted) r.Message = "Error";

            return r;
        }


        /// <summary>
        /// Reads live settings from one controller. Unlike the other controller commands here, it
        /// requires Controller/Set rather than Controller/View. IsSelected picks the application
        /// settings, otherwise the general controller settings are read. Either result is converted
        /// to a data-item list and returned together with the controller id.
        /// </summary>
        public async Task<MonitorServiceResponse> GetLiveSettings(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Set, Convert.ToString(request.Id)));

                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }

                SaveTraceMessage(ServiceIds.GET_CTRL_SETTINGS, TraceAction.TraceGET, typeof(Controller), request.Id);
            }
            r.Id = request.Id;
            if (request.IsSelected)
            {
                r.Settings = (await HardwareManager.Instance.GetLiveControllerApplicationSettings(request.Id)).ToDataItemList();
            }
            else
                r.Settings = (await HardwareManager.Instance.GetLiveControllerSettings(request.Id)).ToDataItemList();

            return r;
        }

        /// <summary>
        /// Clears the status data of the controllers held by HardwareManager.Instance.FENVIRO,
        /// after the Monitor menu check.
        /// </summary>
        public MonitorServiceResponse ClearStatusData(MonitorServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                MonitorServiceResponse r = new MonitorServiceResponse();
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                if (!checkAdminAllRights(rights))
                {
                    InsufficientMonitorRights(ref r, AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString());
                    return r;
                }

                HardwareManager.Instance.FENVIRO.ClearControllersStatusData();
                SaveTraceMessage(ServiceIds.CLEAR_STATUS_DATA, TraceAction.TraceSET, typeof(Controller));
                return r;
            }
        }

        /// <summary>
        /// Builds the per-user first/last event report. There is no menu rights check. Instead,
        /// users are limited to the session's allowed users and, for administrators, places are
        /// limited by the ACL filter. Paging applies only when Offset is non-negative and Limit is
        /// positive; otherwise the repository gets offset 0, limit 10000 and its paging flag set to
        /// false.
        /// </summary>
        public MonitorServiceResponse GetFirstLastReport(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();
            List<Fentevo.Application.Repositories.FirstLastEvent> results;
            using (LockManager.Locker.UpgradableReadLock())
            {
                // A positive list id replaces request.UserIds with the members of that user list
                // before the filtering below.
                if (request.FilterByListId > 0)
                {
                    request.UserIds = FentevoObjectCollection<UserListMember>.GetAll().Where(userlm => userlm.UserListId == request.FilterByListId).Select(ulm => ulm.UserId).ToList();
                }

                var allowedUsers = sessionData.GetAllowedUserIds();
                // No users, or a list containing 0, means all allowed users, deduplicated.
                // Otherwise requested ids that are not allowed are dropped. So [5, 0] becomes the
                // full allowed list, while [5, 8] keeps only those of 5 and 8 that are allowed.
                if (request.UserIds == null || request.UserIds.Count == 0 || request.UserIds.Contains(0))
                {
                    request.UserIds = allowedUsers.Distinct().ToList();
                }
                else {
                    request.UserIds = request.UserIds.Where(uid => allowedUsers.Contains(uid)).ToList();
                }


                if (sessionData.SessionType == SessionTypes.Administrator)
                {
                    request.PlaceIds = ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Set, request.PlaceIds != null ? request.PlaceIds.ToListOrDefault() : null);
                }

                // Example: Offset 0 with Limit 50 takes the paged branch, while Offset 0 with
                // Limit 0 falls back to the unpaged one.
                if (request.Offset >= 0 && request.Limit > 0)
                {
                    HardwareEventsRepository.UsersFirstLastEvent(request.FromTime, request.ToTime, request.UserIds, request.PlaceIds, true, out results, request.BetweenFromTime, request.BetweenEndTime, request.Offset, request.Limit);
                }
                else
                {
                    HardwareEventsRepository.UsersFirstLastEvent(request.FromTime, request.ToTime, request.UserIds, request.PlaceIds, false, out results, request.BetweenFromTime, request.BetweenEndTime, 0, 10000);
                }
                // A null or empty result leaves FirstLastUserEvents at its initial value rather
                // than setting an empty list.
                if (results != null && results.Count > 0)
                {
                    r.FirstLastUserEvents = results;
                }

                SaveTraceMessage(ServiceIds.GET_FIRST_LAST_REPORT, TraceAction.TraceGET, typeof(Fentevo.Application.Repositories.FirstLastEvent));
            }
            return r;
        }

        /// <summary>
        /// Maps a repository return code onto the response. A positive value means success and sets
        /// Status 0. -2 builds a three-part client message around the requested code. -1 and -3 set
        /// untranslated message keys, and -4 and -5 set English texts with Translated true. Zero
        /// and any other negative value leave the response unchanged.
        /// </summary>
        private void notifyUserOnError(int error, MonitorServiceRequest request, ref MonitorServiceResponse r)
        {
            if (error > 0)
            {
                r.Status = 0;
            }
            else if (error == -2)
            {
                r.Status = -2;
                // ClientMessage is replaced with a new list before the parts are added, so any
                // earlier parts are dropped.
                r.ClientMessage = new List<Rest.Shared.Responses.MessageToTranslate>();
                r.AddMessagePart(new Rest.Shared.Responses.MessageToTranslate("csm_event_with_code", false));
                // The middle part carries request.Code with its flag set to true, unlike the two
                // keys around it.
                r.AddMessagePart(new Rest.Shared.Responses.MessageToTranslate(request.Code.ToString(), true));
                r.AddMessagePart(new Rest.Shared.Responses.MessageToTranslate("csm_already_exist", false));

            }
            else if (error == -1)
            {
                r.Status = error;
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
        /// Returns sensor records of one measuring quantity from a controller, starting at
        /// recOffset. A plain read lock is held only for the rights check. On refusal a new empty
        /// sensor-data object is returned, so the caller sees an empty object rather than an error
        /// status.
        /// </summary>
        public async Task<PelmeRia.PelmeRiaSensorData> GetSensorData(int controllerId, MeasuringQuantities table, int recOffset)
        {

            using (LockManager.Locker.ReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Set, Convert.ToString(controllerId)));

                if (!checkAdminAllRights(rights))
                {
                    return new PelmeRiaSensorData();
                }
            }
            // The hardware read is awaited after the lock has been released.
            return await HardwareManager.Instance.GetSensorData(controllerId,table,recOffset);
        
        }

        /// <summary>
        /// Uses the same check as GetSensorData; a refusal returns a new empty data object instead
        /// of the current readings.
        /// </summary>
        public async Task<FentevoData> GetSensorCurrentData(int controllerId)
        {
            using (LockManager.Locker.ReadLock())
            {
                List<AdminRight> rights = new List<AdminRight>();
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Set, AdminRight.MenuActions.Monitor.ToString()));
                rights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Controller, AdminRight.ActionsEnum.Set, Convert.ToString(controllerId)));

                if (!checkAdminAllRights(rights))
                {
                    return new FentevoData();
                }
            }
            return await HardwareManager.Instance.GetSensorCurrentData(controllerId);

        }

        /// <summary>
        /// Returns door and reader status for only the first entry of request.Passages. An empty
        /// Passages list becomes an empty id list, which the private GetPassageStatuses treats as
        /// no filter, so every accessible place is returned. In that case the trace uses id 0 from
        /// FirstOrDefault.
        /// </summary>
        public async Task<MonitorServiceResponse> GetSinglePassageStatus(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();

            // ToList followed by Take(1) passes on at most one place id.
            r.ControllerStatuses = await GetPassageStatuses(request.Passages.ToList().Take(1).ToList());
            SaveTraceMessage(ServiceIds.GET_FIRST_LAST_REPORT, TraceAction.TraceGET, typeof(Place), request.Passages.FirstOrDefault());

            return r;
        }

        /// <summary>
        /// Returns status for all requested passages; an empty list returns every accessible
        /// support place.
        /// </summary>
        public async Task<MonitorServiceResponse> GetPassageStatuses(MonitorServiceRequest request)
        {
            MonitorServiceResponse r = new MonitorServiceResponse();

            r.ControllerStatuses = await GetPassageStatuses(request.Passages);
            SaveTraceMessage(ServiceIds.GET_CONNECTION_STATUSES, TraceAction.TraceGET, typeof(Place));

            return r;
        }

        /// <summary>
        /// Builds one ControllerStatus per controller, with a reader entry and door slots for each
        /// support place, then fills in the live door states. The live controller ids are read
        /// before the lock. Place, reader and parameter lookups run under the lock, and the live
        /// settings requests run in parallel after it is released.
        /// </summary>
        private async Task<List<ControllerStatus>> GetPassageStatuses(List<int> placeIds)
        {
            // Only controllers the hardware layer currently reports are included; a place whose
            // controller is not in this set is skipped.
            var controllerIds = new HashSet<int>(HardwareManager.Instance.FENVIRO.GetControllers().Select(c => c.DeviceStatus.ControllerId).ToList());
            var controllerStatuses = new List<ControllerStatus>();

            using (LockManager.Locker.UpgradableReadLock())
            {
                // Only places of type SUPPORT_PLC that pass the ACL for Place/Set are considered.
                var places = ACL.FilterList(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Set, PlacesRepository.GetPlaceByType(PlaceTypes.SUPPORT_PLC));
                foreach (var place in places)
                {
                    // An empty placeIds list disables this filter.
                    if (placeIds.Count > 0 && !placeIds.Contains(place.Id)) continue;
                    var reader = HardwareRepository.GetReader(place.ConnectedReader);
                    if (reader == null) continue;
                    if (!controllerIds.Contains(reader.Parent)) continue;

                    var controller = HardwareRepository.GetController(reader.Parent);
                    if (controller == null) continue;

                    // Several places on one controller share a single ControllerStatus, found by a
                    // linear search of the list built so far.
                    var controllerStatus = controllerStatuses.FirstOrDefault(s => s.ControllerId == controller.Id);
                    if (controllerStatus == null)
                    {
                        controllerStatus = new ControllerStatus
                        {
                            ControllerId = controller.Id,
                            ControllerName = controller.Name,
                            ControllerPlace = controller.Name
                        };
                        // ControllerPlace defaults to the controller name. It is replaced by the
                        // name of the place whose id is stored in the controller's "Place"
                        // parameter, when that value parses as an int and the place exists.
                        var pControllerPlace = HardwareRepository.GetControllerParameter(controller.Id, "Place");
                        if (int.TryParse(pControllerPlace?.Value, out var controllerPlaceId))
                        {
                            var controllerPlace = PlacesRepository.GetPlace(controllerPlaceId);
                            if (controllerPlace != null) controllerStatus.ControllerPlace = controllerPlace.Name;
                        }

                        controllerStatuses.Add(controllerStatus);
                    }

                    var readerStatus = new PelmeRia.ReaderStatus { ControllerId = controller.Id, ReaderId = reader.Id, ReaderNumber = reader.ReaderNumber, PlaceName = place.Name };
                    controllerStatus.ReaderStatus.Add(readerStatus);

                    // Door numbers 1 to 16 come from the reader parameters Door1 to Door16. Only
                    // the exact value "true" adds a door, so "True" or "1" add none.
                    for (var i = 1; i <= 16; i++)
                    {
                        var pDoor = HardwareRepository.GetReaderParameter(reader.Id, $"Door{i}");
                        if (pDoor?.Value != "true") continue;

                        var doorState = new DoorState { DoorNumber = i };
                        readerStatus.DoorState.Add(doorState);
                    }
                }
            }

            // One Task.Run per controller fetches that controller's application settings once and
            // reads all of its doors from them. Controllers are queried concurrently, and an
            // exception from any of them is rethrown by the await.
            await Task.WhenAll(controllerStatuses.Select(controllerStatus => Task.Run(async () =>
            {
                var controllerData = (await HardwareManager.Instance.GetLiveControllerApplicationSettings(controllerStatus.ControllerId)).ToDataItemList();
                foreach (var readerStatus in controllerStatus.ReaderStatus)
                {
                    foreach (var doorState in readerStatus.DoorState)
                    {
                        // Keywords are zero-based while door numbers start at 1: door 1 reads
                        // OutputActive0 and BreakIn0, and door 16 reads OutputActive15 and
                        // BreakIn15.
                        var outputActive = $"OutputActive{doorState.DoorNumber - 1}";
                        var breakIn = $"BreakIn{doorState.DoorNumber - 1}";
                        var outputActiveStatus = controllerData.FirstOrDefault(d => d.Keyword == outputActive);
                        var breakInStatus = controllerData.FirstOrDefault(d => d.Keyword == breakIn);

                        // Only the value "1" counts as true; a keyword absent from the settings
                        // gives false for that flag.
                        doorState.DoorOpen = outputActiveStatus?.Value == "1";
                        doorState.DoorBreakIn = breakInStatus?.Value == "1";
                    }
                }
            })));
            return controllerStatuses;
        }

        /// <summary>
        /// Fills a paged response with Status -1, Translated true and a message naming the missing
        /// right, for example "User does not have required right Set on object Menu
        /// [MonitorEvents]".
        /// </summary>
        public void InsufficientMonitorRights(ref MonitorServiceJsonPagedResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string str = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = str;
            r.Translated = true;
        }
        /// <summary>
        /// Builds the same message as the paged overload but sets Status -3. Overload resolution
        /// picks this version for every MonitorServiceResponse.
        /// </summary>
        public void InsufficientMonitorRights(ref MonitorServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -3;
            string str = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = str;
            r.Translated = true;
        }
    }
}
