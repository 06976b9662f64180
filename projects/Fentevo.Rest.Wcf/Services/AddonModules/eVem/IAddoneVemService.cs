/*
 * Declares the JSON endpoints for the eVem addon: triggering an import, reading the last
 * synchronisation, uploading a document as a raw stream, listing documents and error documents,
 * fetching HTML, updating an error document, and reading trace data per document, as pages or by
 * trace id. Several routes differ from their method names, and callers depend on the route
 * strings.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace Fentevo.Rest.Services.AddonModules.eVem
{
    [ServiceContract]
    interface IAddoneVemService
    {
        /// <summary>
        /// Returns a Task, so WCF treats it as an asynchronous operation and sends the response
        /// when the task completes.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/EBol/Functions/TriggerImport",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json)]
        Task<eVemServiceResponse> TriggerImport(eVemServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addon/EBol/GetLastSynchronisation", ResponseFormat = WebMessageFormat.Json)]
        eVemServiceResponse GetEBolLastSynchronisation();

        /// <summary>
        /// userId is bound from the query string and stream receives the raw request body; for
        /// example, POST .../ImportEbolDocument?UserId=42 gives userId 42 with the file bytes in
        /// stream.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addon/EBol/ImportEbolDocument?UserId={userId}", ResponseFormat = WebMessageFormat.Json)]
        eVemServiceResponse ImportEbolDocument(Stream stream, int userId);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addon/EBol/GetEBolDocuments", ResponseFormat = WebMessageFormat.Json)]
        eVemServiceResponse GetEBolDocuments(eVemServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addon/EBol/GetEBolErrorDocuments", ResponseFormat = WebMessageFormat.Json)]
        eVemServiceResponse GeteBolErrorDocuments();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addon/Ebol/GetEBolHTML", ResponseFormat = WebMessageFormat.Json)]
        eVemServiceResponse GetEBolHTML(eVemServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addon/Ebol/UpdateErrorDocument", ResponseFormat = WebMessageFormat.Json)]
        eVemServiceResponse UpdateErrorDocumentStatus(eVemServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addon/Ebol/GetDocumentTrace", ResponseFormat = WebMessageFormat.Json)]
        eVemServiceResponse GetDocumentTrace(eVemServiceRequest request);

        /// <summary>
        /// WrappedRequest means the JSON body is an object whose members carry these parameter
        /// names, e.g.
        /// {"iDisplayStart":0,"iDisplayLength":25,"iColumns":5,"sEcho":1,"parameters":"..."}; the
        /// response stays unwrapped.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/Ebol/GetEBolTracePaged",
            ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        eVemServiceResponse GetEBolTracePaged(int iDisplayStart, int iDisplayLength, int iColumns, int sEcho, string parameters);

        /// <summary>
        /// Also wrapped, so even this single id travels as {"traceId":7} and not as a bare 7.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/Ebol/GetEBolTraceDetails",
            ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        eVemServiceResponse GetEBolTraceDetails(int traceId);
    }
}
