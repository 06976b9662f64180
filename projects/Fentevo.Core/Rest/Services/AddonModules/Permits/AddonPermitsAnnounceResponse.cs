/*
 * Defines the XML reply for permit announce calls and the two user entries it lists.
 * AddonPermitsAnnounceResponse pairs ServiceResponseBase's Status and Message with permits,
 * selectable users, addressees, keypad buttons and the mail outcome, and its constants name the
 * Status values a handler may report. PermitUser can read the user's current timetables on
 * construction to fill KeyCodes, while PermitAddressee holds only an id and names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Repositories;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.Permits;

[XmlRoot("jam_permits_announce_response")]
public class AddonPermitsAnnounceResponse : ServiceResponseBase, IServiceResponse
{
    /// <summary>
    /// These codes belong to this response only, and other responses reuse the numbers with other
    /// meanings. For example, -5 here is an invalid permit id but an invalid overtime announce id
    /// in OvertimeAnnounceResponse, so read each code against its response type.
    /// </summary>
    public const int StatusUserNotManager = -2;
    public const int StatusInvalidProcessingAction = -3;
    public const int StatusInvalidModuleLicense = -4;
    public const int StatusInvalidPermitId = -5;
    public const int StatusInvalidPermitPeriod = -6;
    public const int StatusAlreadyProcessed = -7;
    public const int StatusInvalidKeyCode = -8;
    public const int StatusUserNotExist = -9;
    public const int StatusInvalidPeriod = -10;
    public const int StatusUserNotThirdAddressee = -11;
    public const int StatusNoAddresseeSelected = -12;

    public AddonPermitsAnnounceResponse()
    {
        Status = 0;
        Message = "Success";
    }

    [XmlElement("permits")]
    public List<Permit> Permits { get; set; }

    [XmlElement("permitusers")]
    public List<PermitUser> PermitUsers { get; set; }

    /// <summary>
    /// The list properties are not created in the constructor, so any left unset stay null and
    /// XmlSerializer writes nothing for them. XmlArray wraps all addressees in one permitaddressees
    /// element, while Permits, PermitUsers and Buttons repeat their items directly under the root.
    /// </summary>
    [XmlArray("permitaddressees")]
    public List<PermitAddressee> PermitAddressees { get; set; }

    [XmlElement("buttons")]
    public List<KeypadButton> Buttons { get; set; }

    [XmlElement("userid")]
    public int UserId { get; set; }

    [XmlElement("daysinadvance")]
    public int DaysInAdvance { get; set; }

    [XmlElement("sentemail")]
    public bool SentEmail { get; set; }

    [XmlElement("recipient")]
    public string Recipient { get; set; }
}

[XmlRoot("permituser")]
public class PermitUser
{
    public PermitUser()
    {
        UserId = 0;
        // Empty strings rather than null make XmlSerializer still write the firstname and lastname
        // attributes, with empty values.
        FirstName = string.Empty;
        LastName = string.Empty;
        KeyCodes = new List<int>();
    }

    public PermitUser(int userId, string firstName, string lastName)
    {
        UserId = userId;
        FirstName = firstName;
        LastName = lastName;
        KeyCodes = new List<int>();
    }

    /// <summary>
    /// Builds a user entry for the permit screen (020) and, for time-attendance users, gathers the
    /// keypad codes they may use for a permit: the buttons of the permit intervals of the timetables
    /// valid now, each once.
    /// </summary>
    public PermitUser(int userId, string firstName, string lastName, bool isTimeAttendance)
        : this(userId, firstName, lastName)
    {
        if (isTimeAttendance)
        {
            // Because this uses DateTime.Now, the codes reflect the timetables valid when the
            // object is built. It costs one repository call per user built with isTimeAttendance
            // true.
            foreach (Timetable timetable in TimetablesRepository.GetTimetablesForUser(userId, DateTime.Now))
            {
                KeyCodes.AddRange(timetable.Intervals.Where(i => i.Permit).Select(i => i.Button));
            }
            // Replaces the list with a deduplicated copy, so gathered buttons 5, 5 and 7 become
            // the two codes 5 and 7.
            KeyCodes = KeyCodes.Distinct().ToList();
        }
    }

    [XmlAttribute("userid")]
    public int UserId { get; set; }

    [XmlAttribute("firstname")]
    public string FirstName { get; set; }

    [XmlAttribute("lastname")]
    public string LastName { get; set; }

    [XmlElement("keycode")]
    public List<int> KeyCodes { get; set; }

    /// <summary>
    /// This property is read-only, so XmlSerializer skips it. With LastName "B" and FirstName "A"
    /// it gives "B A", and a null part is joined as empty text.
    /// </summary>
    public string LastAndFirstName => LastName + " " + FirstName;
}

[XmlRoot("permitaddressee")]
public class PermitAddressee
{
    public PermitAddressee()
    {
        UserId = 0;
        FirstName = string.Empty;
        LastName = string.Empty;
    }

    public PermitAddressee(int userId, string firstName, string lastName)
    {
        UserId = userId;
        FirstName = firstName;
        LastName = lastName;
    }

    [XmlAttribute("userid")]
    public int UserId { get; set; }

    [XmlAttribute("firstname")]
    public string FirstName { get; set; }

    [XmlAttribute("lastname")]
    public string LastName { get; set; }

    public string LastAndFirstName => LastName + " " + FirstName;
}
