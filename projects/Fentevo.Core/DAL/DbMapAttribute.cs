using System;
using System.Data;

namespace Fentevo.DAL
{
    /// <summary>
    /// Describes the table a hand-written map class works on: its name and its primary key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DbMapAttribute : Attribute
    {
        public string TableName { get; set; }
        public string PrimaryKeyName { get; set; }
        public bool PrimaryKeyAutoincremented { get; set; }
        public DbType PrimaryKeyType { get; set; }
        public Type PrimaryKeyClrType { get; set; }
        public string PrimaryKeyClassPropertyName { get; set; }
    }

    /// <summary>
    /// Pairs one column of a map's table with the class property it is read into; one per column,
    /// in the column order the map reads them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DbMapFieldAttribute : Attribute
    {
        public string DbFieldName { get; set; }
        public DbType DbType { get; set; }
        public string ClassPropertyName { get; set; }
    }
}
