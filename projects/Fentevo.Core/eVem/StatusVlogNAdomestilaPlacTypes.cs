namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant statusa vlog za nadomestilo plač za izločene delavce
    /// </summary>
    public enum StatusVlogNAdomestilaPlacTypes
    {
        /// <summary>
        /// The codes are not listed in numeric order. Approval is 114 and partial approval is 123,
        /// so code order does not follow the workflow.
        /// </summary>
        VDelu = 101,
        Sestavljanje = 106,
        Posiljanje = 107,
        Prejeto = 109,
        Zavrnjeno = 115,
        Odobreno = 114,
        PrepisVNabiralnik = 125,
        TehnicnaNapaka = 124,
        VsebinskaKontrola = 126,
        KontrolaReferent = 127,
        ObravnavaReferent = 128,
        DelnoOdobreno = 123
    }
}
