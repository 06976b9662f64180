/*
 * Totals one statistic for a user, optionally tied to a user document, and is written as XML
 * attributes. A combined key, StatSumKey, is rebuilt whenever StatisticId or UserDocumentId is
 * set. The Statistic object is looked up from the id on demand, and the sort order puts id 0 first
 * and then follows the statistic's print position.
 */
using System;
using Fentevo.DomainMapper;
using Fentevo.eVem.DTO;

using System.Xml.Serialization;
using Fentevo.Domain;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot("userstatisticsum")]
    public class UserStatisticSum : IComparable<UserStatisticSum>
    {

        /// <summary>
        /// The constructor prefixes IconName with this folder. If the folder is unset, null plus a
        /// string leaves just the icon name.
        /// </summary>
        public static String StatIconsFolder { get; set; } 

        private int _statisticId;
        private int _userDocumentId;

        /// <summary>
        /// StatSumKey stays null until one of the two id setters runs. XML deserialization sets
        /// StatisticId, which builds the key with document id 0.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public string StatSumKey { get; private set; }

        [XmlAttribute("statisticid")]
        public int StatisticId
        {
            get { return _statisticId; }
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
        [JsonIgnore]
        public IPotrdiloOZadrzanostiOdDela EBolDocument { get; set; }

        /// <summary>
        /// The getter resolves the id on every call. The setter ignores null, so the previous id
        /// and key are kept.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Statistic Statistic { get { return FentevoObjectCollection<Statistic>.GetIfSet( StatisticId); } set { if (value != null) { StatisticId = value.Id; } } }

        [XmlIgnore]
        [IgnoreDataMember]
        public int UserDocumentId
        {
            get { return _userDocumentId; }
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
        /// Each id is zero-padded to eight digits, so statistic 12 with document 345 gives
        /// "0000001200000345". The fixed width keeps pairs such as (1,23) and (12,3) apart.
        /// </summary>
        public static String MakeKey(int statisticId, int userDocumentId)
        {
            return statisticId.ToString("D8") + userDocumentId.ToString("D8");
        }

        
        public UserStatisticSum()
        {
            
        }

        /// <summary>
        /// The ids are assigned through their setters, so the key is already built when the
        /// constructor returns.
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
        /// MemberwiseClone is shallow: the copy shares the same EBolDocument reference, and strings
        /// and values are copied.
        /// </summary>
        public UserStatisticSum Clone()
        {
            var returnValue = (UserStatisticSum)MemberwiseClone();

            return returnValue;
        }

        /// <summary>
        /// Id 0 sorts before any positive id, and other ids compare by PrintPosition. For example,
        /// ids 0, 5 (position 2) and 7 (position 1) sort as 0, 7, 5. If either Statistic is
        /// missing, the lifted comparisons are false and the result is 0.
        /// </summary>
        public int CompareTo(UserStatisticSum compareUserStatSum)
        {
            if (StatisticId == 0 && compareUserStatSum.StatisticId == 0)
                return 0;
            else if (compareUserStatSum.StatisticId == 0)
                return 1;
            else if (StatisticId == 0 && compareUserStatSum.StatisticId > 0)
                return -1;
            else if (this.Statistic?.PrintPosition > compareUserStatSum?.Statistic?.PrintPosition)
                return 1;
            else if (this.Statistic?.PrintPosition < compareUserStatSum?.Statistic?.PrintPosition)
                return -1;
            else
                return 0;
        }
    }
}
