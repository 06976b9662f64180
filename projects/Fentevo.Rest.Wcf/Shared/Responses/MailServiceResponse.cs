/*
 * Response listing received mail with the total counts and echo value used for paged tables, plus
 * status codes for transaction, missing mail and archive failures.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.Registers;
using Fentevo.Domain.Mail;

namespace Fentevo.Rest.Shared.Responses
{
    public class MailServiceResponse : ServiceResponseBase
    {
        #region Status codes
        public const int StatusTransactionError = -2;
        public const int StatusMailWithIdNotFound = -3;
        public const int StatusCannotArchiveMail = -4;
        #endregion

        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public int sEcho { get; set; }

        /// <summary>
        /// Not initialized, so it stays null until the service assigns it.
        /// </summary>
        public List<ReceivedMail> ReceivedEmails { get; set; }
    }
}
