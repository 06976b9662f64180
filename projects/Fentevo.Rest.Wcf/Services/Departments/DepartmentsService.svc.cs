/*
 * Declares the web contract for department operations, which binds each method to a fixed POST
 * route under /access/departments/ and exchanges XML bodies. The host picks an operation by its
 * route, not by the method name. It deserializes the body into a DepartmentsServiceRequest with
 * XmlSerializer and serializes the returned DepartmentsServiceResponse back. The routes contain no
 * path variables, so every input except for the parameterless listing call travels inside the
 * request object.
 */
using System;
using System.ServiceModel;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Departments
{
    [ServiceContract]
    internal interface IDepartmentsService
    {
        /// <summary>
        /// XmlSerializerFormat makes the wire shape follow the public members and Xml* attributes
        /// of the request and response types rather than data contracts. On a web endpoint, the
        /// UriTemplate and the HTTP method choose the operation, and WebInvoke defaults that method
        /// to POST. Bare means the body is the serialized object itself, with no wrapper element
        /// named after the operation. This call takes no parameter, so nothing in the posted body
        /// is bound to an argument.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/all", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse GetGroups();

        
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/add", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse Add(DepartmentsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/delete", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse Delete(DepartmentsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/update", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse Update(DepartmentsServiceRequest request);

        /// <summary>
        /// Unlike its neighbours, this route sets no ResponseFormat, RequestFormat or BodyStyle, so
        /// it uses whatever defaults the endpoint's web behaviour supplies. Changing those defaults
        /// alters this call's wire format while the explicitly set routes stay unchanged.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/changeparent")]
        DepartmentsServiceResponse ChangeDepartmentParent(DepartmentsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/updatecompany", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse UpdateCompany(DepartmentsServiceRequest request);

        /// <summary>
        /// Clients reach this operation through the route updatesubunit, which comes from
        /// UriTemplate and not from the method name.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/updatesubunit", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse UpdateSubuint(DepartmentsServiceRequest request);

        /// <summary>
        /// The URL clients post to is getsubunits, whatever the method is called.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/getsubunits", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse GetSubunites(DepartmentsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/access/departments/getcompanies", ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare, RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        DepartmentsServiceResponse GetCompanies(DepartmentsServiceRequest request);
    }
}
