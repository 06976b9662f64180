/*
 * Declares the import endpoints. One is an XML-serialized POST that takes a request object. The
 * other two read a raw document from the request body, take the date from the ForDate query value
 * and answer in JSON.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Imports
{
    [ServiceContract]
    interface IImportService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/import/generate")]
        ImportServiceResponse GenerateImport(ImportServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/Import/ImportTADataDocument?ForDate={forDate}", ResponseFormat = WebMessageFormat.Json)]
        ImportServiceResponse ImportTADataDocument(Stream stream, DateTime forDate);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/Import/ImportTALeaveDocument?ForDate={forDate}", ResponseFormat = WebMessageFormat.Json)]
        ImportServiceResponse ImportTALeaveDocument(Stream stream, DateTime forDate);
    }
}
