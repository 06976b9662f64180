/*
 * Holds a user's yearly leave balances, saldo, transfer limits and approval data, serialized under
 * useryeardata. The constructor sets the counters and flags to zero or false. ApprovedByUser is
 * derived on each read from whichever approver id is set, by looking the approver up in
 * FentevoObjectCollection.
 */
using System;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot("useryeardata")]
    public partial class UserYearData
    {
        /// <summary>
        /// Year is zero until set; UserId, the leave day counts and the other limits are not listed
        /// here and stay at their default of zero.
        /// </summary>
        public UserYearData()
        {
            Year = 0;

            Leave = 0;
            UsedLeave = 0;

            OldLeave = 0;
            UsedOldLeave = 0;

            TotalSaldo = 0;
            ComparativeSaldo = 0;

            MaxMonthlyTransferHours = 0;
            MaxTransferHours = 0;
            CanNegativePlus = false;

            AllowOldLeaveAfterValidityExpires = false;
        }

        [XmlAttribute("year")]
        public int Year { get; set; }

        [XmlAttribute("userid")]
        public int UserId { get; set; }

        [XmlElement("leave")]
        public int Leave { get; set; }

        [XmlElement("usedleave")]
        public int UsedLeave { get; set; }

        [XmlElement("oldleave")]
        public int OldLeave { get; set; }

        [XmlElement("totalleave")]
        public int TotalLeave { get; set; }

        [XmlElement("usedoldleave")]
        public int UsedOldLeave { get; set; }

        [XmlElement("leavedays")]
        public int LeaveDays { get; set; }

        [XmlElement("usedleavedays")]
        public int UsedLeaveDays { get; set; }

        [XmlElement("oldleavedays")]
        public int OldLeaveDays { get; set; }

        [XmlElement("usedoldleavedays")]
        public int UsedOldLeaveDays { get; set; }

        [XmlElement("totalleavedays")]
        public int TotalLeaveDays { get; set; }

        [XmlElement("totalsaldo")]
        public int TotalSaldo { get; set; }

        [XmlElement]
        public int ComparativeSaldo { get; set; }

        [XmlElement]
        public int MaxMonthlyTransferHours { get; set; }

        [XmlElement]
        public int MaxMonthlyTransfer { get; set; }

        [XmlElement("maxtransferhours")]
        public int MaxTransferHours { get; set; }

        [XmlElement("maxtransfer")]
        public int MaxTransfer { get; set; }

        [XmlElement("cannegativeplus")]
        public bool CanNegativePlus { get; set; }

        [XmlElement("maxovertime")]
        public int MaxOvertime { get; set; }

        [XmlElement("maxstimulation")]
        public int MaxStimulation { get; set; }

        [XmlElement]
        public bool AllowOldLeaveAfterValidityExpires { get; set; }

        /// <summary>
        /// Not set in the constructor, so it stays at DateTime.MinValue until assigned.
        /// </summary>
        [XmlElement("approvalDate")]
        public DateTime ApprovalDate { get; set; }

        [XmlElement("approvedbyadminid")]
        public int ApprovedByAdminId { get; set; }
        [XmlElement("approvedbyuserid")]
        public int ApprovedByUserId { get; set; }

        /// <summary>
        /// XmlSerializer writes only public read-write properties, so the empty setter lets this
        /// value be written out while any value read back from XML is discarded. The admin id takes
        /// precedence: with ApprovedByAdminId 3 and ApprovedByUserId 9, only administrator 3 is
        /// looked up, and if that lookup fails the result is an empty string even though a user id
        /// is set.
        /// </summary>
        [XmlElement("approvedbyuser")]
        public string ApprovedByUser
        {
            get
            {
                if (ApprovedByAdminId > 0)
                {
                    Administrator administrator = FentevoObjectCollection<Administrator>.GetOneByPropertyIfSet(nameof(Administrator.Id), ApprovedByAdminId);
                    if (administrator == null) return "";
                    // Formats the result as the last name, a space, then the administrator's Name.
                    return administrator.Lastname + " " + administrator.Name;
                    
                }
                else if (ApprovedByUserId > 0){
                    User user = FentevoObjectCollection<User>.GetOneByPropertyIfSet(nameof(User.Id), ApprovedByUserId);
                    if (user == null) return "";
                    return user.LastAndFirstName;
                }
                else
                {
                    // Neither id is positive, so there is no approver to show.
                    return "";
                }
            }
            set { }
        }
    }
}
