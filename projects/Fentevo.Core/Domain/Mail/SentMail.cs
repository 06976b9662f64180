/*
 * Two concrete mail tables share MailBase's columns; they differ only in the constant string their
 * MailType returns.
 */
using System.Runtime.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Mail
{
    [DataContract]
    [DBTable]
    public class SentMail : MailBase
    {
        public override string MailType { get => "SentMail"; }
    }

    [DataContract]
    [DBTable]
    public class ReceivedMail : MailBase
    {
        public override string MailType { get => "ReceivedMail"; }
    }
}
