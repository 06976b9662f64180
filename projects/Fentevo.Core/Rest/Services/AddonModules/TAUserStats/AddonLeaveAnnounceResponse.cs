/*
 * Reply for leave announce operations. It holds lists of announces, users, addressees,
 * replacements, middle addressees and statistics, plus flags telling the client whether a
 * replacement or a middle addressee is required. Status is 0 after construction, and the positive
 * codes 1 and 2 sit beside the negative failure codes. LeaveAddressee is the user entry placed in
 * the addressee, replacement and middle addressee lists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Models;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{
    [XmlRoot("jam_leave_anonuce_response")]
    public class AddonLeaveAnnounceResponse : ServiceResponseBase, IServiceResponse
    {
        public const int StatusLunchesInPeriod = 2;
        public const int StatusConfirmation = 1;
        public const int StatusUserNotManager = -2;
        public const int StatusInvalidProcessingAction = -3;
        public const int StatusInvalidModuleLicense = -4;
        public const int StatusInvalidAnnounceId = -5;
        public const int StatusInvalidLeavePeriod = -6;
        public const int StatusAlreadyProcessed = -7;
        public const int StatusInvalidStatistic = -8;
        public const int StatusUserNotExist = -9;
        public const int StatusInvalidPeriod = -10;
        public const int StatusUserNotThirdAddressee = -11;
        public const int StatusNoAddresseeSelected = -12;
        public const int StatusAbsenceStatAlreadyPresent = -13;
        /// <summary>
        /// These three constants share -14, so a Status of -14 matches all of them and does not
        /// tell which case occurred.
        /// </summary>
        public const int StatusNotEnoughLeave = -14;

        public const int StatusNotEnoughOldLeave = -14;

        public const int StatusNotEnoughPreviousLeave = -14;

        public const int StatusReplacementNotGiven = -15;

        public const int StatusUserNotReplacement = -16;
        
        public AddonLeaveAnnounceResponse()
        {
            Status = 0;
            Message = "Success";
        }

        /// <summary>
        /// XmlArray wraps the list in a leaveannounces element, and each item is written under its
        /// type name because no item name is given.
        /// </summary>
        [XmlArray("leaveannounces")]
        public List<LeaveAnnounce> LeaveAnnounces { get; set; }

        [XmlArray("leaveusers")]
        public List<LeaveUser> LeaveUsers { get; set; }

        [XmlArray("leaveaddressees")]
        public List<LeaveAddressee> LeaveAddressees { get; set; }

        /// <summary>
        /// This XmlArray has no name, so the wrapper element is LeaveReplacement;
        /// LeaveMiddleAddressee works the same way.
        /// </summary>
        [XmlArray()]
        public List<LeaveAddressee> LeaveReplacement { get; set; }
        
        [XmlArray()]
        public List<LeaveAddressee> LeaveMiddleAddressee { get; set; }

        [XmlArray("statistics")]
        public List<Statistic> Statistics { get; set; }

        [XmlElement("userid")]
        public int UserId { get; set; }

        [XmlElement("daysinadvance")]
        public int DaysInAdvance { get; set; }

        [XmlElement("sentemail")]
        public bool SentEmail { get; set; }

        [XmlElement("recipient")]
        public string Recipient { get; set; }

        [XmlElement()]
        public bool ReplacementRequired { get; set; }

        [XmlElement()]
        public bool MiddleAddresseeRequired { get; set; }

    }

    [XmlRoot("leaveaddressee")]
    public class LeaveAddressee
    {
        /// <summary>
        /// Empty strings rather than null, so both name attributes are still written.
        /// </summary>
        public LeaveAddressee()
        {
            UserId = 0;
            FirstName = string.Empty;
            LastName = string.Empty;
        }

        public LeaveAddressee(int userId, string firstName, string lastName)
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

        /// <summary>
        /// Read-only, so XmlSerializer skips it. It joins last name, a space and first name:
        /// LastName B and FirstName A give "B A", and a null part concatenates as empty.
        /// </summary>
        public string LastAndFirstName
        { get { return LastName + ' ' + FirstName; } }
    }
}
