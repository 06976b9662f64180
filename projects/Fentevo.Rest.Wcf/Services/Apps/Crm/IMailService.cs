/*
 * Declares the public JSON contract for received CRM mail: reading one message or an attachment,
 * paging the list, and claiming, archiving, deleting, restoring or connecting a message.
 * Operations that take a single id use the bare body style, so their JSON is just the number, e.g.
 * 5. Operations with several parameters use WrappedRequest and need an object keyed by parameter
 * name.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using System.IO;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ServiceContract]
    public interface IMailService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/MailService/GetReceivedMail", ResponseFormat = WebMessageFormat.Json)]
        MailServiceResponse GetReceivedMail(
            int mailId);

        /// <summary>
        /// The body looks like {"mailId":5,"cid":"...","parsed":true}; the attachment comes back as
        /// the raw response stream, not as JSON.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Crm/MailService/GetReceivedMailAttachment", 
            ResponseFormat = WebMessageFormat.Json, 
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Stream GetReceivedMailAttachment(
            int mailId,
            string cid,
            bool parsed);

        /// <summary>
        /// The wrapped body must hold members named draw, columns, order, start, length and search,
        /// the field names of the DataTables server-side request.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Crm/MailService/PagedGetReceivedMail",
            ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MailServiceResponse PagedGetReceivedMail(
            int draw,
            DataTablesColumn[] columns,
            DataTablesOrder[] order,
            int start,
            int length,
            DataTablesSearch search);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/MailService/ClaimReceivedMail", ResponseFormat = WebMessageFormat.Json)]
        MailServiceResponse ClaimReceivedMail(
            int mailId);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/MailService/ArchiveReceivedMail", ResponseFormat = WebMessageFormat.Json)]
        MailServiceResponse ArchiveReceivedMail(
            int mailId);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/MailService/DeleteReceivedMail", ResponseFormat = WebMessageFormat.Json)]
        MailServiceResponse DeleteReceivedMail(
            int mailId);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/MailService/RestoreReceivedMail", ResponseFormat = WebMessageFormat.Json)]
        MailServiceResponse RestoreReceivedMail(
            int mailId);

        /// <summary>
        /// The body names all three ids, e.g. {"mailId":5,"partnerId":12,"workTaskId":30}.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Crm/MailService/ConnectReceivedMail", 
            ResponseFormat = WebMessageFormat.Json, 
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MailServiceResponse ConnectReceivedMail(
            int mailId,
            int partnerId,
            int workTaskId);
    }
}
