using System;
using System.Linq;
using System.Xml.Serialization;
using Fentevo.Application;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Admins
{
    /// <summary>
    /// Request object.
    /// 
    /// To be valid request, it has to contain all the non-optional fields.
    /// </summary>
    [XmlRoot("admins_request")]
    public class AdminsServiceRequest
    { 
        /* Optional fields */

        /// <summary>
        /// Administrator ID. Present in <see cref="IAdminsService.DeleteAdmin">DeleteAdmin</see> and <see cref="IAdminsService.UpdateAdmin">UpdateAdmin</see> methods.
        /// </summary>
        [XmlAttribute("id")]
        public Int32 Id { get; set; }

        /// <summary>
        /// A public field rather than a property, because UpdateAdmin passes it by ref to
        /// CheckPassword, and properties cannot be passed by ref.
        /// </summary>
        [XmlElement("admin")]
        public Administrator Admin;

        /* Trace related fields */

        /// <summary>
        /// Time from when to find the trace messages. Present only in <see cref="IAdminsService.GetTrace">GetTrace</see> method.
        /// </summary>
        [XmlElement("fromtime")]
        public DateTime FromTime { get; set; }

        /// <summary>
        /// Time until when to find the trace messages. Present only in <see cref="IAdminsService.GetTrace">GetTrace</see> method.
        /// </summary>
        [XmlElement("totime")]
        public DateTime ToTime { get; set; }

        /// <summary>
        /// A filter for finding specific administrator's trace messages. Present only in <see cref="IAdminsService.GetTrace">GetTrace</see> method.
        /// </summary>
        [XmlElement("adminid")]
        public Int32 AdminId { get; set; }



        /// <summary>
        /// Plain text current password for SetAdminPassword. It is hashed together with the session
        /// administrator's username before being compared with the stored value.
        /// </summary>
        [XmlElement("currentpassword")]
        public String CurrentPassword { get; set; }

        /// <summary>
        /// Plain text new password for SetAdminPassword; an empty value is rejected with status 1.
        /// </summary>
        [XmlElement("newpassword")]
        public String NewPassword { get; set; }


    }
}
