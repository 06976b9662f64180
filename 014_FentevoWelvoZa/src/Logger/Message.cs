namespace Fentevo.WelvoZa.Logger;

/// <summary>
/// Each value is a category offset plus severity: User 0, Server 1000, Hardware 2000, Data 4000,
/// XML 5000, TA 6000. Value % 1000 matches LogLevels; for example, XMLWarn 5003 gives 3, WARNING.
/// </summary>
public enum Message
{
    UserDebug = 6, // 6
    UserTrace = 5, // 5
    UserInfo = 4, // 4
    UserWarn = 3, // 3
    UserError = 2, // 2
    UserFatal = 1, // 1

    /// <summary>
    /// Severities must stay below 1000 so categories never overlap.
    /// </summary>
    ServerDebug = 1000 + UserDebug, // 1006
    ServerTrace = 1000 + UserTrace, // 1005
    ServerInfo = 1000 + UserInfo, // 1004
    ServerWarn = 1000 + UserWarn, // 1003
    ServerError = 1000 + UserError, // 1002
    ServerFatal = 1000 + UserFatal, // 1001

    HardwareDebug = 2000 + UserDebug, // 2006
    HardwareTrace = 2000 + UserTrace, // 2005
    HardwareInfo = 2000 + UserInfo, // 2004
    HardwareWarn = 2000 + UserWarn, // 2003
    HardwareError = 2000 + UserError, // 2002
    HardwareFatal = 2000 + UserFatal, // 2001

    DataDebug = 4000 + UserDebug, // 4006
    DataTrace = 4000 + UserTrace, // 4005
    DataInfo = 4000 + UserInfo, // 4004
    DataWarn = 4000 + UserWarn, // 4003
    DataError = 4000 + UserError, // 4002
    DataFatal = 4000 + UserFatal, // 4001

    XMLDebug = 5000 + UserDebug, // 5006
    XMLTrace = 5000 + UserTrace, // 5005
    XMLInfo = 5000 + UserInfo, // 5004
    XMLWarn = 5000 + UserWarn, // 5003
    XMLError = 5000 + UserError, // 5002
    XMLFatal = 5000 + UserFatal, // 5001

    TADebug = 6000 + UserDebug, // 6006
    TATrace = 6000 + UserTrace, // 6005
    TAInfo = 6000 + UserInfo, // 6004
    TAWarn = 6000 + UserWarn, // 6003
    TAError = 6000 + UserError, // 6002
    TAFatal = 6000 + UserFatal // 6001

}
