/*
 * Defines an empty response type with no members to serialize.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    public class TAEventsEditorIgnoreResponse
    {
    }
}
