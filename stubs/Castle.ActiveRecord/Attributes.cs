// Stand-in for Castle.ActiveRecord (the library is not served): the attributes that mark a class and
// its members as persisted by ActiveRecord. ActiveRecordStarter maps the marked classes to NHibernate.
using System;

namespace Castle.ActiveRecord
{
    /// <summary>Marks a class as an ActiveRecord entity; Table defaults to the class name.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ActiveRecordAttribute : Attribute
    {
        public ActiveRecordAttribute() { }

        public ActiveRecordAttribute(string table)
        {
            Table = table;
        }

        public string Table { get; set; }
    }

    /// <summary>Marks a property as a column; Column defaults to the property name.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyAttribute : Attribute
    {
        public PropertyAttribute() { }

        public PropertyAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; set; }
        public string Default { get; set; }
    }

    /// <summary>Marks the identifier property; the database generates its value.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute() { }

        public PrimaryKeyAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; set; }
    }

    /// <summary>Base class of ActiveRecord entities; also the key of the one configuration.</summary>
    public abstract class ActiveRecordBase
    {
    }

    public abstract class ActiveRecordBase<T> : ActiveRecordBase
    {
    }
}
