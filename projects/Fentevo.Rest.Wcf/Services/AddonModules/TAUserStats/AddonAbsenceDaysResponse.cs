/*
 * An XML response carrying an absence-day count and an optional statistic reference. It starts as
 * successful, and each time it is serialized the statistic's name is looked up through
 * StatisticsRepository.
 */
using Fentevo.Rest.Shared.Responses;
using System.Xml.Serialization;
using Fentevo.Application.Repositories;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{
    [XmlRoot("tauser_stats_absence_days_response")]
    public class AddonAbsenceDaysResponse : ServiceResponseBase, IServiceResponse
    {
        public AddonAbsenceDaysResponse()
        {
            Status = CommonResponseStatusCodes.OperationSuccessful;
            Message = "Success";
        }

        [XmlElement("absencedays")]
        public int AbsenceDays { get; set; }

        [XmlElement("existingstatisticid")]
        public int ExistingStatisticId { get; set; }

        [XmlElement("existingstatistic")]
        public string ExistingStatistic
        {
            get
            {
                // An id of 0 or below yields an empty name without calling the repository.
                if (ExistingStatisticId > 0)
                    return StatisticsRepository.GetById(ExistingStatisticId).Name;
                else
                    return "";
            }
            // The empty setter keeps the property read/write, which XmlSerializer needs in order
            // to write it; any value deserialized into it is dropped.
            set { }
        }
    }
}
