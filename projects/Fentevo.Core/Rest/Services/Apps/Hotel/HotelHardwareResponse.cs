/*
 * XML reply for hotel hardware calls; the constants are its failure Status values, and GuestCards
 * returns the cards as repeated elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;


namespace Fentevo.Rest.Services.Apps.Hotel
{
  [XmlRoot]
  public class HotelHardwareResponse : ServiceResponseBase  
  {

    public const int StatusCommLineEmptyOrAlreadyPresent = -1;
    public const int NoControllerForSelectedId = -2;
    public const int NoProtocolReadersOnController = -3;
    public const int StatusProtocolAddressInUse = -4;
    public const int StatusControllerNotFound = -5;
    public HotelHardwareResponse()
    {
      // The list starts empty so handlers can add cards without a null check.
      GuestCards = new List<GuestCard>();
    }

        [XmlElement]
        public List<GuestCard> GuestCards { get; set; }
    }
}
