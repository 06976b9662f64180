/*
 * Builds a hardware list workbook in the report language and saves it as Excel or PDF, returning
 * the saved file name or null. GenerateReport drives the whole run: it loads the top-level places,
 * fills every label text through TranslateKeywords, adds a report sheet and a "Places" sheet, then
 * writes the communication, controller and reader tree to the report sheet and the place tree to
 * the Places sheet. Each hardware row holds the item's name, indented by level in columns 0 to 2,
 * followed by label/value pairs from column 4 onwards. The label fields must be filled before any
 * Add* method runs, and isPDF, currentWsRow and colorIndex are instance state shared by the place
 * writer across its recursion.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using PelmeRia;
using PelmeRia.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Uses ReportBase members such as workSheet, spreadsheetDoc, reportLang, WriteData, Log and
    /// Save alongside its own fields.
    /// </summary>
    public class HardwareListReport : ReportBase
    {
        #region Constants

        private const string reportName = "HardwareListReport";
        private string reportHeaderTitle;
        private const int defaultColWidth = 20;

        #endregion

        #region Fields

        private Style leftAlignStyle;
        private Style rightAlignStyle;
        /// <summary>
        /// Starting column for the top level of the place tree; it is passed to AddPlacesData,
        /// whose parameter of the same name hides this field and grows by one per nesting level.
        /// </summary>
        private int colOffset = 0;
        /// <summary>
        /// Next free row on the Places sheet, kept as a field rather than a local so all recursive
        /// AddPlacesData calls share one counter and every place lands on its own row in
        /// depth-first order.
        /// </summary>
        private int currentWsRow = 0;
        private ExcelWorksheet placesWorksheet;
        /// <summary>
        /// Value handed to SetTableDataStyle for each styled Places row and advanced after each
        /// use; it is only touched in PDF output.
        /// </summary>
        private int colorIndex = 0;
        /// <summary>
        /// Set from the requested format at the start of GenerateReport; it turns on the Places row
        /// styling and the fixed PDF column widths.
        /// </summary>
        private bool isPDF = false;

        #region Translations

        /// <summary>
        /// Label texts in the report language, filled by TranslateKeywords; they start empty, so
        /// any label written before that call would be blank.
        /// </summary>
        private string TypeTranslation = string.Empty;
        private string HostTranslation = string.Empty;
        private string PortTranslation = string.Empty;
        private string ProtocolTranslation = string.Empty;
        private string AddressTranslation = string.Empty;
        private string DirectionTranslation = string.Empty;
        private string ReaderNumberTranslation = string.Empty;
        private string ReaderAddressTranslation = string.Empty;
        private string DirectionPassTranslation = string.Empty;
        private string DirectionEntryTranslation = string.Empty;
        private string DirectionExitTranslation = string.Empty;
        private string WiegandParameter1Translation = string.Empty;
        private string WiegandParameter2Translation = string.Empty;
        private string CommercialNameTranslation = string.Empty;
        private string ModelTranslation = string.Empty;
        private string VersionTranslation = string.Empty;
        private string MACAddressTranslation = string.Empty;
        #endregion

        /// <summary>
        /// Reader types whose Tag and Parameter values are shown in the two Wiegand parameter
        /// columns; all other reader types leave those cells empty.
        /// </summary>
        private List<ReaderType> WiegandReaderTypes = new List<PelmeRia.ReaderType>()
        {
            ReaderType.WiegandUp,
            ReaderType.WiegandDown,
            ReaderType.Wiegand192,
            ReaderType.Wiegand192AG
        };

        /// <summary>
        /// Share of the printable width given to report columns 0 to 4 in PDF output; the five
        /// values add up to 1.0, so these columns exactly fill the width between the margins.
        /// </summary>
        double[] columnPercentage = new double[]
        {
          0.2,
          0.3,
          0.1,
          0.3,
          0.1
        };

        #endregion

        #region Constructor

        public HardwareListReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the generated file name, or null when building or saving fails; errors are
        /// logged, not thrown. The steps run in a fixed order: isPDF and the label texts are set
        /// before any data is written, and both sheets and both styles exist before the Add*
        /// methods use them.
        /// </summary>
        public string GenerateReport(global::Fentevo.FentevoLib.Definitions.FileFormat OutputFormat)
        {
            Log(FentevoLib.Logger.Message.Info, reportName, "Generate start", null);

            string path = string.Empty;
            isPDF = OutputFormat.Equals(FentevoLib.Definitions.FileFormat.PDF);

            reportHeaderTitle = TranslationManager.Translate("mm_hardware_list_report", "Hardware list Report", reportLang);

            // first get the data
            List<Domain.Place> places = PlacesRepository.GetStructuredPlaces().Where(p => p.Parent == 0).ToList();

            // Must come before AddHardwareData, whose parameter writers read the label fields this
            // fills.
            TranslateKeywords();

            try
            {
                // Added first, so it is the first sheet in the workbook; the place tree goes to
                // the separate sheet added next.
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;

                // write on Places worksheet
                placesWorksheet = spreadsheetDoc.Worksheets.Add("Places");
                placesWorksheet.PrintOptions.PrintGridlines = false;


                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("mm_hardware_list_report", "Hardware list Report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                // initialize some styles, so they can be used..
                leftAlignStyle = spreadsheetDoc.Styles.Add("leftAlignStyle");
                leftAlignStyle.HorizontalAlignment = HorizontalAlignmentStyle.Left;

                rightAlignStyle = spreadsheetDoc.Styles.Add("rightAlignStyle");
                rightAlignStyle.HorizontalAlignment = HorizontalAlignmentStyle.Right;

                CreateHeader();
                // Repeats row 0 at the top of every printed page.
                workSheet.NamedRanges.SetPrintTitles(workSheet.Rows[0], 0);
                CreateFooter();

                // add data locally here
                AddHardwareData();
                // The colOffset field is still 0 here, so top-level places go in column 0 and each
                // nesting level moves one column to the right.
                AddPlacesData(places, colOffset);

                // colums withs
                if (isPDF)
                {
                    // Printable width is the page width minus both margins, converted from
                    // centimetres to millimetres so the shares below can be applied in
                    // millimetres.
                    double remainingWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Centimeter, LengthUnit.Millimeter);
                    remainingWidth -= LengthUnitConverter.Convert(workSheet.PrintOptions.LeftMargin + workSheet.PrintOptions.RightMargin, LengthUnit.Centimeter, LengthUnit.Millimeter);

                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        // AutoFit is overridden straight away by the fixed share; e.g. with 190 mm
                        // available, columns 0 to 4 get 38, 57, 19, 57 and 19 mm. Columns from 5
                        // onwards, which hold parameter pairs, are not touched by this loop.
                        workSheet.Columns[i].SetWidth(remainingWidth * columnPercentage[i], LengthUnit.Millimeter);
                    }

                    // Scales the sheet to one page across, so the parameter columns beyond the
                    // five sized ones still print on the same page width.
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // The year, the month and a unique identifier go into the name.
                // The extension is the enum member name of OutputFormat.
                path = $"{reportName}_{DateTime.Now.Year}_{DateTime.Now.Month}_{Guid.NewGuid():N}.{OutputFormat.ToString()}";

                // Save errors are caught here, logged and answered with a null return, as the outer
                // catch does for failures while building the sheets.
                try
                {
                    // Save receives the bare file name built above; e.g. a PDF run in March gives
                    // HardwareListReport_<year>_3_ followed by 32 hex digits and .PDF, with the
                    // month unpadded and the GUID written without hyphens.
                    Save(path, OutputFormat);
                    Log(FentevoLib.Logger.Message.Info, reportName, "Generation successfully finished", null);
                }
                catch (Exception ex)
                {
                    Log(FentevoLib.Logger.Message.Error, reportName, $"Error saving report: {ex.Message}", ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log(FentevoLib.Logger.Message.Error, reportName, ex.Message, ex);
                return null;
            }

            // Reached only when Save returned without throwing.
            return path;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Writes each place name on its own row of the Places sheet at column colOffset, then
        /// recurses into its children one column further right, so the sheet shows the tree
        /// depth-first: e.g. A, then its child A1 one column in, then B. The row comes from the
        /// shared currentWsRow field, not from the arguments. An empty list writes no names but, in
        /// PDF output, still styles the current row.
        /// </summary>
        private void AddPlacesData(List<Domain.Place> places, int colOffset)
        {
            foreach (Domain.Place place in places)
            {
                WriteData(place.Name, currentWsRow, colOffset, 0, leftAlignStyle.Name, placesWorksheet);
                currentWsRow++;
                if (place.Places.Count > 0)
                {
                    AddPlacesData(place.Places, colOffset + 1);
                }
                // In PDF output, once a place and all its descendants are written, styles the row
                // currentWsRow now points at and advances colorIndex; the call after the loop does
                // the same once per list, child lists included.
                if (isPDF) SetTableDataStyle(placesWorksheet.Rows[currentWsRow], colorIndex++);
            }
            if (isPDF) SetTableDataStyle(placesWorksheet.Rows[currentWsRow], colorIndex++);
        }

        /// <summary>
        /// Walks communications, then their controllers, then their readers, giving each item its
        /// own row from row 0 and placing the name by level in column 0, 1 or 2. The row counter is
        /// local and independent of the Places sheet counter. Parameters follow on the same row
        /// from column 4, so column 3 stays empty.
        /// </summary>
        private void AddHardwareData()
        {
            int currentHwSheetRow = 0;
            foreach (Domain.Communication com in HardwareRepository.GetAllCommunications())
            {
                WriteData(com.Name, currentHwSheetRow, 0, 0, leftAlignStyle.Name);
                // Called before the row counter advances, so the parameters share the name's row.
                AddCommunicationLineParameters(com, currentHwSheetRow);
                currentHwSheetRow++;

                foreach (Domain.Controller ctr in com.Controllers)
                {
                    WriteData(ctr.Name, currentHwSheetRow, 1, 0, leftAlignStyle.Name);
                    AddControllerParameters(ctr, currentHwSheetRow);
                    currentHwSheetRow++;

                    foreach (Domain.Reader rdr in ctr.Readers)
                    {
                        WriteData(rdr.Name, currentHwSheetRow, 2, 0, leftAlignStyle.Name);
                        AddReaderParameters(rdr, currentHwSheetRow);
                        currentHwSheetRow++;
                    }
                }
            }
        }

        /// <summary>
        /// Writes label/value pairs from column 4 only when the line has parameters; otherwise the
        /// row holds just the name. A missing value still advances the column, so each pair keeps
        /// its place on every row: 4/5 type, 6/7 host, 8/9 port, 10/11 protocol. If several
        /// parameters share a keyword, the first one is used.
        /// </summary>
        private void AddCommunicationLineParameters(Domain.Communication com, int hwSheetRow)
        {
            if (com.Parameters != null && com.Parameters.Count > 0)
            {
                int currentHwSheetCol = 4;

                WriteData(TypeTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(com.Type.DeclaredName(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);

                WriteData(HostTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                // The host value is only looked up for TCPClient lines; other types get the Host
                // label with an empty cell after it.
                if (com.Type == CommType.TCPClient)
                {
                    var keyword = com.Parameters.FirstOrDefault(prms => prms.Keyword.Equals("Host"));
                    if (keyword != null)
                    {
                        WriteData(keyword.Value.ToString(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                    }
                    else
                    {
                        currentHwSheetCol++;
                    }
                }
                else
                {
                    currentHwSheetCol++;
                }

                WriteData(PortTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                var keywordPort = com.Parameters.FirstOrDefault(prms => prms.Keyword.Equals("Port"));
                if (keywordPort != null)
                {
                    WriteData(keywordPort.Value.ToString(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                }
                else
                {
                    currentHwSheetCol++;
                }

                WriteData(ProtocolTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                var keywordProt = com.Parameters.FirstOrDefault(prms => prms.Keyword.Equals("Protocol"));
                if (keywordProt != null)
                {
                    WriteData(keywordProt.Value.ToString(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                }
                else
                {
                    currentHwSheetCol++;
                }
            }

        }

        /// <summary>
        /// Uses the same pairing from column 4 as for communication lines: 4/5 type, 6/7 address,
        /// then model, device information, version and MAC address in columns 8 to 15. The last
        /// four values come from the live controller, not from the stored parameters, and are
        /// written only when the controller has parameters at all.
        /// </summary>
        private void AddControllerParameters(Domain.Controller ctr, int hwSheetRow)
        {

            if (ctr.Parameters != null && ctr.Parameters.Count > 0)
            {
                int currentHwSheetCol = 4;

                WriteData(TypeTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(ctr.Type.DeclaredName(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);

                WriteData(AddressTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                var keyword = ctr.Parameters.FirstOrDefault(cp => cp.Keyword.Equals("Address"));
                if (keyword != null)
                {
                    WriteData(keyword.Value.ToString(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                }
                else
                {
                    currentHwSheetCol++;
                }

                string registeredName = string.Empty;
                string model = string.Empty;
                string version = string.Empty;
                string mac = string.Empty;
                // Looks up the live controller by id; if none is found, or it yields no discovery
                // data, the four values stay empty strings while their labels are still written,
                // keeping the columns aligned.
                IFentevoController ctrl = HardwareManager.Instance.FENVIRO.GetController(ctr.Id);
                if (ctrl != null)
                {
                    PelmeRiaDiscoveryController dc = ctrl.ToDiscovery();
                    if (dc != null)
                    {
                        model = dc.Model;
                        registeredName = dc.CommercialName;
                        version = dc.VersionString;
                        mac = dc.MACAddress;
                    }
                }

                WriteData(ModelTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(model, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);

                // The commercial name is shown under the Device information label text.
                WriteData(CommercialNameTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(registeredName, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);

                WriteData(VersionTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(version, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);

                WriteData(MACAddressTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(mac, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
            }

        }

        /// <summary>
        /// Writes reader pairs from column 4 when the reader has parameters: 4/5 type, 6/7 reader
        /// number, 8/9 direction, 10/11 reader address, and 12/13 and 14/15 for the two Wiegand
        /// parameters. Address and Wiegand values are filled only for the matching reader types; in
        /// every other case the column advances and the value cell stays empty.
        /// </summary>
        private void AddReaderParameters(Domain.Reader rdr, int hwSheetRow)
        {
            if (rdr.Parameters != null && rdr.Parameters.Count > 0)
            {
                int currentHwSheetCol = 4;

                WriteData(TypeTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(rdr.Type.DeclaredName(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);

                WriteData(ReaderNumberTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                WriteData(rdr.ReaderNumber.ToString(), hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);

                WriteData(DirectionTranslation, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                var keyword = rdr.Parameters.FirstOrDefault(rp => rp.Keyword.Equals("Direction"));
                if (keyword != null)
                {
                    string keywordvalue = string.Empty;
                    // Maps the stored direction code to its label: "1" Entry, "2" Exit, "3" Pass.
                    // Any other value writes an empty string, whereas a missing Direction keyword
                    // skips the write.
                    switch (keyword.Value)
                    {
                        case "1":
                            keywordvalue = DirectionEntryTranslation;
                            break;
                        case "2":
                            keywordvalue = DirectionExitTranslation;
                            break;
                        case "3":
                            keywordvalue = DirectionPassTranslation;
                            break;
                        default:
                            break;
                    }
                    WriteData(keywordvalue, hwSheetRow, currentHwSheetCol++, 0, leftAlignStyle.Name);
                }
                else
                {
                    currentHwSheetCol++;
                }

                // From here on, WriteData is called without a style name.
                WriteData(ReaderAddressTranslation, hwSheetRow, currentHwSheetCol++, 0);
                if (rdr.Type == ReaderType.DFReader232)
                {
                    // DFReader232 readers show their Tag value as the reader address.
                    keyword = rdr.Parameters.FirstOrDefault(rp => rp.Keyword.Equals("Tag"));
                    if (keyword != null)
                    {
                        WriteData(keyword.Value.ToString(), hwSheetRow, currentHwSheetCol++, 0);
                    }
                    else
                    {
                        currentHwSheetCol++;
                    }
                }
                else
                {
                    currentHwSheetCol++;
                }

                WriteData(WiegandParameter1Translation, hwSheetRow, currentHwSheetCol++, 0);
                // For Wiegand readers the Tag value goes under the first parameter label and the
                // Parameter value under the second.
                if (WiegandReaderTypes.Contains(rdr.Type))
                {
                    keyword = rdr.Parameters.FirstOrDefault(rp => rp.Keyword.Equals("Tag"));
                    if (keyword != null)
                    {
                        WriteData(keyword.Value.ToString(), hwSheetRow, currentHwSheetCol++, 0);
                    }
                    else
                    {
                        currentHwSheetCol++;
                    }
                }
                else
                {
                    currentHwSheetCol++;
                }

                WriteData(WiegandParameter2Translation, hwSheetRow, currentHwSheetCol++, 0);
                if (WiegandReaderTypes.Contains(rdr.Type))
                {
                    keyword = rdr.Parameters.FirstOrDefault(rp => rp.Keyword.Equals("Parameter"));
                    if (keyword != null)
                    {
                        WriteData(keyword.Value.ToString(), hwSheetRow, currentHwSheetCol++, 0);
                    }
                    else
                    {
                        currentHwSheetCol++;
                    }
                }
                else
                {
                    currentHwSheetCol++;
                }
            }
        }

        /// <summary>
        /// Resolves every label once per report through TranslationManager, passing a key, an
        /// English text and reportLang; the Add* methods then reuse the stored strings on every
        /// row.
        /// </summary>
        private void TranslateKeywords()
        {
            TypeTranslation = TranslationManager.Translate("mm_type", "Type", reportLang);
            HostTranslation = TranslationManager.Translate("takit_communication_tcp_host", "IP address", reportLang);
            PortTranslation = TranslationManager.Translate("takit_communication_comport", "Port", reportLang);
            ProtocolTranslation = TranslationManager.Translate("takit_protocol", "Protocol", reportLang);
            AddressTranslation = TranslationManager.Translate("am_fd_address", "Address", reportLang);
            DirectionTranslation = TranslationManager.Translate("mm_direction", "Direction", reportLang);
            ReaderNumberTranslation = TranslationManager.Translate("takit_reader_number", "Reader number", reportLang);
            ReaderAddressTranslation = TranslationManager.Translate("hw_reader_address", "Reader address", reportLang);
            DirectionPassTranslation = TranslationManager.Translate("takit_pass", "Pass", reportLang);
            DirectionEntryTranslation = TranslationManager.Translate("mm_entry", "Entry", reportLang);
            DirectionExitTranslation = TranslationManager.Translate("takit_exit", "Exit", reportLang);
            WiegandParameter1Translation = TranslationManager.Translate("hw_parameter_0_number_of_bits", "Parameter 0 (number of bits)", reportLang);
            WiegandParameter2Translation = TranslationManager.Translate("hw_parameter_1_shift_to_right", "Parameter 1 (shift to right)", reportLang);
            CommercialNameTranslation = TranslationManager.Translate("mm_device_information", "Device information", reportLang);
            ModelTranslation = TranslationManager.Translate("mm_model", "Model", reportLang);
            VersionTranslation = TranslationManager.Translate("version", "Version", reportLang);
            MACAddressTranslation = TranslationManager.Translate("csg_mac_address", "MAC address", reportLang);
        }
        #endregion
    }
}
