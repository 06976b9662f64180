/*
 * Codes numbered 7 to 11; no member is 0, so a default value matches none of them.
 */
namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant prispevkov za delodajalca
    /// </summary>
    public enum PrispevkiDelodajalca
    {
        PrispevkiDelodajalcaPIZ = 7,
        PrispevkiDelodajalcaZZ = 8,
        PrispevkiDelodajalcaZAP = 9,
        PrispevkiDelodajalcaZaStarsevskoVarstvo = 10,
        PrispevkiDelodajalcaZaPoskodbePriDelu = 11,
    }
}
