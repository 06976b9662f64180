/*
 * Maps one absence reason to up to ten statistic ids and picks one of them for a given day.
 * GetStatisticId asks eVem.EBolConstants for a revision date and two day limits, then walks the
 * list of workdays. It yields the base id, or an Extended1 id split into a first or second period
 * by a revision limit. Each choice has a partial and a non-partial variant. IsForStatistic goes
 * the other way and tells whether an id belongs to this reason.
 */
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain
{
    [DBTable]
    public class EBolReasonStatistic : FentevoObject
    {
        [Property]
        [XmlAttribute]
        public Fentevo.eVem.RazlogiZadrzanosti Reason { get; set; }

        [Property]
        [XmlAttribute]
        public int StatId { get; set; }

        [Property]
        [XmlAttribute]
        public int Extended1StatId1 { get; set; }

        [Property]
        [XmlAttribute]
        public int Extended1StatId2 { get; set; }

        [Property]
        [XmlAttribute]
        public int Extended2StatId1 { get; set; }

        [Property]
        [XmlAttribute]
        public int Extended2StatId2 { get; set; }

        [Property]
        [XmlAttribute]
        public int PartialStatId { get; set; }

        [Property]
        [XmlAttribute]
        public int PartialExtended1StatId1 { get; set; }

        [Property]
        [XmlAttribute]
        public int PartialExtended1StatId2 { get; set; }

        [Property]
        [XmlAttribute]
        public int PartialExtended2StatId1 { get; set; }

        [Property]
        [XmlAttribute]
        public int PartialExtended2StatId2 { get; set; }

        /// <summary>
        /// The base id (StatId or PartialStatId) is used unless the workdays list has more entries
        /// than extendedDays1. Otherwise the limit is the later of two dates. The first is the
        /// workday at index extendedDays1 (for 12 workdays and a limit of 10, that is the 11th).
        /// The second is the earlier of the workday at index extendedDays1First and the revision
        /// date. A date before that limit plus extendedDays2 days gives the ...StatId1 id, and a
        /// later one gives ...StatId2.
        /// </summary>
        public int GetStatisticId(DateTime date, DateTime dateFirst, List<DateTime> workdays, bool isRecidiv, bool isPartial)
        {
            DateTime revisionDate = eVem.EBolConstants.GetRevisionDate(date);
            // The limit is computed twice, once for the first date and once for the current date,
            // so the two indexes into workdays can differ.
            int extendedDays1First = eVem.EBolConstants.GetExtendedDays1(dateFirst, Reason, isRecidiv);
            int extendedDays1 = eVem.EBolConstants.GetExtendedDays1(date, Reason, isRecidiv);
            int extendedDays2 = eVem.EBolConstants.GetExtendedDays2(date);

            if (workdays.Count > extendedDays1)
            {
                // Skip(...).FirstOrDefault yields default(DateTime) when extendedDays1First is
                // past the end of the list. How that value is weighed is left to MinOrDefault.
                DateTime minRevisionDate = DateTimeUtils.MinOrDefault(workdays.Skip(extendedDays1First).FirstOrDefault(), revisionDate);
                DateTime maxRevisionDate = DateTimeUtils.MaxOrDefault(workdays.Skip(extendedDays1).FirstOrDefault(), minRevisionDate);

                if (date < maxRevisionDate.AddDays(extendedDays2))
                    return isPartial ? PartialExtended1StatId1 : Extended1StatId1;
                else
                    return isPartial ? PartialExtended1StatId2 : Extended1StatId2;
            }
            else
                return isPartial ? PartialStatId : StatId;
        }

        /// <summary>
        /// Compares the id against all ten stored ids, including the Extended2 ones.
        /// </summary>
        public bool IsForStatistic(int statisticId)
        {
            if (statisticId == StatId || statisticId == Extended1StatId1 || statisticId == Extended1StatId2 || statisticId == Extended2StatId1 || statisticId == Extended2StatId2 || statisticId == PartialStatId || statisticId == PartialExtended1StatId1 || statisticId == PartialExtended1StatId2 || statisticId == PartialExtended2StatId1 || statisticId == PartialExtended2StatId2)
                return true;
            else
                return false;
        }
    }
}
