/*
 * Passes purse card read and write requests to a new AppEPurseSetCardService for each call and
 * awaits its task, so the service's response is returned unchanged. No state is kept in this class
 * between a read and a write.
 */
using System.Threading.Tasks;
using Fentevo.Rest.Services.Apps.EPurseSetCard;

namespace Fentevo.Rest
{
    /// <summary>
    /// Class AccessService
    /// </summary>
    public partial class Access

    {
        #region EPurse

        /// <summary>
        /// Read purse card  
        /// </summary>
        /// <returns></returns>
        public async Task<AppEPurseSetCardServiceResponse> ReadPurseCard(AppEPurseSetCardServiceRequest request)
        {
            
                var aepscs = new AppEPurseSetCardService();
                // Awaiting here rethrows any exception the service task faults with directly to
                // the caller, instead of wrapping it.
                return await aepscs.ReadPurseCard(request);
            
        }


        /// <summary>
        /// Write purse card
        /// </summary>
        /// <returns></returns>
        public async Task<AppEPurseSetCardServiceResponse> WritePurseCard(AppEPurseSetCardServiceRequest request)
        {
            
                var aepscs = new AppEPurseSetCardService();
                return await aepscs.WritePurseCard(request);
           
        }

        #endregion
    }
}
