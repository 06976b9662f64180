using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.ControllerFunctions
{
    #region IControllerFunctionsService

    /// <summary>
    /// Definers the contract for request/response services, who manage CONTROLLER FUNCTIONS.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface IControllerFunctionsService
    {
        /// <summary>
        /// Returns all the FUNCTIONS of the CONTROLLER.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/controllerfunctions/getallcontrollerfunctions",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ControllerFunctionsServiceResponse GetAllControllerFunctions(ControllerFunctionsServiceRequest request);
    }
    #endregion
}
