/*
 * Declares XML endpoints for admin accounts under /access/admins/: listing, creating, deleting,
 * updating and setting a password. All of them answer with AdminsServiceResponse and use
 * XmlSerializer, and all except the listing take an AdminsServiceRequest body.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Admins
{
    [ServiceContract]
    interface IAdminsService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/admins/get")]
        AdminsServiceResponse GetAdmins();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/admins/create")]
        AdminsServiceResponse CreateAdmin(AdminsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/admins/delete")]
        AdminsServiceResponse DeleteAdmin(AdminsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/admins/update")]
        AdminsServiceResponse UpdateAdmin(AdminsServiceRequest request);

        /// <summary>
        /// Setting a password has its own route, separate from update, so the same request type is
        /// sent to a separate operation here.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/admins/setadminpassword")]
        AdminsServiceResponse SetAdminPassword(AdminsServiceRequest request);
    }
}
