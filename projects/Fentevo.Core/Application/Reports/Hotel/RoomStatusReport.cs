/*
 * Builds a PDF, fitted to one page width, that lists every hotel room by name with its status for
 * one day, using ReportBase's worksheet and writing helpers. The statuses for the day are read
 * once into a dictionary keyed by room id. Each room from HotelRoomRepository is then looked up in
 * it, and rooms without an entry show as Available. Failures are logged and make Generate return
 * null.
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
/// PDF report with one row for each hotel room and its status on the filter's first day (today
/// when none is given), as HotelReportsRepository.GetHotelRoomStatusForDay works it out.
/// </summary>
public class RoomStatusReport : ReportBase
{
    private const string reportName = "RoomStatusReport";
    private int currentWsRow = 0;

    public RoomStatusReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

    /// <summary>
    /// Returns the file name, or null when the report could not be built.
    /// </summary>
    public string Generate(HotelReportFilters filters)
    {
        string filename = string.Empty;
        // Without DateFrom the current time is used, time of day included; DateTo is never read.
        DateTime day = filters.DateFrom ?? DateTime.Now;
        Log(Message.InformationOccured, reportName, "Generate start");
        try
        {
            workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
            workSheet.PrintOptions.PrintGridlines = false;
            workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("hotel_room_status", "Room status", reportLang);
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Manager] = CodeksConfigManager.CompanyName;
            double maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Centimeter);
            workSheet.Cells.Style.Font.Name = "Arial";

            // The header shows the single day as both ends of the period.
            CreateHeader(day, day);
            CreateFooter();
            WriteData(TranslationManager.Translate("mm_room", "Room", reportLang), currentWsRow, 0);
            WriteData(TranslationManager.Translate("mm_status", "Status", reportLang), currentWsRow, 1);
            workSheet.Rows[currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
            currentWsRow++;

            // When several statuses come back for one room, only the first of its group is kept,
            // so ToDictionary never meets a duplicate key.
            Dictionary<int, HotelRoomStatus> statuses = HotelReportsRepository.GetHotelRoomStatusForDay(day)
                .GroupBy(s => s.HotelRoomId).ToDictionary(g => g.Key, g => g.First().CurrentRoomStatus);
            // Rooms are listed in order of name using the default string comparison.
            foreach (HotelRoom room in HotelRoomRepository.GetAllHotelRooms().OrderBy(r => r.Name))
            {
                // Rooms missing from the dictionary show as Available.
                HotelRoomStatus status = statuses.TryGetValue(room.Id, out HotelRoomStatus s) ? s : HotelRoomStatus.Available;
                WriteData(room.Name, currentWsRow, 0);
                // The status text comes from a key built from the status name. For example, a
                // status named Occupied looks up "hotel_status_occupied" and falls back to
                // "Occupied" itself.
                WriteData(TranslationManager.Translate("hotel_status_" + status.DeclaredName().ToLowerInvariant(), status.DeclaredName(), reportLang), currentWsRow, 1);
                currentWsRow++;
            }

            // The two columns split the printable width evenly.
            workSheet.Columns[0].SetWidth(maxTableWidth * 0.5, LengthUnit.Centimeter);
            workSheet.Columns[1].SetWidth(maxTableWidth * 0.5, LengthUnit.Centimeter);

            // The name joins the report name, year, month, UTC milliseconds and the .pdf
            // extension.
            filename = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.pdf";
            try
            {
                Save(filename, FileFormat.PDF);
                Log(Message.InformationOccured, reportName, "Generation successfully finished");
            }
            catch (Exception e)
            {
                // A save failure is logged separately and also yields null.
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
