/*
 * Describes an XML request that pairs a controller id, sent as an attribute, with the card data
 * for that controller, sent as an element.
 */
using Fentevo.FentevoLib;
using Fentevo.Models;
using PelmeRia;
using System.Xml.Serialization;


namespace Fentevo.Rest.Services.Apps.EPurseSetCard
{
  [XmlRoot("appepursesetcardservice_request")]
  public class AppEPurseSetCardServiceRequest
	{
    /// <summary>
    /// XmlSerializer needs this public parameterless constructor to create the request.
    /// </summary>
    public AppEPurseSetCardServiceRequest()	{}

    /// <summary>
    /// If the attribute is missing, ControllerId stays 0.
    /// </summary>
    [XmlAttribute("controllerid")]
    public int ControllerId { get; set; }

    /// <summary>
    /// Card payload for the controller identified by ControllerId.
    /// </summary>
    [XmlElement("carddata")]
    public PelmeRiaProtocolCardData CardData { get; set; }
  }
}
