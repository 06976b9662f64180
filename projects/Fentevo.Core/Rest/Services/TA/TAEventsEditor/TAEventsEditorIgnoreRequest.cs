/*
 * Binds an Id and an IgnoreInTA flag as XML attributes, and a ChangeInfo child element.
 */
using System;
using System.Xml.Serialization;
using Fentevo.Models;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

[XmlRoot]
public class TAEventsEditorIgnoreRequest
{
  public TAEventsEditorIgnoreRequest()
  {
    // ChangeInfo stays non-null when the XML omits it.
    ChangeInfo = new TAChangeInfo();
  }

  [XmlAttribute]
  public int Id { get; set; }

  [XmlAttribute]
  public Boolean IgnoreInTA { get; set; }

  [XmlElement]
  public TAChangeInfo ChangeInfo { get; set; }
}
