/*
 * Runs a WinForms import tool that previews a chosen CSV or XML file in a list view and then
 * writes its contents to the database through ImportFunctions. Opening a file sets the mode ("csv"
 * or "xml") from its extension, loads the rows into csvData, and modeChanged swaps the settings
 * panel and rebuilds the preview. In CSV mode each column gets a combo box above the preview, and
 * picking an entry there swaps or blanks columns in csvData before import. The import button runs
 * the XML steps in transaction groups or hands the CSV rows to a user import or update.
 * enableDisableButtons and isRunning lock the form while it works.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using DAL;
using System.Collections;
using Fentevo.DAL;
using Fentevo.FentevoLib.Tools;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain;
using log4net;
using System.Diagnostics;
using Fentevo.Application.Repositories;

namespace Fentevo.Import
{
    public partial class fFentevoImport : Form
    {
        /// <summary>
        /// Static logger for this form's type; in this class it is used only by the catch blocks of
        /// the XML transaction groups.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Lookup tables that are recreated empty at the start of every XML import; nothing in this
        /// class reads them after that.
        /// </summary>
        public Hashtable UserCode2Id;
        public Hashtable Place2Id;
        public Hashtable Controller2Id;
        public Hashtable Reader2Id;
        public Hashtable TimeTables2Id;
        public Hashtable Intervals2Id;
        public Hashtable AccessCollection2Id;
        public Hashtable Accesses2Id;
        /// <summary>
        /// Language code passed to every TranslationManager call; the constructor replaces the "en"
        /// default with the configured default language before any text is translated.
        /// </summary>
        String language = "en";
        /// <summary>
        /// True while an import is running; enableDisableButtons sets it, and
        /// fFentevoImportFormClosing refuses to close the form while it is set.
        /// </summary>
        private bool isRunning = false;
        /// <summary>
        /// Either "xml" or "csv"; it decides which settings panel modeChanged shows, whether
        /// addHeader creates per-column combo boxes, and which branch the import button runs.
        /// </summary>
        private string mode = "xml";
        /// <summary>
        /// Remembers the user's last choice for the access checkbox so that checking users again
        /// restores it instead of forcing it on.
        /// </summary>
        private bool importAccesses = true;
        /// <summary>
        /// Path of the last file picked in the dialog; the XML import opens this path, while the
        /// CSV reload handlers read openFileDialog1.FileName directly.
        /// </summary>
        private string FileName = "";

        // CSV Data
        private Dictionary<string, string>[] csvData = null;

        /// <summary>
        /// Sets up the database configuration before building the controls, then fills translated
        /// texts and default values and shows the XML layout.
        /// </summary>
        public fFentevoImport()
        {
            // Builds the domain setup from the database config file and the configured crypto key
            // file; CodeksConfigManager.Configure runs after it.
            DomainInitializer di = new DomainInitializer("Database.config", null, CodeksConfigManager.GetCryptoKeyFileLocation());
            CodeksConfigManager.Configure();

            // A failed database setup only shows a message; the form still opens, so later
            // database calls are the first to fail.
            if (!DBManager.InitDone)
            {
                MessageBox.Show("Database not initalized");
            }

            // Must be set before prepareGUITranslations below, which translates every caption with
            // this language.
            language = CodeksConfigManager.codeksDefaultLanguage;
            InitializeComponent();

            // Both settings panels live in panelSettings and fill it; modeChanged keeps just one
            // of them visible at a time.
            panelCSVSetting.Location = new Point(0, 0);
            panelCSVSetting.Dock = DockStyle.Fill;

            panelXMLSettings.Location = new Point(0, 0);
            panelXMLSettings.Dock = DockStyle.Fill;

            // Stays disabled until a file has been opened, which also matters to
            // enableDisableButtons, since it toggles by this button's state.
            button_importXML.Enabled = false;

            // Setting items, selected indexes and checkbox states here fires the controls' change
            // handlers, so those handlers already run during construction.
            prepareGUITranslations();
            
            // Default TA start date is the last day of the previous month: for any day in March,
            // the first of March minus one day gives the last day of February.
            DateTime dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            dt = dt.AddDays(-1);
            dtpTAStartDate.Value = dt;

            // mode is still "xml" here, so the form starts with the XML settings panel and an
            // empty preview.
            modeChanged();
        }

        /// <summary>
        /// Shows progress text only in the status strip label; nothing is written to the log file.
        /// </summary>
        private void AddLog(string Besedilo)
        {
            toolStripStatusLabel1.Text = Besedilo;
        }
        
        /// <summary>
        /// Runs the import for the current mode. XML steps are grouped into separate transactions,
        /// so a failed group is rolled back and logged while later groups still run. Any other
        /// exception restores the UI and is rethrown.
        /// </summary>
        private void button_importXML_Click(Object sender, EventArgs e)
        {
            // The button is enabled when clicked, so this toggle disables the button and the
            // open-file menu and sets isRunning; every exit path below toggles it back.
            enableDisableButtons();

            try
            {
            Cursor = Cursors.WaitCursor;
   
            // Read once and passed to every import step, so all selected tables get the same
            // clear-before-import choice.
            Boolean clear = chbClearTables.Checked;
            
            // Hides and disables the preview for the duration of the import.
            listViewEnabled(false);

            ImportFunctions import = new ImportFunctions();

            // XML branch: checks the export version, then runs each selected import step in a
            // fixed order.
            if (mode == "xml")
            {
                AddLog(TranslationManager.Translate("csm_import_data_from", "Import data from", language) + " " + openFileDialog1.FileName);

                // Opens the file picked in the dialog, as stored in FileName.
                XmlTextReader xmlreader = new XmlTextReader(FileName);
                // With no resolver set, external resources such as DTDs and entities referenced by
                // the file are not fetched while loading.
                xmlreader.XmlResolver = null;
                xmlreader.Read();

                XmlDocument doc = new XmlDocument();
                doc.Load(xmlreader);
                // The export must have a FentevoImport root carrying an exportVersion attribute.
                // Without either one the import stops before anything is written to the database.
                XmlNode nodeRoot = doc.SelectSingleNode("/FentevoImport");
                if (nodeRoot == null || nodeRoot.Attributes["exportVersion"] == null)
                {
                    // Restores the cursor, preview and buttons before the early return, because
                    // the normal clean-up at the end of the method is skipped.
                    Cursor = Cursors.Default;
                    MessageBox.Show("deprecated import XML file version!! Re-create XML with latest IzvozV7.exe!");
                    listViewEnabled(true);
                    Cursor = Cursors.Default;
                    enableDisableButtons();

                    return;
                }

                // The attribute text is parsed with the Version constructor; a malformed value
                // throws, which reaches the outer catch that restores the UI and rethrows.
                Version V7ExportVersion = new Version(nodeRoot.Attributes["exportVersion"].InnerText);
                // CompareTo is positive when the required version is newer than the file's: a
                // required 2.1 rejects a file marked 2.0, while files marked 2.1 or 2.2 pass.
                if (CodeksConfigManager.RequiredV7ExportVersion.CompareTo(V7ExportVersion) > 0)
                {
                    Cursor = Cursors.Default;
                    MessageBox.Show(
                        "deprecated import XML file version!!\n Re-create XML with latest IzvozV7.exe!");
                    listViewEnabled(true);
                    Cursor = Cursors.Default;
                    enableDisableButtons();

                    return;
                }

                // Every XML import starts with fresh, empty lookup tables.
                Reader2Id = new Hashtable();
                UserCode2Id = new Hashtable();
                Place2Id = new Hashtable();
                Controller2Id = new Hashtable();

                TimeTables2Id = new Hashtable();
                Intervals2Id = new Hashtable();

                AccessCollection2Id = new Hashtable();
                Accesses2Id = new Hashtable();
                

                // First transaction group: holidays, statistics and calendars are committed
                // together or rolled back together.
                using (DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            //Prazniki
                            if (checkBoxHolidays.Checked)
                            {
                                AddLog(TranslationManager.Translate("csm_importing_holidays", "Importing holidays", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                int val = import.ImportHolidaysFromXML(doc, clear);
                            }

                            //Obracunske kategorije
                            if (checkBoxStatistics.Checked)
                            {
                                AddLog(TranslationManager.Translate("csm_importing_statstics", "Importing statistics", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.ImportStatisticsFromXML(doc, clear, false);
                            }

                            // Import og. rasporeda
                            if (checkBoxUsers.Checked || checkBoxTimetable.Checked)
                            {
                                // Calendars are imported when either users or timetables are
                                // selected.
                                AddLog("Import calendars " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.ImportWOCalendarsFromXML(doc, clear);
                            }

                            // Reached only if all selected steps in this group succeeded.
                            transaction.Commit();
                        }
                        catch (Exception e1)
                        {
                            // A failure rolls back only this group; the error is logged and the
                            // import continues with users, places and the later groups.
                            transaction.Rollback();
                            AddLog("Failed to import Holidays, Statistics and Calendars");
                           log.Error("Failed to import Holidays, Statistics and Calendars", e1);
                        }
                    }
                }

                // Users, places and hardware are imported outside any transaction opened here, so
                // a failure in them is not caught by a group handler and falls through to the
                // outer catch.
                if (checkBoxUsers.Checked)
                {
                    // Uporabniki
                    AddLog(TranslationManager.Translate("csm_importing_users", "Importing users", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                    import.ImportUsersFromXML(doc
                        , clear
                        , checkBoxUseTAStartDate.Checked
                        , dtpTAStartDate.Value
                        , checkBoxCodeToExternalId.Checked
                        , chbAllowNegativeTransfer.Checked
                        , chbSetMaxTransfer.Checked
                        , tbxSetMaxTransfer.Text
                        , chbImportSubunitToCustom.Checked);
                }

                // Runs after users, whatever the outcome of the user import call.
                if (chbPlaces.Checked)
                {
                    // Places
                    AddLog(TranslationManager.Translate("csm_importing_places", "Importing places", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                    import.ImportPlacesFromXML(doc, clear);
                }

                // Communications import, driven by the Hardware checkbox.
                if (chbHardware.Checked)
                {
                    AddLog(TranslationManager.Translate("csm_importing_communications", "Importing Communications", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                    import.ImportComunicationsFromXML(doc, clear);    
                }

                // Timetable group: intervals, then timetables, then the links between them, all in
                // one transaction.
                if (checkBoxTimetable.Checked)
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // Intervali
                                AddLog(TranslationManager.Translate("csm_importing_intervals", "Importing intervals", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.ImportIntervalsFromXML(doc, clear);

                                // TimeTables
                                AddLog(TranslationManager.Translate("csm_importing_timetables", "Importing timetables", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.ImportTimeTablesFromXML(doc, clear);

                                // TimeTableIntervals
                                AddLog(TranslationManager.Translate("csm_importing_timetableintervals", "Importing TimetableIntervals", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.BuildLinksForElements(doc);

                                transaction.Commit();
                            }
                            catch (Exception e1)
                            {
                                transaction.Rollback();
                                AddLog("Failed to import Intervals, Timetables and TimetableIntervals");
                               log.Error("Failed to import Intervals, Timetables and TimetableIntervals", e1);
                            }
                        }
                    }
                }

                // Access data is imported only when the access checkbox is checked and enabled and
                // users are selected; checkBoxUsersCheckedChanged disables the access box whenever
                // users are unchecked.
                if (checkBoxAllAccess.Checked && checkBoxAllAccess.Enabled && checkBoxUsers.Checked)
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // AccessCollections - access1
                                AddLog(TranslationManager.Translate("csm_importing_accesscollections", "Importing AccessCollections", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.ImportAccessCollectionFromXML(doc, clear);

                                // Accesses - access2
                                AddLog(TranslationManager.Translate("csm_importing_assesses", "Importing accesses", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.ImportAccessesFromXML(doc, clear);

                                // UserAccessGroups - CompanyUserAccessGroups
                                AddLog(TranslationManager.Translate("csm_importing_useraccessgroups", "Importing UserAccessGroups", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.ImportUserAccessGroupsFromXML(doc, clear, checkBoxUseTAStartDate.Checked, dtpTAStartDate.Value);

                                transaction.Commit();
                            }
                            catch (Exception e1)
                            {
                                transaction.Rollback();
                                AddLog("Failed to import AccessCollections, Accesses or UserAccessGroups");
                               log.Error("Failed to import AccessCollections, Accesses or UserAccessGroups", e1);
                            }
                        }
                    }
                }

                // Runs only when a group name was typed; chbCreateTAGroup_CheckedChanged empties
                // the name when the box is unchecked, and the name is trimmed before use.
                if (chbCreateTAGroup.Checked && !string.IsNullOrEmpty(txtTAUsersGroupName.Text))
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                AddLog(TranslationManager.Translate("csm_imp_grp_add", "Adding users to group", language) + " " + TranslationManager.Translate("csm_started", "started", language) + "");
                                import.AddUsersToTAGroup(txtTAUsersGroupName.Text.Trim());
                                transaction.Commit();
                            }
                            catch (Exception e1)
                            {
                                transaction.Rollback();
                                AddLog("Failed to add users to group");
                               log.Error("Failed to add users to group", e1);
                            }
                        }
                    }
                }

                // Macros get their own transaction, so a macro failure does not undo any earlier
                // group.
                if (checkBoxMacros.Checked)
                {
                    using (DBManager.dbHelper.GetConnection())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                AddLog(TranslationManager.Translate("csm_importing_macros", "Importing macros", language));
                                import.ImportMacroFromXML(doc, clear);
                                transaction.Commit();
                            }
                            catch (Exception e1)
                            {
                                transaction.Rollback();
                                AddLog("Failed to import Macros");
                               log.Error("Failed to import Macros", e1);
                            }
                        }
                    }
                }

                // Same condition as the access group; these two calls run outside any transaction
                // here and run even if that access group was rolled back.
                if (checkBoxAllAccess.Checked && checkBoxAllAccess.Enabled && checkBoxUsers.Checked)
                {
                    DomainInitializer.SplitSingleGroupToMultiple(DBManager.dbHelper.GetDbIsolationLevel());
                    DomainInitializer.CreateAccessRevisions(DateTime.Now);
                }

                import = null;
                // The reader is closed only on this path; an exception earlier leaves it to the
                // outer catch, which does not close it.
                xmlreader.Close();
                doc = null;
                xmlreader = null;
                AddLog(TranslationManager.Translate("csm_importing_finished", "Importing finished!", language));
            }
            else if (mode == "csv" && csvData != null)
            {
                // CSV branch: builds the row list for import, dropping the first row when the
                // checkbox says so.
                Dictionary<string, string>[] csvDataTemp;
                int ignoreFirstRow = 0;

                // With five rows and the box checked, the temporary array gets four slots and
                // receives rows 1 to 4; unchecked, it gets all five.
                if (chbIgnoreFirstRow.Checked)
                {
                    ignoreFirstRow = 1;
                    csvDataTemp = new Dictionary<string, string>[csvData.Length - 1];
                }
                else
                {
                    csvDataTemp = new Dictionary<string, string>[csvData.Length];
                }


                int indexTemp = 0;

                // indexTemp counts from zero while i starts at the skip offset, so the copy shifts
                // rows down by one when the first row is skipped.
                for (int i = ignoreFirstRow; i < csvData.Length; i++)
                {
                    csvDataTemp[indexTemp++] = csvData[i];
                }

                // Several options follow a control's Visible state rather than Checked: transfer
                // options are on only while the TA start date box shows them, and the start date
                // update only while update-by-identifier shows its box.
                TAImportOptions optionsTA = new TAImportOptions
                {
                    ImportStartDate = checkBoxUseTAStartDate.Checked,
                    ImportDateValue = dtpTAStartDate.Value,
                    UpdateTAStartDate = cbUpdateTaStartDate.Visible && cbUpdateTaStartDate.Checked,
                    SetAllowNegativeTransfer = chbAllowNegativeTransfer.Visible,
                    AllowNegativeTransferValue = chbAllowNegativeTransfer.Checked,
                    UseSetMaxTransfer = chbSetMaxTransfer.Visible,
                    SetMaxTransfer = chbSetMaxTransfer.Checked,
                    MaxTransferValue = tbxSetMaxTransfer.Text,
                    CreateGroups = chbCreateGroup.Checked,
                    CreateGroupsForTAUsers = chbCreateTAGroup.Checked && chbCreateGroup.Visible,
                    TAUsersGroupName = txtTAUsersGroupName.Text,
                    LeaveSpecifiedInMinutes = chbLeaveInMinutes.Checked,
                    ClearBeforeImport = clear,
                    NamesStyle = ddlNamesStyle.SelectedIndex,
                    UpdateFieldIdentifier = ddIdentifier.Text,
                };

                AddLog(TranslationManager.Translate("csm_importing_users", "Importing users", language));
                // Checked update-by-identifier passes the rows to the update routine with the
                // chosen identifier text; otherwise they are imported as new users.
                if (cbUpdateFieldsById.Checked)
                {
                    import.UpdateUsersFromData(csvDataTemp, optionsTA);
                }
                else
                {
                    import.ImportUsersFromData(csvDataTemp, optionsTA);
                }
            }

            // Runs after either branch, including CSV mode with no loaded data, and updates the
            // department with id 1 when it exists.
            Department root = DepartmentsRepository.Get(1);

            if (root != null) DepartmentsRepository.Update(root, true);
            }
            catch (Exception)
            {
                // Restores the preview, cursor and buttons before rethrowing, so the form is
                // usable again after the error surfaces.
                listViewEnabled(true);
                Cursor = Cursors.Default;
                enableDisableButtons();
                throw;
            }

            // Normal completion: the preview comes back and the second toggle re-enables the
            // button and menu and clears isRunning.
            listViewEnabled(true);
            Cursor = Cursors.Default;

            enableDisableButtons();
        }

        /// <summary>
        /// Redraws the preview so the first-row setting takes effect.
        /// </summary>
        private void checkBoxUseFirstRow_CheckedChanged(object sender, EventArgs e)
        {
            displayData();
        }

        /// <summary>
        /// Swaps the two columns picked by position in comboBox1 and comboBox2 across all rows,
        /// then rebuilds the preview.
        /// </summary>
        private void buttonChange_Click(object sender, EventArgs e)
        {
            int FirstIndex = comboBox1.SelectedIndex;
            int SecondIndex = comboBox2.SelectedIndex;
            TransposeColumns(FirstIndex, SecondIndex);
            displayData();
        }

        /// <summary>
        /// Cancels the close request while an import is marked as running.
        /// </summary>
        private void fFentevoImportFormClosing(object sender, FormClosingEventArgs e)
        {
            if (isRunning)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Re-parses the opened file with the current separator and name style, replacing csvData;
        /// any column swaps or blanked columns made earlier are lost.
        /// </summary>
        private void textBoxSeparatorTextChanged(object sender, EventArgs e)
        {
            ImportFunctions import = new ImportFunctions();
            string separator = getSeparator(ddlSeparator.SelectedIndex);
            if (separator == "") separator = " ";
            if (openFileDialog1 != null)
            {
                if (File.Exists(openFileDialog1.FileName))
                {
                    bool namesIn2Columns = false;
                    // Index 2 is "Two columns" in the order prepareGUITranslations adds the name
                    // styles.
                    if (ddlNamesStyle.SelectedIndex == 2) namesIn2Columns = true;
                    csvData = LoadReadCSVFile(import, openFileDialog1.FileName, separator, namesIn2Columns);
                    displayData();
                }
            }
        }

        /// <summary>
        /// Re-parses only when the name split changes: choosing "Two columns" reloads with split
        /// names, and leaving it reloads joined names only when the loaded data has a Lastname key.
        /// </summary>
        private void comboBoxNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            ImportFunctions import = new ImportFunctions();

            string separator = getSeparator(ddlSeparator.SelectedIndex);
            if (separator == "") separator = " ";
            if (ddlNamesStyle.SelectedIndex == 2)
            {
                if (openFileDialog1 != null)
                {
                    if (File.Exists(openFileDialog1.FileName))
                    {
                        csvData = LoadReadCSVFile(import, openFileDialog1.FileName, separator, true);
                        displayData();
                    }
                }
            }
            else if (csvData != null && csvData.Length > 0 && csvData[0].ContainsKey("Lastname"))
            {
                // Switching between the two single-column styles does not reload, since both keep
                // the full name in one column.
                if (openFileDialog1 != null)
                {
                    if (File.Exists(openFileDialog1.FileName))
                    {
                        csvData = LoadReadCSVFile(import, openFileDialog1.FileName, separator, false);
                        displayData();
                    }
                }
            }
        }

        /// <summary>
        /// Access and subunit options only make sense with users, so they follow the users
        /// checkbox.
        /// </summary>
        private void checkBoxUsersCheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxUsers.Checked)
            {
                checkBoxAllAccess.Enabled = true;
                chbImportSubunitToCustom.Enabled = true;

                // Setting Checked raises checkBoxAllAccessesCheckedChanged with the box enabled,
                // which writes the same true value back to importAccesses.
                if (importAccesses)
                    checkBoxAllAccess.Checked = true;
            }
            else
            {
                // Enabled is cleared before Checked, so the access handler sees a disabled box and
                // keeps the user's remembered choice in importAccesses.
                checkBoxAllAccess.Enabled = false;
                checkBoxAllAccess.Checked = false;

                chbImportSubunitToCustom.Enabled = false;
                chbImportSubunitToCustom.Checked = false;
            }
        }

        /// <summary>
        /// Records the choice only while the box is usable; unchecks forced by disabling the users
        /// option are not remembered.
        /// </summary>
        private void checkBoxAllAccessesCheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxAllAccess.Enabled && checkBoxUsers.Checked)
            {
                importAccesses = checkBoxAllAccess.Checked;
            }
        }

        /// <summary>
        /// Lets the user pick a file, sets mode from its extension, loads the rows for preview and
        /// enables the import button.
        /// </summary>
        private void openFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openFileDialog1.RestoreDirectory = true;
            // Replaces the mode-specific filter set by modeChanged so both file types can be
            // chosen.
            openFileDialog1.Filter = "(*.csv, *.xml)|*.csv;*.xml"; 

            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                FileName = openFileDialog1.FileName;
                string ext = "";
                // Takes the last three characters in lower case: a name ending in ".CSV" gives
                // "csv", while one ending in ".xlsx" gives "lsx" and matches no case.
                if(openFileDialog1.FileName.Length > 4)
                    ext = openFileDialog1.FileName.Substring(openFileDialog1.FileName.Length - 3, 3).ToLower();

                ImportFunctions import = new ImportFunctions();
                switch (ext)
                {
                    // mode is set before displayData so addHeader creates the per-column combo
                    // boxes for this preview.
                    case "csv":


                        bool namesIn2Columns = false;
                        mode = "csv";
                        if (ddlNamesStyle.SelectedIndex == 2) namesIn2Columns = true;
                        csvData = LoadReadCSVFile(import, openFileDialog1.FileName, getSeparator(ddlSeparator.SelectedIndex), namesIn2Columns);
                        displayData();
                        // LoadReadCSVFile returns null after a format error, so the button is
                        // enabled only for a file that parsed.
                        if (csvData != null)
                        {
                            button_importXML.Enabled = true;
                        }

                        break;
                    // XML files are read into csvData as well, so the same preview shows their
                    // rows; the button is enabled without checking the result.
                    case "xml":
                        mode = "xml";
                        csvData = import.ReadXmlFile(openFileDialog1.FileName);
                        displayData();
                        button_importXML.Enabled = true;
                        break;
                    default:
                        break;
                }

                // Runs for every chosen file, including unknown extensions, where mode stays as it
                // was.
                modeChanged();
            }
        }

        /// <summary>
        /// Re-parses the file with the newly chosen separator through textBoxSeparatorTextChanged.
        /// </summary>
        private void comboBoxSeparator_SelectedIndexChanged(object sender, EventArgs e)
        {
            string separator = getSeparator(ddlSeparator.SelectedIndex);
            textBoxSeparatorTextChanged(sender, e);
        }

        /// <summary>
        /// Handles the combo boxes over the preview columns; each is named "cb" plus its column
        /// position, and the picked index is the column to swap with.
        /// </summary>
        private void gbxImportDataComboBoxesChengedSelectedIndex(object sender, EventArgs e)
        {
            int column, index;

            ComboBox comboBox = (ComboBox)sender;
            string ime = comboBox.Name;
            index = comboBox.SelectedIndex;

            // For a combo named "cb3" the suffix parses to 3; picking index 5 swaps columns 5 and
            // 3, and picking the same index does nothing.
            if (ime.Length > 2)
            {
                ime = ime.Substring(2);
                if (int.TryParse(ime, out column))
                    if (column != index)
                    {
                        TransposeColumns(index, column);
                        displayData();
                    }
            }
        }

        /// <summary>
        /// Fills translated captions, the name-style and separator lists and the default checkbox
        /// states.
        /// </summary>
        private void prepareGUITranslations()
        {
            labelSeparator.Text = TranslationManager.Translate("csm_separator", "Separator", language);
            lblNamesStyle.Text = TranslationManager.Translate("csm_name_order", "Name order", language);
            // This order defines the indexes used elsewhere: 0 first name first, 1 last name
            // first, 2 two columns.
            ddlNamesStyle.Items.Add(TranslationManager.Translate("csm_firstname_lastnames", "Firstname Lastname", language));
            ddlNamesStyle.Items.Add(TranslationManager.Translate("csm_lastnames_firstname", "Lastname Firstname", language));
            ddlNamesStyle.Items.Add(TranslationManager.Translate("csm_2_columns", "Two columns", language));
            ddlNamesStyle.SelectedIndex = 0;
            // This order must match getSeparator: 0 semicolon, 1 comma, 2 space, 3 tab.
            ddlSeparator.Items.Add(";");
            ddlSeparator.Items.Add(",");
            ddlSeparator.Items.Add(TranslationManager.Translate("csm_space", "<SPACE>", language));
            ddlSeparator.Items.Add(TranslationManager.Translate("csm_tabulator", "<TAB>", language));
            ddlSeparator.SelectedIndex = 0;

            openFileToolStripMenuItem.Text = TranslationManager.Translate("csm_open_xml_file", "Open file", language);
            checkBoxHolidays.Text = TranslationManager.Translate("csm_importing_holidays", "Importing holidays", language);
            checkBoxStatistics.Text = TranslationManager.Translate("csm_importing_statstics", "Importing statistics", language);
            checkBoxUsers.Text = TranslationManager.Translate("csm_importing_users", "Importing users", language);
            chbPlaces.Text = TranslationManager.Translate("csm_importing_places", "Importing places", language);
            checkBoxTimetable.Text = TranslationManager.Translate("csm_importing_timetables", "Importing timetables", language);
            checkBoxAllAccess.Text = TranslationManager.Translate("csm_importing_accesscollections", "Importing AccessCollections", language);
            checkBoxMacros.Text = TranslationManager.Translate("csm_importing_macros", "Importing macros", language);
            checkBoxCodeToExternalId.Text = TranslationManager.Translate("csm_import_code_as_external_id", "Import V7 code as external ID", language);
            chbClearTables.Text = TranslationManager.Translate("csm_clear_table_before_import", "Clear table before import", language);
            chbIgnoreFirstRow.Text = TranslationManager.Translate("csm_ignore_first_row", "Ignore first row", language);
            chbAllowNegativeTransfer.Text = TranslationManager.Translate("mm_can_negative_plus", "Allow negative transfer", language);
            chbSetMaxTransfer.Text = TranslationManager.Translate("am_stat_set_maxtransfer_hours", "Set max. transfer (hours)", language);
            chbImportSubunitToCustom.Text = TranslationManager.Translate("am_imp_subu_to_custf1", "Import Subunit to Custom Field 1", language);
            toolStripStatusLabel1.Text = string.Empty;

            checkBoxHolidays.Checked = true;
            checkBoxStatistics.Checked = true;
            // Checking users here raises checkBoxUsersCheckedChanged, which enables the access and
            // subunit options before they are set below.
            checkBoxUsers.Checked = true;
            chbPlaces.Checked = true;
            chbHardware.Checked = true;
            checkBoxTimetable.Checked = true;
            checkBoxAllAccess.Checked = true;
            checkBoxMacros.Checked = true;
            checkBoxCodeToExternalId.Checked = true;
            checkBoxHolidays.Checked = true;
            checkBoxHolidays.Checked = true;
            chbImportSubunitToCustom.Checked = false;

            // The handler is called directly because setting an already false checkbox to false
            // raises no event, and the group name box must still follow it.
            chbCreateTAGroup.Checked = false;
            chbCreateTAGroup_CheckedChanged(null, null);
        }

        /// <summary>
        /// Toggles the busy state by reading the import button: enabled means an import is
        /// starting, disabled means it has ended. Calls must come in pairs.
        /// </summary>
        private void enableDisableButtons()
        {
            if (button_importXML.Enabled)
            {
                button_importXML.Enabled = false;
                openFileToolStripMenuItem.Enabled = false;
                isRunning = true;
            }
            else
            {
                button_importXML.Enabled = true;
                openFileToolStripMenuItem.Enabled = true;
                isRunning = false;
            }
        }

        /// <summary>
        /// Builds the preview columns, the two swap combo boxes and, in CSV mode, a combo box per
        /// column, all from the same header names.
        /// </summary>
        private void prepareHeaders()
        {
            int columns, columnWidth;

            bool namesin2Cols = false;
            columns = ImportFunctions.MaxCSVDataColumns;
            // A maximum of exactly 20 columns is shown as 19; any other value is used as is.
            if (columns == 20)
            {
                columns--;
            }
            columnWidth = columns;

            // When the data has a Lastname key, one extra column is added after the first, so the
            // width is shared by one more column.
            if (csvData != null && csvData.Length > 0 && csvData[0].ContainsKey("Lastname"))
            {
                columnWidth++;
                namesin2Cols = true;
            }

            comboBox1.Items.Clear();
            comboBox2.Items.Clear();
            // With a 1385 pixel list and 19 columns each column gets (1385 - 20) / 19 = 71 pixels;
            // with split names it is 1365 / 20 = 68.
            columnWidth = (listViewCsvData.Width - 20) / columnWidth;
            int count = 0;
            string name = "";

            clearComboBoxes();
            List<string> names = new List<string>();

            for (int i = 0; i < columns; i++)
            {
                ColumnHeader columnHeader = new ColumnHeader();
                // Position 0 becomes two headers, First name and Lastname, when names are split;
                // otherwise it is Full name.
                if (i == 0 & namesin2Cols)
                {
                    name = getHeaderNameFromPosition(0, true);
                    addHeader(name, columnWidth, ref count);
                    names.Add(name);
                    name = getHeaderNameFromPosition(-1);
                    addHeader(name, columnWidth, ref count);
                    names.Add(name);
                }
                else
                {
                    name = getHeaderNameFromPosition(i);
                    addHeader(name, columnWidth, ref count);
                    names.Add(name);
                }
            }

            // "Ignore column" lands at an index equal to the number of headers, which
            // TransposeColumns reads as a request to blank a column.
            names.Add("Ignore column");

            if (comboBox1.Items != null && comboBox1.Items.Count > 0)
            {
                comboBox1.SelectedIndex = 0;
                comboBox2.SelectedIndex = 0;
            }

            // Runs after all combo boxes exist so each per-column box gets the full list,
            // including "Ignore column".
            filComboBoxes(names);
        }

        /// <summary>
        /// Adds one list view column and its entries in the swap lists; count is the running column
        /// position shared across calls.
        /// </summary>
        private void addHeader(string text, int width, ref int count)
        {
            ColumnHeader columnHeader = new ColumnHeader();
            columnHeader.Text = text;
            columnHeader.Width = width;
            listViewCsvData.Columns.Add(columnHeader);
            comboBox1.Items.Add(text);
            comboBox2.Items.Add(text);
            // Per-column combo boxes are placed at count times the column width, so each sits over
            // its column; the name "cb" plus count is what the selection handler parses.
            if (mode == "csv")
            {
                ComboBox cb = new ComboBox();
                cb.Parent = gbxImportData;
                cb.Location = new Point(count * width, 0);
                cb.Width = width;
                cb.Name = "cb" + count;
                cb.SelectedIndexChanged += new EventHandler(gbxImportDataComboBoxesChengedSelectedIndex);
                gbxImportData.Controls.Add(cb);
            }
            count++;
        }

        /// <summary>
        /// Removes every combo box placed on the data panel; they are collected first because
        /// removing while enumerating Controls would change the collection being walked.
        /// </summary>
        private void clearComboBoxes()
        {
            List<Control> comboBoxes = new List<Control>();
            int j, k;

            foreach (Control c in gbxImportData.Controls)
            {
                if (c.GetType() == typeof(ComboBox))
                {
                    comboBoxes.Add(c);
                }
            }
            k = comboBoxes.Count;
            for (j = 0; j < k; j++)
            {
                gbxImportData.Controls.Remove(comboBoxes[j]);
            }
        }

        /// <summary>
        /// Adds the names to each per-column combo box and widens its drop-down to the widest text
        /// plus 15 pixels, never shrinking it.
        /// </summary>
        private void filComboBoxes(List<string> names)
        {
            int w;
            Graphics g = CreateGraphics();

            foreach (Control c in gbxImportData.Controls)
            {
                if (c.GetType() == typeof(ComboBox))
                {
                    foreach (string name in names)
                    {
                        ComboBox cb = (ComboBox)c;
                        cb.Items.Add(name);
                        w = (int)g.MeasureString(name, cb.Font).Width + 15;
                        if (w > cb.DropDownWidth) cb.DropDownWidth = w;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the preview from csvData: clears items and columns, recreates the headers and
        /// combo boxes, then adds one row per record.
        /// </summary>
        private void displayData()
        {
            listViewCsvData.Clear();
            prepareHeaders();

            int index;
            int ignoreFirstRow;

            // With the first-row box checked the loop starts at index 1, and data with only one
            // row shows no items.
            if (chbIgnoreFirstRow.Checked) ignoreFirstRow = 1; else ignoreFirstRow = 0;
            Stopwatch stopwatch = new Stopwatch();
            if (csvData != null && csvData.Length > ignoreFirstRow)
            {
                stopwatch.Start();
                for (index = ignoreFirstRow; index < csvData.Length; index++)
                {
                    ListViewItem lvitem = new ListViewItem();
                    // Each record is expected to have a Name key; it is read without a check. The
                    // remaining fields are added in header order, with an empty cell for a missing
                    // key so later columns keep their place, except Lastname, which is added only
                    // when present, as its header is.
                    lvitem.Text = csvData[index]["Name"];

                    // Lastname
                    if (csvData[index].ContainsKey("Lastname")) lvitem.SubItems.Add(csvData[index]["Lastname"]);

                    // PersonalId
                    if (csvData[index].ContainsKey("PersonalId")) lvitem.SubItems.Add(csvData[index]["PersonalId"]);
                    else lvitem.SubItems.Add("");

                    // Department
                    if (csvData[index].ContainsKey("Department")) lvitem.SubItems.Add(csvData[index]["Department"]);
                    else lvitem.SubItems.Add("");

                    // Group
                    if (csvData[index].ContainsKey("Group")) lvitem.SubItems.Add(csvData[index]["Group"]);
                    else lvitem.SubItems.Add("");

                    // ExternalId
                    if (csvData[index].ContainsKey("ExternalId")) lvitem.SubItems.Add(csvData[index]["ExternalId"]);
                    else lvitem.SubItems.Add("");

                    // Card
                    if (csvData[index].ContainsKey("Card")) lvitem.SubItems.Add(csvData[index]["Card"]);
                    else lvitem.SubItems.Add("");

                    // Leave
                    if (csvData[index].ContainsKey("Leave")) lvitem.SubItems.Add(csvData[index]["Leave"]);
                    else lvitem.SubItems.Add("");

                    // OldLeave
                    if (csvData[index].ContainsKey("OldLeave")) lvitem.SubItems.Add(csvData[index]["OldLeave"]);
                    else lvitem.SubItems.Add("");

                    // Saldo
                    if (csvData[index].ContainsKey("Saldo")) lvitem.SubItems.Add(csvData[index]["Saldo"]);
                    else lvitem.SubItems.Add("");

                    // SubunitName
                    if (csvData[index].ContainsKey("SubunitName")) lvitem.SubItems.Add(csvData[index]["SubunitName"]);
                    else lvitem.SubItems.Add("");

                    // SubunitCode
                    if (csvData[index].ContainsKey("SubunitCode")) lvitem.SubItems.Add(csvData[index]["SubunitCode"]);
                    else lvitem.SubItems.Add("");

                    // Email
                    if (csvData[index].ContainsKey("Email")) lvitem.SubItems.Add(csvData[index]["Email"]);
                    else lvitem.SubItems.Add("");

                    // TotalLeave 
                    if (csvData[index].ContainsKey("TotalLeave")) lvitem.SubItems.Add(csvData[index]["TotalLeave"]);
                    else lvitem.SubItems.Add("");

                    // Username
                    if (csvData[index].ContainsKey("Username")) lvitem.SubItems.Add(csvData[index]["Username"]);
                    else lvitem.SubItems.Add("");
                    
                    // ExportId
                    if (csvData[index].ContainsKey("ExportId")) lvitem.SubItems.Add(csvData[index]["ExportId"]);
                    else lvitem.SubItems.Add("");

                    // CustomField1
                    if (csvData[index].ContainsKey("CustomField1")) lvitem.SubItems.Add(csvData[index]["CustomField1"]);
                    else lvitem.SubItems.Add("");

                    // VATNumber
                    if (csvData[index].ContainsKey("VATNumber")) lvitem.SubItems.Add(csvData[index]["VATNumber"]);
                    else lvitem.SubItems.Add("");

                    // EMSONumber
                    if (csvData[index].ContainsKey("EMSONumber")) lvitem.SubItems.Add(csvData[index]["EMSONumber"]);
                    else lvitem.SubItems.Add("");

                    // SocialSecurityNumber
                    if (csvData[index].ContainsKey("SocialSecurityNumber")) lvitem.SubItems.Add(csvData[index]["SocialSecurityNumber"]);
                    else lvitem.SubItems.Add("");

                    listViewCsvData.Items.Add(lvitem);
                    // Every 100 ms of loading, pending window messages are processed so the form
                    // keeps repainting during long previews.
                    if (stopwatch.ElapsedMilliseconds >= 100)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        stopwatch.Restart();
                    }
                }
            }

            listViewCsvData.Refresh();
            listViewCsvData.Focus();
        }

        /// <summary>
        /// Maps a column position to its translated header; -1 is the separate Lastname column, and
        /// 0 means First name or Full name depending on the split flag.
        /// </summary>
        private string getHeaderNameFromPosition(int position, bool use2ColumnsForNames = false)
        {
            string s = "";

            switch (position)
            {
                case -1:
                    s = TranslationManager.Translate("mm_lastname", "Lastname", language);
                    break;
                case 0:
                    if (!use2ColumnsForNames)
                        s = TranslationManager.Translate("csm_full_name", "Full name", language);
                    else
                        s = TranslationManager.Translate("mm_first_name", "First name", language);
                    break;
                case 1:
                    s = TranslationManager.Translate("mm_personal_ID", "Personal ID", language);
                    break;
                case 2:
                    s = TranslationManager.Translate("mm_department", "Department", language);
                    break;
                case 3:
                    s = TranslationManager.Translate("mm_access_group", "Access group", language);
                    break;
                case 4:
                    s = TranslationManager.Translate("takit_externalid", "External ID", language);
                    break;
                case 5:
                    s = TranslationManager.Translate("mm_card_number", "Card number", language);
                    break;
                case 6:
                    s = TranslationManager.Translate("mm_leave", "Leave", language);
                    break;
                case 7:
                    s = TranslationManager.Translate("mm_old_leave", "Old leave", language);
                    break;
                case 8:
                    s = TranslationManager.Translate("am_stat_periodPlus", "Period plus", language);
                    break;
                case 9:
                    s = TranslationManager.Translate("mm_subunit", "Subunit", language);
                    break;
                case 10:
                    s = TranslationManager.Translate("mm_subunit_code", "Subunit code", language);
                    break;
                case 11:
                    s = TranslationManager.Translate("mm_email", "Email", language);
                    break;
                case 12:
                    s = TranslationManager.Translate("am_stat_total_first_year_leave", "TotalLeave", language);
                    break;
                case 13:
                    s = TranslationManager.Translate("mm_username", "Username", language);
                    break;
                case 14:
                    s = TranslationManager.Translate("takit_exportid", "Export ID", language);
                    break;
                case 15:
                    s = TranslationManager.Translate("ta_custom_field_1", "Custom Field 1", language);
                    break;
                case 16:
                    s = TranslationManager.Translate("takit_company_taxid", "VAT ID", language);
                    break;
                case 17:
                    s = TranslationManager.Translate("mm_company_registration_number", "Registration number", language);
                    break;
                case 18:
                    s = TranslationManager.Translate("mm_social_security_number", "Social security number", language);
                    break;
                // Positions past 18 are labelled with the number itself.
                default:
                    s = position.ToString();
                    break;
            }
            return s;
        }

        /// <summary>
        /// Swaps the values of two columns in every row, or blanks one column when the other
        /// position is the "Ignore column" entry. Positions are matched to keys by walking the
        /// first row's keys, so all rows need the same keys.
        /// </summary>
        private void TransposeColumns(int column1, int column2)
        {
            if (csvData != null && csvData.Length > 0)
            {

            int i = 0;
            string temp1, temp2;
            temp1 = temp2 = "";
            Dictionary<string, string> row = csvData[0];
            // i counts keys in the order the first row enumerates them; position column1 gives
            // temp1 and column2 gives temp2.
            foreach (KeyValuePair<string, string> pair in row)
            {
                if (i == column1)
                    temp1 = pair.Key;
                else if (i == column2)
                    temp2 = pair.Key;
                // Stops walking once both keys are found.
                if (temp1 != "" && temp2 != "")
                {
                    break;
                }
                i++;
            }
            if (temp1 != "" && temp2 != "")
            {
                // If positions 1 and 2 mapped to PersonalId and Department, each row's PersonalId
                // value and Department value are exchanged.
                for (i = 0; i < csvData.Length; i++)
                {
                    string temp = csvData[i][temp1];
                    csvData[i][temp1] = csvData[i][temp2];
                    csvData[i][temp2] = temp;
                }
            }
            else
            {
                // When only one position matched a key and the other equals the number of listed
                // columns (the "Ignore column" entry), the matched column is blanked in every row
                // instead of swapped.
                if (column1 == listViewCsvData.Columns.Count) eraseColumn(temp2);
                else if (column2 == listViewCsvData.Columns.Count) eraseColumn(temp1);
                    }

                }
        }

        /// <summary>
        /// Sets both Enabled and Visible from one flag and keeps the list in Details view, which
        /// the column headers need.
        /// </summary>
        private void listViewEnabled(Boolean settingsEnabled)
        {
            listViewCsvData.Enabled = settingsEnabled;
            listViewCsvData.Visible = settingsEnabled;
            listViewCsvData.View = View.Details;
        }

        /// <summary>
        /// Removes old per-column combo boxes, shows the settings panel for the current mode, and
        /// rebuilds the preview.
        /// </summary>
        private void modeChanged()
        {
            clearComboBoxes();
            switch (mode)
            {
                case "xml":
                    // This filter is replaced by the combined filter each time the open-file menu
                    // is used.
                    openFileDialog1.Filter = "xml datoteke|*.xml";
                    panelCSVSetting.Enabled = false;
                    panelCSVSetting.Visible = false;
                    panelXMLSettings.Enabled = true;
                    panelXMLSettings.Visible = true;
                    chbCreateTAGroup.Visible = true;
                    // The TA group option is unchecked on every mode change, which through its
                    // handler also empties the group name.
                    chbCreateTAGroup.Checked = false;
                    txtTAUsersGroupName.Visible = true;
                    button_importXML.Text = TranslationManager.Translate("csm_import_from_data", "Import from data", language);
                    listViewEnabled(true);
                    break;
                case "csv":
                    openFileDialog1.Filter = "csv datoteke|*.csv";
                    panelCSVSetting.Enabled = true;
                    panelCSVSetting.Visible = true;
                    panelXMLSettings.Enabled = false;
                    panelXMLSettings.Visible = false;
                    chbCreateTAGroup.Visible = false;
                    chbCreateTAGroup.Checked = false;
                    txtTAUsersGroupName.Visible = false;
                    button_importXML.Text = TranslationManager.Translate("csm_import_from_data", "Import from data", language);
                    listViewEnabled(true);
                    break;
            }

            displayData();
        }

        /// <summary>
        /// Converts a separator list index to its character; -1 or any unknown index falls back to
        /// a comma.
        /// </summary>
        private string getSeparator(int index)
        {
            string Separator = ",";
            switch (index)
            {
                case 0:
                    Separator = ";";
                    break;
                case 1:
                    Separator = ",";
                    break;
                case 2:
                    Separator = " ";
                    break;
                case 3:
                    Separator = "\t";
                    break;
            }
            return Separator;
        }

        private void readXmlData(string fileName)
        {
            ImportFunctions import = new ImportFunctions();
            import.ReadXmlFile(fileName);
        }

        /// <summary>
        /// Sets the key's value to empty in every row that has it; rows without the key are left
        /// alone.
        /// </summary>
        private void eraseColumn(String key)
        {
            foreach (var item in csvData)
            {
                if(item.ContainsKey(key))
                    item[key] = "";
            }
        }

        /// <summary>
        /// Makes the list as wide as the panel and 24 pixels shorter: a 459 pixel high panel gives
        /// a 435 pixel list.
        /// </summary>
        private void gbxImportData_Resize(object sender, EventArgs e)
        {
            Size newSize = new Size(gbxImportData.Size.Width, gbxImportData.Size.Height - 24);
            listViewCsvData.Size = newSize;
        }

        /// <summary>
        /// Redraws the preview so the skipped or included first row shows the change.
        /// </summary>
        private void chbIgnoreFirstRow_CheckedChanged(object sender, EventArgs e)
        {
            displayData();
        }

        /// <summary>
        /// Shows the identifier choice and the options that only apply to updates while
        /// update-by-identifier is checked, and hides them otherwise.
        /// </summary>
        private void cbUpdateFieldsById_CheckedChanged(object sender, EventArgs e)
        {
            if (cbUpdateFieldsById.Checked)
            {
                ddIdentifier.Enabled = true;
                ddIdentifier.Visible = true;
                cbUpdateTaStartDate.Enabled = true;
                cbUpdateTaStartDate.Visible = true;
                chbLeaveInMinutes.Enabled = true;
                chbLeaveInMinutes.Visible = true;

                // Selects the first identifier in the list, PersonalId, each time the option is
                // turned on.
                ddIdentifier.SelectedIndex = 0;
            }
            else
            {
                ddIdentifier.Enabled = false;
                ddIdentifier.Visible = false;

                chbLeaveInMinutes.Enabled = false;
                chbLeaveInMinutes.Visible = false;

                cbUpdateTaStartDate.Enabled = false;
                cbUpdateTaStartDate.Visible = false;
            }
        }

        /// <summary>
        /// Parses the file through ImportFunctions; a FormatException is shown to the user and
        /// turned into null, while any other exception reaches the caller.
        /// </summary>
        private Dictionary<string, string>[] LoadReadCSVFile(ImportFunctions import, string FileName, string separator, bool namesIn2Columns)
        {
            Dictionary<string, string>[] retVal;

            try
            {
                retVal = import.ReadCsvFile(FileName, separator, namesIn2Columns);
            }
            catch (FormatException ex)
            {
                MessageBox.Show(ex.Message, TranslationManager.Translate("mm_error", "Error", language), MessageBoxButtons.OK);
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// The transfer options are shown only while the TA start date is imported; their Visible
        /// state also switches the matching CSV import options.
        /// </summary>
        private void checkBoxUseTAStartDate_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxUseTAStartDate.Checked)
            {
                chbSetMaxTransfer.Enabled = true;
                chbSetMaxTransfer.Visible = true;
                chbAllowNegativeTransfer.Enabled = true;
                chbAllowNegativeTransfer.Visible = true;
                tbxSetMaxTransfer.Enabled = true;
                tbxSetMaxTransfer.Visible = true;
                // The max transfer value is reset to 0 each time the options reappear.
                tbxSetMaxTransfer.Text = "0";
            }
            else
            {
                chbSetMaxTransfer.Enabled = false;
                chbSetMaxTransfer.Visible = false;
                chbAllowNegativeTransfer.Enabled = false;
                chbAllowNegativeTransfer.Visible = false;
                tbxSetMaxTransfer.Enabled = false;
                tbxSetMaxTransfer.Visible = false;
            }
        }

        /// <summary>
        /// The group name box is editable only while the option is checked, and is emptied when
        /// unchecked so the XML import skips the group step.
        /// </summary>
        private void chbCreateTAGroup_CheckedChanged(object sender, EventArgs e)
        {
            txtTAUsersGroupName.Enabled = chbCreateTAGroup.Checked;

            if (!chbCreateTAGroup.Checked) txtTAUsersGroupName.Text = string.Empty;
        }
    }
}
