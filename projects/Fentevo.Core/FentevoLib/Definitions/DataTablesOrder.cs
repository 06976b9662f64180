using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Class for sorting rows returned from server. Used in DataTablesRequest
    /// </summary>
    [DataContract]
    public class DataTablesOrder
    {
        /// <summary>
        /// Number of the column to sort
        /// </summary>
        [JsonPropertyName("column")]
        public int Column { get; set; }

        /// <summary>
        /// Direction of sorting
        /// </summary>
        [JsonPropertyName("dir")]
        public string Dir { get; set; }
    }
}
