/*
 * Describes a business partner: names, tax data, sales and payment terms, and foreign-key ids to
 * code registers and a user. Each navigation property such as PartnerType resolves its id through
 * a FentevoObjectCollection lookup on every read, and its private setter is empty, so assigning it
 * changes nothing. Each date is stored as a DateTime kept out of JSON and is exposed to the data
 * contract through a string twin in sortable format. Addresses and Contacts query child rows by
 * this partner's Id on each access.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

using Fentevo.DomainMapper;
using Fentevo.Domain.CodeRegisters;

namespace Fentevo.Domain.Crm
{

    [DataContract]
	[DBTable]
	public class Partner : FentevoObject
	{
        [DataMember]
        [Property]
		public int ExternalId { get; set; }

        [DataMember]
        [Property]
        public string FullName { get; set; }

        [DataMember]
        [Property]
        public string ShortName { get; set; }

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
        public string ExternalCode {get;set;}

        [DataMember]
        [Property]
        public string PartnerInternalCode { get; set; }

        [DataMember]
        [Property(ForeignKey = typeof(PartnerType))]
        public int? PartnerTypeId { get; set; }

        [DataMember]
        public PartnerType PartnerType
        {
            get
            {
                // The pattern binds the id only when PartnerTypeId has a value; null returns null
                // without any lookup, and nothing is cached between reads.
                return PartnerTypeId is {} pPartnerTypeId ? FentevoObjectCollection<PartnerType>.GetIfSet(pPartnerTypeId) : null;
            }

            // The empty setter discards any assigned value, so the property always reflects
            // PartnerTypeId; PaymentType and DeliveryType follow the same rule.
            private set
            {
            }
        }

        [Property(Length = 2000)]
        [DataMember]
        public string Notes {get;set;}

        [Property]
        [DataMember]
        public SalesStatuses SalesStatus {get;set;}

        [Property]
        [DataMember]
        public int CurrencyCode {get;set;}

        [Property]
        [DataMember]
        public bool UnderLawsuit {get;set;}

        [Property(ForeignKey = typeof(PaymentType))]
        [DataMember]
        public int? PaymentTypeId { get; set; }

        /// <summary>
        /// Unlike PartnerType, this is JsonIgnore and not a DataMember, so only PaymentTypeId
        /// travels with the object.
        /// </summary>
        [JsonIgnore]
        public PaymentType PaymentType
        {
            get
            {
                return PaymentTypeId is {} pPaymentTypeId ? FentevoObjectCollection<PaymentType>.GetIfSet(pPaymentTypeId) : null;
            }
            private set
            {
            }
        }

        [Property]
        [DataMember]
        public bool PaymentReminder {get;set;}

        [Property(ForeignKey = typeof(DeliveryType))]
        [DataMember]
        public int? DeliveryTypeId { get; set; }

        [JsonIgnore]
        public DeliveryType DeliveryType
        {
            get
            {
                return DeliveryTypeId is {} pDeliveryTypeId ? FentevoObjectCollection<DeliveryType>.GetIfSet(pDeliveryTypeId) : null;
            }
            private set
            {
            }
        }

        [Property]
        [DataMember]
        public int PaymentDeadline {get;set;}

        [Property]
        [DataMember]
        public decimal Rebate {get;set;}

        [Property]
        [DataMember]
        public decimal RebateSuper {get;set;}

        [Property]
        [DataMember]
        public decimal RebatePurchase { get; set; }

        [Property]
        [DataMember]
        public bool RebateConfirmation { get; set; }

        /// <summary>
        /// Nullable foreign key to User; null means no admin is set.
        /// </summary>
        [Property(ForeignKey = typeof(User))]
        [DataMember]
        public int? PartnerAdmin { get; set; }

        /// <summary>
        /// Kept out of JSON; DateLastSyncJSON carries the value instead.
        /// </summary>
        [JsonIgnore]
        [Property]
        public DateTime DateLastSync {get;set;}

        /// <summary>
        /// The "s" format gives yyyy-MM-ddTHH:mm:ss with no offset, so the DateTime Kind is lost on
        /// a round trip; DateTime.Parse uses the current culture and throws on null or unparseable
        /// text.
        /// </summary>
        [DataMember]
        public string DateLastSyncJSON { get => DateLastSync.ToString("s"); set => DateLastSync = DateTime.Parse(value); }

        [JsonIgnore]
        [Property]
        public DateTime DateInitialEntry { get; set; }

        /// <summary>
        /// Same string round trip as DateLastSyncJSON, for DateInitialEntry.
        /// </summary>
        [DataMember]
        public string DateInitialEntryJSON { get => DateInitialEntry.ToString("s"); set => DateInitialEntry = DateTime.Parse(value); }

        [JsonIgnore]
        [Property]
        public DateTime DateLastChanged { get; set; }

        /// <summary>
        /// Same string round trip as DateLastSyncJSON, for DateLastChanged.
        /// </summary>
        [DataMember]
        public string DateLastChangedJSON { get => DateLastChanged.ToString("s"); set => DateLastChanged = DateTime.Parse(value); }

        /// <summary>
        /// Each get calls GetAllByProperty again with this Id, so repeated reads repeat the query;
        /// the setter discards values.
        /// </summary>
        [JsonIgnore]
        public List<PartnerAddress> Addresses {get => FentevoObjectCollection<PartnerAddress>.GetAllByProperty("PartnerId", Id); private set{} }

        /// <summary>
        /// Queried on every get by PartnerId, in the same way as Addresses.
        /// </summary>
        [JsonIgnore]
        public List<PartnerContact> Contacts { get => FentevoObjectCollection<PartnerContact>.GetAllByProperty("PartnerId", Id); private set { } }

        /// <summary>
        /// The members take implicit values 0 to 3 in declaration order, so inserting or reordering
        /// names changes the number each name stands for.
        /// </summary>
        public enum TaxPersonTypes
        {
            NotTaxPerson,
            TaxPerson,
            Export,
            SmallTaxPerson
        }

        /// <summary>
        /// Implicit values 0 to 2; the same ordering rule applies.
        /// </summary>
        public enum SalesStatuses
        {
            Normal,
            Stopped,
            IrrevocableStopped
        }
    }
}
