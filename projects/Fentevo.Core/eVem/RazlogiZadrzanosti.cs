/*
 * Reason codes 1 to 16, with Empty as 0 and alias names that reuse existing codes.
 */
namespace Fentevo.eVem
{
    /// <summary>
    /// Razlogi zadrnosti
    /// </summary>
    public enum RazlogiZadrzanosti
    {
        Bolezen = 1,
        PoskodbaIzvenDela = 2,
        PoklicnaBolezen = 3,
        PoskodbaPriDelu = 4,
        PoskodbaPoTretjiOsebiIzvenDela = 5,
        Nega = 6,
        Transplantacija = 7,
        Izolacija = 8,
        Spremstvo = 9,
        UsposabljenjeZaRehabilitacijoOtroka = 10,
        PoskodbaNastalaPriAktivnostihIz18ClenaZakona = 11,
        DarovanjeKrvi = 12,
        Bolezen3Dni = 13,
        Sobivanje = 14,
        Bolezen46Clen = 15,
        SobivanjeZOtrokom = 16,
        /// <summary>
        /// Empty is declared after the numbered reasons but is still 0, so it is what an unset
        /// field of this enum holds.
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Each of the remaining names aliases an earlier member and adds no new code; for example,
        /// NegaClana equals Nega (6).
        /// </summary>
        KarantenaZaradiKuge = Izolacija,
        NegaClana = Nega,
        PoskodbaPo3Osebi = PoskodbaPoTretjiOsebiIzvenDela,
        PoskodbaPriAktivZak = PoskodbaNastalaPriAktivnostihIz18ClenaZakona,
        SpremstvoClana = Spremstvo,
        TransplantacijaDarovalca = Transplantacija,
        UsposabljanjeZaRehUOtroka = UsposabljenjeZaRehabilitacijoOtroka,
    }
}
