using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.eVem.DTO;
using Fentevo.Domain;
using System;


namespace Fentevo.Application.TA.DataTypes
{
    /// <summary>
    /// Statistic total over a period, optionally tied to a sick-leave certificate (eBol).
    /// </summary>
    public class StatInterval : IEquatable<StatInterval>
    {
        /// <summary>
        /// Številčna oznaka statistike
        /// </summary>
        public int StatId { get; set; }
        /// <summary>
        /// Sifra statistike
        /// </summary>
        public string StatName { get; set; }
        /// <summary>
        /// Začetek statistike
        /// </summary>
        public DateTime Start { get; set; }
        /// <summary>
        /// Konec seštevanja.
        /// </summary>
        public DateTime End { get; set; }
        /// <summary>
        /// Zadnji datum statistike v preteklosti pomembno pri zadnji_izrabljen_dan
        /// </summary>
        public DateTime FirstDate { get; set; }
        /// <summary>
        /// Ce nastavimo določamo konec seštevanja glede na prvi možen datum statistike.
        /// </summary>
        public bool SeekFirstDay { get; set; }
        /// <summary>
        /// Pri seštevanju vrednost
        /// </summary>
        public int Minutes { get; set; }
        /// <summary>
        /// Pri seštevanju število ur, oziroma dni
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Če ima statistika vezano časovno evidenco na bolniški stalež ...
        /// </summary>
        public IPotrdiloOZadrzanostiOdDela eBol { get; set; }
        /// <summary>
        /// Set only by constructors and SetStatictic. StatId and StatName follow it through
        /// SetLocalStatinfo, except in the Statistic constructor.
        /// </summary>
        public Statistic Stat { get; private set; }

        public StatInterval()
        {
            StatId = 0;
            StatName = string.Empty;
            Start = DateTime.MinValue;
            End = DateTime.MinValue;
            FirstDate = DateTime.MinValue;
            Minutes = 0;
            Count = 0;
            SeekFirstDay = false;
        }

        public StatInterval(int id) : this()
        {
            SetStatictic(id);
        }

        /// <summary>
        /// stat must not be null, since Stat.Id is read directly. StatName keeps its empty default
        /// because SetLocalStatinfo is not called.
        /// </summary>
        public StatInterval(Statistic stat) : this()
        {
            Stat = stat;
            StatId = Stat.Id;
        }

        public void SetStatictic(int id) 
        {
            // If the lookup returns null, StatId becomes 0 rather than the requested id.
            Stat = StatisticsRepository.GetById(id);
            SetLocalStatinfo();
        }

        public void SetStatictic(Statistic stat)
        {
            Stat = stat;
            SetLocalStatinfo();
        }

        private void SetLocalStatinfo() 
        {
            if (Stat != null)
            {
                StatName = this.Stat.Name;
                StatId = this.Stat.Id;
            }
            else 
            {
                StatName = String.Empty;
                StatId = 0;
            }
          
        }

        // Implement the IEquatable<T> interface:
        public bool Equals(StatInterval other)
        {

            if (other == null)
                return false;
            if (other.StatId != this.StatId)
                return false;

            // Rejects the case where only one side has a certificate. Past this point both are
            // null or both are set.
            if (other.eBol == null && this.eBol != null
                || other.eBol != null && this.eBol == null)
                return false;

            // When both are null, each side yields null and they compare equal.
            if (other.eBol?.StevilkaPotrdilaOZadrzanostiOdDela != this.eBol?.StevilkaPotrdilaOZadrzanostiOdDela)
                return false;

            return true;
        }
    }

}
