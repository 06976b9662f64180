/*
 * Defines the XML response for saldo transfer requests. It returns a list of records and a set of
 * failure codes for the inherited `Status`.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.SaldoTransferRequests
{
  [XmlRoot]
  public class SaldoTransferRequestResponse : ServiceResponseBase, IServiceResponse
  {
    /// <summary>
    /// These failure codes are distinct negative numbers from -2 to -7. They only have meaning
    /// together with this response type, since other responses reuse the same numbers.
    /// </summary>
    public const int StatusUserNotManager = -2;
    public const int StatusInvalidProcessingAction = -3;
    public const int StatusInvalidSaldoTransferRequestId = -4;
    public const int StatusAlreadyEpired = -5;
    public const int StatusAlreadyProcessed = -6;
    public const int StatusInvalidPeriod = -7;

    [XmlElement]
    public List<SaldoTransferRequest> SaldoTransferRequest { get; set; }
  }
}
