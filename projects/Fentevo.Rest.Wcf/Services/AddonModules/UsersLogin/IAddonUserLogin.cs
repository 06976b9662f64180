using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.AddonModules.UsersLogin
{
    /// <summary>
    /// All three operations take and return bare XML with POST and share the same license list;
    /// change the lists together.
    /// </summary>
    [ServiceContract(Namespace = FentevoLib.Definitions.DataMembers.WebServiceNamespace)]
    public interface IAddonUserLogin
    {
        /// <summary>
        /// Used to log in the current user, The client MUST log in every client_token - (server_token average from login) miliseconds. The client need to share the sessionid cookie with it's requests
        /// </summary>
        /// <param name="request">A AddonUsersLoginServiceRequest element</param>
        /// <returns>An AddonUsersLoginServiceResponse element</returns>
        [OperationContract]
        [WebInvoke(Method = WSHttpMethods.POST, ResponseFormat = WebMessageFormat.Xml, RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        [AddonVersionFilter]
        [LicenseFilter(Licenses = new[]
        {
            LicenseAreas.MOBILITY,
            LicenseAreas.TA_ATTENDANCE,
            LicenseAreas.TA_WORKTIME,
            LicenseAreas.TA_MOBILEAPP,
            LicenseAreas.SHIFTASSISTANT,
            LicenseAreas.ALARMLIST
        })]
        AddonUsersLoginServiceResponse UserLogin(AddonUsersLoginServiceRequest request);

        /// <summary>
        /// Effectively log out the user, make sure that nothing is done after logout
        /// </summary>
        /// <param name="request">A AddonUsersLoginServiceRequest element</param>
        /// <returns>An AddonUsersLoginServiceResponse element</returns>
        [OperationContract]
        [WebInvoke(Method = WSHttpMethods.POST, ResponseFormat = WebMessageFormat.Xml, RequestFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        [AddonVersionFilter]
        [LicenseFilter(Licenses = new[]
        {
            LicenseAreas.MOBILITY,
            LicenseAreas.TA_ATTENDANCE,
            LicenseAreas.TA_WORKTIME,
            LicenseAreas.TA_MOBILEAPP,
            LicenseAreas.SHIFTASSISTANT,
            LicenseAreas.ALARMLIST
        })]
        AddonUsersLoginServiceResponse UserLogout(AddonUsersLoginServiceRequest request);

        /// <summary>
        /// Used to retrieve user session data
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = WSHttpMethods.POST, ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare)]
        [AddonVersionFilter]
        [LicenseFilter(Licenses = new[]
        {
            LicenseAreas.MOBILITY,
            LicenseAreas.TA_ATTENDANCE,
            LicenseAreas.TA_WORKTIME,
            LicenseAreas.TA_MOBILEAPP,
            LicenseAreas.SHIFTASSISTANT,
            LicenseAreas.ALARMLIST,
        })]
        AddonUsersLoginServiceResponse GetUserSessionData();
    }
}
