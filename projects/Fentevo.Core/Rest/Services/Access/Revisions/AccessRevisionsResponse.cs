/*
 * Reply for access revision operations. It carries the revision list, the current revision id, and
 * the user access groups and accesses in force for that revision, with failure codes for Status.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Access.Revisions
{
    [DataContract()]
    public class AccessRevisionsResponse : ServiceResponseBase
    {
        /// <summary>
        /// These codes are local to this response, and the same meaning can carry a different
        /// number elsewhere: insufficient rights is -2 here and -9 in AccessServiceResponse.
        /// </summary>
        public const int StatusInsufficientRights = -2;
        public const int StatusMissingRevision = -3;
        public const int StatusMissingGroup = -4;
        public const int StatusMissingUser = -5;
        public const int StatusLastRevision = -6;
        public const int StatusExistingRevision = -7;
        public const int StatusInvalidParameters = -8;
        public const int StatusMissingPlace = -9;
        public const int StatusDisabledRevisions = -10;
        public const int StatusMissingTimetable = -11;
        public const int StatusMissingCalendar = -12;
        public const int StatusMissingRegion = -13;

        /// <summary>
        /// No constructor fills these lists, so they stay null unless the handler sets them.
        /// </summary>
        [DataMember()]
        public List<AccessRevision> AccessRevisions { get; set; }

        [DataMember()]
        public int CurrentAccessRevisionId { get; set; }

        [DataMember()]
        public List<UserAccessGroup> CurrentUserAccessGroups { get; set; } 

        [DataMember()]
        public List<Fentevo.Domain.Access> CurrentAccesses { get; set; } 

    }
}
