/*
 * Builds a landscape spreadsheet of the documents returned by GetEBolDocuments for a date range,
 * one row per document, and saves it under a generated name. Generate reads a setting to decide
 * whether the personal-data columns appear, and folds their widths into the remaining columns when
 * they are hidden. It then writes the header row and enriches each document in parallel with a
 * reason text taken from its deserialized content. Rows are written afterwards on a single thread
 * in sorted document order. AddHeader, AddUserDocumentItem and columnWidths must keep the same
 * column order and the same optional columns.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.eVem;
using Fentevo.eVem.DTO;

namespace Fentevo.Application.Reports.TA
{
    public class IssuedEBolDocumentsReport : ReportBase
    {
        const string reportName = "IssuedEBolDocumentsReport";

        private int currentWsRow;
        private int currentWsCol;

        private bool printPersonalData;

        /// <summary>
        /// Positions of the personal ID, EMŠO and reason columns in the full ten-column layout;
        /// these entries are removed from columnWidths when personal data is hidden.
        /// </summary>
        private List<int> personalDataIndexes = new List<int>
        {
            1,
            2,
            7
        };

        /// <summary>
        /// Width fractions for the ten columns, summing to 1.0. The list is changed in place when
        /// the personal columns are dropped.
        /// </summary>
        private List<double> columnWidths = new List<double>
            {
            .085,
            .085,
            .085,
            .145,
            .145,
            .075,
            .075,
            .135,
            .085,
            .085
        };

        public IssuedEBolDocumentsReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) { }

        /// <summary>
        /// Returns the file name, or an empty string when generation fails. A Save failure is only
        /// logged, and the name is still returned. A missing date throws from Generate before its
        /// try block, so that exception reaches the caller.
        /// </summary>
        public string GenerateReport(DateTime from, DateTime to, FileFormat fileFormat)
        {
            this.Log(Message.Information, reportName, "GenerateReport start");
            // Centres data cells through the shared even and odd data styles before any row uses
            // them.
            tableDataStyleEven.HorizontalAlignment = HorizontalAlignmentStyle.Center;
            tableDataStyleOdd.HorizontalAlignment = HorizontalAlignmentStyle.Center;

            bool succ = Generate(from, to);
            if (!succ)
            {
                this.Log(Message.Warning, reportName, "Generation failed");
                return string.Empty;
            }

            //Save report
            this.Log(Message.Information, reportName, "ReportSaving started");
            long millisec = DateTimeUtils.GetUTCTimeInMiliseconds();
            DateTime t = new DateTime(millisec);

            string filename = "IssuedEBolDocumentsReport_" + t.Year + "_" + t.Month + "_" + t.Day + "_" + millisec + "." + fileFormat.ToString();
            try
            {
                this.Save(filename, fileFormat);
                this.Log(Message.Information, reportName, "Report saved successful");
            }
            catch (Exception ex)
            {
                this.Log(Message.Error, reportName, "Error saving report: " + ex.Message, ex);
            }

            return filename;
        }

        private bool Generate(DateTime from, DateTime to)
        {
            this.Log(Message.Information, reportName, "Generate start");
            // DateTime.MinValue stands for a missing date.
            if (from == DateTime.MinValue || to == DateTime.MinValue) throw new Exception("Date is mandatory");

            try
            {
                //Report Info
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.Portrait = false;

                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ebol_issued_documents_report", "Izdani bolniški listi", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = Managers.CodeksConfigManager.CompanyName;

                currentWsRow = 0;
                currentWsCol = 0;

                // Personal data is printed only when the setting is exactly "false"; the default
                // "true" and any other value hide it.
                printPersonalData = SettingsRepository.GetValue("NoPersonalIdOnReport", "true") == "false";
                if (!printPersonalData)
                {
                    double widthsToRedistribute = 0;                   

                    // Removing in descending index order keeps the remaining indexes valid.
                    // Example: removing 7, 2 and 1 frees 0.135 + 0.085 + 0.085 = 0.305. That is
                    // split over the seven remaining columns at about 0.0436 each, so the widths
                    // still total 1.0.
                    foreach (var columnIndex in personalDataIndexes.OrderByDescending(ix => ix))
                    {
                        widthsToRedistribute += columnWidths[columnIndex];
                        columnWidths.RemoveAt(columnIndex);
                    }

                    double eachLength = widthsToRedistribute / columnWidths.Count;
                    for (int i = 0; i < columnWidths.Count; i++)
                        columnWidths[i] += eachLength;
                }

                //Create header
                CreateHeader(from, to);

                //Add header data
                AddHeader();

                //Get Users
                List<UserDocument> documents = UserDocumentsRepository.GetEBolDocuments(from, to)
                    .OrderByDescending(d => d.DocumentDateIssued)
                    .OrderBy(d => d.DateAdded.Date)
                    .ThenBy(d => UsersRepository.GetUser(d.UserId)?.LastAndFirstName ?? string.Empty)
                    .ToList();

                // Keyed by document id so the parallel workers can add results without sharing a
                // list; the later loop looks items up by the same id. A duplicate id keeps the
                // first item added.
                ConcurrentDictionary<int, UserDocumentItem> userDocumentItems = new ConcurrentDictionary<int, UserDocumentItem>();

                Parallel.ForEach(documents, (document) =>
                {
                    UserDocumentItem item = UserDocumentsRepository.TransformToListDocumentItem(new List<UserDocument> { document }).FirstOrDefault();
                    // The reason text is replaced only when three things hold: the document
                    // deserializes, its reason code parses as a RazlogiZadrzanosti value, and a
                    // matching entry exists in Sifranti. Otherwise the item keeps what
                    // TransformToListDocumentItem set.
                    if (UserDocumentsRepository.TryDeserializeEBolDocument(document, out IPotrdiloOZadrzanostiOdDela preminitev))
                    {
                        if (Enum.TryParse(preminitev?.RazlogZadrzanosti?.SifraRazlogaZadrzanosti?.sifra.ToString(), out RazlogiZadrzanosti reason))
                        {
                            var neki = Sifranti.RazlogiZadrzanosti.FirstOrDefault(r => r.TipRazloga == reason);
                            if (neki != null)
                            {
                                item.Reason = neki.NazivZadrzanosti;
                            }
                        }
                    }

                    userDocumentItems.TryAdd(document.Id, item);
                });

                // Measured before any document row is written.
                int lastUsedColumn = workSheet.CalculateMaxUsedColumns();

                //Add data to report
                foreach (UserDocument document in documents)
                {
                    // Rows follow the order of the documents list. Enumerable.OrderBy is stable,
                    // so the later OrderBy on the day added becomes the primary key and user name
                    // the secondary key. The earlier descending issue-date order only breaks any
                    // remaining ties.
                    UserDocumentItem item = userDocumentItems[document.Id];

                    SetRowDataStyle(workSheet.Rows[currentWsRow], lastUsedColumn - 1);
                    AddUserDocumentItem(item);
                }

                // Row 0 is the column header row, because AddHeader ran with currentWsRow still at
                // 0.
                SetTableHeaderStyle(workSheet.Rows[0], lastUsedColumn);
                SetColumnWidths(columnWidths);
            }
            catch (Exception ex)
            {
                this.Log(Message.Error, reportName, ex.Message, ex);
                return false;
            }

            return true;
        }

        private void AddUserDocumentItem(UserDocumentItem item)
        {
            // Columns are filled left to right by post-incrementing currentWsCol, so each optional
            // column shifts every later one; the order must match AddHeader.
            currentWsCol = 0;

            var ebolUser = UsersRepository.GetUser(item.ForUserId);
            string personalId = string.Empty;
            string department = string.Empty;
            // A user that cannot be found leaves the personal ID and department empty.
            if (ebolUser != null)
            {
                personalId = ebolUser.PersonalId;
                department = DepartmentsRepository.GetName(ebolUser.DepartmentId);
            }

            // "g" gives the short date and time and "d" the short date, both in the current
            // culture.
            WriteData(item.DateAdded.ToString("g"), currentWsRow, currentWsCol++);
            if (printPersonalData)
            {
                WriteData(personalId, currentWsRow, currentWsCol++);
                string EMSO = UserDetailsRepository.GetForUser(item.ForUserId)?.EMSONumber ?? string.Empty;
                WriteData(EMSO, currentWsRow, currentWsCol++);
            }
            WriteData(item.ForUser, currentWsRow, currentWsCol++);
            WriteData(department, currentWsRow, currentWsCol++);        
            WriteData(item.DateFrom.ToString("d"), currentWsRow, currentWsCol++);
            WriteData(item.DateTo.ToString("d"), currentWsRow, currentWsCol++);
            if (printPersonalData)
            {
                WriteData(item.Reason, currentWsRow, currentWsCol++);
            }

            string status = item.StatusString;
            // For closed documents that were sent, the processing status replaces the general
            // status text.
            if (item.Status == UserDocumentStatus.Closed && item.ProcessingStatus == UserDocumentProcessingStatus.Sent)
            {
                status = item.ProcessingStatusString;
            }

            WriteData(status, currentWsRow, currentWsCol++);
            WriteData(item.DocumentId, currentWsRow, currentWsCol++);

            currentWsRow++;
        }

        /// <summary>
        /// Writes the column titles in row 0 with the same optional personal-data columns as each
        /// document row: ten columns when personal data is printed, seven otherwise.
        /// </summary>
        private void AddHeader()
        {
            currentWsCol = 0;

            WriteData("Prenos", currentWsRow, currentWsCol++);
            if (printPersonalData)
            {
                WriteData("Osebna številka", currentWsRow, currentWsCol++);
                WriteData("EMŠO", currentWsRow, currentWsCol++);
            }
            WriteData("Uporabnik", currentWsRow, currentWsCol++);
            WriteData("Oddelek", currentWsRow, currentWsCol++);
            WriteData("Od", currentWsRow, currentWsCol++);
            WriteData("Do", currentWsRow, currentWsCol++);
            if (printPersonalData)
            {
                WriteData("Razlog", currentWsRow, currentWsCol++);
            }
            WriteData("Status", currentWsRow, currentWsCol++);
            WriteData("Dokument", currentWsRow, currentWsCol++);

            currentWsRow++;
        }
    }
}
