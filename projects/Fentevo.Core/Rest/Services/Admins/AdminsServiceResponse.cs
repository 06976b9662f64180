/*
 * XML reply of the admins service, with root element admins_response; it starts as success (0),
 * and -1 is kept for insufficient rights.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Admins
{
  [XmlRoot("admins_response")]
  public class AdminsServiceResponse : ServiceResponseBase, IServiceResponse
  {

    public const int InsufficientRights = -1;
 
    public AdminsServiceResponse()
    {
      Status = 0;
      Message = "Success";
    }

    [XmlElement("id")]
    public int Id { get; set; }

    /// <summary>
    /// Each administrator appears as a repeated item element under the root, with no wrapper.
    /// </summary>
    [XmlElement("item")]
    public List<Administrator> Admins { get; set; }

  [XmlElement]
  public List<TraceMessage> TraceMessages { get; set; }



}

}
