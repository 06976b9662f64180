/*
 * Holds allowance amounts, two breakfast reduction percentages, a per-km private vehicle cost and
 * a start date as a plain record with no logic; DBTable and Property mark it for the DomainMapper
 * table mapping, while DataContract and DataMember make each property serializable.
 */
using Fentevo.DomainMapper;
using System;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
    [DBTable]
    [DataContract]
    public class DailyAllowanceSlo : FentevoObject
    {
        [Property]
        [DataMember]
        public decimal ReducedAllowanceAmount { get; set; }

        [Property]
        [DataMember]
        public decimal HalfAllowanceAmount { get; set; }

        [Property]
        [DataMember]
        public decimal FullAllowanceAmount { get; set; }

        /// <summary>
        /// Stored as a plain decimal; nothing here limits its range or applies it to the half
        /// amount.
        /// </summary>
        [Property]
        [DataMember]
        public decimal HalfAllowanceReducedPercentageForIncludedBreakfast { get; set; }

        [Property]
        [DataMember]
        public decimal FullAllowanceReducedPercentageForIncludedBreakfast { get; set; }

        [Property]
        [DataMember]
        public decimal CostPerKmForPrivateVehicle { get; set; }

        [Property]
        [DataMember]
        public DateTime ValidFrom { get; set; }
    }
}
