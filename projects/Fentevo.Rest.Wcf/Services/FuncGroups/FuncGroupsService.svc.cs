/*
 * Declares the web contract for function groups: listing, adding, deleting, updating and executing
 * them, each on a fixed POST route under /access/funcgroups/. Bodies are bare XML produced by
 * XmlSerializer, so the request and response types' public members define the wire shape. Every
 * call except the list posts a FuncGroupsServiceRequest, and because the routes have no path
 * variables, the route alone tells the server what to do with that body.
 */
using System;
using System.ServiceModel;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.FuncGroups
{
    [ServiceContract]
    internal interface IFuncGroupsService
    {
        /// <summary>
        /// Takes no parameter, so the list is produced without any client input.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/funcgroups/all", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        FuncGroupsServiceResponse GetFuncGroups();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/funcgroups/add", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        FuncGroupsServiceResponse AddFuncGroup(FuncGroupsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/funcgroups/delete", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        FuncGroupsServiceResponse DeleteFuncGroup(FuncGroupsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/funcgroups/update", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        FuncGroupsServiceResponse UpdateFuncGroup(FuncGroupsServiceRequest request);

        /// <summary>
        /// Execute shares the request type with the add, delete and update calls; the route alone
        /// distinguishes running a group from editing it.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/funcgroups/execute", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        FuncGroupsServiceResponse ExecuteFuncGroup(FuncGroupsServiceRequest request);
    }
}
