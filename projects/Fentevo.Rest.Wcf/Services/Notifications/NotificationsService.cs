/*
 * Lists the notifications for the caller's session and confirms one of them, choosing the admin or
 * the user account through IsAdminSession and sessionData. Listing takes the upgradable read lock
 * and confirming takes the write lock. Each opens a connection but starts no explicit transaction.
 * Each logs its entry through one static logger shared by all instances and writes a trace record.
 */
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Notifications
{
    public class NotificationsService : ServiceBase, INotificationsService
    {
        private static MessageLogger log = new MessageLogger(typeof(NotificationsService));

        public NotificationsServiceResponse GetUnConfirmedNotifications()
        {
            log.LogMessage(Message.SERVICE_IN, "IN", "", "GetUnConfirmedNotifications");

            NotificationsServiceResponse r = new NotificationsServiceResponse();

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // Admin sessions read by the admin's id and all other sessions by the user's id;
                // both calls pass true as the second argument.
                if (IsAdminSession())
                    r.Notifications = NotificationsRepository.GetForAdmin(sessionData.Admin.Id, true);
                else
                    r.Notifications = NotificationsRepository.GetForUser(sessionData.User.Id, true);
                SaveTraceMessage(ServiceIds.GET_UNCONFIRMED_NOTIFICATIONS, TraceAction.READ, typeof(Notification), 0, "Read notifications");
            }
            return r;
        }

        public NotificationsServiceResponse ConfirmNotification(int notificationId)
        {
            log.LogMessage(Message.SERVICE_IN, "IN", "", "ConfirmNotification Id = " + notificationId);

            NotificationsServiceResponse r = new NotificationsServiceResponse();

            // For non-admin sessions this variable holds the user's id, so the confirmation is
            // recorded against whichever account is logged in; it is resolved before the write
            // lock is taken.
            int admId = 0;
            if (IsAdminSession())
                admId = sessionData.Admin.Id;
            else
                admId = sessionData.User.Id;
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            {
                NotificationsRepository.ConfirmNotification(NotificationsRepository.Get(notificationId), admId);
                SaveTraceMessage(ServiceIds.CONFIRM_NOTIFICATION, TraceAction.UPDATE, typeof(Notification), notificationId, "Confirm  notification");
            }
            // The response is returned with its constructor defaults; nothing from the
            // confirmation is copied into it.
            return r;
        }
    }
}
