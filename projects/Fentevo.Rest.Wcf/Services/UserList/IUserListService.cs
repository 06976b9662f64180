/*
 * Declares XML-over-HTTP operations for reading user lists, adding or updating them, deleting
 * them, and changing their membership. Every operation takes a UserListServiceRequest body and
 * returns UserListServiceResponse.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.UserList
{
    [ServiceContract]
    interface IUserListService
    {

        /// <summary>
        /// XmlSerializerFormat together with the default WebInvoke format means both request and
        /// response are XML handled by XmlSerializer, so the request and response classes must stay
        /// XmlSerializer-compatible.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/userlist/get")]
        UserListServiceResponse GetUserList(UserListServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/userlist/updateadd")]
        UserListServiceResponse UpdateAddUserList(UserListServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/userlist/deleteuserlist")]
        UserListServiceResponse DeleteUserList(UserListServiceRequest request);
        
        /// <summary>
        /// Adding and removing members use separate routes but the same request type as the list
        /// operations.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/userlist/adduserstouserlist")]
        UserListServiceResponse AddUsersToUserList(UserListServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/userlist/removeusersfromuserlist")]
        UserListServiceResponse RemoveUsersFromUserList(UserListServiceRequest request);

    }
}
