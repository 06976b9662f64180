/*
 * Column metadata shared by primary-key and ordinary properties: the reflected property, its
 * column name and types, and length, precision and scale. Only the property is set at
 * construction, so the other fields keep their defaults (null or zero) until assigned.
 */
using System.Data;
using System.Reflection;
using System.Security.Cryptography;

namespace Fentevo.DomainMapper.ModelData
{
    public abstract class PropertyDataBase
    {
        public PropertyAttribute PropertyAtt { get; set; }
        public PropertyInfo Property { get; set; }
        public string Column { get; set; }
        public string ColumnType { get; set; }
        public string SqlType { get; set; }
        public DbType DbType { get; set; }
        public int Length { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public PropertyDataBase(PropertyInfo prop)
        {
            Property = prop;
        }
    }
}
