/*
 * Declares JSON endpoints for CRM partners: listing all of them, reading one, a paged query,
 * saving and deleting.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ServiceContract]
    interface IPartnersService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerService/GetAll", ResponseFormat = WebMessageFormat.Json)]
        PartnerServiceResponse GetAllPartners();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerService/Get", ResponseFormat = WebMessageFormat.Json)]
        PartnerServiceResponse GetPartner(
            int id);

        /// <summary>
        /// In the wrapped request, a body such as
        /// {"draw":1,"columns":[...],"order":[...],"start":20,"length":10,"search":{...}} binds
        /// each member to the parameter of the same name.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Crm/PartnerService/GetPartnersPaged",
            ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        PartnerServiceResponse GetPartnersPaged(
            int draw,
            DataTablesColumn[] columns,
            DataTablesOrder[] order,
            int start,
            int length,
            DataTablesSearch search);

        /// <summary>
        /// Bare body, so the JSON is the Partner object itself, and the parameter's capitalised
        /// name does not appear in it.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerService/Save", ResponseFormat = WebMessageFormat.Json)]
        PartnerServiceResponse SavePartner(
            Partner Partner);

        /// <summary>
        /// Takes the bare id as the whole body, e.g. 9.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerService/Delete", ResponseFormat = WebMessageFormat.Json)]
        PartnerServiceResponse DeletePartner(
            int partnerId);
    }
}
