/*
 * Lets sequences act as keys by comparing them element by element and hashing them in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRia
{
    public class SequenceEqualComparer<T> : IEqualityComparer<IEnumerable<T>>
    {
        public bool Equals(IEnumerable<T> x, IEnumerable<T> y)
        {
            if (x == null || y == null) return ((x == null) && (y == null));          // null only equals null

            return x.SequenceEqual(y);
        }

        public int GetHashCode(IEnumerable<T> obj)
        {
            if (obj == null) return 0;

            unchecked
            {
                // These are the 32-bit FNV offset basis and prime. Each element is XORed in and
                // then multiplied, with the product allowed to wrap under unchecked, so order
                // counts: [1,2] and [2,1] usually hash differently.
                const UInt32 FNVPrime = 16777619;
                UInt32 hashCode = 2166136261;

                foreach (T value in obj) hashCode = (hashCode ^ (UInt32)value.GetHashCode()) * FNVPrime;

                return (int)hashCode;
            }
        }
    }

}
