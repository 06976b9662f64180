using System;

using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain.Shared.Fifo
{
    /// <summary>
    /// A new slot starts as Empty. LastUserId is null until a user has been recorded.
    /// </summary>
    [DBTable]
    public class SlotData : FentevoObject
    {
        /// <summary>
        ///     Place identifier.
        /// </summary>
        [Property(ForeignKey = typeof(Place))]
        public int PlaceId { get; set; }

        /// <summary>
        ///     Slot status.
        /// </summary>
        [Property]
        public FifoSlotStatuses Status { get; set; } = FifoSlotStatuses.Empty;

        /// <summary>
        ///     User identifier.
        /// </summary>
        [Property(ForeignKey = typeof(User))]
        public int? LastUserId { get; set; }

        /// <summary>
        ///     Timestamp of last user change.
        /// </summary>
        [Property]
        public DateTime LastChange { get; set; }
    }
}
