/*
 * Response listing phone calls with paged table totals and echo value, and status codes -2 to -4
 * for license, rights and transaction failures; the list stays null until set.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System;

namespace Fentevo.Rest.Shared.Responses
{
    public class PhoneCallServiceResponse : ServiceResponseBase
    {
        public const Int32 StatusInvalidLicense = -2;
        public const Int32 StatusNoRight = -3;
        public const Int32 StatusTransactionError = -4;

        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public int sEcho { get; set; }

        [DataMember]
        public List<Domain.Crm.PhoneCall> PhoneCalls { get; set; }
    }
}
