/*
 * XML reply for screen keypad calls. Unlike the other responses here, its failure codes are
 * positive, 1 to 6, and the constructor sets 0 as success.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using System.Collections.Generic;
using Fentevo.Rest.Shared.Responses;


namespace Fentevo.Rest.Services.Apps.ScreenKeypads
{

  [XmlRootAttribute]
  public class ScreenKeypadsServiceResponse: ServiceResponseBase
  {
    public const int StatusMissingLicense = 1;
    public const int StatusScreenKeypadCannotBeDeleted = 2;
    public const int InsufficientRights   = 3;
    public const int StatusExportFailed   = 4;
    public const int StatusImportFailed   = 5;
    public const int StatusInvalidFileName = 6;

    public ScreenKeypadsServiceResponse() 
    {
      Status = 0;
      Message = "Success";
    }

    [XmlElement("keypad")]
    public List<ScrKeypad> ScreenKeypads { get; set; }

    /// <summary>
    /// Each locker string becomes its own lockers element.
    /// </summary>
    [XmlElement("lockers")]
    public List<string> Lockers { get; set; }
  }
}
