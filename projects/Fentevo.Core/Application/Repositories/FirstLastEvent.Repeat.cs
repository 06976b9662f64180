/*
 * Holds a pair of hardware events: a first one and a last one.
 */
using Fentevo.Domain;

namespace Fentevo.Application.Repositories;

public class FirstLastEvent
{
    public  HardwareEvent FirstEvent;
    public HardwareEvent LastEvent;
}
