/*
 * Builds a key manager report as a spreadsheet (saved in the requested format) that shows, for
 * each key manager controller, one block per key slot with the last user action and, when asked,
 * the live slot status. GetKeyManagerControllers collects controllers and their readers, fetches
 * their hardware events in one query, and fills each reader through either UpdateStatusForFifoSlot
 * or UpdateStatus. GenerateReport sets up the sheet, calls GetKeyManagerControllers, and then lays
 * the results out with CreateBody, which writes status text through WriteStatusData. The fields
 * are layout state shared by GenerateReport and CreateBody: the column count and PDF flag must be
 * set before CreateBody runs.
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
using Fentevo.Models.Fifo;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Models;

namespace Fentevo.Application.Reports
{
    public class KeyManagerReportADV : ReportBase
    {
        /// <summary>
        /// Used as the log source and as the prefix of the saved file name.
        /// </summary>
        private const string reportName = "KeyManagerReport";
        /// <summary>
        /// Height, in millimeters, of the spacer rows between controller headers and reader bands
        /// in PDF output.
        /// </summary>
        private const int EMPTY_BORDER_SIZE = 2;

        /// <summary>
        /// Initial value is 222; GenerateReport replaces it with the printable page width in
        /// millimeters before any column widths are computed.
        /// </summary>
        private double maxTableWidth = 555d * 40 / 100;
        /// <summary>
        /// Ten reader columns for non-PDF output; PDF output switches this to 21, so that data
        /// columns alternate with narrow padding columns.
        /// </summary>
        private int numberOfColumns = 10;
        /// <summary>
        /// Counts controller headers and reader bands written since the last PDF page break; once
        /// it exceeds 4, a page break is inserted and the count restarts at 1.
        /// </summary>
        private int numberOfReaderRows = 0;
        /// <summary>
        /// Worksheet row where the next controller header goes; CreateBody advances it after each
        /// controller.
        /// </summary>
        private int currentWsRow = 0;
        private bool isPDF = false;

        public KeyManagerReportADV(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }

        /// <summary>
        /// Returns one KeyManagerController per matching key manager. A null placeIds means no
        /// place filter; an empty result is returned early, before any event query. The checkStatus
        /// and generatedTime arguments only affect the connection and current-status checks done
        /// per reader.
        /// </summary>
        public static List<KeyManagerController> GetKeyManagerControllers(List<int> placeIds, DateTime eventTime, bool checkStatus, DateTime generatedTime)
        {
            List<KeyManagerController> controllers = new List<KeyManagerController>();
            HashSet<string> keyHolderCards = new HashSet<string>(UsersRepository.GetUsersByCardType(UserCardType.KEY_HOLDER).Select(u => u.Card));

            // Only these three controller types count as key managers; every other controller type
            // is ignored.
            List<Controller> keymanagers = FentevoObjectCollection<Controller>.GetAll()
                                                            .Where(c => c.Type == ControllerType.KEY_MANAGER ||
                                                                        c.Type == ControllerType.KEY_MANAGER_12_READERS ||
                                                                        c.Type == ControllerType.KEY_MANAGER_32_READERS_A)
                                                            .ToList();
            // Keeps a controller if at least one of its readers is connected to any of the
            // requested places.
            if (placeIds != null)
                keymanagers = keymanagers.Where(c => c.Readers.Select(r => r.ConnectedPlaceId).Intersect(placeIds).Any()).ToList();

            if (!keymanagers.Any()) return controllers;

            // Events for all selected controllers are loaded in one call and then split per
            // controller below, instead of being queried once per controller.
            IEnumerable<HardwareEvent> currentKeyManagerEvents = HardwareEventsRepository.GetKeyManagerStatusAndLastUserActionEvents(keymanagers.Select(c => c.Id).ToList(), eventTime);

            foreach (Controller controller in keymanagers)
            {
                // The controller's reader entries are sized from the device's maximum reader
                // count, so readers are matched to them by number below.
                KeyManagerController kmc = new KeyManagerController(FentevoDevices.GetByControllerType(controller.Type).maxReaders);
                kmc.ControllerId = controller.Id;
                kmc.ControllerName = controller.Name;

                //kontroleru je pridat parametr Place a ten potom povazovat za kontroler pozici
                //(exituje na nem zapouzdreni, bohuzial exituji i kontrolery, ktere nemaji tento parametr)
                ControllerParameter placeParam = controller.Parameters.FirstOrDefault(p => p.Keyword == "Place");
                // A controller whose Place parameter is missing, not an integer, or names an
                // unknown place keeps its own name and the default ControllerPosition, which
                // CreateBody uses for sorting.
                if (placeParam != null && int.TryParse(placeParam.Value, out int placeId))
                {
                    Place place = FentevoObjectCollection<Place>.GetIfSet(placeId);
                    if (place != null)
                    {
                        kmc.ControllerPosition = place.Position;
                        kmc.ControllerName = place.Name;
                        kmc.PlaceId = place.Id;
                    }
                }


                // Deferred filter: it is evaluated each time a status method enumerates it.
                IEnumerable<HardwareEvent> keyManagerEvents = currentKeyManagerEvents.Where(e => e.ControllerId == controller.Id);
                foreach (Reader reader in controller.Readers)
                {
                    KeyManagerReader kmr = kmc.Readers.FirstOrDefault(r => r.ReaderNumber == reader.ReaderNumber);
                    // Readers whose number has no matching entry in kmc.Readers are skipped.
                    if (kmr == null) continue;

                    Place slotSlace = FentevoObjectCollection<Place>.GetIfSet(reader.ConnectedPlaceId);
                    // The connected place's name takes priority over the reader's own name.
                    kmr.ReaderName = slotSlace?.Name ?? reader.Name;

                    // fifo řešení
                    FifoApplianceStateHolder activeFifoAppliance = null;

                    // Any reader with a connected place takes the slot path, even when no
                    // appliance is found; in that case the slot status stays null and no status is
                    // set from it.
                    if (slotSlace != null)
                    {
                        if (HardwareManager.Instance.IsFifoSlot(slotSlace.Id))
                        {
                            // A FIFO appliance is looked up first; the extended key manager
                            // appliance is only a fallback when no FIFO appliance was found.
                            activeFifoAppliance = HardwareManager.Instance.GetFifoApplianceBySlotPlaceId(slotSlace.Id);
                        }

                        if (activeFifoAppliance == null && HardwareManager.Instance.IsExtendedSlot(slotSlace.Id))
                        {
                            activeFifoAppliance = HardwareManager.Instance.GetExtendedKMApplianceBySlotPlaceId(slotSlace.Id);
                        }

                        UpdateStatusForFifoSlot(ref kmc, ref kmr, slotSlace, checkStatus, keyManagerEvents, generatedTime, reader, activeFifoAppliance);
                    }
                    else
                    {
                        // Readers without a connected place get their status from the controller's
                        // hardware events instead.
                        UpdateStatus(ref kmc, ref kmr, checkStatus, keyManagerEvents, generatedTime, reader);
                    }
                }

                controllers.Add(kmc);
            }


            return controllers;
        }

        /// <summary>
        /// Maps the appliance's slot status onto the reader and, when status checking is on, marks
        /// the controller connected from recent reader events. Unlike UpdateStatus, the reader's
        /// current status here comes only from the slot, never from events.
        /// </summary>
        private static void UpdateStatusForFifoSlot(ref KeyManagerController kmc, ref KeyManagerReader kmr, Place place, bool checkStatus, IEnumerable<HardwareEvent> currentKeyManagerEvents, DateTime generatedTime, Reader reader, FifoApplianceStateHolder fifoApplianceStateHolder)
        {
            // A null appliance or an unknown place makes slotInfo and kmStatus null, so no case of
            // the switch matches and the reader keeps its existing values.
            var slotInfo = fifoApplianceStateHolder?.GetSlotInfoByPlaceId(place.Id);
            var kmStatus = slotInfo?.Status;
            User user = null;

            switch (kmStatus)
            {
                case FifoSlotStatuses.LOCKED:
                    kmr.CurrentStatus = KeyManagerStatus.KEY_UNDEFINED;
                    break;
                case FifoSlotStatuses.UNLOCKED:
                    kmr.CurrentStatus = KeyManagerStatus.KEY_AVAILABLE;
                    // User, event time and event status are filled only for unlocked and rented
                    // slots; a missing LastUserId is looked up as 0, and a missing change time
                    // becomes DateTime.MinValue.
                    user = UsersRepository.GetUser(slotInfo?.SlotData?.LastUserId ?? 0);
                    kmr.UserName = user?.LastAndFirstName ?? string.Empty;
                    kmr.EventTime = slotInfo?.SlotData?.LastChange ?? DateTime.MinValue;
                    kmr.EventStatus = KeyManagerStatus.KEY_HOLDER_IN;
                    break;
                case FifoSlotStatuses.RENTED:
                    kmr.CurrentStatus = KeyManagerStatus.KEY_ISSUED;
                    user = UsersRepository.GetUser(slotInfo?.SlotData?.LastUserId ?? 0);
                    kmr.UserName = user?.LastAndFirstName ?? string.Empty;
                    kmr.EventTime = slotInfo?.SlotData?.LastChange ?? DateTime.MinValue;
                    kmr.EventStatus = KeyManagerStatus.KEY_HOLDER_OUT;
                    break;
                case FifoSlotStatuses.MARKED_FOR_MAINTENANCE:
                    kmr.CurrentStatus = KeyManagerStatus.KEY_MARKED_FOR_MAINTENANCE;
                    break;
                case FifoSlotStatuses.IN_MAINTENANCE:
                    kmr.CurrentStatus = KeyManagerStatus.KEY_TAKEN_TO_MAINTENANCE;
                    break;
                case FifoSlotStatuses.MARKED_FOR_CLEANING:
                    kmr.CurrentStatus = KeyManagerStatus.KEY_MARKED_FOR_CLEANING;
                    break;
                case FifoSlotStatuses.ON_CLEANING:
                    kmr.CurrentStatus = KeyManagerStatus.KEY_TAKEN_TO_CLEANING;
                    break;
            }

            if (checkStatus)
            {
                // Once any reader of the controller has marked it connected, later readers skip
                // the event scan.
                if (!kmc.Connected)
                {
                    IEnumerable<HardwareEvent> readerEvents = currentKeyManagerEvents.Where(e => e.Reader == reader.ReaderNumber);

                    // An event counts as recent when EventTime plus one minute is later than
                    // generatedTime; e.g. with generatedTime at 10:00:30, an event at 09:59:45
                    // counts (10:00:45 is later) but one at 09:59:20 does not.
                    HardwareEvent lastReaderActivityEvent = readerEvents
                                                            .Where(e => e.EventTime.AddMinutes(1) > generatedTime)
                                                            .OrderByDescending(e => e.EventTime)
                                                            .FirstOrDefault();

                    // pokud kontroler za reader vygeneroval event za posledni minutu, pak dany reader odpovida, je online a dany kontroler taky
                    if (lastReaderActivityEvent != null)
                    {
                        kmc.Connected = true;
                    }   
                }
            }
        }

        /// <summary>
        /// Fills a reader from hardware events: the latest key inserted or key out event by a known
        /// user supplies name, time and direction, and, when status checking is on, the latest
        /// event from the last minute sets both the controller's connected flag and the reader's
        /// current status.
        /// </summary>
        private static void UpdateStatus(ref KeyManagerController kmc, ref KeyManagerReader kmr, bool checkStatus, IEnumerable<HardwareEvent> currentKeyManagerEvents, DateTime generatedTime, Reader reader)
        {
            IEnumerable<HardwareEvent> readerEvents = currentKeyManagerEvents.Where(e => e.Reader == reader.ReaderNumber);

            HardwareEvent lastUserActionEvent = readerEvents
                                        .Where(e => e.UserId > 0 && (e.EventId == EventNumbers.KMKeyInserted || e.EventId == EventNumbers.KMKeyOut))
                                        .OrderByDescending(e => e.EventTime)
                                        .FirstOrDefault();

            if (lastUserActionEvent != null)
            {
                // A missing User object yields an empty name, which CreateBody prints as "/".
                kmr.UserName = lastUserActionEvent.User?.LastAndFirstName ?? string.Empty;
                kmr.EventTime = lastUserActionEvent.EventTime;
                switch (lastUserActionEvent.EventId)
                {
                    case EventNumbers.KMKeyInserted:
                        kmr.EventStatus = KeyManagerStatus.KEY_HOLDER_IN;
                        break;
                    case EventNumbers.KMKeyOut:
                        kmr.EventStatus = KeyManagerStatus.KEY_HOLDER_OUT;
                        break;
                    default:
                        break;
                }
            }

            if (checkStatus)
            {
                // Any event type counts as activity here, not only user actions; the event type
                // then decides the current status.
                HardwareEvent lastReaderActivityEvent = readerEvents
                                                        .Where(e => e.EventTime.AddMinutes(1) > generatedTime)
                                                        .OrderByDescending(e => e.EventTime)
                                                        .FirstOrDefault();

                // pokud kontroler za reader vygeneroval event za posledni minutu, pak dany reader odpovida, je online a dany kontroler taky
                if (lastReaderActivityEvent != null)
                {
                    kmc.Connected = true;
                    switch (lastReaderActivityEvent.EventId)
                    {
                        case EventNumbers.KMKeyInserted:
                        case EventNumbers.KMKeyInPLC:
                        case EventNumbers.KMStatusKeyIn:
                            kmr.CurrentStatus = KeyManagerStatus.KEY_HOLDER_IN;
                            break;
                        case EventNumbers.KMKeyOut:
                        case EventNumbers.KMKeyOutPLC:
                        case EventNumbers.KMStatusKeyOut:
                            kmr.CurrentStatus = KeyManagerStatus.KEY_HOLDER_OUT;
                            break;
                        case EventNumbers.KMUnauthorizedPullOut:
                            kmr.CurrentStatus = KeyManagerStatus.BREAK_IN;
                            break;
                        // Recent events of any other type still mark the controller connected but
                        // leave the reader's status undefined.
                        default:
                            kmr.CurrentStatus = KeyManagerStatus.STATUS_UNDEFINED;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Generates and saves the report and returns the file name, or null if generation or
        /// saving throws. fromTime decides whether this is a live report (midnight exactly) or a
        /// report as of a past moment.
        /// </summary>
        public string GenerateReport(List<int> placeIds, DateTime fromTime, DateTime toTime, FileFormat OutputFormat, DateTime statusGenerationTime)
        {
            Log(Message.REPORT, reportName, "Generate start");
            string outputFileName = string.Empty;
            try
            {
                // True only when fromTime has no time-of-day part; e.g. a midnight value gives a
                // live report using the current time and live status checks, while a value at
                // 14:30 uses 14:30 as the event time and skips status checks.
                bool isCurrentDate = fromTime == fromTime.Date;
                DateTime eventTime;
                if (isCurrentDate)
                    eventTime = DateTime.Now;
                else
                    eventTime = fromTime;

                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.Portrait = false;
                if (OutputFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    // 21 columns means 10 data columns separated by padding columns, which the
                    // width loop below relies on.
                    numberOfColumns = 21;
                }

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("report_key_manager", "Key manager report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                CreateHeader(fromTime, fromTime);
                // Repeats the first row at the top of every printed page.
                workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 0);

                workSheet.PrintOptions.LeftMargin = 0.2;
                workSheet.PrintOptions.RightMargin = 0.2;
                // The printable width (page width minus both margins) is converted from
                // centimeters to millimeters, because the column widths below are set in
                // millimeters.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.LeftMargin
                    - workSheet.PrintOptions.RightMargin, LengthUnit.Centimeter, LengthUnit.Millimeter);

                CreateFooter();
                List<KeyManagerController> controllers = GetKeyManagerControllers(placeIds, eventTime, isCurrentDate, statusGenerationTime);
                // With no controllers, an empty value is still written so that the sheet has
                // content; CreateBody then writes nothing for the empty list.
                if (controllers.Count == 0)
                {
                    WriteData(string.Empty, 0);
                }

                CreateBody(controllers, isCurrentDate);

                if (isPDF) // nastavení pro pdf tisk - na šíři jedné strany
                {
                    double boundarySize = 2;

                    int columnCount = numberOfColumns;
                    // With 21 columns this gives 10 data columns and 11 padding columns; the
                    // padding totals 22 mm, and each data column gets the floor of the remaining
                    // width divided by 10, e.g. 270 mm leaves 248 mm, so 24 mm per data column.
                    int dataColumns = (columnCount - 1) / 2;
                    int emptyColumns = columnCount - dataColumns;

                    //šířka, která zbyde pro data i prázdné -> velikost paddingu je po straně vždy stejná
                    maxTableWidth -= boundarySize * emptyColumns;

                    for (int i = 0; i < columnCount; i++)
                    {
                        // Even columns are padding and odd columns hold data, matching CreateBody,
                        // which places readers at odd columns in PDF output.
                        if (i % 2 == 0)
                        {
                            workSheet.Columns[i].SetWidth(boundarySize, LengthUnit.Millimeter);
                        }
                        else
                        {
                            workSheet.Columns[i].SetWidth(Math.Floor(maxTableWidth / dataColumns), LengthUnit.Millimeter);
                        }
                    }

                    // základní vlastnosti -> wrap textu
                    workSheet.Cells.Style.WrapText = true;

                    //přidána možnost pro fit to page width pro vsechny stranky          
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // The name is the report name, the current year and month, UTC milliseconds, and
                // the format name as the extension, so repeated runs within a month get different
                // names.
                outputFileName = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                try
                {
                    Save(outputFileName, OutputFormat);
                    Log(Message.REPORT, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    // A save failure is logged separately from other errors but also returns null.
                    Log(Message.REPORT_ERROR, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
            }
            catch (Exception e)
            {
                Log(Message.REPORT_ERROR, reportName, e.Message, e);
                return null;
            }
            return outputFileName;
        }

        /// <summary>
        /// Writes one section per controller, sorted by position and then by name: a header row
        /// followed by bands of six-row reader blocks placed side by side. A band holds 10 readers
        /// in both layouts; in PDF output each reader is followed by a padding column. Page breaks
        /// are added only in PDF output.
        /// </summary>
        private void CreateBody(List<KeyManagerController> controllers, bool checkStatus)
        {
            string evdate = TranslationManager.Translate("mm_date", "Date", reportLang);
            string evtime = TranslationManager.Translate("mm_time", "Time", reportLang);
            string nconnected = TranslationManager.Translate("csm_not_connected", "Not connected", reportLang);
            int wsRow = currentWsRow; //jen pro lepší čitelnost
            int colOffset = 0;

            foreach (KeyManagerController controller in controllers.OrderBy(c => c.ControllerPosition).ThenBy(c => c.ControllerName))
            {
                numberOfReaderRows++;
                // In PDF output, a controller header that would be the fifth item since the last
                // break starts a new page.
                if (isPDF)
                    if (numberOfReaderRows > 4)
                    { // ukládej každou 4 (fifo) kontroler na nov. str.
                        AddPageBreak(wsRow);
                        numberOfReaderRows = 1;
                    }

                colOffset = 0;
                string ctrInfo = controller.ControllerName;
                // The suffix appears whenever Connected is false, including reports where status
                // checking was off.
                if (!controller.Connected)
                    ctrInfo += " (" + nconnected + ")";
                WriteData(ctrInfo, wsRow++, colOffset, numberOfColumns, null);
                if (isPDF)
                {
                    workSheet.Rows[wsRow - 1].Style.Font.Weight = 700;
                    // okraje prvku
                    workSheet.Rows[wsRow - 1].Style.Borders.SetBorders(MultipleBorders.Outside | MultipleBorders.Vertical | MultipleBorders.Horizontal, SpreadsheetColor.FromName(ColorName.Black), LineStyle.None);

                    // The row below the header becomes a thin spacer, and colOffset moves to
                    // column 1 so that the first reader lands in a data column rather than in
                    // padding column 0.
                    workSheet.Rows[wsRow].SetHeight(EMPTY_BORDER_SIZE, LengthUnit.Millimeter);
                    wsRow++;
                    colOffset++; // offset pro emptyspaces - oddelovače readerových prvků                    
                }
                int readerStartPos = wsRow;
                foreach (KeyManagerReader reader in controller.Readers)
                {
                    // Readers with no name take no column.
                    if (string.IsNullOrEmpty(reader.ReaderName))
                        continue;

                    // Every reader in a band starts at the same top row; wsRow is advanced only
                    // within the block.
                    wsRow = readerStartPos;

                    // Wrapping happens before writing, when the previous reader used the last
                    // column; e.g. in PDF output the tenth reader sits in column 19, colOffset
                    // becomes 21, and the eleventh reader starts a new band.
                    if (colOffset >= numberOfColumns)
                    {
                        //READER ROW NUMBER UP
                        numberOfReaderRows++;
                        if (isPDF)
                        {
                            if (numberOfReaderRows > 4)
                            { // ukládej každou 4 (fifo) kontroler na nov. str.
                                // The break goes after the six rows of the band just finished.
                                AddPageBreak(wsRow + 6);
                                numberOfReaderRows = 1;
                            }
                            else
                            {
                                // Without a page break, a thin spacer row follows the finished
                                // band, and the extra increment keeps the next band below it,
                                // seven rows down in total.
                                workSheet.Rows[wsRow + 6].SetHeight(EMPTY_BORDER_SIZE, LengthUnit.Millimeter);
                                readerStartPos++;

                            }
                            colOffset = 1; // ignore prvni odd. empty space
                        }
                        else // okno
                        {
                            colOffset = 0; // reset pozice po vykresleni jednoho bloku jednoho readeru
                        }
                        // Six rows per band: name, event status, user, date, time and current
                        // status.
                        readerStartPos += 6;
                        wsRow = readerStartPos;
                    }
                    if (isPDF)
                    { // okraje jednotlivého bloku pro informace konkrétního readeru
                        workSheet.Cells[wsRow, colOffset].Style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(220, 220, 220));
                        workSheet.Cells[wsRow, colOffset].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        workSheet.Cells[wsRow, colOffset].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                        workSheet.Rows[wsRow].Style.Font.Size = 200;
                        workSheet.Rows[wsRow + 1].Style.Font.Size = 200;
                        workSheet.Rows[wsRow + 2].Style.Font.Size = 200;
                        workSheet.Rows[wsRow + 3].Style.Font.Size = 200;
                        workSheet.Rows[wsRow + 4].Style.Font.Size = 200;

                        int rowColor;
                        // Available slots and keys in share the first color, keys out the second,
                        // and every other status the third.
                        if (reader.CurrentStatus == KeyManagerStatus.KEY_HOLDER_IN || reader.CurrentStatus == KeyManagerStatus.KEY_AVAILABLE) // zelena
                            rowColor = 0x33CC33;
                        else if (reader.CurrentStatus == KeyManagerStatus.KEY_HOLDER_OUT)   // zluta
                            rowColor = 0xFCAA04;
                        else                                                                // cervena
                            rowColor = 0xFF0000;
                        var color = SpreadsheetColor.FromArgb(rowColor);

                        // Only the current-status cell, the sixth row of the block, is colored.
                        workSheet.Cells[wsRow + 5, colOffset].Style.FillPattern.SetSolid(color);
                        workSheet.Rows[wsRow + 5].Style.HorizontalAlignment = HorizontalAlignmentStyle.Center;
                        workSheet.Rows[wsRow + 5].Style.VerticalAlignment = VerticalAlignmentStyle.Center;
                        workSheet.Rows[wsRow + 5].Style.Font.Color = SpreadsheetColor.FromName(ColorName.Black);
                        workSheet.Rows[wsRow + 5].Style.Font.Size = 200;
                        workSheet.Rows[wsRow + 5].Style.Font.Weight = 700;


                        //horni
                        workSheet.Cells[wsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Top | MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromArgb(220, 220, 220), LineStyle.Thin);
                        workSheet.Cells[wsRow + 1, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromArgb(220, 220, 220), LineStyle.Thin);
                        
                    }
                    WriteData(reader.ReaderName, wsRow++, colOffset);
                    WriteStatusData(reader.EventStatus, wsRow, colOffset, true);
                    wsRow++;

                    // For a break-in event status the user row is left empty, but the row is still
                    // used so that date and time stay aligned.
                    if (reader.EventStatus != KeyManagerStatus.BREAK_IN)
                    {
                        WriteData(string.IsNullOrEmpty(reader.UserName) ? "/" : reader.UserName, wsRow, colOffset);
                    }

                    if (isPDF)
                    {
                        workSheet.Cells[wsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromArgb(220, 220, 220), LineStyle.Thin);
                    }

                    wsRow++;
                    // Event time falls back to DateTime.MinValue on the slot path when the slot
                    // has no change time, and that value is printed.
                    WriteData(evdate + ": " + reader.EventTime.ToShortDateString(), wsRow++, colOffset);
                    WriteData(evtime + ": " + reader.EventTime.ToLongTimeString(), wsRow++, colOffset);

                    if (isPDF)
                    {

                        workSheet.Cells[wsRow - 2, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromArgb(220, 220, 220), LineStyle.Thin);
                        workSheet.Cells[wsRow - 1, colOffset].Style.Borders.SetBorders(MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromArgb(220, 220, 220), LineStyle.Thin);
                    }
                    // The current-status row is written only for live reports; the row offset of
                    // the next band still reserves it.
                    if (checkStatus)
                    {
                        WriteStatusData(reader.CurrentStatus, wsRow, colOffset, false);
                        workSheet.Cells[wsRow, colOffset].Style.Borders.SetBorders(MultipleBorders.Bottom | MultipleBorders.Left | MultipleBorders.Right, SpreadsheetColor.FromArgb(220, 220, 220), LineStyle.Thin);
                        wsRow++;
                    }
                    // Next reader column; in PDF output the column after it is made a 2 mm padding
                    // column with its top cell filled black.
                    colOffset++;

                    if (isPDF)
                    { // naspani "dilku" oddelovace kolem vypisu - (pdf only)  
                        workSheet.Columns[colOffset].SetWidth(2, LengthUnit.Millimeter);
                        workSheet.Cells[readerStartPos, colOffset].Style.FillPattern.SetSolid(SpreadsheetColor.FromName(ColorName.Black));
                        colOffset++;
                    }
                }

                // pro sestaveni vysledne tabulky, hlavicky pro kazdy controller pouziva zakladni hlavicky (nastaveni hlavicky a okraje)
                SetTableHeaderStyle(workSheet.Rows[currentWsRow], numberOfColumns);

                // Leaves one empty row between controller sections.
                wsRow++;
                currentWsRow = wsRow;
            }
        }


        /// <summary>
        /// Writes the translated text for a status into one cell. isEventStatus picks the "returned
        /// by"/"taken by" labels for the event row instead of "Key in"/"Key out" for the
        /// current-status row; the other statuses print the same text in both rows. Statuses not
        /// listed write nothing.
        /// </summary>
        private void WriteStatusData(KeyManagerStatus status, int row, int coloffset, bool isEventStatus)
        {
            string keyreturnedBy = TranslationManager.Translate("report_key_returned_by", "Key returned by:", reportLang);
            string keytakenBy = TranslationManager.Translate("report_key_taken_by", "Key taken by:", reportLang);
            string nconnected = TranslationManager.Translate("csm_not_connected", "Not connected", reportLang);
            string keyin = TranslationManager.Translate("csm_status_key_in", "Key in", reportLang);
            string keyout = TranslationManager.Translate("csm_status_key_out", "Key out", reportLang);
            string breakin = TranslationManager.Translate("mm_break_in", "Break in", reportLang);
            string undefinedK = TranslationManager.Translate("mm_undefined", "Undefined", reportLang);
            string available = TranslationManager.Translate("ac_available", "Available", reportLang);
            string issued = TranslationManager.Translate("mm_issued", "Issued", reportLang);

            string markedFMaintenance = TranslationManager.Translate("mm_marked_for_maintenance", "Marked for maintenance", reportLang);
            string takenMaintenance = TranslationManager.Translate("mm_taken_to_maintenance", "Taken to maintenance", reportLang);
            string markedFCleaning = TranslationManager.Translate("mm_marked_for_cleaning", "Marked for cleaning", reportLang);
            string takenCleaning = TranslationManager.Translate("mm_taken_to_cleaning", "Taken to cleaning", reportLang);

            switch (status)
            {
                // An undefined status prints "/", the same placeholder used for a missing user
                // name.
                case KeyManagerStatus.STATUS_UNDEFINED:
                    WriteData("/", row, coloffset);
                    break;
                case KeyManagerStatus.KEY_HOLDER_IN:
                    WriteData(isEventStatus ? keyreturnedBy : keyin, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_HOLDER_OUT:
                    WriteData(isEventStatus ? keytakenBy : keyout, row, coloffset);
                    break;
                case KeyManagerStatus.BREAK_IN:
                    WriteData(breakin, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_UNDEFINED:
                    WriteData(undefinedK, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_AVAILABLE:
                    WriteData(available, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_ISSUED:
                    WriteData(issued, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_MARKED_FOR_MAINTENANCE:
                    WriteData(markedFMaintenance, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_TAKEN_TO_MAINTENANCE:
                    WriteData(takenMaintenance, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_MARKED_FOR_CLEANING:
                    WriteData(markedFCleaning, row, coloffset);
                    break;
                case KeyManagerStatus.KEY_TAKEN_TO_CLEANING:
                    WriteData(takenCleaning, row, coloffset);
                    break;
                default:
                    break;
            }
        }
    }
}
