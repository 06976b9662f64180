/*
 * Defines the XML request for saldo transfer requests. It carries the fields of one request
 * record, plus a group of optional filters.
 */
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.SaldoTransferRequests
{
  [XmlRoot("SaldoTransferRequestRequest")]
  public class SaldoTransferRequestRequest
  {
    [XmlElement]
    public int Id { get; set; }
    [XmlElement]
    public int UserId { get; set; }
    [XmlElement]
    public int Month { get; set; }
    [XmlElement]
    public int Year { get; set; }
    [XmlElement]
    public int RequestedTransfer { get; set; }
    /// <summary>
    /// `Month`, `Year`, `RequestedTransfer` and `ApprovedTransfer` are plain ints. When their
    /// element is missing they read as 0, so a missing value can't be told apart from a real zero.
    /// </summary>
    [XmlElement]
    public int ApprovedTransfer { get; set; }
    [XmlElement]
    public SaldoTransferRequestStatus Status { get; set; }
    [XmlElement]
    public string RequestComment { get; set; }
    [XmlElement]
    public string ProcessComment { get; set; }
    #region Filters
    /// <summary>
    /// The filters are nullable ints, nullable enums or strings, so each one stays null when its
    /// element is left out. That lets a missing filter be told apart from one set to 0.
    /// </summary>
    [XmlElement]
    public int? FilterId { get; set; }
    [XmlElement]
    public string FilterUser { get; set; }
    [XmlElement]
    public int? FilterMonth { get; set; }
    [XmlElement]
    public int? FilterYear { get; set; }
    [XmlElement]
    public SaldoTransferRequestStatus? FilterStatus { get; set; }
    [XmlElement]
    public string FilterRequestComment { get; set; }
    [XmlElement]
    public string FilterProcessComment { get; set; }

    [XmlElement]
    public string FilterPUser { get; set; }
    #endregion
  }
}
