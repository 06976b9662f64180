/*
 * Six-digit codes in which the first two digits pick a group (21 to 30) and the next two pick an
 * office within it. Each group's own entry ends in 0000, and its offices follow in steps of 100,
 * with some gaps.
 */
namespace Fentevo.eVem
{
    /// <summary>
    /// Šifrant izpostav
    /// </summary>
    public enum ZZZSOEIzpostave
    {
        /// <summary>
        /// For example, OECelje is 210000 and IzpostavaLasko is 210100, so dividing either by 10000
        /// gives the group 21.
        /// </summary>
        OECelje = 210000,
        IzpostavaLasko = 210100,
        IzpostavaSlovenkeKonjice = 210200,	
        IzpostavaSentjurPriCelju =  210300,	
        IzpostavaSmarjePriJelsah =  210400,	
        IzpostavaZalec = 210500,
        OEKoper = 220000,
        IzpostavaIlirskaBistrica = 220100,
        IzpostavaIzola = 220200,
        IzpostavaPiran = 220300,	
        IzpostavaPostojna = 220400,
        IzpostavaSezana = 220500,
        OEKrsko = 230000,
        IzpostavaBrezice = 230100,	
        IzpostavaSevnica = 230200,
        OEKranj = 240000,
        IzpostavaJesenice = 240100,
        IzpostavaRadovljica = 240200,
        IzpostavaSkofjaLoka  = 240300,	
        IzpostavaTrzic = 240400,	
        OELjubljana = 250000,
        IzpostavaCerknica = 250100,
        IzpostavaDomzale = 250200,
        IzpostavaGrosuplje = 250300,
        IzpostavaHrastnik = 250400,
        IzpostavaIdrija = 250500,
        IzpostavaKamnik = 250600,
        IzpostavaKocevje = 250700,
        IzpostavaLitija = 250800,
        IzpostavaLogatec = 250900,
        /// <summary>
        /// After 250900 the office digits reach 10, giving 251000; (code / 100) % 100 yields 10
        /// here, and the group digits stay 25.
        /// </summary>
        Izpostavaribnica = 251000,
        IzpostavaTrbovlje = 251100,
        IzpostavaVrhnika = 251200,
        IzpostavaZagorje = 251300,
        OEMaribor = 260000,
        IzpostavaLenart = 260100,
        IzpostavaOrmoz = 260200,
        IzpostavaPtuj = 260300,
        IzpostavaSlovenskaBistrica = 260400,
        OEMurskaSobota = 270000,
        IzpostavaGornjaRadgona = 270100,
        IzpostavaLendava = 270200,
        IzpostavaLjutomer = 270300,
        OENovaGorica = 280000,
        IzpostavaAjdovščina = 280100,
        IzpostavaTolmin = 280200,
        OENovoMesto = 290000,
        IzpostavaCrnomelj = 290100,
        IzpostavaMetlika = 290200,
        /// <summary>
        /// No member has 290300; IzpostavaTrebnje follows IzpostavaMetlika directly with 290400.
        /// </summary>
        IzpostavaTrebnje = 290400,
        OERavneNaKoroskem = 300000,
        /// <summary>
        /// No member has 300100; the offices in group 30 start at 300200.
        /// </summary>
        IzpostavaMozirje = 300200,
        IzpostavaRadljeObDravi = 300300,
        IzpostavaSlovenjGradev = 300400,
        IzpostavaVelenje = 300500
    }
}
