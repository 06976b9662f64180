/*
 * Holds one person's row for a presence monitor: identity, department, presence and remote-work
 * flags, the last recorded interval and a day statistic. Every property carries XmlAttribute, so
 * XmlSerializer writes the whole item as a single element with attributes and no child elements.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    public class TAPresentMonitorItem
    {
        [XmlAttribute("userid")]
        [DataMember]
        public int UserId { get; set; }

        [XmlAttribute("lastname")]
        [DataMember]
        public string Lastname { get; set; }

        /// <summary>
        /// The first name is written under the attribute "name", not "firstname", so XML readers
        /// must look it up by that key.
        /// </summary>
        [XmlAttribute("name")]
        [DataMember]
        public string Firstname { get; set; }

        [XmlAttribute("departmentid")]
        [DataMember]
        public int DepartmentId { get; set; }

        /// <summary>
        /// The department name is serialized as "departmentGroupName".
        /// </summary>
        [XmlAttribute("departmentGroupName")]
        [DataMember]
        public string DepartmentName { get; set; }

        [XmlAttribute("ispresent")]
        [DataMember]
        public bool IsPresent { get; set; }

        [XmlAttribute("isinhouse")]
        [DataMember]
        public bool IsInHouse { get; set; }

        /// <summary>
        /// With no name given, XmlSerializer uses the property name, so this attribute appears as
        /// mixed-case "IsRemoteWork", unlike the lowercase names around it.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        public bool IsRemoteWork { get; set; }

        [XmlAttribute("lastintervaltime")]
        [DataMember]
        public DateTime LastIntervalTime { get; set; }

        [XmlAttribute("lastintervalname")]
        [DataMember]
        public string LastIntervalName { get; set; }

        [XmlAttribute("daystatisticname")]
        [DataMember]
        public string DayStatisticName { get; set; }

        [XmlAttribute("daystatisticiconurl")]
        [DataMember]
        public string DayStatisticIconUrl { get; set; }
    }
}
