/*
 * Request body for hotel hardware setup that can be serialized both as XML and as a data contract.
 * Every member carries DataMember as well as XmlAttribute or XmlElement. In the XML form, each
 * scalar is an attribute named after its property.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot]
  [DataContract]
  public class HotelHardwareRequest
  {
    /// <summary>
    /// XmlSerializer needs this parameterless constructor.
    /// </summary>
    public HotelHardwareRequest() { }

    [XmlAttribute]
    [DataMember]
    public int PlaceId { get; set; }
    [XmlAttribute]
    [DataMember]  
    public string LocationName { get; set; }
    [XmlAttribute]
    [DataMember]
        public int ControllerId { get; set; }
    [XmlAttribute]
    [DataMember]
    public int HotelKitId { get; set; }
    [XmlAttribute]
    [DataMember]
    public int ReaderNumber { get; set; }
    [XmlAttribute]
    [DataMember]
    public int CommunicationLineId { get; set; }
    [XmlAttribute]
    [DataMember]
    public int ControllerAddress { get; set; }
    [XmlAttribute]
    [DataMember]
    public bool IsCommonAccess { get; set; }
    [XmlAttribute]
    [DataMember]
    public bool IsEmbeadedCommunication { get; set; }
    [XmlAttribute]
    [DataMember]
    public string CommunicationLineAddress { get; set; }
    [XmlAttribute]
    [DataMember]
    public string Address { get; set; }

    [XmlElement]
    [DataMember]
    public List<GuestCard> GuestCards { get; set; }

    /// <summary>
    /// In XML, each common place id becomes its own CommonPlaceIds element.
    /// </summary>
    [XmlElement]
    [DataMember]
    public List<int> CommonPlaceIds { get; set; }
  }
}
