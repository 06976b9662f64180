/*
 * Describes one contact person of a partner: contact details, notes and sync dates, with
 * foreign-key ids to its partner and contact type. ContactType is resolved from ContactTypeId on
 * every read, and LastAndFirstname builds a display name from the two name parts. The three dates
 * are stored but are not data members, so they stay out of the data contract.
 */
using System;
using System.Runtime.Serialization;

using Fentevo.DomainMapper;
using Fentevo.Domain.CodeRegisters;

namespace Fentevo.Domain.Crm
{
    [DataContract]
	[DBTable]
	public class PartnerContact : FentevoObject
	{
        [DataMember]
        [Property]
        public int ExternalId {get;set;}

        /// <summary>
        /// BelongsTo names "Fentevo.Domain.Partner", while Partner is declared in
        /// Fentevo.Domain.Crm.
        /// </summary>
        [DataMember]
        [Property(BelongsTo = "Fentevo.Domain.Partner")]
		public int PartnerId {get;set;}

        /// <summary>
        /// BelongsTo names the related type by its full name as a string, not through a typeof
        /// reference.
        /// </summary>
        [DataMember]
        [Property(BelongsTo = "Fentevo.Domain.CodeRegisters.PartnerContactType")]
        public int ContactTypeId {get;set;}

        /// <summary>
        /// Looked up on every get; ContactTypeId is a non-nullable int, so the lookup runs even
        /// when it is 0, unlike Partner's nullable ids.
        /// </summary>
        [DataMember]
        public PartnerContactType ContactType { get => FentevoObjectCollection<PartnerContactType>.GetIfSet(ContactTypeId); private set { } }

		[DataMember]
        [Property]
		public string FirstName {get;set;}

        [DataMember]
        [Property]
        public string LastName {get;set;}

        [DataMember]
        [Property]
        public string EMail {get;set;}

        [DataMember]
        [Property]
        public string Phone {get;set;}

        [DataMember]
        [Property]
        public string PhoneMobile {get;set;}

        [DataMember]
        [Property]
        public string PhonePersonal {get;set;}

        [DataMember]
        [Property]
        public string Fax {get;set;}

        /// <summary>
        /// Stored but not a DataMember; the same holds for the next two dates.
        /// </summary>
        [Property]
		public DateTime DateLastSync {get;set;}

        [Property]
		public DateTime DateInitialEntry {get;set;}

        [Property]
        public DateTime DateLastChanged {get;set;}

        [DataMember]
        [Property(Length = 1500)]
        public string Notes {get;set;}

        /// <summary>
        /// Joins last name then first name with one space, e.g. "Doe" and "Jane" give "Doe Jane"; a
        /// null or empty part is dropped, a whitespace-only part is kept, and two missing parts
        /// give an empty string, never null.
        /// </summary>
        [DataMember]
        public string LastAndFirstname { get
        {
            bool hasLastName = !String.IsNullOrEmpty(LastName);
            bool hasFirstName = !String.IsNullOrEmpty(FirstName);
            
            if (hasLastName && hasFirstName)
            {
                return LastName + " " + FirstName;
            }

            else if (hasLastName && !hasFirstName)
            {
                return LastName;
            }

            else if (!hasLastName && hasFirstName)
            {
                return FirstName;
            }

            else
                return string.Empty;
        }
            // The empty setter discards values, so the name is always derived from the two parts.
            set{}
	}

        /// <summary>
        /// Values are explicit, so reordering the names does not change their numbers.
        /// </summary>
        public enum ContactStatuses

        {
            Active = 0,
            TemporarilyInactive = 1,
            Inactive = 2            
        }
	}
}
