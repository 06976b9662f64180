/*
 * Has no members, so an instance serializes as an empty TAEventsEditorIgnoreResponse element.
 */
using Fentevo.Rest.Shared.Responses;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

public class TAEventsEditorIgnoreResponse 
{
  public TAEventsEditorIgnoreResponse()
  {

   }
}
