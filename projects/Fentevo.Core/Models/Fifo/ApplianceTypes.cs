namespace Fentevo.Models.Fifo
{
    /// <summary>
    /// Values follow declaration order.
    /// </summary>
    public enum ApplianceTypes
    {
        /// <summary>
        /// classical key managers
        /// </summary>
        StandardKeyManager,

        ExtendedKeyManager,

        FifoKeyManager,
        FifoDeliveryUnit = 3,
    }
}
