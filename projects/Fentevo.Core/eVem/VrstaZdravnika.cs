namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant vrste zapisa zdravnika
    /// </summary>
    public enum VrstaZdravnika
    {
        /// <summary>
        /// Osebni zdravnik
        /// </summary>
        Osebni = 1,

        /// <summary>
        /// Nadomestni zdravnik
        /// </summary>
        Nadomestni = 2
    }
}
