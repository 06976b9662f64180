/*
 * Declares JSON endpoints for CRM partner contacts: listing, reading, saving and deleting
 * contacts, listing the contacts of one partner, and a paged query. Operations with one value take
 * a bare body, while the paged query is wrapped, so its six arguments arrive as named members of
 * one object.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ServiceContract]
    interface IPartnerContactsService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerContactService/GetAll", ResponseFormat = WebMessageFormat.Json)]
        PartnerContactServiceResponse GetAllPartnerContacts();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerContactService/Get", ResponseFormat = WebMessageFormat.Json)]
        PartnerContactServiceResponse GetPartnerContact(
            int id);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerContactService/Save", ResponseFormat = WebMessageFormat.Json)]
        PartnerContactServiceResponse SavePartnerContact(
            PartnerContact PartnerContact);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerContactService/Delete", ResponseFormat = WebMessageFormat.Json)]
        PartnerContactServiceResponse DeletePartnerContact(
            int partnerContactId);

        /// <summary>
        /// The only operation here that also sets RequestFormat to JSON; the body is the bare
        /// partner id, e.g. 12.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Crm/PartnerContactService/GetContactsForPartner",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        PartnerContactServiceResponse GetContactsForPartner(
            int partnerId);

        /// <summary>
        /// Takes the same six wrapped parameters as the other paged CRM queries; the member names
        /// in the body must match these parameter names.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Crm/PartnerContactService/GetPartnerContactsPaged",
            ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        PartnerContactServiceResponse GetPartnerContactsPaged(
            int draw,
            DataTablesColumn[] columns,
            DataTablesOrder[] order,
            int start,
            int length,
            DataTablesSearch search);
    }
}
