/*
 * Declares the WCF REST contract for custom reports. It covers adding, updating, deleting and
 * fetching report generators, and downloading a template, as POST routes under /ta/customreport/.
 * All of them take CustomReportServiceRequest. Every route returns a serialized XML response
 * except the template route, which returns a raw stream.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Runtime.Serialization.Json;
using System.Web;

namespace Fentevo.Rest.Services.TA.CustumReport
{
    [ServiceContract]
    internal interface ICustomReportService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/customreport/add")]
        CustomReportServiceResponse AddReportGenerator(CustomReportServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/customreport/delete")]
        CustomReportServiceResponse DeleteReportGenerator(CustomReportServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/customreport/update")]
        CustomReportServiceResponse UpdateReportGenerator(CustomReportServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/customreport/get")]
        CustomReportServiceResponse GetCustomReport(CustomReportServiceRequest request);

        /// <summary>
        /// Takes a request even though it lists all custom reports, so callers must still post a
        /// body.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/customreport/getall")]
        CustomReportServiceResponse GetAllCustomReport(CustomReportServiceRequest request);


        /// <summary>
        /// The Stream return is written to the HTTP body as it stands, and XmlSerializerFormat has
        /// no effect on it.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/customreport/gettemplate")]
        Stream GetCustomReportTemplate(CustomReportServiceRequest request);
    }
}
