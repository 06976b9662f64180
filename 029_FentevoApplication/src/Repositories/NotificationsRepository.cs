using System;
using System.Collections.Generic;
using System.Data;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// The notifications shown to admins and users (the server writes them, e.g. DomainInitializer
    /// at start). A notification is for every caller of its recipient type when RecipientId is 0,
    /// else for the one admin or user with that id.
    /// </summary>
    public class NotificationsRepository
    {
        public static Notification Get(int id)
        {
            return NotificationMap.Select(id);
        }

        public static List<Notification> GetForAdmin(int adminId, bool unconfirmedOnly)
        {
            return GetFor(ServiceCallerTypes.Admin, adminId, unconfirmedOnly);
        }

        public static List<Notification> GetForUser(int userId, bool unconfirmedOnly)
        {
            return GetFor(ServiceCallerTypes.User, userId, unconfirmedOnly);
        }

        public static int CountUnConfirmedForAdmin(int adminId)
        {
            return GetFor(ServiceCallerTypes.Admin, adminId, true).Count;
        }

        public static int CountUnConfirmedForUser(int userId)
        {
            return GetFor(ServiceCallerTypes.User, userId, true).Count;
        }

        /// <summary>
        /// Marks the notification confirmed by its recipient (an admin or user of its recipient type).
        /// </summary>
        public static void ConfirmNotification(Notification notification, int confirmedById)
        {
            notification.Confirmed = true;
            notification.TimeConfirmed = DateTime.Now;
            notification.ConfirmedById = confirmedById;
            notification.ConfirmerType = notification.RecipientType;
            NotificationMap.Update(notification);
        }

        private static List<Notification> GetFor(ServiceCallerTypes recipientType, int recipientId, bool unconfirmedOnly)
        {
            char p = DBManager.DbParamChar;
            string where = $"WHERE RecipientType = {p}recipientType AND (RecipientId = 0 OR RecipientId = {p}recipientId)";
            if (unconfirmedOnly)
                where += " AND Confirmed = 0";
            where += " ORDER BY TimeGenerated DESC";
            return NotificationMap.SelectAllWhere(where, new List<DbMapParameter>
            {
                new DbMapParameter { Name = "recipientType", ParamType = DbType.Int32, Value = (int)recipientType },
                new DbMapParameter { Name = "recipientId", ParamType = DbType.Int32, Value = recipientId },
            });
        }
    }
}
