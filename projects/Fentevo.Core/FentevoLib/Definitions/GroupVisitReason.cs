using System.Xml.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// A reason a group visits the company, offered when a front-desk visit is announced: its id
    /// (stored as the announcement's GroupReasonId) and the translation keyword of its text.
    /// </summary>
    public class GroupVisitReason
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Keyword { get; set; }
    }
}
