/*
 * XML reply with a count of absence days, the TA start date, and three lists of daily sum
 * settings, periods and sums. It starts at Status 0 with "Success".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats;

[XmlRoot("tauser_stats_absence_days_response")]
public class AddonAbsenceDaysResponse : ServiceResponseBase, IServiceResponse
{
    public AddonAbsenceDaysResponse()
    {
        Status = 0;
        Message = "Success";
    }

    [XmlElement("absencedays")]
    public int AbsenceDays { get; set; }

    /// <summary>
    /// An unnamed XmlElement or XmlArray takes the property name as its element name, giving for
    /// example TAStartDate and a TADailySums wrapper.
    /// </summary>
    [XmlElement]
    public DateTime TAStartDate { get; set; }

    [XmlArray]
    public List<TADailySumSetting> TADailySumSettings { get; set; }

    [XmlArray]
    public List<TADailySumPeriod> TADailySumPeriods { get; set; }

    [XmlArray]
    public List<TADailySum> TADailySums { get; set; }
}
