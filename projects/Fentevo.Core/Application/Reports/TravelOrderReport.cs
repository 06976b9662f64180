/*
 * Builds a printable one-sheet spreadsheet for a single travel order and saves it to a file whose
 * name is returned. The constructor registers named cell styles once; GenerateReport sets document
 * properties and print options, loads the order, then calls the section printers in a fixed
 * top-to-bottom order. All sections share two fields: _row, a cursor each printer advances past
 * the rows it writes, and _totalAmount, which allowances, mileage and expenses add to and the
 * granted advance subtracts from before the summary prints it. Every section lays its cells on a
 * 12-column grid through the merge, style and write helpers at the end.
 */
using GemBox.Spreadsheet;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Message = Fentevo.FentevoLib.Logger.Message;

namespace Fentevo.Application.Reports;

public class TravelOrderReport : ReportBase
{
    private const string REPORT_NAME = "TravelOrderReport";
    /// <summary>
    /// Currency label for amounts already held in the home currency: allowances, mileage, converted
    /// expense prices, the advance and the total.
    /// </summary>
    private const string HOME_CURRENCY = "EUR";

    /// <summary>
    /// Width of the layout grid; full-width category headers span this many columns, and
    /// GetLayoutColumnPercentages supplies one fraction per column.
    /// </summary>
    private const int ALL_COLUMNS_COUNT = 12;
    /// <summary>
    /// Colours are packed as red &lt;&lt; 16 | green &lt;&lt; 8 | blue and passed to
    /// SpreadsheetColor.FromArgb.
    /// </summary>
    private const int COLOR_HEADER_BACKGROUND = 0xf3 << 16 | 0xf6 << 8 | 0xfa;
    private const int COLOR_HEADER_TEXT = 0x00 << 16 | 0x28 << 8 | 0x36;
    private const int COLOR_HEADER_LINE = 0 << 16 | 0 << 8 | 0;
    private const int COLOR_FONT = 0 << 16 | 0 << 8 | 0;
    /// <summary>
    /// Row cursor shared by all Print* methods; GenerateReport resets it to 0 before the first
    /// section.
    /// </summary>
    private int _row;
    /// <summary>
    /// Running sum in the home currency, printed by PrintSummary; GenerateReport resets it on every
    /// call.
    /// </summary>
    private decimal _totalAmount;

    /// <summary>
    /// Style names used as keys into spreadsheetDoc.Styles; each must have been registered by
    /// AddStyles before SetStyle or PrintCategoryHeader looks it up.
    /// </summary>
    private static class Styles
    {
        public const string HeaderLargeFont = "HeaderLargeFont";
        public const string HeaderNormalFontAlignRight = "HeaderNormalFontAlignRight";
        public const string HeaderNormalFontAlignLeft = "HeaderNormalFontAlignLeft";
        public const string CategoryHeaderBoldFont = "CategoryHeaderBoldFont";
        public const string TableHeaderBoldFont = "TableHeaderBoldFont";
        public const string TableHeaderAmountBoldFont = "TableHeaderAmountBoldFont";
        public const string NormalFont = "NormalFont";
        public const string BoldFont = "BoldFont";
        public const string SignatureLine = "SignatureLine";
    }
    
    /// <summary>
    /// Styles are added here, once per instance, so every later lookup by name finds them.
    /// </summary>
    public TravelOrderReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) => AddStyles();

    /// <summary>
    /// Font sizes are set in twips, so 20 * 14 is 14 points. The three header-band styles share the
    /// light fill; the band's top edge and the left-side rows' bottom edge get hair-thin borders.
    /// </summary>
    private void AddStyles()
    {
        var headerLargeFont = spreadsheetDoc.Styles.Add(Styles.HeaderLargeFont);
        headerLargeFont.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
        headerLargeFont.Font.Color = SpreadsheetColor.FromArgb(COLOR_HEADER_TEXT);
        headerLargeFont.Font.Weight = ExcelFont.BoldWeight;
        headerLargeFont.Font.Size = 20 * 14;
        headerLargeFont.HorizontalAlignment = HorizontalAlignmentStyle.Left;
        headerLargeFont.VerticalAlignment = VerticalAlignmentStyle.Top;
        headerLargeFont.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE),
            LineStyle.Hair);
        
        var headerNormalFontAlignRight = spreadsheetDoc.Styles.Add(Styles.HeaderNormalFontAlignRight);
        headerNormalFontAlignRight.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
        headerNormalFontAlignRight.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
        headerNormalFontAlignRight.Font.Weight = ExcelFont.NormalWeight;
        headerNormalFontAlignRight.Font.Size = 20 * 10;
        headerNormalFontAlignRight.HorizontalAlignment = HorizontalAlignmentStyle.Right;
        headerNormalFontAlignRight.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE),
            LineStyle.Hair);
        headerNormalFontAlignRight.WrapText = true;

        var headerNormalFontAlignLeft = spreadsheetDoc.Styles.Add(Styles.HeaderNormalFontAlignLeft);
        headerNormalFontAlignLeft.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
        headerNormalFontAlignLeft.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
        headerNormalFontAlignLeft.Font.Weight = ExcelFont.NormalWeight;
        headerNormalFontAlignLeft.Font.Size = 20 * 10;
        headerNormalFontAlignLeft.HorizontalAlignment = HorizontalAlignmentStyle.Left;
        headerNormalFontAlignLeft.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE),
            LineStyle.Hair);

        var categoryHeaderBoldFont = spreadsheetDoc.Styles.Add(Styles.CategoryHeaderBoldFont);
        categoryHeaderBoldFont.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
        categoryHeaderBoldFont.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
        categoryHeaderBoldFont.Font.Weight = ExcelFont.BoldWeight;
        categoryHeaderBoldFont.Font.Size = 20 * 12;
        categoryHeaderBoldFont.HorizontalAlignment = HorizontalAlignmentStyle.Left;
        categoryHeaderBoldFont.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE),
            LineStyle.Hair);
        
        var tableHeaderBoldFont = spreadsheetDoc.Styles.Add(Styles.TableHeaderBoldFont);
        tableHeaderBoldFont.Font.Color = SpreadsheetColor.FromArgb(COLOR_HEADER_TEXT);
        tableHeaderBoldFont.Font.Weight = ExcelFont.BoldWeight;
        tableHeaderBoldFont.Font.Size = 20 * 11;
        tableHeaderBoldFont.HorizontalAlignment = HorizontalAlignmentStyle.Left;
        tableHeaderBoldFont.VerticalAlignment = VerticalAlignmentStyle.Center;
        tableHeaderBoldFont.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE),
            LineStyle.Hair);
        
        var tableHeaderAmountBoldFont = spreadsheetDoc.Styles.Add(Styles.TableHeaderAmountBoldFont);
        tableHeaderAmountBoldFont.Font.Color = SpreadsheetColor.FromArgb(COLOR_HEADER_TEXT);
        tableHeaderAmountBoldFont.Font.Weight = ExcelFont.BoldWeight;
        tableHeaderAmountBoldFont.Font.Size = 20 * 11;
        tableHeaderAmountBoldFont.HorizontalAlignment = HorizontalAlignmentStyle.Right;
        tableHeaderAmountBoldFont.VerticalAlignment = VerticalAlignmentStyle.Center;
        tableHeaderAmountBoldFont.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE),
            LineStyle.Hair);

        var normalFont = spreadsheetDoc.Styles.Add(Styles.NormalFont);
        normalFont.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
        normalFont.Font.Size = 20 * 10;
        normalFont.HorizontalAlignment = HorizontalAlignmentStyle.Left;
        normalFont.VerticalAlignment = VerticalAlignmentStyle.Top;
        normalFont.ShrinkToFit = false;
        normalFont.WrapText = true;

        var boldFont = spreadsheetDoc.Styles.Add(Styles.BoldFont);
        boldFont.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
        boldFont.Font.Weight = ExcelFont.BoldWeight;
        boldFont.Font.Size = 20 * 10;
        boldFont.HorizontalAlignment = HorizontalAlignmentStyle.Left;
        boldFont.VerticalAlignment = VerticalAlignmentStyle.Top;
        boldFont.ShrinkToFit = false;
        boldFont.WrapText = true;

        var signatures = spreadsheetDoc.Styles.Add(Styles.SignatureLine);
        signatures.Font.Size = 20 * 11;
        signatures.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE),
            LineStyle.Thin);

    }

    /// <summary>
    /// Returns the saved file name on success, an empty string when no travel order has the given
    /// id, and null when any step throws, including the save; every exception is logged rather than
    /// rethrown.
    /// </summary>
    public string GenerateReport(int travelOrderId, FileFormat OutputFormat)
    {
        Log(Message.REPORT_STARTED, REPORT_NAME, "Generate start");

        _totalAmount = 0m;
        string output;
        
        try
        {
            // Header, footer and column widths are applied before the order is loaded, so they are
            // set even when the method then returns an empty string.
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Category] = TranslationManager.Translate("pn_travel_order", "Travel order", reportLang);
            spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("pn_travel_order", "Travel order", reportLang);
            workSheet = spreadsheetDoc.Worksheets.Add(TranslationManager.Translate("mm_report", "Report", reportLang));
            workSheet.PrintOptions.PrintGridlines = false;
            workSheet.PrintOptions.PaperType = PaperType.A4;
            workSheet.PrintOptions.Portrait = true;
            workSheet.PrintOptions.LeftMargin = 0.35;
            workSheet.PrintOptions.RightMargin = 0.35;
            workSheet.Cells.Style.WrapText = true;
            workSheet.Cells.Style.VerticalAlignment = VerticalAlignmentStyle.Center;

            CreateHeader();
            CreateFooter();
            SetColumnWidths(GetLayoutColumnPercentages());

            // Load the travel order
            TravelOrder travelOrder = TravelOrdersRepository.GetTravelOrderById(travelOrderId);
            // Returning here skips every section and the save, so no file is written for an
            // unknown id.
            if (travelOrder == null) return string.Empty;
            // Starting at 0 while each section increments before writing leaves row 0 empty above
            // the title band.
            _row = 0;

            // Section: Title band
            PrintTitleBand(travelOrder);

            // Section: Employee and vehicle data
            PrintEmployeeAndVehicleData(travelOrder);

            // Section: Destinations
            PrintDestinations(travelOrder);

            // Section: Daily allowances
            PrintDailyAllowances(travelOrder);

            // Section: Expenses
            PrintExpenses(travelOrder);

            // Section: Granted advance
            PrintGrantedAdvance(travelOrder);

            // Print summary
            PrintSummary(travelOrder);

            // Print signatures place
            PrintSignaturesPlace();

            // Applied after all rows exist so the whole written width is scaled onto one page
            // across.
            workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
            
            // The name joins year, month (not zero-padded, so month 3 gives "_3_"), a millisecond
            // timestamp and the format enum's name as the extension.
            output = "TravelOrderReport_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat;

            try
            {
                Save(output, OutputFormat);
                Log(Message.REPORT_STARTED, REPORT_NAME, "Generation successfully finished");
            }
            catch (Exception ex)
            {
                Log(Message.REPORT_ERROR, REPORT_NAME, $"Error saving report: {ex.Message}", ex);
                return null;
            }

        }
        catch (Exception ex)
        {
            Log(Message.REPORT_ERROR, REPORT_NAME, ex.Message, ex);
            return null;
        }

        return output;
    }

    /// <summary>
    /// Twelve fractions, one per grid column, that add up to exactly 1.0; they are handed to
    /// SetColumnWidths.
    /// </summary>
    private static List<double> GetLayoutColumnPercentages()
    {
        List<double> columnPercentages =
        [
            0.08d,
            0.1d,
            0.10d,
            0.08d,
            0.09d,
            0.09d,
            0.1d,
            0.08d,
            0.07d,
            0.07d,
            0.07d,
            0.07d
        ];

        return columnPercentages;
    }
    
    /// <summary>
    /// Both ranges are inclusive absolute row and column indexes, and the named style replaces
    /// whatever style the range had.
    /// </summary>
    private void SetStyle(int firstRow, int firstColumn, int lastRow, int lastColumn, string styleName)
    {
        workSheet.Cells.GetSubrangeAbsolute(firstRow, firstColumn, lastRow, lastColumn).Style =
            spreadsheetDoc.Styles[styleName];
    }

    /// <summary>
    /// Writes two rows: the order number and the company name and address on the first, the status
    /// on the second, then moves the cursor on by two, so the next section's own increment leaves
    /// two blank rows.
    /// </summary>
    private void PrintTitleBand(TravelOrder travelOrder)
    {
        // drugi del glave poročila
        _row++;
        // Fixed 12 mm height leaves room for the large title and the two wrapped lines of company
        // name and address on the right.
        workSheet.Rows[_row].SetHeight(12, LengthUnit.Millimeter);

        string travelOrderSerial = $"#{travelOrder.TravelOrderNumber}" ;
        string travelOrderStateName = travelOrder.TravelOrderStateName;
        
        // Left eight columns (0 to 7) hold the title and right four (8 to 11) the company block,
        // matching the two SetStyle ranges below.
        MergeCells(_row, 0, 1, 8);
        MergeCells(_row, 8, 1, 4);
        SetStyle(_row, 0, _row, 7, Styles.HeaderLargeFont);
        SetStyle(_row, 8, _row, 11, Styles.HeaderNormalFontAlignRight);
        
        workSheet.Cells[_row, 0].Value = $"{TranslationManager.Translate("pn_travel_order", "Travel order", reportLang)} {travelOrderSerial}";
        // The company block uses the right-aligned, wrapping header style, so the line breaks show
        // as separate lines in the cell.
        workSheet.Cells[_row, 8].Value =
            $"{CodeksConfigManager.CompanyName}\n" +
            $"{CodeksConfigManager.CompanyAddress}\n";
        
        _row++;
        SetStyle(_row, 0, _row, 7, Styles.HeaderNormalFontAlignLeft);
        workSheet.Cells[_row, 0].Value = $"{TranslationManager.Translate("mm_status", "Status", reportLang)}: {travelOrderStateName}";
        SetStyle(_row, 8, _row, 11, Styles.HeaderNormalFontAlignLeft);

        _row++;
        _row++;
    }

    /// <summary>
    /// Prints two side-by-side panels, employee in columns 0 to 5 and transport in columns 6 to 11,
    /// each filled by PrintKeyValue with a 3-column label and 3-column value.
    /// </summary>
    private void PrintEmployeeAndVehicleData(TravelOrder travelOrder)
    {
        _row++;

        PrintCategoryHeader(row: _row, column: 0, width: 6, title: TranslationManager.Translate("pn_employee", "Employee", reportLang));
        PrintCategoryHeader(row: _row, column: 6, width: 6, title: TranslationManager.Translate("pn_transportation", "Transportation", reportLang));
        _row++;

        // The user must exist; a null result makes the following member accesses throw, which
        // GenerateReport catches and turns into a null return.
        var user = UsersRepository.GetUser(travelOrder.UserId);
        var authorizingOfficer = GetSuperior(user);
        // A missing department or department head leaves the authorizing officer blank rather than
        // failing.
        PrintKeyValue(row: _row, column: 0, labelWidth: 3,
            label: TranslationManager.Translate("pn_authorizing_officer", "Authorizing officer", reportLang),
            value: authorizingOfficer?.LastAndFirstName ?? "");
        PrintKeyValue(row: _row + 1, column: 0, labelWidth: 3,
            label: TranslationManager.Translate("pn_i_decree_that_he_travels", "I decree, that he/she travels", reportLang),
            value: travelOrder.EmployeeName);
        PrintKeyValue(row: _row + 2, column: 0, labelWidth: 3,
            label: TranslationManager.Translate("pn_at_workplace", "At workplace", reportLang),
            value: WorkplacesRepository.Get(UsersRepository.GetUser(travelOrder.UserId).WorkplaceId)?.Title);
        PrintKeyValue(row: _row + 3, column: 0, labelWidth: 3,
            label: TranslationManager.Translate("pn_residence", "Residence", reportLang),
            value: travelOrder.EmployeeAddress);

        // First row of the transport panel: the two vehicle types print an approval line, and any
        // other type prints a passenger line.
        switch (travelOrder.TransportTypeId)
        {
            case TransportTypesEnum.CompanyVehicle:
                PrintKeyValue(row: _row, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_i_approve_the_use_of_a", "I approve the use of a", reportLang),
                    value: TranslationManager.Translate("pn_company_car", "Company car", reportLang));
                break;
            case TransportTypesEnum.PrivateVehicle:
                PrintKeyValue(row: _row, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_i_approve_the_use_of_a", "I approve the use of a", reportLang),
                    value: TranslationManager.Translate("pn_private_car", "Private car", reportLang));
                break;
            default:
                PrintKeyValue(row: _row, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_transport_type", "Transport type", reportLang),
                    value: TranslationManager.Translate("pn_passenger", "Passenger", reportLang));
                break;
        }

        // Further transport rows depend on the type: a company vehicle fills three rows from the
        // vehicle record and mileages, a private vehicle two, and other types none.
        switch (travelOrder.TransportTypeId)
        {
            case TransportTypesEnum.CompanyVehicle:
                // VehicleId.Value throws when the order has no vehicle id; GenerateReport's
                // handler then returns null.
                Vehicle vehicle = VehicleRepository.Get(travelOrder.VehicleId.Value);
                string vehicleString = vehicle.Name + " " + vehicle.RegistrationPlate;
                PrintKeyValue(row: _row + 1, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_vehicle", "Vehicle", reportLang),
                    value: vehicleString);
                PrintKeyValue(row: _row + 2, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_initial_mileage", "Initial mileage", reportLang),
                    value: travelOrder.InitialMileage.ToString());
                PrintKeyValue(row: _row + 3, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_final_mileage", "Final mileage", reportLang),
                    value: travelOrder.FinalMileage.ToString());
                break;
            case TransportTypesEnum.PrivateVehicle:
                PrintKeyValue(row: _row + 1, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_vehicle", "Vehicle", reportLang),
                    value: travelOrder.Vehicle);
                PrintKeyValue(row: _row + 2, column: 6, labelWidth: 3,
                    label: TranslationManager.Translate("pn_distance_traveled", "Distance traveled", reportLang),
                    value: travelOrder.DistanceTraveled.ToString());
                break;
        }

        // Four data rows plus one spacer row, whichever transport branch ran.
        _row += 5;

    }

    /// <summary>
    /// Finds the head of the user's department; null when the department lookup yields nothing,
    /// otherwise whatever the lookup of the head id yields.
    /// </summary>
    private User GetSuperior(User user)
    {
        var department = FentevoObjectCollection<Department>.GetIfSet(user.DepartmentId);
        if (department == null) return null;
        return FentevoObjectCollection<User>.GetIfSet(department.DepartmentHeadId);
    }

    /// <summary>
    /// Each destination takes a block of four rows: company, address and purpose on the left,
    /// start, end and note on the right, then one spacer row.
    /// </summary>
    private void PrintDestinations(TravelOrder travelOrder)
    {
        _row++;

        PrintCategoryHeader(row: _row, column: 0, width: 6,
            title: TranslationManager.Translate("pn_destinations", "Destinations", reportLang));
        // An untitled header on the right half extends the band across all twelve columns.
        PrintCategoryHeader(row: _row, column: 6, width: 6, title: "");
        _row++;

        foreach (var destination in travelOrder.TravelOrderDestinations)
        {
            PrintKeyValue(row: _row, column: 0, labelWidth: 1,
                label: TranslationManager.Translate("pn_company", "Company", reportLang),
                value: CompanysRepository.Get(destination.CompanyId).Name);
            PrintKeyValue(row: _row + 1, column: 0, labelWidth: 1,
                label: TranslationManager.Translate("pn_address", "Address", reportLang),
                value: destination.Address);
            // A preset purpose, when its id is set, takes priority over the free-text purpose.
            PrintKeyValue(row: _row + 2, column: 0, labelWidth: 1,
                label: TranslationManager.Translate("pn_purpose", "Purpose", reportLang),
                value: destination.TravelPurposeId != null
                    ? TravelPurposeRepository.Get(destination.TravelPurposeId.Value).Name
                    : destination.Purpose);

            PrintKeyValue(row: _row, column: 6, labelWidth: 1,
                label: TranslationManager.Translate("mm_from", "From", reportLang),
                value: destination.DateBegin.ToString("dd.MM.yyyy - HH:mm"));
            PrintKeyValue(row: _row + 1, column: 6, labelWidth: 1,
                label: TranslationManager.Translate("mm_to", "To", reportLang),
                value: destination.DateEnd.ToString("dd.MM.yyyy - HH:mm"));
            PrintKeyValue(row: _row + 2, column: 6, labelWidth: 1,
                label: TranslationManager.Translate("mm_note", "Note", reportLang),
                value: destination.Note);

            // Grows the note row with its length, one line per 40 characters: a 100-character note
            // gives 100 / 40 + 1 = 3, so a height of 765.
            if (destination.Note != null)
            {
                int layoutHeight = destination.Note.Length / 40 + 1;
                workSheet.Rows[_row + 2].Height = layoutHeight * 255;
            }

            _row += 4;
        }
    }

    /// <summary>
    /// Prints a full-width table of every daily allowance from every destination, in destination
    /// order; the column headers print even when there are no allowances.
    /// </summary>
    private void PrintDailyAllowances(TravelOrder travelOrder)
    {
        _row++;

        PrintCategoryHeader(row: _row, column: 0, width: ALL_COLUMNS_COUNT,
            title: TranslationManager.Translate("pn_daily_allowances", "Daily allowances", reportLang));
        _row++;

        // Six cells of two columns each, starting at columns 0, 2, 4, 6, 8 and 10, cover the
        // 12-column grid.
        WriteCell(r: _row, c: 0, mergeAcross: 2,
            value: TranslationManager.Translate("mm_date", "Date", reportLang));
        WriteCell(r: _row, c: 2, mergeAcross: 2,
            value: TranslationManager.Translate("mm_type", "Type", reportLang));
        WriteCell(r: _row, c: 4, mergeAcross: 2,
            value: TranslationManager.Translate("pn_breakfast", "Breakfast", reportLang));
        WriteCell(r: _row, c: 6, mergeAcross: 2,
            value: TranslationManager.Translate("pn_lunch", "Lunch", reportLang));
        WriteCell(r: _row, c: 8, mergeAcross: 2,
            value: TranslationManager.Translate("pn_dinner", "Dinner", reportLang));
        WriteCell(r: _row, c: 10, mergeAcross: 2,
            value: TranslationManager.Translate("pn_amount", "Amount", reportLang));
        // Applying the table header style resets alignment, so the centred and right-aligned
        // overrides below must come after it.
        SetStyle(firstRow: _row, firstColumn: 0, lastRow: _row, lastColumn: 11, Styles.TableHeaderBoldFont);
        workSheet.Cells.GetSubrangeAbsolute(_row, 4, _row, 5).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Center;
        workSheet.Cells.GetSubrangeAbsolute(_row, 6, _row, 7).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Center;
        workSheet.Cells.GetSubrangeAbsolute(_row, 8, _row, 9).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Center;
        workSheet.Cells.GetSubrangeAbsolute(_row, 10, _row, 11).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Right;
        workSheet.Rows[_row].SetHeight(7, LengthUnit.Millimeter);
        _row++;

        foreach (var destination in travelOrder.TravelOrderDestinations)
        {
            foreach (var dailyAllowance in destination.TravelOrderDailyAllowances)
            {
                WriteCell(r: _row, c: 0, mergeAcross: 2,
                    value: dailyAllowance.Date.ToString("dd.MM.yyyy"));
                WriteCell(r: _row, c: 2, mergeAcross: 2,
                    value: TranslateDailyAllowanceType(dailyAllowance.DailyAllowanceType));
                // Only an explicit false leaves the meal cell blank; any other value prints the
                // check mark.
                WriteCell(r: _row, c: 4, mergeAcross: 2,
                    value: dailyAllowance.Breakfast != false ? "✓" : "");
                WriteCell(r: _row, c: 6, mergeAcross: 2,
                    value: dailyAllowance.Lunch != false ? "✓" : "");
                WriteCell(r: _row, c: 8, mergeAcross: 2,
                    value: dailyAllowance.Dinner != false ? "✓" : "");
                workSheet.Cells.GetSubrangeAbsolute(_row, 4, _row, 5).Style.HorizontalAlignment =
                    HorizontalAlignmentStyle.Center;
                workSheet.Cells.GetSubrangeAbsolute(_row, 6, _row, 7).Style.HorizontalAlignment =
                    HorizontalAlignmentStyle.Center;
                workSheet.Cells.GetSubrangeAbsolute(_row, 8, _row, 9).Style.HorizontalAlignment =
                    HorizontalAlignmentStyle.Center;
                WriteCell(r: _row, c: 10, mergeAcross: 2,
                    value: FormatMoney(dailyAllowance.Amount, HOME_CURRENCY));
                workSheet.Cells.GetSubrangeAbsolute(_row, 10, _row, 11).Style.HorizontalAlignment =
                    HorizontalAlignmentStyle.Right;
                // Allowance amounts are added as they are, in the home currency.
                _totalAmount += dailyAllowance.Amount;
                _row++;
            }
        }
    }

    /// <summary>
    /// Any value outside the four known types falls back to the same text as None.
    /// </summary>
    private string TranslateDailyAllowanceType(DailyAllowanceType type)
    {
        return type switch
        {
            DailyAllowanceType.None => TranslationManager.Translate("pn_without", "Without", reportLang),
            DailyAllowanceType.Reduced => TranslationManager.Translate("pn_reduced", "Reduced", reportLang),
            DailyAllowanceType.Half => TranslationManager.Translate("pn_half", "Half", reportLang),
            DailyAllowanceType.Full => TranslationManager.Translate("pn_full", "Full", reportLang),
            _ => TranslationManager.Translate("pn_without", "Without", reportLang) 
        };
    }

    private void PrintExpenses(TravelOrder travelOrder)
    {
        // The whole section, including the private-vehicle mileage line, is skipped when the
        // expense list is null or empty, so mileage is counted only for orders with at least one
        // expense.
        if (travelOrder.TravelOrderExpenses is not { Count: > 0 })
            return;

        _row++;

        PrintCategoryHeader(row: _row, column: 0, width: ALL_COLUMNS_COUNT,
            title: TranslationManager.Translate("pn_expenses", "Expenses", reportLang));
        _row++;

        WriteCell(r: _row, c: 0, mergeAcross: 4,
            value: TranslationManager.Translate("pn_expense_type", "Expense type", reportLang));
        WriteCell(r: _row, c: 4, mergeAcross: 2,
            value: TranslationManager.Translate("pn_amount_in_currency", "Amount in currency", reportLang));
        WriteCell(r: _row, c: 6, mergeAcross: 4,
            value: "");
        WriteCell(r: _row, c: 11, mergeAcross: 1,
            value: TranslationManager.Translate("pn_amount", "Amount", reportLang));
        SetStyle(firstRow: _row, firstColumn: 0, lastRow: _row, lastColumn: 11, Styles.TableHeaderBoldFont);
        workSheet.Cells.GetSubrangeAbsolute(_row, 4, _row, 5).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Right;
        workSheet.Rows[_row].SetHeight(7, LengthUnit.Millimeter);
        _row++;

        if (travelOrder.TransportTypeId == TransportTypesEnum.PrivateVehicle)
        {
            // Mileage is the distance times the per-kilometre rate of the "SI" entry with the
            // latest ValidFrom; for example 120 km at 0.43 gives 51.60 EUR. A null distance, no
            // matching entry or a null rate leaves the amount null and the line unprinted.
            decimal? amount = travelOrder.DistanceTraveled * (decimal?)DailyAllowancesRepository.GetAll()
                .Where(c => c.CountryCode == "SI")
                .OrderBy(c => c.ValidFrom)
                .LastOrDefault()?.CostPerKmForPrivateVehicle;
            if (amount.HasValue)
            {
                WriteCell(r: _row, c: 0, mergeAcross: 4,
                    value: TranslationManager.Translate("pn_mileage", "Mileage", reportLang));
                WriteCell(r: _row, c: 4, mergeAcross: 2,
                    value: FormatMoney(amount, HOME_CURRENCY));
                workSheet.Cells.GetSubrangeAbsolute(_row, 4, _row, 5).Style.HorizontalAlignment =
                    HorizontalAlignmentStyle.Right;
                WriteCell(r: _row, c: 10, mergeAcross: 2,
                    value: FormatMoney(amount, HOME_CURRENCY));
                workSheet.Cells.GetSubrangeAbsolute(_row, 10, _row, 11).Style.HorizontalAlignment =
                    HorizontalAlignmentStyle.Right;
                _totalAmount += amount.Value;
            }
        }

        // Runs whether or not the mileage line was written, so that row is left blank when there
        // is none.
        _row++;

        var expenses = travelOrder.TravelOrderExpenses ?? [];
        foreach (var expense in expenses)
        {
            WriteCell(r: _row, c: 0, mergeAcross: 4,
                value: TravelExpenseTypeRepository.Get(expense.TravelExpenseTypeId).Name);
            // Columns 4 to 5 show the price in its own currency; columns 10 to 11 and the running
            // total use the converted price in the home currency.
            WriteCell(r: _row, c: 4, mergeAcross: 2,
                value: FormatMoney(expense.Price, expense.CurrencyCode));
            workSheet.Cells.GetSubrangeAbsolute(_row, 4, _row, 5).Style.HorizontalAlignment =
                HorizontalAlignmentStyle.Right;
            WriteCell(r: _row, c: 10, mergeAcross: 2,
                value: FormatMoney(expense.ConvertedPrice, HOME_CURRENCY));
            workSheet.Cells.GetSubrangeAbsolute(_row, 10, _row, 11).Style.HorizontalAlignment =
                HorizontalAlignmentStyle.Right;
            _totalAmount += expense.ConvertedPrice;
            _row++;
        }
    }

    /// <summary>
    /// Skipped when no advance was granted; otherwise prints the received date and amount and takes
    /// the advance off the running total.
    /// </summary>
    private void PrintGrantedAdvance(TravelOrder travelOrder)
    {
        if (travelOrder.GrantedAdvance == null)
            return;

        _row++;

        PrintCategoryHeader(row: _row, column: 0, width: ALL_COLUMNS_COUNT,
            title: TranslationManager.Translate("pn_granted_advance", "Granted advance", reportLang));
        _row++;

        WriteCell(r: _row, c: 0, mergeAcross: 10,
            value: TranslationManager.Translate("pn_granted_advance_date", "Granted advance date", reportLang));
        WriteCell(r: _row, c: 10, mergeAcross: 2,
            value: TranslationManager.Translate("pn_amount", "Amount", reportLang));
        SetStyle(firstRow: _row, firstColumn: 0, lastRow: _row, lastColumn: 11, Styles.TableHeaderBoldFont);
        workSheet.Cells.GetSubrangeAbsolute(_row, 10, _row, 11).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Right;
        workSheet.Rows[_row].SetHeight(7, LengthUnit.Millimeter);
        _row++;

        // A missing received date prints as an empty cell through FormatDate.
        WriteCell(r: _row, c: 0, mergeAcross: 10,
            value: FormatDate(travelOrder.GrantedAdvanceReceivedDate));
        WriteCell(r: _row, c: 10, mergeAcross: 2,
            value: FormatMoney(travelOrder.GrantedAdvance, HOME_CURRENCY));
        workSheet.Cells.GetSubrangeAbsolute(_row, 10, _row, 11).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Right;

        // Must run before PrintSummary: with 60 of allowances, 40 of expenses and an advance of
        // 50, the total printed is 50.00 EUR, and it goes negative when the advance exceeds the
        // costs.
        _totalAmount -= travelOrder.GrantedAdvance.Value;
        _row++;
    }

    /// <summary>
    /// Prints the net total, then who pays: the company name right-aligned on one row and its
    /// address right-aligned across the full width on the next.
    /// </summary>
    private void PrintSummary(TravelOrder travelOrder)
    {
        _row++;

        PrintCategoryHeader(row: _row, column: 0, width: ALL_COLUMNS_COUNT,
            title: TranslationManager.Translate("pn_summary", "Summary", reportLang));
        _row++;

        WriteCell(r: _row, c: 0, mergeAcross: 10,
            value: TranslationManager.Translate("pn_total_cost", "Total cost", reportLang));
        WriteCell(r: _row, c: 10, mergeAcross: 2,
            value: FormatMoney(_totalAmount, HOME_CURRENCY));
        SetStyle(firstRow: _row, firstColumn: 0, lastRow: _row, lastColumn: 11, Styles.TableHeaderBoldFont);
        workSheet.Cells.GetSubrangeAbsolute(_row, 10, _row, 11).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Right;
        _row++;

        WriteCell(r: _row, c: 0, mergeAcross: 4,
            value: TranslationManager.Translate("the_costs_are_paid_by", "The costs are paid by", reportLang));
        WriteCell(r: _row, c: 4, mergeAcross: 8,
            value: CodeksConfigManager.CompanyName);
        workSheet.Cells.GetSubrangeAbsolute(_row, 4, _row, 11).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Right;
        _row++;

        WriteCell(r: _row, c: 0, mergeAcross: 12,
            value: CodeksConfigManager.CompanyAddress);
        workSheet.Cells.GetSubrangeAbsolute(_row, 0, _row, 11).Style.HorizontalAlignment =
            HorizontalAlignmentStyle.Right;
        _row++;
    }

    /// <summary>
    /// Leaves two blank rows, prints the two signature captions over columns 0 to 3 and 7 to 11,
    /// then after one more blank row draws thin bottom borders under the same spans as the signing
    /// lines.
    /// </summary>
    private void PrintSignaturesPlace()
    {
        _row++;
        _row++;
        int authorizingOfficerSignaturesSide = 0;
        int proposerSignaturesSide = 7;

        MergeCells(_row, authorizingOfficerSignaturesSide, 1, 4);
        MergeCells(_row, proposerSignaturesSide, 1, 5);

        workSheet.Cells[_row, authorizingOfficerSignaturesSide].Value = TranslationManager.Translate("pn_authorizing_officer_signature", "Authorizing officer signature", reportLang);
        workSheet.Cells[_row, proposerSignaturesSide].Value = TranslationManager.Translate("pn_proposer_recipient_signature", "Proposer/Recipient signature", reportLang);

        _row++;
        _row++;
        // A single space gives each signing cell a value before the line style is applied.
        workSheet.Cells[_row, authorizingOfficerSignaturesSide].Value = " ";
        workSheet.Cells[_row, proposerSignaturesSide].Value = " ";
        SetStyle(_row, authorizingOfficerSignaturesSide, _row, 3, Styles.SignatureLine);
        SetStyle(_row, proposerSignaturesSide, _row, 11, Styles.SignatureLine);
    }

    /// <summary>
    /// Merges width columns starting at column, applies the category style to the same inclusive
    /// span (column to column + width - 1) and fixes the row at 7 mm; two headers on one row both
    /// set the same height.
    /// </summary>
    private void PrintCategoryHeader(int row, int column, int width, string title)
    {
        MergeCells(row, column, 1, width);

        CellRange sectionTitleRange = workSheet.Cells.GetSubrangeAbsolute(row, column, row, column + width - 1);
        sectionTitleRange.Style = spreadsheetDoc.Styles[Styles.CategoryHeaderBoldFont];
        workSheet.Rows[row].SetHeight(7, LengthUnit.Millimeter);
        workSheet.Cells[row, column].Value = title;
        
    }

    /// <summary>
    /// A label and value pair always fills six columns: labelWidth for the label, 6 - labelWidth
    /// for the value. With labelWidth 3 at column 6, the label takes 6 to 8 and the value 9 to 11.
    /// </summary>
    private void PrintKeyValue(int row, int column, int labelWidth, string label, string value)
    {
         MergeCells(row, column, 1, labelWidth);
        MergeCells(row, column + labelWidth, 1, 6 - labelWidth);
        SetStyle(row, column, row, column + labelWidth - 1, Styles.NormalFont);
        SetStyle(row, column + labelWidth, row, column + 5, Styles.BoldFont);
        workSheet.Cells[row, column].Value = label;
        // A null value is written as an empty string.
        workSheet.Cells[row, column + labelWidth].Value = value ?? string.Empty;
    }
    
    /// <summary>
    /// Two decimals followed by the currency code, so 12.5 with "EUR" gives "12.50 EUR"; the
    /// decimal separator follows the current culture, and null gives an empty string.
    /// </summary>
    private static string FormatMoney(decimal? amount, string currency)
    {
        if (amount == null) return string.Empty;
        else return $"{amount.Value:F2} {currency}";
    }

    private static string FormatDate(DateTime? datetime)
    {
        if (datetime == null) return string.Empty;
        else return datetime.Value.ToString("dd.MM.yyyy");
    }

    /// <summary>
    /// Null values are written as empty strings; merged spans wider than one column are forced to
    /// left alignment, which callers override afterwards for centred or right-aligned cells.
    /// </summary>
    private void WriteCell(int r, int c, int mergeAcross, string value)
    {
        WriteData(value ?? string.Empty, r, c, mergeAcross);
        if (mergeAcross > 1)
            workSheet.Cells[r, c].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
    }
}
