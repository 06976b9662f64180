/*
 * Every member takes its value from SettingsRepository.UserDataColumns, so a number stored in the
 * InterfaceUsersDataTable setting can be cast straight to a column member.
 */
using Fentevo.Application.Repositories;

namespace Fentevo.Rest.Controllers
{
    /// <summary>
    /// The user data columns the users table shows, by the numbers the InterfaceUsersDataTable
    /// setting stores (SettingsRepository.UserDataColumns).
    /// </summary>
    public enum UserDataFields
    {
        UDF_LASTNAME = SettingsRepository.UserDataColumns.Lastname,
        UDF_FIRSTNAME = SettingsRepository.UserDataColumns.Firstname,
        UDF_DEPARTMENT = SettingsRepository.UserDataColumns.Department,
        UDF_DEPARTMENTGROUP = SettingsRepository.UserDataColumns.Group,
        UDF_CARD = SettingsRepository.UserDataColumns.Card,
        UDF_REGISTRATIONNUMBER = SettingsRepository.UserDataColumns.PersonalID,
        UDF_EMAIL = SettingsRepository.UserDataColumns.Email,
        /// <summary>
        /// UDF_TIMEATTENDANCE carries the number of the TAStartDate column.
        /// </summary>
        UDF_TIMEATTENDANCE = SettingsRepository.UserDataColumns.TAStartDate,
        /// <summary>
        /// UDF_PLANNEDLEAVE carries the number of the PIN column, so code that tests this member
        /// acts on the PIN column.
        /// </summary>
        UDF_PLANNEDLEAVE = SettingsRepository.UserDataColumns.PIN,
        UDF_USERNAME = SettingsRepository.UserDataColumns.Username,
        UDF_CALENDAR = SettingsRepository.UserDataColumns.Calendar,
        UDF_EXTERNALID = SettingsRepository.UserDataColumns.ExternalID,
        UDF_EXPORTID = SettingsRepository.UserDataColumns.ExportID,
        UDF_CUSTUM1 = SettingsRepository.UserDataColumns.CustomField1,
        UDF_CUSTUM2 = SettingsRepository.UserDataColumns.CustomField2,
        UDF_CUSTUM3 = SettingsRepository.UserDataColumns.CustomField3,
        /// <summary>
        /// UDF_CUSTUM4 is the vehicle registration plate column, not a fourth custom field.
        /// </summary>
        UDF_CUSTUM4 = SettingsRepository.UserDataColumns.VehicleRegistrationPlate,
    }
}
