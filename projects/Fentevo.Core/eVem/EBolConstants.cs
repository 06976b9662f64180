/*
 * Maps a sickness start date and absence reason to day limits that change at two fixed revision
 * points. It also lists which user document titles count as regular records and which count as
 * cancelling records. Every date comparison is strict, so a start date equal to a revision point
 * already falls under that revision. The methods share only the two revision fields and need no
 * call order.
 */
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.eVem
{
    public static class EBolConstants
    {
        private static readonly DateTime Revision1 = new DateTime(2022, 3, 1);
        private static readonly DateTime Revision2 = new DateTime(2024, 1, 1);

        /// <summary>
        /// Gets the effective revision date for decision eligibility check based on the bolezen start date
        /// </summary>
        /// <param name="date">The bolezen start date</param>
        /// <returns>The revision date to use for calculations</returns>
        public static DateTime GetRevisionDate(DateTime date)
        {
            // Before Revision1 the start date itself is returned; between the two revisions
            // Revision1 is returned; on or after Revision2 Revision2 is returned.
            return date < Revision1? date : date < Revision2? Revision1 : Revision2;
        }
        public static int GetExtendedDays1(DateTime date, RazlogiZadrzanosti reason, bool isRecidiv)
        {
            if (reason == RazlogiZadrzanosti.Bolezen ||
                reason == RazlogiZadrzanosti.PoskodbaIzvenDela ||
                reason == RazlogiZadrzanosti.PoskodbaPoTretjiOsebiIzvenDela)
            {
                // A recurrence gives no extended days for these three reasons. Otherwise a date
                // before Revision1 gives 30, one between the revisions gives 20, and one from
                // Revision2 on gives 30 again.
                if (isRecidiv)
                    return 0;
                else
                    return (date < Revision1)? 30 : (date < Revision2) ? 20 : 30;
            }
            else if (reason == RazlogiZadrzanosti.PoklicnaBolezen ||
                reason == RazlogiZadrzanosti.PoskodbaPriDelu)
            {
                return 30;
            }
            else
            {
                return 0;
            }
        }
        public static int GetExtendedDays1Break(DateTime date)
        {
            return 10;
        }
        public static int GetExtendedDays1Total(DateTime date)
        {
            // Only Revision1 matters here: 120 before it, 80 on or after it.
            return (date < Revision1) ? 120 : 80;
        }
        public static int GetExtendedDays2(DateTime date)
        {
            return 90;
        }

        public static List<UserDocumentTitle> RednieBolDocumentTypeIds = new List<UserDocumentTitle> {
            UserDocumentTitle.GreenSickLeaveDocument,
            UserDocumentTitle.BlueSickLeaveDocument,
            UserDocumentTitle.BloodDonationCertificate
        };
        public static List<UserDocumentTitle> StornoeBolDocumentTypeIds = new List<UserDocumentTitle> {
            UserDocumentTitle.EndOfSicknessDocument,
            UserDocumentTitle.BloodDonationCertificateCancelation
        };
    }
}
