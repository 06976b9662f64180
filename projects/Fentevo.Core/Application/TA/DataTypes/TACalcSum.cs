/*
 * Holds one total for a date and statistic as Max, Sum and Count, plus a user document id. The
 * parameterless constructor leaves every member at its default (DateTime.MinValue and zeros) for
 * object-initializer use.
 */
using System;

namespace Fentevo.Application.TA.DataTypes
{
    class TACalcSum
    {
        public DateTime Date { get; set; }
        public int StatisticId { get; set; }
        public int Max { get; set; }
        public int Sum { get; set; }
        public int Count { get; set; }
        public int UserDocumentId { get; set; }

        public TACalcSum()
        {

        }

        /// <summary>
        /// Assigns all six values exactly as passed, with no validation or clamping.
        /// </summary>
        public TACalcSum(DateTime date,
                   int statisticId,
                   int max,
                   int sum,
                   int count,
                   int userDocumentId)
        {
            this.Date = date;
            this.StatisticId = statisticId;
            this.Max = max;
            this.Sum = sum;
            this.Count = count;
            this.UserDocumentId = userDocumentId;
        }
    }
}
