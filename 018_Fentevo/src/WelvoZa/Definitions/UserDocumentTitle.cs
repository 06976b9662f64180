namespace Fentevo.WelvoZa.Definitions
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
        TotpUserSecret = 10
    }
}
