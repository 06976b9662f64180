/*
 * Response carrying partner contact types; DoesNotExist marks a missing record with -1 and the
 * constructor starts the list empty so it is never null by default.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.Domain.CodeRegisters;

namespace Fentevo.Rest.Shared.Responses
{
    public class PartnerContactTypeServiceResponse: ServiceResponseBase
    {
        public static int DoesNotExist = -1;

        public PartnerContactTypeServiceResponse()
            : base()
        {
            PartnerContactTypes = new List<PartnerContactType>();
        }

        [System.Runtime.Serialization.DataMember]
        public List<PartnerContactType> PartnerContactTypes { get; set; }
    }
}
