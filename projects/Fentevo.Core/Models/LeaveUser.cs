using System.Xml.Serialization;

namespace Fentevo.Models;

// Represents user who has finished work before closed interval
// This class is used for filling dialog which shows user who needs to submit leave request
[XmlRoot("leaveuser")]
public class LeaveUser
{
    // Create empty instance for deserialization
    public LeaveUser()
    {
        this.UserId = 0;
        this.FirstName = string.Empty;
        this.LastName = string.Empty;
        this.LeaveDays = 0;
        this.OldLeaveDays = 0;
        this.PreviousLeaveDays = 0;
    }

    // Create instance of class LeaveUser
    // userId: Fentevo user database id
    // firstName: first name of user
    // lastName: lastname of user
    public LeaveUser(int userId, string firstName, string lastName)
    {
        // This constructor leaves all day and minute counts at 0.
        this.UserId = userId;
        this.FirstName = firstName;
        this.LastName = lastName;
    }

    // Original Fentevo user database id
    [XmlAttribute("userid")]
    public int UserId { get; set; }
    // First name of user
    [XmlAttribute("firstname")]
    public string FirstName { get; set; }
    // Last name of user
    [XmlAttribute("lastname")]
    public string LastName { get; set; }

    // Number of leave days for user
    [XmlAttribute("leavedays")]
    public int LeaveDays { get; set; }

    /// <summary>
    /// LeaveMinutes, OldLeaveMinutes and PreviousLeaveMinutes take their property names as
    /// attribute names, unlike the lowercase names of the day fields.
    /// </summary>
    [XmlAttribute]
    public int LeaveMinutes { get; set; }

    // Number of old leave days for user
    [XmlAttribute("oldleavedays")]
    public int OldLeaveDays { get; set; }

    [XmlAttribute]
    public int OldLeaveMinutes { get; set; }

    // Number of previous leave days for user
    [XmlAttribute]
    public int PreviousLeaveDays { get; set; }

    [XmlAttribute]
    public int PreviousLeaveMinutes { get; set; }

    // Returns lastname + " " + firstname
    public string LastAndFirstName => this.LastName + " " + this.FirstName;
}
