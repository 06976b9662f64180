/*
 * Declares the WCF REST contract for saldo transfer requests. It covers adding, cancelling,
 * listing, looking up, checking the status of and processing a request. Every route is a POST
 * under /access/saldotransferrequests/ and explicitly uses XML in both directions through
 * XmlSerializer. The body style is Bare, so the posted XML root is the request object itself, not
 * an element named after the operation. All six operations share one request type and one response
 * type, so the route alone decides what runs.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Application.Services;
using Fentevo.FentevoLibEX;

namespace Fentevo.Rest.Services.SaldoTransferRequests
{
    [ServiceContract]
    internal interface ISaldoTransferRequestService
    {
        /// <summary>
        /// With Bare style, the request document's root must match how XmlSerializer names
        /// SaldoTransferRequestRequest, and the response root is the response type itself.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/saldotransferrequests/add", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        SaldoTransferRequestResponse AddSaldoTransferRequest(SaldoTransferRequestRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/saldotransferrequests/cancel", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        SaldoTransferRequestResponse CancelSaldoTransferRequest(SaldoTransferRequestRequest request);

        /// <summary>
        /// Both getall and get take the same request type. Which fields each route reads depends on
        /// the route, not on the contract.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/saldotransferrequests/getall", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        SaldoTransferRequestResponse GetAllSaldoTransferRequest(SaldoTransferRequestRequest request);
    
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/saldotransferrequests/get", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        SaldoTransferRequestResponse GetSaldoTransferRequests(SaldoTransferRequestRequest request);
    
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/saldotransferrequests/status", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        SaldoTransferRequestResponse GetSaldoTransferRequestStatus(SaldoTransferRequestRequest request);
    
        /// <summary>
        /// Processing goes through the same request and response pair as every other operation
        /// here.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/saldotransferrequests/process", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        SaldoTransferRequestResponse ProcessSaldoTransferRequest(SaldoTransferRequestRequest request);
    }
}
