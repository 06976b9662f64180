/*
 * Declares the WCF web contract for user administration. Each operation is a POST route served by
 * an implementing class, and most take a users request object and return a users response. The
 * XmlSerializerFormat operations rely on the WebInvoke default of XML messages. The JSON
 * operations set ResponseFormat themselves and leave out the XmlSerializer attribute. The
 * interface has no access modifier, so it is internal and only code in its own assembly can
 * implement or reference it. The enum below holds numeric status codes named for user, card,
 * group, password and department outcomes.
 */
using Fentevo.Rest.Services.Users;
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace Fentevo.Rest.Services.Users
{
    /// <summary>
    /// Most operations use the XmlSerializer with lowercase routes, while the JSON ones use
    /// mixed-case routes; changing either breaks existing clients.
    /// </summary>
    [ServiceContract]
    interface IUsersService
    {
        /// <summary>
        /// WebInvoke sets no Method, so the route answers HTTP POST by default. The Action value on
        /// OperationContract is a message action string and does not choose the HTTP verb.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/get")]
        UsersServiceResponse Get(Shared.Requests.UsersServiceRequest request);

        /// <summary>
        /// Returns a type from Shared.Responses rather than UsersServiceResponse, so its status
        /// handling differs from the neighbouring operations.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/minimalget")]
        Shared.Responses.UsersServiceMinimalGetResponse MinimalUsersGet(Shared.Requests.UsersServiceRequest request);
        /// <summary>
        /// Move, like most operations here, takes the shared request type. The contract alone does
        /// not say which members of that request an operation reads.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/move")]
        UsersServiceResponse Move(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/add")]
        UsersServiceResponse AddUser(Shared.Requests.UsersServiceRequest request);

        /// <summary>
        /// This operation takes the same request type as AddUser. Single and batch adding differ
        /// only by route, so a client picks the behaviour by the path it posts to.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/addmultipleusers")]
        UsersServiceResponse AddMultipleUsers(Shared.Requests.UsersServiceRequest request);


        /// <summary>
        /// Delete, update and the set operations below all return UsersServiceResponse, so callers
        /// read one response shape across these routes.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/delete")]
        UsersServiceResponse DeleteUser(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/update")]
        UsersServiceResponse UpdateUser(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/setcard")]
        UsersServiceResponse SetCard(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/addaccess")]
        UsersServiceResponse AddAccess(Shared.Requests.UsersServiceRequest request);

        /// <summary>
        /// The route says getusersaccesses while the method is GetUserAccesses. Clients call the
        /// route text, so renaming the method leaves the URL alone, but editing the UriTemplate
        /// changes it.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/getusersaccesses")]
        UsersServiceResponse GetUserAccesses(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/setusersgroup")]
        UsersServiceResponse SetUsersGroup(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/setuserstimeattendance")]
        UsersServiceResponse SetUsersTimeAttendance(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/setalternativeactionstate")]
        UsersServiceResponse SetAlternativeActionState(Shared.Requests.UsersServiceRequest request);

        /// <summary>
        /// The route says setuserscard while the method is SetUsersCards, and it takes
        /// UsersCardServiceRequest instead of the shared request type.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/setuserscard")]
        UsersServiceResponse SetUsersCards(UsersCardServiceRequest request);

        /// <summary>
        /// Takes no request body, so the result cannot be filtered per caller input.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/getavailablemobilecards")]
        UsersServiceResponse GetAvailableMobileCards();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/setuserpassword")]
        UsersServiceResponse SetUserPassword(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/updateuseraccessesandgroup")]
        UsersServiceResponse UpdateUserAccessesAndGroup(Shared.Requests.UsersServiceRequest request);

        /// <summary>
        /// Takes no body and has its own response type. Without XmlSerializerFormat, the response
        /// is written as JSON by the default data-contract serializer.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Users/GetCustomFields", ResponseFormat = WebMessageFormat.Json)]
        UsersServiceCustomFieldsResponse GetCustomFields();

        /// <summary>
        /// The only asynchronous operation; WCF completes the reply when the Task finishes.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Users/ReadCardNumber", ResponseFormat = WebMessageFormat.Json)]
        Task<UsersServiceResponse> ReadCardNumber(Rest.Shared.Requests.UsersServiceRequest request);

        /// <summary>
        /// AddUsersGroup and RemoveUsersGroup are routes separate from SetUsersGroup. The contract
        /// does not link the three, so each is its own operation for the implementing class.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/addusersgroup")]
        UsersServiceResponse AddUsersGroup(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/removeusersgroup")]
        UsersServiceResponse RemoveUsersGroup(Shared.Requests.UsersServiceRequest request);


        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/setdepartment")]
        UsersServiceResponse SetDepartment(Shared.Requests.UsersServiceRequest request);

        /// <summary>
        /// The four user-card routes (get all, add, edit, delete) all take the shared request type.
        /// GetAllCardsForUser further down is a separate JSON route.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/getallusercards")]
        UsersServiceResponse GetAllUserCards(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/addusercard")]
        UsersServiceResponse AddUserCard(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/editusercard")]
        UsersServiceResponse EditUserCard(Shared.Requests.UsersServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/users/deleteusercard")]
        UsersServiceResponse DeleteUserCard(Shared.Requests.UsersServiceRequest request);


        /// <summary>
        /// Returns the same UsersServiceResponse as the XML routes. Because there is no
        /// XmlSerializerFormat, that type is shaped by data-contract rules here, so its JSON
        /// members can differ from its XML form.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Users/GetUserDetails", ResponseFormat = WebMessageFormat.Json)]
        UsersServiceResponse GetUserDetails(Rest.Shared.Requests.UsersServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Users/SaveUserDetails", ResponseFormat = WebMessageFormat.Json)]
        UsersServiceResponse SaveUserDetails(Rest.Shared.Requests.UsersServiceRequest request);


        /// <summary>
        /// Declares JSON for both request and response. GetUserDetails and SaveUserDetails set only
        /// ResponseFormat and leave the request format at the XML default.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Users/GetAllCardsForUser", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        UsersServiceResponse GetAllCardsForUser(Rest.Shared.Requests.UsersServiceRequest request);


        /// <summary>
        /// Declares both JSON request and response formats and returns the minimal response type.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Users/GetAllCRMUsers", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Rest.Shared.Responses.UsersServiceMinimalGetResponse GetAllCRMUsers(Rest.Shared.Requests.UsersServiceRequest request);
        }

    /// <summary>
    /// Values are sent to clients as numbers, so existing values must not be renumbered. 9 and 12
    /// are unused. Confirm is the only negative value.
    /// </summary>
    public enum UsersServiceResponseStatus
    {
        /// <summary>
        /// With a value of -1, a test such as status &gt; 0 sets this status apart from every other
        /// status in the enum.
        /// </summary>
        Confirm = -1,
        /// <summary>
        /// The values run upward from 1 in declaration order, with gaps only at 9 and 12.
        /// </summary>
        CardExist = 1,
        PersonalIdExists = 2,
        UsernameExists = 3,
        InvalidEmail = 4,
        StartDateMising = 5,
        FirstNameIsEmpty = 6,
        UnknownUser = 7,
        UnknownGroup = 8,
        /// <summary>
        /// This value follows 8 and leaves 9 unassigned. If 9 were given to a new status, clients
        /// that already read that number would get a meaning they were never written for.
        /// </summary>
        MultipleNoAccessCards = 10,
        InvalidPIN = 11,
        /// <summary>
        /// Named as a warning, unlike the error statuses around it.
        /// </summary>
        UserNotTAWarning = 13,
        GroupAndCardTypeDoNotMatch = 14,
        LastNoAccessCard = 15,
        LastAccessCard = 16,
        /// <summary>
        /// Along with CantRemoveDepHeadRights and PasswordCantChangeAD, this status names an
        /// operation being refused rather than bad input.
        /// </summary>
        InsufficientRights = 17,
        UnknownAccessRevision = 18,
        InvalidAccessRevision = 19,
        /// <summary>
        /// Sits among the specific codes instead of at the end, so new statuses are added after
        /// CardNotNumber.
        /// </summary>
        UnexpectedError = 20,
        /// <summary>
        /// Values 21 to 31 continue straight on from UnexpectedError with no gaps.
        /// </summary>
        CantRemoveDepHeadRights = 21,
        MissingUpdateData = 22,
        PasswordEmpty = 23,
        PasswordEmptyNotChanged = 24,
        /// <summary>
        /// The AD in the name is kept as it stands. It is a separate code from PasswordEmpty and
        /// PasswordEmptyNotChanged, so clients can tell all three apart.
        /// </summary>
        PasswordCantChangeAD = 25,
        MultipleUsersSelected = 26,
        UnknownDepartment = 27,
        NoUserCardPresent = 28,
        UserCardNotFound = 29,
        ReservedCard = 30,
        /// <summary>
        /// This is the highest value. A new status takes 32 so that no existing number changes.
        /// </summary>
        CardNotNumber = 31

    }
}
