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
        _2FA = 11,
        CancelledBoletRiz = 12,
        DarovanjeKrviEBOL = 13,
        DRIVE_ROUTE_RECEIPT = 14,
        DrivePeriod = 15,
        EBOL77 = 16,
        EBOL90 = 17,
        eBolRiz = 18,
        EmployeeAbsence = 19,
        IZREDNI_EBOL_BOLNIŠKA_ZABORAVJENI = 20,
        IZREDNI_EBOL_ODSOTNOST_POPOLDANSKI_POLICE = 21,
        MFASecret = 22,
        PKWiU = 23,
        PotrdiloODarovanjuKrvi = 24,
        PotrdiloOZadrzanostiOdDela_Zeleno = 25,
        PotrdiloOZadrzanostiOdDelaCancellation = 26,
        PotrdiloOZadrzanostiOdDelaModro = 27,
        PotrdiloOZadrzanostiOdDelaZeleno = PotrdiloOZadrzanostiOdDela_Zeleno,
        PrekinitevDarovanjaEBOL = 28,
        Preklic = 29,
        RouteReceipt = 30,
        StornoPotrdilaODarovanjuKrvi = 31,
        StornoPotrdilaOZadrzanostiOdDela = 32,
        TimetableYearNote = 33,
        TOTP = 34,
        TwoFactorSecret = 35,
        Undefined = 36,
        Unknown = 37,
        UserDocumentTitleCompensation = 38,
        Yearly = 39,
    }
}
