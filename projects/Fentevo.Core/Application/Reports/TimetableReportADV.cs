/*
 * Builds a one-sheet timetable report as an HTML file from a stored timetable. GenerateReport
 * prepares the sheet, loads the timetable, and then has PrintTimetableHeader write a two-row
 * banner followed by PrintTimetableIntervals, which writes one row per interval through
 * PrintInterval. The printing methods share the currentWsRow and currentWsCol cursors and the
 * timetable field, so the header must be printed first: it leaves the row cursor three rows lower,
 * where the interval rows begin. Column widths are set last from columnPercentage, and the file is
 * saved as HTML under a name built from the current year, month and a millisecond timestamp.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using IntervalTypesCollection = Fentevo.Application.Repositories.IntervalTypesCollection;

namespace Fentevo.Application.Reports
{
    public class TimetableReportADV : ReportBase
    {
        private const string reportName = "TimetableReport";
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Starts at 170 but is always replaced in GenerateReport by the printable page width
        /// before any column width is computed from it.
        /// </summary>
        double maxTableWidth = 170; // val in cm

        private string reportHeaderTitle;

        /// <summary>
        /// One share of maxTableWidth for each of the 14 sheet columns. The shares add up to
        /// exactly 1.0 (0.672 for the first six plus 8 × 0.041), so the columns fill the computed
        /// width. For example, a 20 cm width gives column 1 a width of 20 × 0.154 = 3.08 cm.
        /// </summary>
        double[] columnPercentage = { 0.02, 0.154, 0.116, 0.110, 0.136, 0.136, 0.041, 0.041, 0.041, 0.041, 0.041, 0.041, 0.041, 0.041 };

        /// <summary>
        /// Passed as the last argument of WriteData when the timetable name is written at column 0.
        /// </summary>
        private const int TIMETABLE_NAME_MERGE = 3;

        /// <summary>
        /// Passed as the last argument of WriteData for the valid-days text. Starting at column 6,
        /// eight columns reach the 14th and last column in columnPercentage.
        /// </summary>
        private const int INTERVAL_VALIDDAYS_MERGE = 8;

        /// <summary>
        /// Interval row positions 0 to 3. PrintInterval reaches these positions by stepping
        /// currentWsCol up from 0 rather than by using these constants.
        /// </summary>
        private const int INTERVAL_COLOR_COLUMN = 0;
        private const int INTERVAL_NAME_COLUMN = 1;
        private const int INTERVAL_TIME_COLUMN = 2;
        private const int INTERVAL_BUTTON_COLUMN = 3;

        /// <summary>
        /// Header row positions: the timetable name goes at 0, and the night-work labels go at 4
        /// with their times in column 5.
        /// </summary>
        private const int TIMETABLE_NAME_COLUMN = 0;
        private const int TIMETABLE_NIGHTWORK_COLUMN = 4;

        // indexy
        private int currentWsRow = 0;
        /// <summary>
        /// Shared write cursors. The header and each interval row move them, and the interval code
        /// reads the column value that PrintInterval leaves behind.
        /// </summary>
        private int currentWsCol = 0;

        // ostatni pouzity domain objekt
        private Timetable timetable;


        public TimetableReportADV(ReportCreatorInfo creatorInfo)
            : base(creatorInfo)
        {
        }

        /// <summary>
        /// Returns the file name, or null if anything fails while the sheet is built or saved.
        /// </summary>
        public string GenerateReport(int timetableId)
        {
            Log(Message.REPORT_INFO, reportName, "Generate start", null);
            string filename = string.Empty;
            // Stored in a field, presumably for use by CreateHeader, which runs later in this
            // method.
            reportHeaderTitle = TranslationManager.Translate("mm_TimetableReport", "Timetable report", reportLang);

            try
            {
                #region pozadavky

                this.workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                this.workSheet.PrintOptions.PrintGridlines = false;
                this.workSheet.PrintOptions.LeftMargin = 0.35;
                this.workSheet.PrintOptions.RightMargin = 0.35;

                // Takes page width minus the right margin, converts it from millimetres to
                // centimetres, and uses the result as the base for every column width.
                maxTableWidth = GemBox.Spreadsheet.LengthUnitConverter.Convert(this.workSheet.PrintOptions.PageWidth - this.workSheet.PrintOptions.RightMargin,
                                                                    LengthUnit.Millimeter,
                                                                    LengthUnit.Centimeter);

                // Wrapping is set on the whole sheet before any cell is written, so long names and
                // valid-days lists wrap inside their fixed widths.
                this.workSheet.Cells.Style.WrapText = true;

                #endregion
                //specifikace dokumentu

                this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("mm_TimetableReport", "Timetable report", reportLang);
                this.spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = Managers.CodeksConfigManager.CompanyName;

                this.CreateHeader();
                this.CreateFooter();
                this.workSheet.Cells.Style.VerticalAlignment = VerticalAlignmentStyle.Center;

                // If no timetable is found, both print steps are skipped. The sheet then keeps
                // only its header, footer and column widths, and it is still saved, so a file name
                // is returned.
                this.timetable = TimetablesRepository.Get(timetableId);
                if (this.timetable != null)
                {
                    PrintTimetableHeader();
                    PrintTimetableIntervals();
                }
                // Widths are applied after all rows are written, one column per entry in
                // columnPercentage.
                for (int col = 0; col < columnPercentage.Length; col++)
                {
                    // nastaveni sirky sloupcu dle procentualni hodnoty                
                    this.workSheet.Columns[col].SetWidth(maxTableWidth * columnPercentage[col], LengthUnit.Centimeter);
                }

                this.workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                // The month is not zero-padded, so March appears as "_3_". The millisecond
                // timestamp keeps names from repeated runs apart.
                filename = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + FileFormat.HTML;


            }
            catch (Exception ex)
            {
                // Any failure while the sheet is built ends here with null, before anything is
                // saved. Examples are a non-hex interval colour or a translation shorter than
                // three characters.
                Log(Message.ERROR, reportName, ex.Message, ex);
                return null;
            }
            try
            {
                // Saving has its own catch, so save errors are logged with their own prefix. They
                // also make the method return null.
                base.Save(filename, FileFormat.HTML);
                Log(Message.REPORT_INFO, reportName, "Generation successfully finished", null);
            }
            catch (Exception ex)
            {
                Log(Message.ERROR, reportName, "Error saving report: " + ex.Message, ex);
                return null;
            }
            return filename;
        }

        /// <summary>
        /// Writes one row per interval, in the order the timetable's Intervals collection yields
        /// them, starting at the row the header left in currentWsRow.
        /// </summary>
        private void PrintTimetableIntervals()
        {
            foreach (Interval it in timetable.Intervals)
            {
                string intName = it.Name;
                string intColor = it.RgbColor;
                string timeBeginning = DateTimeUtils.FormatTime(it.StartMin);
                string timeEnd = DateTimeUtils.FormatTime(it.StopMin);
                int itButton = it.Button;
                // Each label keeps a trailing space. A type not handled in the switch below gets
                // no time appended, so the cell shows the bare label.
                string strStartAt = TranslationManager.Translate(TranslatedStrings.TimetableEditor.StartAt, reportLang) + " ";
                string strStopAt = TranslationManager.Translate(TranslatedStrings.TimetableEditor.StopAt, reportLang) + " ";
                IntervalType type = IntervalTypesCollection.Instance.GetType(it.Type);
                string strIntervalType = TranslationManager.Translate(type.translateKeyword, reportLang);

                // The type decides which boundary times are shown: IN adds the start time, OUT
                // adds the stop time, and NONE adds both.
                switch (it.Type)
                {
                    case IntervalTypes.ATTENDANCE_IN:
                        strStartAt += DateTimeUtils.FormatTime(it.StartAt);
                        break;
                    case IntervalTypes.ATTENDANCE_OUT:
                        strStopAt += DateTimeUtils.FormatTime(it.StopAt);
                        break;
                    case IntervalTypes.ATTENDANCE_NONE:
                        strStartAt += DateTimeUtils.FormatTime(it.StartAt);
                        strStopAt += DateTimeUtils.FormatTime(it.StopAt);
                        if (it.StartAtModifier == StartAtModifierType.AfterTimetableStart)
                            strStartAt = string.Empty;
                        break;
                }

                // These checks run for every interval type. A start tied to the timetable start,
                // or a stop tied to its end, leaves that cell empty even when the switch filled
                // it.
                if (it.StartAtModifier == StartAtModifierType.AfterTimetableStart)
                {
                    strStartAt = string.Empty;
                }
                if (it.StopAtModifier == StopAtModifierType.BeforeTimetableEnd)
                {
                    strStopAt = string.Empty;
                }

                // Builds a space-separated list from the first three characters of each translated
                // day label. An asterisk marks exclusive holiday or rest days. For example, Monday
                // plus an exclusive Holiday gives the first three letters of the Monday label, a
                // space, the first three letters of the Holiday label, "*", and a trailing space.
                string validDays = "";
                if (it.Monday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterMonday, reportLang).Substring(0, 3) + " ";
                if (it.Tuesday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterTuesday, reportLang).Substring(0, 3) + " ";
                if (it.Wednesday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterWednesday, reportLang).Substring(0, 3) + " ";
                if (it.Thursday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterThursday, reportLang).Substring(0, 3) + " ";
                if (it.Friday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterFriday, reportLang).Substring(0, 3) + " ";
                if (it.Saturday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterSaturday, reportLang).Substring(0, 3) + " ";
                if (it.Sunday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterSunday, reportLang).Substring(0, 3) + " ";
                if (it.Holiday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterHoliday, reportLang).Substring(0, 3) + (it.HolidayExclusive ? "*" : "") + " ";
                if (it.Restday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterRestday, reportLang).Substring(0, 3) + (it.RestdayExclusive ? "*" : "") + " ";
                if (it.Plusday) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterPlusday, reportLang).Substring(0, 3) + " ";
                if (it.SplitTime) validDays += TranslationManager.Translate(TranslatedStrings.TimetableEditor.LetterSplitTime, reportLang).Substring(0, 3) + " ";

                this.PrintInterval(intColor, strIntervalType, intName, timeBeginning, timeEnd, itButton, strStartAt, strStopAt, validDays);
                // GemBox font sizes are in twentieths of a point, so 200 is 10 pt. The same unit
                // gives 8 pt for 160 and 13 pt for 260 in the header.
                this.workSheet.Rows[this.currentWsRow].Style.Font.Size = 200;
                this.workSheet.Rows[currentWsRow].Style.Borders.SetBorders(MultipleBorders.Bottom, SpreadsheetColor.FromArgb(0xD3D3D3), LineStyle.Thin);
                // After PrintInterval returns, currentWsCol is 6, so this right-aligns the
                // valid-days cell.
                this.workSheet.Cells[currentWsRow, currentWsCol].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                // Moves down one row for each interval written.
                this.currentWsRow++;
            }
        }

        /// <summary>
        /// Fills one interval row from column 0 to column 6, advancing currentWsCol once before
        /// each cell after the first.
        /// </summary>
        private void PrintInterval(string color, string genName, string desc,
                                    string startTime, string stopTime, int Button,
                                    string startAt, string stopAt, string validDays)
        {
            // Column 0 holds no text. It is a solid swatch of the interval colour, separated from
            // neighbouring swatches by a thick white border.
            this.currentWsCol = 0;
            // The colour string is parsed as a hexadecimal integer, so "FF0000" becomes 16711680.
            // A null or non-hex value throws and makes GenerateReport return null.
            this.workSheet.Cells[this.currentWsRow, this.currentWsCol].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(Int32.Parse(color, System.Globalization.NumberStyles.HexNumber)));
            this.workSheet.Cells[this.currentWsRow, this.currentWsCol].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Top | MultipleBorders.Bottom | MultipleBorders.Right, SpreadsheetColor.FromName(ColorName.White), LineStyle.Thick);

            this.currentWsCol++;
            // genName is the translated interval type and desc is the interval's own name. For
            // example, a type "Work" with a name "Morning" gives "Work (Morning)". A blank name,
            // or one equal to the type, leaves only the type.
            string name = genName;
            if ((desc != name) && (!string.IsNullOrWhiteSpace(desc)))
            {
                name = name + " (" + desc + ")";
            }
            this.WriteData(name, this.currentWsRow, this.currentWsCol);

            this.currentWsCol++;
            string time = startTime + " - " + stopTime;
            this.WriteData(time, this.currentWsRow, this.currentWsCol);

            this.currentWsCol++;
            string button = TranslationManager.Translate(TranslatedStrings.TimetableEditor.btnButton, reportLang) + " " + Button.ToString();
            this.WriteData(button, this.currentWsRow, this.currentWsCol);

            this.currentWsCol++;
            this.WriteData(startAt, this.currentWsRow, this.currentWsCol);

            this.currentWsCol++;
            this.WriteData(stopAt, this.currentWsRow, this.currentWsCol);

            this.currentWsCol++;
            this.WriteData(validDays, this.currentWsRow, this.currentWsCol, INTERVAL_VALIDDAYS_MERGE);
        }


        /// <summary>
        /// Writes a two-row banner at currentWsRow. The top row holds the name, night-work labels
        /// and day abbreviations, and the row below holds the matching times, so every pair is
        /// written at currentWsRow and currentWsRow + 1.
        /// </summary>
        private void PrintTimetableHeader()
        {
            this.currentWsCol = TIMETABLE_NAME_COLUMN;
            this.WriteData(timetable.Name, this.currentWsRow, this.currentWsCol, TIMETABLE_NAME_MERGE);
            this.currentWsCol = TIMETABLE_NIGHTWORK_COLUMN;
            this.WriteData(TranslationManager.Translate(TranslatedStrings.Timetable.LabelNightWorkStart, "Night work start", reportLang), this.currentWsRow, this.currentWsCol);
            this.workSheet.Cells[this.currentWsRow, this.currentWsCol].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            this.WriteData(TranslationManager.Translate(TranslatedStrings.Timetable.LabelNightWorkEnd, "Night work end", reportLang), this.currentWsRow + 1, this.currentWsCol);
            this.workSheet.Cells[this.currentWsRow + 1, this.currentWsCol].Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
            this.currentWsCol++;
            // Both night-work times come from global TASettings, not from this timetable, and are
            // converted from a TimeSpan to whole minutes.
            this.WriteData(DateTimeUtils.FormatTime((int)TASettings.NightWorkNewDay.TotalMinutes), this.currentWsRow, this.currentWsCol);
            this.workSheet.Cells[this.currentWsRow, this.currentWsCol].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
            this.WriteData(DateTimeUtils.FormatTime((int)TASettings.NightWork.TotalMinutes), this.currentWsRow + 1, this.currentWsCol);
            this.workSheet.Cells[this.currentWsRow + 1, this.currentWsCol].Style.HorizontalAlignment = HorizontalAlignmentStyle.Left;
            this.currentWsCol++;

            // Columns 6 to 13 pair each day, plus holiday, with its work time. Each day name is
            // cut to three characters, so a shorter translation throws.
            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.MondayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkMonday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.TuesdayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkTuesday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.WednesdayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkWensday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.ThursdayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkThursday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.FridayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkFriday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.SaturdayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkSaturday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.SundayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkSunday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            this.WriteData(TranslationManager.Translate(TranslatedStrings.TimetableEditor.HolidayName, reportLang).Substring(0, 3),
                            this.currentWsRow, this.currentWsCol);
            this.WriteData(DateTimeUtils.FormatTime(timetable.WorkHoliday), this.currentWsRow + 1, this.currentWsCol);
            this.currentWsCol++;

            // Styles a 14-column by 2-row block from column 0, using dark red fill with bold white
            // 8 pt text.
            this.workSheet.Cells.GetSubrangeRelative(this.currentWsRow, 0, columnPercentage.Length, 2).Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(0x7D2121));
            this.workSheet.Cells.GetSubrangeRelative(this.currentWsRow, 0, columnPercentage.Length, 2).Style.Font.Size = 160;
            this.workSheet.Cells.GetSubrangeRelative(this.currentWsRow, 0, columnPercentage.Length, 2).Style.Font.Color = SpreadsheetColor.FromName(ColorName.White);
            this.workSheet.Cells.GetSubrangeRelative(this.currentWsRow, 0, columnPercentage.Length, 2).Style.Font.Weight = ExcelFont.BoldWeight;
            this.workSheet.Cells.GetSubrangeRelative(this.currentWsRow, 0, columnPercentage.Length, 2).Style.VerticalAlignment = VerticalAlignmentStyle.Center;
            
            // Enlarges only the timetable name cell, and it must come after the block styling
            // above, which would otherwise overwrite it.
            this.workSheet.Cells[this.currentWsRow, 0].Style.Font.Size = 260;
            // The third row is left empty at 2 cm high as a spacer. Advancing the cursor by 3
            // starts the interval rows below it.
            this.workSheet.Rows[this.currentWsRow + 2].SetHeight(2, LengthUnit.Centimeter);
            this.currentWsRow += 3;
        }
    }
}
