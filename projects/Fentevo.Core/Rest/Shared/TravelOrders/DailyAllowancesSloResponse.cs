/*
 * Carries an identifier and a list of daily allowance records as a data contract; each new
 * instance sets the inherited Status and Message to success.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Shared.TravelOrders;

[DataContract]
public class DailyAllowancesSloResponse : ServiceResponseBase, IServiceResponse
{
    public const int DailyAllowanceSloUnknown = -4;

    public DailyAllowancesSloResponse()
    {
        Status = 0;
        Message = "Success";
        // Starting with an empty list lets callers add records without first checking for null.
        DailyAllowancesSlo = new List<DailyAllowanceSlo>();
    }

    [DataMember]
    public int Id { get; set; }

    [DataMember]
    public List<DailyAllowanceSlo> DailyAllowancesSlo { get; set; }
}
