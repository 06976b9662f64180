/*
 * Status codes grouped by hundreds: 10, 20 and 30, then 100 and 200, then 300 to 302.
 */
namespace Fentevo.eVem
{
    /// <summary>
    /// Status obravnave za zahtevek
    /// </summary>
    public enum StatusObravnaveEVemTypes
    {
        ZahtevekPrejetInCaka = 10,
        ZahtevekVsebujeTehnicneNapake = 20,
        ZahtevekPrepisanVNabCakaKontr = 30,
        ZahtevekCakaNaObravnavoPriRefer = 100,
        ZahtevekVObravnaviPriReferentu = 200,
        /// <summary>
        /// 300, 301 and 302 share the hundreds digit 3, so dividing any of them by 100 gives 3.
        /// </summary>
        ObravnavaZakljucenaZahtevekIzplacan = 300,
        ObravnavaZakljucenaDelnoIzplaciloZAH = 301,
        ObravnavaZakljucenaZahtevekZavrnjen = 302
    }
}
