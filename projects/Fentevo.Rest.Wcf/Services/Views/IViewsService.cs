/*
 * Declares XML-over-HTTP operations that read, save and delete objects and views. The two read
 * operations take no body, while save and delete take a ViewsServiceRequest, and all of them reply
 * with ViewsServiceResponse.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Views
{
    [ServiceContract]
    interface IViewsService
    {
        /// <summary>
        /// Rest.Services.Views.ViewsServiceResponse resolves through the enclosing Fentevo
        /// namespace, so it is the same class as the unqualified ViewsServiceResponse on ReadViews.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/views/readobjects")]
        Rest.Services.Views.ViewsServiceResponse ReadObjects();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/views/readviews")]
        ViewsServiceResponse ReadViews();

        /// <summary>
        /// Objects and views are saved and deleted through separate routes but share one
        /// ViewsServiceRequest type.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/views/saveobject")]
        Rest.Services.Views.ViewsServiceResponse SaveObject(ViewsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/views/deleteobject")]
        Rest.Services.Views.ViewsServiceResponse DeleteObject(ViewsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/views/saveview")]
        Rest.Services.Views.ViewsServiceResponse SaveView(ViewsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/views/deleteview")]
        Rest.Services.Views.ViewsServiceResponse DeleteView(ViewsServiceRequest request);
    }
}
