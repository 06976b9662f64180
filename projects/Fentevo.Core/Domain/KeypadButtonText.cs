using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    /// <summary>
    /// Дополнительный текст на кнопках, связанный с конкретным регионом.
    /// </summary>
    [XmlRoot]
    [DBTable]
    public class KeypadButtonText : FentevoObject
    {
        /// <summary>
        /// A row links a button and a region only through the plain integer ids below. No foreign
        /// key is declared on them, unlike StatisticsGroupId on Interval.
        /// </summary>
        public KeypadButtonText()
        {
        }

        /// <summary>
        /// Идентификатор кнопки пункта обслуживания: <see cref="Fentevo.Domain.KeypadButton"/>
        /// </summary>
        [XmlAttribute]
        [Property]
        public int KeypadButtonId { get; set; }

        /// <summary>
        /// Идентификатор региона: <see cref="Fentevo.Domain.Region"/>
        /// </summary>
        [XmlAttribute]
        [Property]
        public int RegionId { get; set; }

        /// <summary>
        /// Дополнительный текст для кнопки пункта обслуживания.
        /// </summary>
        [XmlAttribute]
        [Property]
        public string ButtonText { get; set; }
    }
}
