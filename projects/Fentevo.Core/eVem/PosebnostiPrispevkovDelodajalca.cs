/*
 * Non-contiguous codes: 23 and 24, then 33 to 40.
 */
namespace Fentevo.eVem
{
    /// <summary>
    /// Posebnosti prispevkov za delodajalca
    /// </summary>
    public enum PosebnostiPrispevkovDelodajalca
    {
        DelnaOprostitevPlacilaPrispevkovPIZ_30 = 23,
        DelnaOprostitevPlacilaPrispevkovPIZ_50 = 24,
        /// <summary>
        /// Values 25 to 32 have no member. All values are explicit, so reordering the members does
        /// not change any of them.
        /// </summary>
        PosebnaPrispevnaStopnjaZAP_0 = 33,
        PosebnaPrispevnaStopnjaZAP_03 = 34,
        OprostitevPlacilaVsehPrispevkov_7 = 35,
        OprostitevPlacilaVsehPrispevkov_8 = 36,
        OprostitevPlacilaVsehPrispevkov_9 = 37,
        OprostitevPlacilaVsehPrispevkov_10 = 38,
        OprostitevPlacilaVsehPrispevkov_11 = 39,
        InvalidskoPodjetjeAliInvalidNadKvoto = 40,
    }
}
