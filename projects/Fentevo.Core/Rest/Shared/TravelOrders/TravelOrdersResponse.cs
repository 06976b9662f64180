/*
 * Reply listing travel orders, starting as a success with an empty list, together with the result
 * codes that travel-order operations report. The file also holds a plain id-and-name request type
 * for travel purposes.
 */
namespace Fentevo.Rest.Shared.TravelOrders
{
    using Fentevo.Domain;
    using Fentevo.Rest.Shared.Responses;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class TravelOrdersResponse : ServiceResponseBase, IServiceResponse
    {
        public TravelOrdersResponse() 
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.TravelOrders = new List<TravelOrder>();
        }

        /// <summary>
        /// Negative result codes for travel-order failures; as constants they are not serialized
        /// with the reply.
        /// </summary>
        public const int UnknownSuperior = -10;

        public const int ExchangeRateParsingError = -11;

        public const int ExchangeRateHostError = -11;

        public const int GetTravelExpenseFailure = -13;

        public const int TravelExpenseGetFileAttachmentFailure = -14;

        [DataMember]
        public List<TravelOrder> TravelOrders { get; set; }
    }

    public class TravelPurposesServiceRequest
    {
        public TravelPurposesServiceRequest()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
    }
}
