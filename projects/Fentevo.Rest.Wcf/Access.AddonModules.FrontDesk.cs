using System.ServiceModel.Web;
using Fentevo.Rest.Services.AddonModules.FrontDesk;

namespace Fentevo.Rest
{
    /// <summary>
    ///  Front desk addon 
    /// </summary>

    public partial class Access

    #region Visitors

    {
        /// <summary>
        /// Add a visitor
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskAddVisitorResponse AddVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            // Every front desk call builds its own AddonFrontDeskService, so no state carries over
            // between requests here. The request is passed on unchecked, null included.
            var service = new AddonFrontDeskService();
            return service.AddVisitor(request);
        }


        /// <summary>
        /// Update a visitor
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskAddVisitorResponse UpdateVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            // Update reuses the add request and response types; the service method, not the
            // payload shape, decides whether a visitor is added or changed.
            var service = new AddonFrontDeskService();
            return service.UpdateVisitor(request);
        }


        /// <summary>
        /// Get active visitors
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskActiveVisitorsResponse GetActiveVisitors()
        {
            // Takes no arguments, so any filtering of active visitors happens inside the service.
            var service = new AddonFrontDeskService();
            return service.GetActiveVisitors();
        }

        /// <summary>
        /// Get frequent visitors
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskFrequentVisitorsResponse GetFrequentVisitors(AddonFrontDeskFrequentVisitorsRequest request)
        {
            var service = new AddonFrontDeskService();
            return service.GetFrequentVisitors(request);
        }


        /// <summary>
        /// Get visitor events
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskEventsResponse GetVisitorEvents(AddonFrontDeskEventsRequest request)
        {
            var service = new AddonFrontDeskService();
            return service.GetVisitorEvents(request);
        }

        /// <summary>
        /// Get visitor cards
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskCardsResponse GetVisitorCards()
        {
            // Card and access lists take no input, so every caller gets whatever the service
            // returns for the same call.
            var service = new AddonFrontDeskService();
            return service.GetVisitorCards();
        }

        /// <summary>
        /// Get replacement cards
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskCardsResponse GetReplacementCards()
        {
            var service = new AddonFrontDeskService();
            return service.GetReplacementCards();
        }

        /// <summary>
        /// Get visitor accesses
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskAccessesResponse GetVisitorAccesses()
        {
            var service = new AddonFrontDeskService();
            return service.GetVisitorAccesses();
        }

        /// <summary>
        /// Visitor leaves 
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskActiveVisitorsResponse VisitorLeave(AddonFrontDeskVisitorLeaveRequest request)
        {
            // Returns the active visitors response type rather than the add response used by the
            // other visitor changes.
            var service = new AddonFrontDeskService();
            return service.VisitorLeave(request);
        }

        /// <summary>
        /// Copy user access
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskAddVisitorResponse CopyUserAccess(AddonFrontDeskAddVisitorRequest request)
        {
            // Copying access and setting the valid date both take the add visitor request and
            // response types.
            var service = new AddonFrontDeskService();
            return service.CopyUserAccess(request);
        }

        /// <summary>
        /// Set visitor valid date
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskAddVisitorResponse SetUserValidDate(AddonFrontDeskAddVisitorRequest request)
        {
            var service = new AddonFrontDeskService();
            return service.SetUserValidDate(request);
        }

        #endregion


        #region VisitorAnnounce


        /// <summary>
        /// Get visitor announce data
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskVisitorAnnounceResponses GetVisitorAnnounceData(
            AddonFrontDeskVisitorAnnounceRequest request)
        {
            // All announce calls share one request type and one response type; each call differs
            // only in which service method runs.
            var service = new AddonFrontDeskService();
            return service.GetVisitorAnnounceData(request);
        }


        
        /// <summary>
        /// Announce a visitor arrival
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskVisitorAnnounceResponses AnnounceVisitorArrival(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var service = new AddonFrontDeskService();
            return service.AnnounceVisitorArrival(request);
        }


        /// <summary>
        /// Get visitor arrival data
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskVisitorAnnounceResponses GetVisitorArrivalData(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var service = new AddonFrontDeskService();
            return service.GetVisitorArrivalData(request);
        }

        
       /// <summary>
        /// Change an announce information
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskVisitorAnnounceResponses UpdateVisitorArrivalAnnounce(AddonFrontDeskVisitorAnnounceRequest request)
        {
            // Changes an existing announce through the same request type used to create it with
            // AnnounceVisitorArrival.
            var service = new AddonFrontDeskService();
            return service.UpdateVisitorArrivalAnnounce(request);
        }

        /// <summary>
        /// Process visitor announce data
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskVisitorAnnounceResponses ProcessVisitorAnnounce(AddonFrontDeskVisitorAnnounceRequest request)
        {
            var service = new AddonFrontDeskService();
            return service.ProcessVisitorAnnounce(request);
        }

        /// <summary>
        /// Get confirmed visitor announce data
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskVisitorAnnounceResponses GetConfirmedVisitorAnnounces(
            AddonFrontDeskVisitorAnnounceRequest request)
        {
            var service = new AddonFrontDeskService();
            return service.GetConfirmedVisitorAnnounces(request);
        }

        /// <summary>
        /// Add a group visitor
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskAddVisitorResponse AddGroupVisitor(AddonFrontDeskAddVisitorRequest request)
        {
            // Group visits go back to the add visitor types, not the announce types used above.
            var service = new AddonFrontDeskService();
            return service.AddGroupVisitor(request);
        }


        /// <summary>
        /// Mark a group visit does not arrive
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskAddVisitorResponse GroupVisitorNotArriving(AddonFrontDeskAddVisitorRequest request)
        {
            // Marking a no-show also takes the add visitor request; it is dispatched to its own
            // service method.
            var service = new AddonFrontDeskService();
            return service.GroupVisitorNotArriving(request);
        }

        /// <summary>
        /// Get visitor group reasons
        /// </summary>
        /// <returns></returns>
        public AddonFrontDeskVisitorAnnounceResponses GetFDGroupVisitReasons()
        {
            // Takes no input and returns the announce response type, so group reasons arrive in
            // the same shape as announce data.
            var service = new AddonFrontDeskService();
            return service.GetFDGroupVisitReasons();
        }

        #endregion
    }
}
