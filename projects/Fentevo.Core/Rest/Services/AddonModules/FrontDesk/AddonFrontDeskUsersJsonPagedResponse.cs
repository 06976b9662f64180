/*
 * JSON page of users for a table view, with the total and filtered counts, the echoed request
 * counter and the rows. Property names become the JSON keys, so renaming one changes the wire.
 */
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [DataContract]
    public class AddonFrontDeskUsersJsonPagedResponse : ServiceResponseBase
    {
        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public int sEcho { get; set; }

        [DataMember]
        public MinimalUser[] aaData { get; set; }
    }
}
