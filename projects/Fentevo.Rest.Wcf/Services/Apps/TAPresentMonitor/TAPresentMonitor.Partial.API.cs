/*
 * Declares the payloads for the presence monitor. The XML request filters by company, department,
 * subunit and the present and in-house flags, and the XML response lists presence items. The JSON
 * paged response carries record counts, present and in-house counts and an item array. Its item
 * getter rewrites unset interval times to UTC-kind values before each read.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    #region  Service requests and responses

    [DataContract]
    public class TAPresentMonitorJsonPagedResponse : ServiceResponseBase
    {
        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public int sEcho { get; set; }

        [DataMember]
        public int iPresent { get; set; }

        [DataMember]
        public int iInHouse { get; set; }

        [DataMember]
        public TAPresentMonitorItem[] aaData
        {
            get
            {
                // A default DateTime.MinValue has unspecified kind. ToUniversalTime turns it into
                // a UTC-kind value, so the JSON serializer does not shift it below the minimum in
                // zones east of UTC. The items are changed in place on every read.
                foreach (TAPresentMonitorItem presence in this.presences)
                {
                    if (presence.LastIntervalTime == System.DateTime.MinValue)
                        presence.LastIntervalTime = System.DateTime.MinValue.ToUniversalTime();
                }
                return this.presences;
            }
            set { this.presences = value; }
        }
    
        /// <summary>
        /// Starts empty, so the getter's loop runs over nothing when no items are set.
        /// </summary>
        TAPresentMonitorItem[] presences = new TAPresentMonitorItem[0];
    }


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

    [XmlRoot("tapresentmonitor_response")]
    public class TAPresentMonitorResponse : ServiceResponseBase
    {
        public const int InsufficientRights = -1;

        [XmlElement("tapresentstatus")]
        public List<TAPresentMonitorItem> PresentStatuses { get; set; }
    }
        #endregion
}
