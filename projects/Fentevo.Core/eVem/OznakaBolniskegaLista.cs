namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant oznak bolniškega lista
    /// </summary>
    public enum OznakaBolniskegaLista
    {
        /// <summary>
        /// One marks a regular certificate and two marks a cancellation.
        /// </summary>
        Redni = 1,
        Preklic = 2
    }
}
