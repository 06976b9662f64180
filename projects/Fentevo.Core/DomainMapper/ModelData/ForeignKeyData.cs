/*
 * Records the type that a foreign-key property refers to, given at construction.
 */
using System;

namespace Fentevo.DomainMapper.ModelData
{
    public class ForeignKeyData
    {
        public Type ForeignType;
        public ForeignKeyData(Type foreignType)
        {
            ForeignType = foreignType;
        }
    }
}
