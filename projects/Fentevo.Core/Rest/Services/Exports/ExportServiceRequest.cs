/*
 * Export request with type, format and user export type as attributes, and a from date, to date,
 * worktime prediction flag and user ids as elements.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Exports
{
    [XmlRoot("exports_request")]
    public class ExportServiceRequest
    {
        [XmlAttribute("exporttype")]
        public FentevoLib.Definitions.ExportType ExportType { get; set; }

        [XmlAttribute("exportformat")]
        public FentevoLib.Definitions.ExportFormat ExportFormat { get; set; }

        [XmlAttribute("userexporttype")]
        public FentevoLib.Definitions.UserExportType UserExportType { get; set; }

        [XmlElement("fromdate")]
        public DateTime FromDate { get; set; }

        [XmlElement("todate")]
        public DateTime ToDate { get; set; }

        [XmlElement("predictworktime")]
        public bool PredictWorktime { get; set; }

        /// <summary>
        /// Each id becomes its own userid element, repeated with no wrapper.
        /// </summary>
        [XmlElement("userid")]
        public List<int> UserIds { get; set; }
    }
}
