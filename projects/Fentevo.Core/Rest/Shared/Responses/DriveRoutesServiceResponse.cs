/*
 * Response for drive-route operations that returns an Id plus route sets, route data and receipt
 * documents on top of the base fields, and defines negative status codes from -2 to -10 for the
 * ways a request can fail.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
    [DataContract]
    public class DriveRoutesServiceResponse : ServiceResponseBase
    {
        public const int InvalidLicense = -2;        
        public const int InsufficientRights = -3;
        public const int StatusUserNotFound = -4;
        public const int StatusDriveRouteNotFound = -5;
        public const int StatusDocumentNotFound = -6;
        public const int StatusInvalidFormat = -7;
        public const int DriveRouteTooShort = -8;
        public const int DriveRouteDataNotValid = -9;
        public const int StatusInvalidFileName = -10;

        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// None of the three lists is created here, so each stays null until the service assigns
        /// it.
        /// </summary>
        [DataMember]
        public List<DriveRouteSet> DriveRoutes { get; set; }

        [DataMember]
        public List<DriveRouteData> DriveRouteData { get; set; }

        [DataMember]
        public List<UserDocumentItem> DriveRouteReceipts { get; set; }
    }
}
