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
        Applicant = 4,
        Badge = 5,
        Card = 6,
        ClientSession = 7,
        Codeks = 8,
        codeks = Codeks,
        codeksAdministrationBrowser = AdminSession,
        External = 9,
        Fentevo = 10,
        FentevoHOST = UserSession,
        FentevoWeb = UserSession,
        HTClient = 13,
        Login = 14,
        MANAGER = 15,
        Manual = 16,
        MONITOR = 17,
        NewSession = 18,
        Normal = 19,
        NotLogged = None,
        OperatorSession = 20,
        Person = 21,
        Pin = 22,
        SELF_SERVICE = UserSession,
        Server = 23,
        Service = 24,
        SESSIONTYPE_ADMIN = AdminSession,
        SESSIONTYPE_USER = UserSession,
        Standard = 25,
        STUser = UserSession,
        TA = 26,
        TIME_ATTENDANCE = 27,
        Undefined = None,
        UnknownSession = None,
        User = UserSession,
        USER = UserSession,
        User_Session = UserSession,
        UserFace = 28,
        UsersAppSession = UserSession,
        UserSessionId = UserSession,
        WEB = 29,
        WEB_CODEKS = 30,
        WebAppSession = 31,
        WEBEXT = 32,
        WebUser = UserSession,
        Zinc = 33,
    }
}
