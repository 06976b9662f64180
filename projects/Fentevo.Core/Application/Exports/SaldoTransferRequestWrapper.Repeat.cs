/*
 * XML envelope for SaldoTransferRequest records: a SaldoTransferRequests root with one
 * SaldoTransferRequest element per item directly beneath it. The list starts empty, never null.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SaldoTransferRequests")]
    public class SaldoTransferRequestWrapper
    {
        public SaldoTransferRequestWrapper()
        {
            listSaldoTransferRequest = new List<SaldoTransferRequest>();
        }

        [XmlElement("SaldoTransferRequest")]
        public List<SaldoTransferRequest> listSaldoTransferRequest { get; set; }
    }
}
