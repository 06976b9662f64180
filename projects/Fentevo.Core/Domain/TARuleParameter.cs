/*
 * Holds one keyword and value pair belonging to a TARule, stored as a table row and written as a
 * param XML element with id, keyword and value attributes.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("param")]
    [DBTable]
    public class TARuleParameter
    {
        public TARuleParameter() { }

        public TARuleParameter(TARule parent, string keyword, string value)
        {
            Parent = parent;
            Keyword = keyword;
            Value = value;
        }

        [XmlAttribute("id"), PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute("keyword"), Property]
        public string Keyword { get; set; }

        [XmlAttribute("value"), Property]
        public string Value { get; set; }

        [XmlIgnoreIgnore, Property]
        public TARule Parent { get; set; }
        
        /// <summary>
        /// Derived from Parent: it reads the parent's Id, or 0 when Parent is null. The setter
        /// drops any value, so ParentId changes only by assigning Parent.
        /// </summary>
        [XmlElement()]
        public int ParentId { get { return Parent?.Id ?? default(int); } set { } }
    }
}
