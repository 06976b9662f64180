/*
 * XML filter for the present monitor, sending company, department and subunit ids and two flags as
 * attributes; a missing attribute is read as 0 or false.
 */
using System.Xml.Serialization;
using Fentevo.FentevoLib;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
  [XmlRoot("tapresentmonitor_request")]
    public class TAPresentMonitorRequest
    {
        public TAPresentMonitorRequest() { }
        
        [XmlAttribute("companyid")]
        public int CompanyId { get; set; }

        [XmlAttribute("departmentid")]
        public int DepartmentId { get; set; }

        [XmlAttribute("subunitid")]
        public int SubunitId { get; set; }

        [XmlAttribute("ispresent")]
        public bool IsPresent { get; set; }

        [XmlAttribute("isinhouse")]
        public bool IsInHouse { get; set; }
  }
}
