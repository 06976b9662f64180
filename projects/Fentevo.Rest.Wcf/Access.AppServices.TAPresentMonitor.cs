using Fentevo.Rest.Services.Apps.TAPresentMonitor;



namespace Fentevo.Rest
{
    /// <summary>
    /// Present users monitor
    /// </summary>

    public partial class Access
 
    {
        #region Get users present
        /// <summary>
        /// Get TA Present users mointor for Present & To Come
        /// </summary>
        /// <returns></returns>
        public TAPresentMonitorResponse GetTAPresentList(TAPresentMonitorRequest request)
        {
            // One service per call; the request, covering both present and expected staff, goes on
            // unchecked.
            var tapmcbs = new TAPresentMonitorService();
            return tapmcbs.GetTAPresentList(request);
        }
        #endregion

        
    }
}
