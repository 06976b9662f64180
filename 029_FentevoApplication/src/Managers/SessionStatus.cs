using System.Collections.Concurrent;
using MQTTnet.Implementations;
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
