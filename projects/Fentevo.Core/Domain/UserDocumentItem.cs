/*
 * Describes one user document as listed to a client: id, document id, amount, type, owning user,
 * status texts and rendered HTML. The two status enums are hidden from JSON and exchanged as text
 * through string twin properties. The four dates and the enum twins carry no DataMember, so the
 * data-contract serializer leaves them out, while System.Text.Json still writes the dates.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain
{
	[DataContract]
	public class UserDocumentItem
	{
		
		[DataMember]
		public Int32 Id { get; set; }
		
		[DataMember]
		public String DocumentId { get; set; }

		public DateTime DateAdded { get; set; }
		public DateTime DateIssued { get; set; }
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		
		[DataMember]
		public decimal Amount { get; set; }
		
		[DataMember]
		public String DocumentType { get; set; }
		
		[DataMember]
		public Int32 ForUserId { get; set; }
		
		[DataMember]
		public String ForUser { get; set; }

		[JsonIgnore]
		public UserDocumentStatus Status { get; set; }

		[JsonPropertyName("Status")]
		public string StatusJSON { 
			get {
				// Reads through the DeclaredName extension; the setter uses Enum.Parse, which is
				// case-sensitive, also accepts a numeric string, and throws on an unknown name or
				// null.
				return this.Status.DeclaredName();
			}
			set {
				this.Status = (UserDocumentStatus)Enum.Parse(typeof(UserDocumentStatus), value);
			} 
		}

		[JsonIgnore]
		public UserDocumentProcessingStatus ProcessingStatus { get; set; }

		[JsonPropertyName("ProcessingStatus")]
		public string ProcessingStatusJSON { 
			get {
				return this.ProcessingStatus.DeclaredName();
			}
			set {
				// Same text round trip as StatusJSON, for the processing status.
				this.ProcessingStatus = (UserDocumentProcessingStatus)Enum.Parse(typeof(UserDocumentProcessingStatus), value);
			} 
		}

		[DataMember]
		public String StatusString { get; set; }
		
		[DataMember]
		public String ProcessingStatusString { get; set; }
		
		[DataMember]
		public String UserDocumentHTML { get; set; }

		[JsonIgnore]
		public String Reason { get; set; }

	}
}
