/*
 * Kinds of trace; History is an alias equal to UserTrace (0), so ToString of 0 may print either
 * name.
 */
namespace Fentevo.Rest.Services.Trace
{
    public enum TraceType
    {
        UserTrace,
        UserChanges,
        History = UserTrace
    }
}
