/*
 * Card status whose only XML output is the cardtype attribute; every other field, including both
 * card number halves, is XmlIgnore.
 */
using System.Xml.Serialization;
using PelmeRia;

namespace Fentevo.Models;

[XmlRoot("cardstatus")]
public class PelmeRiaProtocolCardStatus
{
    [XmlIgnore]
    public bool IsCardNew;
    [XmlIgnore]
    public bool IsCardPresent;
    [XmlIgnore]
    public ProtocolCardError ErrorCode;
    
    [XmlIgnore]
    public uint CardNumLow;
    [XmlIgnore]
    public uint CardNumHi;
    [XmlIgnore]
    public uint Address;
    [XmlIgnore]
    public uint Length;
    [XmlIgnore]
    public ProtocolCardControllerKey KeyNr;

    [XmlAttribute("cardtype")]
    public ProtocolCardType CardType;
    [XmlIgnore]
    public ProtocolCardFile CardFile;
    [XmlIgnore]
    public ProtocolCardFileType CardFileType;
    [XmlIgnore]
    public ProtocolCardCommand Command;
    
    [XmlIgnore]
    public ulong CardSerial
    {
        // Joins the two 32-bit halves; for example, CardNumHi 1 and CardNumLow 5 give 4294967301.
        // The setter splits a ulong back into the same two halves.
        get => ((ulong)this.CardNumHi << 32) | (ulong)this.CardNumLow;
        set
        {
            this.CardNumLow = (uint)(value & uint.MaxValue);
            this.CardNumHi = (uint)((value >> 32) & uint.MaxValue);
        }
    }
}
