/*
 * XML request and response shapes for reading and changing a user's work obligation history. The
 * request names the user and carries history entries, plus a flag to delete the user's whole
 * history that starts as false. The response starts as a success and carries the resulting history
 * entries. Its constants give the status numbers for a failure: zero is success and every failure
 * is negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Fentevo.Application.Managers;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Services;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Application.Repositories.TA;
using Fentevo.FentevoLib.Definitions;
using static Fentevo.Domain.AdminRight;
using System.Transactions;

namespace Fentevo.Rest.Services.TA.WOHistory
{


    [XmlRoot(ElementName = "ta_wohistory_request")]
    public class WOHistoryRequest
    {
        [XmlElement("userid")]
        public int UserId;

        /// <summary>
        /// The delete-all flag is set to false here, so a request whose XML leaves the element out
        /// keeps the user's other history.
        /// </summary>
        public WOHistoryRequest()
        {
            DeleteAllWOHistoryForUser = false;
        }

        [XmlElement("deleteallwoHistoryforuser")]
        public bool DeleteAllWOHistoryForUser { get; set; }

        [XmlElement("wohistory")]
        public List<WorkObligationHistory> WorkObligationHistories { get; set; }
    }


    [XmlRoot(ElementName = "ta_wohistory_response")]
    public class WOHistoryResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// The status codes are not consecutive (-1, -7, -8, -18), so a client must compare against
        /// these exact values.
        /// </summary>
        public const int StatusSuccess = 0;
        public const int StatusInvalidSession = -1;
        public const int InvalidLicense = -7;
        public const int UserDoNotHaveRight = -8;
        public const int MonthAlreadyLocked = -18;

        /// <summary>
        /// Status and Message start as success, so a response that no later step changes reports
        /// success with the "Success" message.
        /// </summary>
        public WOHistoryResponse()
        {
            Status = StatusSuccess;
            Message = "Success";
        }

        [XmlElement("wohistory")]
        public List<WorkObligationHistory> WorkObligationHistories { get; set; }
    }
}
