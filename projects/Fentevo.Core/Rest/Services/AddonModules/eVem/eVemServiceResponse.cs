/*
 * Reply for document processing, with the paging counts and echo, trace entries, document items,
 * and the affected user and document ids. Status takes failure codes -1 to -14. The class has no
 * serialization attributes, so a serializer writes its public properties under their own names,
 * and the constants are never serialized.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.eVem
{
    public class eVemServiceResponse : ServiceResponseBase
    {
        public const int ExecutionFailed = -1;
        public const int FailedToInsertDocument = -2;
        public const int InvalidPeriodProvided = -3;
        public const int LicenseNotFound = -4;
        public const int InsufficientRights = -5;
        public const int UserDocumentNotFound = -6;
        public const int FailedToDeserializeDocument = -7;
        public const int UserMismatch = -8;
        public const int DocumentAlreadyInSystem = -9;
        public const int UserWithoutSocialSecurityNumber = -10;
        public const int UserAlreadyHasSocialSecurityNumber = -11;
        public const int UserWithSocialSecurityNumberAlreadyPresent = -12;
        public const int UserDocumentUpdateNotAllowed = -13;
        public const int InvalidFileName = -14;

        public int iTotalRecords { get; set; }

        public int iTotalDisplayRecords { get; set; }

        public int sEcho { get; set; }

        public List<EVemTrace> Traces { get; set; }

        public List<UserDocumentItem> UserDocumentItems { get; set; }

        public int UserId { get; set; }

        public int UserDocumentId { get; set; }
    }
}
