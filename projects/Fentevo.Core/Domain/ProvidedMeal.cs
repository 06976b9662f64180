/*
 * Records which of breakfast, lunch and dinner were provided on one date, as a table-mapped,
 * serializable row without logic.
 */
using Fentevo.DomainMapper;
using System;
using System.Runtime.Serialization;


namespace Fentevo.Domain
{
    [DBTable]
    [DataContract]
    public class ProvidedMeal
    {
        [PrimaryKey]
        [DataMember]
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so a meal row can exist without a linked travel order.
        /// </summary>
        [Property]
        [DataMember]
        public int? TravelOrderId { get; set; }
        /// <summary>
        /// The column name is given explicitly and marked ReservedKeyword, as DATE is an SQL
        /// keyword.
        /// </summary>
        [Property(Column = "Date", ReservedKeyword = true)]
        [DataMember]
        public DateTime Date { get; set; }
        [Property]
        [DataMember]
        public bool Breakfast { get; set; }
        [Property]
        [DataMember]
        public bool Lunch { get; set; }
        [Property]
        [DataMember]
        public bool Dinner { get; set; }
    }
}
