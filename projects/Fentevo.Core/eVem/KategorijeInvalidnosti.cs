namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant kategorij invalidnosti delavca
    /// </summary>
    public enum KategorijeInvalidnosti
    {
        /// <summary>
        /// Categories are numbered from one, so a default of zero is not a category.
        /// </summary>
        I_Kat = 1,
        II_Kat = 2,
        III_Kat = 3
    }
}
