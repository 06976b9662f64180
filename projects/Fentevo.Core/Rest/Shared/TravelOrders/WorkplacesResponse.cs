/*
 * Data-contract reply listing workplaces; it starts as a success with an empty list, so a failing
 * handler must overwrite Status and Message.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class WorkplacesResponse : ServiceResponseBase, IServiceResponse
    {

        public WorkplacesResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.Workplaces = new List<Workplace>();
        }

        /// <summary>
        /// Negative result code for this reply; as a constant it is not serialized.
        /// </summary>
        public const int StatusUnknownWorkplace = -4;

        [DataMember]
        public List<Workplace> Workplaces { set; get; }
    }
}
