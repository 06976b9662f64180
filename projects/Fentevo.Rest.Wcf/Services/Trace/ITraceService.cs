/*
 * Declares the HTTP endpoints for trace data. Four lookup operations return TraceServiceResponse
 * as XML. GetTrace instead returns a DatatablesJsonResponse serialized as JSON.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Trace
{
    [ServiceContract]
    public interface ITraceService
    {
        /// <summary>
        /// XmlSerializerFormat makes WCF use XmlSerializer for this operation, and since no
        /// ResponseFormat is set, WebInvoke replies in XML.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/trace/gettraceactiontypes")]
        TraceServiceResponse GetTraceActionTypes();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/trace/getobjecttypes")]
        TraceServiceResponse GetObjectTypes();

        /// <summary>
        /// Only GetObjects and GetTrace read a request body, which is the serialized
        /// TraceServiceRequest.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/trace/getobjects")]
        TraceServiceResponse GetObjects(TraceServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/trace/getservices")]
        TraceServiceResponse GetServices();

        /// <summary>
        /// Without XmlSerializerFormat this operation uses the default data contract serializer,
        /// and ResponseFormat makes the reply JSON.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Trace/GetTrace", ResponseFormat = WebMessageFormat.Json)]
        DatatablesJsonResponse GetTrace(TraceServiceRequest request);
    }

}
