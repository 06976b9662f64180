using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Paging, sorting and search request from a data table, also carrying filter lists and counts.
    /// </summary>
    [DataContract]
    public class DataTablesRequest
    {
        /// <summary>
        /// Echoed back in the response so the client can match answers to requests.
        /// </summary>
        public int draw { get; set; }

        /// <summary>
        /// Page size in rows, used together with start.
        /// </summary>
        public int length { get; set; }

        /// <summary>
        /// Zero-based index of the first row of the page.
        /// </summary>
        public int start { get; set; }

        /// <summary>
        /// Start of displayed page
        /// </summary>
        public int iDisplayStart { get; set; }
        /// <summary>
        /// Size of displayed page in rows
        /// </summary>
        public int iDisplayLength { get; set; }
        /// <summary>
        /// Array of columns user wants to receive
        /// </summary>
        public DataTablesColumn[] columns { get; set; }
        /// <summary>
        /// User defined sorting order
        /// </summary>
        public DataTablesOrder[] order { get; set; }
        /// <summary>
        /// Search parameters
        /// </summary>
        public DataTablesSearch search { get; set; }
        /// <summary>
        /// Used to remove duplicate conditions in DB query.
        /// </summary>
        public string[] searchTables { get; set; }
        /// <summary>
        /// Number of rows in DB
        /// </summary>
        public int recordsTotal { get; set; }
        /// <summary>
        /// Number of matching rows
        /// </summary>
        public int totalMatching { get; set; }
        /// <summary>
        /// Number of columns
        /// </summary>
        public int iColumns { get; set; }
        /// <summary>
        /// Search string
        /// </summary>
        public string sSearch { get; set; }
        /// <summary>
        /// Use regex search
        /// </summary>
        public bool bRegex { get; set; }
        /// <summary>
        /// Number of this echo
        /// </summary>
        public int sEcho { get; set; }
        /// <summary>
        /// Number of columns to sort by
        /// </summary>
        public int iSortingCols { get; set; }
        /// <summary>
        /// Is column searchable
        /// </summary>
        public bool bSearchable_0 { get; set; }
        /// <summary>
        /// General additional parameters (free-form)
        /// </summary>
        public string parameters { get; set; }
        /// <summary>
        /// A parameter that limits which rows can be fetched based on the origin place of the user associated with the records
        /// </summary>
        public List<int> PlaceIds { get; set; }
        /// <summary>
        /// A parameter that limits which rows can be fetched based on the user associated with the records
        /// </summary>
        public List<int> UserIds { get; set; }
        /// <summary>
        /// List used to filter records by event types
        /// </summary>
        public List<int> EventTypes { get; set; }
        /// <summary>
        /// List used to filter records by controellr ids
        /// </summary>
        public List<int> ControllerIds { get; set; }
        /// <summary>
        /// List used to filter records by reader ids
        /// </summary>
        public List<int> ReaderIds { get; set; }
    }
}
