/*
 * Serves long-polling endpoints for admin sessions: recent hardware events, priority events,
 * device statuses and background task reports. The polling endpoints share one protocol. A
 * positive ObserverId reads changes queued on the session for that observer, waiting up to a poll
 * time clamped to 1000–60000 ms. An ObserverId of zero registers a new observer, returns its id
 * and sends a full current snapshot. Missing or non-admin sessions get an empty response instead
 * of an error. Event lists get priority and comment flags copied from their place-specific
 * priority records.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using Controller = Fentevo.Domain.Controller;

namespace Fentevo.Rest.Services.Polling
{
    [ApiController]
    [Produces("application/xml", "application/json")]
    public class PollController : FentevoWebApiControllerBase
    {
        public PollController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(PollController), httpContextAccessor)
        { }

        #region Events
        [HttpPost, Route("/access/poll/getlastevents")]
        public PollServiceResponse GetHardwareEvents(PollServiceRequest request)
        {
            PollServiceResponse response = new PollServiceResponse();

            if (sessionData?.SessionType != SessionTypes.Admin)
                return response;

            // Requests for more than 1000 events are rejected with an exception rather than
            // clamped.
            if (request.NumberOfEvents > 1000)
                throw new ArgumentOutOfRangeException(nameof(request.NumberOfEvents));

            // For example, a PollTime of 0 becomes 1000, 90000 becomes 60000, and 5000 stays 5000.
            int waitTime = Math.Min(Math.Max(request.PollTime, 1000), 60000);

            response.ObserverId = request.ObserverId;

            if (request.ObserverId > 0)
            {
                // Hidden user ids are read once per call. Events from those users, and events
                // whose ids are in IgnoredInMonitor, are dropped. The rest are ordered newest
                // first by Id.
                var hiddenUsers = UsersRepository.GetHiddenUsers().Select(u => u.Id).ToList();
                response.HardwareEvents = sessionData.GetHardwareEvents(request.ObserverId, waitTime, request.NumberOfEvents)
                    .Where(he => !EventNumbers.IgnoredInMonitor.Contains(he.EventId) && !hiddenUsers.Contains(he.UserId)).OrderByDescending(e => e.Id).ToList();

                // On this observer path the place filter is applied in memory. The snapshot path
                // passes PlaceIds into the ACL filter instead.
                if (request.PlaceIds?.Count > 0)
                    response.HardwareEvents = response.HardwareEvents.FindAll(e => request.PlaceIds.Contains(e.PlaceId));

                // Fills in priority fields on the listed events in place before returning.
                addPlacePrioritiesToHardwareEvents(response.HardwareEvents);
                return response;
            }

            // The read lock covers only observer assignment and the snapshot query. The observer
            // path above runs without it.
            using (LockManager.Locker.ReadLock())
            {
                // A negative ObserverId skips registration, echoes the negative id and still falls
                // through to the snapshot.
                if (request.ObserverId == 0)
                    response.ObserverId = sessionData.AssignHardwareEventObserver(waitTime);

                // A zero or negative count only registers the observer and returns no events.
                if (request.NumberOfEvents <= 0)
                    return response;

                // Events are limited to places the admin may read, narrowed further by any
                // requested PlaceIds and ControllerIds.
                response.HardwareEvents = Fentevo.Application.Repositories.HardwareEventsRepository.GetLastXEvents(request.NumberOfEvents,
                    ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.HardwareEvents, AdminRight.ActionsEnum.Read, request.PlaceIds?.ToListOrDefault()),
                    request.ControllerIds?.ToListOrDefault());
            }

            return response;
        }

        [HttpPost, Route("/access/poll/getpriorityevents")]
        public PollServiceResponse GetPriorityEvents(PollServiceRequest request)
        {
            PollServiceResponse response = new PollServiceResponse();

            if (sessionData?.SessionType != SessionTypes.Admin)
                return response;

            using (LockManager.Locker.ReadLock())
            {
                // No observer is involved here, so every call returns a fresh snapshot without
                // waiting.
                response.HardwareEvents = HardwareEventsRepository.GetPriorityEvents(90,
                    ACL.GetObjectFilterFromRights<Place>(AdminRight.ObjectTypeEnum.HardwareEvents, AdminRight.ActionsEnum.Read, request.PlaceIds?.ToListOrDefault()),
                    request.ControllerIds?.ToListOrDefault());

                addPlacePrioritiesToHardwareEvents(response.HardwareEvents);

                // Sorting has to follow the priority fill-in, because that step sets
                // EventPriority. Highest priority comes first, with older events first within one
                // priority.
                response.HardwareEvents = response.HardwareEvents
                    .OrderByDescending(e => e.EventPriority)
                    .ThenBy(e => e.EventTime).ToList();
            }

            return response;
        }
        #endregion

        #region Device statuses
        /// <summary>
        /// GetDeviceStatusesJson
        /// </summary>
        [HttpPost, Route("/Polling/GetDeviceStatuses")]
        public PollServiceResponse GetDeviceStatusesJson(PollServiceRequest request)
        {
            // Exposes the same behaviour under a second route.
            return this.GetDeviceStatuses(request);
        }

        /// <summary>
        /// GetDeviceStatuses
        /// </summary>
        [HttpPost, Route("/access/poll/getdevicestatuses")]
        public PollServiceResponse GetDeviceStatuses(PollServiceRequest request)
        {
            var response = new PollServiceResponse();

            if (sessionData?.SessionType != SessionTypes.Admin)
                return response;

            int waitTime = Math.Min(Math.Max(request.PollTime, 1000), 60000);

            response.ObserverId = request.ObserverId;

            if (request.ObserverId > 0)
            {
                // Passes a fixed 1000 where the events endpoint passes the request's own count.
                response.DeviceStatuses = sessionData.GetFentevoDeviceStatuses(request.ObserverId, waitTime, 1000);
                return response;
            }

            if (request.ObserverId == 0)
                response.ObserverId = sessionData.AssignFentevoDeviceStatusObserver(waitTime);

            // The snapshot covers only devices the admin may read, narrowed by any ControllerIds.
            // Unlike the events snapshot, it is taken without the read lock.
            response.DeviceStatuses = HardwareManager.Instance.FENVIRO.GetDeviceStatuses(
                ACL.GetObjectFilterFromRights<Controller>(AdminRight.ObjectTypeEnum.Device, AdminRight.ActionsEnum.Read, request.ControllerIds?.ToListOrDefault()));

            return response;
        }
        #endregion

        #region Background Tasks
        /// <summary>
        /// GetBackgroundTasks
        /// </summary>
        [HttpPost, Route("/access/poll/status")]
        public PollServiceResponse GetBackgroundTasks(PollServiceRequest request)
        {
            PollServiceResponse response = new PollServiceResponse();

            // Resolves the session from the request's session id rather than using sessionData.
            var session = SessionManager.GetSessionObject(GetSessionId());

            if (session?.SessionType != SessionTypes.Admin)
                return response;

            int waitTime = Math.Min(Math.Max(request.PollTime, 1000), 60000);

            response.ObserverId = request.ObserverId;

            if (request.ObserverId > 0)
            {
                response.Tasks = session
                    .GetBackgroundTaskReports(request.ObserverId, waitTime, 1000)
                    .Select(bt => bt.ToBackgroundTaskInfo())
                    .ToList();

                // Device statuses come along with the task reports only when the caller asks for
                // them.
                if (request.ReturnDeviceInfo)
                    response.DeviceStatuses = HardwareManager.Instance.FENVIRO.GetDeviceStatuses(
                        ACL.GetObjectFilterFromRights<Controller>(AdminRight.ObjectTypeEnum.Device, AdminRight.ActionsEnum.Read, request.ControllerIds?.ToListOrDefault()));

                return response;
            }

            // Completed tasks are purged before the snapshot, so a new observer's first list
            // leaves them out. The observer path above does not purge.
            BackgroundTaskManager.RemoveCompletedTasks();

            if (request.ObserverId == 0)
                response.ObserverId = session.AssignBackgroundTaskReportObserver(waitTime);

            response.Tasks = BackgroundTaskManager.GetTasks().Select(bt => bt.ToBackgroundTaskInfo()).ToList();

            if (request.ReturnDeviceInfo)
                response.DeviceStatuses = HardwareManager.Instance.FENVIRO.GetDeviceStatuses(
                    ACL.GetObjectFilterFromRights<Controller>(AdminRight.ObjectTypeEnum.Device, AdminRight.ActionsEnum.Read, request.ControllerIds?.ToListOrDefault()));

            return response;
        }

        /// <summary>
        /// CancelBackgroundTask
        /// </summary>
        [HttpPost, Route("/Polling/CancelBackgroundTask")]
        public PollServiceResponse CancelBackgroundTask(PollServiceRequest request)
        {
            PollServiceResponse response = new PollServiceResponse();

            if (sessionData?.SessionType != SessionTypes.Admin)
                return response;

            // The response stays empty whatever the cancellation does.
            BackgroundTaskManager.CancelTask(request.Id);

            return response;
        }
        #endregion

        /// <summary>
        /// Matches each event to an EventPriorityAtPlace by its EventPriorityAtPlaceId. Events
        /// without a match keep their current EventPriority and RequiresComment.
        /// </summary>
        private void addPlacePrioritiesToHardwareEvents(List<HardwareEvent> hardwareEvents)
        {
            foreach (HardwareEvent hardwareEvent in hardwareEvents)
            {
                EventPriorityAtPlace priorityAtPlace = FentevoObjectCollection<EventPriorityAtPlace>.GetOneByPropertyIfSet("Id", hardwareEvent.EventPriorityAtPlaceId);
                if (priorityAtPlace != null)
                {
                    hardwareEvent.EventPriority = priorityAtPlace.Priority;
                    hardwareEvent.RequiresComment = priorityAtPlace.RequiresComment;
                }
            }
        }
    }
}
