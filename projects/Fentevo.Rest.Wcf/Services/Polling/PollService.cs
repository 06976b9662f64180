/*
 * Serves long-poll requests from server-type sessions for hardware events, device statuses and
 * background task reports, and lets such a session cancel a background task. Each poll method
 * first answers a missing or non-Server session with an empty response, then clamps PollTime into
 * the range 1000 to 60000. A positive ObserverId reads the items queued for that observer on the
 * session. Zero registers a new observer, returns its id and answers with a current snapshot. A
 * negative id gets the snapshot without registering, so a client polls once with zero and then
 * passes back the ObserverId it received.
 */
using System;
using System.Linq;
using System.ServiceModel;

using System.ServiceModel.Web;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using Fentevo.Domain;
using PelmeRia;
using PelmeRia.Manager;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.Application.Managers;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Polling
{
    class PollService : ServiceBase, IPollService
    {
        public PollServiceResponse GetHardwareEvents(PollServiceRequest request)
        {
            var response = new PollServiceResponse();

            var session = sessionData;

            // Non-server sessions get an empty response rather than an error, so a caller cannot
            // tell a refused session from having nothing new.
            if (session == null || session.SessionType != FentevoLib.Definitions.SessionTypes.Server /* the server-to-server (sync) session */)
                return response;

            // A count above 1000 throws instead of being clamped like PollTime.
            if (request.NumberOfEvents > 1000)
                throw new ArgumentOutOfRangeException("NumberOfEvents");

            // Example: PollTime 500 becomes Max(500,1000)=1000, 90000 becomes
            // Min(90000,60000)=60000, and values in between pass unchanged.
            var time = Math.Min(Math.Max(request.PollTime, 1 * 1000), 60 * 1000);

            response.ObserverId = request.ObserverId;

            if (request.ObserverId > 0)
            {
                // Sorted so the highest Id comes first; the place filter below runs after the
                // session call, so fewer than NumberOfEvents items can come back.
                response.HardwareEvents = session.GetHardwareEvents(request.ObserverId, time, request.NumberOfEvents).OrderByDescending(e => e.Id).ToList();

                // The null-conditional makes a null PlaceIds skip filtering, the same as an empty
                // list.
                if (request.PlaceIds?.Count > 0)                
                    response.HardwareEvents = response.HardwareEvents.FindAll(e => request.PlaceIds.Contains(e.PlaceId));                                
            }
            else
            {
                // Observer registration and the snapshot read both run under the shared read lock.
                using(LockManager.Locker.ReadLock())
                {
                    if (request.ObserverId == 0)
                        response.ObserverId = session.AssignHardwareEventObserver(time);

                    // A NumberOfEvents of zero or less skips the snapshot, leaving HardwareEvents
                    // as the response was constructed.
                    if (request.NumberOfEvents > 0)
                    {
                        // The requested place ids are combined with the caller's view rights on
                        // places, while the controller ids below are used as sent.
                        var placeIdsFilter = this.ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.JOS_PLACE, AdminRight.ActionsEnum.ACT_VIEW, request.PlaceIds?.ToListOrDefault());
                        var controllerIdsFilter = request.ControllerIds?.ToListOrDefault();

                        response.HardwareEvents = Application.Repositories.HardwareEventsRepository.GetLastXEvents(request.NumberOfEvents, placeIdsFilter, controllerIdsFilter);
                    }
                }
            }

            return response;
        }

        public PollServiceResponse GetDeviceStatusesJson(PollServiceRequest request)
        {
            return GetDeviceStatuses(request);
        }

        public PollServiceResponse GetDeviceStatuses(PollServiceRequest request)
        {
            var response = new PollServiceResponse();
            var session = sessionData;

            if (session == null || session.SessionType != FentevoLib.Definitions.SessionTypes.Server /* the server-to-server (sync) session */)
                return response;

            var time = Math.Min(Math.Max(request.PollTime, 1 * 1000), 60 * 1000);

            response.ObserverId = request.ObserverId;


            if (request.ObserverId > 0)
            {
                // At most 100 queued statuses for this observer, with no ControllerIds filter
                // applied on this path.
                response.DeviceStatuses = session.GetFentevoDeviceStatuses(request.ObserverId, time, 100);

                return response;
            }
            else
            {
                if (request.ObserverId == 0)
                    response.ObserverId = session.AssignFentevoDeviceStatusObserver(time);

                // The snapshot filter is built from the caller's view rights on controllers and
                // the requested ControllerIds.
                var controllerIdsFilter = this.ACL.GetObjectFilterFromRights<Controller>(AdminRight.ObjectTypeEnum.JOS_CONTROLLER, AdminRight.ActionsEnum.ACT_VIEW, request.ControllerIds?.ToListOrDefault());

                response.DeviceStatuses = HardwareManager.Instance.FENVIRO.GetDeviceStatuses(controllerIdsFilter);

                return response;
            }
        }

        public PollServiceResponse GetBackgroundTasks(PollServiceRequest request)
        {
            var response = new PollServiceResponse();
            var session = SessionManager.GetSessionObject(GetSessionId());

            if (session == null || session.SessionType != FentevoLib.Definitions.SessionTypes.Server /* the server-to-server (sync) session */)
                return response;

            var time = Math.Min(Math.Max(request.PollTime, 1 * 1000), 60 * 1000);

            response.ObserverId = request.ObserverId;

            if (request.ObserverId > 0)
            {
                response.Tasks = session.GetBackgroundTaskReports(request.ObserverId, time, 100);

                // Device statuses are added only when asked for, using the same rights-based
                // controller filter as the snapshot path.
                if (request.ReturnDeviceInfo)
                {
                    var controllerIdsFilter = this.ACL.GetObjectFilterFromRights<Controller>(AdminRight.ObjectTypeEnum.JOS_CONTROLLER, AdminRight.ActionsEnum.ACT_VIEW, request.ControllerIds?.ToListOrDefault());

                    response.DeviceStatuses = HardwareManager.Instance.FENVIRO.GetDeviceStatuses(controllerIdsFilter);
                }

                return response;
            }
            else
            {

                // Completed tasks are pruned before the observer is registered and the task list
                // is read, so the snapshot holds only tasks still kept by the manager.
                BackgroundTaskManager.RemoveCompletedTasks();

                if (request.ObserverId == 0)
                    response.ObserverId = session.AssignBackgroundTaskReportObserver(time);

                response.Tasks = BackgroundTaskManager.GetTasks();

                if (request.ReturnDeviceInfo)
                {
                    var controllerIdsFilter = this.ACL.GetObjectFilterFromRights<Controller>(AdminRight.ObjectTypeEnum.JOS_CONTROLLER, AdminRight.ActionsEnum.ACT_VIEW, request.ControllerIds?.ToListOrDefault());

                    response.DeviceStatuses = HardwareManager.Instance.FENVIRO.GetDeviceStatuses(controllerIdsFilter);
                }

                return response;
            }
        }

        public PollServiceResponse CancelBackgroundTask(PollServiceRequest request)
        {
            var response = new PollServiceResponse();
            var session = sessionData;

            if (session == null || session.SessionType != FentevoLib.Definitions.SessionTypes.Server /* the server-to-server (sync) session */)
                return response;

            // Cancels by request.Id; the response says nothing about whether a task was found or
            // stopped.
            BackgroundTaskManager.CancelTask(request.Id);

            return response;
        }
    }

}
