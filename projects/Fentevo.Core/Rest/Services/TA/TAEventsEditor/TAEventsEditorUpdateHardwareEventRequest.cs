/*
 * Binds one hardware-event edit to the ta_updatehardwareevent_request element, carrying each of
 * its own fields as an attribute alongside whatever TAEventsEditorRequestBase adds.
 */
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Models;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using System;
using System.Xml.Serialization;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Rest.Services.TA;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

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

  /// <summary>
  /// Written and read as xs:dateTime text. As with the numeric and bool attributes, an absent
  /// attribute leaves the type default: DateTime.MinValue, 0 or false.
  /// </summary>
  [XmlAttribute("eventtime")]
  public DateTime EventTime { get; set; }

  /// <summary>
  /// The enum attribute travels as the member name; a name that EventSource lacks makes
  /// deserialization throw.
  /// </summary>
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
  /// No name is given, so this and UserToken use their property names as attribute names, unlike
  /// the lower-case names above.
  /// </summary>
  [XmlAttribute]
  public int UserCardId { get; set; }

  [XmlAttribute]
  public string UserToken { get; set; }
}
