/*
 * Returns partner addresses in a list the constructor starts empty, and defines codes -2 to -4 for
 * an invalid license, a missing right and a transaction error.
 */
using Fentevo.Domain.Crm;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  public class PartnerAddressServiceResponse : ServiceResponseBase
  {
      public PartnerAddressServiceResponse()
      {
        PartnerAddresses = new List<PartnerAddress>();
      }

      public const int StatusInvalidLicense = -2;

      public const int StatusNoRight = -3;

      public const int StatusTransactionError = -4;

      [DataMember]
      public List<PartnerAddress> PartnerAddresses { get; set; }

      public static int DoesNotExist = -1;
  }
}
