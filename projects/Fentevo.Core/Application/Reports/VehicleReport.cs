/*
 * Builds a usage report of travel orders for one vehicle and time range as a spreadsheet, saves it
 * in the requested format and returns the file name. The constructor registers named cell styles
 * and normalises the column shares. GenerateReport then sets document properties and print
 * options, builds the header and footer, fetches the orders, writes column headers and one row per
 * order, and inserts highlighted rows where mileage does not continue from one order to the next.
 * Last, it fixes column widths for PDF and saves. _row is the shared cursor each writer advances,
 * so these steps depend on running in this order.
 */
using GemBox.Spreadsheet;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.DTO;
using Fentevo.Application.Repositories;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Reports
{
	public class VehicleReport : ReportBase
	{
		/// <summary>
		/// Serves both as the log source name and as the prefix of the saved file name.
		/// </summary>
		private const string REPORT_NAME = "VehicleReport";

		/// <summary>
		/// Colours are packed integers handed to SpreadsheetColor.FromArgb; the header band, header
		/// text and line colours are shared by several styles below.
		/// </summary>
		private const int COLOR_HEADER_BACKGROUND		= 0xF3F6FA;
		private const int COLOR_HEADER_TEXT				= 0x2836;
		private const int COLOR_HEADER_LINE				= 0x00;

		private const int COLOR_FONT					= 0x00;

		/// <summary>
		/// Fill for the rows that flag a gap between one order's final mileage and the next order's
		/// initial mileage.
		/// </summary>
		private const int COLOR_MISSING_DISTANCE_BACKGROUND = 0xFFBBBB;

		/// <summary>
		/// Total table width in millimetres, used only for PDF output, where each column gets its
		/// share of it.
		/// </summary>
		private const double MAX_TABLE_WIDTH = 190;

		/// <summary>
		/// Next worksheet row to write. It starts at 0, and the column header and line writers each
		/// advance it past what they wrote, so order rows follow the header row.
		/// </summary>
		private int _row;
		/// <summary>
		/// Set only by GenerateReport for PDF output; the row writers read it to apply explicit row
		/// styles, and GenerateReport reads it to fix column widths.
		/// </summary>
		private bool _isPDF = false;

		/// <summary>
		/// One share per column, indexed like the worksheet columns. The nine shares add up to 1.0,
		/// so in PDF output column 0 becomes 190 × 0.12 = 22.8 mm wide. Eight data columns are
		/// written; summary lines pass the last index, 8.
		/// </summary>
		private readonly double[] _columnPercentage = {
			0.12, 0.11, 0.13, 0.14, 0.12, 0.12, 0.1, 0.1, 0.06
		};

		/// <summary>
		/// The base constructor runs first, so spreadsheetDoc and the table data styles already
		/// exist when AddStyles registers and adjusts styles.
		/// </summary>
		public VehicleReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
		{
			AddStyles();
			NormalizeColumnPercentages(_columnPercentage);
		}

		private void AddStyles()
		{
			#region Header styles
			// Each style is registered under a name from Styles and then configured on the
			// returned object. Font sizes are in twentieths of a point, so 28 * 10 gives 14 pt
			// here and 20 * 10 gives 10 pt for body text.
			CellStyle style = spreadsheetDoc.Styles.Add(Styles.HeaderLargeFont);
			style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_HEADER_TEXT);
			style.Font.Weight = ExcelFont.BoldWeight;
			style.Font.Size = 28 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
			style.VerticalAlignment = VerticalAlignmentStyle.Top;
			style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE), LineStyle.Hair);

			style = spreadsheetDoc.Styles.Add(Styles.HeaderNormalFontAlignRight);
			style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
			style.Font.Weight = ExcelFont.NormalWeight;
			style.Font.Size = 20 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
			style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE), LineStyle.Hair);
			// Wrapping lets long header text grow the row height instead of spilling into the
			// neighbouring cell.
			style.WrapText = true;

			style = spreadsheetDoc.Styles.Add(Styles.HeaderNormalFontAlignLeft);
			style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
			style.Font.Weight = ExcelFont.NormalWeight;
			style.Font.Size = 20 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
			style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE), LineStyle.Hair);
			#endregion
			#region Category style
			style = spreadsheetDoc.Styles.Add(Styles.CategoryHeaderBoldFont);
			style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_HEADER_BACKGROUND));
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
			style.Font.Weight = ExcelFont.BoldWeight;
			style.Font.Size = 24 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
			style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE), LineStyle.Hair);
			#endregion
			#region Table styles
			style = spreadsheetDoc.Styles.Add(Styles.TableHeaderBoldFont);
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_HEADER_TEXT);
			style.Font.Weight = ExcelFont.BoldWeight;
			style.Font.Size = 22 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
			style.VerticalAlignment = VerticalAlignmentStyle.Center;
			style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE), LineStyle.Hair);

			style = spreadsheetDoc.Styles.Add(Styles.TableHeaderAmountBoldFont);
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_HEADER_TEXT);
			style.Font.Weight = ExcelFont.BoldWeight;
			style.Font.Size = 22 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
			style.VerticalAlignment = VerticalAlignmentStyle.Center;
			style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_HEADER_LINE), LineStyle.Hair);

			style = spreadsheetDoc.Styles.Add(Styles.NormalFont);
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
			style.Font.Size = 20 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
			style.VerticalAlignment = VerticalAlignmentStyle.Top;
			style.ShrinkToFit = false;
			style.WrapText = true;

			style = spreadsheetDoc.Styles.Add(Styles.BoldFont);
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
			style.Font.Weight = ExcelFont.BoldWeight;
			style.Font.Size = 20 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
			style.VerticalAlignment = VerticalAlignmentStyle.Top;
			style.ShrinkToFit = false;
			style.WrapText = true;

			// The two red line styles differ only in alignment: left for the missing distance
			// label, right for its kilometre value.
			style = spreadsheetDoc.Styles.Add(Styles.RedLineLeftAlign);
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
			style.Font.Weight = ExcelFont.NormalWeight;
			style.Font.Size = 20 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
			style.VerticalAlignment = VerticalAlignmentStyle.Center;
			style.ShrinkToFit = false;
			style.WrapText = true;
			style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_MISSING_DISTANCE_BACKGROUND));

			style = spreadsheetDoc.Styles.Add(Styles.RedLineRightAlign);
			style.Font.Color = SpreadsheetColor.FromArgb(COLOR_FONT);
			style.Font.Weight = ExcelFont.NormalWeight;
			style.Font.Size = 20 * 10;
			style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
			style.VerticalAlignment = VerticalAlignmentStyle.Center;
			style.ShrinkToFit = false;
			style.WrapText = true;
			style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(COLOR_MISSING_DISTANCE_BACKGROUND));

			// A thin bottom border draws a line to sign on.
			style = spreadsheetDoc.Styles.Add(Styles.SignatureLine);
			style.Font.Size = 22 * 10;
			style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(COLOR_FONT), LineStyle.Thin);

			// Centres content in the base class's even and odd table data styles.
			tableDataStyleEven.HorizontalAlignment = HorizontalAlignmentStyle.Center;
			tableDataStyleOdd.HorizontalAlignment = HorizontalAlignmentStyle.Center;

			#endregion
		}

		/// <summary>
		/// Returns the saved file name on success, an empty string when the vehicle has no travel
		/// orders in the range, and null when anything throws, including the save. _row and _isPDF
		/// are not reset, so a second call on the same instance continues from where the first left
		/// off.
		/// </summary>
		public string GenerateReport(int vehicleId, bool showMissingDistances, DateTime fromTime, DateTime toTime, FileFormat outputFormat)
		{
			Log(Message.INFO, REPORT_NAME, "Generate start");

			string fileName;
			try
			{
				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Author] = Managers.CodeksConfigManager.CompanyName;
				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("pn_vehicle_usage_report", "Vehicle usage report", reportLang);

				// workSheet is the base-class field the writers use, so it is assigned before the
				// header, footer and rows are created.
				workSheet = spreadsheetDoc.Worksheets.Add(TranslationManager.Translate("mm_report", "Report", reportLang));
				workSheet.PrintOptions.PrintGridlines = false;

				workSheet.PrintOptions.PaperType = PaperType.A4;
				workSheet.PrintOptions.Portrait = true;
				workSheet.PrintOptions.LeftMargin = 0.35;
				workSheet.PrintOptions.RightMargin = 0.35;

				workSheet.Cells.Style.WrapText = true;
				workSheet.Cells.Style.VerticalAlignment = VerticalAlignmentStyle.Center;

				// PDF output also switches on wrapping for the Normal style and both data row
				// styles. It sets _isPDF before any row is written so the writers see it.
				if (outputFormat.Equals(FileFormat.PDF))
				{
					_isPDF = true;

					spreadsheetDoc.Styles.Normal.WrapText = true;
					tableDataStyleEven.WrapText = true;
					tableDataStyleOdd.WrapText = true;
				}

				CreateHeader();
				CreateFooter();

				// With no lines, nothing is saved: the header and footer already built go unsaved,
				// and the caller gets an empty string instead of a file name.
				List<VehicleReportLine> vehicleReportLines = TravelOrdersRepository.GetTravelOrdersForVehicleReport(vehicleId, fromTime, toTime);
				if (vehicleReportLines == null || vehicleReportLines.Count == 0)
					return string.Empty;

				// Column headers take the current _row, and the line writer continues from the row
				// after them.
				CreateColumnHeaders();
				AddVehicleLinesAndMissingDistancesSummary(vehicleReportLines, showMissingDistances);

				if (_isPDF)
				{
					// Fixed millimetre widths replace automatic sizing so the table totals 190 mm.
					// Fitting to one page wide then shrinks the print if the margins leave less
					// room.
					for (int columnIdx = 0; columnIdx < _columnPercentage.Length; columnIdx++)
					{
						workSheet.Columns[columnIdx].SetWidth(MAX_TABLE_WIDTH * _columnPercentage[columnIdx], LengthUnit.Millimeter);
					}

					workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
				}

				// Walks from the last column down so that removing one does not shift the indices
				// still to be checked. A share below 0.001 drops its column.
				for (int i = _columnPercentage.Length - 1; i >= 0; --i)
				{
					if (_columnPercentage[i] < 0.001)
						workSheet.Columns.Remove(i);
				}

				// Combines the report name, the local year and month without zero padding, the
				// current UTC time in milliseconds to keep names apart, and the format name as the
				// extension. A PDF yields VehicleReport_<year>_<month>_<ms>.PDF.
				fileName = $"{REPORT_NAME}_"
									+ $"{DateTime.Now.Year}_"
									+ $"{DateTime.Now.Month}_"
									+ $"{DateTimeUtils.GetUTCTimeInMiliseconds()}."
									+ $"{outputFormat.ToString()}";
				// If saving fails, the error is logged and the method returns null.
				try
				{
					Save(fileName, outputFormat);

					Log(Message.INFO, REPORT_NAME, "Generation successfully finished");
					return fileName;
				}
				catch (Exception ex)
				{
					Log(Message.EXCEPTION, REPORT_NAME, "Error saving report: " + ex.Message, ex);
					// Falls through to the final return, so a failed save yields null just like
					// the outer handler.
					fileName = null;
				}
			}
			catch (Exception ex)
			{
				Log(Message.EXCEPTION, REPORT_NAME, ex.Message, ex);
				return null;
			}

			return fileName;
		}

		/// <summary>
		/// Writes one row per order, inserts a highlighted row wherever an order's initial mileage
		/// differs from the previous order's final mileage, and then appends the count and the
		/// absolute total of those gaps.
		/// </summary>
		private void AddVehicleLinesAndMissingDistancesSummary(List<VehicleReportLine> vehicleReportLines, bool showMissingDistances)
		{
			var column = 0;
			// Gaps are measured between consecutive orders, so sorting by start date decides which
			// pairs are compared.
			var vehicleReportLinesOrdered = vehicleReportLines.OrderBy(u => u.DateBegin).ToList();

			// Seeding with the first order's own initial mileage means the first order never
			// produces a gap row. The list is non-empty because GenerateReport returns early
			// otherwise.
			var lastTravelOrderFinalMileage = vehicleReportLinesOrdered.First()?.InitialMileage ?? 0;

			int missingDistancesCount = 0;
			int sumMissingDistances = 0;
			int missingDistance = 0;

			foreach (var vehicleReportLine in vehicleReportLinesOrdered)
			{
				column = 0;

				// Null names and plates become empty cells; mileages are written as their number
				// text.
				var number = vehicleReportLine.TravelOrderNumber.ToString();
				var vehicleName = vehicleReportLine.VehicleName is null ? string.Empty : vehicleReportLine.VehicleName.ToString();
				var vehicleRegistrationPlate = vehicleReportLine.VehicleRegistrationPlate ?? string.Empty;
				var userName = vehicleReportLine.LastAndFirstName ?? string.Empty;
				var initialMileage = vehicleReportLine.InitialMileage.ToString();
				var finalMileage = vehicleReportLine.FinalMileage.ToString();
				var dateBegin = FormatDate(vehicleReportLine.DateBegin);
				var dateEnd = FormatDate(vehicleReportLine.DateEnd);

				// Previous final 1500 and this initial 1520 give a +20 km row. An initial of 1490
				// gives -10 km, while the sum adds 10 through Math.Abs. With showMissingDistances
				// false, no gap rows or summary appear.
				if (showMissingDistances && vehicleReportLine.InitialMileage != lastTravelOrderFinalMileage)
				{
					missingDistance = vehicleReportLine.InitialMileage - lastTravelOrderFinalMileage;

					missingDistancesCount++;
					sumMissingDistances += Math.Abs(missingDistance);

					// The label goes in column 0, leaving column at 1; the jump of 6 moves to 7,
					// so the kilometre value lands under the last data column, End.
					WriteData("  " + TranslationManager.Translate("pn_missing_distance", "Missing distance", reportLang), _row, column++, 0, Styles.RedLineLeftAlign);
					column = column + 6;
					WriteData(missingDistance.ToString() + " km  ", _row, column++, 0, Styles.RedLineRightAlign);
					_row++;
					// The gap takes a row of its own, and column resets so the order itself still
					// starts at column 0.
					column = 0;
				}

				WriteData(number, _row, column++);
				WriteData(vehicleName, _row, column++);
				WriteData(vehicleRegistrationPlate, _row, column++);
				WriteData(userName, _row, column++);
				WriteData(initialMileage, _row, column++);
				WriteData(finalMileage, _row, column++);
				WriteData(dateBegin, _row, column++);
				WriteData(dateEnd, _row, column++);

				// After eight writes column is 8, so the row style covers columns 0 to 7.
				if (_isPDF)
					SetRowDataStyle(workSheet.Rows[_row], column - 1);

				// The next comparison uses this order's final mileage whether or not a gap was
				// reported here.
				lastTravelOrderFinalMileage = vehicleReportLine.FinalMileage;
				_row++;
			}

			if (missingDistancesCount > 0)
			{
				// _row already points past the last order, so these two increments leave two blank
				// rows before the summary.
				_row++;
				_row++;
				// The count and the total each get their own row, starting at column 0 and passing
				// the last column index, 8.
				WriteData(TranslationManager.Translate("pn_number_of_missing_distances", "Number of missing distances", reportLang) + ": " + missingDistancesCount, _row, 0, _columnPercentage.Length - 1);
				_row++;
				WriteData(TranslationManager.Translate("pn_sum_of_missing_distances", "Sum of missing distances", reportLang) + ": " + sumMissingDistances + " km", _row, 0, _columnPercentage.Length - 1);
			}
		}

		/// <summary>
		/// The eight labels must stay in the same order as the cells written per order in
		/// AddVehicleLinesAndMissingDistancesSummary.
		/// </summary>
		private void CreateColumnHeaders()
		{
			var column = 0;

			WriteData(TranslationManager.Translate("pn_travel_order_number", "Travel order number", reportLang), _row, column++);
			WriteData(TranslationManager.Translate("pn_vehicle", "Vehicle", reportLang), _row, column++);
			WriteData(TranslationManager.Translate("pn_registration_plate", "Registration plate", reportLang), _row, column++);
			WriteData(TranslationManager.Translate("mm_user", "User", reportLang), _row, column++);
			WriteData(TranslationManager.Translate("pn_initial_mileage", "Initial mileage", reportLang), _row, column++);
			WriteData(TranslationManager.Translate("pn_final_mileage", "Final mileage", reportLang), _row, column++);
			WriteData(TranslationManager.Translate("pn_start", "Start", reportLang), _row, column++);
			WriteData(TranslationManager.Translate("pn_end", "End", reportLang), _row, column++);

			if (_isPDF)
				SetTableHeaderStyle(workSheet.Rows[_row], _columnPercentage.Length);

			_row++;
		}

		/// <summary>
		/// A null date becomes an empty cell; otherwise it is written as day, month and four-digit
		/// year, zero-padded and separated by dots.
		/// </summary>
		private static string FormatDate(DateTime? datetime)
		{
			if (!datetime.HasValue)
				return string.Empty;

			return datetime.Value.ToString("dd.MM.yyyy");
		}

		/// <summary>
		/// Names under which AddStyles registers the cell styles and by which the writers select
		/// them.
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

			public const string RedLineLeftAlign = "RedLineLeftAlign";
			public const string RedLineRightAlign = "RedLineRightAlign";
		}

	}
}
