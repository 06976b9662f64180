/*
 * Reply listing travel expense types with an Id field. It starts as a success, but unlike the
 * company or vehicle replies, its constructor leaves TravelExpenseTypes null until a handler
 * assigns it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class TravelExpenseTypesResponse : ServiceResponseBase, IServiceResponse
    {
        public TravelExpenseTypesResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
        }

        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public List<TravelExpenseType> TravelExpenseTypes { get; set; }
    }

}
