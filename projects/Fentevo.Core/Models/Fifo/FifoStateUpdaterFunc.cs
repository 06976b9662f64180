/*
 * Declares a callback type taking a SlotData and returning nothing.
 */
using Fentevo.Domain.Shared.Fifo;

namespace Fentevo.Models.Fifo
{
    public delegate void FifoStateUpdaterFunc(SlotData slotData);
}
