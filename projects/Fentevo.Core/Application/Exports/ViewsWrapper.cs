/*
 * Wraps View items as repeated lowercase view elements under a Views root.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("Views")]
  public class ViewsWrapper
  {
    [XmlElement("view")]
    public List<View> listViews { get; set; }

    public ViewsWrapper()
    {
      listViews = new List<View>();
    }
  }
}
