using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// One column of a data table request. Used in DataTablesRequest
    /// </summary>
    [DataContract]
    public class DataTablesColumn
    {
        /// <summary>
        /// Mapped column name; a "+" joins several columns into one filter.
        /// </summary>
        [JsonPropertyName("data")]
        public string Data { get; set; }

        [JsonPropertyName("search")]
        public DataTablesSearch Search { get; set; }

        /// <summary>
        /// True when the column carries a search condition to filter by.
        /// </summary>
        [JsonIgnore]
        public bool HasSearch => Search != null && (!string.IsNullOrEmpty(Search.Value) || Search.DateTimeValue.HasValue
            || Search.NestedConjunction != null || Search.NestedDisjunction != null);
    }
}
