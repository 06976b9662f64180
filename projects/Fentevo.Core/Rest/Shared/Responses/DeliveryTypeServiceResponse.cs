/*
 * Wraps delivery types returned by a service call; the constructor makes the list empty rather
 * than null, so callers can add to it directly.
 */
using Fentevo.Domain.CodeRegisters;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  public class DeliveryTypeServiceResponse : ServiceResponseBase
  {
      public DeliveryTypeServiceResponse()
      {
        DeliveryTypes = new List<DeliveryType>();
      }

      [DataMember]
      public List<DeliveryType> DeliveryTypes { get; set; }

      public static int DoesNotExist = -1;
  }
}
