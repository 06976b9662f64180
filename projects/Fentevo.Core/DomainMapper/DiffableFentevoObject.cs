using Fentevo;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Add this attribute to a property to make it appear at the object diff dialog.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Property)]
public class DiffableProperty : System.Attribute
{
    /// <summary>
    /// This is the property display name that will appear at the diff dialog. If not set, will use the property name.
    /// </summary>
    public string DisplayName { get; }

    /// <summary>
    /// Constructor without display name.
    /// </summary>
    public DiffableProperty() { }

    /// <summary>
    /// Constructor with display name.
    /// </summary>
    /// <param name="displayName"></param>
    public DiffableProperty(string displayName) { DisplayName = displayName; }
}


namespace Fentevo.DomainMapper
{
    using Fentevo;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Base class for business objects that can calculate difference between two objects.
    /// </summary>
    [DataContract]
    public class DiffableFentevoObject : FentevoObject, IDiffableFentevoObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DiffableFentevoObject()
        {
        }

        /// <summary>
        /// Calculate difference between this object and another of same type.
        /// </summary>
        /// <param name="oldObject">The object to calculate the difference from.</param>
        /// <returns>
        /// An object that represents the difference between this object and another of same type.
        /// Null if objects are not of same type.
        /// </returns>
        public ObjectDiff DiffObject(object oldObject)
        {
            // Only an exact runtime type match is diffed, so a subclass instance against its base
            // type returns null; a null oldObject throws here.
            var thisType = GetType();
            if (oldObject.GetType() != thisType)
            {
                return null;
            }

            var objectDiff = new ObjectDiff();
            var propDiffs = new List<PropertyDiffData>();

            // Only public instance properties marked with DiffableProperty take part, so unmarked
            // properties never show up in the diff.
            var properties = thisType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => Attribute.IsDefined(p, typeof(DiffableProperty)));

            foreach (PropertyInfo prop in properties)
            {
                object oldValue = prop.GetValue(oldObject);
                object newValue = prop.GetValue(this);

                // object.Equals is used so that boxed value types compare by value and two nulls
                // count as equal.
                if (!object.Equals(oldValue, newValue))
	            {
        		    var p = new PropertyDiffData();
                    // The property name is stored even when a DisplayName is set on the attribute.
                    p.ChangedProperty = prop.Name;
                    // A null value is shown as the text "null", so a null and the string "null"
                    // read the same in the diff.
                    p.OldValue = oldValue?.ToString() ?? "null";
                    p.NewValue = newValue?.ToString() ?? "null";
                    propDiffs.Add(p);
	            }
            }

            // The list is always set, and it is empty when no marked property changed.
            objectDiff.DiffPropertyList = propDiffs;

            return objectDiff;
        }
    }
}
