/*
 * Wraps TAUserStatus items as repeated tauserstatus elements under a TAUserStatuses root; the
 * constructor ensures a non-null list.
 */
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("TAUserStatuses")]
  public class TAUserStatusesWrapper
  {
    [XmlElement("tauserstatus")]
    public List<TAUserStatus> listTAUserStatuses { get; set; }

    public TAUserStatusesWrapper()
    {
      listTAUserStatuses = new List<TAUserStatus>();
    }
  }
}
