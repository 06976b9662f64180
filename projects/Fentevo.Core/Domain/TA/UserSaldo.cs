/*
 * Defines two mapped records: UserSaldo, one user's balances for a ForYear and Month, and
 * WorkObligationCalendar, a calendar with a name and a description. Several computed balances
 * (Plus, Overtime, Stimulation, ComparativePlus) sit beside a hand-entered value and a flag that
 * tells whether the hand value is set. ApprovedByUser is derived on each read from
 * ApprovedByAdminId or ApprovedByUserId through collection lookups, so it depends on those records
 * existing.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA
{
    [XmlRoot("usersaldo")]
	[DBTable]
	public class UserSaldo : FentevoObject
	{
		/// <summary>
		/// Members carry explicit numbers, so a stored numeric value keeps its meaning only while
		/// these numbers stay fixed; nothing in this class reads the enum.
		/// </summary>
		public enum SaldoCalculationType
		{
			StandardSaldoToPlus = 0,
			SaldoToStimulation = 1,
			SaldoToOvertime = 2,
			ONLY_POSITIVE = 3,
			OVERTIME_STIMULATION_PLUS = 4,
			STIMULATION_OVERTIME_PLUS = 5,
			OneYear = 6,
		}

		/// <summary>
		/// CanNegativePlus starts true, and every is-hand flag and EnableSaldoTransferCut start
		/// false, so no hand value applies until its flag is set.
		/// </summary>
		public UserSaldo() 
		{
			CanNegativePlus = true;
			isHandPlus = false;
			isHandOvertime = false;
			isHandStimulation = false;
			IsHandComparativePlus = false;
			EnableSaldoTransferCut = false;

		}

		/// <summary>
		/// For a year record, five totals start at -1 instead of 0; passing false gives the same
		/// state as the parameterless constructor. MonthlyPlus's mapping default is also -1, while
		/// the parameterless constructor leaves it at 0 in memory.
		/// </summary>
		public UserSaldo(bool isYearUserSaldo) : this()
        {
			if (isYearUserSaldo)
			{
				Plus = -1;
				Overtime = -1;
				Stimulation = -1;
				MonthlyPlus= -1;
				ComparativePlus = -1;
			}
        }


		[XmlAttribute("userid"), PropertyAttribute(Index = "IX_UserSaldos_UserId")]
        public int UserId { get; set; }
		[XmlAttribute("foryear"), PropertyAttribute]
        public int ForYear { get; set; }
		[XmlAttribute("month"), PropertyAttribute(Column = "Month", ReservedKeyword =true)]
		public int Month { get; set; }
		[XmlAttribute("saldo"), PropertyAttribute]
		public int Saldo { get; set; }
		[XmlAttribute("plus"), PropertyAttribute]
        public int Plus { get; set; }
		[XmlAttribute("cannegativeplus"), PropertyAttribute]
		public bool CanNegativePlus { get; set; }
		[XmlAttribute("handplus"), PropertyAttribute]
        public int HandPlus { get; set; }
		[XmlAttribute("ishandplus"), PropertyAttribute]
        public bool isHandPlus { get; set; }
		[XmlAttribute("intsum"), PropertyAttribute]
        public int IntSum { get; set; }
		[XmlAttribute("leave"), PropertyAttribute(Column ="Leave", ReservedKeyword = true)]
        public int Leave { get; set; }
		[XmlAttribute("oldleave"), PropertyAttribute]
        public int OldLeave { get; set; }

		[XmlAttribute("overtime"), PropertyAttribute]
        public int Overtime { get; set; }
		[XmlAttribute("handovertime"), PropertyAttribute]
        public int HandOvertime { get; set; }
		[XmlAttribute("ishandovertime"), PropertyAttribute]
        public bool isHandOvertime { get; set; }

		[XmlElement("userremarks"), PropertyAttribute]
        public string UserRemarks { get; set; }

		[XmlAttribute("lastcalc"), PropertyAttribute]
        public DateTime LastCalc { get; set; }

		[XmlAttribute("stimulation"), PropertyAttribute]
        public int Stimulation { get; set; }
		[XmlAttribute("handstimulation"), PropertyAttribute]
        public int HandStimulation { get; set; }
		[XmlAttribute("ishandstimulation"), PropertyAttribute]
        public bool isHandStimulation { get; set; }

		[XmlAttribute("totalleave"), PropertyAttribute(Default = "0")]
        public int TotalLeave { get; set; }

		[XmlAttribute("approvedbyuserid"), PropertyAttribute]
        public int ApprovedByUserId { get; set; }


		/// <summary>
		/// Admin approval wins: with both ids above 0, only the administrator is looked up. A
		/// missing record, or no id above 0, gives an empty string; an admin reads as Lastname, a
		/// space, then Name. Each read runs a fresh lookup.
		/// </summary>
		[XmlAttribute("approvedbyuser")]
        public string ApprovedByUser
        {
            get
            {
                if (ApprovedByAdminId > 0)
                {
                    var admin = FentevoObjectCollection<Administrator>.GetOneByPropertyIfSet(nameof(Administrator.Id), ApprovedByAdminId);

                    if (admin == null)
                        return "";

                    return admin.Lastname + " " + admin.Name;
                }
                else if (ApprovedByUserId > 0)
                {
                    var user = FentevoObjectCollection<User>.GetOneByPropertyIfSet(nameof(User.Id), ApprovedByUserId);

                    if (user == null)
                        return "";

                    return user.LastAndFirstName;
                }
                else
                {
                    return "";
                }
            }

            // Discards any assigned value, so deserializing approvedbyuser leaves the record
            // unchanged.
            set
            {
            }
        }

		[XmlAttribute("approvalDate"), PropertyAttribute]
        public DateTime ApprovalDate { get; set; }
		[XmlAttribute("approvedbyadminid"), PropertyAttribute]
        public int ApprovedByAdminId { get; set; }
		[XmlAttribute, PropertyAttribute(Default = "-1")]
		public int MonthlyPlus { get; set; }

		[XmlAttribute, PropertyAttribute]
		public bool AllowOldLeaveAfterExpired { get; set; }

		[XmlAttribute, PropertyAttribute]
		public int DirectOvertime { get; set; }
		[XmlAttribute, PropertyAttribute]
		public int TransferCutOff { get; set; }

		[XmlAttribute, PropertyAttribute]
		public int ComparativeSaldo { get; set; }
		[XmlAttribute, PropertyAttribute]
		public int ComparativePlus { get; set; }
		[XmlAttribute, PropertyAttribute]
		public int HandComparativePlus { get; set; }
		[XmlAttribute, PropertyAttribute]
		public bool IsHandComparativePlus { get; set; }

		[XmlAttribute, PropertyAttribute]
		public bool EnableSaldoTransferCut { get; set; }


	}


    [XmlRoot("WOCalendar")]
    [DBTable]
    public class WorkObligationCalendar : FentevoObject
    {
		[XmlAttribute("woname")]
		[PropertyAttribute]
        public string WoName { get; set; }
		[XmlAttribute("wodescription")]
        [PropertyAttribute]
        public string WoDescription { get; set; }

		/// <summary>
		/// Adds nothing beyond the base constructor; WoName and WoDescription start null.
		/// </summary>
		public WorkObligationCalendar() : base()
		{

		}

    }
}
