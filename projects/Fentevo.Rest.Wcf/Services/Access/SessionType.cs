using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Access
{
    /// <summary>
    /// The session the access group operations require: an administrator's login session.
    /// </summary>
    internal static class SessionType
    {
        public const SessionTypes ST_LOGIN = SessionTypes.AdminSession;
    }
}
