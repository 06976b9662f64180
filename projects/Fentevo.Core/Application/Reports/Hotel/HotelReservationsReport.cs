/*
 * Builds a PDF listing the reservations between two dates with GemBox.Spreadsheet through
 * ReportBase. It sets up one worksheet and writes a translated header row. It then writes one row
 * per reservation from HotelReservationRepository, sizes the columns as shares of the printable
 * width and saves. currentWsRow is the row cursor shared by every write and is advanced after each
 * row. Any failure, including one while saving, is logged and turns into a null result.
 */
namespace Fentevo.Application.Reports.Hotel;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;

/// <summary>
/// PDF report with one row for each reservation in the period: name, guest type, arrival and
/// departure, and the numbers of rooms, adults and children (the rows the hotel report page shows
/// for reservations).
/// </summary>
public class HotelReservationsReport : ReportBase
{
    private const string reportName = "HotelReservationsReport";
    private const int numberOfColumns = 7;
    /// <summary>
    /// Width share of each of the seven columns by index: name, guest type, the two times, then the
    /// three counts.
    /// </summary>
    private readonly double[] columnPercentage = new double[] { 0.30, 0.16, 0.16, 0.16, 0.08, 0.08, 0.08 };
    /// <summary>
    /// The row the next WriteData goes to; it starts at 0 and only grows.
    /// </summary>
    private int currentWsRow = 0;

    public HotelReservationsReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

    /// <summary>
    /// Returns the file name, or null when the report could not be built; DateFrom and DateTo
    /// must be set.
    /// </summary>
    public string GenerateReport(HotelReportFilters filters)
    {
        string filename = string.Empty;
        string title = TranslationManager.Translate("hotel_reservations", "Reservations", reportLang);
        Log(Message.InformationOccured, reportName, "Generate start");
        try
        {
            workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
            workSheet.PrintOptions.PrintGridlines = false;
            workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = title;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Manager] = CodeksConfigManager.CompanyName;
            // Printable width in centimetres is the page width less the right margin, converted
            // from inches. An 8.27-inch page with a 0.7-inch right margin gives about 19.2 cm.
            double maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Centimeter);
            workSheet.Cells.Style.Font.Name = "Arial";

            // .Value throws when either date is missing; the outer catch then logs it and returns
            // null.
            CreateHeader(filters.DateFrom.Value, filters.DateTo.Value);
            CreateFooter();
            int column = 0;
            WriteData(TranslationManager.Translate("hotel_reservation_name", "Reservation name", reportLang), currentWsRow, column++);
            WriteData(TranslationManager.Translate("hotel_guest_type", "Guest type", reportLang), currentWsRow, column++);
            WriteData(TranslationManager.Translate("lunch_date_from", "Date from", reportLang), currentWsRow, column++);
            WriteData(TranslationManager.Translate("hotel_date_to", "Date to", reportLang), currentWsRow, column++);
            WriteData(TranslationManager.Translate("hotel_rooms", "Rooms", reportLang), currentWsRow, column++);
            WriteData(TranslationManager.Translate("hotel_adults", "Adults", reportLang), currentWsRow, column++);
            WriteData(TranslationManager.Translate("hotel_children", "Children", reportLang), currentWsRow, column++);
            // A thin black bottom border separates the header row from the data rows.
            workSheet.Rows[currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
            currentWsRow++;

            // The label order matches the GuestType values: 0 gives the individual label and 1
            // gives the agency label.
            List<string> guestTypes = new List<string> { TranslationManager.Translate("hotel_individual_guest", "Individual guest", reportLang), TranslationManager.Translate("hotel_agency_guest", "Agency guest", reportLang) };
            foreach (HotelReservation reservation in HotelReservationRepository.GetHotelReservations(filters.DateFrom.Value, filters.DateTo.Value))
            {
                column = 0;
                WriteData(reservation.Firstname, currentWsRow, column++);
                // GuestType is cast and used as a list index, so a value other than 0 or 1 throws
                // and the whole report returns null.
                WriteData(guestTypes[(int)reservation.GuestType], currentWsRow, column++);
                // Times print as day, month and four-digit year followed by 24-hour hours and
                // minutes.
                WriteData(reservation.TimeIn.ToString("dd.MM.yyyy HH:mm"), currentWsRow, column++);
                WriteData(reservation.TimeOut.ToString("dd.MM.yyyy HH:mm"), currentWsRow, column++);
                // The Rooms column holds the count of rooms on the reservation, not their names.
                WriteData(reservation.ReservedRooms.Count, currentWsRow, column++);
                WriteData(reservation.NumberOfAdults, currentWsRow, column++);
                WriteData(reservation.NumberOfChildren, currentWsRow, column++);
                currentWsRow++;
            }

            for (int i = 0; i < numberOfColumns; i++)
                workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);

            // The name joins the report name, the current year, the month without a leading zero
            // and the UTC milliseconds, so reports made in the same month get distinct names.
            filename = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.pdf";
            try
            {
                Save(filename, FileFormat.PDF);
                Log(Message.InformationOccured, reportName, "Generation successfully finished");
            }
            catch (Exception e)
            {
                // A save failure is logged with its own message and also gives null.
                Log(Message.ExceptionWarning, reportName, "Error saving report: " + e.Message, e);
                return null;
            }
        }
        catch (Exception e)
        {
            Log(Message.ExceptionWarning, reportName, e.Message, e);
            return null;
        }
        return filename;
    }
}
