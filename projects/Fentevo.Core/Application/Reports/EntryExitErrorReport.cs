/*
 * Builds a spreadsheet or PDF report of entry and exit problems per user. GenerateReport sets up
 * the worksheet and page layout and writes the column headers. It can also add the members of a
 * user list, then hands everything to AddUserData. AddUserData picks the locations that have both
 * an entry reader and an exit reader and fetches the hardware events once. It then replays each
 * user's entry and exit events per location in time order. Rows are written for unmatched entries,
 * unmatched exits and, when asked, stays longer than a minute limit.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Reports
{
    public class EntryExitErrorReport : ReportBase
    {
        #region private members

        private const string reportName = "EntryExitErrorReport";
        private string reportHeaderTitle;
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Next free worksheet row. CreateColumnHeaders and AddUserData both start from it and
        /// advance it, so the headers must be written before the data.
        /// </summary>
        private int currentWsRow = 0;
        /// <summary>
        /// Column indexes shared by the header row and every data row; columnPercentage holds the
        /// width share of each, in the same order.
        /// </summary>
        private int USER_COLUMN = 0;
        private int LOCATION_COLUMN = 1;
        private int TIME_IN_COLUMN = 2;
        private int TIME_OUT_COLUMN = 3;
        private int TIME_DIFFERENCE_COLUMN = 4;
        /// <summary>
        /// Shares of maxTableWidth given to the five columns in PDF output; they add up to 0.99,
        /// leaving a little slack on the page.
        /// </summary>
        private double[] columnPercentage = { 0.18, 0.37, 0.16, 0.16, 0.12 };
        /// <summary>
        /// Only a starting value: GenerateReport recomputes it from the page width before any
        /// column widths are set.
        /// </summary>
        private double maxTableWidth = 170;

        /// <summary>
        /// Read before the sheet is laid out, but only assigned Landscape at the end of a
        /// successful GenerateReport, so it takes effect on a later call on the same instance.
        /// </summary>
        private PageOrientation pageOrientation;
        private FileFormat exportFormat;
        /// <summary>
        /// Set when a PDF export is requested; it switches on row styling, fixed column widths and
        /// fitting to one page width.
        /// </summary>
        private bool isPDF = false;

        /// <summary>
        /// Pairing state for one location: the last entry and exit time seen, with
        /// DateTime.MinValue meaning none yet. AddUserData keeps one per qualifying location and
        /// clears it after each user's pass over that location.
        /// </summary>
        private class EntryExitForLocation
        {
            public DateTime Entry { get; set; }
            public DateTime Exit { get; set; }
        }

        #endregion

        #region Constructor

        public EntryExitErrorReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {        
        }
        #endregion

        #region Report Generation

        /// <summary>
        /// Returns the saved file name, or null when any step throws. TimeDifference is a limit in
        /// minutes used only when UseTimeDifference is set. ShowEntryExitErrors decides whether
        /// unmatched entries and exits are written.
        /// </summary>
        public string GenerateReport(List<User> Users, int FilterByListId, List<int> PlaceIds, DateTime FromTime, DateTime ToTime, int BetweenFromTime, int BetweenToTime, FileFormat OutputFormat, bool UseTimeDifference, int TimeDifference, bool ShowEntryExitErrors)
        {
            Log(Message.Information, reportName, "Generate start");
            exportFormat = OutputFormat;
            var fileName = string.Empty;
            reportHeaderTitle = TranslationManager.Translate("report_entry_exit_error", "Entry exit error report", reportLang);

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;
                // The page width is converted from millimetres to points and 2 points are taken
                // off, giving the table width that the column shares are applied to.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth,
                    LengthUnit.Millimeter,
                    LengthUnit.Point) - 2;

                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    // PDF rows get a small default height and wrapped text, so long names and
                    // places wrap inside fixed-width columns instead of widening them.
                    workSheet.DefaultRowHeight = 10;
                    workSheet.Cells.Style.WrapText = true;
                }

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_entry_exit_error", "Entry exit error report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;
                if (pageOrientation == PageOrientation.Landscape) workSheet.PrintOptions.Portrait = false;

                // Order matters: the column headers take the row at currentWsRow and move it on,
                // and AddUserData starts writing from the row after them.
                CreateHeader();
                CreateFooter();
                CreateColumnHeaders();

                // Members of the chosen user list are appended to the caller's own list, with no
                // check against users already in it.
                if(FilterByListId > 0)
                {
                    var userIdsFromTemplate = FentevoObjectCollection<UserListMember>.GetAll()
                        .Where(userlm => userlm.UserListId == FilterByListId)
                        .Select(ulm => ulm.UserId)
                        .ToList();

                    Users.AddRange(userIdsFromTemplate.Select(id => FentevoObjectCollection<User>.Get(id)));
                }
                
                this.AddUserData(Users, PlaceIds, FromTime, ToTime, BetweenFromTime, BetweenToTime, UseTimeDifference, TimeDifference, ShowEntryExitErrors);

                if (isPDF)
                {
                    // Widths are set only after the data is written, each column getting its share
                    // of maxTableWidth; a 200 point table, for example, gives the location column
                    // 0.37 × 200 = 74 points.
                    for (var c = 0; c < columnPercentage.Length; c++)
                    {
                        this.workSheet.Columns[c].SetWidth(maxTableWidth * columnPercentage[c], LengthUnit.Point);
                    }
                    // Scales the printout so the whole table width fits on one page.
                    this.workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // The name is made of the year and month without zero padding, then the current
                // UTC time in milliseconds, with the format name as the extension.
                fileName = "EntryExitErrorReport_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTimeUtils.GetUTCTimeInMiliseconds().ToString() + "." + OutputFormat.ToString();
                // A failed save is logged and returns null. Any earlier failure returns null as
                // well.
                try
                {
                    Save(fileName, OutputFormat);
                    Log(Message.Information, reportName, "Generation successfully finished");
                }
                catch (Exception e)
                {
                    Log(Message.Error, reportName, "Error saving report: " + e.Message, e);
                    return null;
                }
            }
            catch (Exception e)
            {
                Log(Message.Error, reportName, e.Message, e);
                return null;
            }

            pageOrientation = PageOrientation.Landscape;
            return fileName;
        }


        /// <summary>
        /// Creates the table header
        /// </summary>
        void CreateColumnHeaders()
        {
            // Writes the five header labels into the current row and advances currentWsRow by one.
            // The PDF header style covers exactly as many columns as columnPercentage has.
            var row = this.currentWsRow;
            base.WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, USER_COLUMN, 0, null);
            base.WriteData(TranslationManager.Translate("mm_place", "Location", reportLang), row, LOCATION_COLUMN, 0, null);
            base.WriteData(TranslationManager.Translate("mm_entry", "Vhod", reportLang), row, TIME_IN_COLUMN, 0, null);
            base.WriteData(TranslationManager.Translate("mm_exit", "Exit", reportLang), row, TIME_OUT_COLUMN, 0, null);
            base.WriteData(TranslationManager.Translate("takit_time_difference", "Time difference", reportLang), row, TIME_DIFFERENCE_COLUMN, 0, null);

            if (isPDF)
            {
                base.SetTableHeaderStyle(workSheet.Rows[row], columnPercentage.Length);
            }
            this.currentWsRow++;
        }

        #endregion

        #region Header creation

        /// <summary>
        /// Writes the user's name in the first column of its own row, above that user's data rows.
        /// In PDF that row gets a light grey fill and a font size of 220, which GemBox counts in
        /// twips, that is 11 points.
        /// </summary>
        private void InsertUserName(string name, int row)
        {
            base.WriteData(name, row, USER_COLUMN, 0, null);
            if(isPDF)
            {
                workSheet.Rows[row].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(220, 220, 220));
                workSheet.Rows[row].Style.Font.Size = 220;
            }
        }

        #endregion

        #region Data Insertion
        /// <summary>
        /// Inserts data into the excel table 
        /// </summary>
        private void AddUserData(List<User> users, List<int> PlaceIds, DateTime FromTime, DateTime ToTime, int BetweenFromTime, int BetweenToTime, bool UseTimeDifference, int TimeDifference, bool ShowEntryExitErrors)
        {
            // Works on a local row counter and writes it back to currentWsRow at the end.
            var row = this.currentWsRow;
            int count = 0;
            // Keyed by location id. Only locations that can tell entries from exits get an entry
            // here, and only those are reported.
            var locationsList = new Dictionary<int, EntryExitForLocation>();

            // Candidate locations are the places that are not readers themselves; their reader
            // children decide whether they qualify.
            var locations = PlacesRepository.All().Where(p => p.Type != PlaceTypes.Readers).ToList();
            foreach(var location in locations)
            {
                if (location.PlacesList == null) continue;

                var sublocations = location.PlacesList
                    .Where(pl => pl.Type == PlaceTypes.Readers)
                    .ToList();

                if (sublocations.Count == 0) continue;

                var readersRegist = 0;
                var readersCancel = 0;

                foreach (var sublocation in sublocations)
                {
                    // A reader child counts only when it has a connected reader whose Direction
                    // parameter belongs to that reader. Value "1" counts as an entry reader, "2"
                    // as an exit reader, and anything else is ignored.
                    if (sublocation.ConnectedReader > 0)
                    {
                        var Reader = HardwareRepository.GetReaderById(sublocation.ConnectedReader);
                        if(Reader != null)
                        {
                            var param = Reader.Parameters.FirstOrDefault(param => param.Keyword == "Direction" && param.Parent == Reader.Id);
                            if (param != null)
                            {
                                switch (param.Value)
                                {
                                    case "1":
                                        readersRegist++;
                                        break;
                                    case "2":
                                        readersCancel++;
                                        break;
                                }
                            }
                        }                       
                    }
                }

                // A location qualifies only with at least one reader of each direction: two entry
                // readers and one exit reader qualify, while three entry readers alone do not.
                if (readersRegist > 0 && readersCancel > 0)
                {
                    locationsList.Add(location.Id, new EntryExitForLocation { Entry = DateTime.MinValue, Exit = DateTime.MinValue });
                }
            }

            // All events for the chosen places and time window are fetched in one call, then
            // filtered per user in memory.
            var aTSV = HardwareEventsRepository.FindEvents(FromTime, ToTime, PlaceIds, null, null, null, null, ref count, BetweenFromTime, BetweenToTime, true, null, false, 0, 500000);

            // Users are handled in card order, each user's block of rows following the previous
            // one.
            foreach (var user in users.OrderBy(u => u.Card))
            {
                // Makes sure the name row is written once, just before the user's first reported
                // row, and not at all for a user with nothing to report.
                bool isFirstRowPassed = false;

                var userEvents = aTSV.Where(ev => ev.UserId == user.Id).ToList();

                // Users with no events in the window produce no rows.
                if (userEvents.Count == 0) continue;

                foreach (var location in locationsList)
                {
                    var locationName = string.Empty;

                    var locationContainer = PlacesRepository.GetPlace(location.Key);
                    if (locationContainer != null)
                        locationName = locationContainer.Name;

                    // All child place ids count here, not only reader children, so events at any
                    // child place of the location are paired.
                    var sublocations = PlacesRepository.GetPlace(location.Key).PlacesList.Select(pl => pl.Id).ToList();

                    var finalEvents = userEvents.Where(ue => sublocations.Contains(ue.PlaceId)).ToList();

                    // Only entry and exit events take part. They are replayed in time order, so
                    // each one is compared with the state left by the one before.
                    foreach (var upe in finalEvents.Where(upe => upe.EventId == EventNumbers.Entry ||
                           upe.EventId == EventNumbers.Exit).OrderBy(upe => upe.EventTime))
                    {
                        switch (upe.EventId)
                        {
                            case EventNumbers.Entry:

                                // An entry while an earlier entry is still open (entry set, no
                                // exit) means an exit was missed. A row is written with this
                                // entry's time and --:-- for exit and difference, and the exit
                                // cell is marked red.
                                if (ShowEntryExitErrors && locationsList[location.Key].Entry != DateTime.MinValue && locationsList[location.Key].Exit == DateTime.MinValue)
                                {
                                    if (!isFirstRowPassed)
                                    {
                                        InsertUserName(user.LastAndFirstName, row++);
                                        isFirstRowPassed = true;
                                    }

                                    base.WriteData(locationName, row, LOCATION_COLUMN, 0, null);
                                    var eventTime = upe.EventTime;
                                    base.WriteData(eventTime.ToString(), row, TIME_IN_COLUMN, 0, null);
                                    base.WriteData("--:--", row, TIME_OUT_COLUMN, 0, null);
                                    CenterInvalidData(row, TIME_OUT_COLUMN);
                                    base.WriteData("--:--", row, TIME_DIFFERENCE_COLUMN, 0, null);
                                    CenterInvalidData(row, TIME_DIFFERENCE_COLUMN);


                                    RowDataError(row, TIME_OUT_COLUMN);


                                    row++;
                                }

                                // Every entry, reported or not, starts a new open stay from this
                                // event.
                                locationsList[location.Key].Entry = upe.EventTime;
                                locationsList[location.Key].Exit = DateTime.MinValue;
                                break;

                            case EventNumbers.Exit:

                                // An exit is an error when the stay is already closed or no entry
                                // is open: entry 08:00, exit 12:00, exit 12:05 flags the 12:05
                                // exit. The state is then cleared so the next entry starts fresh.
                                if (ShowEntryExitErrors && (
                                    (locationsList[location.Key].Exit != DateTime.MinValue ||
                                     locationsList[location.Key].Entry == DateTime.MinValue)))
                                {
                                    if (!isFirstRowPassed)
                                    {
                                        InsertUserName(user.LastAndFirstName, row++);
                                        isFirstRowPassed = true;
                                    }

                                    base.WriteData(locationName, row, LOCATION_COLUMN, 0, null);
                                    base.WriteData("--:--", row, TIME_IN_COLUMN, 0, null);
                                    CenterInvalidData(row, TIME_IN_COLUMN);

                                    var eventTime = upe.EventTime;
                                    base.WriteData(eventTime.ToString(), row, TIME_OUT_COLUMN, 0, null);
                                    base.WriteData("--:--", row, TIME_DIFFERENCE_COLUMN, 0, null);
                                    CenterInvalidData(row, TIME_DIFFERENCE_COLUMN);

                                    RowDataError(row, TIME_IN_COLUMN);

                                    row++;

                                    locationsList[location.Key].Entry = DateTime.MinValue;
                                    locationsList[location.Key].Exit = DateTime.MinValue;
                                }
                                else if (locationsList[location.Key].Entry != DateTime.MinValue)
                                {
                                    // Closes the open stay. With ShowEntryExitErrors off, an exit
                                    // with no open entry is dropped without a row.
                                    locationsList[location.Key].Exit = upe.EventTime;
                                }
                                break;
                        }

                        // Once a stay has both ends and the limit is in use, it is checked and
                        // then cleared whatever the outcome. Without UseTimeDifference the closed
                        // stay stays set, so a following exit is reported as a second exit.
                        if (UseTimeDifference &&
                           locationsList[location.Key].Entry != DateTime.MinValue &&
                           locationsList[location.Key].Exit != DateTime.MinValue)
                        {
                            var entry = locationsList[location.Key].Entry;
                            var exit = locationsList[location.Key].Exit;

                            var timeDifference = (exit - entry);

                            // Only stays strictly longer than the limit are reported. With
                            // TimeDifference 480, entry 08:00 and exit 17:30 give 570 minutes and
                            // a row showing 09:30:00, while exactly 480 minutes gives no row.
                            if (timeDifference.TotalMinutes > TimeDifference)
                            {
                                if (!isFirstRowPassed)
                                {
                                    InsertUserName(user.LastAndFirstName, row++);
                                    isFirstRowPassed = true;
                                }

                                base.WriteData(locationName, row, LOCATION_COLUMN, 0, null);
                                base.WriteData(entry.ToString(), row, TIME_IN_COLUMN, 0, null);
                                base.WriteData(exit.ToString(), row, TIME_OUT_COLUMN, 0, null);
                                // Hours include whole days, so a 1 day 2:05 stay shows as
                                // 26:05:00.
                                string difference = string.Format("{0:00}:{1:00}:{2:00}", (int)timeDifference.TotalHours, timeDifference.Minutes, timeDifference.Seconds);
                                base.WriteData(difference, row, TIME_DIFFERENCE_COLUMN, 0, null);

                                RowDataError(row, TIME_DIFFERENCE_COLUMN);

                                row++;
                            }

                            locationsList[location.Key].Entry = DateTime.MinValue;
                            locationsList[location.Key].Exit = DateTime.MinValue;
                        }

                    }

                    // State is cleared after each location, so a stay left open by one user never
                    // pairs with another user's events.
                    locationsList[location.Key].Entry = DateTime.MinValue;
                    locationsList[location.Key].Exit = DateTime.MinValue;
                }
            }

            // In PDF the row after the last data row gets a top border and bold text, closing the
            // table; the difference column is centred.
            if (isPDF)
            {
                workSheet.Columns[TIME_DIFFERENCE_COLUMN].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                workSheet.Rows[row].Style.Borders.SetBorders(MultipleBorders.Top, SpreadsheetColor.FromArgb(0, 0, 0), LineStyle.Thin);
                workSheet.Rows[row].Style.Font.Weight = ExcelFont.BoldWeight;
            }

            this.currentWsRow = row;
        }

        /// <summary>
        /// Marks a single cell red and bold: the --:-- cell of a missing entry or exit, or the
        /// difference of a stay over the limit.
        /// </summary>
        private void RowDataError(int row, int column)
        {
            this.workSheet.Cells[row, column].Style.Font.Color = SpreadsheetColor.FromName(ColorName.Red);
            this.workSheet.Cells[row, column].Style.Font.Weight = ExcelFont.BoldWeight;
        }

        /// <summary>
        /// Centres the --:-- placeholders within their cells.
        /// </summary>
        private void CenterInvalidData(int row, int column)
        {
            this.workSheet.Cells[row, column].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
        }
        #endregion
    }
}
