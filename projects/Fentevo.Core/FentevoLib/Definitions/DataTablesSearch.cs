using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Search condition for a data table; the comparison flags decide how Value or DateTimeValue is
    /// matched.
    /// </summary>
    [DataContract]
    public class DataTablesSearch
    {
        [JsonPropertyName("value")]
        public string Value { get; set; }

        /// <summary>
        /// Used instead of Value when searching date columns; null means no date search.
        /// </summary>
        [JsonPropertyName("datetimevalue")]
        public DateTime? DateTimeValue { get; set; }

        [JsonPropertyName("regex")]
        public bool Regex { get; set; }

        /// <summary>
        /// Search for exact value
        /// 
        /// Example:
        /// 
        /// "search": {
        ///                  "value": "199",
        ///                  "exact": true
        ///               }
        ///
        /// Returns rows with value 199 in a single column
        /// </summary>
        [JsonPropertyName("exact")]
        public bool Exact { get; set; }

        /// <summary>
        /// Search for values with column greater than the specified value.
        /// </summary>
        [JsonPropertyName("gt")]
        public bool Gt { get; set; }

        /// <summary>
        /// More or equal 
        /// </summary>
        [JsonPropertyName("ge")]
        public bool Ge { get; set; }

        /// <summary>
        /// Search for values with column lesser than the specified value.
        /// </summary>
        [JsonPropertyName("lt")]
        public bool Lt { get; set; }

        /// <summary>
        /// Search for values with column lesser than or equal to the specified value.
        /// </summary>
        [JsonPropertyName("le")]
        public bool Le { get; set; }

        /// <summary>
        /// There can be multiple search parameters with search condition(se) connected by the OR or AND operator
        /// </summary>
        [JsonPropertyName("and")]
        public DataTablesSearch NestedConjunction { get; set; }

        /// <summary>
        /// Alternative condition joined with OR to this one, and may itself nest further.
        /// </summary>
        [JsonPropertyName("or")]
        public DataTablesSearch NestedDisjunction { get; set; }
    }
}
