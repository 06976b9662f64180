/*
 * Response for notification calls that adds a list of Notification objects to the shared response
 * fields. The constructor creates the list empty, so a new response starts with an empty list
 * rather than null.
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
    public class NotificationsServiceResponse : ServiceResponseBase
    {
        public NotificationsServiceResponse() : base()
        {
            this.Notifications = new List<Notification>();
        }
        public List<Notification> Notifications { get; set; }
    }
}
