using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain.Lunch;

namespace Fentevo.Models;

[XmlRoot]
public class ReportLunchFilters
{
    // Enum for various types of lunch reports
    public enum LunchReportType
    {
        // Lunch report with ordered food
        OrderReport = 0,
        // Lunch report with user list
        UserReport = 1,
        // Report of users who either came or didn't came at lunch
        OrdersByArrivalReport = 3,
        Order = OrderReport,
        Usage = UserReport,
    }

    // Enum for selecting source of users to process
    // (specific users, departments or lists of users (subreports were added in Fentevo 4 for non-existing requirement))
    public enum UserSelector
    {
        // Process report for all users
        All = 0,
        // Process report for specific users
        Users = 1,
        // Process report for users from specific departments
        Departments = 2,
        // Process subreports for specific lists (not used)
        UserLists = 3
    }

    /// <summary>
    /// IntervalIds and SelectorIds start empty, never null; SelectorIds is read by
    /// UserSelectorType.
    /// </summary>
    public ReportLunchFilters()
    {
        this.IntervalIds = new List<int>();
        this.SelectorIds = new List<int>();
    }

    // Id of lunch location (buffet) for which reports will be generated
    [XmlAttribute]
    public int LocationId { get; set; }

    // List of interval Ids (lunch intervals) for which reports will be generated
    [XmlElement]
    public List<int> IntervalIds { get; set; }

    // Type of selector for users (users list, departments list, all users list)
    [XmlAttribute]
    public UserSelector UserSelectorType { get; set; }

    // Include users who are inherited to selected department (all subdepartments)
    [XmlAttribute]
    public bool UseSubdepartments { get; set; }

    // List of section ids or department ids or user ids. The meaning is given by the user selector type.
    [XmlElement]
    public List<int> SelectorIds { get; set; }

    // Show detailed view in shortreport in which students lunch are divided to subgroup one user having hot meal and next having cold meal
    [XmlAttribute]
    public bool DetailedView { get; set; }

    // Option to show lunch summary in shortreport report
    [XmlAttribute]
    public bool ShowLunchSummary { get; set; }

    // Type of lunch report - reports with specific columns
    [XmlAttribute]
    public LunchReportType ReportType { get; set; }

    // Filter for status of orders
    [XmlAttribute]
    public LunchUserSelectedMeal.LunchReportStatus LunchStatus { get; set; }

    // File format for report to use
    [XmlAttribute]
    public FileFormat Format { get; set; }

    // Filter for orders of users
    [XmlAttribute]
    public LunchUserSelectedMeal.LunchUserReportUsers UsersFilter { get; set; }
}
