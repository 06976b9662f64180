/*
 * Stores a named access group in a database table and serializes it as an accessgroup element.
 * Access.AccessGroup refers to this group by Id.
 */
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
	[XmlRoot("accessgroup")]
	[DBTableAttribute]
	public class AccessesCollection : FentevoObject
	{
		public AccessesCollection() : base() { }
		/// <summary>
		/// Sets only Id and leaves Name and the other fields at their defaults.
		/// </summary>
		public AccessesCollection(int id) : base() {
			this.Id = id;
		}

		[XmlAttribute("name")]
		[PropertyAttribute()]
		public string Name { get; set; }

		[XmlAttribute("type")]
		[PropertyAttribute()]
		public AccessCollectionType Type { get; set; }

		[XmlAttribute("dynamicaccessenabled")]
		[PropertyAttribute(Default = "0")]
		public bool DynamicAccessEnabled { get; set; }

		[XmlAttribute("keypadid")]
		[PropertyAttribute(Default = "0")]
		public int KeypadId { get; set; }

		[XmlAttribute("timetableid")]
		[PropertyAttribute(Default = "0")]
		public int TimetableId { get; set; }
	}
}
