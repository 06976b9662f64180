/*
 * Codes run without gaps from 731 (BolniskiList) to 743 (Drugo); none is 0, so a default value
 * matches no member.
 */
namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant prilog
    /// </summary>
    public enum SifrePrilog
    {
        BolniskiList = 731,
        PotrdiloKrvodajalstva = 732,
        eKarticaKonto = 733,
        iREK = 734,
        SkupniREK = 735,
        PlacilnaListaZaDelavca = 736,
        PogodbaODelu = 737,
        OdlocbaDohodnine = 738,
        IzjavaoPobotu = 739,
        DokaziloIzplaciluPlace = 740,
        SodbaSodisca = 741,
        LetniDelovniKoledar = 742,
        Drugo = 743
    }
}
