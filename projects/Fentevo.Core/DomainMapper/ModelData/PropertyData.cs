/*
 * Column metadata for an ordinary mapped property, which adds default, index name, check,
 * uniqueness, nullability, override flag and a foreign-key target to the shared fields. The
 * constructor stores the attribute in the inherited PropertyAtt.
 */
using System.Reflection;

namespace Fentevo.DomainMapper.ModelData
{
    public class PropertyData : PropertyDataBase
    {
        public string Default { get; set; }
        public string Index { get; set; }
        public string Check { get; set; }
        public bool Unique { get; set; }
        public bool notNull { get; set; }
        public bool isOverride { get; set; }
        public ForeignKeyData ForeignKey { get; set; }


        public PropertyData(PropertyInfo prop, PropertyAttribute att) : base(prop) { PropertyAtt = att; }
        public string ToString() { return this.Property.Name; }
    }
}
