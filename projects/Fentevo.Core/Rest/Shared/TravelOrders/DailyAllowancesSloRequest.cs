/*
 * Holds one set of daily allowance rates: reduced, half and full amounts, breakfast reductions for
 * half and full allowances, a private vehicle per-km cost, and the start date.
 */
using System;

namespace Fentevo.Rest.Shared.TravelOrders;

public class DailyAllowancesSloRequest
{
    public int Id { get; set; }
    public decimal ReducedAllowanceAmount { get; set; }
    public decimal HalfAllowanceAmount { get; set; }
    public decimal FullAllowanceAmount { get; set; }
    /// <summary>
    /// Stored as a plain decimal; nothing here checks its range.
    /// </summary>
    public decimal HalfAllowanceReducedPercentageForIncludedBreakfast { get; set; }
    public decimal FullAllowanceReducedPercentageForIncludedBreakfast { get; set; }
    public decimal CostPerKmForPrivateVehicle { get; set; }
    public DateTime ValidFrom { get; set; }
}
