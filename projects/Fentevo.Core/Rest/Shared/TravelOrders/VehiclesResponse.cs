/*
 * Data-contract reply listing vehicles with an Id field; the constructor starts it as a success
 * with an empty list, so a failing handler must overwrite Status and Message.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class VehiclesResponse : ServiceResponseBase, IServiceResponse
    {
        public VehiclesResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.Vehicles = new List<Vehicle>();
        }

        [DataMember]
        public int Id { set; get; }
        [DataMember]
        public List<Vehicle> Vehicles { set; get; }
    }
}
