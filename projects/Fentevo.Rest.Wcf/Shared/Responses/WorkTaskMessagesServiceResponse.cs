/*
 * Response that adds work-task and message lists. Neither list is created here, so both stay null
 * until set.
 */
using Fentevo.Domain.Crm;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// Used with DataMember attribute.
    /// </summary>
    public class WorkTaskMessagesServiceResponse : ServiceResponseBase
    {
        [DataMember]
        public List<WorkTask> WorkTasks { get; set; }
        [DataMember]
        public List<WorkTaskMessage> WorkTaskMessages { get; set; }
    }

}
