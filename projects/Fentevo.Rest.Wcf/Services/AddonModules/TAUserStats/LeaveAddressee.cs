/*
 * Holds a user's id, first name and last name as attributes of a leaveaddressee element; the
 * parameterless constructor, which XmlSerializer needs, starts the id at 0 and the names as empty
 * strings rather than null.
 */
#region Header: file = Services/AddonModules/TAUserStats/LeaveAddressee.cs
namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{ 
	using System.Xml.Serialization;
	using OW = Fentevo.FentevoLib;
	using Fentevo.Models;
	using Fentevo.Domain;
	
	/// <summary>
    /// User including limited config definitions.
    /// </summary>
    [XmlRoot("leaveaddressee")]
    public class LeaveAddressee
    {
        public LeaveAddressee()
        {
            UserId = 0;
            FirstName = string.Empty;
            LastName = string.Empty;
        }

        public LeaveAddressee(int userId, string firstName, string lastName)
        {
            // The arguments are stored as given, with no checks, so null names pass through
            // unchanged.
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
#endregion
