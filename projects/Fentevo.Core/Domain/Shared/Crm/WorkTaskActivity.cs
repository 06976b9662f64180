/*
 * Carries one activity on a work task as a data contract. DataContractSerializer writes only the
 * members marked DataMember, so Created, ActivityStart, ActivityEnd, HasAttachments and
 * Attachments are left out of its output. ActivityType is held as a string, while the nested
 * WorkTaskActivityType enum gives numeric kinds from 0 to 4.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Fentevo.Domain.Crm;

namespace Fentevo.Domain.Shared.Crm
{
    [DataContract]
    public class WorkTaskActivity
    {
        public enum WorkTaskActivityType
        {
            Unknown = 0,
            WorkTaskMessage = 1,
            RecordedTime = 2,
            PhoneCall = 3,
            ReceivedMail = 4
        }

        [DataMember]
        public string ActivityType { get; set; }

        [DataMember]
        public int Id { get; set; }

        public DateTime Created { get; set; }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public string HtmlContent { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string Creator { get; set; }

        [DataMember]
        public string MailTo { get; set; }
        public DateTime ActivityStart { get; set; }

        public DateTime ActivityEnd { get; set; }
        public bool HasAttachments { get; set; }
        public List<WorkTaskAttachment> Attachments { get; set; }
    }
}
