using Fentevo.FentevoLib.Logger;

namespace Fentevo.Rest.Services.Reports
{
    /// <summary>
    /// The log messages the report service writes, by the Message they are logged as (its last
    /// three digits give the log level).
    /// </summary>
    public static class LogMessageDefinition
    {
        public const Message SystemMessage = Message.Info;
        public const Message GeneralError = Message.Error;
        public const Message ActionFailed = Message.Warning;
        public const Message NoRights = Message.INSUFFICIENT_RIGHTS;
    }
}
