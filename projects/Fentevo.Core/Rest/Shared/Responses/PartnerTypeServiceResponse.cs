/*
 * Returns partner types; the constructor starts the list empty so a fresh instance never holds
 * null, and DoesNotExist is -1.
 */
using Fentevo.Domain.CodeRegisters;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  public class PartnerTypeServiceResponse : ServiceResponseBase
  {
      public PartnerTypeServiceResponse()
      {
        PartnerTypes = new List<PartnerType>();
      }

      [DataMember]
      public List<PartnerType> PartnerTypes { get; set; }

      public static int DoesNotExist = -1;
  }
}
