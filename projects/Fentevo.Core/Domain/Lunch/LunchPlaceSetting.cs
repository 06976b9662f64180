/*
 * Holds one setting for a place as text, chosen by SettingKey; the class carries only XML
 * attributes, with no DBTable or Property marks.
 */
using System.Xml.Serialization;

namespace Fentevo.Domain.Lunch
{
    [XmlRoot]
    public class LunchPlaceSetting
    {
        [XmlAttribute] public int PlaceId { get; set; }
        [XmlAttribute] public SettingKey SettingType { get; set; }
        [XmlAttribute] public string Value { get; set; }

        /// <summary>
        /// The first six members take 0 to 5 implicitly; GenerateTaEventPlaceId and
        /// SendHardwareEvent pin 6 and 7, which continue that sequence.
        /// </summary>
        public enum SettingKey
        {
            LockedDays,
            HourLimit,
            ArrivalSchedules,
            ShowCurrentDay,
            LimitOneMeal,
            RegisterTaPlace,
            GenerateTaEventPlaceId = 6,
            SendHardwareEvent = 7,
        }

        public const string lunchSettingKeyPrefix = "LunchPlace";

        public LunchPlaceSetting()
        {

        }
    }
}
