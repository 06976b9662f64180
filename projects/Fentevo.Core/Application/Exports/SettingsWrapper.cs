/*
 * Wraps Setting items as repeated lowercase setting elements under a Settings root; the list
 * starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("Settings")]
  public class SettingsWrapper
  {
    [XmlElement("setting")]
    public List<Setting> listSettings { get; set; }

    public SettingsWrapper()
    {
      listSettings = new List<Setting>();
    }
  }
}
