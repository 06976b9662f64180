/*
 * Gives a flat view of an admin document for listing and transfer. Data-contract output includes
 * only the members marked DataMember. For JSON, the two status enums are swapped for their
 * declared names.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain
{
    [DataContract]
    public class AdminDocumentItem
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string DocumentId { get; set; }
        /// <summary>
        /// The four dates have no DataMember, so data-contract output leaves them out.
        /// </summary>
        public DateTime DateAdded { get; set; }
        public DateTime DateIssued { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public string DocumentType { get; set; }
        [DataMember]
        public int ForAdminId { get; set; }
        [DataMember]
        public string ForAdmin { get; set; }

        [JsonIgnore]
        public UserDocumentStatus Status { get; set; }
        /// <summary>
        /// In JSON, the status is written as its declared name and parsed back with Enum.Parse. A
        /// name that is not a member of the enum makes the setter throw.
        /// </summary>
        [JsonPropertyName("Status")]
        public string StatusJSON { get => Status.DeclaredName(); set => Status = (UserDocumentStatus)Enum.Parse(typeof(UserDocumentStatus), value); }

        [JsonIgnore]
        public UserDocumentProcessingStatus ProcessingStatus { get; set; }

        /// <summary>
        /// This follows the same pattern as StatusJSON, here for ProcessingStatus.
        /// </summary>
        [JsonPropertyName("ProcessingStatus")]
        public string ProcessingStatusJSON
        {
            get => ProcessingStatus.DeclaredName();
            set => ProcessingStatus = (UserDocumentProcessingStatus)Enum.Parse(typeof(UserDocumentProcessingStatus), value);
        }

        [DataMember]
        public string StatusString { get; set; }
        [DataMember]
        public string ProcessingStatusString { get; set; }
        [DataMember]
        public string AdminDocumentHTML { get; set; }
        /// <summary>
        /// Reason is excluded from JSON and has no DataMember.
        /// </summary>
        [JsonIgnore]
        public string Reason { get; set; }

        public AdminDocumentItem() { }
    }
}
