/*
 * Holds lunch report options as XML: location, selection mode, report type, status, format and
 * user filter are attributes, and the interval and selector id lists are child elements.
 * XmlSerializer writes enum-typed attributes by member name, so renaming an enum member changes
 * the stored XML.
 */
using Fentevo.Domain.Lunch;
using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot]
    public class ReportLunchFilters
    {
        public ReportLunchFilters()
        {
            IntervalIds = new List<int>();
            SelectorIds = new List<int>();

        }


        [XmlAttribute]
        public int LocationId { get; set; }
        [XmlElement]
        public List<int> IntervalIds { get; set; }
        [XmlAttribute]
        public UserSelector UserSelectorType { get; set; }
        [XmlAttribute]
        public bool UseSubdepartments { get; set; }
        [XmlElement]
        public List<int> SelectorIds { get; set; }
        [XmlAttribute]
        public bool DetailedView { get; set; }
        [XmlAttribute]
        public bool ShowLunchSummary { get; set; }
        [XmlAttribute]
        public LunchReportType ReportType { get; set; }
        [XmlAttribute]
        public LunchUserSelectedMeal.LunchReportStatus LunchStatus { get; set; }
        [XmlAttribute]
        public FileFormat Format { get; set; }
        [XmlAttribute]
        public LunchUserSelectedMeal.LunchUserReportUsers UsersFilter { get; set; }


        /// <summary>
        /// No member has value 2. Order and Usage are aliases with the same values as OrderReport
        /// (0) and UserReport (1), so they compare equal to them.
        /// </summary>
        public enum LunchReportType
        {
            OrderReport = 0,
            UserReport = 1,
            OrdersByArrivalReport = 3,
            Order = OrderReport,
            Usage = UserReport,
        }
        /// <summary>
        /// The members after All count up implicitly: Users is 1, Departments 2 and UserLists 3.
        /// </summary>
        public enum UserSelector
        {
            All = 0,
            Users,
            Departments,
            UserLists,

        }
    }
}
