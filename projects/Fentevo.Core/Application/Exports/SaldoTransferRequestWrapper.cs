/*
 * Wraps a list of SaldoTransferRequest items as repeated SaldoTransferRequest elements under a
 * SaldoTransferRequests root; the list starts empty, not null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("SaldoTransferRequests")]
  public class SaldoTransferRequestWrapper
  {
    [XmlElement("SaldoTransferRequest")]
    public List<SaldoTransferRequest> listSaldoTransferRequest { get; set; }

    public SaldoTransferRequestWrapper()
    {
      listSaldoTransferRequest = new List<SaldoTransferRequest>();
    }
  }
}
