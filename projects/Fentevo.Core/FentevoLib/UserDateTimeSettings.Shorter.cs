/*
 * Holds the date and time patterns used for one user, read from and written to XML attributes of a
 * UserDateTimeSettings element.
 */
using System.Globalization;
using System.Xml.Serialization;

namespace Fentevo.FentevoLib
{
    [XmlRoot("UserDateTimeSettings")]
    public class UserDateTimeSettings
    {
        /// <summary>
        /// Seeds defaults from a new CultureInfo for the current culture name with user overrides
        /// turned off, so local customizations are ignored; attributes found in the XML then
        /// replace these. LongTimePattern is not seeded and stays null unless the XML sets it.
        /// </summary>
        public UserDateTimeSettings()
        {
            DateTimeFormatInfo format = new CultureInfo(CultureInfo.CurrentCulture.Name, false).DateTimeFormat;
            ShortDatePattern = format.ShortDatePattern;
            ShortTimePattern = format.ShortTimePattern;
            DateSeparator = format.DateSeparator;
            TimeSeparator = format.TimeSeparator;
            MonthDayPattern = format.MonthDayPattern;
        }
        [XmlAttribute("ShortDatePattern")]
        public string ShortDatePattern { get; set; }
        [XmlAttribute("DateSeparator")]
        public string DateSeparator { get; set; }
        [XmlAttribute("ShortTimePattern")]
        public string ShortTimePattern { get; set; }
        [XmlAttribute("LongTimePattern")]
        public string LongTimePattern { get; set; }
        [XmlAttribute("TimeSeparator")]
        public string TimeSeparator { get; set; }
        [XmlAttribute("MonthDayPattern")]
        public string MonthDayPattern { get; set; }
    }
}
