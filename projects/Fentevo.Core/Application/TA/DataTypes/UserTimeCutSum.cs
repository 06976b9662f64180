/*
 * Holds one time cut's total and count for a user, with its name and colour, written as attributes
 * under "usertimecutsum".
 */
using Fentevo.DomainMapper;
using Fentevo.eVem.DTO;
using Fentevo.Domain;

using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot("usertimecutsum")]
    public class UserTimeCutSum
    {
        [XmlAttribute("timecutid")]
        public int               TimeCutId           { get; set; }

        [XmlAttribute("name")]
        public string            Name                { get; set; }

        [XmlAttribute("timecutsum")]
        public int               TimeCutSum          { get; set; }

        /// <summary>
        /// The attribute name "timecutCount" is mixed case. XML readers must use exactly this
        /// spelling.
        /// </summary>
        [XmlAttribute("timecutCount")]
        public int               TimeCutCount        { get; set; }


        [XmlAttribute("color")]
        public string Color { get; set; }

    }
}
