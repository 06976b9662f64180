/*
 * Request for access revision operations, serialized through DataContract so only members marked
 * DataMember go on the wire; the date travels as text through RevisionDateJSON.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Access.Revisions
{
    [DataContract()]
    public class AccessRevisionsRequest
    {
        [DataMember()]
        public int Id { get; set; }

        [DataMember()]
        public int GroupId { get; set; }

        [DataMember()]
        public int UserId { get; set; }

        [DataMember()]
        public int PlaceId { get; set; }
        
        [DataMember()]
        public int TimetableId { get; set; }
        [DataMember()]
        public int CalendarId { get; set; }
        [DataMember()]
        public int RegionId { get; set; }
        [DataMember()]
        public int ShiftId { get; set; }

        /// <summary>
        /// Kept off the contract; its value crosses the wire only through RevisionDateJSON.
        /// </summary>
        [IgnoreDataMember]
        public DateTime RevisionDate { get; set; }

        /// <summary>
        /// RevisionDate on the WCF layer's (020) JSON wire: "RevisionDate" as text ("s" form) for DataContractJsonSerializer.
        /// </summary>
        [DataMember(Name = "RevisionDate")]
        [System.Text.Json.Serialization.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string RevisionDateJSON
        {
            // The "s" form is yyyy-MM-ddTHH:mm:ss, so fractional seconds and the DateTimeKind are
            // dropped on the way out.
            get => RevisionDate.ToString("s");
            // DateTime.Parse uses the current culture and throws on null or unparseable text,
            // which fails the whole deserialization.
            set => RevisionDate = DateTime.Parse(value);
        }

        [DataMember()]
        public string RevisionMessage { get; set; }
    }
}
