/*
 * Export format choices numbered 0 to 11 and 13, where LargoSpecialUsersExport reuses
 * LargoExport's value 6.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public enum UserExportType
    {
        NormalExport = 0,
        ExportWithStimulation = 1,
        ExportOnlyHours = 2,
        ExportOnlyDays = 3,
        ExportOnlyHoursShort = 4,
        ExportOnlyHoursMinutes = 5,
        LargoExport = 6,
        BrabevoMonthlyDataExport = 7,
        BrabevoUsersExport = 8,
        BralelioMonthlyDataExport = 9,
        BralelioUsersExport = 10,
        DdvUserExport = 11,
        LargoSpecialUsersExport = LargoExport,
        /// <summary>
        /// No member has value 12, because LargoSpecialUsersExport aliases LargoExport instead of
        /// taking it.
        /// </summary>
        ZaldatecUsersExport = 13,
    }
}
