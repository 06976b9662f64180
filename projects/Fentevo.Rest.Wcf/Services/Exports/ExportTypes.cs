/*
 * Defines the XML request and response of the export service. A request picks the export type, the
 * file format and the user export type as attributes. It also carries the date range as fromdate
 * and todate, a flag asking for predicted work time, and the users as repeated userid elements.
 * The response carries the generated file's name and URL, and declares StatusGenerateFailed (-1)
 * for a failed generation.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Fentevo.FentevoLib.Logger;

using System.Xml.Serialization;
using System.Xml;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using Fentevo.Rest.Services;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Services.Users;

using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;

using Fentevo.Application.Exports;

namespace Fentevo.Rest.Services.Exports
{
     
     #region Request/Response

     [XmlRoot("exports_request")]
     public class ExportServiceRequest
     {
          /// <summary>
          /// Type of export
          /// </summary>
          [XmlAttribute("exporttype")]
          public DataExport.ExportType ExportType { get; set; }

          /// <summary>
          /// Format of the export file
          /// </summary>
          [XmlAttribute("exportformat")]
          public DataExport.ExportFormat ExportFormat { get; set; }

          /// <summary>
          /// Chooses the kind of user export, serialised as the userexporttype attribute next to
          /// the export type and format.
          /// </summary>
          [XmlAttribute("userexporttype")]
          public DataExport.UserExportType UserExportType { get; set; }

          /// <summary>
          /// From date
          /// </summary>
          [XmlElement("fromdate")]
          public DateTime FromDate { get; set; }

          /// <summary>
          /// To date
          /// </summary>
          [XmlElement("todate")]
          public DateTime ToDate { get; set; }

          /// <summary>
          /// Should work time be generated
          /// </summary>
          [XmlElement("predictworktime")]
          public Boolean PredictWorktime { get; set; }

          /// <summary>
          /// List of user id's to extract
          /// </summary>
          [XmlElement("userid")] 
          public List<Int32> UserIds { get; set; }
     }

     [XmlRoot("exports_response")]
     public class ExportServiceResponse : ServiceResponseBase
     {
          /// <summary>
          /// The constructor sets nothing, so Status and Message keep the values
          /// ServiceResponseBase gives them. The other responses in this document set 0 and
          /// "Success" themselves.
          /// </summary>
          public ExportServiceResponse()
          {
          }

          [XmlElement("filename")]
          public string Filename { get; set; }

          [XmlElement("url")]
          public string url { get; set; }

          /// <summary>
          /// Status code this response declares for an export whose file could not be generated.
          /// </summary>
          public const int StatusGenerateFailed = -1;
     }

     #endregion
}
