using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Access.Revisions
{
    /// <summary>
    /// Every operation takes and returns the same request and response types. Errors come back
    /// through the response status codes, not faults.
    /// </summary>
    [ServiceContract]
    interface IAccessRevisionsService
    {
        /// <summary>
        /// Returns all access revisions for a given group.
        /// </summary>
        /// <param name="request">The request object, containing the group ID.</param>
        /// <returns>A list of access revisions.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/GetForGroup", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse GetAccessRevisionsForGroup(AccessRevisionsRequest request);

        /// <summary>
        /// Returns all access revisions for a given user.
        /// </summary>
        /// <param name="request">The request object, containing the user ID.</param>
        /// <returns>A list of access revisions.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/GetForUser", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse GetAccessRevisionsForUser(AccessRevisionsRequest request);


        /// <summary>
        /// Returns revisions for the place given in PlaceId.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/GetForPlace", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse GetAccessRevisionsForPlace(AccessRevisionsRequest request);

        /// <summary>
        /// Returns all access revisions for a given user, including revisions connected to the users' current access groups.
        /// </summary>
        /// <param name="request">The request object, containing the user ID.</param>
        /// <returns>A list of access revisions.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/GetAllForUser", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse GetAllAccessRevisionsForUser(AccessRevisionsRequest request);

        /// <summary>
        /// Creates an access revision for a group or a specific user.
        /// </summary>
        /// <param name="request">The request object, containing details about the new revision.</param>
        /// <returns>A list of access revisions.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/Create", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse CreateAccessRevision(AccessRevisionsRequest request);

        /// <summary>
        /// Copies an access revision and creates a new entry using the updated data in the copy request.
        /// </summary>
        /// <param name="request">The request object, containing details about the new revision.</param>
        /// <returns>A list of access revisions.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/Copy", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse CopyAccessRevision(AccessRevisionsRequest request);

        /// <summary>
        /// Updates an access revision for a group or a specific user.
        /// </summary>
        /// <param name="request">The request object, containing details about the updated revision.</param>
        /// <returns>A list of access revisions.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/Update", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse UpdateAccessRevision(AccessRevisionsRequest request);

        /// <summary>
        /// Deletes an access revision .
        /// </summary>
        /// <param name="request">The request object, containing the access revision ID.</param>
        /// <returns>A list of access revisions.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Access/Revisions/Delete", ResponseFormat = WebMessageFormat.Json)]
        AccessRevisionsResponse DeleteAccessRevision(AccessRevisionsRequest request);
    }
}
