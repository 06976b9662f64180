/*
 * XML envelope for ShiftSchedule records: a ShiftSchedules root with one shiftschedule element per
 * item and no inner list element. The list starts empty.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("ShiftSchedules")]
    public class ShiftSchedulesWrapper
    {
        public ShiftSchedulesWrapper()
        {
            listShiftSchedules = new List<ShiftSchedule>();
        }

        [XmlElement("shiftschedule")]
        public List<ShiftSchedule> listShiftSchedules { get; set; }
    }
}
