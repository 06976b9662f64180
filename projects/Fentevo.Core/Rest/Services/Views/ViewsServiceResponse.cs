/*
 * Defines the XML views response, with an id, view objects and views. The constructor defaults it
 * to 0/"Success".
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Views
{
	[XmlRoot("views_response")]
	public class ViewsServiceResponse : ServiceResponseBase, IServiceResponse
	{
		/// <summary>
		/// The only failure code declared here.
		/// </summary>
		public const int InsufficientRights = -1;

		public ViewsServiceResponse()
		{
			Message = "Success";
			Status = 0;
		}

		
		[XmlElement("id")]
		public int Id { get; set; }

		/// <summary>
		/// Objects are written as repeated `object` elements and views as repeated `item` elements,
		/// with no wrappers.
		/// </summary>
		[XmlElement("object")]
		public List<ViewObject> ViewObjects { get; set; }

		[XmlElement("item")]
		public List<View> Views { get; set; }
	}
}
