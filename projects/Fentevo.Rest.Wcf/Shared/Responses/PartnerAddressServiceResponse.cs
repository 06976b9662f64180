/*
 * Response carrying partner addresses, with -1 for a missing record and -2 to -4 for license,
 * rights and transaction failures; the constructor starts the list empty.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using System;

namespace Fentevo.Rest.Shared.Responses
{
    public class PartnerAddressServiceResponse : ServiceResponseBase
    {
        public static int DoesNotExist = -1;

        public const Int32 StatusInvalidLicense = -2;
        public const Int32 StatusNoRight = -3;
        public const Int32 StatusTransactionError = -4;

        public PartnerAddressServiceResponse()
            : base()
        {
            PartnerAddresses = new List<PartnerAddress>();
        }

        [DataMember]
        public List<PartnerAddress> PartnerAddresses { get; set; }
    }
}
