/*
 * Request naming one user by id, sent as a UserId XML attribute.
 */
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    public class LunchGetUserLastOrderRequest
    {
        public LunchGetUserLastOrderRequest()
        {}

        [XmlAttribute]
        public int UserId { get; set; }
    }
}
