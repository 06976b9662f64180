/*
 * Minimal contract for mapped objects: an integer Id and a Deleted flag.
 */
using System;

namespace Fentevo.DomainMapper
{
    public interface IFentevoObject
    {
        int Id { get; set; }
        Boolean Deleted { get; set; }
    }
}
