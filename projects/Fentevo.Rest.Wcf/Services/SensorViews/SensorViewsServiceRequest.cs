/*
 * Request body for the sensor view calls: the id attribute selects which views to read, and the
 * list carries the views to save or delete.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;
using System.Xml.Serialization;

using Fentevo.Domain;

namespace Fentevo.Rest.Services.SensorViews
{
  [XmlRoot]
  public class SensorViewsServiceRequest
  {
    [XmlAttribute("id")]
    public int Id { get; set; }
    [XmlElement("SensorView")]
    public List<SensorView> SensorViews { get; set; }
  }
}
