/*
 * Lists the states of a mail item from Undefined 0 to Error 4; New and Success alias Pending and
 * Processed.
 */
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain.Mail
{
    public enum MailStatus
    {
        Undefined,
        Pending, // Initial
        Processed,
        Canceled,
        Error,
        New = Pending,
        Success = Processed,
    }
}
