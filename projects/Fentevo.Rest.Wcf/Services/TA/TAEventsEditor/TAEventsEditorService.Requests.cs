/*
 * Declares XML request bodies for the events editor. One carries a record Id with its IgnoreInTA
 * flag. The other carries a hardware event's user, place, key code, type, time, source, notes,
 * location tag and geo data. Every property maps to an XML attribute.
 */
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Shared;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{

	[XmlRoot]
	public class TAEventsEditorIgnoreRequest
	{
		/// <summary>
		/// A parameterless constructor, which XmlSerializer needs to create the object.
		/// </summary>
		public TAEventsEditorIgnoreRequest()
		{
		}

		/// <summary>
		/// XmlAttribute without a name, so the attributes are called Id and IgnoreInTA after the
		/// properties.
		/// </summary>
		[XmlAttribute]
		public int Id { get; set; }

		[XmlAttribute]
		public bool IgnoreInTA { get; set; }
	}

	/// <summary>
	/// Root element ta_updatehardwareevent_request; the members of TAEventsEditorRequestBase are
	/// serialized alongside these attributes.
	/// </summary>
	[XmlRoot("ta_updatehardwareevent_request")]
	public class TAEventsEditorUpdateHardwareEventRequest : TAEventsEditorRequestBase
	{
		public TAEventsEditorUpdateHardwareEventRequest()
		{
		}

		[XmlAttribute("hardwareeventid")]
		public int HardwareEventId { get; set; }

		[XmlAttribute("userid")]
		public int UserId { get; set; }

		[XmlAttribute("placeid")]
		public int PlaceId { get; set; }

		[XmlAttribute("keycode")]
		public int KeyCode { get; set; }

		[XmlAttribute("notes")]
		public string Notes { get; set; }

		[XmlAttribute("replacenotes")]
		public bool ReplaceNotes { get; set; }

		[XmlAttribute("eventtype")]
		public int EventType { get; set; }

		[XmlAttribute("eventtime")]
		public DateTime EventTime { get; set; }

		[XmlAttribute("eventsource")]
		public EventSource EventSource { get; set; }

		[XmlAttribute("locationtag")]
		public string LocationTag { get; set; }

		[XmlAttribute("geolatitude")]
		public double GeoLatitude { get; set; }

		[XmlAttribute("geolongitude")]
		public double GeoLongitude { get; set; }

		[XmlAttribute("geoaltitude")]
		public double GeoAltitude { get; set; }

		[XmlAttribute("geoaccuracy")]
		public double GeoAccuracy { get; set; }

		[XmlAttribute("ignoreinta")]
		public bool IgnoreInTA { get; set; }

		/// <summary>
		/// UserCardId and UserToken carry no explicit name, so their attributes keep the property
		/// names, unlike the lowercase names above.
		/// </summary>
		[XmlAttribute]
		public int UserCardId { get; set; }

		[XmlAttribute]
		public string UserToken { get; set; }
	}
}
