/*
 * Carries a list of DeliveryType records in a service response; the constructor starts it empty,
 * so a response has a list unless a caller replaces it.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.CodeRegisters;

namespace Fentevo.Rest.Shared.Responses
{
    public class DeliveryTypeServiceResponse: ServiceResponseBase
    {
        public static int DoesNotExist = -1;

        public DeliveryTypeServiceResponse()
            : base()
        {
            DeliveryTypes = new List<DeliveryType>();
        }

        [System.Runtime.Serialization.DataMember]
        public List<DeliveryType> DeliveryTypes { get; set; }
    }
}
