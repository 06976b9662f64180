/*
 * Holds one action in a function group: a function number, a macro, a place and the owning group's
 * id. The constants name the foreign-key columns for the group and the place.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot("funcgroupitem")]
    [DBTable]
    public class FuncGroupItem : FentevoObject
    {
        public const string FK_FUNCGROUP = "FuncGroupId";
        public const string FK_PLACE = "PlaceId";

        /// <summary>
        /// The column name is marked as a reserved keyword for the mapper, since "Function" can
        /// clash with SQL syntax.
        /// </summary>
        [Property(Column = "Function", ReservedKeyword = true)]
        [XmlAttribute("function")]
        public int Function { get; set; }

        [Property]
        [XmlAttribute("macroid")]
        public int MacroId { get; set; }

        [Property]
        [XmlAttribute("placeid")]
        public int PlaceId { get; set; }

        [Property]
        [XmlAttribute("funcgroup")]
        public int FuncGroupId { get; set; }
    }
}
