namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant vrst družinskih članov, ki so razlog za zadržanost
    /// </summary>
    public enum DruzinskiClani
    {
        /// <summary>
        /// Codes start at one. Drugo covers any other family member.
        /// </summary>
        Partner = 1,
        Otrok = 2,
        Drugo = 3
    }
}
