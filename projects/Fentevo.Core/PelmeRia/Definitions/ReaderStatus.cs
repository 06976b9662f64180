/*
 * Snapshot of one reader's state: block status, card presence, card number and last event byte. It
 * is marked for both DataContract and XmlSerializer, and XmlSerializer writes each property as an
 * XML attribute.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace PelmeRia.Definitions
{
    /// <summary>
    /// Reader status for software to communicate with controller
    /// </summary>
    [DataContract]
    [XmlRoot]
    public class ReaderStatus
    {
        [DataMember][XmlAttribute] public PelmeRiaReaderBlockStatuses ReaderBlocked {  get; set; }
        [DataMember][XmlAttribute] public PelmeRiaCardPresentStatuses CardPresent { get; set; }
        [DataMember][XmlAttribute] public string CardNumber { get; set; }
        [DataMember][XmlAttribute] public byte   LastEvent { get; set; }
    }
}
