using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Conditions
{
    #region IConditionsService
    
    /// <summary>
    /// Definers the contract for request/response services, who manage CONDITIONS.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface IConditionsService
    {
        /// <summary>
        /// Returns all the CONDITIONS.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/conditions/all", 
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ConditionsServiceResponse GetConditions();

        /// <summary>
        /// Adds a CONDITION.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/conditions/add",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ConditionsServiceResponse AddCondition(ConditionsServiceRequest request);

        /// <summary>
        /// Deletes a CONDITION.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/conditions/delete",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ConditionsServiceResponse DeleteCondition(ConditionsServiceRequest request);

        /// <summary>
        /// Updates a CONDITION.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/conditions/update",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        ConditionsServiceResponse UpdateCondition(ConditionsServiceRequest request);
    }

    #endregion
}
