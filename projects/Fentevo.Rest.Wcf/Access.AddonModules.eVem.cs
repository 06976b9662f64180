using System.ServiceModel.Web;
using System.Threading.Tasks;
using Fentevo.Rest.Services.AddonModules.eVem;

namespace Fentevo.Rest
{
    /// <summary>
    /// eVem documents addon 
    /// </summary>

    public partial class Access
    
    {
        #region Import
        /// <summary>
        /// Trigger Import of e-Racuni
        /// </summary>
        /// <returns></returns>
        public async Task<eVemServiceResponse> TriggerImport(eVemServiceRequest request)
        {
            
                // The import is awaited, so a failure in the service surfaces through this
                // method's task instead of being lost.
                var evs = new eVemService();
                return await evs.TriggerImport(request);
          
        }

        /// <summary>
        /// Get the trace for last synchronisation for Import of e-Racuni
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse GetEBolLastSynchronisation()
        {
            
                // Takes no input; the last synchronisation is looked up by the service alone.
                var service = new eVemService();
                return service.GetEBolLastSynchronisation();
           
        }


        /// <summary>
        /// Import Ebol Document
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse ImportEbolDocument(System.IO.Stream stream, int userId)
        {

            // The uploaded stream and user id go straight to the service; this method neither
            // reads nor closes the stream.
            var service = new eVemService();
            return service.ImportEbolDocument(stream, userId);
        }
        #endregion

        #region Documents

        /// <summary>
        /// GET EBol Documents
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse GetEBolDocuments(eVemServiceRequest request)
        {
         
                var service = new eVemService();
                return service.GetEBolDocuments(request);
           
        }

        /// <summary>
        /// GET EBol Documents In Error
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse GeteBolErrorDocuments()
        {
           
                // Takes no filter, so any selection of error documents is made by the service.
                var service = new eVemService();
                return service.GeteBolErrorDocuments();
         
        }

        /// <summary>
        /// GET EBol Documents Html
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse GetEBolHTML(eVemServiceRequest request)
        {
         
                var service = new eVemService();
                return service.GetEBolHTML(request);
            
        }


        /// <summary>
        /// UpdateErrorDocumentStatus
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse UpdateErrorDocumentStatus(eVemServiceRequest request)
        {
         
                var service = new eVemService();
                return service.UpdateErrorDocumentStatus(request);
        
        }
        #endregion

        #region Traces

        /// <summary>
        /// Get EBol import document trace
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse  GetDocumentTrace(eVemServiceRequest request)
        {
            var service = new eVemService();
            return service.GetDocumentTrace(request);
        }

        /// <summary>
        /// Get EBol import trace with pages
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse GetEBolTracePaged(int iDisplayStart, int iDisplayLength, int iColumns, int sEcho, string parameters )
        {
          
                // The four paging values and the parameters string are passed on as given; no
                // range or null check is made on start, length or parameters here.
                var service = new eVemService();
                return service.GetEBolTracePaged(iDisplayStart, iDisplayLength, iColumns, sEcho, parameters);
           
        }

        /// <summary>
        /// Get EBol import trace details
        /// </summary>
        /// <returns></returns>
        public eVemServiceResponse GetEBolTraceDetails(int traceId)
        {
            
                // A single trace id selects the details; what happens on an unknown id is decided
                // by the service.
                var service = new eVemService();
                return service.GetEBolTraceDetails(traceId);
            
        }

        #endregion

      
    }
}
