/*
 * Lets the caller of the current session list and confirm notifications through two POST
 * endpoints. Listing holds an upgradable read lock and picks the admin or user repository query by
 * session type. Confirming looks the notification up first, then under a write lock checks that
 * its recipient type matches the session type and that its recipient id is 0 or the caller's id.
 * Only then does it confirm the notification and record a trace message; any mismatch gets the
 * invalid-session response.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Services.Notifications;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;

namespace Fentevo.Rest.Controllers
{
    [ApiController]
    public class NotificationController : FentevoWebApiControllerBase
    {
        public NotificationController(IHttpContextAccessor httpContextAccessor) : base(typeof(NotificationController), httpContextAccessor) { }

        [HttpPost, Route("/Notifications/GetUnConfirmedNotifications")]
        public NotificationsServiceResponse GetUnConfirmedNotifications()
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ServiceCall, "IN", "", "GetUnConfirmedNotifications", null, 10);

            var response = new NotificationsServiceResponse();

            // The using declaration keeps the lock until the method returns, so it covers both the
            // repository read and the trace write.
            using var lck = LockManager.Locker.UpgradableReadLock();

            switch (sessionData.SessionType)
            {
                case SessionTypes.Admin:
                    response.Notifications = NotificationsRepository.GetForAdmin(sessionData.Admin.Id, true);
                    SaveTraceMessage(
                        ServiceIds.GetUnConfirmedNotifications,
                        TraceAction.Get,
                        typeof(Notification),
                        0,
                        "Got " + response.Notifications.Count + " notification(s)");
                    return response;

                case SessionTypes.User:
                    response.Notifications = NotificationsRepository.GetForUser(sessionData.User.Id, true);
                    SaveTraceMessage(
                        ServiceIds.GetUnConfirmedNotifications,
                        TraceAction.Get,
                        typeof(Notification),
                        0,
                        "Got " + response.Notifications.Count + " notification(s)");
                    return response;

                default:
                    // Any session that is neither admin nor user gets code -1 without touching the
                    // repository.
                    response.SetMessageInvalidSession(-1);
                    return response;
            }
        }

        [HttpPost, Route("/Notifications/ConfirmNotification")]
        public NotificationsServiceResponse ConfirmNotification([FromBody] int notificationId)
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.ServiceCall, "IN", "", "ConfirmNotification Id = " + notificationId, null, 10);

            var response = new NotificationsServiceResponse();
            // This lookup runs before any lock is taken, so an unknown id returns -5 (object not
            // found) without waiting for the write lock.
            var notification = NotificationsRepository.Get(notificationId);
            if (notification == null)
            {
                response.SetMessageObjectNotFound(-5, "Notification", notificationId);
                return response;
            }

            using var lck = LockManager.Locker.WriteLock();
            switch (sessionData.SessionType)
            {
                // The when guard sends a session whose type differs from the recipient type to the
                // final invalid-session response; for example, an admin trying to confirm a user
                // notification.
                case SessionTypes.Admin when notification.RecipientType == ServiceCallerTypes.Admin:
                    // A RecipientId of 0 lets any admin confirm. Otherwise only the matching admin
                    // can: with RecipientId 7, admin 7 confirms and admin 8 falls through.
                    if (notification.RecipientId == 0 ||
                        notification.RecipientId == sessionData.Admin.Id)
                    {
                        NotificationsRepository.ConfirmNotification(notification, sessionData.Admin.Id);
                        SaveTraceMessage(
                            ServiceIds.ConfirmNotification,
                            TraceAction.Update,
                            typeof(Notification),
                            notification.Id,
                            "Confirmed " + notification.MessageCode + " notification");
                        return response;
                    }
                    break;

                // Users follow the same type and id rules as admins.
                case SessionTypes.User when notification.RecipientType == ServiceCallerTypes.User:
                    if (notification.RecipientId == 0 ||
                        notification.RecipientId == sessionData.User.Id)
                    {
                        NotificationsRepository.ConfirmNotification(notification, sessionData.User.Id);
                        SaveTraceMessage(
                            ServiceIds.ConfirmNotification,
                            TraceAction.Update,
                            typeof(Notification),
                            notification.Id,
                            "Confirmed " + notification.MessageCode + " notification");
                        return response;
                    }
                    break;

            }
            
            // Reached on a type or id mismatch, which is reported as an invalid session (-1)
            // rather than as not found.
            response.SetMessageInvalidSession(-1);
            return response;
        }
    }
}
