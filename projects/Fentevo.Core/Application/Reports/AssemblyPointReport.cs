/*
 * Builds a report, optionally PDF, listing the people who passed exit doors under each assembly
 * point after that point's most recent triggering event. GenerateReport sets up the sheet and
 * writes the header, footer and column labels. It then turns the chosen place ids into a set of
 * assembly points and hands them to AddUserDataToReport. That method writes a place heading and
 * one row per person for each point. Rows are appended through the shared currentWsRow cursor. The
 * isPDF flag, set during generation, controls wrapping, cell styling and column sizing. The
 * personal-ID column can be switched off by a setting; its share is zeroed in the constructor and
 * the column is deleted just before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Reports
{
    public class AssemblyPointReport : ReportBase
    {
        const string reportName = "AssemblyPointReport";
        string reportHeaderTitle;
        PageOrientation pageOrientation;
        FileFormat exportFormat;
        bool showPersonalId;
        /// <summary>
        /// Fill colour for assembly point heading rows, applied only in PDF output.
        /// </summary>
        const int LIGHT_GRAY = 0XC8C8C8;

        double maxTableWidth = 200;

        IMessageLog log = MessageLogFactory.GetMessageLogger();

        int currentWsRow = 0;

        /// <summary>
        /// Fixed column indexes; the personal-ID column keeps its slot even when hidden, so the
        /// other columns never shift while rows are written.
        /// </summary>
        int LASTNAME_COLUMN = 0;
        int FIRSTNAME_COLUMN = 1;
        int PERSONALID_COLUMN = 2;
        int DEPARTMENT_COLUMN = 3;
        int DATETIME_COLUMN = 4;

        int numberOfColumns = 5;
        /// <summary>
        /// Width shares per column in the order of the index fields above; these raw values add up
        /// to 0.96.
        /// </summary>
        double[] columnPercentage = new double[] { 0.18, 0.18, 0.16, 0.19, 0.25 };

        bool isPDF = false;

        public AssemblyPointReport(ReportCreatorInfo creatorInfo) : base(creatorInfo) 
        {
            // Personal IDs appear only when the setting value is exactly "false"; a missing
            // setting defaults to "true", which hides them.
            showPersonalId = SettingsRepository.GetSetting("NoPersonalIdOnReport", "true").Value == "false";
            if (!showPersonalId)
                columnPercentage[PERSONALID_COLUMN] = 0;
            // Runs after the personal-ID share may have been zeroed, so the remaining columns are
            // rebalanced without it.
            NormalizeColumnPercentages(columnPercentage);
        }

        public string GenerateReport(List<int> PlaceIds, FileFormat OutputFormat)
        {
            Log(Message.ReportGenerationStart, reportName, "Generate start");

            exportFormat = OutputFormat;
            var filename = string.Empty;
            // Unlike the document title below, this heading text is a fixed English string, not a
            // translation.
            reportHeaderTitle = "Assembly report";

            try
            {
                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = false;
                workSheet.PrintOptions.LeftMargin = 0.35;
                workSheet.PrintOptions.RightMargin = 0.35;
                // Page width converted from points to centimetres, less 2 cm kept free.
                maxTableWidth = LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth, LengthUnit.Point, LengthUnit.Centimeter) - 2;
                if (exportFormat.Equals(FileFormat.PDF))
                {
                    isPDF = true;
                    workSheet.Cells.Style.WrapText = true;
                }
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("ackit_report_assembly_point", "Assembly point report", reportLang);
                spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                if (pageOrientation == PageOrientation.Portrait)
                    workSheet.PrintOptions.Portrait = false;

                CreateHeader();
                CreateFooter();
                CreateTableHeader();

                #region get events and users
                var assemblyPoints = new List<Place>();

                // A selected place that is itself an assembly point is taken as is; otherwise
                // every assembly point anywhere beneath it is collected. A null or empty selection
                // means all assembly points.
                if (PlaceIds != null && PlaceIds.Count > 0)
                {
                    foreach (var placeId in PlaceIds)
                    {
                        var place = PlacesRepository.GetPlace(placeId);
                        if (place.IsAssemblyPoint)
                        {
                            assemblyPoints.Add(place);
                        }
                        else
                        {
                            var allChildPlaces = PlacesRepository.GetAllPlaceChildren(place);
                            if (allChildPlaces.Count > 0)
                            {
                                assemblyPoints.AddRange(allChildPlaces.Where(cp => cp.IsAssemblyPoint));
                            }
                        }
                    }
                }
                else
                {
                    assemblyPoints = PlacesRepository.All().Where(pl => pl.IsAssemblyPoint).ToList();
                }
                
                if (assemblyPoints.Count > 0)
                {
                    // A point can be reached twice, for example when both it and an ancestor are
                    // selected; Distinct removes repeats using the default equality of Place.
                    assemblyPoints = assemblyPoints.Distinct().ToList();
                    AddUserDataToReport(assemblyPoints);
                }
                #endregion

                if(isPDF)
                {
                    // The fixed width set right after AutoFit decides the final size; for example,
                    // a 0.25 share of a 19 cm table gives 4.75 cm.
                    for (int i = 0; i < columnPercentage.Length; i++)
                    {
                        workSheet.Columns[i].AutoFit();
                        workSheet.Columns[i].SetWidth(maxTableWidth * columnPercentage[i], LengthUnit.Centimeter);
                    }
                    workSheet.PrintOptions.FitWorksheetWidthToPages = 1;
                }

                // Walks backwards so that removing a column does not change the indexes of columns
                // still to be checked; the threshold catches the zeroed personal-ID share.
                for (int i = columnPercentage.Length - 1; i >= 0; i--)
                {
                    if (columnPercentage[i] < 0.001)
                        workSheet.Columns.Remove(i);
                }

                // The extension is the enum name of OutputFormat, matching the format passed to
                // Save.
                filename = $"AssemblyPointReport_{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTimeUtils.GetUTCTimeInMiliseconds()}.{OutputFormat.ToString()}";

                try
                {
                    Save(filename, OutputFormat);
                    Log(Message.ReportGenerationStart, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.ReportGenerationError, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }

            }
            catch (Exception e)
            {
                Log(Message.ReportGenerationError, reportName, e.Message, e);
                return null;
            }

            return filename;
        }
        /// <summary>
        /// Writes the label row at the current cursor; when personal IDs are hidden, that cell is
        /// left empty and its column is removed later.
        /// </summary>
        public void CreateTableHeader()
        {
            var hRow = currentWsRow;
            WriteData(TranslationManager.Translate("mm_last_name", "Last name", reportLang), hRow, LASTNAME_COLUMN);
            WriteData(TranslationManager.Translate("mm_first_name", "First name", reportLang), hRow, FIRSTNAME_COLUMN);
            if (showPersonalId)
            {
                WriteData(TranslationManager.Translate("mm_personal_ID", "Personal ID", reportLang), hRow, PERSONALID_COLUMN);
            }
            WriteData(TranslationManager.Translate("mm_department", "Department", reportLang), hRow, DEPARTMENT_COLUMN);
            WriteData(TranslationManager.Translate("takit_date_and_time", "Date/time", reportLang), hRow, DATETIME_COLUMN);

            if (isPDF)
            {
                SetTableHeaderStyle(workSheet.Rows[hRow], columnPercentage.Length);
            }

            currentWsRow++;

        }
        public void CreatePlaceHeader(Place assemblyPoint)
        {
            var displayPlace = TranslationManager.Translate("mm_place", "Place", reportLang);
            // If the place has no full name, the heading cell is written empty but still styled
            // and still takes a row.
            var displayName = string.IsNullOrEmpty(assemblyPoint.GetFullName()) ? string.Empty : displayPlace + ": " + assemblyPoint.GetFullName();
            WriteData(displayName, currentWsRow, 0, numberOfColumns);

            if (isPDF)
            {
                // The styled range is one row high and numberOfColumns cells wide, starting at
                // column 0.
                var style = workSheet.Cells.GetSubrangeRelative(currentWsRow, 0, numberOfColumns, 1).Style;
                style.FillPattern.SetSolid(SpreadsheetColor.FromArgb(LIGHT_GRAY));
                style.Font.Weight = ExcelFont.BoldWeight;
            }

            currentWsRow++;
        }
        /// <summary>
        /// For each assembly point, it finds the latest event of a configured type in the last 24
        /// hours near the point. It then lists everyone who used one of the point's exit doors from
        /// that moment until one day later, one row per person. A point with no configured type, no
        /// qualifying event or no exit events adds nothing, not even a heading.
        /// </summary>
        public void AddUserDataToReport(List<Place> assemblyPlaces)
        {
            foreach (var assemblyPoint in assemblyPlaces)
            {
                List<int> allPlaceExits = new List<int>();
                var allAssemblyPointChildren = PlacesRepository.GetAllPlaceChildren(assemblyPoint);
                if (allAssemblyPointChildren.Count > 0)
                {
                    // Only descendants typed as Exit count as the doors whose passages are
                    // reported.
                    allPlaceExits = allAssemblyPointChildren.Where(cp => cp.Type == PlaceTypes.Exit).Select(cp => cp.Id).ToList();
                }

                DateTime lastGrant = DateTime.MinValue;
                // The event type is read from a per-point setting; for point id 12 the key is
                // "AssemblyPoint12_Type".
                Setting st = SettingsRepository.All().FirstOrDefault(aps => aps.Key.Equals("AssemblyPoint" + assemblyPoint.Id.ToString() + "_Type"));
                if (st != null)
                {
                    int eventType;
                    // A non-numeric setting value leaves lastGrant at MinValue, which skips this
                    // point.
                    if (int.TryParse(st.Value, out eventType))
                    {
                        var ET = EventTypesRepository.GetByCode(eventType);

                        // The search covers every place under the point's parent, so events at
                        // sibling places can set the start time.
                        var place = PlacesRepository.GetPlace(assemblyPoint.Parent);

                        if (place != null)
                        {
                            var relatedPlaces = PlacesRepository.GetAllPlaceChildren(place);
                            List<int> relatedPlacesIds = relatedPlaces.Select(pec => pec.Id).ToList();

                            int count = 0;
                            DateTime tod = DateTime.Now;
                            // The window is the 24 hours up to now, filtered to the configured
                            // event code; count is filled through ref and tells whether anything
                            // was found.
                            var grantEvents = HardwareEventsRepository.FindEvents(tod.AddDays(-1), tod, relatedPlacesIds, new List<int> { ET.Code }, null, null, null, ref count, 0, 1440, true, null, false, 0, 500000, null, "", reportLang);
                            if (count > 0)
                            {
                                // The newest matching event marks the start of the listing window.
                                lastGrant = grantEvents.OrderByDescending(ape => ape.EventTime).FirstOrDefault()?.EventTime ?? DateTime.MinValue;
                            }
                        }
                    }
                }

                if (lastGrant > DateTime.MinValue)
                {
                    int recCount = 0;
                    // Events at the exit places from the start time to exactly one day later; no
                    // event-type filter is passed here.
                    List<HardwareEvent> allEvents = HardwareEventsRepository.FindEvents(lastGrant, lastGrant.AddDays(1), allPlaceExits, null, null, null, null, ref recCount, 0, 1440, true, null, false, 0, 500000, null, "", reportLang);

                    if (allEvents.Count > 0)
                    {
                        CreatePlaceHeader(assemblyPoint);
                        // Ordering by last name before Distinct keeps users in last-name order,
                        // because Distinct keeps the first occurrence of each id.
                        List<int> userIDs = allEvents.OrderBy(ape => ape.UserLastname).Select(ape => ape.UserId).Distinct().ToList();
                        if (userIDs.Count > 0)
                        {
                            foreach (var userId in userIDs)
                            {
                                // Id 0 marks events with no user attached, so no row is written
                                // for them.
                                if (userId == 0)
                                    continue;

                                var currentUserEvents = allEvents.Where(ape => ape.UserId == userId).ToList();
                                var user = UsersRepository.GetUser(userId);
                                if (user != null && currentUserEvents.Count > 0)
                                {
                                    // Only each person's most recent exit event time is shown.
                                    var lastUserEvent = currentUserEvents.OrderByDescending(ape => ape.EventTime).FirstOrDefault();
                                    string departmentName = string.Empty;
                                    // A user with no department, or one whose department lookup
                                    // returns null, gets an empty department cell.
                                    if (user.DepartmentId > 0)
                                    {
                                        var dep = DepartmentsRepository.Get(user.DepartmentId);
                                        if (dep != null)
                                        {
                                            departmentName = dep.Name;
                                        }
                                    }

                                    WriteData(user.Lastname, currentWsRow, LASTNAME_COLUMN);
                                    WriteData(user.Firstname, currentWsRow, FIRSTNAME_COLUMN);
                                    if (showPersonalId)
                                    {
                                        WriteData(user.PersonalId, currentWsRow, PERSONALID_COLUMN);
                                    }
                                    WriteData(departmentName, currentWsRow, DEPARTMENT_COLUMN);
                                    // The time is formatted with the current culture's default
                                    // date and time pattern.
                                    WriteData(lastUserEvent.EventTime.ToString(), currentWsRow, DATETIME_COLUMN);

                                    if (isPDF)
                                    {
                                        SetTableDataStyle(workSheet.Rows[currentWsRow]);
                                    }

                                    currentWsRow++;
                                }
                            }
                        }
                    }

                }
            }
        }
    }
}
