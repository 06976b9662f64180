using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    /// <summary>
    /// Objekt abstraktnej adresy
    /// </summary>
    public abstract class AbstractAddress : FentevoObject
    {
        /// <summary>
        /// Klas adresy
        /// </summary>
        [PropertyAttribute()]
        public AddressTypes AddressType {
            get;set;
        }
        /// <summary>
        /// Stav adresy
        /// </summary>
        [PropertyAttribute()]
        public AddressStatuses AddressStatus {
            get;set;
        }
        /// <summary>
        /// Riadok 1 adresy
        /// </summary>
        [PropertyAttribute()]
        public string AddressLine1 {
            get;set;
        }
        /// <summary>
        /// Riadok 2 adresy
        /// </summary>
        [PropertyAttribute()]
        public string AddressLine2 {
            get;set;
        }
        /// <summary>
        /// Číslo domu
        /// </summary>
        [PropertyAttribute()]
        public string HouseNumber {
            get;set;
        }
        /// <summary>
        /// Poschodie
        /// </summary>
        [PropertyAttribute()]
        public string FloorLevel {
            get;set;
        }
        /// <summary>
        /// Mesto
        /// </summary>
        [PropertyAttribute()]
        public string City {
            get;set;
        }
        /// <summary>
        /// PSČ
        /// </summary>
        [PropertyAttribute()]
        public string PostCode {
            get;set;
        }
        /// <summary>
        /// Okres/Mestská časť
        /// </summary>
        [PropertyAttribute()]
        public string Municipality {
            get;set;
        }
        /// <summary>
        /// Región
        /// </summary>
        [PropertyAttribute(BelongsTo = "Fentevo.Domain.Region")]
        public int RegionId {
            // RegionId and CountryId are stored as plain integer ids and mapped to the Region and
            // Country records named in BelongsTo.
            get;set;
        }
        /// <summary>
        /// Štát
        /// </summary>
        [PropertyAttribute(BelongsTo = "Fentevo.Domain.Country")]
        public int CountryId {
            get;set;
        }
        /// <summary>
        /// Štát (ak nie je v číselníku)
        /// </summary>
        [PropertyAttribute()]
        public string StateProvince {
            // StateProvince holds the state as free text for when it is not in the country list,
            // so a CountryId alone may not fully name the state.
            get;set;
        }
    }
}
