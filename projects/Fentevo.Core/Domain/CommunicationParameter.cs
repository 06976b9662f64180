/*
 * Keyword and value pair attached to a communication through Parent. Communication.Parameters
 * fetches it by Parent, and GetParameterValue matches it by Keyword.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("parameter")]
    [DBTable(UsedInMobile = true)]
    public class CommunicationParameter : FentevoObject
    {
        public CommunicationParameter(){}
        /// <summary>
        /// Sets the owner id, keyword and value in one step.
        /// </summary>
        public CommunicationParameter(int parent, string keyword, string value)
        {
            Parent = parent;
            Keyword = keyword;
            Value = value;
        }

        [XmlAttribute("keyword")]
        [Property]        
        public string Keyword {get; set; }
        
        [XmlAttribute("value")]
        [Property]
        public string Value {get; set; }

        [XmlAttribute]
        [Property]
        public int Parent { get; set; }
    }
}
