/*
 * Adds previous-leave counters and a list of daily sum periods to UserAttendanceData, plus a
 * static icon folder path.
 */
using System;
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Application.TA;
using Fentevo.Domain.TA;

namespace Fentevo.Application.TA.DataTypes
{
    public partial class UserAttendanceData
    {
        /// <summary>
        /// The static field is shared by every instance and is not written by XmlSerializer, which
        /// skips static members.
        /// </summary>
        public static string statisticIconsFolder;


        [XmlElement]
        public int PeriodPreviousLeaveCount { get; set; }


        [XmlElement]
        public int PeriodPreviousLeave { get; set; }

        [XmlArray]
        public List<Fentevo.Domain.TA.TADailySumPeriod> TADailySumPeriods { get; set; }
    }
}
