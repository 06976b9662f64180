/*
 * Notifications are read, counted and confirmed for one recipient. The admin and user entry points
 * pass their recipient kind to GetFor, or to the count, and each query gets its WHERE text from
 * Where and its values from Parameters. Because lists and counts share that pair, an unconfirmed
 * count always covers the same rows as the matching list with onlyUnconfirmed set.
 * ConfirmNotification changes the passed object in memory and then writes the whole row back.
 */
using System;
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Notifications shown to administrators or users. A notification is addressed to one kind of
    /// recipient (RecipientType); a RecipientId of 0 addresses every recipient of that kind.
    /// </summary>
    public static class NotificationsRepository
    {
        public static Notification Get(int id)
        {
            return NotificationMap.Select(id);
        }

        public static List<Notification> GetForAdmin(int adminId, bool onlyUnconfirmed)
        {
            return GetFor(ServiceCallerTypes.Admin, adminId, onlyUnconfirmed);
        }

        public static List<Notification> GetForUser(int userId, bool onlyUnconfirmed)
        {
            return GetFor(ServiceCallerTypes.User, userId, onlyUnconfirmed);
        }

        public static int CountUnConfirmedForAdmin(int adminId)
        {
            // Where(true) limits the count to unconfirmed notifications, including those addressed
            // to all admins with RecipientId 0.
            return NotificationMap.Count(Where(true), Parameters(ServiceCallerTypes.Admin, adminId));
        }

        public static int CountUnConfirmedForUser(int userId)
        {
            return NotificationMap.Count(Where(true), Parameters(ServiceCallerTypes.User, userId));
        }

        /// <summary>
        /// Marks the notification confirmed by the given admin or user (of the notification's
        /// recipient kind), now.
        /// </summary>
        public static void ConfirmNotification(Notification notification, int confirmedById)
        {
            notification.Confirmed = true;
            notification.TimeConfirmed = DateTime.Now;
            notification.ConfirmedById = confirmedById;
            // The confirmer kind is copied from the recipient kind, so confirmedById is read as an
            // admin id or a user id depending on the notification.
            notification.ConfirmerType = notification.RecipientType;
            NotificationMap.Update(notification);
        }

        private static List<Notification> GetFor(ServiceCallerTypes recipientType, int recipientId, bool onlyUnconfirmed)
        {
            return NotificationMap.SelectAllWhere(Where(onlyUnconfirmed) + " ORDER BY TimeGenerated DESC", Parameters(recipientType, recipientId));
        }

        private static string Where(bool onlyUnconfirmed)
        {
            // RecipientId = 0 marks a notification sent to every recipient of the kind, so it
            // appears for each admin or user id.
            string where = $"WHERE RecipientType = {DBManager.DbParamChar}recipientType AND (RecipientId = 0 OR RecipientId = {DBManager.DbParamChar}recipientId)";
            // Confirmed is compared to 0, so a notification leaves the unconfirmed results only
            // once ConfirmNotification has stored it.
            return onlyUnconfirmed ? where + " AND Confirmed = 0" : where;
        }

        private static List<DbMapParameter> Parameters(ServiceCallerTypes recipientType, int recipientId)
        {
            // The names here must match the placeholders written by Where, without the parameter
            // prefix that DBManager.DbParamChar adds in the SQL.
            return new List<DbMapParameter>
            {
                DBManager.MakeDbMapParameter("recipientType", System.Data.DbType.Int32, (int)recipientType),
                DBManager.MakeDbMapParameter("recipientId", System.Data.DbType.Int32, recipientId),
            };
        }
    }
}
