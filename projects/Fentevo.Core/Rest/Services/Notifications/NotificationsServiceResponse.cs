/*
 * Carries notifications back to the client on top of the shared response base; the constructor
 * starts the list empty rather than null.
 */
using System.Collections.Generic;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Notifications
{
    public class NotificationsServiceResponse : ServiceResponseBase
    {
        public NotificationsServiceResponse()
        {
            Notifications = new List<Notification>();
        }

        public List<Notification> Notifications { get; set; }
    }
}
