/*
 * Declares a single POST route, /ta/export/generate, that reads an ExportServiceRequest and
 * returns an ExportServiceResponse through XmlSerializer, leaving formats and body style to the
 * endpoint defaults.
 */
using System;
using System.ServiceModel;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Exports
{
    [ServiceContract]
    internal interface IExportService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/ta/export/generate")]
        ExportServiceResponse GenerateExport(ExportServiceRequest request);
    }
}
