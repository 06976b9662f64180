/*
 * Pairs a first and a last HardwareEvent as two public fields.
 */
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
  public class FirstLastEvent
  {
    public HardwareEvent FirstEvent;
    public HardwareEvent LastEvent;
  }
}
