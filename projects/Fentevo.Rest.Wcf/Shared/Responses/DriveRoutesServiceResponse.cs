/*
 * Response of the drive routes service carrying routes, their data and receipt documents, an Id,
 * and negative status codes for its failure cases.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.Responses
{
    [DataContract]
    public class DriveRoutesServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// The failure codes here run consecutively from -2 to -9; -1 is not declared in this
        /// class.
        /// </summary>
        public const int InvalidLicense         = -2;
        public const int InsufficientRights     = -3;
        public const int StatusUserNotFound     = -4;
        public const int StatusDriveRouteNotFound   = -5;
        public const int StatusDocumentNotFound     = -6;
        public const int StatusInvalidFormat        = -7;
        public const int DriveRouteTooShort     = -8;
        public const int DriveRouteDataNotValid = -9;

        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// None of the lists are initialized, so each stays null until the service sets it.
        /// </summary>
        [DataMember]
        public List<DriveRouteSet> DriveRoutes { get; set; }

        [DataMember]
        public List<DriveRouteData> DriveRouteData { get; set; }

        [DataMember]
        public List<UserDocumentItem> DriveRouteReceipts { get; set; }
    }
}
