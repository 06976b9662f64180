/*
 * Returns partner contact types inside a data contract; the list starts empty, and DoesNotExist
 * holds -1 as a static value shared by all instances.
 */
using Fentevo.Domain.CodeRegisters;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  [DataContract]
  public class PartnerContactTypeServiceResponse : ServiceResponseBase
  {
      public PartnerContactTypeServiceResponse()
      {
        PartnerContactTypes = new List<PartnerContactType>();
      }

      [DataMember]
      public List<PartnerContactType> PartnerContactTypes { get; set; }

      public static int DoesNotExist = -1;
  }
}
