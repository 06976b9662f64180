/*
 * Declares a WCF service contract for macro operations, exposed as web endpoints that all use POST
 * with JSON in and out. Every operation returns a MacrosServiceResponse, and all but GetMacros
 * take one MacrosServiceRequest.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Macros
{
    /// <summary>
    /// The contract namespace comes from a shared constant, and with no access modifier the
    /// interface is internal to its assembly.
    /// </summary>
    [ServiceContract(Namespace = ServiceUtilsMethods.FentevoRestNamespace)]
    interface IMacrosService
    {
        //Macro Rest interface methods
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.JsonFormat, ResponseFormat = WebMessageFormat.JsonFormat, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MacrosServiceResponse GetMacros();
        /// <summary>
        /// WrappedRequest means the JSON body wraps the argument under its parameter name, as in
        /// {"request": {...}}, so renaming the parameter changes the expected body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.JsonFormat, ResponseFormat = WebMessageFormat.JsonFormat, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MacrosServiceResponse AddMacro(MacrosServiceRequest request);
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.JsonFormat, ResponseFormat = WebMessageFormat.JsonFormat, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MacrosServiceResponse UpdateMacro(MacrosServiceRequest request);
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.JsonFormat, ResponseFormat = WebMessageFormat.JsonFormat, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MacrosServiceResponse DeleteMacro(MacrosServiceRequest request); 
        /// <summary>
        /// Controller linking reuses the same request type as the create, update and delete calls.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.JsonFormat, ResponseFormat = WebMessageFormat.JsonFormat, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MacrosServiceResponse AddMacroToController(MacrosServiceRequest request);
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.JsonFormat, ResponseFormat = WebMessageFormat.JsonFormat, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        MacrosServiceResponse RemoveMacroFromController(MacrosServiceRequest request);
    }
}
