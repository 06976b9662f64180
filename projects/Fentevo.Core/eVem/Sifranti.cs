/*
 * Builds a set of fixed lookup tables in memory once, in a static constructor, and exposes each
 * one through a get-only static property that returns the same List instance every time. The
 * tables hold parameters with validity spans, office codes with names, three separate status
 * catalogues, absence reasons with two percentages, attachment kinds with size limits, employer
 * contribution rates and their special cases, family-member kinds, and numeric values keyed by
 * BeneficiranaDoba. Every row is written in code, and the class offers no lookup methods, so
 * finding a row is left to the caller. The one link between tables is that the transition codes in
 * the eVem statuses are the SifraZZZS values of the wage-compensation statuses.
 */
using System;
using System.Collections.Generic;


namespace Fentevo.eVem
{
    public static class Sifranti
    {
        /// <summary>
        /// The runtime runs this constructor once, before the first access to any static member of
        /// Sifranti, so every property below is already filled when first read. If any statement
        /// here threw, the type would fail to initialize and every later access to Sifranti would
        /// throw TypeInitializationException, so each initializer must not depend on anything that
        /// can fail.
        /// </summary>
        static Sifranti()
        {

            // Each table is created as a new List and then filled by Add in a fixed order; nothing
            // sorts the lists afterwards, so insertion order is the order callers see when
            // enumerating.
            Sifranti._parameters = new List<eBolParameter>();
            // Parameter rows pair a ParameterTypes key with a Value and a ValidFrom/ValidTo span.
            // Both rows here put DateTime.MinValue in ValidTo, while two rows in the contribution
            // special-case table carry a real end date there, so date comparisons against these
            // spans have to treat the MinValue case separately.
            _parameters.Add(new eBolParameter { ParamType = ParameterTypes.SteviloObracunov, Value = 50, ValidFrom = new DateTime(2016, 5, 1), ValidTo = DateTime.MinValue });
            // Value takes the integer 50 above and the decimal literal 237.37m here.
            _parameters.Add(new eBolParameter { ParamType = ParameterTypes.ZajamcenaPlaca, Value = 237.37m, ValidFrom = new DateTime(2006, 8, 1), ValidTo = DateTime.MinValue });
            // Office codes are six-digit numbers: an "OE" row ends in 0000, and its branches share
            // the first two digits and step by 100. For example, 210000 "OE CELJE" has 210100 to
            // 210500 below it. Integer division by 10000 groups a branch with its unit: 250700 /
            // 10000 = 25 = 250000 / 10000.
            _zZZSIzpostave = new List<ZZZSIzpostava>();
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 210000,Naziv="OE CELJE"});
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 210100, Naziv = "Izpostava Laško" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 210200, Naziv = "Izpostava Slovenske Konjice" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 210300, Naziv = "Izpostava Šentjur pri Celju" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 210400, Naziv = "Izpostava Šmarje pri Jelšah" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 210500, Naziv = "Izpostava Žalec" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 220000, Naziv = "OE Koper" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 220100, Naziv = "izpostava Ilirska Bistrica" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 220200, Naziv = "Izpostava Izola" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 220300, Naziv = "Piran" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 220400, Naziv = "Postojna" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 220500, Naziv = "Sežana" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 230000, Naziv = "OE Krško" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 230100, Naziv = "Izpostava Brežice" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 230200, Naziv = "Izpostava Sevnica" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 240000, Naziv = "OE Kranj" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 240100, Naziv = "Izpostava Jesenice" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 240200, Naziv = "Izpostava Radovljica" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 240300, Naziv = "Izpostava Škofja Loka" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 240400, Naziv = "Izpostava Tržič" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250000, Naziv = "OE Ljubljana" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250100, Naziv = "Izpostava Cerknica" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250200, Naziv = "Izpostava Domžale" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250300, Naziv = "Izpostava Grosuplje" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250400, Naziv = "Izpostava Hrastnik" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250500, Naziv = "Izpostava Idrija" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250600, Naziv = "Izpostava Kamnik" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250700, Naziv = "Izpostava Kočevje" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250800, Naziv = "Izpostava Litija" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 250900, Naziv = "Izpostava Logatec" });
       // In the 25 group the branch part runs past 250900 into 251000 to 251300, so the third and
       // fourth digits form a two-digit branch number. Grouping by the first two digits still
       // holds.
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 251000, Naziv = "Izpostava Ribnica" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 251100, Naziv = "Izpostava Trbovlje" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 251200, Naziv = "Izpostava Vrhnika" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 251300, Naziv = "Izpostava Zagorje" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 260000, Naziv = "OE Maribor" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 260100, Naziv = "Izpostava Lenart" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 260200, Naziv = "IzpostavaOrmož" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 260300, Naziv = "Izpostava Ptuj" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 260400, Naziv = "Izpostava Slovenska Bistrica" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 270000, Naziv = "OE Murska Sobota" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 270100, Naziv = "Izpostava Gornja Radgona" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 270200, Naziv = "Izpostava Lendava" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 270300, Naziv = "Izpostava Ljutomer" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 280000, Naziv = "OE Nova Gorica" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 280100, Naziv = "Izpostava Ajdovščina" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 280200, Naziv = "Izpostava Tolmin" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 290000, Naziv = "OE Novo Mesto" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 290100, Naziv = "Izpostava Črnomelj" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 290200, Naziv = "Izpostava Metlika" });
       // The numbering has gaps: 290300 is not listed, and the 30 group below has no 300100, so a
       // lookup for those codes finds no row.
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 290400, Naziv = "Izpostava Trebnje" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 300000, Naziv = "OE Ravne na Koroškem" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 300200, Naziv = "Izpostava Mozirje" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 300300, Naziv = "Izpostava Radlje ob Dravi" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 300400, Naziv = "Izpostava Slovenj Gradec" });
       _zZZSIzpostave.Add(new ZZZSIzpostava { Sifra = 300500, Naziv = "Velenje" });

       #region StatusObravnaveZZZS
        // Status rows here pair a StatusObravnaveZZZSTypes value with an upper-case display name;
        // unlike the eVem table, they carry no transition list or end flag. VsiStatusi is added
        // first, so enumerating the list meets it before any other status.
        Sifranti._statusiObravnaveZZZS = new List<StatusObravnaveZZZS>();

        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.VsiStatusi, Naziv = "VSI STATUSI" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.PopolnBrezObracunov, Naziv = "POPOLN BREZ OBRAČUNOV" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.PosredovanvDrugoEnoto, Naziv = "POSREDOVAN V DRUGO ENOTO" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.PrejetPoPosredovanju, Naziv = "PREJET PO POSREDOVANJU" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.VObdelaviZVsajEnimObracunom, Naziv = "V OBDELAVI Z VSAJ ENIM OBRAČUNOM" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.ZavrnjenZVsemiObracuni, Naziv = "ZAVRNJEN Z VSEMI OBRAČUNI" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.PopolnZVsemiObracuni, Naziv = "POPOLN Z VSEMI OBRAČUNI" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.Zavrnjen, Naziv = "ZAVRNJEN" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.UvrscenNaPlacilniNalog, Naziv = "UVRŠČEN NA PLAČILNI NALOG" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.PonovnoUvrscenNaPlacilniNalog, Naziv = "PONOVNO UVRŠČEN NA PLAČILNI NALOG" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.ZakljucenPlacilniNalog, Naziv = "ZAKLJUČEN PLAČILNI NALOG" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.PridobljenaCeltonaInformacijaIzUJP, Naziv = "PRIDOBLJENA CELOTNA INFORMACIJA IZ UJP" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.PridobljenaDelnaInformacijaIzUJP, Naziv = "PRIDOBLJENA DELNA INFORMACIJA IZ UJP" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.NiPridobljenaInformacijaIzUJP, Naziv = "NI PRIDOBLJENA INFORMACIJA IZ UJP" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.StorniranVCeloti, Naziv = "STORNIRAN V CELOTI" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.StorniranDelno, Naziv = "STORNIRAN DELNO" });
        _statusiObravnaveZZZS.Add(new StatusObravnaveZZZS() { StatusType = StatusObravnaveZZZSTypes.NaNovemNalogu, Naziv = "NA NOVEM NALOGU" });

        #endregion StatusObravnaveZZZS

        #region StatusObravnaveEVem

        // Each eVem status row holds its type, a display name, KoncniStatus and MozniPrehodi, a
        // text list of the numeric codes the status may move to. The codes used are SifraZZZS
        // values from the wage-compensation table built further down: 20, 30, 100, 200, 300, 301
        // and 302.
        Sifranti._statusiObravnaveeVem = new List<StatusObravnaveEVem>();


        // The first two rows are built with separate property assignments and the rest with object
        // initializers; the rows end up the same either way.
        StatusObravnaveEVem nov1 = new StatusObravnaveEVem();
        nov1.StatusType = StatusObravnaveEVemTypes.ZahtevekPrejetInCaka;
        nov1.Naziv = "Zahtevek prejet in čaka na prepis v nab.";
        nov1.KoncniStatus = false;
        // The concatenation yields the string "20, 30, 100, 200, 300, 301, 302". Codes are
        // separated by a comma and a space, so splitting on the comma alone leaves a leading space
        // on every code after the first, and each part needs a Trim before it is parsed as an
        // integer.
        nov1.MozniPrehodi = (20).ToString() + ", " + (30).ToString() + ", " + (100).ToString() + ", " + (200).ToString() + ", " + (300).ToString() + ", " + (301).ToString() + ", " + (302).ToString();
        Sifranti._statusiObravnaveeVem.Add(nov1);

        StatusObravnaveEVem nov2 = new StatusObravnaveEVem();
        nov2.StatusType = StatusObravnaveEVemTypes.ZahtevekVsebujeTehnicneNapake;
        nov2.Naziv = "Zahtevek vsebuje tehnične napake";
        // Here, and in the three closing statuses below, KoncniStatus = true is paired with an
        // empty MozniPrehodi; every non-final row lists at least one code.
        nov2.KoncniStatus = true;
        nov2.MozniPrehodi = "";
        Sifranti._statusiObravnaveeVem.Add(nov2);

        // Each later non-final row drops the codes that come before it. This row lacks 20 and 30,
        // the next one starts at 200, and ZahtevekVObravnaviPriReferentu keeps only 300, 301 and
        // 302, so the table lists only moves further along the chain.
        Sifranti._statusiObravnaveeVem.Add(new StatusObravnaveEVem { StatusType = StatusObravnaveEVemTypes.ZahtevekPrepisanVNabCakaKontr, Naziv = "Zahtevek prepisan v nab., čaka na kontr.", KoncniStatus = false, MozniPrehodi = (100).ToString() + ", " + (200).ToString() + ", " + (300).ToString() + ", " + (301).ToString() + ", " + (302).ToString() });
        Sifranti._statusiObravnaveeVem.Add(new StatusObravnaveEVem { StatusType = StatusObravnaveEVemTypes.ZahtevekCakaNaObravnavoPriRefer, Naziv = "ZAHTEVEK ČAKA NA OBRAVNAVO PRI REFER.", KoncniStatus = false, MozniPrehodi = (200).ToString() + ", " + (300).ToString() + ", " + (301).ToString() + ", " + (302).ToString() });
        Sifranti._statusiObravnaveeVem.Add(new StatusObravnaveEVem { StatusType = StatusObravnaveEVemTypes.ZahtevekVObravnaviPriReferentu, Naziv = "ZAHTEVEK V OBRAVNAVI PRI REFERENTU", KoncniStatus = false, MozniPrehodi = (300).ToString() + ", " + (301).ToString() + ", " + (302).ToString() });
        // Every non-final row above lists 300, 301 and 302, so each open status has a direct path
        // to any of these codes.
        Sifranti._statusiObravnaveeVem.Add(new StatusObravnaveEVem { StatusType = StatusObravnaveEVemTypes.ObravnavaZakljucenaZahtevekIzplacan, Naziv = "OBRAVNAVA ZAKLJUČENA-ZAHTEVEK IZPLAČAN", KoncniStatus = true, MozniPrehodi = ""});
        Sifranti._statusiObravnaveeVem.Add(new StatusObravnaveEVem { StatusType = StatusObravnaveEVemTypes.ObravnavaZakljucenaDelnoIzplaciloZAH, Naziv = "OBRAVNAVA ZAKLJUČENA-DELNO IZPLAČILO ZAH", KoncniStatus = true , MozniPrehodi=""});
        Sifranti._statusiObravnaveeVem.Add(new StatusObravnaveEVem { StatusType = StatusObravnaveEVemTypes.ObravnavaZakljucenaZahtevekZavrnjen, Naziv = "OBRAVNAVA ZAKLJUČENA-ZAHTEVEK ZAVRNJEN", KoncniStatus = true , MozniPrehodi=""});




        #endregion StatusObravnaveEVem

        #region Statusi nadomestila plac

        // Each wage-compensation status row joins a StatusVlogNAdomestilaPlacTypes value with a
        // numeric SifraZZZS, a short name and a longer description. The codes listed in the
        // MozniPrehodi strings above are the SifraZZZS values defined here.
        _statusiVlogNadomestilaPlac = new List<StatusVlogNadomestilaPlac>();
        // The first four rows all carry SifraZZZS = 0. A lookup by code 0 therefore matches four
        // rows, and a first-match search returns VDelu because it was added first; only nonzero
        // codes identify a single row.
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.VDelu, SifraZZZS = 0, Naziv = "V DELU", Opis = "Vloga je v delu in še ni bila poslana na registrski organ." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.Sestavljanje, SifraZZZS = 0, Naziv = "SESTAVLJANJE", Opis = "Vloga je bila vnešena v vrsto in čaka na obdelavo." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.Posiljanje, SifraZZZS = 0, Naziv = "POŠILJANJE", Opis = "Vloga je bila vnešena v vrsto in čaka na pošiljanje." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.Prejeto, SifraZZZS = 0, Naziv = "PREJETO", Opis = "Registrski organ je prejel vlogo." });
        // Codes are not added in numeric order: 302 and 300 come before 10, 20, 30, 100 and 200,
        // and 301 is added last, so a row has to be found by its code value rather than by its
        // position.
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.Zavrnjeno, SifraZZZS = 302, Naziv = "ZAVRNJENO", Opis = "Vloga je bila negativno rešena." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.Odobreno, SifraZZZS = 300, Naziv = "ODOBRENO", Opis = "Postopek je bil uspešno zaključen." });
        // Code 10 appears in none of the eVem MozniPrehodi strings; every other nonzero code in
        // this table appears in at least one.
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.PrepisVNabiralnik, SifraZZZS = 10, Naziv = "PREPIS V NABIRALNIK", Opis = "Zahtevek zapisan v tabelo paketov in čaka na prepis v nabiralnike." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.TehnicnaNapaka, SifraZZZS = 20, Naziv = "TEHNICNA NAPAKA", Opis = "Zahtevek vsebuje tehnične napake, obravnava zaključena." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.VsebinskaKontrola, SifraZZZS = 30, Naziv = "VSEBINSKA KONTROLA", Opis = "Zahtevek prepisan v nabiralnike in čaka na avtomatsko vsebinsko kontrolo." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.KontrolaReferent, SifraZZZS = 100, Naziv = "KONTROLA REFERENT", Opis = "Zahtevek čaka na obravnavo pri referentu." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.ObravnavaReferent, SifraZZZS = 200, Naziv = "OBRAVNAVA REFERENT", Opis = "Zahtevek v obravnavi pri referentu." });
        _statusiVlogNadomestilaPlac.Add(new StatusVlogNadomestilaPlac { StatusType = StatusVlogNAdomestilaPlacTypes.DelnoOdobreno, SifraZZZS = 301, Naziv = "DELNO ODOBRENO", Opis = "Vloga (zahtevek) je delno odobrena in delno izplačana." });


        #endregion Statusi nadomestila plac

        #region RazlogiZadrzanosti
        // Each absence reason stores two percentages, OdstotekZaPrvih90Dni and OdstotekNad90Dni,
        // and in every row the second is at least the first. For example, Bolezen rises from 80 to
        // 90, Izolacija from 90 to 100, and Nega stays at 80 for both.
        _razlogiZadrzanosti = new List<RazlogZadrzanosti>();
        // The enum is written with its full namespace because, inside Sifranti, the simple name
        // RazlogiZadrzanosti resolves to the static property of that name rather than to the enum;
        // the same holds for Fentevo.eVem.DruzinskiClani below. A name after new is looked up only
        // as a type, so new RazlogZadrzanosti or new PrispevekDelodajalca needs no qualification.
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.Bolezen, NazivZadrzanosti = "Bolezen", OdstotekZaPrvih90Dni = 80, OdstotekNad90Dni = 90 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.PoskodbaIzvenDela, NazivZadrzanosti = "Poškodba izven dela", OdstotekZaPrvih90Dni = 70, OdstotekNad90Dni = 80 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.PoklicnaBolezen, NazivZadrzanosti = "Poklicna bolezen", OdstotekZaPrvih90Dni = 100, OdstotekNad90Dni = 100 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.PoskodbaPriDelu, NazivZadrzanosti = "Poškodba pri delu", OdstotekZaPrvih90Dni = 100, OdstotekNad90Dni = 100 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.PoskodbaPoTretjiOsebiIzvenDela, NazivZadrzanosti = "Poškodba po tretji osebi izven dela", OdstotekZaPrvih90Dni = 70, OdstotekNad90Dni = 80 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.Nega, NazivZadrzanosti = "Nega", OdstotekZaPrvih90Dni = 80, OdstotekNad90Dni = 80 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.Transplantacija, NazivZadrzanosti = "Transplantacija", OdstotekZaPrvih90Dni = 100, OdstotekNad90Dni = 100 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.Izolacija, NazivZadrzanosti = "Izolacija", OdstotekZaPrvih90Dni = 90, OdstotekNad90Dni = 100 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.Spremstvo, NazivZadrzanosti = "Spremstvo", OdstotekZaPrvih90Dni = 70, OdstotekNad90Dni = 80 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.UsposabljenjeZaRehabilitacijoOtroka, NazivZadrzanosti = "Usposabljanje za rehabilitacijo otroka", OdstotekZaPrvih90Dni = 80, OdstotekNad90Dni = 80 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.PoskodbaNastalaPriAktivnostihIz18ClenaZakona, NazivZadrzanosti = "Poškodba, nastala pri aktivnostih iz 18. člena zakona", OdstotekZaPrvih90Dni = 100, OdstotekNad90Dni = 100 });
        _razlogiZadrzanosti.Add(new RazlogZadrzanosti() { TipRazloga = Fentevo.eVem.RazlogiZadrzanosti.DarovanjeKrvi, NazivZadrzanosti = "Darovanje krvi", OdstotekZaPrvih90Dni = 100, OdstotekNad90Dni = 100 });

        #endregion RazlogiZadrzanosti

        #region Vrste prilog
        // Each attachment kind links its SifrePrilog value to a numeric Sifra_eVem and marks
        // whether it belongs to a Zahtevek, an Obracun or both. It also caps the attachment's size
        // in bytes, and every limit is a multiple of 1024: 153600 = 150 × 1024, 307200 = 300 ×
        // 1024, 768000 = 750 × 1024, 1536000 = 1500 × 1024 and 2304000 = 2250 × 1024.
        _vrstePrilog = new List<VrstaPriloge>();
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.BolniskiList, Sifra_eVem = 1812, Naziv = "Bolniški list", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 153600 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.PotrdiloKrvodajalstva, Sifra_eVem = 1813, Naziv = "Potrdilo o krvodajalstvu", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 153600 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.eKarticaKonto, Sifra_eVem = 1814, Naziv = "e-kartica konto 45", TipPriloge = TipiPrilogObravnave.Zahtevek, MaxSizeBytes = 768000 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.iREK, Sifra_eVem = 1815, Naziv = "iREK", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 153600 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.SkupniREK, Sifra_eVem = 1816, Naziv = "Skupni REK", TipPriloge = TipiPrilogObravnave.Zahtevek, MaxSizeBytes = 307200 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.PlacilnaListaZaDelavca, Sifra_eVem = 1817, Naziv = "Plačilna lista za delavca", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 307200 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.PogodbaODelu, Sifra_eVem = 1818, Naziv = "Pogodba o delu", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 1536000 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.OdlocbaDohodnine, Sifra_eVem = 1819, Naziv = "Odločba dohodnine", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 307200 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.IzjavaoPobotu, Sifra_eVem = 1820, Naziv = "Izjava o pobotu", TipPriloge = TipiPrilogObravnave.Zahtevek, MaxSizeBytes = 153600 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.DokaziloIzplaciluPlace, Sifra_eVem = 1821, Naziv = "Dokazilo o izplačilu plače delavcu", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 768000 });
        // Sifra_eVem values are neither contiguous nor in list order: 1822 is skipped between 1821
        // and 1823, 1827 comes next, and 1822 is added last for Drugo, so matching must use the
        // value itself.
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.SodbaSodisca, Sifra_eVem = 1823, Naziv = "Sodba sodišča", TipPriloge = TipiPrilogObravnave.Obracun, MaxSizeBytes = 2304000 });
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.LetniDelovniKoledar, Sifra_eVem = 1827, Naziv = "Letni delovni koledar", TipPriloge = TipiPrilogObravnave.Zahtevek, MaxSizeBytes = 307200 });
        // Drugo is the only kind marked ZahtevekInObracun, so a filter that tests for Zahtevek or
        // Obracun alone will not return it unless the filter also accepts that value.
        _vrstePrilog.Add(new VrstaPriloge { Sifra = SifrePrilog.Drugo, Sifra_eVem = 1822, Naziv = "Drugo", TipPriloge = TipiPrilogObravnave.ZahtevekInObracun, MaxSizeBytes = 1536000 });


        #endregion Vrste prilog

        #region Prispevki delodajalcev
        // All five base contribution rows share one start date and have DateTime.MinValue as their
        // end date. Their rates add up to 8.85 + 6.56 + 0.06 + 0.10 + 0.53 = 16.10 percent. The
        // rates are decimal literals, so sums like this stay exact to the hundredth.
        _prispevekDelodajalca = new List<PrispevekDelodajalca>();

            _prispevekDelodajalca.Add(new PrispevekDelodajalca { Sifra = PrispevkiDelodajalca.PrispevkiDelodajalcaPIZ, Naziv = "Prispevki delodajalca za PIZ", Odstotek = 8.85m, DatumOd = new DateTime(2005, 1, 1), DatumDo = DateTime.MinValue });
            _prispevekDelodajalca.Add(new PrispevekDelodajalca { Sifra = PrispevkiDelodajalca.PrispevkiDelodajalcaZZ, Naziv = "Prispevki delodajalca za ZZ", Odstotek = 6.56m, DatumOd = new DateTime(2005, 1, 1), DatumDo = DateTime.MinValue });
            _prispevekDelodajalca.Add(new PrispevekDelodajalca { Sifra = PrispevkiDelodajalca.PrispevkiDelodajalcaZAP, Naziv = "Prispevki delodajalca za ZAP", Odstotek = 0.06m, DatumOd = new DateTime(2005, 1, 1), DatumDo = DateTime.MinValue });
            _prispevekDelodajalca.Add(new PrispevekDelodajalca { Sifra = PrispevkiDelodajalca.PrispevkiDelodajalcaZaStarsevskoVarstvo, Naziv = "Prispevki delodajalca za starševsko varstvo", Odstotek = 0.10m, DatumOd = new DateTime(2005, 1, 1), DatumDo = DateTime.MinValue });
            _prispevekDelodajalca.Add(new PrispevekDelodajalca { Sifra = PrispevkiDelodajalca.PrispevkiDelodajalcaZaPoskodbePriDelu, Naziv = "Prispevki delodajalca za poškodbe pri delu", Odstotek = 0.53m, DatumOd = new DateTime(2005, 1, 1), DatumDo = DateTime.MinValue });



        #endregion Prispevki delodajalcev

        #region Posebnosti prispevkov delodajalca
        // Each special case points to the base contribution it belongs to through Prispevek and
        // carries its own Odstotek and validity span, separate from the base row's rate and span.
        _prispevekDelodajalcaPosebnost = new List<PrispevekDelodajalcaPosebnost>();
            // The two partial PIZ reliefs hold fixed fractions of the 8.85 base rate: 8.85 × 0.30
            // = 2.655 and 8.85 × 0.50 = 4.425. These two rows are the only ones in this table with
            // a real DatumDo instead of DateTime.MinValue.
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.DelnaOprostitevPlacilaPrispevkovPIZ_30, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaPIZ, Naziv = "Delna oprostitev plačila prispevkov za PIZ - 30%", DatumOd = new DateTime(2013, 7, 1), DatumDo = new DateTime(2015, 12, 31), Odstotek = 2.655M });
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.DelnaOprostitevPlacilaPrispevkovPIZ_50, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaPIZ, Naziv = "Delna oprostitev plačila prispevkov za PIZ - 50%", DatumOd = new DateTime(2013, 7, 1), DatumDo = new DateTime(2015, 12, 31), Odstotek = 4.425M });
            // The two ZAP rows share a start date and differ only in code, name and Odstotek (0
            // and 0.3); the 0.3 value is higher than the 0.06 base ZAP rate above.
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.PosebnaPrispevnaStopnjaZAP_0, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaZAP, Naziv = "Posebna prispevna stopnja za  ZAP - 0,00", DatumOd = new DateTime(2013, 4, 12), DatumDo = DateTime.MinValue, Odstotek = 0M });
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.PosebnaPrispevnaStopnjaZAP_03, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaZAP, Naziv = "Posebna prispevna stopnja za  ZAP - 0,3", DatumOd = new DateTime(2013, 4, 12), DatumDo = DateTime.MinValue, Odstotek = 0.3M });
            // The full exemption is split into five rows, _7 to _11, one for each base
            // contribution in the table above, and each has Odstotek 0. All five share the same
            // Naziv, so Naziv alone cannot tell them apart, while Sifra or Prispevek can.
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.OprostitevPlacilaVsehPrispevkov_7, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaPIZ, Naziv = "Oprostitev plačila vseh prispevkov", DatumOd = new DateTime(2013, 1, 11), DatumDo = DateTime.MinValue, Odstotek = 0M });
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.OprostitevPlacilaVsehPrispevkov_8, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaZZ, Naziv = "Oprostitev plačila vseh prispevkov", DatumOd = new DateTime(2013, 1, 11), DatumDo = DateTime.MinValue, Odstotek = 0M });
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.OprostitevPlacilaVsehPrispevkov_9, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaZAP, Naziv = "Oprostitev plačila vseh prispevkov", DatumOd = new DateTime(2013, 1, 11), DatumDo = DateTime.MinValue, Odstotek = 0M });
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.OprostitevPlacilaVsehPrispevkov_10, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaZaStarsevskoVarstvo, Naziv = "Oprostitev plačila vseh prispevkov", DatumOd = new DateTime(2013, 1, 11), DatumDo = DateTime.MinValue, Odstotek = 0M });
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.OprostitevPlacilaVsehPrispevkov_11, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaZaPoskodbePriDelu, Naziv = "Oprostitev plačila vseh prispevkov", DatumOd = new DateTime(2013, 1, 11), DatumDo = DateTime.MinValue, Odstotek = 0M });
            // This row's Odstotek of 8.85 equals the full base PIZ rate; the other PIZ special
            // cases hold 2.655, 4.425 or 0.
            _prispevekDelodajalcaPosebnost.Add(new PrispevekDelodajalcaPosebnost { Sifra = PosebnostiPrispevkovDelodajalca.InvalidskoPodjetjeAliInvalidNadKvoto, Prispevek = PrispevkiDelodajalca.PrispevkiDelodajalcaPIZ, Naziv = "Invalidsko podjetje ali invalid nad kvoto", DatumOd = new DateTime(2005, 1, 1), DatumDo = DateTime.MinValue, Odstotek = 8.85M });


        #endregion Posebnosti prispevkov delodajalca

        #region ClaniDruzine
        // Each family-member row carries both an enum value in Sifra and a separate numeric Id
        // (11, 12 or 13). The two are set independently here, so going from an Id to the enum
        // value, or back, means searching this table.
        _DruzinskiClani = new List<DruzinskiClan>();
        _DruzinskiClani.Add(new DruzinskiClan { Sifra = Fentevo.eVem.DruzinskiClani.Partner, Id=11, Naziv = "PARTNER" });
        _DruzinskiClani.Add(new DruzinskiClan { Sifra = Fentevo.eVem.DruzinskiClani.Otrok, Id=12, Naziv = "OTROK" });
        _DruzinskiClani.Add(new DruzinskiClan { Sifra = Fentevo.eVem.DruzinskiClani.Drugo, Id=13, Naziv = "DRUGO" });

        #endregion ClaniDruzine

        #region BenificaranaDoba
        // Each row pairs a BeneficiranaDoba value with a number in the lower-case field odstotek
        // and a start date in Od; no row sets an end date. The row type and property are spelled
        // BenificaranaDoba while the enum is BeneficiranaDoba, so the two names do not collide
        // inside this class.
        _BenificaranaDoba = new List<BenificaranaDoba>();
        // The values rise with each enum step, 420, 625, 840, 1055 and 1260, increasing by 205,
        // 215, 215 and 205. The Ne row added last holds 0.
        _BenificaranaDoba.Add(new BenificaranaDoba { Doba = BeneficiranaDoba.Od12Na14, odstotek = 420, Od= new DateTime(2005,1,1) });
        _BenificaranaDoba.Add(new BenificaranaDoba { Doba = BeneficiranaDoba.Od12Na15, odstotek = 625, Od = new DateTime(2005, 1, 1) });
        _BenificaranaDoba.Add(new BenificaranaDoba { Doba = BeneficiranaDoba.Od12Na16, odstotek = 840, Od = new DateTime(2005, 1, 1) });
        _BenificaranaDoba.Add(new BenificaranaDoba { Doba = BeneficiranaDoba.Od12Na17, odstotek = 1055, Od = new DateTime(2005, 1, 1) });
        _BenificaranaDoba.Add(new BenificaranaDoba { Doba = BeneficiranaDoba.Od12Na18, odstotek = 1260, Od = new DateTime(2005, 1, 1) });
        _BenificaranaDoba.Add(new BenificaranaDoba { Doba = BeneficiranaDoba.Ne, odstotek = 0, Od = new DateTime(2005, 1, 1) });

        #endregion BenificaranaDoba
        }

        /// <summary>
        /// Each table lives in a private static field and is exposed by a get-only property. The
        /// property stops callers from replacing the field, but it returns the same List object, so
        /// an Add, Remove or Clear by any caller changes that table for every other user in the
        /// process.
        /// </summary>
        private static List<eBolParameter> _parameters;
        /// <summary>
        /// List&lt;T&gt; allows many readers at once only while no thread modifies it, and nothing
        /// in this class takes a lock.
        /// </summary>
        public static List<eBolParameter> Parameters { get { return _parameters; } }

        private static List<ZZZSIzpostava> _zZZSIzpostave;
        public static List<ZZZSIzpostava> ZZZSIzpostave { get { return _zZZSIzpostave; } }

        private static List<StatusObravnaveEVem> _statusiObravnaveeVem;
        public static List<StatusObravnaveEVem> StatusiObravnaveeVem { get { return _statusiObravnaveeVem; } }

        private static List<StatusObravnaveZZZS> _statusiObravnaveZZZS;
        /// <summary>
        /// The property is named StatusiObravnaveZZZ while its field is _statusiObravnaveZZZS;
        /// callers reach the ZZZS statuses through the property name.
        /// </summary>
        public static List<StatusObravnaveZZZS> StatusiObravnaveZZZ { get { return _statusiObravnaveZZZS; } }

        private static List<StatusVlogNadomestilaPlac> _statusiVlogNadomestilaPlac;
        /// <summary>
        /// The SifraZZZS codes in this table are the values the eVem MozniPrehodi strings refer to,
        /// so changing a code here without changing the matching string breaks that link.
        /// </summary>
        public static List<StatusVlogNadomestilaPlac> StatusiVlogNadomestilaPlac { get { return _statusiVlogNadomestilaPlac; } }

        private static List<RazlogZadrzanosti> _razlogiZadrzanosti;
        public static List<RazlogZadrzanosti> RazlogiZadrzanosti { get { return _razlogiZadrzanosti; } }

        /// <summary>
        /// The attachment field is declared apart from its property, which sits two lines below
        /// next to the contribution property; the two are paired only by name, and the order of
        /// these declarations has no effect.
        /// </summary>
        private static List<VrstaPriloge> _vrstePrilog;

        private static List<PrispevekDelodajalca> _prispevekDelodajalca;
        public static List<VrstaPriloge> VrstePrilog { get { return _vrstePrilog; } }
        public static List<PrispevekDelodajalca> PrispevekDelodajalca { get { return _prispevekDelodajalca; } }

        private static List<PrispevekDelodajalcaPosebnost> _prispevekDelodajalcaPosebnost;
        /// <summary>
        /// Special-case rows refer to base rows only by their PrispevkiDelodajalca value, so the
        /// two tables line up only while every Prispevek used there has a matching Sifra in
        /// PrispevekDelodajalca.
        /// </summary>
        public static List<PrispevekDelodajalcaPosebnost> PrispevekDelodajalcaPosebnost { get { return _prispevekDelodajalcaPosebnost; } }

        private static List<DruzinskiClan> _DruzinskiClani;
        /// <summary>
        /// Because this property exists, the enum Fentevo.eVem.DruzinskiClani has to be written
        /// with its namespace inside this class.
        /// </summary>
        public static List<DruzinskiClan> DruzinskiClani { get { return _DruzinskiClani; } }

        private static List<BenificaranaDoba> _BenificaranaDoba;
        /// <summary>
        /// The property shares the row type's name; where a type is expected, as after new, the
        /// name still resolves to the type, so the constructor's new BenificaranaDoba calls are
        /// unaffected.
        /// </summary>
        public static List<BenificaranaDoba> BenificaranaDoba { get { return _BenificaranaDoba; } }

    }
}
