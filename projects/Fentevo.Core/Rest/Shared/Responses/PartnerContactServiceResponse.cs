/*
 * Returns partner contacts together with the counters iTotalRecords, iTotalDisplayRecords and
 * sEcho; the constructor starts the contacts list empty, and codes -2 to -4 report license, right
 * and transaction failures.
 */
using Fentevo.Domain.Crm;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  public class PartnerContactServiceResponse : ServiceResponseBase
  {
      public PartnerContactServiceResponse()
      {
        PartnerContacts = new List<PartnerContact>();
      }

      public const int StatusInvalidLicense = -2;

      public const int StatusNoRight = -3;

      public const int StatusTransactionError = -4;

      [DataMember]
      public int iTotalRecords { get; set; }

      [DataMember]
      public int iTotalDisplayRecords { get; set; }

      [DataMember]
      public int sEcho { get; set; }

      [DataMember]
      public List<PartnerContact> PartnerContacts { get; set; }

      public static int DoesNotExist = -1;
  }
}
