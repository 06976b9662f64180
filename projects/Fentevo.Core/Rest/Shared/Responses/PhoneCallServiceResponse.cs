/*
 * Returns phone calls with three paging counters and codes -2 to -4; with no constructor,
 * PhoneCalls stays null until the service fills it.
 */
using Fentevo.Domain.Crm;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  public class PhoneCallServiceResponse : ServiceResponseBase
  {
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
      public List<PhoneCall> PhoneCalls { get; set; }
  }
}
