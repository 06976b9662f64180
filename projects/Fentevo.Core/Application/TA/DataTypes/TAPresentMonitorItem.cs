/*
 * A flat record of one user's presence state, with an explicit XML attribute name and a
 * data-member mark on most properties. Several XML names differ from the property names: Firstname
 * is written as name and DepartmentName as departmentGroupName. IsRemoteWork has no name given, so
 * it is written under its property name, and renaming it changes the XML.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    public class TAPresentMonitorItem
    {
        [XmlAttribute("userid"), DataMember]
        public int UserId { get; set; }

        [XmlAttribute("lastname"), DataMember]
        public string Lastname { get; set; }

        [XmlAttribute("name"), DataMember]
        public string Firstname { get; set; }

        [XmlAttribute("departmentid"), DataMember]
        public int DepartmentId { get; set; }

        [XmlAttribute("departmentGroupName"), DataMember]
        public string DepartmentName { get; set; }

        [XmlAttribute("ispresent"), DataMember]
        public bool IsPresent { get; set; }

        [XmlAttribute("isinhouse"), DataMember]
        public bool IsInHouse { get; set; }
        [XmlAttribute, DataMember]
        public bool IsRemoteWork { get; set; }


        /// <summary>
        /// Written as an xs:dateTime attribute; if it is never set it appears as DateTime.MinValue.
        /// </summary>
        [XmlAttribute("lastintervaltime"), DataMember]
        public DateTime LastIntervalTime { get; set; }
        [XmlAttribute("lastintervalname"), DataMember]
        public string LastIntervalName { get; set; }
        [XmlAttribute("daystatisticname"), DataMember]
        public string DayStatisticName { get; set; }
        [XmlAttribute("daystatisticiconurl"), DataMember]
        public string DayStatisticIconUrl { get; set; }
    }
}
