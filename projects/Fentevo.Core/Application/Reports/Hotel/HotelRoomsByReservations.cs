/*
 * Builds a one-sheet PDF that lists every reserved room of every hotel reservation in a date
 * range. GenerateReport sets up the worksheet and document properties, calls the inherited header
 * and footer builders, then calls CreateDataHeader and AddData. CreateDataHeader and AddData share
 * the coloffset and currentWsRow fields, so data rows land directly below the heading row. Column
 * widths are then fixed as fractions of the printable width before the file is saved. On any
 * caught exception it logs and returns null; otherwise it returns the generated file name.
 */
namespace Fentevo.Application.Reports.Hotel;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;

public class HotelRoomsByReservations : ReportBase
{
    private string reportName;
    private string reportHeaderTitle;
    private IMessageLog log = MessageLogFactory.GetMessageLogger();
    private bool isPDF;
    private double maxTableWidth;
    private const int numberOfColumns = 7;
    /// <summary>
    /// Fractions of maxTableWidth for the seven columns, in heading order; with 20 cm available,
    /// column 0 gets 0.27 × 20 = 5.4 cm.
    /// </summary>
    private double[] columnPercentage = new double[] { 0.27, 0.27, 0.14, 0.10, 0.10, 0.10, 0.10 };
    /// <summary>
    /// Next worksheet row to write; it starts at 0 and is advanced by CreateDataHeader and by each
    /// data row, so the heading must be written before AddData runs.
    /// </summary>
    private int currentWsRow = 0;
    private int coloffset;

    public HotelRoomsByReservations(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

    public string GenerateReport(HotelReportFilters filters)
    {
        string filename = string.Empty;
        reportName = "HotelRoomsByReservationsReport";
        reportHeaderTitle = TranslationManager.Translate("hotel_rooms_by_reservations", "Rooms by reservations", reportLang);

        Log(Message.InformationOccured, reportName, "Generate start");

        try
        {
            workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
            workSheet.PrintOptions.PrintGridlines = false;
            workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
            workSheet.Name = this.reportName;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = reportHeaderTitle;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Manager] = CodeksConfigManager.CompanyName;
            // Printable width is the page width minus the right margin, converted from inches to
            // centimetres to match the unit SetWidth uses below.
            maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Centimeter);
            // isPDF is forced true here, so the column-width pass below always runs.
            this.isPDF = true;

            this.workSheet.Cells.Style.Font.Name = "Arial";
            // DateFrom and DateTo are read with .Value, so an unset date throws
            // InvalidOperationException, which the outer catch turns into a null result.
            CreateHeader(filters.DateFrom.Value, filters.DateTo.Value);
            CreateFooter();
            CreateDataHeader(workSheet);
            AddData(workSheet, filters);

            if (isPDF)
            {
                for (int i = 0; i < numberOfColumns; i++)
                {
                    this.workSheet.Columns[i].AutoFit();
                    // AutoFit is followed by SetWidth, so the final width is always the fixed
                    // fraction of the printable width, not the fitted one.
                    this.workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);
                }
            }

            // The name joins the report name, the current year, the unpadded month (a March run
            // gives 3, not 03) and a UTC millisecond stamp that separates files made in the same
            // month.
            filename = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.pdf";
            try
            {
                Save(filename, FileFormat.PDF);
                Log(Message.InformationOccured, reportName, "Generation successfully finished");
            }
            catch (Exception e)
            {
                // A save failure is logged and null is returned.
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

    public void CreateDataHeader(ExcelWorksheet worksheet)
    {
        coloffset = 0;
        base.WriteData(TranslationManager.Translate("mm_room", "Room", reportLang), currentWsRow, coloffset++);
        base.WriteData(TranslationManager.Translate("hotel_reservation_name", "Reservation name", reportLang), currentWsRow, coloffset++);
        base.WriteData(TranslationManager.Translate("hotel_guest_type", "Guest type", reportLang), currentWsRow, coloffset++);
        base.WriteData(TranslationManager.Translate("lunch_date_from", "Date from", reportLang), currentWsRow, coloffset++);
        base.WriteData(TranslationManager.Translate("hotel_date_to", "Date to", reportLang), currentWsRow, coloffset++);
        base.WriteData(TranslationManager.Translate("lunch_time_from", "From time", reportLang), currentWsRow, coloffset++);
        base.WriteData(TranslationManager.Translate("lunch_time_to", "To time", reportLang), currentWsRow, coloffset++);
        // A thin black bottom border across the whole heading row separates the headings from the
        // data.
        this.workSheet.Rows[this.currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
        this.currentWsRow++;
    }

    public void AddData(ExcelWorksheet worksheet, HotelReportFilters filters)
    {
        List<HotelReservation> reservations = HotelReservationRepository.GetHotelReservations(filters.DateFrom.Value, filters.DateTo.Value);
        // Rooms are loaded once and matched in memory by Id for each reserved room, instead of
        // being looked up per row.
        List<HotelRoom> rooms = HotelRoomRepository.GetAllHotelRooms();
        // Position matters: (int)GuestType picks entry 0 or 1, so any other value throws
        // ArgumentOutOfRangeException and the report comes back null.
        List<string> guestTypes = new List<string> { TranslationManager.Translate("hotel_individual_guest", "Individual guest", reportLang), TranslationManager.Translate("hotel_agency_guest", "Agency guest", reportLang) };

        foreach (HotelReservation reservation in reservations)
        {
            // One row is written per reserved room, so a reservation with three rooms yields three
            // rows that repeat its name, guest type and times.
            foreach (HotelReservationRoom hrr in reservation.ReservedRooms)
            {
                coloffset = 0;
                HotelRoom room = rooms.FirstOrDefault(ar => ar.Id == hrr.RoomId);
                // An unknown RoomId is shown as the translated error text instead of failing; this
                // lookup uses the Translate overload without reportLang.
                string roomName = room != null ? room.Name : TranslationManager.Translate("mm_error", "Error");
                base.WriteData(roomName, currentWsRow, coloffset++);
                base.WriteData(reservation.Firstname, currentWsRow, coloffset++);
                base.WriteData(guestTypes[(int)reservation.GuestType], currentWsRow, coloffset++);
                // Check-in and check-out are split into separate date columns followed by separate
                // time columns, matching the heading order.
                base.WriteData(reservation.TimeIn.ToString("dd.MM.yyyy"), currentWsRow, coloffset++);
                base.WriteData(reservation.TimeOut.ToString("dd.MM.yyyy"), currentWsRow, coloffset++);
                base.WriteData(reservation.TimeIn.ToString("HH:mm"), currentWsRow, coloffset++);
                base.WriteData(reservation.TimeOut.ToString("HH:mm"), currentWsRow, coloffset++);
                this.currentWsRow++;
            }
        }
    }
}
