/*
 * Declares two JSON POST endpoints for notifications. ConfirmNotification wraps its request, so
 * the body carries the id under the parameter name, as in {"notificationId": 42}, rather than as a
 * bare number.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Notifications
{
    [ServiceContract]
    interface INotificationsService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Notifications/GetUnConfirmedNotifications", ResponseFormat = WebMessageFormat.Json)]
        NotificationsServiceResponse GetUnConfirmedNotifications();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Notifications/ConfirmedNotification", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        NotificationsServiceResponse ConfirmNotification(int notificationId);
    }

}
