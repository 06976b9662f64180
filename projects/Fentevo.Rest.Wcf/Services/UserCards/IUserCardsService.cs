/*
 * Declares JSON-over-HTTP card operations. Two take a UserCardsServiceRequest body and return
 * UserCardsServiceResponse, and one returns a bare string.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.UserCards
{
    [ServiceContract]
    interface IUserCardsService
    {
        /// <summary>
        /// RequestFormat Json means clients must send the request body as JSON rather than the XML
        /// default.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/UserCards/SetUserMobileCard", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        UserCardsServiceResponse SetUserMobileCard(UserCardsServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/UserCards/SetEncryptedUserCard", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        UserCardsServiceResponse SetEncryptedUserCard(UserCardsServiceRequest request);

        /// <summary>
        /// Takes no request body, and the returned string is written out as a JSON string value.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/UserCards/GetUnusedCardNumber", ResponseFormat = WebMessageFormat.Json)]
        string GetUnusedCardNumber();
    }
}
