/*
 * Defines the data-contract request and the response for the eVem document service. The request
 * shows its two dates and its processing status to the serializer only as strings, converting them
 * in property accessors, while the typed properties are left out of serialization. The response
 * carries paging counts, traces, document items and user and document ids, with negative constants
 * naming failure statuses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.eVem
{
    [DataContract]
    public class eVemServiceRequest
    {
        [DataMember]
        public int Echo { get; set; }
        [DataMember]
        public int Offset { get; set; }
        [DataMember]
        public int Limit { get; set; }
        [DataMember]
        public int UserDocumentId { get; set; }

        [IgnoreDataMember] public DateTime DateFrom { get; set; }

        /// <summary>
        /// Written in the sortable pattern yyyy-MM-ddTHH:mm:ss, so fractional seconds and any
        /// time-zone offset are dropped. It is read back with DateTime.Parse, which throws on null
        /// or unparsable text, and if the member is absent DateFrom keeps its default value.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON
        {
            get { return DateFrom.ToString("s"); }
            set { DateFrom = DateTime.Parse(value); }
        }

        [IgnoreDataMember] public DateTime DateTo { get; set; }

        /// <summary>
        /// Converted the same way as DateFromJSON, with the same loss of fractional seconds and
        /// offset.
        /// </summary>
        [DataMember(Name = "DateTo")]
        public string DateToJSON
        {
            get { return DateTo.ToString("s"); }
            set { DateTo = DateTime.Parse(value); }
        }

        [DataMember] public int ForUserId { get; set; }
        [DataMember] public bool IgnoreDocument { get; set; }
        [DataMember] public bool WriteSocialSecurityToUser { get; set; }
        [DataMember] public bool RecalculateOldUserTA { get; set; }

        [IgnoreDataMember] public UserDocumentProcessingStatus UserDocumentProcessingStatus { get; set; }

        /// <summary>
        /// Sends the enum member name. On reading, Enum.Parse matches names case-sensitively, also
        /// accepts numeric strings, and throws on null or unknown names.
        /// </summary>
        [DataMember(Name = "UserDocumentProcessingStatus")]
        public string ProcessingStatusJSON
        {
            get { return UserDocumentProcessingStatus.ToString(); }
            set
            {
                UserDocumentProcessingStatus =
                    (UserDocumentProcessingStatus) Enum.Parse(typeof(UserDocumentProcessingStatus), value);
            }
        }
    }

    /// <summary>
    /// Failure statuses are the negative constants from -1 to -13.
    /// </summary>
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

        public int iTotalRecords { get; set; }
        public int iTotalDisplayRecords { get; set; }
        public int sEcho { get; set; }
        public List<EVemTrace> Traces { get; set; }

        public List<UserDocumentItem> UserDocumentItems { get; set; }
        public int UserId { get; set; }
        public int UserDocumentId { get; set; }
    }
}
