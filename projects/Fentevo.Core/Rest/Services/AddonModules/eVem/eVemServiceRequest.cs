/*
 * JSON request for document processing, carrying paging values, the document and user ids, a
 * period, option flags and a processing status. The dates and the status travel as strings through
 * companion properties, while the typed properties stay off the contract.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.AddonModules.eVem
{
    [DataContract()]
    public class eVemServiceRequest
    {
        [DataMember()]
        public int Echo { get; set; }

        [DataMember()]
        public int Offset { get; set; }

        [DataMember()]
        public int Limit { get; set; }

        [DataMember()]
        public int UserDocumentId { get; set; }

        [IgnoreDataMember()]
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// Written in the "s" form yyyy-MM-ddTHH:mm:ss without fractions. DateTime.Parse reads with
        /// the current culture and throws on null or bad text, and DateToJSON works the same.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON 
        {
            get { return DateFrom.ToString("s"); }
            set { DateFrom = DateTime.Parse(value); }
        }

        [IgnoreDataMember()]
        public DateTime DateTo { get; set; }

        [DataMember(Name = "DateTo")]
        public string DateToJSON
        {
            get { return DateTo.ToString("s"); }
            set { DateTo = DateTime.Parse(value); }
        }

        [DataMember()]
        public int ForUserId { get; set; }

        [DataMember()]
        public bool IgnoreDocument { get; set;}

        [DataMember()]
        public bool WriteSocialSecurityToUser { get; set; }

        [DataMember()]
        public bool RecalculateOldUserTA { get; set; }

        [IgnoreDataMember()]
        public UserDocumentProcessingStatus UserDocumentProcessingStatus { get; set; }

        /// <summary>
        /// Written as the enum member name. Enum.Parse is case-sensitive here and throws on unknown
        /// names or null, but a numeric string such as "99" parses even when no member has that
        /// value.
        /// </summary>
        [DataMember(Name = "UserDocumentProcessingStatus")]
        public string ProcessingStatusJSON 
        {
            get { return UserDocumentProcessingStatus.ToString(); }
            set { UserDocumentProcessingStatus = (UserDocumentProcessingStatus)Enum.Parse(typeof(UserDocumentProcessingStatus), value); }
        }
    }
}
