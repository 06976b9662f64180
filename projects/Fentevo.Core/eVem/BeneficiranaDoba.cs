namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant tipov beneficirane dobe
    /// </summary>
    public enum BeneficiranaDoba
    {
        /// <summary>
        /// The codes for the extended insurance periods run from sixteen to twenty. Zero means no
        /// extended period, so zero is also the default.
        /// </summary>
        Od12Na14 = 16,
        Od12Na15 = 17,
        Od12Na16 = 18,
        Od12Na17 = 19,
        Od12Na18 = 20,
        Ne = 0,
    }
}
