/*
 * Response carrying sensor views, each written as its own SensorView element directly under the
 * root, with no wrapping list element.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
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
      // Starts empty so a single-view read can append to it.
      SensorViews = new List<SensorView>();
    }
    [XmlElement("SensorView")]
    public List<SensorView> SensorViews { get; set; }
  }
}
