/*
 * Defines the XML response that returns sensor views as repeated `SensorView` elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.SensorViews
{
  [XmlRoot]
  public class SensorViewsServiceResponse : ServiceResponseBase, IServiceResponse
  {
    public SensorViewsServiceResponse()
    {
      // Starting with an empty list means a response with no views serializes with no `SensorView`
      // elements, and code can `Add` without a null check.
      SensorViews = new List<SensorView>();
    }
    [XmlElement("SensorView")]
    public List<SensorView> SensorViews { get; set; }
  }
}
