/*
 * Finds the FIFO slot record of a place by matching its stored PlaceId property against the given
 * id.
 */
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    internal static class ExtendedKeymanagerRepository
    {
        static string _slotPlaceFieldName = "PlaceId";

        #region get
        internal static Domain.Shared.Fifo.SlotData GetSlotByPlaceId(int Id)// place.Id
        {
            return FentevoObjectCollection<Domain.Shared.Fifo.SlotData>.GetOneByPropertyIfSet(_slotPlaceFieldName, Id);
        }
        #endregion
    }
}
