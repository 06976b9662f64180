/*
 * Request to change a user's work obligation history: a "userid" element, a flag to delete all of
 * that user's history, and entries as repeated "wohistory" elements.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.TA.WOHistory
{
    [XmlRootAttribute(ElementName = "ta_wohistory_request")]
    public class WOHistoryRequest
    {
        public WOHistoryRequest()
        {
            DeleteAllWOHistoryForUser = false;
        }

        [XmlElement("userid")]
        public int UserId = 0;

        [XmlElement("deleteallwoHistoryforuser")]
        public bool DeleteAllWOHistoryForUser { get; set; }

        [XmlElement("wohistory")]
        public List<WorkObligationHistory> WorkObligationHistories { get; set; }
    }
}
