/*
 * Links a counter to a condition by their ids; reading Condition looks the condition up through
 * the object collection on every access, so XML output carries the full condition element.
 */
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot]
    [DBTable]
    public class CounterOnChangeCondition : FentevoObject
    {
        public CounterOnChangeCondition()
        {
            
        }

        [XmlAttribute]
        [Property]
        public string Name { get; set; }

        [XmlAttribute]
        [Property]
        public int CounterId { get; set; }

        [XmlAttribute]
        [Property]
        public int ConditionId { get; set; }

        [XmlElement]
        public Condition Condition
        {
            get
            {
                // A ConditionId of zero or below means no link and yields null.
                if (this.ConditionId > 0)
                    return FentevoObjectCollection<Condition>.Get(this.ConditionId);
                return null;
            }
            set
            {

            }
        }
    }
}
