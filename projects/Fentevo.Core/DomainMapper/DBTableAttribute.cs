/*
 * Class-level attribute holding table mapping options: two table-name strings, a reserved-keyword
 * flag and a mobile-use flag that starts false.
 */
namespace Fentevo.DomainMapper
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    public class DBTableAttribute : Attribute
    {
        public string DBTable { get; set; }

        public DBTableAttribute()
        {
            this.usedInMobile = false;
        }

        public string Table { get; set; }
        public bool ReservedKeyword { get; set; }

        private bool usedInMobile = false;
        public bool UsedInMobile
        {
            get { return usedInMobile; }
            set { usedInMobile = value; }
        }
    }
}
