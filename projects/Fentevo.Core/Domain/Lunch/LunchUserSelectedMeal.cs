/*
 * Records the meal of one user or visitor on a date at a place: the menu ordered and the menu
 * actually given, its status, interval, schedule, user type, serving time and who made the change.
 * UserId and Date are indexed columns, and Date and TimeServed are stored but are not data
 * members. The nested enums give many members shared values, so several spellings parse to the
 * same number.
 */
using System;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain.Lunch
{
    [Serializable]
    [XmlRoot("lunchuserselectedmeal")]
    [DBTable]
    [DataContract]
    public class LunchUserSelectedMeal : FentevoObject
    {
        /// <summary>
        /// Indexed under IX_LunUsrSelMeals_UserId, so lookups by user can use the index.
        /// </summary>
        [Property(Index = "IX_LunUsrSelMeals_UserId")]
        [XmlAttribute]
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// The column Date is flagged as a reserved keyword and indexed separately from UserId.
        /// </summary>
        [Property(Column = "Date", ReservedKeyword = true, Index = "IX_LunUsrSelMeals_Date")]
        [XmlAttribute]
        public DateTime Date { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public int PlaceId { get; set; }

        /// <summary>
        /// Ordered and actual menu ids are kept apart, so a change of menu after ordering can be
        /// recorded.
        /// </summary>
        [Property]
        [XmlAttribute]
        [DataMember]
        public int OrderedMenuId { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public int ActualMenuId { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public LunchStatus Status { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public int IntervalId { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public int ScheduleId { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public LunchUserType UserType { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public int VisitorId { get; set; }

        /// <summary>
        /// Stored and written to XML but not a DataMember.
        /// </summary>
        [Property]
        [XmlAttribute]
        public DateTime TimeServed { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public LunchUserChangeType ChangeType { get; set; }

        /// <summary>
        /// Implicit values 0 to 5; every upper-case name is an alias, e.g. UNDEFINED equals All (0)
        /// and NOT_EATEN equals DidNotEat (3).
        /// </summary>
        public enum LunchReportStatus
        {
            All,
            Normal,
            DidNotOrder,
            DidNotEat,
            Changed,
            Canceled,
            CANCELED = Canceled,
            // the names the lunch data of a user is counted under (UNDEFINED: any status)
            CHANGED_MEAL = Changed,
            DID_NOT_PLAN = DidNotOrder,
            NORMAL_MEAL = Normal,
            NOT_EATEN = DidNotEat,
            UNDEFINED = All,
        }

        /// <summary>
        /// Explicit values leave gaps, and many names share one: NotServed and the ORDERED
        /// spellings are 1, Served and ON_PLACE are 2, Recurring and SignOff are 3; a switch cannot
        /// list two names of the same value as separate cases.
        /// </summary>
        public enum LunchStatus
        {
            Unordered = 0,
            Ordered = 1,
            Used = 2,
            Canceled = 3,
            CANCELED = Canceled,
            Cancelled = Canceled,
            Confirmed = 5,
            Finished = 6,
            LUNCH_STATUS_ORDERED = Ordered,
            NO_LUNCH = Unordered,
            NoChange = 9,
            NotServed = Ordered,
            OK = 11,
            ON_PLACE = Used,
            ORDERED = Ordered,
            Received = 13,
            Recurring = Canceled,
            Served = Used,
            STATUS_ORDERED = Ordered,
            SignOff = Canceled,
            Pending = 17,
        }

        /// <summary>
        /// Admin equals ManagerDefined (1), ORDER equals SystemAssigned (2) and User equals
        /// UserDefined (0); no member has the value 3.
        /// </summary>
        public enum LunchUserChangeType
        {
            UserDefined = 0,
            ManagerDefined = 1,
            SystemAssigned = 2,
            Admin = ManagerDefined,
            ByCook = 4,
            Canteen = 5,
            NewLunch = 6,
            ORDER = SystemAssigned,
            User = UserDefined,
        }

        /// <summary>
        /// OnlyFreeLunch equals OnlyNormal (1) and OnlyPayLunch equals OnlySelfPayed (2), so each
        /// pair is indistinguishable at run time.
        /// </summary>
        public enum LunchUserReportUsers
        {
            All,
            OnlyNormal,
            OnlySelfPayed,
            GUEST_ONLY = 3,
            OnlyEmployers = 4,
            OnlyNonEmployeers = 5,
            PAY_ONLY = 6,
            OnlyFreeLunch = OnlyNormal,
            OnlyPayLunch = OnlySelfPayed,
        }

        /// <summary>
        /// Five aliases equal Codeks (0) and three equal Visitor (1); only Unknown has the value 2.
        /// </summary>
        public enum LunchUserType
        {
            Codeks,
            Visitor,
            Unknown,
            EMPLOYEE = Codeks,
            Guest = Visitor,
            NORMAL = Codeks,
            User = Codeks,
            VISITOR = Visitor,
            VisitorUser = Visitor,
            Internal = Codeks,
        }
    }
}
