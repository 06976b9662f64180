/*
 * Contract for objects that can compare themselves with another object and report each changed
 * property, with its old and new values as strings.
 */
using System.Collections.Generic;
using Fentevo.DomainMapper;


namespace Fentevo.DomainMapper
{
    public interface IDiffableFentevoObject
    {
        ObjectDiff DiffObject(object other);
    }

    public class ObjectDiff
    {
        public List<PropertyDiffData> DiffPropertyList { get; set; }
    }

    public class PropertyDiffData
    {
        public string ChangedProperty { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }
}
