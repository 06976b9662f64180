/*
 * Defines a contact person belonging to a partner, linked through the PartnerId foreign key that
 * Partner.Contacts queries on. It follows the same pattern as Partner: mapped scalar fields, a
 * contact-type navigation property resolved from its id on each read, and DateTime fields
 * serialized only through "s"-format string twins.
 */
using System;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;
using Fentevo.Domain.CodeRegisters;

namespace Fentevo.Domain
{
    [DataContract]
    [DBTable]
    public class PartnerContact : FentevoObject
    {
        /// <summary>
        /// Explicit numbers keep each status's value fixed if members are reordered or inserted.
        /// </summary>
        public enum ContactStatuses
        {
            /// <summary>
            /// Aktivan, u redu.
            /// </summary>
            Active = 0,

            /// <summary>
            /// Privremeno neaktivan.
            /// </summary>
            TemporarilyInactive = 1,

            /// <summary>
            /// Neaktivan.
            /// </summary>
            Inactive = 2
        };

        [DataMember]
        [Property]
        public int ExternalId { get; set; }

        /// <summary>
        /// Foreign key that Partner.Contacts matches against Partner.Id; nothing here checks that
        /// the partner exists.
        /// </summary>
        [DataMember]
        [Property (BelongsTo = "Fentevo.Domain.Partner")]
        public int PartnerId { get; set; }

        [DataMember]
        [Property (BelongsTo = "Fentevo.Domain.CodeRegisters.PartnerContactType")]
        public int ContactTypeId { get; set; }

        /// <summary>
        /// Looked up from ContactTypeId through GetIfSet on each read. The empty private setter
        /// drops any assigned value, so the result always follows the id.
        /// </summary>
        [DataMember]
        public PartnerContactType ContactType {
            get
            {
                return FentevoObjectCollection<PartnerContactType>.GetIfSet(ContactTypeId);
            }
            // For reasons of correct display of Documents, introduced propety setter here.
            private set {}
        }

        [DataMember]
        [Property]
        public string FirstName { get; set; }

        [DataMember]
        [Property]
        public string LastName { get; set; }

        [DataMember]
        [Property]
        public string EMail { get; set; }

        [DataMember]
        [Property]
        public string Phone { get; set; }

        [DataMember]
        [Property]
        public string PhoneMobile { get; set; }

        [DataMember]
        [Property]
        public string PhonePersonal { get; set; }

        [DataMember]
        [Property]
        public string Fax { get; set; }

        [IgnoreDataMember]
        [Property]
        public DateTime DateLastSync
        {
            get;
            set;
        }

        /// <summary>
        /// Serializes DateLastSync as "s" text, which drops fractional seconds and the Kind. The
        /// setter parses with the current culture and throws on null or unreadable input.
        /// </summary>
        [DataMember]
        public string DateLastSyncJSON
        { 
            get
            { 
                return DateLastSync.ToString ("s");
            }
            set
            {
                DateLastSync = DateTime.Parse(value);
            }
        }

        [IgnoreDataMember]
        [Property]
        public DateTime DateInitialEntry
        {
            get;
            set;
        }

        /// <summary>
        /// Same "s"-format wrapper as DateLastSyncJSON, for the initial-entry date.
        /// </summary>
        [DataMember]
        public string DateInitialEntryJSON
        {
            get
            {
                return DateInitialEntry.ToString("s");
            }
            set
            {
                DateInitialEntry = DateTime.Parse(value);
            }
        }

        [IgnoreDataMember]
        [Property]
        public DateTime DateLastChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Same "s"-format wrapper, for the last-change date.
        /// </summary>
        [DataMember]
        public string DateLastChangedJSON
        {
            get
            {
                return DateLastChanged.ToString("s");
            }
            set
            {
                DateLastChanged = DateTime.Parse(value);
            }
        }

        /// <summary>
        /// Column length 1500 is declared for the mapper, as with Partner.Notes; no length check
        /// happens in this class.
        /// </summary>
        [DataMember]
        [Property (Length = 1500)]
        public string Notes { get; set; }
    }
}
