using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Access
{
    /// <summary>
    /// All operations use XmlSerializerFormat, so their request and response types are serialized
    /// with XmlSerializer, not DataContractSerializer. Those types need public read/write members
    /// and a parameterless constructor.
    /// </summary>
    [ServiceContract]
    interface IAccessService
    {
        /// <summary>
        /// Returns all access groups and their corresponding axis.
        /// </summary>
        /// <returns>A list of access groups and their axis</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/readgroups")]
        AccessServiceResponse ReadAccessGroups();

        /// <summary>
        /// Returns a list of all available accesses.
        /// </summary>
        /// <returns>A list of accesses</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/readaccesses")]
        AccessServiceResponse ReadAccesses();

        /// <summary>
        /// Creates a new access group.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/creategroup")]
        AccessServiceResponse CreateAccessGroup(AccessServiceRequest request);

        /// <summary>
        /// Copies an existing access group.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/copygroup")]
        AccessServiceResponse CopyAccessGroup(AccessServiceRequest request);

        /// <summary>
        /// Toggles the hidden status of an access group.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/togglehidegroup")]
        AccessServiceResponse ToggleAccessGroupHide(AccessServiceRequest request);

        /// <summary>
        /// Deletes an access group.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/deletegroup")]
        AccessServiceResponse DeleteAccessGroup(AccessServiceRequest request);

        /// <summary>
        /// Updates an access group.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/updategroup")]
        AccessServiceResponse UpdateAccessGroup(AccessServiceRequest request);

        /// <summary>
        /// Updates the accesses of an access group.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/updateaccesslist")]
        AccessServiceResponse UpdateAccessList(AccessListServiceRequest request);

        /// <summary>
        /// Updates the accesses of an user.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters for the action.</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/access/access/updateuseraccesslist")]
        AccessServiceResponse UpdateUserAccessList(AccessServiceRequest request);
    }
}
