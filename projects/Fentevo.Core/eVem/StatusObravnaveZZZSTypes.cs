/*
 * Status codes with VsiStatusi as 0, numbered states 1 to 9, and a second block from 51 to 58.
 */
namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant statusa obravnave
    /// </summary>
    public enum StatusObravnaveZZZSTypes
    {
        VsiStatusi = 0,
        PopolnBrezObracunov = 1,
        PosredovanvDrugoEnoto = 2,
        PrejetPoPosredovanju = 3,
        VObdelaviZVsajEnimObracunom = 4,
        ZavrnjenZVsemiObracuni = 5,
        PopolnZVsemiObracuni = 6,
        Zavrnjen = 7,
        UvrscenNaPlacilniNalog = 8,
        PonovnoUvrscenNaPlacilniNalog = 9,
        ZakljucenPlacilniNalog = 51,
        PridobljenaCeltonaInformacijaIzUJP = 52,
        PridobljenaDelnaInformacijaIzUJP = 53,
        NiPridobljenaInformacijaIzUJP = 54,
        /// <summary>
        /// 56 has no member: StorniranVCeloti is 55 and StorniranDelno is 57.
        /// </summary>
        StorniranVCeloti = 55,
        StorniranDelno = 57,
        NaNovemNalogu = 58
    }
}
