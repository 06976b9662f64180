/*
 * Declares XML endpoints for addon user login, logout and reading the current session data,
 * serialized with XmlSerializer.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
    [ServiceContract]
    interface IAddonUserLogin
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/userlogin")]
        AddonUsersLoginServiceResponse UserLogin(AddonUsersLoginServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/userlogout")]
        AddonUsersLoginServiceResponse UserLogout(AddonUsersLoginServiceRequest request);

        /// <summary>
        /// Unlike the two above, this sets no Action, so the default action name applies; it takes
        /// no body.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract]
        [WebInvoke(UriTemplate = "/addons/getusersessiondata")]
        AddonUsersLoginServiceResponse GetUserSessionData();
    }
}
