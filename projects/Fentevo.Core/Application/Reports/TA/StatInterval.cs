/*
 * Holds one statistic's identity together with a report interval: start, end, first date, minute
 * total and count. The statistic comes either as a Statistic object or by id through
 * StatisticsRepository. Both SetStatictic overloads then copy its name and id into StatName and
 * StatId, and reset both when there is no statistic.
 */
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Fentevo.Application.Reports.TA
{
    public class StatInterval
    {
        public int StatId { get; set; }
        public string StatName { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public DateTime FirstDate { get; set; }
        public bool SeekFirstDay { get; set; }
        public int Minutes { get; set; }
        public int Count { get; set; }
        public Statistic Stat { get; private set; }

        /// <summary>
        /// An interval that has not been filled in keeps MinValue dates and zero counts.
        /// </summary>
        public StatInterval()
        {
            StatId = 0;
            StatName = String.Empty;
            Start = DateTime.MinValue;
            End = DateTime.MinValue;
            FirstDate = DateTime.MinValue;
            Minutes = 0;
            Count = 0;
            SeekFirstDay = false;
        }

        /// <summary>
        /// Only the id is known here, so Stat stays null and StatName stays empty until
        /// SetStatictic is called.
        /// </summary>
        public StatInterval(int id) : this()
        {
            StatId = id;
        }

        /// <summary>
        /// Here stat is dereferenced directly, so a null argument throws. Unlike SetLocalStatinfo,
        /// this leaves StatName empty.
        /// </summary>
        public StatInterval(Statistic stat) : this()
        {
            Stat = stat;
            StatId = Stat.Id;
        }

        public void SetStatictic(int id)
        {
            // If the repository returns null, SetLocalStatinfo sets StatId back to 0.
            Stat = StatisticsRepository.GetById(id);
            SetLocalStatinfo();
        }

        public void SetStatictic(Statistic stat)
        {
            Stat = stat;
            SetLocalStatinfo();
        }

        /// <summary>
        /// Die Übergabe der Daten aus dem Statistic Objekt in den Ausgabedaten. 
        /// </summary>
        private void SetLocalStatinfo()
        {
            if (Stat != null)
            {
                StatName = Stat.Name;
                StatId = Stat.Id;
            }
            else
            {
                StatName = String.Empty;
                StatId = 0;
            }
        }
    }
}
