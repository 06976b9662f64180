/*
 * Single expense on a travel order and destination. It holds a Price in CurrencyCode alongside
 * ConvertedPrice, and its own [PrimaryKey] Id.
 */
using System;
using Fentevo.DomainMapper;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
	[DBTable]
	[DataContract]
	public class TravelOrderExpense
	{
		/// <summary>
		/// Unique identifier and name of database column that uniquely defines the table entry.
		/// </summary>
		[PrimaryKey]
		[DataMember]
		public int Id { get; set; }

		[Property]
		[DataMember]
		public int TravelOrderId { get; set; }

		/// <summary>
		/// TravelOrderNumber has no [Property] mark and travels only in the data contract.
		/// </summary>
		[DataMember]
		public int? TravelOrderNumber { get; set; }
		[Property]
		[DataMember]
		public int DestinationId { get; set; }
		[Property]
		[DataMember]
		public DateTime ExpenseDate { get; set; }
		[Property]
		[DataMember]
		public int TravelExpenseTypeId { get; set; }
		[Property]
		[DataMember]
		public decimal Price {get; set;}
		[Property]
		[DataMember]
		public string CurrencyCode {get; set;}
		[Property]
		[DataMember]
		public decimal ConvertedPrice {get; set;}
		[Property]
		[DataMember]
		public string AttachmentFilename { get; set; }


		/// <summary>
		/// AttachmentFile and AttachmentFileState have no [Property] mark, unlike
		/// AttachmentFilename, so only the filename is marked with [Property].
		/// </summary>
		[DataMember]
		public string AttachmentFile { get; set; }

		[DataMember]
		public int? AttachmentFileState { get; set; }
	}
}
