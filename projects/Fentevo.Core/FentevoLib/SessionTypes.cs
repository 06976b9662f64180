/*
 * None is set to -1, so AdminSession is 0 and UserSession 1.
 */
namespace Fentevo.FentevoLib
{
    public enum SessionTypes { None = -1, AdminSession, UserSession}
}
