/*
 * Keeps FIFO slot records per place in the FentevoObjectCollection store. AddFifoSlot creates an
 * Enabled slot only when the place has none yet. Updates stamp LastChange before saving.
 */
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    internal static class FifoRepository
    {
        static string _slotPlaceFieldName = "PlaceId";

        #region set/update/delete
        internal static void AddFifoSlot(int placeId)
        {
            var slot = GetSlotByPlaceId(placeId);

            // An existing slot is left as it is, so a repeated call neither adds a second slot nor
            // resets its Status.
            if (slot != null)
                return;

            var newSlot = new Domain.Shared.Fifo.SlotData()
            {
                PlaceId = placeId,
                Status = FentevoLib.Definitions.FifoSlotStatuses.Enabled
            };

            FentevoObjectCollection<Domain.Shared.Fifo.SlotData>.Save(newSlot);
        }

        internal static void DeleteFifoSlot(Domain.Shared.Fifo.SlotData slot)
        {
            FentevoObjectCollection<Domain.Shared.Fifo.SlotData>.Delete(slot, true);
        }

        internal static void UpdateFifoSlot(Domain.Shared.Fifo.SlotData slot)
        {
            // Uses local time, not UTC.
            slot.LastChange = DateTime.Now;
            FentevoObjectCollection<Domain.Shared.Fifo.SlotData>.Save(slot);
        }

        internal static void UpdateFifoState(Domain.Shared.Fifo.SlotData slot)
        {
            // Does the same as UpdateFifoSlot, including the LastChange stamp.
            UpdateFifoSlot(slot);
        }
        #endregion

        #region get
        internal static Domain.Shared.Fifo.SlotData GetSlotByPlaceId(int Id)
        {
            return FentevoObjectCollection<Domain.Shared.Fifo.SlotData>.GetOneByPropertyIfSet(_slotPlaceFieldName, Id);
        }
        #endregion
    }
}
