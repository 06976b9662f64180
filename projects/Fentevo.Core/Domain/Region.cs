/*
 * Stores a region under a country with its name, code, time zone id and language, indexing
 * CountryId and TimeZoneId for lookups.
 */
using Fentevo.FentevoLib;
using System;
using System.Xml.Serialization;
using System.Text.Json.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [DBTable]
    public class Region : FentevoObject
    {

        [Property(Index = "IX_Regions_CountryId")]
        public int CountryId { get; set; }
        [Property()]
        public string Name { get; set; }
        [Property()]
        public string Code { get; set; }
        [Property(Index = "IX_Regions_TimeZoneId")]
        public int TimeZoneId { get; set; }
        [Property()]
        public string Language { get; set; }
    }
}
