/*
 * XML reply that carries a card's status and data; it starts as success (0), and -1 means
 * insufficient rights.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.Models;
using PelmeRia;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;


namespace Fentevo.Rest.Services.Apps.EPurseSetCard
{
  [XmlRoot("appepursesetcardservice_response")]
  public class AppEPurseSetCardServiceResponse : ServiceResponseBase
  {
    public const int InsufficientRights = -1;
    public AppEPurseSetCardServiceResponse()
    {
      Status = 0;
      Message = "Success";
    }

    /// <summary>
    /// Both members are types from the PelmeRia namespace and are written as cardstatus and
    /// carddata elements.
    /// </summary>
    [XmlElement("cardstatus")]
    public PelmeRiaProtocolCardStatus CardStatus { get; set; }

    [XmlElement("carddata")]
    public PelmeRiaProtocolCardData CardData { get; set; }
  }
}
