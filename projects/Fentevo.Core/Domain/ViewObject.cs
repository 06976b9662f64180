/*
 * One item placed on a view, tied to its View through Parent, which is declared as a foreign key
 * to View. It also carries the referenced object's id, a type from the nested enum, a width and
 * height, and a hex colour string.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using System.Linq.Expressions;

namespace Fentevo.Domain
{
	[XmlRoot("viewobject")]
	[DBTable]
	public class ViewObject : FentevoObject
	{
		public ViewObject() { }
		public ViewObject(int id) { Id = id; }

		[XmlAttribute("x"), Property]
		public Int32 X { get; set; }
		[XmlAttribute("y"), Property]
		public Int32 Y { get; set; }
		[XmlAttribute("object"), Property]
		public Int32 ObjectId { get; set; }
		[Property(ForeignKey=typeof(View)), XmlAttribute("parent")]
		public Int32 Parent { get; set; }
		[XmlAttribute("type"), Property]
		public ViewObjectType Type { get; set; }
        [XmlAttribute, Property]
        public Int32 Width { get; set; }
        [XmlAttribute, Property]
        public Int32 Height { get; set; }
        [XmlAttribute, Property]
        public string ColorHex { get; set; }

        /// <summary>
        /// Members take the implicit values 0 to 6 in order, so inserting one in the middle shifts
        /// the numeric value of every member after it.
        /// </summary>
        public enum ViewObjectType
		{
			Place,
			Reader,
			Controller,
			Line,
			Server,
            SmartHouseControl,
            SmartHouseRectangle
        }
	}
}
