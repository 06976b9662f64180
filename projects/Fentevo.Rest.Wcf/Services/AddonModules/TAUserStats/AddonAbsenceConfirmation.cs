/*
 * Wraps an absence confirmation action so the XML form carries it as an enum attribute, while the
 * data contract carries it as a string named Action.
 */
#region Header: file = Services/AddonModules/TAUserStats/AddonAbsenceConfirmation.cs
namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{ 
	using System.Xml.Serialization;
	using System.Runtime.Serialization;
	using OW = Fentevo.FentevoLib;
	using Fentevo.FentevoLib.Definitions;
	
    [XmlRoot][DataContract]
    public class AddonAbsenceConfirmation
    {
        [XmlAttribute][IgnoreDataMember] public AbsenceConfirmationAction Action { get; set; }
        [DataMember(Name = "Action")][XmlIgnore]
        public string ActionJSON { get { return Action.ToString(); } 
            // Enum.Parse here is case-sensitive and also accepts numeric strings; it throws on
            // null or on a name the enum does not define.
            set { Action = (AbsenceConfirmationAction)System.Enum.Parse(typeof(AbsenceConfirmationAction), value); }
        }
    }
}
#endregion
