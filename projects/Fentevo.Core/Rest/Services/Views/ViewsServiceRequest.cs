/*
 * Defines the XML request for views. It can carry a list of views, a single view, position and id
 * fields, and nested `object` children of the same type, so a request can describe a tree.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Views
{
	[XmlRoot("views_request")]
	public class ViewsServiceRequest
	{
		/// <summary>
		/// This is a public field, not a property. XmlSerializer still writes it, as repeated
		/// `viewitem` elements.
		/// </summary>
		[XmlElement("viewitem")]
		public List<View> Views;

		[XmlElement("id")]
		public int Id { get; set; }

		[XmlElement("x")]
		public int X { get; set; }

		[XmlElement("y")]
		public int Y { get; set; }

		[XmlElement("objectid")]
		public int ObjectId { get; set; }

		[XmlElement("type")]
		public string Type { get; set; }

		/// <summary>
		/// A single view goes in a `view` element. The list above uses `viewitem`.
		/// </summary>
		[XmlElement("view")]
		public View View { get; set; }

		[XmlElement("viewid")]
		public int ViewId { get; set; }

		/// <summary>
		/// Each nested `object` is a full `ViewsServiceRequest`, so children can hold their own
		/// `object` elements to any depth.
		/// </summary>
		[XmlElement("object")]
		public List<ViewsServiceRequest> Objects { get; set; }
	}
}
