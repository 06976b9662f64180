/*
 * Plain lookup records for absence reasons, statuses, offices, attachment types, family members
 * and employer contributions, holding only auto-properties with no logic. Several pair an enum
 * property with a read-only integer code taken from the enum's underlying value, so that code
 * changes only by setting the enum. Others store their code directly.
 */
using System;

namespace Fentevo.eVem
{
	public class ZZZSIzpostava
	{
		public int Sifra { get; set; }
		public string Naziv { get; set; }
	}
    public class StatusObravnaveZZZS
    {
           public StatusObravnaveZZZSTypes StatusType { get; set; }

           /// <summary>
           /// Sifra has no setter; it always mirrors the underlying value of StatusType.
           /// </summary>
           public int Sifra { get => (int)StatusType; }
            public string Naziv { get; set; }
    }
    public class StatusObravnaveEVem
    {
        public StatusObravnaveEVemTypes StatusType { get; set; }
        public int Sifra { get => (int)StatusType; }
        public string Naziv { get; set; }
        public bool KoncniStatus { get; set; }
        public string MozniPrehodi { get; set; }
    }

    public class StatusVlogNadomestilaPlac
    {
        public StatusVlogNAdomestilaPlacTypes StatusType { get; set; }
        public int SifraEVem { get => (int)StatusType; }
        /// <summary>
        /// SifraZZZS is stored on its own, apart from SifraEVem, which follows StatusType; nothing
        /// in this class ties the two together.
        /// </summary>
        public int SifraZZZS { get; set; }
        public string Naziv { get; set; }
        public string Opis { get; set; }
    }

    public class ZZZSOEIzpostava
    {
        public ZZZSOEIzpostave Izpostava { get; set; }
        public int Sifra { get => (int)Izpostava; }
        public string Naziv { get; set; }
    }

    public class RazlogZadrzanosti
    {
        public RazlogiZadrzanosti TipRazloga { get; set; }

        public int SifraRazloga { get => (int)TipRazloga;  }

        public string NazivZadrzanosti { get; set; }

        /// <summary>
        /// Both percentage fields are whole numbers, one for the first 90 days of absence and one
        /// for the time beyond that.
        /// </summary>
        public int OdstotekZaPrvih90Dni { get; set; }

        public int OdstotekNad90Dni { get; set; }

    }

    public class VrstaPriloge
    {
        public SifrePrilog Sifra { get; set; }
        /// <summary>
        /// Sifra_eVem is kept separately from the Sifra enum rather than derived from it.
        /// </summary>
        public int Sifra_eVem { get; set; }
        public string Naziv { get; set; }
        public TipiPrilogObravnave TipPriloge { get; set; }
        public int MaxSizeBytes { get; set; }

    }

    public class DruzinskiClan
    {
        public DruzinskiClani Sifra { get; set; }
        public int Id { get; set; }
        public string Naziv { get; set; }
    }

    public class BenificaranaDoba
    {
        
        public BeneficiranaDoba Doba { get; set; }

        public string IzbiraPodaljsanja { get; set; }

        public int odstotek { get; set; }

        public DateTime Od { get; set; }
        public DateTime Do { get; set; }
        
    }
    public class PrispevekDelodajalca
    {
        public PrispevkiDelodajalca Sifra { get; set; }

        public string Naziv { get; set; }

        public decimal Odstotek { get; set; }
        /// <summary>
        /// DatumOd and DatumDo are plain DateTime values, and the rate is a decimal, so fractional
        /// percentages fit.
        /// </summary>
        public DateTime DatumOd { get; set; }
        public DateTime DatumDo { get; set; }
    }

    public class PrispevekDelodajalcaPosebnost
    {
        public PosebnostiPrispevkovDelodajalca Sifra { get; set; }
        public PrispevkiDelodajalca Prispevek { get; set; }
        public string Naziv { get; set; }

        public decimal Odstotek { get; set; }
        public DateTime DatumOd { get; set; }
        public DateTime DatumDo { get; set; }
    }

}
