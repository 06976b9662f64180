/*
 * Keyword/value settings tied to a controller through Parent, persisted and written as XML
 * attributes, plus a comparer that treats two parameters as equal when their keywords match,
 * whatever their values.
 */
using System;
using System.Collections.Generic;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("parameter")]
    [DBTable(UsedInMobile = true)]
    public class ControllerParameter : FentevoObject
    {
        /// <summary>
        /// Shared comparer instance; for example ("Place","3") and ("Place","7") on any parent
        /// count as the same parameter.
        /// </summary>
        public static readonly ControllerParameterKeywordEqualityComparer KeywordEqualityComparer = new ControllerParameterKeywordEqualityComparer();

        public ControllerParameter() { }

        public ControllerParameter(int parent, string keyword, string value)
        {
            this.Parent = parent;
            this.Keyword = keyword;
            this.Value = value;
        }

        [XmlAttribute("keyword")]
        [Property]
        public String Keyword { get; set; }
        
        [XmlAttribute("value")]
        [Property]
        public String Value { get; set; }

        [XmlAttribute]
        [Property]
        public int Parent { get; set; }
    }

    public class ControllerParameterKeywordEqualityComparer : IEqualityComparer<ControllerParameter>
    {
        public bool Equals(ControllerParameter parameter1, ControllerParameter parameter2)
        {
            return parameter1.Keyword == parameter2.Keyword;
        }

        /// <summary>
        /// Keyword must be non-null here, since its hash code is taken directly.
        /// </summary>
        public int GetHashCode(ControllerParameter parameter)
        {
            return parameter.Keyword.GetHashCode();
        }
    }
}
