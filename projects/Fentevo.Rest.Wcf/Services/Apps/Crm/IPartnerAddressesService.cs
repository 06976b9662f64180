/*
 * Declares JSON endpoints for CRM partner addresses: listing all of them, reading one by id and
 * saving one.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ServiceContract]
    interface IPartnerAddressesService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerAddressService/GetAll", ResponseFormat = WebMessageFormat.Json)]
        PartnerAddressServiceResponse GetAllPartnerAddresses();

        /// <summary>
        /// The body is the bare id, e.g. 7.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerAddressService/Get", ResponseFormat = WebMessageFormat.Json)]
        PartnerAddressServiceResponse GetPartnerAddress(
            int id);

        /// <summary>
        /// With the bare body style the parameter name plays no part in the JSON; the body is the
        /// serialized PartnerAddress itself.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PartnerAddressService/Save", ResponseFormat = WebMessageFormat.Json)]
        PartnerAddressServiceResponse SavePartnerAddress(
            PartnerAddress PartnerAddress);
    }
}
