/*
 * Holds a statistic's total over a date range, with a period count and minutes, for XML
 * serialization where every property is written as an attribute.
 */
using Fentevo.Domain;
using PelmeRia;
using System;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot()]
    public class PeriodSum
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances.
        /// </summary>
        public PeriodSum()
        {
        }

        [XmlAttribute()]
        public DateTime DateFrom { get; set; }
        [XmlAttribute()]
        public DateTime DateTo { get; set; }
        [XmlAttribute()]
        public int StatisticId { get; set; }
        [XmlAttribute()]
        public int PeriodCount { get; set; }
        [XmlAttribute()]
        public int PeriodMinutes { get; set; }
    }
}
