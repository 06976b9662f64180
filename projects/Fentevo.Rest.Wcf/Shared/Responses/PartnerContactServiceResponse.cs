/*
 * Response carrying partner contacts for paged tables, with the same status values as the partner
 * address response and a list the constructor starts empty.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using System;

namespace Fentevo.Rest.Shared.Responses
{
    public class PartnerContactServiceResponse : ServiceResponseBase
    {
        public static int DoesNotExist = -1;

        public const Int32 StatusInvalidLicense = -2;
        public const Int32 StatusNoRight = -3;
        public const Int32 StatusTransactionError = -4;

        public PartnerContactServiceResponse()
            : base()
        {
            PartnerContacts = new List<PartnerContact>();
        }

        /// <summary>
        /// iTotalRecords, iTotalDisplayRecords and sEcho stay 0 until the service fills them.
        /// </summary>
        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public int sEcho { get; set; }

        [DataMember]
        public List<PartnerContact> PartnerContacts { get; set; }
    }
}
