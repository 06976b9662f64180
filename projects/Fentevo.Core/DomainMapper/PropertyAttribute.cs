namespace Fentevo.DomainMapper
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyAttribute : Attribute
    {
        public PropertyAttribute(string column)
        {
            Column = column;
        }

        public PropertyAttribute()
        {
        }

        // default value
        public string Default {get;set;}
        
        // if index will be created and for which columns
        public string Index {get;set;}
        
        // column name 
        public string Column { get; set; }

        // dbtype with any dimentions.
        public string ColumnType { get; set; }
  
        // number of varchar dimensions
        public int Length { get; set; }

        /// <summary>
        /// This is the total number of digits for numeric columns.
        /// </summary>
        public int Precision { get; set; }

        /// <summary>
        /// This is the number of digits after the decimal point.
        /// </summary>
        public int Scale { get; set; }

        // sometimes we need to overwrite what we generate. Will be used for creating table.
        public string SqlType { get; set; }

		// check constrainsts
        public string Check { get; set; }
		
		// unique column
        public bool Unique { get; set; }


        // not null column
        public bool notNull { get; set; }

        /// <summary>
        /// This flag is only stored here.
        /// </summary>
        public bool isOverride { get; set; }

        // is this a reserved keyword
        public bool ReservedKeyword { get; set; }

        /// <summary>
        /// This flag is only stored here.
        /// </summary>
        public bool IsEncrypted { get; set; }

        /// <summary>
        /// This property holds a name as text, unlike the BelongsToAttribute class.
        /// </summary>
        public String BelongsTo { get; set; }

        /// <summary>
        /// This holds the name of another property as text.
        /// </summary>
        public String BlindIndexOf { get; set; }

        /// <summary>
        /// This is the referenced entity type.
        /// </summary>
        public Type ForeignKey { get; set; }
    }
}
