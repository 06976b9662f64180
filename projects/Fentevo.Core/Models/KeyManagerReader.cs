/*
 * One reader slot of a key manager controller in XML form. Reader number, names, event time and
 * the last-event and current KeyManagerStatus values are attributes, and the optional User in
 * KeyTag is written as a child element.
 */
using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;

namespace Fentevo.Models;

[XmlRoot("keymanagerreader")]
public class KeyManagerReader
{
    [XmlAttribute("readernumber")]
    public int ReaderNumber;

    [XmlAttribute("readername")]
    public string ReaderName;

    [XmlAttribute("username")]
    public string UserName;

    [XmlAttribute("eventtime")]
    public DateTime EventTime;

    [XmlAttribute("eventstatus")]
    public KeyManagerStatus EventStatus;

    [XmlAttribute("currentstatus")]
    public KeyManagerStatus CurrentStatus;

    [XmlElement]
    public User? KeyTag { get; set; }

    public KeyManagerReader()
    {
        this.ReaderNumber = 0;
        this.ReaderName = string.Empty;
        this.UserName = string.Empty;
        // DateTime.MinValue is the value EventTime holds and serializes when no time has been
        // assigned.
        this.EventTime = DateTime.MinValue;
        this.EventStatus = default;
        this.CurrentStatus = default;
    }

    /// <summary>
    /// Uses the same defaults as the parameterless constructor but takes the reader number, which
    /// is how KeyManagerController numbers its slots 1 to maxReaders.
    /// </summary>
    public KeyManagerReader(int readerNumber)
    {
        this.ReaderNumber = readerNumber;
        this.ReaderName = string.Empty;
        this.UserName = string.Empty;
        this.EventTime = DateTime.MinValue;
        this.EventStatus = default;
        this.CurrentStatus = default;
    }
}
