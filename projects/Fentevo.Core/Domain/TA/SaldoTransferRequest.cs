/*
 * Stores a user's saldo transfer request for one month and year. It holds the requested and
 * approved amounts, a status, the processing user's id, and a comment from each side.
 */
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.TA;

/// <summary>
/// Represents the request for saldo transfer.
/// </summary>
[DBTable]
public class SaldoTransferRequest
{
    [PrimaryKey]
    [XmlAttribute]
    public int Id { get; set; }
    [Property]
    [XmlAttribute]
    public int UserId { get; set; }
    [Property]
    [XmlAttribute]
    public int Month { get; set; }
    [Property]
    [XmlAttribute]
    public int Year { get; set; }
    [Property]
    [XmlAttribute]
    public int RequestedTransfer { get; set; }
    [Property]
    [XmlAttribute]
    public int ApprovedTransfer { get; set; }
    [Property]
    [XmlAttribute]
    public SaldoTransferRequestStatus Status { get; set; }
    [Property]
    [XmlAttribute]
    public int ProcessedBy { get; set; }
    [Property]
    [XmlAttribute]
    public string RequestComment { get; set; }
    [Property]
    [XmlAttribute]
    public string ProcessComment { get; set; }

    /// <summary>
    /// Firstname through PLastname have no Property attribute, so they are written as XML
    /// attributes but are not mapped to table columns.
    /// </summary>
    [XmlAttribute]
    public string Firstname { get; set; }
    [XmlAttribute]
    public string Lastname { get; set; }
    [XmlAttribute]
    public string PFirstname { get; set; }
    [XmlAttribute]
    public string PLastname { get; set; }
}
