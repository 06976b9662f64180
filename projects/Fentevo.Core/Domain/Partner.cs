/*
 * Defines the persisted business-partner record. Scalar fields marked [Property] are mapped to a
 * table through the DomainMapper attributes, and [DataMember] decides what is serialized. Related
 * code-register rows, addresses and contacts are not stored on the object; read-only properties
 * resolve them on every read through FentevoObjectCollection, from the integer foreign keys or the
 * inherited Id. Each DateTime field is kept out of serialization and exposed instead through a
 * string twin in the "s" format, whose setter parses the text back into the DateTime.
 */
using System;
using System.Runtime.Serialization;
using Fentevo.DomainMapper;
using Fentevo.Domain.CodeRegisters;

namespace Fentevo.Domain
{
    [DataContract]
    [DBTable]
    public class Partner : FentevoObject
    {
        /// <summary>
        /// Sales state of the partner. Each member has an explicit number, so reordering or
        /// inserting members does not shift the numbers of the existing ones.
        /// </summary>
        public enum SalesStatuses
        {
            /// <summary>
            /// Normalna prodaja
            /// </summary>
            Normal = 0,

            /// <summary>
            /// Stop prodaja
            /// </summary>
            Stopped = 1,

            /// <summary>
            /// Nepovoljivi stop prodaja
            /// </summary>
            IrrevocableStopped = 2

        };

        /// <summary>
        /// Tax classification, held as a field separate from the TaxPerson flag; nothing in this
        /// class keeps the two in agreement.
        /// </summary>
        public enum TaxPersonTypes
        {
            /// <summary>
            /// Nije porezni obveznik
            /// </summary>
            NotTaxPerson = 0,

            /// <summary>
            /// Porezni obveznik
            /// </summary>
            TaxPerson = 1,

            /// <summary>
            /// Uvoz-izvoz
            /// </summary>
            Export = 2,

            /// <summary>
            /// Porezni obveznik - mali poduzetnik
            /// </summary>
            SmallTaxPerson = 3

        };
        [DataMember]
        [Property]
        public int ExternalId { get; set; }

        [DataMember]
        [Property]
        public string FullName { get; set; }

        [DataMember]
        [Property]
        public string ShortName  { get; set; }

        [DataMember]
        [Property]
        public string RegistrationNumber { get; set; }

        [DataMember]
        [Property]
        public string CompanySeat { get; set; }

        [DataMember]
        [Property]
        public string TaxID { get; set; }

        [DataMember]
        [Property]
        public string TaxNumber { get; set; }

        [DataMember]
        [Property]
        public bool TaxPerson { get; set; }

        [DataMember]
        [Property]
        public TaxPersonTypes TaxPersonType { get; set; }

        [DataMember]
        [Property]
        public string ExternalCode { get; set; }

        [DataMember]
        [Property]
        public string PartnerInternalCode { get; set; }

        /*  Partner type  */
        [DataMember]
        [Property (BelongsTo = "Fentevo.Domain.CodeRegisters.PartnerType")]
        public int PartnerTypeId { get; set; }

        /// <summary>
        /// Navigation value for PartnerTypeId, fetched through FentevoObjectCollection.GetIfSet on
        /// each read rather than stored. It has no [Property] attribute, unlike the id it reads,
        /// and its private setter is empty, so any assigned value is dropped.
        /// </summary>
        [DataMember]
        public PartnerType PartnerType {
            get
            {
                return FentevoObjectCollection<PartnerType>.GetIfSet(PartnerTypeId);
            }
            // For reasons of correct display of Documents, introduced propety setter here.
            private set {}
        }

        /// <summary>
        /// Length 1500 is declared for the mapper; the class itself does not check the string
        /// length.
        /// </summary>
        [DataMember]
        [Property(Length = 1500)]
        public string Notes { get; set; }

        [DataMember]
        [Property]
        public SalesStatuses SalesStatus { get; set; }

        /// <summary>
        /// ISO 4217 currency code
        /// </summary>
        [DataMember]
        [Property]
        public int CurrencyCode { get; set; }

        [DataMember]
        [Property]
        public bool UnderLawsuit { get; set; }

        /*  Payment Type  */
        [DataMember]
        [Property (BelongsTo = "Fentevo.Domain.CodeRegisters.PaymentType")]
        public int PaymentTypeId { get; set; }

        /// <summary>
        /// Resolved from PaymentTypeId the same way PartnerType is, with an empty private setter
        /// that drops assigned values.
        /// </summary>
        [DataMember]
        public PaymentType PaymentType {
            get
            {
                return FentevoObjectCollection<PaymentType>.GetIfSet(PaymentTypeId);
            }
            // For reasons of correct display of Documents, introduced propety setter here.
            private set {}
        }

        [DataMember]
        [Property]
        public bool PaymentReminder { get; set; }

        /*  Delivery Type  */
        [DataMember]
        [Property (BelongsTo = "Fentevo.Domain.CodeRegisters.DeliveryType")]
        public int DeliveryTypeId { get; set; }
        
        /// <summary>
        /// Resolved from DeliveryTypeId on every read, like the other code-register lookups.
        /// </summary>
        [DataMember]
        public DeliveryType DeliveryType {
            get
            {
                return FentevoObjectCollection<DeliveryType>.GetIfSet(DeliveryTypeId);
            }
            // For reasons of correct display of Documents, introduced propety setter here.
            private set {}
        }

        [DataMember]
        [Property]
        public int PaymentDeadline { get; set; }

        [DataMember]
        [Property]
        public decimal Rebate { get; set; }

        [DataMember]
        [Property]
        public decimal RebateSuper { get; set; }

        [DataMember]
        [Property]
        public decimal RebatePurchase { get; set; }

        [DataMember]
        [Property]
        public bool RebateConfirmation { get; set; }

        /// <summary>
        /// Id of User record that is Partner's administrator
        /// </summary>
        [DataMember]
        [Property (BelongsTo = "Fentevo.Domain.User")]
        public int PartnerAdmin { get; set; }

        /*  Relations  */
        [DataMember] 
        public System.Collections.Generic.List<Fentevo.Domain.PartnerAddress> Addresses
        {
            // Runs GetAllByProperty on every read, matching PartnerAddress.PartnerId against this
            // partner's inherited Id, so each access queries again; keep the result in a local
            // when iterating it more than once.
            get
            {
                return FentevoObjectCollection<PartnerAddress>.GetAllByProperty("PartnerId", Id);
            }
            // For reasons of correct display of Documents, introduced propety setter here.
            private set {}
        }

        [DataMember]
        public System.Collections.Generic.List<Fentevo.Domain.PartnerContact> Contacts
        {
            // Same per-read query as Addresses, over PartnerContact rows whose PartnerId equals
            // this Id.
            get
            {
                return FentevoObjectCollection<PartnerContact>.GetAllByProperty("PartnerId", Id);
            }
            // For reasons of correct display of Documents, introduced propety setter here.
            private set {}
        }

        /*  Date fields  */
        [IgnoreDataMember]
        [Property]
        public DateTime DateLastSync
        {
            get;
            set;
        }

        /// <summary>
        /// String form of DateLastSync for serialization. The "s" format writes year-month-day, a
        /// T, then hours:minutes:seconds with no fraction and no time-zone offset, so milliseconds
        /// and the DateTime Kind are lost on a round trip.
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
                // DateTime.Parse uses the current culture and throws on null or on text it cannot
                // read.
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
        /// Every property starts at its type default: ids are 0, strings are null, and the three
        /// dates are DateTime.MinValue, which the JSON getters write in the "s" format.
        /// </summary>
        public Partner ()
        {

        }
    }
}
