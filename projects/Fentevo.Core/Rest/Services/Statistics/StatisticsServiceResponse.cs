/*
 * Response to a statistics call under the root "statistics_response": the constructor sets status
 * 0 and "Success", and the constants give negative failure codes. Id, name, description and
 * hour-count mode are root attributes, the rest child elements.
 */
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Statistics
{
    [XmlRootAttribute(ElementName = "statistics_response")]
    public class StatisticsServiceResponse : ServiceResponseBase, IServiceResponse
    {
        public const int InsufficientRights = -2;
        public const int StatisticReferenced = -3;
        public const int StatisticCodeRequired = -4;
        public const int StatisticCodeNotUnique = -5;
        public const int StatisticUserEditableNotAskHours = -6;

        public StatisticsServiceResponse()
            : base()
        {
            Status = 0;
            Message = "Success";
        }

        /// <summary>
        /// Id is a string here, while the request carries it as an int.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("description")]
        public string Description { get; set; }

        [XmlAttribute("hourcountmode")]
        public StatHoursCountType HourCountMode { get; set; }

        [XmlElement("fixedhours")]
        public int FixedHours { get; set; }

        [XmlElement("printposition")]
        public int PrintPosition { get; set; }

        /// <summary>
        /// The property is AddToStatistic but the element is "addtostatid", the same name the
        /// request uses for its id attribute.
        /// </summary>
        [XmlElement("addtostatid")]
        public int AddToStatistic { get; set; }

        [XmlElement("export")]
        public bool Export { get; set; }

        [XmlElement("copy")]
        public bool Copy { get; set; }

        [XmlElement("statcalctype")]
        public string StatCalcType { get; set; }
    }
}
