/*
 * XML reply listing present statuses as repeated tapresentstatus elements, with -1 as the Status
 * for insufficient rights; the empty constructor leaves Status and Message as the base class sets
 * them.
 */
using Fentevo.FentevoLib;
using Fentevo.Models;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Application.TA.DataTypes;


namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    [XmlRoot("tapresentmonitor_response")]
    public class TAPresentMonitorResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        public const int InsufficientRights = -1;
        [XmlElement("tapresentstatus")]
        public List<TAPresentMonitorItem> PresentStatuses { get; set; }


        public TAPresentMonitorResponse() { }

    }
}
