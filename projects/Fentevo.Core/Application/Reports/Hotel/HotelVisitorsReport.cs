/*
 * Builds a PDF list of guests for a period from HotelReportsRepository data, in one of two layouts
 * chosen by filters.IsHotelKitReport. The standard layout is a ten-column landscape table with
 * notes; the kit layout is a seven-column portrait table with company and combined date-time
 * columns. GenerateReport sets up the worksheet, registers a named cell style and writes the
 * inherited header and footer. It then calls CreateDataHeader and AddData, which both branch on
 * the same flag and advance the shared currentWsRow and coloffset fields. Column widths are fixed
 * as fractions of the printable width, and any caught exception is logged and turns the result
 * into null.
 */
namespace Fentevo.Application.Reports.Hotel;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using GemBox.Spreadsheet;

public class HotelVisitorsReport : ReportBase
{
    private string reportName;
    private string reportHeaderTitle;
    private IMessageLog log = MessageLogFactory.GetMessageLogger();
    private bool isPDF;
    private double maxTableWidth;
    private const int TITLE_FONT_SIZE = 320;
    /// <summary>
    /// Font size in twentieths of a point, so 180 gives the 9 pt size named in the
    /// AlignTopFont9WrapText style.
    /// </summary>
    private const int REPORT_DATA_FONT_SIZE = 180;

    /// <summary>
    /// These defaults describe the ten-column layout; GenerateReport replaces both for the kit
    /// layout, and the width loop reads numberOfColumns entries from columnPercentage, so the two
    /// must stay the same length.
    /// </summary>
    private int numberOfColumns = 10;
    /// <summary>
    /// Ten equal shares sum to 1.0, so the columns exactly fill maxTableWidth; at 25 cm each column
    /// is 2.5 cm.
    /// </summary>
    private double[] columnPercentage = new double[] { 0.10, 0.10, 0.10, 0.10, 0.10, 0.10, 0.10, 0.10, 0.10, 0.10 };
    private int currentWsRow = 0;
    private int coloffset;

    public HotelVisitorsReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

    public string GenerateReport(HotelReportFilters filters)
    {
        string filename = string.Empty;
        // Both bounds are cut to midnight before being passed to CreateHeader and AddData; an
        // unset date throws InvalidOperationException here, before the try block, so it reaches
        // the caller instead of producing null.
        DateTime dateFrom = filters.DateFrom.Value.Date;
        DateTime dateTo = filters.DateTo.Value.Date;
        reportName = "HotelVisitorsReport";
        reportHeaderTitle = TranslationManager.Translate("hotel_guest_reports", "Guest reports", reportLang);

        Log(Message.InformationOccured, reportName, "Generate start");

        try
        {
            workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
            workSheet.PrintOptions.PrintGridlines = false;
            // Landscape is the default for the wide ten-column table; only the kit branch switches
            // back to portrait.
            workSheet.PrintOptions.Portrait = false;
            workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
            workSheet.Name = this.reportName;

            // The kit layout swaps in seven widths that also sum to 1.00 (0.13 + 0.14 + 0.10 +
            // 0.16 + 0.15 + 0.16 + 0.16) together with portrait orientation.
            if (filters.IsHotelKitReport)
            {
                columnPercentage = new double[] { 0.13, 0.14, 0.10, 0.16, 0.15, 0.16, 0.16 };
                numberOfColumns = 7;
                workSheet.PrintOptions.Portrait = true;
            }

            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = reportHeaderTitle;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Manager] = CodeksConfigManager.CompanyName;

            // The style is registered on the document by name, and AddData refers to it by the
            // same string, so the two spellings must stay identical.
            Style style = spreadsheetDoc.Styles.Add("AlignTopFont9WrapText");
            style.Font.Size = HotelVisitorsReport.REPORT_DATA_FONT_SIZE;
            style.VerticalAlignment = VerticalAlignmentStyle.Top;
            style.WrapText = true;

            // Printable width is the page width minus the right margin, converted from inches to
            // centimetres for SetWidth; it is read after the orientation has been chosen.
            maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Centimeter);
            this.isPDF = true;

            this.workSheet.Cells.Style.Font.Name = "Arial";
            CreateHeader(dateFrom, dateTo);
            CreateFooter();
            CreateDataHeader(workSheet, filters);
            AddData(workSheet, dateFrom, dateTo, filters);

            if (isPDF)
            {
                for (int i = 0; i < this.numberOfColumns; i++)
                {
                    // AutoFit is followed by SetWidth, so only the fixed fraction of the printable
                    // width remains in effect.
                    this.workSheet.Columns[i].AutoFit();
                    this.workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);
                }
            }

            // The name joins the report name, year, unpadded month and a UTC millisecond stamp, so
            // two runs in the same month get different files.
            filename = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + ".pdf";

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

    public void CreateDataHeader(ExcelWorksheet worksheet, HotelReportFilters filters)
    {
        coloffset = 0;
        // Each branch writes headings in the same order as the matching branch of AddData; first
        // and last name swap positions between the two layouts.
        if (filters.IsHotelKitReport)
        {
            base.WriteData(TranslationManager.Translate("hotel_guest_type", "Guest type", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("mm_lastname", "Lastname", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("mm_name", "Firstname", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("mm_company", "Company", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("mm_room", "Room", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("am_fd_arrival", "Arrival", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("am_fd_leave", "Leave", reportLang), currentWsRow, coloffset++);
        }
        else
        {
            base.WriteData(TranslationManager.Translate("hotel_guest_type", "Guest type", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("mm_name", "Firstname", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("mm_lastname", "Lastname", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("hotel_reservation_name", "Reservation name", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("mm_room", "Room", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("lunch_date_from", "Date from", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("hotel_date_to", "Date to", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("lunch_time_from", "Time from", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("lunch_time_to", "Time to", reportLang), currentWsRow, coloffset++);
            base.WriteData(TranslationManager.Translate("am_permit_notes", "Notes", reportLang), currentWsRow, coloffset++);
        }

        // A thin black bottom border under the heading row sets it apart from the dotted lines
        // between data rows.
        this.workSheet.Rows[this.currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
        this.currentWsRow++;
    }

    public void AddData(ExcelWorksheet worksheet, DateTime dateFrom, DateTime dateTo, HotelReportFilters filters)
    {
        // Maps the numeric GuestStatus from the repository to translated labels; a status outside
        // 0 to 2 throws KeyNotFoundException, which GenerateReport catches before returning null.
        Dictionary<int, string> guestStatus = new Dictionary<int, string>()
        {
            { 0, TranslationManager.Translate("csg_partners_active", "Active", reportLang) },
            { 1, TranslationManager.Translate("hotel_room_arriving", "Arriving", reportLang) },
            { 2, TranslationManager.Translate("hotel_room_leaving", "Leaving", reportLang) }
        };

        // Rows are written in the order the repository returns them, with no sorting here; an
        // empty list leaves only the heading row.
        List<ReportDisplayData> reportData = HotelReportsRepository.GetActiveAndReservationGuestDataForPeriod(filters);
        foreach (ReportDisplayData rd in reportData)
        {
            coloffset = 0;

            if (filters.IsHotelKitReport)
            {
                base.WriteData(guestStatus[rd.GuestStatus], currentWsRow, coloffset++);
                base.WriteData(rd.Lastname, currentWsRow, coloffset++);
                base.WriteData(rd.Firstname, currentWsRow, coloffset++);
                base.WriteData(rd.Company, currentWsRow, coloffset++);
                base.WriteData(rd.RoomName, currentWsRow, coloffset++);
                // Kit rows keep the default style and put the day, month, two-digit year and
                // hours:minutes into one cell for arrival and for leave.
                base.WriteData(rd.TimeIn.ToString("dd.MM.yy HH:mm"), currentWsRow, coloffset++);
                // coloffset is reset at the start of every row, so leaving out the increment on
                // the last column changes nothing.
                base.WriteData(rd.TimeOut.ToString("dd.MM.yy HH:mm"), currentWsRow, coloffset);
            }
            else
            {
                // Every cell in the standard layout uses the named 9 pt, top-aligned, wrapping
                // style, so long notes wrap inside their 10% column and the other cells in the row
                // stay aligned to the top.
                base.WriteData(guestStatus[rd.GuestStatus], currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.Firstname, currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.Lastname, currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.ReservationName, currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.RoomName, currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.TimeIn.ToString("dd.MM.yyyy"), currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.TimeOut.ToString("dd.MM.yyyy"), currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.TimeIn.ToString("HH:mm"), currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.TimeOut.ToString("HH:mm"), currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");
                base.WriteData(rd.Comment, currentWsRow, coloffset++, 0, "AlignTopFont9WrapText");

            }

            // A dotted bottom border is drawn under each data row as a lighter separator than the
            // thin line under the headings.
            this.workSheet.Rows[this.currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Dotted);

            this.currentWsRow++;
        }
    }
}
