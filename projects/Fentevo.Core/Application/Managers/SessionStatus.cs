using System.Collections.Concurrent;
#if NET
using MQTTnet.Implementations;
#endif
namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Stan sesji.
    /// </summary>
    public enum SessionStatus
    { Valid, Invalid,
    NOK = Invalid,
    OK = Valid,
}
}
