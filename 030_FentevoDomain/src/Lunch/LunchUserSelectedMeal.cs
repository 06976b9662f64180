using System;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Domain.Lunch
{
    /// <summary>
    /// Meal order of one user or visitor on one date. Rows are indexed by user and by date for
    /// lookups.
    /// </summary>
    [Serializable]
    [XmlRoot("lunchuserselectedmeal")]
    [DBTable]
    [DataContract]
    public class LunchUserSelectedMeal : FentevoObject
    {
        [Property(Index = "IX_LunUsrSelMeals_UserId")]
        [XmlAttribute]
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// Not a DataMember, so the date stays out of data contract output.
        /// </summary>
        [Property(Column = "Date", ReservedKeyword = true, Index = "IX_LunUsrSelMeals_Date")]
        [XmlAttribute]
        public DateTime Date { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public int PlaceId { get; set; }

        /// <summary>
        /// The menu that was ordered and the menu actually served are held apart, so a change at
        /// serving time can be recorded.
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
        /// Not a DataMember, like Date.
        /// </summary>
        [Property]
        [XmlAttribute]
        public DateTime TimeServed { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public LunchUserChangeType ChangeType { get; set; }

        public enum LunchReportStatus
        {
            All,
            Normal,
            DidNotOrder,
            DidNotEat,
            Changed,
            Canceled
        }

        /// <summary>
        /// The numbers are stored, so existing values must keep their numbers.
        /// </summary>
        public enum LunchStatus
        {
            Unordered = 0,
            Ordered = 1,
            Used = 2,
            Canceled = 3
        }

        public enum LunchUserChangeType
        {
            UserDefined = 0,
            ManagerDefined = 1,
            SystemAssigned = 2
        }

        public enum LunchUserReportUsers
        {
            All,
            OnlyNormal,
            OnlySelfPayed
        }

        /// <summary>
        /// No explicit numbers are given, so reordering the members changes stored values.
        /// </summary>
        public enum LunchUserType
        {
            Codeks,
            Visitor,
            Unknown
        }
    }
}
