/*
 * Declares the WCF REST contract for reports. It covers fetching and generating standard,
 * time-attendance, absence and custom reports, storing and running SQL-defined reports, keeping
 * scheduled automatic reports, and mailing reports. Every operation is a POST, and
 * XmlSerializerFormat applies to all of them. No operation sets a ResponseFormat, so responses
 * default to XML, except the Stream-returning routes, which write their bytes straight to the HTTP
 * body. Several request and response types are reused across groups, so changing one of them
 * changes the wire format of every route that uses it.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.FentevoLib;
using Fentevo.FentevoLibEX;
using Fentevo.Models;

namespace Fentevo.Rest.Services.Reports
{
    [ServiceContract]
    internal interface IReportService
    {
        /// <summary>
        /// A Stream return skips serialization entirely, so XmlSerializerFormat has no effect on
        /// this response body. Unless a content type is set through WebOperationContext, WCF labels
        /// the body application/octet-stream.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/reports/get")]
        Stream GetReport(ReportServiceRequest request);
        
        
        /// <summary>
        /// A Task return makes this a task-based asynchronous operation. The operation is still
        /// named GenerateReport, and the HTTP reply is sent only once the task completes.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/reports/generate")]
        Task<ReportServiceResponse> GenerateReport(ReportServiceRequest request);

        /// <summary>
        /// Unlike its neighbours, this route lives under /addon/ and takes
        /// AddonAbsenceReportRequest, yet it answers with the shared ReportServiceResponse.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addon/tauserstats/generatereport")]
        ReportServiceResponse GenerateAbsenceReport(AddonAbsenceReportRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/reports/generate")]
        Task<ReportServiceResponse> GenerateTAReport(ReportServiceRequest request);

        /// <summary>
        /// The SQL-report routes share SQLReportRequest. Saving, deleting and listing return
        /// SQLReportResponse, but executing returns ReportServiceResponse, the same shape as the
        /// other report generators.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/savesqlreport")]
        SQLReportResponse SaveSqlReport(SQLReportRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/deletesqlreport")]
        SQLReportResponse DeleteSqlReport(SQLReportRequest request);


        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/executesqlreport")]
        ReportServiceResponse ExecuteSqlReport(SQLReportRequest request);


        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/getsqlreports")]
        SQLReportResponse GetSqlReports(SQLReportRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/reports/generatecustom")]
        Task<ReportServiceResponse> GenerateCustomReport(ReportServiceRequest request);

        /// <summary>
        /// Takes the general report request but returns its own response type,
        /// ReportServiceKeyManagerResponse.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/getkeymanagerdata")]
        Task<ReportServiceKeyManagerResponse> GetKeyManagerData(ReportServiceRequest request);

        /// <summary>
        /// Saving, getting and deleting automatic reports all take AutoReportServiceRequest. The
        /// route alone picks the action.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/automaticreport/save")]
        ReportServiceResponse SaveAutomaticReport(AutoReportServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/automaticreport/get")]
        ReportServiceResponse GetAutomaticReport(AutoReportServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/automaticreport/delete")]
        ReportServiceResponse DeleteAutomaticReport(AutoReportServiceRequest request);


        /// <summary>
        /// Takes no parameter, so the route is called with an empty body.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/automaticreport/getall")]
        ReportServiceResponse GetAllAutomaticReports();

        /// <summary>
        /// Takes the same request as GetReportStream below. This route returns the result as a
        /// serialized XML response, while that route returns raw bytes.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/getreportdata")]
        ReportServiceResponse GetReportData(ReportServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/getreportstream")]
        Stream GetReportStream(ReportServiceRequest request);

        /// <summary>
        /// Reached at /reports/mailer and takes the general report request.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/reports/mailer")]
        ReportServiceResponse MailIndividualReports(ReportServiceRequest request);
    }
}
