namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant vrst bolniškega
    /// </summary>
    public enum VrstaBolniskegaLista
    {
        /// <summary>
        /// Zeleni bolniški list
        /// </summary>
        Zeleni = 90,
        /// <summary>
        /// Modri bolniški list
        /// </summary>
        Modri = 77,
        /// <summary>
        /// The values are not in order and not contiguous. Each one is a fixed certificate type
        /// code, so it cannot be renumbered.
        /// </summary>
        ePODK = 75,
        EBOL75 = ePODK,
        EBOL77_MODRO = Modri,
        EBOL90_ZELENO = Zeleni,
    }
}
