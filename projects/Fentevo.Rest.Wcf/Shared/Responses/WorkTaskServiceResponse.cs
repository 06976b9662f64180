using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.Domain.Shared.Crm;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// Here -2 and -3 mean invalid license and no right, unlike -2 and -3 in ServiceResponseBase.
    /// The paging members use DataTables names. sEcho is int here but long in
    /// DatatablesJsonResponse.
    /// </summary>
    public class WorkTaskServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// No license rights
        /// </summary>
        public const int StatusInvalidLicense = -2;
        /// <summary>
        /// Current user do not have rights for this action
        /// </summary>
        public const int StatusNoRight = -3;
        public const int StatusTransactionError = -4;

        /// <summary>
        /// Number of work tasks in database
        /// </summary>
        [DataMember]
        public int iTotalRecords { get; set; }

        /// <summary>
        /// Number of YOUR work tasks in database
        /// </summary>
        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        /// <summary>
        /// This is usually not used.
        /// You should refresh every time and load data only you need
        /// </summary>
        [DataMember]
        public int sEcho { get; set; }

        /// <summary>
        /// Work task list
        /// </summary>
        [DataMember]
        public List<WorkTask> WorkTasks { get; set; }

        [DataMember]
        public List<PhoneCall> PhoneCalls { get; set; }

        [DataMember]
        public List<WorkTaskMessage> WorkTaskMessages { get; set; }

        [DataMember]
        public List<Fentevo.Domain.Mail.ReceivedMail> ReceivedMails { get; set; }

        [DataMember]
        public List<RecordedTime> RecordedTimes { get; set; }

        [DataMember]
        public List<WorkTaskActivity> WorkTaskActivities { get; set; }
        /// <summary>
        /// HasMore is set on its own; nothing here derives it from the counts.
        /// </summary>
        [DataMember]
        public bool HasMore { get; set; }
    }
}
