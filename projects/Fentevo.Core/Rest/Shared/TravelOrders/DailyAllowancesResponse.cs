/*
 * Data-contract reply listing daily allowances with an Id field; the constructor sets a success
 * status and an empty list, so a failing handler must overwrite Status and Message.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class DailyAllowancesResponse : ServiceResponseBase, IServiceResponse
    {
        public DailyAllowancesResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.DailyAllowances = new List<DailyAllowance>();
        }
        [DataMember]
        public int Id { set; get; }
        [DataMember]
        public List<DailyAllowance> DailyAllowances { set; get; }
    }
}
