using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Application.TA.DataTypes
{
    /// <summary>
    /// Leave, used, old and previous balances are each kept as a day count plus a minute remainder
    /// and combined through LeaveDayHours; only the parts are settable.
    /// </summary>
    [XmlRoot("useryeardata")]
    public class UserYearData
    {
        /// <summary>
        /// Readonly and set only by the three-argument constructor, so an instance made by the
        /// parameterless constructor (as XmlSerializer does) has zero here and every combined total
        /// reduces to its minutes part alone.
        /// </summary>
        private readonly int LeaveDayHours;

        #region Constructors

        /// <summary>
        /// Limits start at -1 and negative plus is allowed by default; a caller that needs real
        /// limits must overwrite these after construction.
        /// </summary>
        public UserYearData()
        {
            MaxMonthlyTransfer = -1;
            MaxTransfer = -1;
            CanNegativePlus = true;
            EnableSaldoTransferCut = false;
            MaxOvertime = -1;
            MaxStimulation = -1;
        }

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

        #endregion Constructors

        #region Properties

        /// <summary>
        ///     Year
        /// </summary>
        [XmlAttribute("year")]
        public int Year { get; set; }

        /// <summary>
        ///     User id
        /// </summary>
        [XmlAttribute("userid")]
        public int UserId { get; set; }

        /// <summary>
        ///     leve in minutes
        /// </summary>
        [XmlElement("leave")]
        public int Leave => LeaveDays * LeaveDayHours + LeaveMinutes;

        /// <summary>
        ///     leave in days
        /// </summary>
        [XmlElement("leavedays")]
        public int LeaveDays { get; set; }

        /// <summary>
        ///     leave in minutes.
        /// </summary>
        [XmlElement]
        public int LeaveMinutes { get; set; }

        /// <summary>
        ///     used leve in minutes
        /// </summary>
        [XmlElement("usedleave")]
        public int UsedLeave => UsedLeaveDays * LeaveDayHours + UsedLeaveMinutes;

        /// <summary>
        ///     used leave in days
        /// </summary>
        [XmlElement("usedleavedays")]
        public int UsedLeaveDays { get; set; }

        /// <summary>
        ///     used leave in minutes
        /// </summary>
        [XmlElement]
        public int UsedLeaveMinutes { get; set; }

        /// <summary>
        ///     old leve in minutes
        /// </summary>
        [XmlElement("oldleave")]
        public int OldLeave => OldLeaveDays * LeaveDayHours + OldLeaveMinutes;

        /// <summary>
        ///     old leave in days
        /// </summary>
        [XmlElement("oldleavedays")]
        public int OldLeaveDays { get; set; }

        /// <summary>
        ///     old leave in minutes
        /// </summary>
        [XmlElement]
        public int OldLeaveMinutes { get; set; }

        /// <summary>
        ///     used old leve in minutes
        /// </summary>
        [XmlElement("usedoldleave")]
        public int UsedOldLeave => UsedOldLeaveDays * LeaveDayHours + UsedOldLeaveMinutes;

        /// <summary>
        ///     used old leave in days
        /// </summary>
        [XmlElement("usedoldleavedays")]
        public int UsedOldLeaveDays { get; set; }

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
        ///     Total leav
        /// </summary>
        [XmlElement("totalleave")]
        public int TotalLeave => TotalLeaveDays * LeaveDayHours + TotalLeaveMinutes;

        /// <summary>
        ///     total leave days
        /// </summary>
        [XmlElement("totalleavedays")]
        public int TotalLeaveDays { get; set; }

        /// <summary>
        ///     total leave minutes
        /// </summary>
        [XmlElement]
        public int TotalLeaveMinutes { get; set; }

        /// <summary>
        ///     total saldo (leave + saldo transfer ...)
        /// </summary>
        [XmlElement("totalsaldo")]
        public int TotalSaldo { get; set; }

        /// <summary>
        /// Written as an element named after the property, since no name is given.
        /// </summary>
        [XmlElement]
        public int ComparativeSaldo { get; set; }

        /// <summary>
        ///     max monthly transfer hours
        /// </summary>
        [XmlElement]
        public int MaxMonthlyTransferHours { get; set; }

        /// <summary>
        ///     max monthly transfer min
        /// </summary>
        [XmlElement]
        public int MaxMonthlyTransfer { get; set; }

        /// <summary>
        ///     max transfer in hours
        /// </summary>
        [XmlElement("maxtransferhours")]
        public int MaxTransferHours { get; set; }

        /// <summary>
        ///     max transfer in min
        /// </summary>
        [XmlElement("maxtransfer")]
        public int MaxTransfer { get; set; }

        /// <summary>
        /// Defaults to true in the parameterless constructor.
        /// </summary>
        [XmlElement("cannegativeplus")]
        public bool CanNegativePlus { get; set; }

        /// <summary>
        /// Serialized as an XML attribute, unlike the neighbouring limits, which are elements.
        /// </summary>
        [XmlAttribute]
        public bool EnableSaldoTransferCut { get; set; }

        /// <summary>
        ///     max overtime in hours
        /// </summary>
        [XmlElement("maxovertime")]
        public int MaxOvertime { get; set; }

        /// <summary>
        ///     max stimulation in hours
        /// </summary>
        [XmlElement("maxstimulation")]
        public int MaxStimulation { get; set; }

        /// <summary>
        ///     whether or not to allow old leave after valdity expires. 
        /// false - old leave becomes expired immidiatly after validity expires;  true - old leave becomes exipired at the and of validity year
        /// </summary>
        [XmlElement]
        public bool AllowOldLeaveAfterValidityExpires { get; set; }

        /// <summary>
        ///     Approval date. Data that was entered to database by administrator/manager
        /// </summary>
        [XmlElement("approvalDate")]
        public System.DateTime ApprovalDate { get; set; }

        /// <summary>
        ///     Id of administrator that changed salda/leave data
        /// </summary>
        [XmlElement("approvedbyadminid")]
        public int ApprovedByAdminId { get; set; }

        /// <summary>
        ///     Id of user that changed salda/leave data
        /// </summary>
        [XmlElement("approvedbyuserid")]
        public int ApprovedByUserId { get; set; }

        /// <summary>
        /// Read-only in effect: the empty setter lets XmlSerializer accept the property but drops
        /// any value given, and the getter always recomputes it.
        /// </summary>
        [XmlElement("approvedbyuser")]
        public string ApprovedByUser
        {
            get
            {
                // The administrator id wins when both ids are positive; the user id is consulted
                // only when the administrator id is zero or negative.
                if (ApprovedByAdminId > 0)
                {
                    // Looks the record up on every read, so serializing many records issues one
                    // lookup each.
                    var adm = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.Administrator>.GetOneByPropertyIfSet("Id", ApprovedByAdminId);
                    // An id that matches no record gives an empty string rather than null.
                    if (adm == null) return ""; else return (adm.Lastname + " " + adm.Name);
                }
                else if (ApprovedByUserId > 0)
                {
                    var usr = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.User>.GetOneByPropertyIfSet("Id", ApprovedByUserId);
                    if (usr == null) return ""; else return usr.LastAndFirstName;
                }
                else
                {
                    // No approver set, so an empty string is returned.
                    return "";
                }
            }
            set { }
        }

        #endregion Properties
    }
}
