/*
 * Defines the data contracts for access revision calls. One request type's IDs, date and message
 * serve every revision operation, and the response pairs status constants with revision lists and
 * the groups and accesses in effect at the requested time. The revision date crosses the wire as a
 * string through RevisionDateJSON, while code works with the DateTime RevisionDate.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Access.Revisions
{
    [DataContract]
    public class AccessRevisionsRequest
    {
        /// <summary>
        /// An ID that the client omits stays 0.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int GroupId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int PlaceId { get; set; }

        [DataMember]
        public int TimetableId { get; set; }

        [DataMember]
        public int CalendarId { get; set; }

        [DataMember]
        public int RegionId { get; set; }

        [DataMember]
        public int ShiftId { get; set; }

        /// <summary>
        /// Excluded from serialization; RevisionDateJSON carries this value under the contract name
        /// RevisionDate, so both reading and writing go through the string form.
        /// </summary>
        [IgnoreDataMember]
        public DateTime RevisionDate { get; set; }

        /// <summary>
        /// The getter writes the sortable "s" pattern (year-month-day, T, hour:minute:second),
        /// which drops fractional seconds and any time zone. The setter uses DateTime.Parse, which
        /// throws FormatException on text it cannot read.
        /// </summary>
        [DataMember(Name = "RevisionDate")]
        public string RevisionDateJSON
        {
            get
            {
                return RevisionDate.ToString("s");
            }
            set
            {
                RevisionDate = DateTime.Parse(value);
            }
        }

        [DataMember]
        public string RevisionMessage { get; set; }
    }

    [DataContract]
    public class AccessRevisionsResponse : ServiceResponseBase
    {
        /* Statuses */
        public const int StatusSuccess                 =   0;
        /// <summary>
        /// Failure codes are negative and run consecutively from -1 to -13, so a new code needs an
        /// unused value to stay distinct.
        /// </summary>
        public const int StatusInvalidSession          =  -1;
        public const int StatusInsufficientRights      =  -2;
        public const int StatusMissingRevision         =  -3;
        public const int StatusMissingGroup            =  -4;
        public const int StatusMissingUser             =  -5;
        public const int StatusLastRevision            =  -6;
        public const int StatusExistingRevision        =  -7;
        public const int StatusInvalidParameters       =  -8;
        public const int StatusMissingPlace            =  -9;
        public const int StatusDisabledRevisions       = -10;
        public const int StatusMissingTimetable        = -11;
        public const int StatusMissingCalendar         = -12;
        public const int StatusMissingRegion           = -13;

        [DataMember]
        public List<AccessRevision> AccessRevisions { get; set; }

        [DataMember]
        public int CurrentAccessRevisionId { get; set; }

        [DataMember]
        public List<UserAccessGroup> CurrentUserAccessGroups { get; set; } // UserAccessGroups assigned to the user at time of requested user rights

        [DataMember]
        public List<Fentevo.Domain.Access> CurrentAccesses { get; set; } // Accesses of requested user at time of requested user rights
    }
}
