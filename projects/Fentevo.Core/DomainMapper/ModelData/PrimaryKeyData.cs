/*
 * Primary-key metadata for a reflected property, which adds the key's attribute and a sequence
 * name to the shared column data.
 */
using System.Reflection;

namespace Fentevo.DomainMapper.ModelData
{
    public class PrimaryKeyData : PropertyDataBase
    {
        public PrimaryKeyAttribute PropertyAtt { get; set; }
        public string SequenceName { get; set; }
        public PrimaryKeyData(PropertyInfo prop, PrimaryKeyAttribute att) : base(prop) { PropertyAtt = att; }
    }
}
