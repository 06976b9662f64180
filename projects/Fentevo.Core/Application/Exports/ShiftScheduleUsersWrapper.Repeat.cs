/*
 * XML envelope for ShiftScheduleUser records: a ShiftScheduleUsers root with one shiftscheduleuser
 * element per item directly beneath it. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("ShiftScheduleUsers")]
    public class ShiftScheduleUsersWrapper
    {
        public ShiftScheduleUsersWrapper()
        {
            listShiftScheduleUsers = new List<ShiftScheduleUser>();
        }

        [XmlElement("shiftscheduleuser")]
        public List<ShiftScheduleUser> listShiftScheduleUsers { get; set; }
    }
}
