/*
 * XML request body for the admins service, carrying an id attribute, an administrator record, a
 * time range, an admin id and a current and new password.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using Fentevo.Domain;
using Fentevo.FentevoLib;


namespace Fentevo.Rest.Services.Admins
{
  [XmlRoot("admins_request")]
  public class AdminsServiceRequest
	{
    public AdminsServiceRequest()	{}
    [XmlAttribute("id")]
    public int Id { get; set; }

	[XmlElement("admin")]
    public Administrator Admin;

	/// <summary>
	/// If the fromtime or totime element is missing, the value stays DateTime.MinValue, because
	/// these members are not nullable.
	/// </summary>
	[XmlElement("fromtime")]
	public DateTime FromTime { get; set; }

	[XmlElement("totime")]
	public DateTime ToTime { get; set; }

	[XmlElement("adminid")]
	public int AdminId { get; set; }

	[XmlElement("currentpassword")]
	public string CurrentPassword { get; set; }

	[XmlElement("newpassword")]
	public string NewPassword { get; set; }
	}
}
