namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant parametrov za izračun.
    /// </summary>
    public enum ParameterTypes
    {
        /// <summary>
        /// The parameter numbers start at one, so zero is not a valid parameter.
        /// </summary>
        SteviloObracunov = 1,
        ZajamcenaPlaca = 2,
    }
}
