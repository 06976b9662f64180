/*
 * Data-contract reply listing companies, with an Id field; it starts as a success with an empty
 * list, so a failing handler must overwrite Status and Message.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class CompaniesResponse : ServiceResponseBase, IServiceResponse
    {
        public CompaniesResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.Companies = new List<Company>();
        }

        [DataMember]
        public int Id { set; get; }

        [DataMember]
        public List<Company> Companies { set; get; }
    }
}
