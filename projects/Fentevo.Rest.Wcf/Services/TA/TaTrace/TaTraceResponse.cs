using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.TaTrace
{
    /// <summary>
    /// No constructor here, so no status or message default is set in this type.
    /// </summary>
    public class TATraceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Status constants
        /// </summary>
        public const int UnknownUser = -2;

        /// <summary>
        /// Failures use negative codes, as with UnknownUser.
        /// </summary>
        public const int UserDoNotHaveRight = -3;

        /// <summary>
        /// List of time & attendance changes for users
        /// </summary>
        public List<TAChangeInfo> ChangeInfo { get; set; }

    }
}
