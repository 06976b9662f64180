/*
 * Defines the XML request and response shapes for permit announcements. One request announces or
 * lists permits, the other processes one announcement with an action, and both carry the same set
 * of optional filters. The response bundles permits, users with their keypad codes, addressees and
 * buttons, and presets success before a handler sets one of its twelve negative codes. PermitUser
 * is the only type here that does work on construction: it reads the user's current timetables to
 * find which buttons grant permits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Fentevo.FentevoLib;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.AddonModules.Permits
{
    [XmlRoot("jam_permit_announce_request")]
    public class AddonPermitAnnounceRequest
    {
        /// <summary>
        /// FilterActions starts as an empty list, so a request with no filteraction elements yields
        /// an empty list rather than null.
        /// </summary>
        public AddonPermitAnnounceRequest()
        {
            FilterActions = new List<AnnounceStatus>();
        }

        /// <summary>
        /// ForUserId, ThirdAddresseeId and KeyCode are plain ints, so an omitted element reads as
        /// 0.
        /// </summary>
        [XmlElement("foruserid")]
        public int ForUserId { get; set; }

        [XmlElement("thirdaddresseeid")]
        public int ThirdAddresseeId { get; set; }        

        [XmlElement("keycode")]
        public int KeyCode { get; set; }

        [XmlElement("timefrom")]
        public DateTime TimeFrom { get; set; }

        [XmlElement("timeto")]
        public DateTime TimeTo { get; set; }
        
        [XmlElement("comment")]
        public string Comment { get; set; }

        #region Filters

        /// <summary>
        /// Every filter is nullable or a string, so an omitted element stays null and is distinct
        /// from a supplied zero or empty value.
        /// </summary>
        [XmlElement("filterid")]
        public int? FilterId { get; set; }

        [XmlElement("filteruser")]
        public string FilterUser { get; set; }

        [XmlElement("filterdaterequested")]
        public DateTime? FilterDateRequested { get; set; }

        [XmlElement("filterdatefrom")]
        public DateTime? FilterDateFrom { get; set; }

        [XmlElement("filterdateto")]
        public DateTime? FilterDateTo { get; set; }

        /// <summary>
        /// Time filters are integers, unlike the DateTime date filters above.
        /// </summary>
        [XmlElement("filtertimefrom")]
        public int? FilterTimeFrom { get; set; }

        [XmlElement("filtertimeto")]
        public int? FilterTimeTo { get; set; }

        [XmlElement("filtertype")]
        public string FilterType { get; set; }

        [XmlElement("filtercomment")]
        public string FilterComment { get; set; }

        [XmlElement("filternotes")]
        public string FilterNotes { get; set; }

        /// <summary>
        /// XmlElement on a list writes each action as its own filteraction element directly under
        /// the root, with no wrapper element.
        /// </summary>
        [XmlElement("filteraction")]
        public List<AnnounceStatus> FilterActions { get; set; }

        [XmlElement("filterpuser")]
        public string FilterPUser { get; set; }

        [XmlElement("filterrecipients")]
        public string FilterRecipients { get; set; }

        #endregion
    }

    [XmlRoot("jam_process_permit_request")]
    public class AddonProcessPermitRequest
    {
        /// <summary>
        /// Same empty FilterActions default as the announce request. The filter region below
        /// duplicates that request member for member, so a new filter has to be added to both
        /// classes.
        /// </summary>
        public AddonProcessPermitRequest()
        {
            FilterActions = new List<AnnounceStatus>();
        }

        [XmlElement("permitannounceid")]
        public int PermitAnnounceId { get; set; }

        [XmlElement("action")]
        public AnnounceStatus action { get; set; }

        [XmlElement("notes")]
        public string Notes { get; set; }

        #region Filters

        [XmlElement("filterid")]
        public int? FilterId { get; set; }

        [XmlElement("filteruser")]
        public string FilterUser { get; set; }

        [XmlElement("filterdaterequested")]
        public DateTime? FilterDateRequested { get; set; }

        [XmlElement("filterdatefrom")]
        public DateTime? FilterDateFrom { get; set; }

        [XmlElement("filterdateto")]
        public DateTime? FilterDateTo { get; set; }

        [XmlElement("filtertimefrom")]
        public int? FilterTimeFrom { get; set; }

        [XmlElement("filtertimeto")]
        public int? FilterTimeTo { get; set; }

        [XmlElement("filtertype")]
        public string FilterType { get; set; }

        [XmlElement("filtercomment")]
        public string FilterComment { get; set; }

        [XmlElement("filternotes")]
        public string FilterNotes { get; set; }

        [XmlElement("filteraction")]
        public List<AnnounceStatus> FilterActions { get; set; }

        [XmlElement("filterpuser")]
        public string FilterPUser { get; set; }

        [XmlElement("filterrecipients")]
        public string FilterRecipients { get; set; }

        #endregion
    }

    [XmlRoot("jam_permits_announce_response")]
    public class AddonPermitsAnnounceResponse : ServiceResponseBase, IServiceResponse
	{
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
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
            this.Status = StatusSuccess;
            this.Message = "Success";
        }

        /// <summary>
        /// Permits, PermitUsers and Buttons are flat repeated elements, while PermitAddressees is
        /// wrapped in one permitaddressees element. None is initialized, so an unset list is left
        /// out of the XML.
        /// </summary>
        [XmlElement("permits")]
        public List<Permit> Permits { get; set; }

        [XmlElement("permitusers")]
        public List<PermitUser> PermitUsers { get; set; }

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
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; this one leaves KeyCodes as an
        /// empty, non-null list.
        /// </summary>
        public PermitUser()
        {
            UserId = 0;
            FirstName = String.Empty;
            LastName = String.Empty;
            KeyCodes = new List<int>();
        }

        /// <summary>
        /// When isTimeAttendance is set, KeyCodes gathers the Button of every permit-enabled
        /// interval across the user's timetables as of DateTime.Now, with one repository call per
        /// constructed user. Example: intervals with buttons 3 (permit), 5 (no permit), 3 (permit)
        /// and 7 (permit) give 3, 3, 7, then 3, 7 after deduplication.
        /// </summary>
        public PermitUser(int userId, string firstName, string lastName, bool isTimeAttendance)
        {
            UserId = userId;
            FirstName = firstName;
            LastName = lastName;
            KeyCodes = new List<int>();

            if (isTimeAttendance)
            {
                List<Timetable> timetables = TimetablesRepository.GetTimetablesForUser(userId, DateTime.Now);

                foreach (Timetable timetable in timetables)
                {
                    KeyCodes.AddRange(timetable.Intervals.Where<Interval>(i => i.Permit == true).Select<Interval,int>(i => i.Button ));
                }

                // Distinct keeps the first occurrence of each code, so the order follows the order
                // the repository returns timetables and intervals.
                KeyCodes = KeyCodes.Distinct().ToList();
            }
        }

        [XmlAttribute("userid")]
        public int UserId { get; set; }

        [XmlAttribute("firstname")]
        public string FirstName { get; set; }

        [XmlAttribute("lastname")]
        public string LastName { get; set; }

        /// <summary>
        /// Each code becomes its own keycode element; the class's XmlRoot name only applies when a
        /// PermitUser is the document root, not inside the response.
        /// </summary>
        [XmlElement("keycode")]
        public List<int> KeyCodes { get; set; }
    }

    [XmlRoot("permitaddressee")]
    public class PermitAddressee
    {
        /// <summary>
        /// Parameterless constructor for XmlSerializer; it defaults to user 0 and empty names
        /// rather than nulls.
        /// </summary>
        public PermitAddressee()
        {
            UserId = 0;
            FirstName = String.Empty;
            LastName = String.Empty;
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
    }

}
