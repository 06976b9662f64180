/*
 * Returns received mail with three paging counters, and defines codes -2 to -4 for a transaction
 * error, a mail id not found and a mail that cannot be archived.
 */
using Fentevo.Domain.Mail;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Shared.Responses
{
  public class MailServiceResponse : ServiceResponseBase
  {
      public const int StatusTransactionError = -2;

      public const int StatusMailWithIdNotFound = -3;

      public const int StatusCannotArchiveMail = -4;

      [DataMember]
      public int iTotalRecords { get; set; }

      [DataMember]
      public int iTotalDisplayRecords { get; set; }

      [DataMember]
      public int sEcho { get; set; }

      /// <summary>
      /// No constructor creates this list, so it is null until assigned.
      /// </summary>
      public List<ReceivedMail> ReceivedEmails { get; set; }
  }
}
