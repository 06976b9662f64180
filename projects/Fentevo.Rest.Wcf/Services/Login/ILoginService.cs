/*
 * Declares the POST endpoints for login, logout, settings, camera feeds, menus and admin session
 * data. All of them use XmlSerializer for their messages. Several declare no parameters, so no
 * request body is bound to an argument for them. SendTestEmail returns a Task, so WCF sends its
 * response only once that task completes.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Fentevo.Application.Services;
using Fentevo.Models;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Login
{
    [ServiceContract]
    interface ILoginService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/requestlogin")]
        LoginServiceResponse RequestLogin(LoginServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/login")]
        LoginServiceResponse Login(LoginServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/logout")]
        LoginServiceResponse Logout(LoginServiceRequest request);
    
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/settings/savesettings")]
        LoginServiceResponse SaveSettings(LoginServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/settings/getappsettings")]
        SettingsResponse GetAppSettings();

        /// <summary>
        /// This template lacks the leading slash its neighbours have. UriTemplate resolves both
        /// forms relative to the base address, so it still matches
        /// /access/settings/gethotelsettings.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "access/settings/gethotelsettings")]
        SettingsResponse GetHotelSettings();
       
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/settings/getcamerafeeds")]
        LoginServiceResponse GetCameraFeeds();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/getdefaultmenu")]
        LoginServiceResponse GetDefaultMenu(); 

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/getcodeksadminmenu")]
        LoginServiceResponse GetCodeksAdminMenu(LoginServiceRequest request); 

        /// <summary>
        /// No Action is set on this OperationContract. The POST verb still holds, because WebInvoke
        /// defaults to POST.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract]
        [WebInvoke(UriTemplate = "/access/settings/sendtestemail")]
        Task<LoginServiceResponse> SendTestEmail(LoginServiceRequest request);

        /// <summary>
        /// Like SendTestEmail, this operation leaves Action unset and relies on the WebInvoke
        /// default of POST.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract]
        [WebInvoke(UriTemplate = "/access/getadminsessiondata")]
        LoginServiceResponse GetAdminSessionData();
    }
}
