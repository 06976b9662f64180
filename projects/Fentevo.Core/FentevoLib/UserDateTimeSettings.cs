/*
 * Holds date and time format patterns, filled from the current culture when constructed and
 * written by XmlSerializer as attributes of a UserDateTimeSettings root element.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Globalization;


namespace Fentevo.FentevoLib
{
    [XmlRootAttribute("UserDateTimeSettings")]
    public class UserDateTimeSettings
    {
        public UserDateTimeSettings()
        {
            // Passing false builds the culture without the user's customized system settings, so
            // these are that culture's default patterns, copied as strings that later culture
            // changes do not alter.
            DateTimeFormatInfo serverDateTimeFormat = new CultureInfo(CultureInfo.CurrentCulture.Name, false).DateTimeFormat;
            ShortDatePattern = serverDateTimeFormat.ShortDatePattern;
            ShortTimePattern = serverDateTimeFormat.ShortTimePattern;
            DateSeparator = serverDateTimeFormat.DateSeparator;
            TimeSeparator = serverDateTimeFormat.TimeSeparator;
            MonthDayPattern = serverDateTimeFormat.MonthDayPattern;
        }
                                
        [XmlAttribute("ShortDatePattern")]
        public string ShortDatePattern 
        {
            get; 
            set; 
        }

        [XmlAttribute("DateSeparator")]
        public string DateSeparator
        {
            get;
            set;
        }
       
        [XmlAttribute("ShortTimePattern")]
        public string ShortTimePattern
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor leaves this null, and XmlSerializer writes no attribute for a null
        /// string.
        /// </summary>
        [XmlAttribute("LongTimePattern")]
        public string LongTimePattern
        {
            get;
            set;
        }


        [XmlAttribute("TimeSeparator")]
        public string TimeSeparator
        {
            get;
            set;
        }

        [XmlAttribute("MonthDayPattern")]
        public string MonthDayPattern
        {
            get;
            set;
        }
        

    }

}
