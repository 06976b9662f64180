/*
 * Exposes read-only fields, a number, a ZZZSStevilka string, four dates and four typed values,
 * with validity checks and a settable user document id.
 */
using System;

namespace Fentevo.eVem.DTO
{
    public interface IPotrdiloOZadrzanostiOdDela
    {
        long StevilkaPotrdilaOZadrzanostiOdDela { get; }
        string ZZZSStevilka { get; }
        DateTime DateFirst { get; }
        DateTime DateStart { get; }
        DateTime DateEnd { get; }
        DateTime DateIssued { get; }
        PrviDanZadrzanosti PrviDanZadrzanosti { get; }
        CasZadrzanostiOdDela CasZadrzanostiOdDela { get; }
        RazlogZadrzanostiPotrdilo RazlogZadrzanosti { get; }
        PovezanaOsebaZadrzanost PovezanaOseba { get; }

        /// <summary>
        /// Validity overloads check with no date, at one date, or over a range.
        /// </summary>
        bool IsValid();
        bool IsValid(DateTime date);
        bool IsValid(DateTime dateFrom, DateTime dateTo);

        int GetUserDocumentId();
        void SetUserDocumentId(int userDocumentId);
    }
}
