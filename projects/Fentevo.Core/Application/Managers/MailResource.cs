/*
 * Describes one file to go out with a mail message, either as an attachment or as a linked or
 * inline part, with its file name, content id and MIME content type. The content comes from one of
 * several sources: a path on disk, a MemoryStream, a byte array or a ready MimeEntity. Each
 * constructor fills at most one of these sources, and the others stay null. Every property has a
 * private setter, so a resource cannot be changed after it is built.
 */
using System.IO;
using MimeKit.Encodings;
using MimeKit;
using MimeKit.IO.Filters;

namespace Fentevo.Application.Managers
{
	public class MailResource
	{
		public string						FileName				{ get; private set; }
		public string						ContentId				{ get; private set; }
		public MemoryStream					ContentStream			{ get; private set; }
		public byte[]						ContentBytes			{ get; private set; }
		public MimeEntity					ContentEntity			{ get; private set; }

		public ContentType					ContentType				{ get; private set; }
		public bool							Linked					{ get; private set; }
		public bool							Inline					{ get; private set; }

		/// <summary>
		/// A file on disk, attached under its own name.
		/// </summary>
		public MailResource(string fileName)
		{
			FileName				= fileName;
		}

		/// <summary>
		/// Sets only the metadata and no content source. Each content constructor below chains
		/// here, so the id, type and flags are assigned the same way in all of them.
		/// </summary>
		public MailResource(string fileName, string contentId, ContentType contentType, bool linked, bool inline)
		{
			FileName				= fileName;
			ContentId				= contentId;
			ContentType				= contentType;
			Linked					= linked;
			Inline					= inline;
		}

		/// <summary>
		/// Linked and inline both default to false. The caller keeps the stream; this constructor
		/// stores the reference and does not copy or rewind it.
		/// </summary>
		public MailResource(string fileName, string contentId, ContentType contentType, MemoryStream contentStream, bool linked = false, bool inline = false) : this(fileName, contentId, contentType, linked, inline)
		{
			ContentStream			= contentStream;
		}

		public MailResource(string fileName, string contentId, ContentType contentType, byte[] contentBytes, bool linked = false, bool inline = false) : this(fileName, contentId, contentType, linked, inline)
		{
			ContentBytes			= contentBytes;
		}

		public MailResource(string fileName, string contentId, ContentType contentType, MimeEntity contentEntity, bool linked = false, bool inline = false) : this(fileName, contentId, contentType, linked, inline)
		{
			ContentEntity			= contentEntity;
		}
	}
}
