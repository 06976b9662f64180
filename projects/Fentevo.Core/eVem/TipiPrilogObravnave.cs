namespace Fentevo.eVem
{
    /// <summary>
    /// Tipi priloge obravnave
    /// </summary>
    public enum TipiPrilogObravnave
    {
        /// <summary>
        /// Zero is a calculation only, one is a request only, and two is both.
        /// </summary>
        Obracun = 0,
        Zahtevek = 1,
        ZahtevekInObracun = 2
    }
}
