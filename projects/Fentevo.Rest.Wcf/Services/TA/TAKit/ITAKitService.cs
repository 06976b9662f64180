/*
 * A WCF REST contract under /takit/ that reads and updates settings. Its XML bodies are handled by
 * XmlSerializer, and only the update operation takes a request body.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.TA.TAKit
{
    [ServiceContract]
    internal interface ITAKitService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/takit/updatesettings")]
        TAKitServiceResponse UpdateSettings(TAKitSettingsRequest request);

        /// <summary>
        /// Has no parameters, so the POST carries no body, and the settings come back in
        /// TAKitServiceResponse.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/takit/getsettings")]
        TAKitServiceResponse GetSettings();
    }
}
