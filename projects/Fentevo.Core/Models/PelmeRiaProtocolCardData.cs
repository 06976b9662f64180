/*
 * Holds card data fields that default to zero, false, empty or DateTime.MinValue. Only code,
 * counter and value modes, the validity range, count, value and name are written as carddata
 * attributes. The remaining fields, such as Pin, Key0, Key1 and Checksum, are XmlIgnore and exist
 * in memory only.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot("carddata")]
public class PelmeRiaProtocolCardData
{
    [XmlIgnore]
    public ushort Roll = 0;
    [XmlIgnore]
    public ushort Group = 0;

    [XmlAttribute("code")]
    public uint Code = 0;
    
    [XmlIgnore]
    public uint Pin = 0;
    [XmlIgnore]
    public byte APBStatus = 0;
    [XmlIgnore]
    public bool LostCard = false;
    [XmlIgnore]
    public bool SupervisorCard = false;

    [XmlAttribute("countermode")]
    public bool CounterMode = false;
    [XmlAttribute("valuemode")]
    public bool ValueMode = false;
    
    [XmlIgnore]
    public byte IdType = 0;

    /// <summary>
    /// ValidFrom and ValidTo both start at DateTime.MinValue, so an unset range is still written,
    /// with that value, rather than omitted.
    /// </summary>
    [XmlAttribute("validfrom")]
    public DateTime ValidFrom = DateTime.MinValue;

    [XmlAttribute("validto")]
    public DateTime ValidTo = DateTime.MinValue;

    [XmlIgnore]
    public ushort LinkCode = 0;
    [XmlIgnore]
    public ushort TemplateNr = 0;
    [XmlIgnore]
    public TimeSpan LastRegisteredTime = TimeSpan.Zero;

    [XmlAttribute("count")]
    public ushort Count = 0;
    
    [XmlAttribute("value")]
    public ushort Value = 0;
    
    [XmlIgnore]
    public ushort UserId = 0;
    [XmlIgnore]
    public byte Company = 0;
    [XmlIgnore]
    public byte Key0 = 0;
    [XmlIgnore]
    public byte Key1 = 0;
    [XmlIgnore]
    public byte Checksum = 0;

    [XmlAttribute("name")]
    public string Name = string.Empty;

    [XmlIgnore]
    public uint CodeOSS = 0;
}
