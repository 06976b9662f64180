/*
 * Maps a long list of session-type names onto six numbers. Most names are aliases of AdminSession
 * (0), UserSession (1) or None (-1), so parsing any of them by name yields one of those three. Any
 * (2), NewSession (18) and UserFace (28) stand alone.
 */
namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Represents the session types
    /// </summary>
    public enum SessionTypes
    {
        /// <summary>
        /// None is minus one so that zero stays AdminSession, which is also the default value of
        /// the type.
        /// </summary>
        None = -1,
        AdminSession = 0,
        UserSession = 1,
        /// <summary>
        /// Because aliases share a number, turning a value back into text with ToString or
        /// Enum.GetName gives only one of its names, not necessarily the one that was parsed.
        /// </summary>
        Admin = AdminSession,
        ADMIN = AdminSession,
        ADMIN_SESSION = AdminSession,
        Administrator = AdminSession,
        ADMINISTRATOR = AdminSession,
        AdministratorWeb = AdminSession,
        Any = 2,
        App = UserSession,
        Applicant = UserSession,
        Badge = AdminSession,
        Card = UserSession,
        ClientSession = AdminSession,
        Codeks = UserSession,
        /// <summary>
        /// codeks points at Codeks instead of directly at UserSession, and still equals 1.
        /// </summary>
        codeks = Codeks,
        codeksAdministrationBrowser = AdminSession,
        External = UserSession,
        Fentevo = AdminSession,
        FentevoHOST = UserSession,
        FentevoWeb = UserSession,
        HTClient = UserSession,
        Login = AdminSession,
        MANAGER = UserSession,
        Manual = AdminSession,
        MONITOR = AdminSession,
        NewSession = 18,
        Normal = UserSession,
        /// <summary>
        /// NotLogged, Undefined and UnknownSession all equal None, -1.
        /// </summary>
        NotLogged = None,
        OperatorSession = UserSession,
        Person = UserSession,
        Pin = UserSession,
        SELF_SERVICE = UserSession,
        Server = AdminSession,
        Service = UserSession,
        SESSIONTYPE_ADMIN = AdminSession,
        SESSIONTYPE_USER = UserSession,
        Standard = AdminSession,
        STUser = UserSession,
        TA = UserSession,
        TIME_ATTENDANCE = UserSession,
        Undefined = None,
        UnknownSession = None,
        User = UserSession,
        USER = UserSession,
        User_Session = UserSession,
        UserFace = 28,
        UsersAppSession = UserSession,
        UserSessionId = UserSession,
        WEB = AdminSession,
        WEB_CODEKS = UserSession,
        WebAppSession = UserSession,
        WEBEXT = AdminSession,
        WebUser = UserSession,
        Zinc = UserSession,
    }
}
