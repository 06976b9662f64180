namespace Fentevo.DomainMapper
{
    using System;

    /// define the column of the primary key
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
        // the database column not the property of the class.
        public string Column { get; set; }

        /// <summary>
        /// This is the database type of the key column.
        /// </summary>
        public string ColumnType { get; set; }

        /// <summary>
        /// This is the column length for sized key types.
        /// </summary>
        public int Length { get; set; }

        public PrimaryKeyAttribute()
        {
        }
    }
}
