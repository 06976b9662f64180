using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Lunch
{
    /// <summary>
    /// Adds no members; all its data comes from FentevoObject.
    /// </summary>
    [Serializable]
    [XmlRoot("lunchguest")]
    [DBTable]
    public class LunchGuest : FentevoObject
    {
        public LunchGuest()
        { }
    }
}
