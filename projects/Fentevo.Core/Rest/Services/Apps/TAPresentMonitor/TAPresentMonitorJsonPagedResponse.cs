/*
 * Paged JSON response for a presence monitor table, carrying record totals, an echo value, present
 * and in-house counts, and the rows in aaData.
 */
using System.Runtime.Serialization;

using Fentevo.Application.TA.DataTypes;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.TAPresentMonitor
{
    [DataContract]
    public class TAPresentMonitorJsonPagedResponse : ServiceResponseBase
    {
        [DataMember]
        public int iTotalRecords { get; set; }
        [DataMember]
        public int iTotalDisplayRecords { get; set; }
        [DataMember]
        public int sEcho { get; set; }
		[DataMember]
		public int iPresent { get; set; }
		[DataMember]
		public int iInHouse { get; set; }

        /// <summary>
        /// Starts as an empty array, so aaData serializes as an empty array until rows are set.
        /// </summary>
        private TAPresentMonitorItem[] presences = new TAPresentMonitorItem[0];
        /// <summary>
        /// Expose array rather a list
        /// </summary>
        [DataMember]
        public TAPresentMonitorItem[] aaData
        {
            // Each read rewrites, in place, any row whose LastIntervalTime equals
            // DateTime.MinValue to DateTime.MinValue.ToUniversalTime(), so serializing changes the
            // stored rows. The == comparison checks ticks only, not Kind.
            get 
            {
                foreach(TAPresentMonitorItem tam in presences)
                {
                    if (tam.LastIntervalTime == System.DateTime.MinValue)
                    {
                        tam.LastIntervalTime = System.DateTime.MinValue.ToUniversalTime();
                    }
                }

                return presences;
            }
            set { presences = value; }
        }
    }
}
