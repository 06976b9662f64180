/*
 * Declares the WCF REST contract for sensor views. It covers reading views, saving a view and
 * deleting a view, all as POST routes under /access/sensorviews/. The operations use XmlSerializer
 * and the default XML response format, and all three share one request and response pair.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Xml.Xsl;
using Fentevo.Application.Services;
using System.Web;
#pragma warning disable cs8603
#pragma warning disable cs8604

namespace Fentevo.Rest.Services.SensorViews
{
    [ServiceContract]
    internal interface ISensorViewsService
    {
        /// <summary>
        /// Reading takes the same request type as saving and deleting, so the route alone sets the
        /// action.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/sensorviews/read")]       
        SensorViewsServiceResponse ReadSensorViews(SensorViewsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/sensorviews/saveview")]
        SensorViewsServiceResponse SaveSensorView(SensorViewsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/sensorviews/deleteview")]
        SensorViewsServiceResponse DeleteSensorView(SensorViewsServiceRequest request);
      }
}
