/*
 * Reply holding one exchange rate; it starts as a success, and ExchangeRate stays 0 until a
 * handler sets it.
 */
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class ExchangeRateResponse : ServiceResponseBase, IServiceResponse
    {
        public ExchangeRateResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
        }
        [DataMember]
        public decimal ExchangeRate { set; get; }
    }
}
