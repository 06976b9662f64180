/*
 * Data-contract reply listing transport types with an Id field; the constructor starts it as a
 * success with an empty list, so a failing handler must overwrite Status and Message.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;
namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class TransportTypesResponse : ServiceResponseBase, IServiceResponse
    {
        public TransportTypesResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.TransportTypes = new List<TransportType>();
        }

        [DataMember]
        public int Id { set; get; }
        [DataMember]
        public List<TransportType> TransportTypes { set; get; }
    }

}
