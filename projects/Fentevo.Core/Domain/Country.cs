/*
 * Country record with a name and a code, stored in the Countries table.
 */
using System;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [DBTable(Table = "Countries")]
    public class Country : FentevoObject
    {
        [Property]
        public String Name { get; set; }

        [Property]
        public String Code { get; set; }

    }
}
