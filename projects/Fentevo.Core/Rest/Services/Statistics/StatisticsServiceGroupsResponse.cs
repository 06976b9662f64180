/*
 * Response for statistics-group calls: the constructor sets status 0 with "Success", and the
 * negative constants name the failure codes a handler can put in Status instead.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Statistics
{
    [XmlRootAttribute()]
    public class StatisticsServiceGroupsResponse : ServiceResponseBase, IServiceResponse
    {
        public const int InsufficientRights = -2;
        public const int InvalidRequestParams = -3;
        public const int StatisticsGroupCodeRequired = -4;
        public const int StatisticsGroupCodeNotUnique = -5;
        public const int StatisticsGroupNameRequired = -6;


        public StatisticsServiceGroupsResponse()
            : base()
        {
            Status = 0;
            Message = "Success";
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until a handler fills it.
        /// </summary>
        [XmlElement]
        public List<StatisticsGroup> StatisticsGroups { get; set; }
    }
}
