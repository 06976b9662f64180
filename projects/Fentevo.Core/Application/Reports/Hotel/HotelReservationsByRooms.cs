using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using GemBox.Spreadsheet;
using System.Drawing;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.Models;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System.Linq;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Reports.Hotel
{
	/// <summary>
	/// Builds one sheet with a room column and eight day columns, then saves it as PDF. Both remap
	/// dictionaries are only added to and never cleared, so one instance builds one report.
	/// </summary>
	public class HotelReservationsByRooms : ReportBase
	{
		private IMessageLog log = MessageLogFactory.GetMessageLogger();
		private string reportName;
		private string reportHeaderTitle;

		/// <summary>
		/// The room column gets 20% of the page width and each of the eight days gets 10%. The nine
		/// entries must match numberOfColumns.
		/// </summary>
		double[] columnPercentage = new double[9] { 0.2, 0.1, 0.1, 0.1, 0.1, 0.1, 0.1, 0.1, 0.1 };

		// za Date Remap
		Dictionary<DateTime, int> dateToColumnRemap = new Dictionary<DateTime, int>();
		Dictionary<int, int> roomToRowRemap = new Dictionary<int, int>();

		private bool isPDF = false;

		/// <summary>
		/// GemBox font size is in twips: 180 = 9 pt.
		/// </summary>
		private int DataFontSize = 180;

		private double maxTableWidth = 0.0;	// posledni sloupec by se mel zarovnat na tuto velikost

		private int currentWsRow = 0;    // current row in Excel file
		private const int numberOfColumns = 9; // Number of columns in a row

		private int coloffset = 0;  // offset volnych sloupcu pro zarovnani textu

		/// <summary>
		/// C-tor
		/// </summary>
		/// <param name="creatorInfo"></param>
		public HotelReservationsByRooms(ReportCreatorInfo creatorInfo) : base(creatorInfo)
		{
		}

		#region vygenerovani reportu
		/// <summary>
		/// Vygenerovani reportu z parametru filters do Excelu a ulozeni do PDF
		/// </summary>
		/// <param name="filters">Vstupni parametry</param>
		/// <returns></returns>
		public string GenerateReport(HotelReportFilters filters)
		{
			string creatorInfoFileName = string.Empty;
			reportName = "HotelReservationsByRoomsReport";
			reportHeaderTitle = TranslationManager.Translate("hotel_reservations_by_rooms", "Reservations by rooms", reportLang);

			Log(Message.INFO, reportName, "Generate start");

			try
			{
				// Prepare worksheet
				workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
				workSheet.PrintOptions.PrintGridlines = false;
				workSheet.PrintOptions.Portrait = false;
				workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
				workSheet.Name = reportName;

				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = reportHeaderTitle;
				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

				maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Centimeter, LengthUnit.Point); // zjistim si sirku stranky pro lepsi formatovani posledniho sloupce, jak je to hodne dynamicke z databaze

				isPDF = true;
				workSheet.Cells.Style.Font.Name = "Arial"; // vsechny pisma Areial

				// DateFrom must have no time of day. Columns are keyed by it and later looked up
				// with .Date values, so a time part throws KeyNotFoundException. A missing value
				// also throws. Either way the outer catch returns null.
				DateTime from = filters.DateFrom.Value;
				// Both ends are inclusive, so the grid has eight day columns, for example Monday
				// through the following Monday.
				DateTime to = from.AddDays(7);
				// Create Report header
				CreateHeader(from, to);

				// Print Title and Upper header on every page
				workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 2);

				CreateFooter();

				// Create row with data header
				CreateDataHeader(workSheet, from, to);

				// Fill the report with a data from database
				AddData(workSheet, from, to, filters);

				// fit columns to the page width
				if (isPDF)
				{
					for (int i = 0; i < numberOfColumns; i++)
					{
						workSheet.Columns[i].AutoFit();
						// SetWidth overrides the AutoFit result. Example: a 20 cm page is about
						// 567 pt, giving the room column 113 pt and each day 57 pt.
						workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Point);
					}
				}

				// Save report file as PDF
				creatorInfoFileName = reportName + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString() + ".pdf";

				// A save failure is logged and returns null, as do failures before this
				// point.
				try
				{
					Save(creatorInfoFileName, FileFormat.Pdf);

					Log(Message.INFO, reportName, "Generation successfully finished");
				}
				catch (Exception ex)
				{
					// Save report to file was not successfull, log this error
					Log(Message.ERROR, reportName, "Error saving report: " + ex.Message, ex);
					return null;
				}
			}
			catch (Exception ex)
			{
				// Log unexpected error and return null as there is no report to generate
				Log(Message.ERROR, reportName, ex.Message, ex);
				return null;
			}

			return creatorInfoFileName;
		}

		/// <summary>
		/// Create header row for report data and load Dates to dictionary for remapping
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		public void CreateDataHeader(ExcelWorksheet worksheet, DateTime dateFrom, DateTime dateTo)
		{
			coloffset = 0;

			CellRange range;

			// add header
			WriteData(TranslationManager.Translate("mm_room", "Room", reportLang), currentWsRow, coloffset++, 0);
			// The room header spans both the day-name row and the date row.
			MergeCells(currentWsRow, 0, currentWsRow + 1, 0);

			// vymalovani BORDERU mergnute oblasti
			range = workSheet.Cells.GetSubrangeAbsolute(currentWsRow, 0, currentWsRow + 1, 0); //POZOR to + 1 znamena ze se vrati o radek vys nez mi je predano
			range.Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Top | MultipleBorders.Right | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Gray), LineStyle.Thick);

			// cyklus pres dates
			while (dateFrom <= dateTo)
			{
				// add header
				WriteData(GetDayOfWeek(dateFrom.DayOfWeek), currentWsRow, coloffset, 0);
				WriteData(dateFrom.ToString("dd.MM.yyyy"), currentWsRow + 1, coloffset, 0);

				// ted prelozim datum na cislo sloupce v te funkci a zapamatuji si to, porad iteruji na der[0] a nema to data u sebe, takze to musim nejak prelozit na sloupec kdyz to pak budu pridavat
				dateToColumnRemap.Add(dateFrom, coloffset++);

				// vymalovani BORDERU mergnute oblasti
				range = workSheet.Cells.GetSubrangeAbsolute(currentWsRow, coloffset - 1, currentWsRow + 1, coloffset - 1); // POZOR to + 1 znamena ze se vrati o radek vys nez mi je predano
				range.Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Top | MultipleBorders.Right | MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Gray), LineStyle.Thick);

				range.Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;

				dateFrom = dateFrom.AddDays(1);
			}

			currentWsRow = currentWsRow + 2;
		}

		/// <summary>
		/// Add data from database to the report
		/// </summary>
		/// <param name="worksheet"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="filters"></param>
		public void AddData(ExcelWorksheet worksheet, DateTime dateFrom, DateTime dateTo, HotelReportFilters filters)
		{
			List<HotelReservation> reservations = HotelReservationRepository.GetHotelReservations(dateFrom, dateTo);
			List<HotelRoom> rooms = HotelRoomRepository.GetAllHotelRooms();

			int repeatTableHeaderCounter = 0;

			//rooms
			foreach (HotelRoom item in rooms)
			{
				WriteData(item.Name, currentWsRow, 0, 0);
				// Each room takes four rows. Rows 0–1 hold the first guest's name and stay dates,
				// and rows 2–3 hold a second guest's.
				MergeCells(currentWsRow, 0, currentWsRow + 3, 0);

				workSheet.Rows[currentWsRow].Cells[0].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Bottom | MultipleBorders.Right, SpreadsheetColor.FromArgb(200, 200, 200), LineStyle.Thin);

				for (int i = 1; i <= 8; i++)
				{
					// vymalovani BORDERU mergnute oblasti
					CellRange range = workSheet.Cells.GetSubrangeAbsolute(currentWsRow, i, currentWsRow + 3, i);
					range.Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Bottom | MultipleBorders.Right, SpreadsheetColor.FromArgb(200, 200, 200), LineStyle.Thin);
					range.Style.Font.Size = DataFontSize;
					range.Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
					range.Style.VerticalAlignment = VerticalAlignmentStyle.Center;
					range.Style.WrapText = true;
				}
				worksheet.Rows[currentWsRow].SetHeight(8, LengthUnit.Point); // spodni border hlavicky
				worksheet.Rows[currentWsRow + 2].SetHeight(8, LengthUnit.Point); // horni border
				worksheet.Rows[currentWsRow + 1].SetHeight(4, LengthUnit.Point); // tenka hlavicka
				worksheet.Rows[currentWsRow + 3].SetHeight(4, LengthUnit.Point); // tenka hlavicka

				repeatTableHeaderCounter++;
				// Break the page after every third room block, that is, after every 12 data rows.
				if (repeatTableHeaderCounter == 3)
				{
					// Add new page break
					AddPageBreak(currentWsRow + 4);
					repeatTableHeaderCounter = 0;
				}

				roomToRowRemap.Add(item.Id, currentWsRow);

				currentWsRow = currentWsRow + 4;
			}

			// Ordered by arrival so that, on a shared day, the earlier arrival takes the upper
			// slot.
			foreach (HotelReservation reservation in reservations.OrderBy(r => r.TimeIn))
			{
				foreach (HotelReservationRoom room in reservation.ReservedRooms)
				{
					// Throws if a reservation names a room missing from GetAllHotelRooms; the
					// outer catch then returns null.
					int rowNum = roomToRowRemap[room.RoomId];

					// A stay that starts before the week is clipped to its first day. The checkout
					// day is filled too, so arriving Tuesday and leaving Thursday fills three
					// columns.
					DateTime tempDate = reservation.TimeIn.Date;
					if (tempDate < dateFrom) tempDate = dateFrom;

					while (tempDate <= reservation.TimeOut.Date && tempDate <= dateTo)
					{
						var columnNum = dateToColumnRemap[tempDate];

						// Only two slots exist per room and day. A third guest overlapping on that
						// day is not shown.
						if (workSheet.Rows[rowNum].Cells[columnNum].Value == null)
						{
							WriteData(reservation.Firstname, rowNum, columnNum, 0);
							// The text shows the whole stay, not just the part inside the week.
							WriteData(reservation.TimeIn.ToString("dd.MM.") + " - " + reservation.TimeOut.ToString("dd.MM."), rowNum + 1, columnNum, 0);
						}
						else if (workSheet.Rows[rowNum + 2].Cells[columnNum].Value == null)
						{
							WriteData(reservation.Firstname, rowNum + 2, columnNum, 0);
							WriteData(reservation.TimeIn.ToString("dd.MM.") + " - " + reservation.TimeOut.ToString("dd.MM."), rowNum + 3, columnNum, 0);
							// The heavier border separates the second guest from the first.
							workSheet.Rows[rowNum + 2].Cells[columnNum].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Right, SpreadsheetColor.FromArgb(40, 40, 40), LineStyle.Thick);
						}


						tempDate = tempDate.AddDays(1);
					}
				}
			}
		}
		#endregion

		#region pomocne funkce
		/// <summary>
		/// Vrati kratke nazvy dnu v tydnu v pozadovanem jazyku
		/// </summary>
		/// <param name="day">Den v tydnu</param>
		/// <returns>Retezec kratkych nazvu dnu v tydnu</returns>
		private string GetDayOfWeek(DayOfWeek day)
		{
			string dayname = "";
			switch (day)
			{
				case DayOfWeek.Monday:
					dayname = TranslationManager.Translate("mm_monday", "Monday", reportLang);
					break;
				case DayOfWeek.Tuesday:
					dayname = TranslationManager.Translate("mm_tuesday", "Tuesday", reportLang);
					break;
				case DayOfWeek.Wednesday:
					dayname = TranslationManager.Translate("mm_wednesday", "Wednesday", reportLang);
					break;
				case DayOfWeek.Thursday:
					dayname = TranslationManager.Translate("mm_thursday", "Thursday", reportLang);
					break;
				case DayOfWeek.Friday:
					dayname = TranslationManager.Translate("mm_friday", "Friday", reportLang);
					break;
				case DayOfWeek.Saturday:
					dayname = TranslationManager.Translate("mm_saturday", "Saturday", reportLang);
					break;
				case DayOfWeek.Sunday:
					dayname = TranslationManager.Translate("mm_sunday", "Sunday", reportLang);
					break;
			}
			return dayname;
		}
		#endregion
	}
}
