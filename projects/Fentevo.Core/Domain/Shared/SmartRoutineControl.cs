using Fentevo.DomainMapper;

using PelmeRia;

namespace Fentevo.Domain.Shared
{
    /// <summary>
    ///     Upravljanje jednom rutinom.
    /// </summary>
    [DBTable(UsedInMobile = true)]
    public class SmartRoutineControl : FentevoObject
    {
        /// <summary>
        ///     Unikatni broj rutine kojoj navedena kontrola pripada.
        /// </summary>
        [Property(ForeignKey = typeof(SmartRoutine))]
        public int RoutineId { get; set; }

        /// <summary>
        ///     Kontrola koju stvar izvršava.
        /// </summary>
        [Property(ForeignKey = typeof(SmartDeviceControl))]
        public int? SmartDeviceControlId { get; set; }

        /// <summary>
        ///     Akcija koja se izvršava nad <see cref="SmartDeviceControl">Kontrolom</see>.
        /// </summary>
        [Property]
        [System.Xml.Serialization.XmlAttribute("action")]
        public MacroActionTypes Action { get; set; }

        /// <summary>
        ///     Trajanje u ms ako <see cref="Action" /> ima svojstvo da je trajne prirode.
        /// </summary>
        [Property]
        [System.Xml.Serialization.XmlAttribute("time")]
        public int Time { get; set; }

        /// <summary>
        ///     Kašnjene u ms do izvršavanja radnje.
        /// </summary>
        [Property]
        [System.Xml.Serialization.XmlAttribute("delay")]
        public int Delay { get; set; }

        /// <summary>
        ///     Id rutine koju treba pokrenuti.
        /// </summary>
        [Property(ForeignKey = typeof(SmartRoutine))]
        public int? RoutineIdToExecute { get; set; }

        /// <summary>
        ///     Pozicija kontrole unutar rutine.
        /// </summary>
        [Property]
        [System.Xml.Serialization.XmlAttribute("position")]
        public int Position { get; set; }

        /// <summary>
        /// Every property declared on this class is a value type or nullable value type, so this
        /// shallow copy shares nothing with the source through them. Editing Time, Delay or
        /// Position on the copy leaves the original unchanged.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
