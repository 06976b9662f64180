using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// The name of an enum value as the member declared first. Where a member and its aliases share a
    /// value, Enum.ToString() and Enum.GetName() give any one of them, and Mono another than .NET.
    /// </summary>
    public static class EnumNames
    {
        private static readonly ConcurrentDictionary<Type, Dictionary<object, string>> declared = new ConcurrentDictionary<Type, Dictionary<object, string>>();

        public static string DeclaredName(this Enum value)
        {
            Dictionary<object, string> names = declared.GetOrAdd(value.GetType(), type => type.GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(field => field.MetadataToken).GroupBy(field => field.GetValue(null)).ToDictionary(group => group.Key, group => group.First().Name));
            return names.TryGetValue(value, out string name) ? name : value.ToString();
        }
    }
}
