/*
 * Response for history calls, starting at status 0 with "Success" and returning entries as
 * repeated "wohistory" elements.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.WOHistory
{
    [XmlRootAttribute(ElementName = "ta_wohistory_response")]
    public class WOHistoryResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// The codes are not consecutive; -18 stands apart from -7 and -8.
        /// </summary>
        public const int InvalidLicense = -7;
        public const int UserDoNotHaveRight = -8;
        public const int MonthAlreadyLocked = -18;

        public WOHistoryResponse()
            : base()
        {
            Status = 0;
            Message = "Success";
        }

        [XmlElement("wohistory")]
		public List<Domain.TA.WorkObligationHistory> WorkObligationHistories { get; set; }
    }
}
