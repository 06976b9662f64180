/*
 * Wraps ViewObject items as repeated lowercase viewobject elements under a ViewObjects root,
 * starting from an empty list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("ViewObjects")]
  public class ViewObjectsWrapper
  {
    [XmlElement("viewobject")]
    public List<ViewObject> listViewObjects { get; set; }

    public ViewObjectsWrapper()
    {
      listViewObjects = new List<ViewObject>();
    }
  }
}
