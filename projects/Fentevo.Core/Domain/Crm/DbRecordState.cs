/*
 * Names the lifecycle states of a stored record; Undefined takes the zero default.
 */
namespace Fentevo.Domain.Crm;

public enum DbRecordState
{
    Undefined,

    Draft,
    Created,
    Archived,
    Deleted
}
