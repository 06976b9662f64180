/*
 * Response carrying partner types, with -1 as DoesNotExist and a list the constructor starts empty
 * so it is never null by default.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.CodeRegisters;

namespace Fentevo.Rest.Shared.Responses
{
    public class PartnerTypeServiceResponse: ServiceResponseBase
    {
        public static int DoesNotExist = -1;

        public PartnerTypeServiceResponse()
            : base()
        {
            PartnerTypes = new List<PartnerType>();
        }

        [System.Runtime.Serialization.DataMember]
        public List<PartnerType> PartnerTypes { get; set; }
    }
}
