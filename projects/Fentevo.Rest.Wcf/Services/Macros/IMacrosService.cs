/*
 * Declares the macro endpoints for listing, adding, deleting and updating macros, and for
 * attaching them to or detaching them from a controller. Each is a POST that sets XML for both
 * request and response with a bare body style. The XmlSerializer-serialized MacrosServiceRequest
 * is therefore the whole body, not wrapped in an element named after the parameter.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Macros
{
    [ServiceContract]
    interface IMacrosService
    {
        /// <summary>
        /// Listing takes no parameter. It returns the same MacrosServiceResponse type the write
        /// operations return.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/macros/all",
        ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare,
        RequestFormat = WebMessageFormat.Xml)]
        MacrosServiceResponse GetMacros();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/macros/add",
        ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare,
        RequestFormat = WebMessageFormat.Xml)]
        MacrosServiceResponse AddMacro(MacrosServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/macros/delete",
        ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare,
        RequestFormat = WebMessageFormat.Xml)]
        MacrosServiceResponse DeleteMacro(MacrosServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/macros/update",
        ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare,
        RequestFormat = WebMessageFormat.Xml)]
        MacrosServiceResponse UpdateMacro(MacrosServiceRequest request);

        /// <summary>
        /// Attaching and detaching use the same MacrosServiceRequest as the other operations. The
        /// macro and the controller must both travel inside that single request object.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/macros/addtocontroller",
        ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare,
        RequestFormat = WebMessageFormat.Xml)]
        MacrosServiceResponse AddMacroToController(MacrosServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/macros/removefromcontroller",
        ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare,
        RequestFormat = WebMessageFormat.Xml)]
        MacrosServiceResponse RemoveMacroFromController(MacrosServiceRequest request);
    }
}
