namespace Fentevo.DomainMapper
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public class BelongsToAttribute : Attribute
    {
        // the database column not the property of the class.
        public string Column { get; set; }
        /// <summary>
        /// This marks a column name that collides with an SQL keyword.
        /// </summary>
        public bool ReservedKeyword { get; set; }

        public BelongsToAttribute()
        {

        }
    }

}
