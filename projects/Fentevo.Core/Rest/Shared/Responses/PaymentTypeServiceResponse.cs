/*
 * Returns payment types in a data contract, with the list created empty by the constructor and
 * DoesNotExist set to -1.
 */
using Fentevo.Domain.CodeRegisters;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  [DataContract]
  public class PaymentTypeServiceResponse : ServiceResponseBase
  {
      public PaymentTypeServiceResponse()
      {
        PaymentTypes = new List<PaymentType>();
      }

      [DataMember]
      public List<PaymentType> PaymentTypes { get; set; }

      public static int DoesNotExist = -1;
  }
}
