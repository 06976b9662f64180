/*
 * Builds a time-attendance statistics report as a GemBox spreadsheet and saves it in the requested
 * format. The sheet holds a header row, then one row per time-attendance user, or one per
 * calendar-month slice when the range is not a single month, with saldo, worked total and the
 * statistics used on each day, and finally a legend. GenerateReport sets the shared state (period,
 * column counts, flags, current row), which the row writers then read and advance through
 * currentWsRow and colOffset. For PDF it compares row pixel offsets with a page limit to place
 * page breaks, styles cells and sizes columns, and removes near-zero-width user columns before the
 * legend is written.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fentevo.Application.Reports.TA {
	public partial class StatisticsReportADV : ReportBase {
		private const string reportName = "StatisticsReport";
		private string reportFile = string.Empty;
		private DateTime reportPeriodStart;
		private DateTime reportPeriodEnd;
		private int periodDataCols;
		private int dayDataCols;
		private bool isTa = false;
		/// <summary>
		/// Height of one data row in millimetres; it is converted to pixels for the PDF page-fill
		/// bookkeeping.
		/// </summary>
		private double dataRowHeight = 4.586d;
		private int currentWsRow;
		private int colOffset;
		private bool isPDF = false;
		private bool showStatisticSums = false;
		private bool showDailyStatSums = false;

		/// <summary>
		/// Running pixel offset of the bottom of the last data row; compared with maxRowTopOffset
		/// to decide when a PDF page break is needed.
		/// </summary>
		private double lastAddedRowTopOffset;
		private double maxRowTopOffset;
		private double pageHeight;

		private bool isMonthReport;
		private bool showPersonalId;
		/// <summary>
		/// Width fractions of the leading user-data columns, one per column before the day columns;
		/// a zero entry marks a column that is removed after filling.
		/// </summary>
		private double[] userDataColumnWidths;
		/// <summary>
		/// Statistic IDs to show; an empty list means every statistic is shown.
		/// </summary>
		private List<int> selectedStatIds;

		public StatisticsReportADV(ReportCreatorInfo creatorInfo) : base(creatorInfo) {
			// The setting value is negated, so a true "NoPersonalIdOnReport" hides the ID column;
			// true is passed as the default.
			this.showPersonalId = !SettingsRepository.GetValue("NoPersonalIdOnReport", true);
		}
		public string GenerateReport(List<User> users, DateTime startTime, DateTime stopTime,
			bool predictWorktime, bool showStatisticSums,
			bool breakPageAfterUser, FileFormat exportFormat, ReportErrorFilters errorFilters, bool showDailyStatSums) {
			Log(Message.RapportGeneratorGenerateSuccess, reportName, "Generate start", null);
			string reportFile = string.Empty;
			reportPeriodStart = startTime;
			reportPeriodEnd = stopTime;
			// A single-month range gets one day column per date; any other range gets a Month
			// column and 31 day columns indexed by day of month.
			isMonthReport = DateTimeUtils.IsMonth(reportPeriodStart, reportPeriodEnd);
			if (isMonthReport) {
				userDataColumnWidths = new double[] { 0.18d, 0.26d, 0.24d, 0.18d, 0.14d };
			} else {
				userDataColumnWidths = new double[] { 0.14d, 0.26d, 0.24d, 0.10d, 0.14d, 0.12d };
			}
			// With the ID column hidden its fraction is zeroed before normalizing, so the other
			// columns share its width and the loop after the user rows removes it.
			if (!this.showPersonalId) { userDataColumnWidths[0] = 0; }
			NormalizeColumnPercentages(userDataColumnWidths);
			periodDataCols = 5;
			// For 1 to 30 April this gives 30 columns; it is overwritten with 31 below for ranges
			// that are not a single month.
			dayDataCols = (stopTime.Date - startTime.Date).Days + 1;
			selectedStatIds = new List<int>();
			if (errorFilters.StatisticId != null && errorFilters.StatisticId.Count > 0) {
				selectedStatIds = errorFilters.StatisticId;
			}
			if (!isMonthReport) {
				periodDataCols = 6;
				dayDataCols = 31;
			}

			try {
				workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(this.reportLang));
				currentWsRow = 0;
				colOffset = 0;
				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ta_periodstatreport", "Period statistics report", reportLang);
				spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
				workSheet.PrintOptions.Portrait = false;
				workSheet.PrintOptions.PrintGridlines = false;
				this.showStatisticSums = showStatisticSums;
				this.showDailyStatSums = showDailyStatSums;

				if (exportFormat.Equals(FileFormat.PDF)) {
					isPDF = true;
				}
				CreateHeader(startTime, stopTime);
				CreateFooter();

				workSheet.PrintOptions.TopMargin = 1;
				workSheet.PrintOptions.BottomMargin = 0.5;
				workSheet.PrintOptions.LeftMargin = 0.25;
				workSheet.PrintOptions.RightMargin = 0.25;
				workSheet.PrintOptions.HeaderMargin = 0.15;
				workSheet.PrintOptions.FooterMargin = 0.15;
				// Printable height in pixels, from the top of the page to the bottom margin; it is
				// also the first page's limit for maxRowTopOffset.
				pageHeight = LengthUnitConverter.Convert(workSheet.PrintOptions.PageHeight - workSheet.PrintOptions.BottomMargin, LengthUnit.Inch, LengthUnit.Pixel);
				maxRowTopOffset = pageHeight;
				var allStats = StatisticsRepository.GetAll();
				CreateTableHeader(startTime, stopTime);
				// The header row has just been written and currentWsRow advanced, so this names
				// the header's name-column cell as the start of the shaded range.
				var userRangeStart = workSheet.Cells[currentWsRow - 1, 1].Name;
				foreach (var user in users) {
					if (!user.IsTimeAttendance) continue;
					// The user's write lock is held while their attendance data is read and
					// written out.
					using (user.Locker.ObjectWriteLock()) {
						if (isMonthReport) {
							CreateUserEntry(user, allStats, startTime, stopTime, predictWorktime);
						} else {
							// Splits the range into calendar-month slices. For 15 Jan to 10 Mar:
							// 15–31 Jan first, then the loop adds 1–28 Feb because 28 Feb plus one
							// month (28 Mar) is not after 10 Mar, and the tail adds 1–10 Mar.
							DateTime nextStart;
							DateTime nextStop;
							nextStart = startTime;
							nextStop = nextStart.GetLastDayOfMonth();
							if (stopTime < nextStop) { nextStop = stopTime; }
							CreateUserEntry(user, allStats, nextStart, nextStop, predictWorktime);
							while (nextStop.AddMonths(1) <= stopTime) {
								nextStart = nextStop.AddDays(1);
								nextStop = nextStart.GetLastDayOfMonth();
								if (stopTime < nextStop) { nextStop = stopTime; }
								CreateUserEntry(user, allStats, nextStart, nextStop, predictWorktime);
							}
							// The tail slice is skipped when the last slice already ended on
							// stopTime, as nextStart then lies past it.
							nextStart = nextStop.AddDays(1);
							nextStop = stopTime;
							if (nextStart <= stopTime) {
								CreateUserEntry(user, allStats, nextStart, nextStop, predictWorktime);
							}
						}
					}
					if (breakPageAfterUser) {
						// A one-pixel spacer row is added so the page break falls after the user's
						// last row.
						workSheet.Rows[currentWsRow].SetHeight(1d, LengthUnit.Pixel);
						currentWsRow++;
						AddPageBreak(currentWsRow);
					}
				}
				var userRangeEnd = workSheet.Cells[currentWsRow - 1, 1].Name;
				if (isPDF) {
					// Shades the name column from the header row down to the last user row.
					workSheet.Cells.GetSubrange(userRangeStart, userRangeEnd).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(240, 240, 240));
					SetColumnWidths();
				}
				// Runs from the last index down so removing a column does not shift the indexes
				// still to be checked; this happens after widths are set, so the legend is written
				// to the shifted layout.
				for (int i = userDataColumnWidths.Length - 1; i >= 0; i--) {
					if (userDataColumnWidths[i] < 0.001) workSheet.Columns.Remove(i);
				}
				currentWsRow++;
				CreateLegend(allStats.Where(s => s.ShowInMenus).ToList());
				// Name is built from the current year, month and UTC milliseconds plus the format
				// name; only this name is returned, not a full path.
				reportFile = "StatisticsReport_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + exportFormat.ToString();
				try {
					Save(reportFile, exportFormat);
					Log(Message.RapportGeneratorGenerateSuccess, reportName, "Generation successfully finished", null);
				} catch (Exception x) {
					Log(Message.RapportGeneratorError, reportName, "Error saving report: " + x.Message, x);
					// A save failure and any earlier failure both log and return null instead of a
					// file name.
					return null;
				}
			} catch (Exception x) {
				Log(Message.RapportGeneratorError, reportName, x.Message, x);
				return null;
			}
			return reportFile;
		}

		/// <summary>
		/// Resets the page limit relative to the row that starts the new page: new limit = position
		/// + pageHeight. With limit 700, position 680 and page height 700, addLast is 20 and the
		/// limit becomes 1380.
		/// </summary>
		private void AddPageBreak(int row, DateTime start, DateTime stop, double position) {
			AddPageBreak(row);
			var addLast = maxRowTopOffset - position;
			maxRowTopOffset += pageHeight;
			maxRowTopOffset -= addLast;
		}

		/// <summary>
		/// One row for the user and period, in the columns of CreateTableHeader: personal ID, name,
		/// department, (month), saldo, worked total, then per day the statistics of that day's work
		/// intervals (only the selected ones when a selection is given), with the day's time under
		/// them when daily sums are asked for. Statistic sums follow in a row of their own.
		/// </summary>
		private void CreateUserEntry(User user, List<Statistic> allStats, DateTime start, DateTime stop, bool predictWorktime) {
			UserAttendanceData data = TAUtils.GetUserAttendanceData(user, start, stop, predictWorktime, null, null, true);
			double rowHeight = LengthUnitConverter.Convert(dataRowHeight, LengthUnit.Millimeter, LengthUnit.Pixel);
			// The check happens once before the user row; the optional sums row below adds its
			// height without a check of its own.
			if (isPDF && lastAddedRowTopOffset + rowHeight > maxRowTopOffset) {
				AddPageBreak(currentWsRow, start, stop, lastAddedRowTopOffset);
			}
			colOffset = 0;
			WriteData(user.PersonalId, currentWsRow, colOffset++, 0);
			WriteData(user.Lastname + " " + user.Firstname, currentWsRow, colOffset++, 0);
			WriteData(DepartmentsRepository.GetName(user.DepartmentId), currentWsRow, colOffset++, 0);
			if (!isMonthReport) {
				WriteData(start.ToString("MM/yyyy"), currentWsRow, colOffset++, 0);
			}
			string saldo = DateTimeUtils.FormatTime(data.periodSaldo);
			// A month report shows period saldo and, when year data exists, the total saldo as
			// "period / total".
			if (isMonthReport && data.UserYearData != null) saldo += " / " + DateTimeUtils.FormatTime(data.UserYearData.TotalSaldo);
			WriteData(saldo, currentWsRow, colOffset++, 0);
			WriteData(DateTimeUtils.FormatTime(data.periodSum), currentWsRow, colOffset++, 0);

			var statisticSums = new Dictionary<int, int>();
			for (DateTime day = start.Date; day <= stop.Date; day = day.AddDays(1)) {
				// Only intervals starting on this day, with a positive statistic ID, of either
				// worktime record type, and in the selection if one exists, are counted.
				var dayIntervals = data.WorkIntervals.Where(w => w.startDay.Date == day && w.StatId > 0 &&
					(w.master == WorktimesRecordType.Worktime || w.master == WorktimesRecordType.Worktime2) &&
					(selectedStatIds.Count == 0 || selectedStatIds.Contains(w.StatId))).ToList();
				foreach (var w in dayIntervals) {
					// Accumulates each statistic's DayTotal over the whole slice for the sums row.
					statisticSums[w.StatId] = (statisticSums.TryGetValue(w.StatId, out int sum) ? sum : 0) + w.DayTotal;
				}
				// Each statistic is listed once per day as "[Name]"; IDs not found in allStats are
				// dropped.
				string text = string.Join(" ", dayIntervals.Select(w => w.StatId).Distinct()
					.Select(id => allStats.FirstOrDefault(st => st.Id == id)).Where(st => st != null).Select(st => "[" + st.Name + "]"));
				if (showDailyStatSums && dayIntervals.Count > 0) text += Environment.NewLine + DateTimeUtils.FormatTime(dayIntervals.Sum(w => w.DayTotal));
				// Month reports place a day by its offset from start; other reports by day of
				// month, so slice 1–10 Mar puts 5 Mar at colOffset + 4, matching the 1..31 header.
				int dayColumn = colOffset + (isMonthReport ? (day - start.Date).Days : day.Day - 1);
				if (isPDF) workSheet.Cells[currentWsRow, dayColumn].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
				WriteData(text, currentWsRow, dayColumn, 0);
			}
			lastAddedRowTopOffset += rowHeight;
			currentWsRow++;

			if (showStatisticSums && statisticSums.Count > 0) {
				string sums = string.Join("   ", statisticSums.Select(kv => new { stat = allStats.FirstOrDefault(st => st.Id == kv.Key), kv.Value })
					.Where(x => x.stat != null).Select(x => "[" + x.stat.Name + "] " + DateTimeUtils.FormatTime(x.Value)));
				// Starts in the name column; the last argument is the table column count less one,
				// which reaches the last day column when counted from column 1.
				WriteData(sums, currentWsRow, 1, periodDataCols + dayDataCols - 1);
				lastAddedRowTopOffset += rowHeight;
				currentWsRow++;
			}
		}

		private void CreateTableHeader(DateTime start, DateTime stop) {
			colOffset = 0;
			WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), currentWsRow, colOffset++, 0);
			WriteData(TranslationManager.Translate("mm_user", "User", reportLang), currentWsRow, colOffset++, 0);
			WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), currentWsRow, colOffset++, 0);
			if (!isMonthReport) {
				WriteData(TranslationManager.Translate("blk_month", "Month", reportLang), currentWsRow, colOffset++, 0);
			}
			string name;
			if (isMonthReport) name = TranslationManager.Translate("am_stat_saldo", "Saldo", reportLang) + " (" + TranslationManager.Translate("ta_period", "Period", reportLang) + " / " + TranslationManager.Translate("ta_total", "Total", reportLang) + ")";
			else name = TranslationManager.Translate("am_stat_periodSaldo", "Period saldo", reportLang);
			WriteData(name, currentWsRow, colOffset++, 0);
			WriteData(TranslationManager.Translate("ta_total", "Total", reportLang), currentWsRow, colOffset++, 0);

			if (isPDF) {
				workSheet.Rows[currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
				workSheet.Rows[currentWsRow].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
				workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
				// The first three header cells (ID, user, department) are left-aligned while the
				// rest of the row is centred.
				workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, 3, 1).Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
				// GemBox font sizes are in twentieths of a point, so 160 is 8 point.
				workSheet.Rows[currentWsRow].Style.Font.Size = 160;
				workSheet.Rows[currentWsRow].Style.Font.Name = "Arial";
				workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, periodDataCols, 1).Style.Font.Weight = ExcelFont.BoldWeight;
				workSheet.Rows[currentWsRow].Style.WrapText = true;
			}

			for (int i = 1; i <= dayDataCols; i++) {
				if (isPDF) {
					workSheet.Cells[currentWsRow, colOffset].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
					// In month reports weekend day headers are greyed; start advances one day per
					// column so it always matches the label written.
					if (isMonthReport && (start.DayOfWeek == DayOfWeek.Sunday || start.DayOfWeek == DayOfWeek.Saturday)) {
						workSheet.Cells[currentWsRow, colOffset].Style.Font.Color = SpreadsheetColor.FromArgb(200, 200, 200);
					}
				}
				// Month reports label with the actual date's day; other reports with 1 to 31.
				int day = start.Day;
				if (!isMonthReport) {
					day = i;
				}
				WriteData(day + ".", currentWsRow, colOffset++, 0);
				start = start.AddDays(1);
			}
			if (isPDF) {
				workSheet.Cells[currentWsRow, colOffset].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
				if (start.DayOfWeek == DayOfWeek.Sunday || start.DayOfWeek == DayOfWeek.Saturday) {
					workSheet.Cells[currentWsRow, colOffset - 1].Style.Font.Color = SpreadsheetColor.FromArgb(200, 200, 200);
				}
			}
			// colOffset ends one past the column after the day headers, and the next row becomes
			// current.
			colOffset++;
			currentWsRow++;
		}


		private void CreateLegend(List<Statistic> allStats) {
			// Six statistics per legend row plus a title row, each assumed 10 pixels tall for the
			// fit check; a break here does not reset maxRowTopOffset.
			int legendRows = allStats.Count / 6 + 1;
			legendRows++;
			int neededHeight = 10;
			neededHeight *= legendRows;
			if ((lastAddedRowTopOffset + neededHeight) > maxRowTopOffset) {
				AddPageBreak(currentWsRow);
			}
			string cellName = workSheet.Cells[currentWsRow, 0].Name;
			if (isPDF) {
				workSheet.Rows[currentWsRow].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
				workSheet.Rows[currentWsRow].Style.Font.Size = 180;
				workSheet.Rows[currentWsRow].Style.Font.Weight = ExcelFont.BoldWeight;
			}
			WriteData(TranslatedStrings.Legend.Translate(this.reportLang), currentWsRow, 0, 36);
			for (int i = 0; i < allStats.Count; i++) {
				if ((i) % 6 == 0) {
					currentWsRow++;
					// The ID column was already removed when hidden, so starting at 0 instead of 1
					// keeps the legend in the same visual column.
					colOffset = 1;
					if (!this.showPersonalId) colOffset = 0;
				}

				if (!isPDF) {
					WriteData($"[{allStats[i].Name}] {allStats[i].Description}", currentWsRow, colOffset++, 0);
				} else {
					workSheet.Rows[currentWsRow].Style.Font.Size = 140;
					workSheet.Rows[currentWsRow].Style.WrapText = true;
					// In PDF, statistics with a null or empty icon name get no legend entry; an
					// icon whose file is missing still gets its text.
					if (allStats[i].IconName != null) {
						if (!string.IsNullOrEmpty(allStats[i].IconName)) {
							workSheet.Cells[currentWsRow, colOffset].Style.VerticalAlignment = VerticalAlignmentStyle.Top;
							string iconPath = JDirectory.SafePathCombine(CodeksConfigManager.StatisticsIconsDirectory, allStats[i].IconName);
							if (File.Exists(iconPath)) {
								// A 12 by 12 point icon is anchored in the entry's first cell; the
								// leading spaces in the text leave room for it.
								var pic = workSheet.Pictures.Add(iconPath, workSheet.Cells[currentWsRow, colOffset].Name, 12.0d, 12.0d, LengthUnit.Point);
							}
							// In PDF the first entry of a row spans 2 columns, the second 5 and
							// the rest 7, matching the narrower user-data columns at the left.
							if (i % 6 == 0) {
								WriteData("     [" + allStats[i].Name + "] " + allStats[i].Description, currentWsRow, colOffset, 2);
								colOffset += 2;
							} else if (((i - 1) % 6) == 0) {
								WriteData("     [" + allStats[i].Name + "] " + allStats[i].Description, currentWsRow, colOffset, 5);
								colOffset += 5;
							} else {
								WriteData("     [" + allStats[i].Name + "] " + allStats[i].Description, currentWsRow, colOffset++, 7);
								colOffset += 6;
							}
						}
					}
				}
			}
		}

		private void SetColumnWidths() {
			double availablePdfPageWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Inch, LengthUnit.Pixel);
			availablePdfPageWidth -= LengthUnitConverter.Convert(workSheet.PrintOptions.RightMargin, LengthUnit.Inch, LengthUnit.Pixel);
			// About 35 % of the width goes to the user-data columns split by userDataColumnWidths,
			// and about 65 % to the day columns, each roughly 1/31 of that.
			double tableWidth = availablePdfPageWidth * 0.3499d;
			for (int i = 0; i < userDataColumnWidths.Length; i++) {
				workSheet.Columns[i].SetWidth(tableWidth * userDataColumnWidths[i], LengthUnit.Pixel);
			}
			double dayWidth = availablePdfPageWidth * 0.6499d * 0.032255d;
			int i2 = periodDataCols;
			// Every day column but the last gets dayWidth; the last is 1.3 times wider. For a
			// 30-day month, columns 5 to 33 get dayWidth and 34 gets 1.3 times that.
			for (; i2 < dayDataCols + periodDataCols - 1; i2++) {
				workSheet.Columns[i2].SetWidth(dayWidth, LengthUnit.Pixel);
			}
			workSheet.Columns[i2++].SetWidth(dayWidth * 1.3d, LengthUnit.Pixel);
			int lastCol = 36;
			// When the ID column is hidden it is still present here and removed later, so one more
			// column is sized.
			if (!showPersonalId) lastCol++;
			for (; i2 < lastCol; i2++) {
				// Filler columns up to index 32 get a day width, later ones 1 pixel; the column
				// after them shrinks its text to fit.
				workSheet.Columns[i2].SetWidth(i2 < 33 ? dayWidth : 1, LengthUnit.Pixel);
			}
			workSheet.Columns[i2].Style.ShrinkToFit = true;

			workSheet.PrintOptions.RightMargin = 0.4;
			// The margin is widened and the sheet scaled to one page wide, so the pixel widths
			// above act as proportions.
			workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
		}
	}
}
