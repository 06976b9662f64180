using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Application.TA
{
    /// <summary>
    /// Argumenti eventa
    /// </summary>
    [XmlRoot("taevent")]
    internal class TAEvent
    {

        /// <summary>
        /// Private field, so XmlSerializer skips it and the stop state is lost when an event is
        /// serialized. Once set, nothing here clears it.
        /// </summary>
        private bool Stop = false;

        /// <summary>
        /// Vrijeme eventa
        /// </summary>
        [XmlAttribute("time"), PropertyAttribute]
        public DateTime EventTime
        {
            get; set;
        }

        /// <summary>
        /// Id korisnika
        /// </summary>
        [XmlAttribute("ownerid"), PropertyAttribute]
        public int OwnerId
        { get; set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TAEvent()
        {
        }

        /// <summary>
        /// Zaustavi procesiranje eventa bez obzira da li su svi handleri na raspolaganju.
        /// U nju poziva na procesiranju odbaciti dalji Handle (upotreba kada 1 od handlera ispuni zadatak i nema smisla
        /// da se nastavi dalje procesiranje)
        /// </summary>
        public void StopProcessing()
        {
            Stop = true;
        }

        /// <summary>
        /// Dali je event zaustavljen
        /// </summary>
        /// <returns></returns>
        public bool IsStopped()
        {
            return Stop;
        }

        /// <summary>
        /// Dali je dati event generiran na odgovarajuci dan u tjednu
        /// </summary>
        /// <param name="day">Dan u tjednu</param>
        /// <returns></returns>
        public bool IsDayOfWeek(DayOfWeek day)
        {
            // Uses EventTime as stored, with no time-zone conversion; a UTC Sunday 23:30 counts as
            // Sunday.
            return EventTime.DayOfWeek == day;
        }
    }
}
