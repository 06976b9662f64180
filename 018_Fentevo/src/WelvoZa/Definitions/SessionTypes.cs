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
        Admin = AdminSession,
        ADMIN = AdminSession,
        ADMIN_SESSION = AdminSession,
        Administrator = AdminSession,
        ADMINISTRATOR = AdminSession,
        AdministratorWeb = AdminSession,
        Any = 2,
        App = 3,
        Applicant = UserSession,
        Badge = 5,
        Card = 6,
        ClientSession = 7,
        Codeks = 8,
        codeks = Codeks,
        codeksAdministrationBrowser = AdminSession,
        External = 9,
        Fentevo = AdminSession,
        FentevoHOST = UserSession,
        FentevoWeb = UserSession,
        HTClient = UserSession,
        Login = AdminSession,
        MANAGER = UserSession,
        Manual = 16,
        MONITOR = AdminSession,
        NewSession = 18,
        Normal = 19,
        NotLogged = None,
        OperatorSession = UserSession,
        Person = UserSession,
        Pin = 22,
        SELF_SERVICE = UserSession,
        Server = 23,
        Service = 24,
        SESSIONTYPE_ADMIN = AdminSession,
        SESSIONTYPE_USER = UserSession,
        Standard = 25,
        STUser = UserSession,
        TA = 26,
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
        WEB_CODEKS = 30,
        WebAppSession = 31,
        WEBEXT = 32,
        WebUser = UserSession,
        Zinc = UserSession,
    }
}
