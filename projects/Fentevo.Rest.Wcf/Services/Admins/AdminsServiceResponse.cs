using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Application;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Admins
{
    /// <summary>
    /// Response object.
    /// 
    /// There are no changes made to this object after Web Service evocation.
    /// </summary>
    [XmlRoot("admins_response")]
    public class AdminsServiceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Status value for a failed rights check. AdminsService also uses the literal codes 1 to 4
        /// in specific methods, and these must not collide with it or with StatusCode.Success.
        /// </summary>
        public const int InsufficientRights = -1;

        public AdminsServiceResponse() : base()
        {
            // Every response starts as Success; services overwrite Status and Message only when
            // something fails.
            this.Status = (int)StatusCode.Success;
            this.Message = "Success";
        }

        /// <summary>
        /// Administrator ID. For new administrator, this value represents a new administrator's ID.
        /// </summary>
        [XmlElement("id")]
        public int Id { get; set; }

        /// <summary>
        /// Each administrator is serialized as a repeated &lt;item&gt; element directly under the
        /// root, with no wrapping list element.
        /// </summary>
        [XmlElement("item")]
        public List<Administrator> Admins { get; set; }

        /// <summary>
        /// Helper field for admin's trace.
        /// This field is present only in <see cref="IAdminsService.GetTrace"/> method.
        /// </summary>
        [XmlElement]
        public List<TraceMessage> TraceMessages { get; set; }

    }
}
