/*
 * Holds one decimal parameter value with its validity range; Sifra is always the underlying value
 * of ParamType.
 */
using System;

namespace Fentevo.eVem
{
    public class eBolParameter
    {
        public ParameterTypes ParamType { get; set; } 
        public int Sifra { get => (int)ParamType; }
        public decimal Value { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
    }
}
