/*
 * Reply listing travel purposes with an Id field; it starts as a success, but its constructor
 * leaves TravelPurposes null until a handler assigns the list.
 */
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;
using Fentevo.Domain;
using System.Collections.Generic;


namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class TravelPurposesServiceResponse : ServiceResponseBase, IServiceResponse
    {
        public TravelPurposesServiceResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
        }

        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public List<TravelPurpose> TravelPurposes { get; set; }

    }

}
