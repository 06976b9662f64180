/*
 * Data-contract reply listing frequent destinations with an Id field; the constructor starts it as
 * a success with an empty list, so a failing handler must overwrite Status and Message.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class FrequentDestinationsResponse : ServiceResponseBase, IServiceResponse
    {
        public FrequentDestinationsResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.FrequentDestinations = new List<FrequentDestination>();
        }

        [DataMember]
        public int Id { set; get; }
        [DataMember]
        public List<FrequentDestination> FrequentDestinations { set; get; }
    }
}
