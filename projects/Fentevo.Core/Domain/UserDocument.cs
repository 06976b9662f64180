/*
 * Stores one document of a user: file name, type, content bytes, storage location, statuses, issue
 * and validity dates and an amount, with the sensitive columns declared encrypted as binary blobs.
 * DocumentType is declared encrypted while DocumentTypePlain has the same enum type unencrypted.
 * DocumentIdIndex is declared as the blind index of DocumentId, 32 bytes long and indexed, and the
 * validity dates and UserId carry their own indexes.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.IO;

namespace Fentevo.Domain
{
	[DBTable]
	public class UserDocument
	{
		
		[PrimaryKey]
		public Int32 Id { get; set; }
		
		[Property(Index="IX_UserDocuments_UserId")]
		public Int32 UserId { get; set; }
		
		[Property(IsEncrypted = true, ColumnType = "BinaryBlob")]
		public String Filename { get; set; }
		
		[Property(IsEncrypted = true, ColumnType = "BinaryBlob")]
		public UserDocumentTitle DocumentType { get; set; }
		
		[Property(IsEncrypted = true, ColumnType = "BinaryBlob")]
		public DocumentFileType FileType { get; set; }
		
		[Property]
		public String Version { get; set; }
		
		[Property(IsEncrypted = true, ColumnType = "BinaryBlob")]
		public byte[] Document { get; set; }
		
		[Property]
		public DateTime DateAdded { get; set; }

		[Property]
		public DateTime DateChanged { get; set; }
		
		[Property]
		public DateTime DateCanceled { get; set; }
		
		[Property(IsEncrypted = true, ColumnType = "BinaryBlob")]
		public FileStorageType FileStorageType { get; set; }
		
		[Property(IsEncrypted = true, ColumnType = "BinaryBlob")]
		public String FileSystemLocation { get; set; }
		
		[Property]
		public UserDocumentStatus Status { get; set; }
		
		[Property(IsEncrypted = true, ColumnType = "BinaryBlob")]
		public String DocumentId { get; set; }
		
		[Property(BlindIndexOf="DocumentId", Length=32, Index="IX_UserDocuments_DocIdIndex")]
		public byte[] DocumentIdIndex { get; set; }
		
		[Property]
		public UserDocumentProcessingStatus ProcessingStatus { get; set; }
		
		[Property]
		public DateTime DocumentDateIssued { get; set; }
		

		[Property(Index="IX_UserDocuments_ValidFrom")]
		public DateTime DocumentValidFrom { get; set; }
		
		[Property(Index="IX_UserDocuments_ValidTo")]
		public DateTime DocumentValidTo { get; set; }
		
		[Property]
		public UserDocumentTitle DocumentTypePlain { get; set; }
		
		[Property]
		public decimal Amount { get; set; }
		

		/// <summary>
		/// The stream wraps the Document array itself, so writes through it change Document and it
		/// cannot grow; a null Document gives an empty stream instead of throwing.
		/// </summary>
		public MemoryStream GetDocumentStream()
		{
			return new MemoryStream(Document ?? new byte[0]);
		}

	}
}
