/*
 * Numbers the kinds of document kept for a user, with many alias names; each alias shares the
 * number of an existing title.
 */
namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// The numbers are likely stored with documents, so add new titles at the end. TotpUserSecret
    /// holds a secret, not a printed document.
    /// </summary>
    public enum UserDocumentTitle
    {
        GreenSickLeaveDocument = 0,
        BlueSickLeaveDocument = 1,
        EndOfSicknessDocument = 2,
        Other= 3,
		UserDailyNote = 4,
        UserMonthlyNote = 5,
        UserYearlyNote = 6,
        UserHomeDriveReceipt = 7,
        BloodDonationCertificate = 8,
        BloodDonationCertificateCancelation = 9,
        TotpUserSecret = 10,
        _2FA = TotpUserSecret,
        /// <summary>
        /// The new numbers after TotpUserSecret equal each member's position in the list, so slots
        /// taken by aliases, such as 11 and 13 to 17, have no name.
        /// </summary>
        CancelledBoletRiz = 12,
        DarovanjeKrviEBOL = BloodDonationCertificate,
        DRIVE_ROUTE_RECEIPT = UserHomeDriveReceipt,
        DrivePeriod = UserHomeDriveReceipt,
        EBOL77 = BlueSickLeaveDocument,
        EBOL90 = GreenSickLeaveDocument,
        eBolRiz = 18,
        EmployeeAbsence = UserYearlyNote,
        IZREDNI_EBOL_BOLNIŠKA_ZABORAVJENI = 20,
        IZREDNI_EBOL_ODSOTNOST_POPOLDANSKI_POLICE = 21,
        MFASecret = TotpUserSecret,
        PKWiU = UserYearlyNote,
        PotrdiloODarovanjuKrvi = BloodDonationCertificate,
        PotrdiloOZadrzanostiOdDela_Zeleno = GreenSickLeaveDocument,
        /// <summary>
        /// This alias refers to StornoPotrdilaOZadrzanostiOdDela further down, which C# allows
        /// inside an enum, so its value is 32.
        /// </summary>
        PotrdiloOZadrzanostiOdDelaCancellation = StornoPotrdilaOZadrzanostiOdDela,
        PotrdiloOZadrzanostiOdDelaModro = BlueSickLeaveDocument,
        PotrdiloOZadrzanostiOdDelaZeleno = PotrdiloOZadrzanostiOdDela_Zeleno,
        PrekinitevDarovanjaEBOL = BloodDonationCertificateCancelation,
        Preklic = 29,
        RouteReceipt = UserHomeDriveReceipt,
        StornoPotrdilaODarovanjuKrvi = BloodDonationCertificateCancelation,
        StornoPotrdilaOZadrzanostiOdDela = 32,
        TimetableYearNote = UserYearlyNote,
        TOTP = TotpUserSecret,
        TwoFactorSecret = TotpUserSecret,
        /// <summary>
        /// Undefined is 36 and Unknown 37, so a default or zeroed value reads as
        /// GreenSickLeaveDocument, not as either of them.
        /// </summary>
        Undefined = 36,
        Unknown = 37,
        UserDocumentTitleCompensation = UserYearlyNote,
        Yearly = UserYearlyNote,
    }
}
