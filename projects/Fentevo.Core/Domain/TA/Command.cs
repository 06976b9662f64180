using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using System.Runtime.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Import or export command kept in the database; the same class is written as XML and through
    /// data contracts, and members without DataMember appear only in XML and storage.
    /// </summary>
    [DataContract]
    [DBTable()]
    [XmlRoot("Command")]
    public class Command
    {
        /// <summary>
        /// Rec is the primary key of the command.
        /// </summary>
        [DataMember()]
        [PrimaryKey]
        [XmlAttribute()]
        public int Rec { get; set; }
        /// <summary>
        /// Only the codes noted at the end of the line are interpreted by the comment; any other
        /// string is stored as is.
        /// </summary>
        [DataMember()]
        [Property()]
        [XmlAttribute()]
        public string Operation { get; set; } // I-> Import; E->Export; 
        /// <summary>
        /// No DataMember, so this date is left out of data-contract output.
        /// </summary>
        [Property()]
        [XmlAttribute()]
        public DateTime Input_Date { get; set; } // Date received to process.

        /// <summary>
        /// Also excluded from data-contract output.
        /// </summary>
        [Property()]
        [XmlAttribute()]
        public DateTime Execution_Date { get; set; } // Date used to execute.
        /// <summary>
        /// Free-form parameter text stored and transmitted unchanged.
        /// </summary>
        [DataMember()]
        [Property()]
        [XmlAttribute()]
        public string Parameters { get; set; }
        /// <summary>
        /// Holds the name of an ImportCommandResult member; SetStatus and GetStatus are the
        /// intended way to write and read it.
        /// </summary>
        [DataMember()]
        [Property()]
        [XmlAttribute()]
        public string Status { get; set; }
        /// <summary>
        /// Exposed to data-contract clients, unlike the parsed dates.
        /// </summary>
        [DataMember()]
        [Property()]
        [XmlAttribute()]
        public int ParsedUserId { get; set; }//< Id od users who sick-leave is parsed

        /// <summary>
        /// Kept only in storage and XML; data-contract output omits it.
        /// </summary>
        [Property()]
        [XmlAttribute()]
        public DateTime ParsedDateFrom { get; set; }// Begining of sickness

        /// <summary>
        /// Kept only in storage and XML; data-contract output omits it.
        /// </summary>
        [Property()]
        [XmlAttribute()]
        public DateTime ParsedDateTo { get; set; }// End of sickness

        /// <summary>
        /// Statistic id taken from the imported data.
        /// </summary>
        [DataMember()]
        [Property()]
        [XmlAttribute()]
        public int ParsedStatId { get; set; }//< Statistic that is parsed (normailly sick-leave)
        /// <summary>
        /// Place id taken from the imported data.
        /// </summary>
        [DataMember()]        
        [Property()]
        [XmlAttribute()]
        public int ParsedPlaceId { get; set; }//< Place that is parsed
        /// <summary>
        /// The column defaults to 0 (false) so rows stored without this value count in the TA.
        /// </summary>
        [DataMember()]
        [Property(Default = "0")]
        [XmlAttribute()]
        public bool IgnoreInTA { get; set; } //< Flag used to announce thet this date ineed not to be counted in TA.

        /// <summary>
        /// Sets status of command
        /// </summary>
        /// <param name="newStatus">New Status</param>
        public void SetStatus(ImportCommandResult newStatus)
        {
            // Stores the member name, e.g. a result name, so GetStatus can parse it back.
            Status = newStatus.DeclaredName();
        }

        /// <summary>
        /// Returns status of command
        /// </summary>
        /// <returns>Status</returns>
        public ImportCommandResult GetStatus()
        {
            // Fallback value for statuses that cannot be parsed.
            ImportCommandResult status = ImportCommandResult.UnknownProblem;
            // Case-insensitive parse; a null, empty or unknown Status, and any numeric string
            // outside the known names' intent, all end in UnknownProblem unless TryParse accepts
            // them.
            if (Enum.TryParse(Status, true, out status))
                return status;
            else
                return ImportCommandResult.UnknownProblem;
        }

        /// <summary>
        /// Needed for (de)serialization only.
        /// </summary>
        public Command() { }
    }
}
