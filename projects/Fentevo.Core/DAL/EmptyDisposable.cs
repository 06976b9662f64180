/*
 * An IDisposable whose Dispose does nothing, for places needing one.
 */
using System;

namespace Fentevo.DAL
{
  public class EmptyDisposable : IDisposable
  {
     public void Dispose()
     {
     }
  }
}
