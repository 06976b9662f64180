namespace Fentevo.WelvoZa.Definitions
{
    /// <summary>
    /// Vrsta evidence za servisno tabelo
    /// </summary>
    public enum ServiceTraceTypes
    {
        /// <summary>
        /// Glavna tabela
        /// </summary>
        Master = 0,

        /// <summary>
        /// Detajlna tabela
        /// </summary>
        Detail = 1
    }
}
