using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Application.TA.DataTypes
{
    /// <summary>
    /// Leave, used, old and previous balances are each kept as a day count plus a minute remainder
    /// and combined through LeaveDayHours; only the parts are settable.
    /// </summary>
    public partial class UserYearData
    {
        /// <summary>
        /// Readonly and set only by the three-argument constructor, so an instance made by the
        /// parameterless constructor (as XmlSerializer does) has zero here and every combined total
        /// reduces to its minutes part alone.
        /// </summary>
        private readonly int LeaveDayHours;

        /// <summary>
        /// Chains to the parameterless constructor first so the default limits are set before the
        /// identity fields.
        /// </summary>
        public UserYearData(int userId, int year, int leaveDayHours)
            : this()
        {
            // Example: with leaveDayHours 480, LeaveDays 2 and LeaveMinutes 30, Leave is 2 * 480 +
            // 30 = 990.
            UserId = userId;
            Year = year;
            LeaveDayHours = leaveDayHours;
        }

        /// <summary>
        ///     leave in minutes.
        /// </summary>
        [XmlElement]
        public int LeaveMinutes { get; set; }

        /// <summary>
        ///     used leave in minutes
        /// </summary>
        [XmlElement]
        public int UsedLeaveMinutes { get; set; }

        /// <summary>
        ///     old leave in minutes
        /// </summary>
        [XmlElement]
        public int OldLeaveMinutes { get; set; }

        /// <summary>
        ///     used old leave in minutes
        /// </summary>
        [XmlElement]
        public int UsedOldLeaveMinutes { get; set; }

        /// <summary>
        ///     previous leave in minutes
        /// </summary>
        [XmlElement]
        public int PreviousLeave => PreviousLeaveDays * LeaveDayHours + PreviousLeaveMinutes;

        /// <summary>
        ///     previous leave in days
        /// </summary>
        [XmlElement]
        public int PreviousLeaveDays { get; set; }

        /// <summary>
        ///     previous leave in minutes
        /// </summary>
        [XmlElement]
        public int PreviousLeaveMinutes { get; set; }

        /// <summary>
        ///     used previous leve in minutes
        /// </summary>
        [XmlElement]
        public int UsedPreviousLeave => UsedPreviousLeaveDays * LeaveDayHours + UsedPreviousLeaveMinutes;

        /// <summary>
        ///     used previous leave in days
        /// </summary>
        [XmlElement]
        public int UsedPreviousLeaveDays { get; set; }

        /// <summary>
        ///     used previous leave in minutes
        /// </summary>
        [XmlElement]
        public int UsedPreviousLeaveMinutes { get; set; }

        /// <summary>
        ///     total leave minutes
        /// </summary>
        [XmlElement]
        public int TotalLeaveMinutes { get; set; }

        /// <summary>
        /// Serialized as an XML attribute, unlike the neighbouring limits, which are elements.
        /// </summary>
        [XmlAttribute]
        public bool EnableSaldoTransferCut { get; set; }

    }
}
