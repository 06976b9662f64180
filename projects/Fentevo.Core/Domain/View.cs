/*
 * Stores a view with position, zoom, rotation, source file, name and type; its child objects are
 * the ViewObject entries whose Parent equals this view's Id. Objects filters the full ViewObject
 * collection on every read, and ViewObjectList turns that into a list written to XML as repeated
 * object elements.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Fentevo.Domain
{
	[XmlRoot("view")]
	[DBTable]
	public class View : FentevoObject
	{
		public View() { }
		public View(int id) { Id = id; }

		[XmlAttribute("x"), Property]
		public Int32 X { get; set; }
		[XmlAttribute("y"), Property]
		public Int32 Y { get; set; }
		[XmlAttribute("zoom"), Property]
		public Int32 Zoom { get; set; }
		[XmlAttribute("rotation"), Property]
		public Int32 Rotation { get; set; }
		[XmlAttribute("source"), Property("sourcefile")]
		public String File { get; set; }
		[XmlAttribute("name"), Property]
		public String Name { get; set; }
		[XmlAttribute, Property]
		public ViewTypes ViewType { get; set; }
		[XmlAttribute, Property]
		public Int32 OriginalViewId { get; set; }

		[XmlElement("object")]
		public System.Collections.Generic.List<ViewObject> ViewObjectList {
			get {
				if (Objects != null) {
					return Objects.ToList();
				} else {
					return new List<ViewObject>();
				}
			}
		}

		[XmlIgnoreElement]
		public System.Collections.Generic.IList<ViewObject> Objects
		{
			get
			{
                // Each read scans every ViewObject again and builds a new list, so changing the
                // returned list leaves the collection untouched.
                return FentevoObjectCollection<ViewObject>.GetAll().Where(x => x.Parent == this.Id).ToList();
            }
		}

		/// <summary>
		/// The shallow copy keeps the same Id, so Objects on the clone returns the same child
		/// objects.
		/// </summary>
		public View Clone()
		{
			return (View)this.MemberwiseClone();
		}
	}

}
