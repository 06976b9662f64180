/*
 * Holds a user's running total and count for one statistic, optionally tied to a user document,
 * plus display data copied from the Statistic. StatisticId and UserDocumentId are backed by fields
 * whose setters rebuild StatSumKey, so the key stays in step with both ids whether code or
 * XmlSerializer sets them. CompareTo orders sums for display: entries with no statistic come
 * first, then the rest sort by the statistic's PrintPosition.
 */
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;
using System;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.eVem.DTO;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot("userstatisticsum")]
    public class UserStatisticSum : IComparable<UserStatisticSum>
    {
        private int _statisticId;
        private int _userDocumentId;

        /// <summary>
        /// Static and shared by all instances; it is prefixed to the statistic's icon name when a
        /// sum is built from a Statistic.
        /// </summary>
        public static string StatIconsFolder { get; set; }

        /// <summary>
        /// Null on a fresh instance until either id setter runs.
        /// </summary>
        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public string StatSumKey { get; private set; }

        [XmlAttribute("statisticid")]
        public int StatisticId
        {
            get => _statisticId;
            set
            {
                _statisticId = value;
                SetStatKey();
            }
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("description")]
        public string Description { get; set; }

        [XmlAttribute("statsum")]
        public int StatSum { get; set; }

        [XmlAttribute("statcount")]
        public int StatCount { get; set; }

        [XmlAttribute("icourl")]
        public string iconURL { get; set; }

        [XmlAttribute("color")]
        public string Color { get; set; }

        [XmlAttribute("showinoverview")]
        public bool ShowInOverview { get; set; }

        [XmlAttribute]
        public bool isDriveRoute { get; set; }

        [XmlAttribute]
        public decimal Distance { get; set; }

        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public IPotrdiloOZadrzanostiOdDela EBolDocument { get; set; }

        /// <summary>
        /// The getter resolves the statistic by id through FentevoObjectCollection on every read;
        /// the setter ignores null and leaves StatisticId unchanged.
        /// </summary>
        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public Statistic Statistic { get { return FentevoObjectCollection<Statistic>.GetIfSet(StatisticId); } set { if (value != null) { StatisticId = value.Id; } } }

        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public int UserDocumentId
        {
            get => _userDocumentId;
            set
            {
                _userDocumentId = value;
                SetStatKey();
            }
        }

        private void SetStatKey()
        {
            StatSumKey = MakeKey(_statisticId, _userDocumentId);
        }

        /// <summary>
        /// Zero-pads each id to eight digits and concatenates them, so 42 and 7 give
        /// "0000004200000007". Values above 99999999, or negative values, give longer or signed
        /// parts, and the key is then no longer fixed width.
        /// </summary>
        public static string MakeKey(int statisticId, int userDocumentId)
        {
            return statisticId.ToString("D8") + userDocumentId.ToString("D8");
        }

        public UserStatisticSum() { }

        /// <summary>
        /// statistic must not be null. Setting both ids through their properties also builds
        /// StatSumKey.
        /// </summary>
        public UserStatisticSum(Statistic statistic, int userDocumentId, IPotrdiloOZadrzanostiOdDela eBolDocument)
        {
            StatisticId = statistic.Id;
            UserDocumentId = userDocumentId;
            EBolDocument = eBolDocument;
            Name = statistic.Name;
            Description = statistic.Description;
            iconURL = StatIconsFolder + statistic.IconName;
            Color = statistic.Color;
            ShowInOverview = statistic.ShowInOverview;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: EBolDocument and the strings are shared with the
        /// original, and StatSumKey is copied as is.
        /// </summary>
        public UserStatisticSum Clone()
        {
            UserStatisticSum clone = (UserStatisticSum)this.MemberwiseClone();
            return clone;
        }

        /// <summary>
        /// Ids of zero sort first and compare equal to each other. Otherwise the PrintPosition
        /// values decide, so 3 against 5 gives -1; if either Statistic lookup returns null, both
        /// comparisons are false and the result is 0.
        /// </summary>
        public int CompareTo(UserStatisticSum compareUserStatSum)
        {
            if (this.StatisticId == 0 && compareUserStatSum.StatisticId == 0) return 0;
            if (compareUserStatSum.StatisticId == 0) return 1;
            if (this.StatisticId == 0 && compareUserStatSum.StatisticId > 0) return -1;

            if (this.Statistic?.PrintPosition > compareUserStatSum?.Statistic?.PrintPosition)
                return 1;
            if (this.Statistic?.PrintPosition < compareUserStatSum?.Statistic?.PrintPosition)
                return -1;
            return 0;
        }
    }
}
